/*
 * Builds a panel that stacks a caption and a preview toggle in a one-column grid, adds a chart
 * after that grid, and lets callers read the toggle through IsChecked.
 */
using System;

internal sealed class ChartPreviewPanel : ControlPanelBase
{
    private ImageView imageView = AppBootstrap.ViewRegistry.CreateImageItem(16, 16, null, null, null);
    private IPreviewItem previewToggle = AppBootstrap.ViewRegistry.CreatePreviewItem(StringPool.GetString(313634975), ResourceStrings.ResourceString153(), false, string.Empty);
    private GridLayout layout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
    public ChartPreviewPanel(IPanelView view, string title, string caption, SkiaSharp.SKBitmap icon = null)
        : base(view, title, true, true, false)
    {
        // The layout is built before the icon is applied; a null icon skips SetIcon.
        BuildLayout(caption);
        if (icon != null)
        {
            view.SetIcon(icon);
        }
    }
    public bool IsChecked()
    {
        return previewToggle.GetValue();
    }
    private void BuildLayout(string caption)
    {
        InitializeCharts(true);
        // A single column of width 100 gives the caption and the toggle a full row each.
        layout.AddColumns(new float[1] { 100f });
        layout.AddRow(new object[1] { caption });
        layout.AddRow(new object[1] { previewToggle });
        secondarySeries.SetIsLocked(false);
        baseControl.AddItems(new INamedObject[] { layout, chart });
    }
    /// <summary>
    /// Both change handlers are empty, so primary and secondary change events trigger nothing in
    /// this panel.
    /// </summary>
    protected override void OnPrimaryChanged(object sender, EventArgs e)
    {
    }
    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
    }
}
