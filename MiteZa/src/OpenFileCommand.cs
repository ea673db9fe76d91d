/*
 * Opens model files into the scene, either from a file dialog or from a path given as command
 * arguments. When the command fires, it checks the active document's change count: with no changes
 * it shows the dialog at once, and otherwise it asks a yes/no question first. ShowOpenDialog
 * remembers the chosen filter index in the app settings and clears the scene unless files are
 * being added to it. It then imports each selected file. Execute and OpenFile take the path route
 * instead, importing a single path after argument validation.
 */
using System;
using System.Collections.Generic;
using FKey = MiteZa.fservices.KeyService.FKey;

/// <summary>
///     Reactor for opening files.
/// </summary>
[MenuItem("Open",
    CommandCategory.File,
    "Open a file of any of the aviable types. This clears the build platform with any current work.",
    0)]
internal sealed class OpenFileCommand : DocumentBase
{
    /// <summary>
    ///     Reactor for opening files.
    /// </summary>
    public OpenFileCommand() : base(StringPool.GetString(313775935))
    {
        SetTag(StringPool.GetString(313727461));
        SetDescription(StringPool.GetString(313727461));
        SetItemType(typeof(PolygonIconPainter));
        SetKey(FKey.F1 | FKey.F3 | FKey.F7 | FKey.A | FKey.Control);
        SetVisible(true);
        SetPriority(1);
        SetCategory(ResourceStrings.ResourceText319());
    }

    public override string GetToolName()
    {
        return ResourceStrings.ResourceText319();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceText319();
    }

    protected override void OnChanged(EventArgs? eventArgs)
    {
        base.OnChanged(eventArgs);

        // A change count of zero means there is no unsaved work, so the dialog opens directly;
        // otherwise the user is asked first, because a plain open resets the scene.
        if (PrintSession.ActiveDocument.GetChangeCount() == 0) ShowOpenDialog(false, false, null);
        else
        {
            var r = AppBootstrap.GetLogger().AskYesNo(ResourceStrings.ResourceString313701297(), ResourceStrings.ResourceString313701180());

            // A null answer means the question was dismissed, so nothing is saved or opened.
            if (r == null) return;
            // Yes hands over to the Save command and does not open the dialog here; No opens the
            // dialog and discards the current work.
            if ((bool)r)
                ToolbarCommands.Save.NotifyChanged(false, true);
            else if (!(bool)r) ShowOpenDialog(false, false, null);
        }
    }


    public void ShowOpenDialog(bool addToScene, bool importOption,
        Action<ImporterBase>? finalizer)
    {
        string[] temp;
        // The dialog is disposed in the finally block even if Show or an import throws.
        var dialog = AppBootstrap.ResourceProvider.GetPathProvider();

        try
        {
            // The title depends on addToScene, and the filter index saved last time is
            // preselected.
            if (dialog.Show(AppBootstrap.GetLanguageItemsFallback(), true, true, addToScene ? ResourceStrings.LocalizedString164() : ResourceStrings.ResourceText319(),
                    PrintSession.GetAppSettings().OpenDialogFilterIndex))
            {
                // Storing the filter index makes the next dialog start with the same file type.
                PrintSession.GetAppSettings().OpenDialogFilterIndex = dialog.SelectedFilterIndex();
                // The scene is reset only when replacing it and at least one file was picked, so
                // with addToScene true the imports join the existing content.
                if (!addToScene && dialog.GetFileNames().Length != 0)
                    FileImportExport.ResetScene();
                temp = dialog.GetFileNames();

                // When this flag is set, the import runs in two passes. For a selection [x,
                // y-with-suffix, z], the order is x, z, then y.
                if (ToolbarCommands.ImportMagicsThinSupports.IsImported)
                {
                    // Files matching the deferred marker are imported after all others

                    var dataBases = new List<string>();
                    var plugins = new List<string>();

                    foreach (var file in temp)
                        if (file.Contains(ToolbarCommands.ImportMagicsThinSupports.SupportSuffix))
                            plugins.Add(file);
                        else
                            dataBases.Add(file);

                    foreach (var file in dataBases)
                        FileImportExport.ImportFile(file, false, false, false, false, null);

                    foreach (var file in plugins)
                        FileImportExport.ImportFile(file, false, false, false, false, null);

                    // Clearing the flag returns the next open to the single-pass import below.
                    ToolbarCommands.ImportMagicsThinSupports.IsImported = false;
                }
                else
                {
                    // Files are imported in dialog order, and each gets the caller's addToScene,
                    // importOption and finalizer.
                    foreach (var file in temp) FileImportExport.ImportFile(file, false, false, addToScene, importOption, finalizer);

                }
            }
        }
        finally
        {
            dialog?.Dispose();
        }
    }

    /// <summary>
    ///     Opens the file given by the setting's path.
    /// </summary>
    /// <param name="setting">The setting holding the path of the file to open</param>
    public CommandResult OpenFile(AppPathSetting setting)
    {
        // A null or empty path writes a message to headless output and returns Error without
        // importing.
        if (string.IsNullOrEmpty(setting.Path) || setting.Path.Length == 0)
        {
            AppBootstrap.WriteHeadlessLine(StringPool.GetString(313597684));
            return CommandResult.Error;
        }

        FileImportExport.ImportFile(setting.Path, false, false, false, false, null);

        // BackgroundWorkStarted is returned as soon as ImportFile has been called.
        return CommandResult.BackgroundWorkStarted;
    }

    public override CommandResult Execute(params string[] args)
    {
        var parameters = new AppPathSetting();

        // Arguments rejected by ValidateFilters stop before any import; OpenFile then still checks
        // the path.
        if (!parameters.ValidateFilters(args)) return CommandResult.InvalidArguments;

        return OpenFile(parameters);
    }

    public override void Persist()
    {
        var t = new AppPathSetting();

        // Writes the title with a pooled substring removed, a separator string, and the property
        // description of a fresh AppPathSetting.
        AppBootstrap.WriteHeadlessLine(Title().Replace(StringPool.GetString(313782613), string.Empty) + StringPool.GetString(313760837) + t.DescribeProperties());
    }
}
