/*
 * Four layer modes, each labeled with its own name; SingleLayerThickness has value 0 and is
 * therefore what an unset field holds.
 */
using System;

namespace MiteZa.fsettings
{
    [Serializable]
    public enum FLayerMode
    {
        [LocalizedDescriptionAttribute("SingleLayerThickness", null, null)]
        SingleLayerThickness,

        [LocalizedDescriptionAttribute("AdaptiveOnSurfaceAngle", null, null)]
        AdaptiveOnSurfaceAngle,

        [LocalizedDescriptionAttribute("Formula", null, null)]
        Formula,

        [LocalizedDescriptionAttribute("DataTable", null, null)]
        DataTable,
    }
}
