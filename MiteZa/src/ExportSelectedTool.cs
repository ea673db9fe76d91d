/*
 * Menu command that exports objects: when the filtered count is zero it only shows a message,
 * otherwise it opens a file dialog listing the available file types and passes the chosen path to
 * the exporter. The constructor only sets the tag, description, item type and category, and all
 * the work happens in OnChanged.
 */
using System;

[MenuItem("Export selected", CommandCategory.File, "Will export the selected models to any of the available file formats.", 0)]
internal sealed class ExportSelectedTool : DocumentBase
{
    public ExportSelectedTool() : base(StringPool.GetString(313775889))
    {
        SetTag(StringPool.GetString(313721552));
        SetDescription(StringPool.GetString(313748206));
        SetItemType(typeof(TrianglePathSample));
        SetCategory(ResourceStrings.ResourceString242());
    }

    public override string GetToolName()
    {
        return ResourceStrings.ResourceString264();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceString265();
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);

        // A count of zero ends the command with a message, and no dialog is opened.
        if (FileOperationBase.CountFilteredObjects(true) == 0)
        {
            AppBootstrap.GetLogger().ShowMessage(ResourceStrings.ResourceString313706781(), ResourceStrings.ResourceString313706644());
        }
        else
        {
            // The using block disposes the dialog whether or not the user confirms.
            using (DialogBase saveFileDialog = AppBootstrap.ResourceProvider.GetLogger())
            {
                saveFileDialog.SetTitle(ResourceStrings.ResourceString264());
                saveFileDialog.SetFileTypes(AppBootstrap.GetLanguageItems(), false);
                // Export runs only when ShowDialog returns true, so cancelling does nothing.
                if (saveFileDialog.ShowDialog())
                {
                    string fileName = saveFileDialog.GetFileName();
                    // These named locals label the two flags that ExportFile takes by position.
                    bool createProject = false;
                    bool relativeToProject = true;
                    FileImportExport.ExportFile(fileName, createProject, relativeToProject);
                }
            }
        }
    }
}
