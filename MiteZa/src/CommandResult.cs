/// <summary>
/// Command outcomes. Unknown, Cancelled and Error are pinned to 0, 1 and 2, and later members
/// continue implicitly: BackgroundWorkStarted 3, Success 4, InvalidArguments 5,
/// InvalidArgumentCount 6.
/// </summary>
public enum CommandResult
{
    Unknown = 0,

    Cancelled = 1,

    Error = 2,

    BackgroundWorkStarted,

    Success,

    InvalidArguments,

    InvalidArgumentCount
}
