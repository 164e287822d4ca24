/*
 * Feeds mouse states through EngineHost.SetMouse and checks that InputHelper turns a press, a drag
 * and a release into one touch that goes through Began, Moved and Ended.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class InputHelperTests
{
    [Fact]
    public void TheMouseIsReadAsATouchThatBeginsMovesAndEnds()
    {
        EngineHost.SetMouse(false, 0, 0);
        Assert.Empty(InputHelper.GetTouches());

        EngineHost.SetMouse(true, 10, 20);
        Touch began = Assert.Single(InputHelper.GetTouches());
        Assert.Equal(TouchPhase.Began, began.phase);
        Assert.Equal(10f, began.position.x);
        Assert.Equal(0f, began.deltaPosition.x);

        EngineHost.SetMouse(true, 30, 25);
        Touch moved = Assert.Single(InputHelper.GetTouches());
        Assert.Equal(TouchPhase.Moved, moved.phase);
        Assert.Equal(20f, moved.deltaPosition.x);
        Assert.Equal(5f, moved.deltaPosition.y);

        // The Ended touch keeps the delta from the last read position, 50 − 30 = 20, and the next
        // unpressed read gives no touch at all.
        EngineHost.SetMouse(false, 50, 25);
        Touch ended = Assert.Single(InputHelper.GetTouches());
        Assert.Equal(TouchPhase.Ended, ended.phase);
        Assert.Equal(20f, ended.deltaPosition.x);
        Assert.Equal(50f, ended.position.x);
        Assert.Equal(0, ended.fingerId);

        EngineHost.SetMouse(false, 50, 25);
        Assert.Empty(InputHelper.GetTouches());
    }
}
