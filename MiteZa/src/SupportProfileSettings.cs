/*
 * Holds a support profile identifier edited as a GUID, which is Guid.Empty until a value is set.
 */
using System;

internal sealed class SupportProfileSettings : PropertyAttributeBase
{
    private Guid supportProfileId = Guid.Empty;

    [GuidPropertyEditor("SupportProfileId", null)]
    public Guid SupportProfileId
    {
        get
        {
            return supportProfileId;
        }

        set
        {
            supportProfileId = value;
        }
    }
}
