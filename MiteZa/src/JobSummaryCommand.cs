using System;

/// <summary>
/// Opens ResinSelectionPanel, which shows the layer statistics of the busy slice job, as
/// ShowJobPropertiesCommand opens ActiveSelectionPanel for the job's properties.
/// </summary>
internal sealed class JobSummaryCommand : DocumentBase
{
    public JobSummaryCommand() : base(nameof(ToolbarCommands.JobSummary))
    {
        SetTag(nameof(ToolbarCommands.JobSummary));
        SetDescription(nameof(ToolbarCommands.JobSummary));
        SetItemType(typeof(GridLinesIcon));
        SetCategory(ResourceStrings.LocalizedString224());
    }

    public override string GetToolName() { return nameof(ToolbarCommands.JobSummary); }
    public override string GetToolDescription() { return nameof(ToolbarCommands.JobSummary); }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        // The panel is created only if it is closed, so repeating the command does not open a
        // second copy.
        if (AppBootstrap.GetMainForm().IsActiveToolType<ResinSelectionPanel>())
        {
            Document document = AppBootstrap.ResourceProvider.OpenFile(nameof(ToolbarCommands.JobSummary), true);
            ResinSelectionPanel panel = new ResinSelectionPanel(document);
            Attach(panel, document);
        }
        MessageBus.GetInstance().Publish<SelectionChangedMessage>(new SelectionChangedMessage());
    }
}
