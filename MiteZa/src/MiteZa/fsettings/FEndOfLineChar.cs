/*
 * Five end-of-line choices, each paired with a spelled-out label; CRLF is value 0 and so is what
 * an unset field holds.
 */
using System;

namespace MiteZa.fsettings
{
    [Serializable]
    public enum FEndOfLineChar
    {
        [LocalizedDescriptionAttribute("CarriageReturnAndLineFeed", null, null)]
        CRLF,
        [LocalizedDescriptionAttribute("LineFeed", null, null)]
        LF,
        [LocalizedDescriptionAttribute("CarriageReturn", null, null)]
        CR,
        [LocalizedDescriptionAttribute("None", null, null)]
        None,
        [LocalizedDescriptionAttribute("Space", null, null)]
        Space
    }
}
