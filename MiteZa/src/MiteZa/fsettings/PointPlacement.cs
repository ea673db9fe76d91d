/*
 * Where support analysis places points: creases and surfaces (value 0, the unset default), creases
 * only, or surfaces only.
 */
using System;

namespace MiteZa.fsettings
{
    [Serializable]
    public enum PointPlacement
    {
        [LocalizedDescriptionAttribute("SupportAnalyseStrategyCreasesSurfaces", null, null)]
        CreasesAndSurfaces,
        [LocalizedDescriptionAttribute("SupportAnalyseStrategyCreases", null, null)]
        CreasesOnly,
        [LocalizedDescriptionAttribute("SupportAnalyseStrategySurfaces", null, null)]
        SurfacesOnly
    }
}
