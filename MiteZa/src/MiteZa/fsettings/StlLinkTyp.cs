/*
 * Four file kinds, Stl (value 0, the unset default), Slc, Obj and Amf, each labeled with its own
 * name.
 */
using System;

namespace MiteZa.fsettings
{
    [Serializable]
    public enum StlLinkTyp
    {
        [LocalizedDescriptionAttribute("Stl", null, null)]
        Stl,
        [LocalizedDescriptionAttribute("Slc", null, null)]
        Slc,
        [LocalizedDescriptionAttribute("Obj", null, null)]
        Obj,
        [LocalizedDescriptionAttribute("Amf", null, null)]
        Amf
    }
}
