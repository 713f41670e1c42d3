/// <summary>
///     Outcome of a service call.
/// </summary>
public enum ErrorCode2
{
    Success,
    Failure,
    Failed,
    Timeout,
    ge,
    gf,
    gg,
    gh,
    gi,
    gj,
    gk,
    gl,
    gm,
    gn,
    go,
    gp,
    gq,
    gr,
    gs,
    gt,
    gu,
    gv,
    gw
}

/// <summary>
///     Binding of the service connection.
/// </summary>
public enum Option
{
    None,
    Http,
    NetTcp
}

/// <summary>
///     Source of the timeout settings.
/// </summary>
public enum Choice
{
    Default
}

/// <summary>
///     Role of the current user.
/// </summary>
public enum Category
{
    Unauthorized,
    Guest,
    User,
    PowerUser,
    Administrator
}
