/*
 * Corner style for curve offsets: squared, rounded or miter, with Squared at 0 as the default.
 */
using System;

namespace MiteZa.fsettings;

[Serializable]
public enum CurveOffsetType
{
    [LocalizedDescription("SquaredOff", null, null)]
    Squared,
    [LocalizedDescription("RoundedOff", null, null)]
    Rounded,
    [LocalizedDescription("Miter", null, null)]
    Miter
}
