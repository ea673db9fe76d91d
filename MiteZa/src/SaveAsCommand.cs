/*
 * Adds a File menu command that asks for a filename in a save dialog and exports the session's
 * models to it. The constructor sets its name, tag, item type and category. The app settings keep
 * the chosen filter between uses.
 */
#pragma warning disable

using System;

[MenuItem("Save as", CommandCategory.File, "Save your work as a new file. Gives the ability to enter a filename.", 0)]
sealed class SaveAsCommand : DocumentBase
{
  public SaveAsCommand() : base(StringPool.GetString(313776067))
  {
    this.SetTag(StringPool.GetString(313726455));
    this.SetDescription(StringPool.GetString(313726455));
    this.SetItemType(typeof(PolygonSample3));
    this.SetFrozen(true);
    this.SetCategory(ResourceStrings.ResourceString313726208());
  }

  public override string GetToolName()
  {
    return ResourceStrings.ResourceString313726455();
  }

  public override string GetToolDescription()
  {
    return ResourceStrings.ResourceString313726455();
  }

  protected override void OnChanged(EventArgs e)
  {
    base.OnChanged(e);
    // When no models are loaded, an error is shown and no dialog opens.
    if (PrintSession.Models.Count == 0)
    {
      AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceText261());
      return;
    }
    using (DialogBase saveFileDialog = AppBootstrap.ResourceProvider.GetLogger())
    {
      saveFileDialog.SetTitle(ResourceStrings.ResourceString313726455());
      saveFileDialog.SetFilter(AppBootstrap.GetLanguageItems(), false);
      saveFileDialog.SetFilterIndex(PrintSession.GetAppSettings().SaveDialogFilterIndex);
      if (saveFileDialog.ShowDialog())
      {
        // The filter index is stored only after the dialog is confirmed, so cancelling keeps the
        // earlier choice.
        PrintSession.GetAppSettings().SaveDialogFilterIndex = saveFileDialog.GetFilterIndex();
        string fileName = saveFileDialog.GetFileName();
        FileImportExport.ExportFile(fileName, false, false);
      }
    }
  }
}

#pragma warning restore
