using System.Windows.Forms;

/// <summary>
/// A numeric field whose tooltip belongs on its inner spin box (see ToolTipHelper).
/// </summary>
internal interface NumericEditor
{
    void ApplyTooltip(ToolTip toolTip, string text);
}

/// <summary>
/// An option group whose tooltip belongs on each of its options (see ToolTipHelper).
/// </summary>
internal interface OptionSelector
{
    void ApplyTooltip(ToolTip toolTip, string text);
}

/// <summary>
/// A toggle that sets its own tooltip (see ToolTipHelper).
/// </summary>
internal interface ToggleOption
{
    void ApplyTooltip(ToolTip toolTip, string text);
}
