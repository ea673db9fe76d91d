using System;
using MiteZa.objects;

/// <summary>
/// Single sprue: the first of the sprue commands (ToolbarCommands field order follows the sprue
/// settings pages: single, multi, multi 2, bar, reservoir, star, ring, long). Like its siblings it
/// runs a pick tool with the settings panel for its settings; Enter hangs one sprue
/// (SprueSingle) on each picked point, along the picked normal, as one undo step.
/// </summary>
internal sealed class SprueSingleCommand : DocumentBase
{
    public SprueSingleCommand() : base(nameof(SprueSingleCommand))
    {
        SetTag(StringPool.GetString(313711539));
        SetDescription(StringPool.GetString(313711539));
        SetModified(true);
        SetItemType(typeof(CurvePresets));
        SetCategory(ResourceStrings.LocalizedString2012());
    }

    public override string GetToolName()
    {
        return ResourceStrings.LocalizedString1942();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString1942();
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        if (PrintSession.SetActiveTool(new ItemBatchAction(ResourceStrings.LocalizedString1942(), ApplySingle, HideSingle, true, 0, false), false))
        {
            SetHighlighted(true);
            SetActive(true);
            Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313748856), true);
            AttachedObjectPanel2 panel = new AttachedObjectPanel2(document, true, PrintSession.GetAppSettings().SprueSingleSettings);
            AppBootstrap.GetMainForm().ActivateTool(panel, document, true);
        }
    }

    public void ApplySingle()
    {
        if (AppBootstrap.GetMainForm().Workspace.PointSelection.GetCount() == 0)
        {
            return;
        }
        CompositeNode changes = new CompositeNode();
        foreach (PickablePanel point in AppBootstrap.GetMainForm().Workspace.PointSelection.Items)
        {
            // Each sprue gets its own copy of the settings, so later edits of the panel do not
            // change sprues already placed.
            SprueSingle sprue = new SprueSingle(point.Owner, PrintSession.GetAppSettings().SprueSingleSettings.Clone(), GetToolName());
            sprue.BuildSprue(point.anchor, point.alignment);
            changes.Add(new ElementBinding(point.Owner, sprue));
        }
        PrintSession.ActiveDocument.Execute(changes, false);
    }

    public void HideSingle()
    {
        SetActive(false);
    }
}
