using System;

[MenuItem(CommandCategory.Mesh, "\r\nWith the infill function you are able to add a lattice to the print. You can select on the diameter of the lattice and the cell size.\r\n\r\nIf you leave the checkbox 'join infill in 1 mesh' checked (recommended) then the infill is joined into 1 mesh. If you uncheck it then each part of the lattice will be added as an individual beam. This means you are able to edit the parts individually. When in transparent view mode you can select (and delete) the lattice inside the object.\r\n", 0)]
internal sealed class InfillCommand : DocumentBase
{
    public InfillCommand() : base(StringPool.GetString(313759416))
    {
        SetTag(StringPool.GetString(313728202));
        SetDescription(StringPool.GetString(313749987));
        SetFrozen(true);
        SetItemType(typeof(DemoSceneRenderer));
        SetCategory(ResourceStrings.LocalizedString125());
    }

    public override string GetToolName()
    {
        return ResourceStrings.LocalizedString187();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString188();
    }

    /// <summary>
    /// Opens the infill page when the main form can show it
    /// </summary>
    /// <param name="e"></param>
    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        // The page is only built and attached when the main form's IsActiveToolType check for PageCache passes;
        // otherwise the command does nothing beyond the base handling.
        if (AppBootstrap.GetMainForm().IsActiveToolType<PageCache>())
        {
            Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313728202), false);
            PageCache page = new PageCache(document);
            Attach(page, document);
        }
    }
}
