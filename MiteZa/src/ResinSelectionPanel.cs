/// <summary>
/// Panel that shows layer information for a print marker, refreshed at construction and on every
/// selection change. RefreshPanel takes the first entry in PrintSession.Markers whose GetIsBusy()
/// is true and passes its CreateLayerInfo result to the tag item, with isLoaded set to true for the
/// duration.
/// </summary>
internal sealed class ResinSelectionPanel : ComponentBase {
    private ITagged resinInfo;
    public ResinSelectionPanel(Document document) : base(document, ToolbarCommands.ShowSliceProperties) {
        Initialize();
        MessageBus.GetInstance().Subscribe<SelectionChangedMessage>(new System.Action<SelectionChangedMessage>(OnSelectionChanged), GetInstanceId());
        RefreshPanel();
    }

    protected override void CreateControls()
    {
        this.resinInfo = AppBootstrap.ViewRegistry.CreateTagItem();
        BuildTwoColumnLayout();
        // The tag item is added ahead of the layout built by BuildTwoColumnLayout.
        source.AddItems(new INamedObject[]{resinInfo, layout});
    }

    private void OnSelectionChanged(SelectionChangedMessage message)
    {
        this.RefreshPanel();
    }

    protected override void RefreshPanel()
    {
        isLoaded = true;
        var jobs = PrintSession.Markers;
        var job = System.Linq.Enumerable.FirstOrDefault<PrintJob>(jobs, IsSelectedResin);
        // With no match, the tag item keeps whatever it showed before.
        if (job != null)
        {
            resinInfo.SetTag3(job.CreateLayerInfo());
        }

        isLoaded = false;
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    protected override void OnSecondaryChanged(object sender, System.EventArgs e)
    {
    }

    private bool IsSelectedResin(PrintJob job)
    {
        return job.GetIsBusy();
    }
}
