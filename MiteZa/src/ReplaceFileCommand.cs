/*
 * Menu command that imports files from a dialog into the current document while models are
 * visible. Each run records the ids of the visible models in SelectedIds and shows a path dialog.
 * Each chosen file is then passed to FileImportExport.ImportFile, and the dialog is disposed
 * afterwards.
 */
using System;
using System.Collections.Generic;
using MiteZa.objects;

[MenuItemAttribute("Replace", CommandCategory.File,
    "Replace a file in the current document. If more than 1 part is selected matching will be made on part names.", 0)]
internal sealed class ReplaceFileCommand : DocumentBase
{
    public List<Guid> SelectedIds = new List<Guid>();


    public ReplaceFileCommand()
        : base(StringPool.GetString(313594164))
    {
        SetTag(StringPool.GetString(313725987));
        SetDescription(StringPool.GetString(313701962));
        SetItemType(typeof(ShapePathPainter));
        SetCategory(ResourceStrings.ResourceText319());
    }

    public override string GetToolName()
    {
        return ResourceStrings.ResourceString313725987();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceString313701962();
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        // With no visible models, the command only shows a warning and never opens the dialog or
        // touches SelectedIds.
        if (PrintSession.CountVisibleModels() == 0)
        {
            AppBootstrap.GetLogger().ShowWarning(ResourceStrings.ResourceString313703876());
            return;
        }

        // Cleared first so the list holds only the models visible at this run, not ids left from
        // earlier runs.
        SelectedIds.Clear();
        foreach (StlModel model in PrintSession.GetVisibleModels()) SelectedIds.Add(model.Id);
        var dialog = AppBootstrap.ResourceProvider.GetPathProvider();
        try
        {
            // Files are imported only when Show returns true; otherwise nothing is imported.
            if (dialog.Show(AppBootstrap.GetMachineMenuItems(), true, true, ResourceStrings.ResourceString313706548(), -1))
                foreach (var text in dialog.GetFileNames())
                    FileImportExport.ImportFile(text, true, false, false, false, null);
        }
        finally
        {
            // Runs even if Show or an import throws, so the dialog is always released.
            if (dialog != null) dialog.Dispose();
        }
    }
}
