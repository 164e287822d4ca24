/// <summary>
/// The way a swipe went, for SwipeAction.
/// </summary>
public enum SwipeDirection
{
    None,
    Left,
    Right,
    Up,
    Down
}
