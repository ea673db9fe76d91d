/*
 * Column shape options: the tip's shape, a solid or hollow cylinder, or a solid or hollow convex
 * hull. TipShape is value 0 and the unset default.
 */
namespace MiteZa.fui.ToolsUI.DrabeTec
{
    internal enum EyewearColumnShape
    {
        [LocalizedDescriptionAttribute("Shape of the tip", null, null)]
        TipShape,
        [LocalizedDescriptionAttribute("Hollow cylinder", null, null)]
        CylinderHollow,
        [LocalizedDescriptionAttribute("Cylinder", null, null)]
        Cylinder,
        [LocalizedDescriptionAttribute("Convex hull", null, null)]
        Convex,
        [LocalizedDescriptionAttribute("Hollow convex hull", null, null)]
        ConvexHollow,
    }
}
