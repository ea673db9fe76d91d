/// <summary>
/// Which source a viewport message label belongs to (IMachineConnection.SendFile/StartJob): a
/// source shows at most one label, and StartJob removes the labels of that source again.
/// </summary>
public enum LogLevel
{
    Info,
    Warning,
    Status,
    Grid,
    ann,
    Diagnostics,
    Overhangs,
    FloatingParts,
    MissingSupports,
    BelowPlatform,
    OutsidePlatform,
    BrokenModels,
    SupportWarnings,
}
