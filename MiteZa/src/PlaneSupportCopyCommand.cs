using System;

/// <summary>
/// Copies picked members of a support structure across a plane. It is the command
/// PlaneSettingsPanel names as its owner: like PlaneCutCommand it activates a plane selection
/// tool and opens the panel on it, and Enter in the tool runs the panel's copy.
/// </summary>
internal sealed class PlaneSupportCopyCommand : DocumentBase
{
    public PlaneSupportCopyCommand() : base(nameof(PlaneSupportCopyCommand))
    {
        SetTag(nameof(PlaneSupportCopyCommand));
        SetDescription(nameof(PlaneSupportCopyCommand));
        SetItemType(typeof(RadialMarkerRenderer));
        SetCategory(ResourceStrings.LocalizedString066());
    }

    public override string GetToolName()
    {
        return nameof(PlaneSupportCopyCommand);
    }

    public override string GetToolDescription()
    {
        return nameof(PlaneSupportCopyCommand);
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        var tool = new PlaneSelectionTool(GetToolName(), OnPlaneToolClosed);
        tool.SetIsBlocking(true);
        if (PrintSession.SetActiveTool(tool, false))
        {
            SetHighlighted(true);
            SetActive(true);
            if (AppBootstrap.GetMainForm().CanOpenPanel<PlaneSettingsPanel>())
            {
                var document = AppBootstrap.ResourceProvider.OpenFile(GetToolName(), false);
                var panel = new PlaneSettingsPanel(document);
                tool.SetOnEnter(panel.RaiseSecondaryClick);
                Attach(panel, document);
            }
        }
    }

    public void OnPlaneToolClosed()
    {
        SetActive(false);
    }
}
