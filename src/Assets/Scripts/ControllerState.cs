/// <summary>
/// Controller가 돌려주는 입력 상태.
/// </summary>
public enum ControllerState
{
    None,
    Down,
    Hold,
    Move,
    Up,
}
