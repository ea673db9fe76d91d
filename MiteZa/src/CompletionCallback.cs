/// <summary>
/// Callback that reports success; the result and failureReason arguments are optional and are null
/// when the caller leaves them out.
/// </summary>
internal delegate void CompletionCallback(bool success, object result = null, string failureReason = null);
