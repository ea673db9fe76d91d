/*
 * Starts a user-configured external program once slicing has produced a result, and also holds the
 * icon renderer for that tool, helpers that manage a settings folder and small binary files, and
 * an About panel. OnChanged calls RunExternalProgram with no slice path. That method first checks
 * the current machine's ExternalProgram flag, then gets an executable path from
 * FindExternalProgramPath, builds an argument string and starts the process. The storage helpers
 * catch exceptions and return false or null instead of throwing. The About panel builds its text
 * from attributes of the running assembly.
 */
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using SkiaSharp;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Puts the tool in the Slice command category; the string is the help text shown for it.
/// </summary>
[MenuItem(CommandCategory.Slice, "\nWith this tool you can start an external program. \nAn example usage could be a print controller that you use to control your machine from your PC. \nThe path to this program is set in the print profile. If the path is set, the program will try to start up the program automatically after slicing has completed.\nThe first argument given to the external program is the full path to the slice result. (zip or folder)\n", 0)]
internal sealed class ExternalProgramTool : DocumentBase
{
    public ExternalProgramTool() : base("With this tool you can start an external program. \nAn example usage could be a print controller that you use to control your machine from your PC. \nThe path to this program is set in the print profile. If the path is set, the program will try to start up the program automatically after slicing has completed.\nThe first argument given to the external program is the full path to the slice result. (zip or folder)\n")
    {
        SetTag("External Print");
        SetDescription("External Print");
        SetItemType(typeof(ShapeDemo));
        SetCategory(ResourceStrings.ResourceString242());
    }

    public override string GetToolName()
    {
        return ResourceStrings.LocalizedString2112();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString2112();
    }

    /// <summary>
    /// Any change runs the program with a null slice path, so it starts with an empty argument
    /// string.
    /// </summary>
    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        RunExternalProgram(null);
    }

    /// <summary>
    /// With a slice path, the escaped path is the default argument, and the machine's argument
    /// template, if set, is added after it. Example: template "-o %FILEPATH%" and path
    /// "C:\out\job.zip" give " -o " followed by the escaped path, because the template names
    /// %FILEPATH% and so the default argument is dropped.
    /// </summary>
    public void RunExternalProgram(string slicePath)
    {
        // Checked before the path lookup, so a disabled machine shows only a message and never the
        // missing-program error.
        if (PrintSession.GetCurrentMachine().ExternalProgram == false)
        {
            AppBootstrap.GetLogger().ShowMessage(ResourceStrings.ResourceString297());
            return;
        }

        string strPath = FindExternalProgramPath();
        // An empty result means FindExternalProgramPath has already shown its error.
        if (string.IsNullOrEmpty(strPath))
            return;

        string opts = string.Empty;
        if (string.IsNullOrEmpty(slicePath) == false)
            opts = FileSystemUtils.EscapeCommandLineArgument(slicePath, false);

        // The template is applied only when a slice path exists; a null path always launches with
        // no arguments.
        if (string.IsNullOrEmpty(PrintSession.GetCurrentMachine().ExternalProgramArguments) == false && string.IsNullOrEmpty(slicePath) == false)
        {
            // Keeps the slice path from being passed twice when the template places it itself.
            if (PrintSession.GetCurrentMachine().ExternalProgramArguments.Contains("%FILEPATH%"))
                opts = string.Empty;

            // dirpath ends in a backslash; pathToImages is the same path with forward slashes.
            string dirpath = FileSystemUtils.GetGrandparentDirectory(slicePath) + "\\";
            string pathToImages = dirpath.Replace('\\', '/');
            string pathToSlice = slicePath.Replace('\\', '/');
            // DirectoryInfo.Name is the last path segment, so a zip result gives its file name,
            // e.g. "job.zip".
            string name = new DirectoryInfo(slicePath).Name;
            // The template is split on spaces before placeholders are replaced, so a value that
            // contains spaces stays inside a single token.
            string[] args = PrintSession.GetCurrentMachine().ExternalProgramArguments.Split(' ');
            foreach (string p in args)
            {
                string v = p.Replace("%FILENAME%", name);
                v = v.Replace("%PATHTOIMAGES%", pathToImages);
                v = v.Replace("%PATHTOSLICEDATA%", pathToSlice);
                v = v.Replace("%DIRPATH%", dirpath);
                v = v.Replace("%FILEPATH%", slicePath);
                // Each expanded token is escaped on its own and appended with a leading space.
                opts += " " + FileSystemUtils.EscapeCommandLineArgument(v, false);
            }
            opts.TrimEnd(' ');
            opts.TrimStart(' ');
        }

        {
            var startinfo = new System.Diagnostics.ProcessStartInfo(strPath);
            // Without the shell, strPath is started directly as an executable, not opened through
            // a file association.
            startinfo.UseShellExecute = false;
            startinfo.Arguments = opts;
            var p = new Process();
            p.StartInfo = startinfo;
            p.Start();
        }
    }

    /// <summary>
    /// Tries the configured path as given, then relative to the entry directory, then under its
    /// Tools subfolder. Example: "ctrl.exe" with entry directory "D:\App" on Windows tries
    /// "ctrl.exe", "D:\App\ctrl.exe", then "D:\App\Tools\ctrl.exe". If none exists, it shows one
    /// error listing all three and returns an empty string.
    /// </summary>
    private string FindExternalProgramPath()
    {
        string path = PrintSession.GetCurrentMachine().ExternalProgramPath;

        string error = string.Empty;

        if (File.Exists(path) == false)
        {
            // Each failed candidate is added to the list shown in the final error.
            error += path + Environment.NewLine + Environment.NewLine;
            path = AppBootstrap.GetEntryDirectory() + FileSystemUtils.GetDirectorySeparator() + PrintSession.GetCurrentMachine().ExternalProgramPath;
            if (File.Exists(path) == false)
            {
                error += path + Environment.NewLine + Environment.NewLine;
                path = AppBootstrap.GetEntryDirectory() + FileSystemUtils.GetDirectorySeparator() + "Tools" + FileSystemUtils.GetDirectorySeparator() + PrintSession.GetCurrentMachine().ExternalProgramPath;
                if (File.Exists(path) == false)
                {
                    error += path + Environment.NewLine + Environment.NewLine;
                    AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString296() + " " + ResourceStrings.ResourceText270() + StringPool.GetString(313757229) + Environment.NewLine + Environment.NewLine + ResourceStrings.ResourceString313707977() + " :" + Environment.NewLine + Environment.NewLine + error);
                    return string.Empty;
                }
            }
        }
        return path;
    }
}

