using System;

namespace MiteZa.fsettings
{
    /// <summary>
    /// Base of the stored machine profiles; the profile data itself is declared on the subclasses.
    /// </summary>
    [Serializable]
    public abstract class ProfileBase
    {
    }
}
