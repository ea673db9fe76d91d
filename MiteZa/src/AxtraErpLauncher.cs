/*
 * Runs an external ERP program for the Axtra3d white label and exchanges a JSON job file with it.
 * OnChanged calls LaunchErp, which finds the executable, makes sure a job file exists through
 * PrepareSettingsFile and SaveSettings, and then blocks until the program exits. A zero exit code
 * leads to ApplySettings, which selects profiles, resets the scene and imports each listed file.
 * As each import finishes, OnFileImported applies the transform and label stored for that file's
 * path. ImportSelectedFiles marks matching files as done, saves the job file and relaunches the
 * program with the completion argument; all state is static and shared by these calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using MiteZa.fcode.whitelabel_settings.axtra;
using MiteZa.objects;
using Directory = System.IO.Directory;
using File = System.IO.File;

internal sealed partial class AxtraErpLauncher : DocumentBase
{
    /// <summary>
    /// Path of the JSON job file shared with the external program; it stays null or empty until
    /// PrepareSettingsFile makes one, and SaveSettings clears it again when a write fails.
    /// </summary>
    private static string erpFilePath;

    private static string platformName;

    /// <summary>
    /// Maps each imported file path to its label; ApplySettings fills it and OnFileImported reads
    /// it.
    /// </summary>
    private static Dictionary<string, string> fileLabels;

    /// <summary>
    /// Maps each imported file path to the transform from the job file, looked up again by
    /// OnFileImported when the import of that path completes.
    /// </summary>
    private static Dictionary<string, Matrix42> fileTransforms;

    public AxtraErpLauncher() : base(StringPool.GetString(313643345))
    {
        SetTag(StringPool.GetString(313643323));
        SetDescription(StringPool.GetString(313643304));
        SetItemType(typeof(IconPage));
        SetCategory(ResourceStrings.ResourceText319());
    }

    public override string GetToolName()
    {
        var output = GetTag();
        return output;
    }

    public override string GetToolDescription()
    {
        var output = GetDescription();
        return output;
    }

    public override bool IsSupported()
    {
        return UiTheme.GetWhiteLabel() == MiteZa.WhiteLabel.Axtra3d;
    }

    protected override void OnChanged(EventArgs e)
    {
        // Repeats the IsSupported check so that no launch happens under any other white label,
        // even if the change event fires.
        if (UiTheme.GetWhiteLabel() != MiteZa.WhiteLabel.Axtra3d)
            return;
        base.OnChanged(e);
        LaunchErp(false);
    }

    public static void LaunchErp(bool completed)
    {
        // An empty result means the executable was not found and an error has already been shown.
        string executablePath = GetErpExecutablePath();
        if (string.IsNullOrEmpty(executablePath))
            return;
        if (!PrepareSettingsFile())
            return;
        var startInfo = new ProcessStartInfo(executablePath);
        // With shell execution off, the process is started directly from the executable path and
        // arguments.
        startInfo.UseShellExecute = false;
        // The job file path is escaped so that a path containing spaces reaches the program as one
        // argument.
        startInfo.Arguments = StringPool.GetString(313643510) +
                              FileSystemUtils.EscapeCommandLineArgument(ErpFilePath, false);
        if (completed)
            startInfo.Arguments += StringPool.GetString(313643495);
        using (var process = new Process())
        {
            process.StartInfo = startInfo;
            if (process.Start())
            {
                // Blocks the calling thread until the external program exits, so the scene is only
                // touched after the job file has its final content.
                process.WaitForExit();
                // Only the first launch reads the answer back; a launch with completed set to true
                // never re-imports, which keeps ImportSelectedFiles from looping into another
                // import.
                if (process.ExitCode == 0 && !completed)
                    ApplySettings();
            }
        }
    }

    public static string ErpFilePath
    {
        get => erpFilePath;
        set => erpFilePath = value;
    }

    public static string PlatformName
    {
        get => platformName;
        set => platformName = value;
    }

    public static bool PrepareSettingsFile()
    {
        // An existing job file is reused as it stands; a new one is made only when no path is set
        // or the file has gone.
        if (string.IsNullOrEmpty(ErpFilePath) || !File.Exists(ErpFilePath))
        {
            var folder = AppBootstrap.GetAppDataFolder() + StringPool.GetString(313643476) +
                         FileSystemUtils.GetDirectorySeparator();
            try
            {
                if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
            }
            catch (Exception ex)
            {
                AppBootstrap.GetLogger().ShowError(ResourceStrings.GetText325() + Environment.NewLine + folder +
                                                   Environment.NewLine + ex.Message);
                return false;
            }

            try
            {
                var files = new DirectoryInfo(folder).GetFiles();
                // Removes job files created more than one day ago, so a file made 25 hours earlier
                // is deleted and one made 23 hours earlier is kept. If any deletion throws, the
                // whole preparation fails with an error.
                foreach (var file in files)
                    if (DateTime.UtcNow - file.CreationTimeUtc > TimeSpan.FromDays(1))
                        File.Delete(file.FullName);
            }
            catch (Exception ex)
            {
                AppBootstrap.GetLogger().ShowError(ResourceStrings.GetText326() + Environment.NewLine +
                                                   folder + Environment.NewLine + ex.Message);
                return false;
            }

            // A new Guid per job gives each run its own file name, so files left by earlier runs
            // are never overwritten.
            ErpFilePath = folder + StringPool.GetString(313643454) + Guid.NewGuid() + StringPool.GetString(313643441);
            // Writes a default settings object so that the external program finds a readable file;
            // the result of that save becomes the result of this method.
            return SaveSettings(new AxtraErpJsonFile());
        }

        return true;
    }

    public static bool SaveSettings(AxtraErpJsonFile settings)
    {
        if (string.IsNullOrEmpty(ErpFilePath))
            return false;
        // On a failed save the path is cleared, so the next PrepareSettingsFile builds a fresh
        // file instead of reusing the broken one.
        if (!JsonFile.SaveJson<AxtraErpJsonFile>(settings, ErpFilePath, true))
        {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString228() + Environment.NewLine + ErpFilePath);
            ErpFilePath = null;
            return false;
        }

        return true;
    }

    public static void ApplySettings()
    {
        if (string.IsNullOrEmpty(ErpFilePath))
            return;
        var result = ReadAxtraErpJsonFile();
        // A holder with text carries an error message instead of settings; the message is logged
        // and nothing in the scene changes.
        if (result.HasText())
        {
            result.LogTextIfPresent();
            return;
        }

        var settings = result.GetValue();
        // Guid.Empty means that no profile was chosen, so the current machine, material or support
        // selection is kept.
        if (!settings.MachineProfileId.Equals(Guid.Empty))
            PrintSession.SelectMachine(settings.MachineProfileId);
        if (!settings.MaterialProfileId.Equals(Guid.Empty))
            PrintSession.SelectPrintProfile(settings.MaterialProfileId);
        if (!settings.SupportProfileId.Equals(Guid.Empty))
            PrintSession.SelectSupportProfile(settings.SupportProfileId);
        PlatformName = settings.PlatformName;
        FileImportExport.ResetScene();
        // Both maps are rebuilt on each call, so entries from an earlier job never reach the
        // imports of this one.
        fileLabels = new Dictionary<string, string>();
        fileTransforms = new Dictionary<string, Matrix42>();
        foreach (AxtraErpStlSlcFile file in settings.Files)
        {
            if (string.IsNullOrEmpty(file.Path))
                continue;
            // Entries with an empty path are skipped silently, while a path that does not exist is
            // reported and skipped, and the remaining files still import.
            if (!File.Exists(file.Path))
            {
                AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString323() + Environment.NewLine + file.Path);
                continue;
            }

            // When a path appears more than once, only the first label and the first transform are
            // kept, although the file is imported again for each entry.
            if (!string.IsNullOrEmpty(file.Label))
                if (!fileLabels.ContainsKey(file.Path)) fileLabels.Add(file.Path, file.Label);
            if (!fileTransforms.ContainsKey(file.Path)) fileTransforms.Add(file.Path, file.GetTransform());
            // Import is asynchronous to this loop; OnFileImported receives each result and relies
            // on the two maps filled above.
            FileImportExport.ImportFile(file.Path, false, false, true, false,
                OnFileImported);
        }
    }

    private static void OnFileImported(ImporterBase importer)
    {
        if (importer.importedParts == null)
            return;
        // Imports that produce no parts or several parts get neither a transform nor a label.
        if (importer.importedParts.Count != 1)
            return;
        var model = importer.importedParts[0];
        // The lookup uses the importer's source path as the key, so it must match the job file's
        // path string exactly, because the dictionary compares case-sensitively.
        if (fileTransforms.ContainsKey(importer.GetSourcePath()))
        {
            // The orthographic flag is true only while the transform is applied and is then set
            // back to false, before the document state is refreshed.
            PrintSession.IsOrthographic = true;
            model.SetTransformForAll(fileTransforms[importer.GetSourcePath()]);
            PrintSession.IsOrthographic = false;
            PrintSession.ApplyDocumentState(false);
        }

        // A label is engraved only when the model's mode equals its default value.
        if (fileLabels.ContainsKey(importer.GetSourcePath()) && model.GetMode() == default)
        {
            var label =
                fileLabels[importer.GetSourcePath()];
            ToolbarCommands.Text.Execute(new TextShapeSettings
            {
                AutoPlace = true,
                Text = label,
                Placement = MiteZa.fui.ToolsUI.ScaleSimple.TextShape.Engrave,
                selectedObjects = new List<StlModel>
                {
                    model
                }
            });
        }
    }

    public static void ImportSelectedFiles()
    {
        if (string.IsNullOrEmpty(ErpFilePath))
            return;
        var result = ReadAxtraErpJsonFile();
        if (result.HasText())
        {
            result.LogTextIfPresent();
            return;
        }

        // A model counts as done when its name equals a listed file's name, ignoring case; for
        // example, the path C:\jobs\Part.STL gives part.stl, which matches a model named PART.stl.
        foreach (StlModel model in PrintSession.GetSliceableModels(true))
        {
            if (result.GetValue() == null)
                continue;
            foreach (AxtraErpStlSlcFile file in result.GetValue().Files)
            {
                if (!string.IsNullOrEmpty(file.Path) &&
                    Path.GetFileName(file.Path).ToLower().Equals(model.Name.ToLower()))
                    file.Done = true;
            }
        }

        // The done flags are written back to the job file before the relaunch, so the external
        // program reads them on its completion run.
        if (result.GetValue() != null)
            SaveSettings(result.GetValue());
        LaunchErp(true);
    }

    /// <summary>
    /// The plugin's answer in the job file; a missing or unreadable file comes back as a holder
    /// with the message.
    /// </summary>
    private static ValueHolder<AxtraErpJsonFile> ReadAxtraErpJsonFile()
    {
        return JsonFile.LoadJson<AxtraErpJsonFile>(ErpFilePath);
    }

    private static string GetErpExecutablePath()
    {
        // The executable is looked for at a fixed location below the application's entry
        // directory, and a fixed suffix is added after the joined path.
        var executablePath = FileSystemUtils.JoinPaths(new string[]
                             {
                                 AppBootstrap.GetEntryDirectory(), StringPool.GetString(313755177),
                                 StringPool.GetString(313643413)
                             }) + StringPool.GetString(313643403);
        if (!File.Exists(executablePath))
        {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString323() + Environment.NewLine +
                                               Environment.NewLine + executablePath);
            return string.Empty;
        }

        return executablePath;
    }
}
