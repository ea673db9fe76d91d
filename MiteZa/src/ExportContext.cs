/// <summary>
/// Callback taking a success flag and an optional message, which is null when the caller leaves it
/// out.
/// </summary>
public delegate void ExportContext(bool success, string message = null);
