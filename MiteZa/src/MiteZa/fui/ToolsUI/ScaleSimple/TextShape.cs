/*
 * Whether text is raised (Emboss, value 0) or cut in (Engrave).
 */
namespace MiteZa.fui.ToolsUI.ScaleSimple
{
    internal enum TextShape
    {
        [LocalizedDescriptionAttribute("Emboss", null, null)]
        Emboss,
        [LocalizedDescriptionAttribute("Engrave", null, null)]
        Engrave,
    }
}
