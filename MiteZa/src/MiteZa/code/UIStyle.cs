/*
 * Lists the two interface modes, each labelled by a localized description key.
 */
using System;

namespace MiteZa.code
{
    [Serializable]
    public enum UIStyle
    {
        [LocalizedDescriptionAttribute("BasicInterface", null, null)]
        Basic,

        [LocalizedDescriptionAttribute("AdvancedInterface", null, null)]
        Advanced
    }
}
