/*
 * Builds the frame's touch list from the real device touches plus one touch emulated from the left
 * mouse button, so touch-driven code also works with a mouse. The emulated touch lives in a static
 * field between calls, which lets each call measure movement against the position stored by the
 * previous call, so the method is meant to run once per frame.
 */
using System.Collections.Generic;
using UnityEngine;

public static class InputHelper
{
    /// <summary>
    /// Reset to null whenever the left button is idle, so the next press starts from a fresh
    /// object.
    /// </summary>
    static TouchCreator lastFakeTouch = null;

    public static List<Touch> GetTouches()
    {
        List<Touch> alltouches = new List<Touch>();
        alltouches.AddRange(Input.touches);

        if (lastFakeTouch == null)
        {
            lastFakeTouch = new TouchCreator();
        }

        // Press is tested first, so a frame that reports both press and release yields Began.
        if (Input.GetMouseButtonDown(0))
        {
            lastFakeTouch.phase = TouchPhase.Began;
            lastFakeTouch.deltaPosition = new Vector2(0, 0);
            lastFakeTouch.position = new Vector2(Input.mousePosition.x,
                                                 Input.mousePosition.y);
            lastFakeTouch.fingerId = 0;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            lastFakeTouch.phase = TouchPhase.Ended;
            Vector2 new_pos = new Vector2(Input.mousePosition.x,
                                          Input.mousePosition.y);
            // Measured from the previous call's position, e.g. stored (100,50) with the mouse now
            // at (110,50) gives (10,0).
            lastFakeTouch.deltaPosition = new_pos - lastFakeTouch.position;
            lastFakeTouch.position = new_pos;
            lastFakeTouch.fingerId = 0;
        }
        else if (Input.GetMouseButton(0))
        {
            lastFakeTouch.phase = TouchPhase.Moved;
            Vector2 new_pos = new Vector2(Input.mousePosition.x,
                                          Input.mousePosition.y);
            lastFakeTouch.deltaPosition = new_pos - lastFakeTouch.position;
            lastFakeTouch.position = new_pos;
            lastFakeTouch.fingerId = 0;
        }
        else
        {
            lastFakeTouch = null;
        }

        if (lastFakeTouch != null)
            alltouches.Add(lastFakeTouch.Create());

        return alltouches;
    }
}
