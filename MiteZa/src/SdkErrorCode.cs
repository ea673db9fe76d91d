/// <summary>
/// Result codes of the SuperfineSDK calls in ResinSlicerSdk (ResinSlicerSdk.cs). Only UnknownError is named
/// by the code; any code without a member is reported under it.
/// </summary>
internal enum SdkErrorCode
{
    UnknownError = -1
}
