using System;

/// <summary>
/// Small panel that asks for one program file (external program, STL link program): a path box
/// with a browse entry that opens the file dialog. Accepted tells whether the panel was confirmed.
/// </summary>
internal sealed class FilePicker : ControlPanelBase
{
    private GridLayout layout;
    private TextBox2 pathBox;
    private IFileEntry browseEntry;

    public bool Accepted;

    public FilePicker(IPanelView view) : base(view, string.Empty, true, true, false)
    {
        layout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        pathBox = AppBootstrap.ViewRegistry.CreateTextItem(string.Empty, string.Empty);
        browseEntry = AppBootstrap.ViewRegistry.CreateFileEntry(null, string.Empty, null, null);
        InitializeCharts(true);
        layout.AddColumns(new float[] { 100f });
        layout.AddRow(new object[] { pathBox });
        layout.AddRow(new object[] { browseEntry });
        baseControl.AddItems(new INamedObject[] { layout, chart });
        browseEntry.AddNameChanged(new EventHandler(OnBrowseClick));
    }

    /// <summary>
    /// Only a confirmed file dialog changes the path box.
    /// </summary>
    private void OnBrowseClick(object sender, EventArgs e)
    {
        using FileDialog dialog = AppBootstrap.ResourceProvider.GetPathProvider();
        if (dialog.Show(null, false, false, string.Empty, -1))
        {
            pathBox.SetText(dialog.GetFileName());
        }
    }

    protected override void OnPrimaryChanged(object sender, EventArgs e)
    {
        Accepted = true;
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
        Accepted = false;
    }

    public string GetFileName()
    {
        return pathBox.GetText();
    }
}
