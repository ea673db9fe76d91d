/*
 * Four ways to handle parts against the platform edge when slicing: ignore parts partly outside or
 * fully outside, or clip them at the platform border or at the dead-zone border.
 * IgnorePartsPartiallyOutside is value 0.
 */
using System;

namespace MiteZa.fsettings
{
    [Serializable]
    public enum SliceClippingOption
    {
        [LocalizedDescriptionAttribute("IgnorePartsPartiallyOutside", null, null)]
        IgnorePartsPartiallyOutside,
        [LocalizedDescriptionAttribute("IgnorePartsFullyOutside", null, null)]
        IgnorePartsFullyOutside,
        [LocalizedDescriptionAttribute("ClipPartsOnPlatformBorder", null, null)]
        ClipPartsOnPlatformBorder,
        [LocalizedDescriptionAttribute("ClipPartsOnDeadZoneBorder", null, null)]
        ClipPartsOnDeadZoneBorder,
    }
}
