/*
 * Registers a mesh-category menu command whose constructor sets its pooled tag, description, item
 * type and category, with tool name and description taken from resource strings. On a change while
 * a SliceJobPage tool is active, it opens a pooled file path and attaches a new page over that
 * document.
 */
using System;
using System.Text;

[MenuItemAttribute(CommandCategory.Mesh, "\r\nReducing your mesh speeds up further computation. Certainly for large meshes (50mb+) it might be usefull to reduce your mesh. You can choose to reduce by triangles or vertices. Dialog indicates how many triangle/vertices will be removed. The algorithm does this by minimizing the difference (error) between the new and old mesh.\r\n", 0)]
internal sealed class MeshReduceNode : DocumentBase
{
    public MeshReduceNode() : base(StringPool.GetString(313781444))
    {
        SetTag(StringPool.GetString(313726068));
        SetDescription(StringPool.GetString(313701581));
        SetItemType(typeof(CircleGridSample));
        SetCategory(ResourceStrings.ResourceString185());
    }

    public override string GetToolName()
    {
        return ResourceStrings.ResourceString313726068();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceString313701581();
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        // Outside the slicing tool only the base change handling runs; inside it, every change
        // opens the document again and attaches a fresh page.
        if (AppBootstrap.GetMainForm().IsActiveToolType<SliceJobPage>())
        {
            Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313595779), false);
            SliceJobPage page = new SliceJobPage(document);
            Attach(page, document);
        }
    }
}
