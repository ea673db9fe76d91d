/*
 * Where a column starts: at the tip placement (FromTip, value 0) or at a floating top.
 */
namespace MiteZa.fui.ToolsUI.DrabeTec
{
    internal enum EyewearColumnStart
    {
        [LocalizedDescriptionAttribute("By tip placement", null, null)]
        FromTip,
        [LocalizedDescriptionAttribute("Floating top", null, null)]
        TopCenter
    }
}
