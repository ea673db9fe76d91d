/*
 * Registers a menu command for mirroring parts that opens a FlipMirrorPanel in a new document.
 */
using System;

[MenuItem(CommandCategory.Move, "Mirroring allows you to create a mirror of the part in a chosen axis. This can be handy if you are printing mechanical parts that need a mirrored duplicate. You only have to support your part once in this case, saving you work.", 0)]
internal sealed class MirrorCommand : DocumentBase
{
    public MirrorCommand() : base(StringPool.GetString(313775030))
    {
        SetTag(StringPool.GetString(313728924));
        SetDescription(StringPool.GetString(313728924));
        SetItemType(typeof(TriangleLayout));
        SetCategory(ResourceStrings.GetString073());
    }

    public override string GetToolName()
    {
        return ResourceStrings.ResourceText153();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceText153();
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        // The panel is created and attached only when the main form reports FlipMirrorPanel as the
        // active tool type.
        if (AppBootstrap.GetMainForm().IsActiveToolType<FlipMirrorPanel>())
        {
            // The document title uses the same string as the tag and description.
            Document doc = AppBootstrap.Dialogs2.CreateDocument(StringPool.GetString(313728924), false);
            FlipMirrorPanel panel = new FlipMirrorPanel(doc);
            Attach(panel, doc);
        }
    }
}
