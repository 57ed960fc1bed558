/// <summary>
/// Touch notifications that touchable objects send to their observers.
/// </summary>
public enum TouchStates
{
    TouchBegan,
    TouchMove,
    TouchEnded
}
