/*
 * Registers a mesh-category tool whose item type is MeshRepairView, with its name and description
 * taken from resource strings. When the tool changes, it opens a StartupPage in a new document,
 * but only if the main form reports that one can be opened.
 */
using System;

[MenuItem(CommandCategory.Mesh, "\r\nRepair your mesh with the automatic mesh repair. When using the software on windows 10 this runs locally. \r\nOn other operating systems cloud repair is used and internet connection is required to upload/download the model.\r\n\r\n", 0)]
internal sealed class MeshRepairTool : DocumentBase {
    public MeshRepairTool() : base(StringPool.GetString(313781396)) {
        SetTag(StringPool.GetString(313701783));
        SetDescription(StringPool.GetString(313701764));
        SetItemType(typeof(MeshRepairView));
        SetCategory(ResourceStrings.ResourceString313701783());
    }

    public override string GetToolName() {
        return ResourceStrings.ResourceString313701783();
    }

    public override string GetToolDescription() {
        return ResourceStrings.ResourceString313701764();
    }

    protected override void OnChanged(EventArgs e) {
        base.OnChanged(e);
        // The CanOpen check gates the whole step, so no document is created when it returns false.
        if (AppBootstrap.GetMainForm().CanOpen<StartupPage>()) {
            Document document = AppBootstrap.Dialogs2.CreateDocument(StringPool.GetString(313728997), false);
            StartupPage page = new StartupPage(document);
            Attach(page, document);
        }
    }
}
