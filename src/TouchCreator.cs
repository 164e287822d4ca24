using UnityEngine;

/// <summary>
/// Builds a Touch from the mouse, for InputHelper's fake touch.
/// </summary>
public class TouchCreator
{
    public TouchPhase phase;
    public Vector2 deltaPosition;
    public Vector2 position;
    public int fingerId;

    public Touch Create()
    {
        Touch touch = new Touch();
        touch.phase = phase;
        touch.deltaPosition = deltaPosition;
        touch.position = position;
        touch.fingerId = fingerId;
        return touch;
    }
}