/// <summary>
/// Draws the tool's icon as a block cube in the theme fill colour.
/// </summary>
internal sealed class ExternalProgramToolAction : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawBlockCube(UiTheme.GetFillColor(), 2f);
    }
}

/// <summary>
/// Every member catches all exceptions, so callers see failure only as false or null.
/// </summary>
internal static class StorageHelper
{
    /// <summary>
    /// Deletes the settings directory and everything in it, then creates it again empty.
    /// </summary>
    static public bool TryResetDirectory()
    {
        try
        {
            string p = AppBootstrap.GetSettingsFilePath();
            if (Directory.Exists(p))
                Directory.Delete(p, true);

            Directory.CreateDirectory(p);

            return true;
        }
        catch (Exception ex)
        {
            return false;
        }
    }

    static public bool TryEnsureDirectory()
    {
        try
        {
            string p = AppBootstrap.GetSettingsFilePath();
            if (Directory.Exists(p) == false)
                Directory.CreateDirectory(p);

            return true;
        }
        catch (Exception ex)
        {
            return false;
        }
    }
    /// <summary>
    /// f is appended to the settings path with no separator added, so the separator has to come
    /// from one of the two parts.
    /// </summary>
    static public bool TryCreateSubDirectory(string f)
    {
        if (TryEnsureDirectory() == false)
            return false;

        try
        {
            string p = AppBootstrap.GetSettingsFilePath() + f;
            if (Directory.Exists(p) == false)
                Directory.CreateDirectory(p);

            return true;
        }
        catch (Exception ex)
        {
            return false;
        }
    }
    /// <summary>
    /// Writes an Int32 count and then each value as four little-endian bytes; for example, [1, 2]
    /// gives a 12-byte file. FileMode.Create replaces any existing file.
    /// </summary>
    static public bool TryWriteUintList(string cps, List<uint> ccs)
    {
        try
        {
            using (var f = File.Open(cps, FileMode.Create))
            {
                using (var w = new BinaryWriter(f))
                {
                    w.Write(ccs.Count);
                    foreach (uint i in ccs)
                    {
                        w.Write(i);
                    }
                }
            }
            return true;
        }
        catch (Exception ex)
        {
            return false;
        }
    }
    /// <summary>
    /// Reads the layout TryWriteUintList writes. Returns null on any failure, including a file
    /// shorter than its count or a negative count, so null is distinct from an empty list.
    /// </summary>
    static public List<uint> ReadUintList(string cps)
    {
        try
        {
            using (var f = File.Open(cps, FileMode.Open))
            {
                using (var r = new BinaryReader(f))
                {
                    int nrentries = r.ReadInt32();
                    List<uint> ccs = new List<uint>(nrentries);
                    for (int i = 0; i < nrentries; i++)
                    {
                        ccs.Add(r.ReadUInt32());
                    }
                    return ccs;
                }
            }
        }
        catch (Exception ex)
        {
            return null;
        }
    }

