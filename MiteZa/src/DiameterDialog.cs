/*
 * Builds a fixed-size dialog whose single full-width column holds an optional row with the command
 * text, a multiline scrolling text box titled with objname, and a blank row; the layout and the
 * base class chart are then added to the base control. The constructor runs SetupForm first and
 * only afterwards applies the container size.
 */
using System;

internal sealed class DiameterDialog : ControlPanelBase
{
    private Label2 captionLabel = AppBootstrap.ViewRegistry.CreateGroupItem(string.Empty, null);
    private TextBox2 valueBox = AppBootstrap.ViewRegistry.CreateTextItem(StringPool.GetString(313634998), string.Empty);
    private GridLayout contentLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
    public DiameterDialog(int containerwidth, int containerheight, string wintitle, string objname, string command = null) : base(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313634989), true), wintitle, true, true, false)
    {
        this.SetupForm(objname, command);
        // The text box order is derived from the container height, so a 400-high container gives
        // 300.
        this.valueBox.SetOrder(containerheight - 100);
        this.baseControl.SetWidth(containerwidth);
        this.baseControl.SetHeight(containerheight);
    }
    private void SetupForm(string objname, string command)
    {
        this.InitializeCharts(true);
        this.contentLayout.AddColumns(new float[]
        {
            100f
        });
        this.valueBox.SetMultiline(true);
        this.valueBox.ScrollEnabled = true;
        // A null or empty command adds no row, leaving the text box as the first row.
        if (!string.IsNullOrEmpty(command))
        {
            this.contentLayout.AddRow(new object[]
            {
                command
            });
        }
        this.contentLayout.AddRow(new object[]
        {
            this.valueBox
        });
        this.valueBox.SetTitle(objname);
        this.secondarySeries.SetIsLocked(false);
        this.contentLayout.AddRow(new object[]
        {
            string.Empty
        });
        this.baseControl.AddItems(new INamedObject[]
        {
            this.contentLayout,
            this.chart
        });
    }
    protected override void OnPrimaryChanged(object sender, EventArgs ea)
    {
    }
    protected override void OnSecondaryChanged(object sender, EventArgs ea)
    {
    }
}
