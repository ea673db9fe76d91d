/*
 * Mesh menu command whose change handler opens a SurfaceSettingsPanel bound to a document loaded
 * by a pooled name. The panel is created only when the main form reports it can open one. The tool
 * name and description come from resource strings, separate from the pooled tag and description
 * set in the constructor.
 */
using System;

[MenuItem(CommandCategory.Mesh, "\r\nThe shrink wrap function will attempt to wrap your mesh inside a new mesh closely approximating the surface of the existing mesh. With the accuracy parameter you control the size of the sampling grid that is used to generate the replacement surface. The program indicates what your approximate mesh triangle size will be with the used accuracy setting. If your accuracy is low the calculation goes faster. Please note that if your accuracy is to low you might lose detail\r\n", 0)]
internal sealed class ShrinkWrapAction : DocumentBase
{

    public ShrinkWrapAction() : base(StringPool.GetString(313781472))
    {
        // The tag reuses the pooled string that OnChanged passes to OpenFile, while the
        // description uses a different one.
        this.SetTag(StringPool.GetString(313724995));
        this.SetDescription(StringPool.GetString(313704597));
        this.SetItemType(typeof(MarkerOverlay));
        this.SetCategory(ResourceStrings.ResourceString185());
    }

    public override string GetToolName()
    {
        return ResourceStrings.LocalizedString0772();
    }
    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString0782();
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);

        if (AppBootstrap.GetMainForm().CanOpen<SurfaceSettingsPanel>())
        {
            Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313724995), false);
            SurfaceSettingsPanel panel = new SurfaceSettingsPanel(document);
            this.Attach(panel, document);
        }
    }
}
