/*
 * Shows the print job that is currently busy in a tag item and keeps it current: the constructor
 * subscribes to SelectionChangedMessage and refreshes once, and each message refreshes again.
 * RefreshPanel raises isLoaded while it writes the tag, so the data-bound handler can tell these
 * updates apart from other changes, which publish a ToggleOptions message instead.
 */
using System;
using MiteZa;
using System.Linq;

internal sealed class ActiveSelectionPanel : ComponentBase
{
    private ITagged selectionButton;
    public ActiveSelectionPanel(Document mainForm) : base(mainForm, ToolbarCommands.ShowJobProperties)
    {
        Initialize();
        MessageBus.GetInstance().Subscribe<SelectionChangedMessage>(new Action<SelectionChangedMessage>(OnSelectionChanged), GetInstanceId());
        RefreshPanel();
    }
    protected override void CreateControls()
    {
        selectionButton = AppBootstrap.ViewRegistry.CreateTagItem();
        BuildTwoColumnLayout();
        this.source.AddItems(new INamedObject[]
        {
            selectionButton,
            this.layout
        });
    }
    protected override void OnInitialized()
    {
        this.selectionButton.AddDataBound(delegate(object sender, EventArgs e)
        {
            if (isLoaded)
            {
                return;
            }
            MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, true, false, false, false, true));
        });
    }
    private void OnSelectionChanged(SelectionChangedMessage msg)
    {
        this.RefreshPanel();
    }
    protected override void RefreshPanel()
    {
        this.isLoaded = true;
        // Takes the first job whose GetIsBusy is true; with no busy job the tag keeps whatever it
        // showed before.
        PrintJob job = PrintSession.Markers.FirstOrDefault((PrintJob f) => f.GetIsBusy());
        if (job != null)
        {
            this.selectionButton.SetTag3(job);
        }
        this.isLoaded = false;
    }
    public override void Dispose()
    {
        base.Dispose();
    }
    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
    }
}
