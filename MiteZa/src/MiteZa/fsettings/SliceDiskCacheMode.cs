/*
 * Disk cache use for slicing: Automatic (value 0, the unset default), None or Always.
 */
using System;

namespace MiteZa.fsettings
{
    [Serializable]
    public enum SliceDiskCacheMode
    {
        [LocalizedDescriptionAttribute("Automatic", null, null)]
        Automatic,
        [LocalizedDescriptionAttribute("None", null, null)]
        None,
        [LocalizedDescriptionAttribute("Always", null, null)]
        Always
    }
}
