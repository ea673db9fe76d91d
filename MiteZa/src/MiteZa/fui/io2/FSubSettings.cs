/*
 * Base of every settings group; Duplicate returns a shallow memberwise copy.
 */
using System;
using MiteZa.fsettings.v2;

namespace MiteZa.fui.io2;

[Serializable]
public abstract class FSubSettings
{
    public FSubSettings Duplicate()
    {
        return (FSubSettings)MemberwiseClone();
    }
}