    static public bool TryWriteBytes(string tfp, byte[] b)
    {
        try
        {
            string p = tfp;
            byte[] c = b;
            File.WriteAllBytes(p, c);
            return true;
        }
        catch (Exception ex)
        {
            return false;
        }
    }

    static public bool TryWriteByteList(string tfp, List<byte> b)
    {
        try
        {
            string p = tfp;
            byte[] c = b.ToArray();
            File.WriteAllBytes(p, c);
            return true;
        }
        catch (Exception ex)
        {
            return false;
        }
    }
    /// <summary>
    /// Returns null on failure and an empty list for an empty file.
    /// </summary>
    static public List<byte> ReadBytesList(string tfp)
    {
        try
        {
            var b = File.ReadAllBytes(tfp).ToList();
            return b;
        }
        catch (Exception ex)
        {
            return null;
        }
    }
}
internal sealed class AboutPage : ControlPanelBase
{
    private ImageView logoView;
    /// <summary>
    /// Field initializers create these controls before the constructor body runs InitializeLayout.
    /// </summary>
    private GridLayout mainGrid = AppBootstrap.ControlFactory.CreateGridLayout(null);
    private GridLayout textGrid = AppBootstrap.ControlFactory.CreateGridLayout(null);
    private TextBox2 brandTextBox = AppBootstrap.ControlFactory.CreateTextBox(StringPool.GetString(313635020), string.Empty);
    public AboutPage(IPanelView a) : base(a, ResourceStrings.GetText005(), true, true, false)
    {
        InitializeLayout();
        a.SetName(string.Format("About {0}", UiTheme.GetPreviewText()));
    }

    private void InitializeLayout()
    {
        InitializeCharts(true);

        mainGrid.AddColumn(2, true, 131f);
        mainGrid.AddColumn(2, false, 100f);

        // Without a side-panel bitmap, logoView stays null.
        if (UiTheme.GetSidePanelBitmap() != null)
        {
            SKBitmap bitmap = UiTheme.GetSidePanelBitmap();
            logoView = AppBootstrap.ControlFactory.CreateImageView(bitmap.Width, bitmap.Height, bitmap, null, null);
        }
        textGrid.AddColumns(new float[] { 100 });
        textGrid.AddRow(UiTheme.GetPreviewText());
        textGrid.AddRow(" ");
        textGrid.AddRow(string.Format("Version: {0}", GetAssemblyVersion()));
        textGrid.AddRow(" ");

        string pdl = GetAssemblyCopyright();
        var yr = DateTime.Now;
        textGrid.AddRow(pdl + yr.Year.ToString());
        textGrid.AddRow(" ");

        brandTextBox.SetText(UiTheme.GetBrandName());
        brandTextBox.SetOrder(100);
        brandTextBox.SetMultiline(true);
        brandTextBox.SetDepth(200);
        textGrid.AddRow(brandTextBox);

        mainGrid.AddRow(logoView, textGrid);
        secondarySeries.SetIsLocked(false);
        baseControl.AddItems(new INamedObject[] { mainGrid, chart });
    }
    
    /// <summary>
    /// Empty overrides: the About page does nothing when either series changes.
    /// </summary>
    protected override void OnPrimaryChanged(object sender, EventArgs e)
    {
    }
    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Falls back to the assembly file name without extension when the title attribute is missing
    /// or empty.
    /// </summary>
    private String GetAssemblyTitle()
    {
        object[] customAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
        if (customAttributes.Length != 0)
        {
            AssemblyTitleAttribute assemblyTitleAttribute = (AssemblyTitleAttribute)customAttributes[0];
            if (assemblyTitleAttribute.Title != "")
            {
                return assemblyTitleAttribute.Title;
            }
        }
        return System.IO.Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
    }

    private string GetAssemblyVersion()
    {
        return Assembly.GetExecutingAssembly().GetName().Version.ToString();
    }

    /// <summary>
    /// This and the getters after it return an empty string when their attribute is missing.
    /// </summary>
    private String GetAssemblyDescription()
    {
        object[] customAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
        if (customAttributes.Length == 0)
        {
            return "";
        }
        return ((AssemblyDescriptionAttribute)customAttributes[0]).Description;
    }

    private String GetAssemblyProduct()
    {
        object[] customAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
        if (customAttributes.Length == 0)
        {
            return "";
        }
        return ((AssemblyProductAttribute)customAttributes[0]).Product;
    }

    private String GetAssemblyCopyright()
    {
        object[] customAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
        if (customAttributes.Length == 0)
        {
            return "";
        }
        return ((AssemblyCopyrightAttribute)customAttributes[0]).Copyright;
    }

    private String GetAssemblyCompany()
    {
        object[] customAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
        if (customAttributes.Length == 0)
        {
            return "";
        }
        return ((AssemblyCompanyAttribute)customAttributes[0]).Company;
    }
}
