/// <summary>
/// Outcomes of license checks, numbered implicitly from 0. Success is 1 rather than 0, so a
/// zero-initialised status reads as Unknown, and callers must compare against Success explicitly.
/// </summary>
internal enum LicenseStatus
{
    Unknown,
    Success,
    LicenseInvalidSignature,
    LicenseCouldNotLoadLicFile,
    LicenseCouldNotLoadString,
    LicenseExpired,
    MaintenanceExpired,
    IncorrectSystemTime,
    WrongMachineId,
    WrongProductId,
    WrongWhiteLabelId,
    WrongDeviceId,
    WrongType,
    DebuggerDetected,
    CouldNotRenewLease,
    LicenseNotFoundOnServer,
    MalformedRequest,
    FailedTrialExpiredForDeviceId,
    MachineLockedMaximumActivationsReached,
    FloatingLicenseMaximumLeasesReached,
    InternalServerError,
    ConnectionError
}
