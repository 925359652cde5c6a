/// <summary>
/// 机关状态
/// </summary>
public enum ActorState
{
    WaitStart,
    Running,
    Finish,
    InReturn,
}

public enum ActorType
{
    Move,
    Rotate,
}

public enum Direction
{
    Up,
    Down,
    Left,
    Right,
    None,
}

public enum InjuredType
{
    None,
    TopInjured,
    BottomInjured,
    MiddleInjured,
}

public enum BrokeEventType
{
    ARMBROKE,
    LEGBROKE,
    WAISTBROKE,
    DEAD,
}

/// <summary>
/// Body parts; each piece type comes right after its parent.
/// </summary>
public enum BodyType
{
    Head,
    Trunk,
    Dabi1,
    Dabi1_2,
    Xiaobi1,
    HandRight,
    Dabi2,
    Dabi2_2,
    Xiaobi2,
    HandLeft,
    Datui1,
    Datui1_2,
    Xiaotui1,
    FootRight,
    Datui2,
    Datui2_2,
    Xiaotui2,
    FootLeft,
}

public enum XJDeviceType
{
}
