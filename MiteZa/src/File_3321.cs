/// <summary>
/// A base check that always reports available, and a variant that requires a development run.
/// </summary>
internal class AvailabilityCheck
{
    public virtual bool IsAvailable()
    {
        return true;
    }
}

internal sealed class LicensedAvailability : AvailabilityCheck
{
    public override bool IsAvailable()
    {
        return AppBridge.IsRunningOnDevelopment();
    }
}
