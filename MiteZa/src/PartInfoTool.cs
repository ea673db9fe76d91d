/*
 * Registers a non-draggable menu tool that, on each change, opens a document through the resource
 * provider and attaches a PartsPreviewView of it. Tag and description share one pooled string, and
 * the name and tool description return one localized string. The menu text says selections of
 * several parts are summed.
 */
using System;

[MenuItem("Show part info", CommandCategory.Edit, "Will show the part info for the selected parts. When multiple parts are selected it will sum information.\r\nWhen no tool is loaded in the toolbox this will show automatically when selecting a part.", 0)]
internal sealed class PartInfoTool : DocumentBase
{
    public PartInfoTool() : base(StringPool.GetString(313774413))
    {
        SetTag(StringPool.GetString(313706490));
        SetDescription(StringPool.GetString(313706490));
        SetItemType(typeof(MarkerDemo));
        SetCategory(ResourceStrings.ResourceString313708146());
        SetDraggable(false);
    }

    public override string GetToolName()
    {
        return ResourceStrings.LocalizedString0632();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString0632();
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        // A new document and view are created on every change; nothing here reuses an earlier one.
        Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313601175), true);
        PartsPreviewView view = new PartsPreviewView(document);
        Attach(view, document);
    }
}
