/*
 * Holds several unrelated pieces of the slicing application: a model statistics record whose price
 * texts are built from its cost fields, a named integer setting, a job that writes collected
 * layers as G-code, the slice toolbar command, a 64-bit integer point type, a G-code viewer page
 * and a help command. SliceCommand.StartSlicing installs a slice job as the session's active
 * overlay and hands it ShowCompletion as its callback. RunAfterSlicing later clears that overlay
 * on the main thread and passes the output path to at most one follow-up action chosen from the
 * current machine settings. The other types share no state with each other.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using SkiaSharp;

/// <summary>
/// Carries a model's geometry, size, weight and price figures as properties grouped by localized
/// category attributes. The three plain cost fields carry no display attributes and feed only
/// SetPriceSummary.
/// </summary>
internal sealed class ModelInfo
{
    /// <summary>
    /// Raw cost for the first material. It stays 0 until a caller assigns it, and SetPriceSummary
    /// must run again afterwards for PriceMaterial1 to show the new value.
    /// </summary>
    public float Material1Cost = 0f;
    public float Material2Cost = 0f;
    public float TotalCost = 0f;

    [LocalizedDisplayName("Name")]
    [LocalizedCategory("ObjectProperties")]
    [LocalizedDescription("NameDescription", null, null)]
    public string Name { get; set; }

    [LocalizedDisplayName("SurfaceMm2")]
    [LocalizedCategory("ObjectProperties")]
    [LocalizedDescription("SurfaceMm2Description", null, null)]
    public float SurfaceMm2 { get; set; }

    [LocalizedDisplayName("SurfaceCm2")]
    [LocalizedCategory("ObjectProperties")]
    [LocalizedDescription("SurfaceCm2Description", null, null)]
    public float SurfaceCm2 { get; set; }

    [LocalizedDescription("VolumeMm3Description", null, null)]
    [LocalizedDisplayName("VolumeMm3")]
    [LocalizedCategory("ObjectProperties")]
    public float VolumeMm3 { get; set; }

    [LocalizedDescription("VolumeMlDescription", null, null)]
    [LocalizedDisplayName("VolumeMl")]
    [LocalizedCategory("ObjectProperties")]
    public float VolumeMl { get; set; }

    [LocalizedDescription("VolumeSupportsMm3", null, null)]
    [LocalizedDisplayName("VolumeSupportsMm3")]
    [LocalizedCategory("ObjectProperties")]
    public float VolumeSupportsMm3 { get; set; }

    [LocalizedDescription("VolumeSupportsMl", null, null)]
    [LocalizedDisplayName("VolumeSupportsMl")]
    [LocalizedCategory("ObjectProperties")]
    public float VolumeSupportsMl { get; set; }

    [LocalizedDescription("SupportRatio", null, null)]
    [LocalizedDisplayName("SupportRatio")]
    [LocalizedCategory("ObjectProperties")]
    public string SupportRatio { get; set; }

    [LocalizedDescription("NumberOfFacesDescription", null, null)]
    [LocalizedDisplayName("NumberOfFaces")]
    [LocalizedCategory("MeshProperties")]
    public int NumberOfFaces { get; set; }

    [LocalizedDescription("NumberOfVerticesDescription", null, null)]
    [LocalizedDisplayName("NumberOfVertices")]
    [LocalizedCategory("MeshProperties")]
    public int NumberOfVertices { get; set; }

    [LocalizedDescription("SizeDescription", null, null)]
    [LocalizedDisplayName("XSize")]
    [LocalizedCategory("ObjectSize")]
    public float XSize { get; set; }

    [LocalizedDescription("SizeDescription", null, null)]
    [LocalizedDisplayName("YSize")]
    [LocalizedCategory("ObjectSize")]
    public float YSize { get; set; }

    [LocalizedDescription("SizeDescription", null, null)]
    [LocalizedDisplayName("ZSize")]
    [LocalizedCategory("ObjectSize")]
    public float ZSize { get; set; }

    [LocalizedDescription("SizeDescription", null, null)]
    [LocalizedDisplayName("XSizeOriginal")]
    [LocalizedCategory("OriginalObjectSize")]
    public float XSizeOriginal { get; set; }

    [LocalizedDescription("SizeDescription", null, null)]
    [LocalizedDisplayName("YSizeOriginal")]
    [LocalizedCategory("OriginalObjectSize")]
    public float YSizeOriginal { get; set; }

    [LocalizedDescription("SizeDescription", null, null)]
    [LocalizedDisplayName("ZSizeOriginal")]
    [LocalizedCategory("OriginalObjectSize")]
    public float ZSizeOriginal { get; set; }

    [LocalizedDescription("SizeDescription", null, null)]
    [LocalizedDisplayName("Scale")]
    [LocalizedCategory("OriginalObjectSize")]
    public string Scale { get; set; }

    [LocalizedDescription("FloorZCoordinateDesc", null, null)]
    [LocalizedDisplayName("FloorZCoordinate")]
    [LocalizedCategory("ObjectLocation")]
    public float FloorZCoordinate { get; set; }

    [LocalizedCategory("Price")]
    [LocalizedDisplayName("Price_Material1")]
    public string PriceMaterial1 { get; set; }

    [LocalizedCategory("Price")]
    [LocalizedDisplayName("Price_Material2")]
    public string PriceMaterial2 { get; set; }

    [LocalizedDisplayName("Price_Total")]
    [LocalizedCategory("Price")]
    public string PriceTotal { get; set; }

    [LocalizedDisplayName("Density_Material1")]
    [LocalizedCategory("Weight")]
    public string DensityMaterial1 { get; set; }

    [LocalizedDisplayName("Density_Material2")]
    [LocalizedCategory("Weight")]
    public string DensityMaterial2 { get; set; }

    [LocalizedDisplayName("Weight_Material1_gr")]
    [LocalizedCategory("Weight")]
    public float WeightMaterial1Gr { get; set; }

    [LocalizedDisplayName("Weight_Material2_gr")]
    [LocalizedCategory("Weight")]
    public float WeightMaterial2Gr { get; set; }

    /// <summary>
    /// Rebuilds the three price texts from the cost fields using the current culture's "n2" format,
    /// which gives two decimals and group separators, followed by a space and the suffix a. For
    /// example, with an en-US culture and a = "EUR", a TotalCost of 1234.5 becomes "1,234.50 EUR".
    /// </summary>
    public void SetPriceSummary(string a)
    {
        this.PriceMaterial1 = this.Material1Cost.ToString("n2") + " " + a;
        this.PriceMaterial2 = this.Material2Cost.ToString("n2") + " " + a;
        this.PriceTotal = this.TotalCost.ToString("n2") + " " + a;
    }
}

/// <summary>
/// A configuration entry holding one integer under a key, with its caption fixed to "Calculation"
/// when constructed.
/// </summary>
internal sealed class QuantityItem : ConfigEntry
{
    private int quantity;

    public QuantityItem(string a, int d) : base(a)
    {
        this.SetQuantity(d);
        this.SetCaption("Calculation");
    }

    public int GetQuantity()
    {
        return this.quantity;
    }

    public void SetQuantity(int a)
    {
        this.quantity = a;
    }

    /// <summary>
    /// Returns the quantity formatted with format a and the number format of culture d when
    /// TextUtils.CanFormat accepts the pair. Otherwise it returns a placeholder such as "- (X2)"
    /// for a = "X2", so callers always get a string back.
    /// </summary>
    public override string FormatValue(string a, CultureInfo d)
    {
        if (TextUtils.CanFormat(this.GetQuantity(), a))
        {
            return this.GetQuantity().ToString(a, d.NumberFormat);
        }
        return "- (" + a + ")";
    }

    public override string ToDisplayText()
    {
        // Uses the invariant culture with format "0", so the number is written the same way
        // whatever the user's locale. The output matches BuildDescription except for the trailing
        // newline.
        return this.GetKey() + "=" + this.FormatValue("0", CultureInfo.InvariantCulture) + StringPool.GetString(313757252) + this.GetCaption() + StringPool.GetString(313762152) + Environment.NewLine;
    }

    public override string BuildDescription()
    {
        return this.GetKey() + "=" + this.FormatValue("0", CultureInfo.InvariantCulture) + StringPool.GetString(313757252) + this.GetCaption() + StringPool.GetString(313762152);
    }

    /// <summary>
    /// Appends the key and the quantity at the same position in the two parallel lists, so callers
    /// can pair names with values by index.
    /// </summary>
    public override void CollectValues(List<string> a, List<double> d)
    {
        a.Add(this.GetKey());
        d.Add(this.GetQuantity());
    }

    /// <summary>
    /// The match is true only when both the key and the runtime type are equal. On a match it also
    /// copies the other entry's quantity into this one, so calling it changes this entry's state.
    /// </summary>
    public override bool IsCompatibleWith(ConfigEntry a)
    {
        if (!a.GetKey().Equals(this.GetKey()))
        {
            return false;
        }
        if (!a.GetType().Equals(this.GetType()))
        {
            return false;
        }
        // The cast cannot fail here, because the type check just above has already returned false
        // for anything that is not a QuantityItem.
        this.SetQuantity(((QuantityItem)a).GetQuantity());
        return true;
    }
}

/// <summary>
/// Collects layers as slices and writes them to one G-code file inside the job's output folder.
/// </summary>
internal sealed class GcodeExportJob : ExportBase
{
    private string gcodeFilename;

    /// <summary>
    /// Marks the job as prepared, stores the slice count and takes the G-code file name from the
    /// machine settings.
    /// </summary>
    public GcodeExportJob(string a, MiteZa.fsettings.Machine d, MiteZa.fsettings.PrintProfile o, SKBitmap t, int w, float @as) : base(d, a)
    {
        this.SetIsPrepared(true);
        this.SliceCount = w;
        this.SetGcodeFilename(d.GcodeFilename);
    }

    /// <summary>
    /// Path-only constructor. The job starts unprepared and its G-code file name stays null until
    /// SetGcodeFilename is called.
    /// </summary>
    public GcodeExportJob(string a) : base(a)
    {
        this.SetIsPrepared(false);
    }

    public string GetGcodeFilename()
    {
        return this.gcodeFilename;
    }

    public void SetGcodeFilename(string a)
    {
        this.gcodeFilename = a;
    }

    public override string GetOutputName()
    {
        return this.FilePath;
    }

    /// <summary>
    /// Each new slice gets the current slice count as its index, so numbering carries on after
    /// slices already present. For example, with 3 slices stored, the next two layers become slices
    /// 3 and 4. Each slice also takes the layer's Z and thickness values and its parts.
    /// </summary>
    public override void AppendFromList(List<Layer> a)
    {
        Layer o;
        foreach (Layer w in a)
        {
            o = w;
            CaptureMemoryUsage t = new CaptureMemoryUsage(this.Slices.Count, o.ZMm, o.TMm, null);
            t.AssignParts(o.GetParts());
            this.Slices.Add(t);
        }
    }

    public override void ExportFiles(Func<bool> a)
    {
        // With no slices the method returns at once, so no folder is prepared, no file is written
        // and Finish is not called.
        if (this.Slices.Count == 0)
        {
            return;
        }
        this.PrepareOutputFolder();
        // The target path is the output folder plus the platform separator plus the configured
        // G-code file name. The folder must be prepared before the exporter is given this path.
        string d = this.FilePath + FileSystemUtils.GetDirectorySeparator() + this.GetGcodeFilename();
        new GCodeExporter(null, null, d, this.Slices).SetActive(true);
        this.Finish();
    }

    protected override void OnStepChanged(int a)
    {
    }

    /// <summary>
    /// Always returns false, so this job type never reads content back from a stream.
    /// </summary>
    public override bool TryImport(Stream a, string d)
    {
        return false;
    }

    public override void LoadItems(List<TimedTask> a, List<ProgressReporterBase> d, bool o, Func<bool> t)
    {
    }
}

/// <summary>
/// The toolbar command that starts slicing into a chosen folder. It then reports the result and
/// runs the hand-off configured for the machine.
/// </summary>
[MenuItem(CommandCategory.Slice, "\r\nSlicing is started by pressing the green button in the toolbar. You are first asked to select a folder to place the slicing folder. To make sure you are slicing to the desired machine format you will receive a pop-up to double check these settings. Additionally an overview is given of all models/volumes in the building area. At the bottom you can set your slice folder name and optionally zip it when done. Further slice settings are discussed under the machine section. When all settings are as desired you can press the start button.\r\n\r\nThe slice progress is displayed in the popup dialog. Please try not to edit and/or modify the slice folder during slicing. Placing them in a dropbox/googledrive/onedrive as this might result in unexpected errors as these programs try to sync files to the cloud during slicing.\r\n", 0)]
internal sealed class SliceCommand : DocumentBase
{
    public SliceCommand() : base("Slice")
    {
        this.SetTag("slice.svg");
        this.SetDescription("slice.svg");
        this.SetItemType(typeof(StarGeometryScene));
        this.SetLocked(true);
        this.SetVisible(true);
        this.SetPriority(1);
        this.SetCategory(ResourceStrings.LocalizedString1252());
    }

    public override string GetToolName()
    {
        return ResourceStrings.LocalizedString2182();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString2182();
    }

    /// <summary>
    /// After the base notification, opens the slice setup panel built from a resource entry.
    /// </summary>
    protected override void OnChanged(EventArgs a)
    {
        base.OnChanged(a);
        new SliceSetupPanel(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313601372), true)).Update();
    }

    /// <summary>
    /// Installs a new slice job as the session overlay, passing the folder path, the ShowCompletion
    /// callback and the current machine and print profile. The result is reported later through
    /// ShowCompletion, which is why the method returns BackgroundWorkStarted instead of a final
    /// status.
    /// </summary>
    public CommandResult StartSlicing(PathSettings a)
    {
        PrintSession.SetActiveOverlay(new SliceJob2(a.Path, null, new CompletionCallback(this.ShowCompletion), PrintSession.GetCurrentMachine(), PrintSession.GetCurrentPrintProfile()));
        PrintSession.GetActiveOverlay().SetActive(false);
        return CommandResult.BackgroundWorkStarted;
    }

    /// <summary>
    /// Arguments are checked by the path settings filter first. If they are rejected, slicing is
    /// not started and InvalidArguments is returned.
    /// </summary>
    public override CommandResult Execute(params string[] a)
    {
        PathSettings pathSettings = new PathSettings();
        if (!pathSettings.ValidateFilters(a))
        {
            return CommandResult.InvalidArguments;
        }
        return this.StartSlicing(pathSettings);
    }

    public override void Persist()
    {
        PathSettings pathSettings = new PathSettings();
        // Writes the command title, with any "Slice -" text removed, followed by the path settings
        // description to the headless output.
        AppBootstrap.WriteHeadlessLine(this.Title().Replace("Slice -", string.Empty) + " " + pathSettings.DescribeProperties());
    }

    /// <summary>
    /// Writes the message o if it is not empty, and otherwise refreshes the UI theme. In both cases
    /// it then writes Success, even when a message was reported.
    /// </summary>
    public void ShowCompletion(bool a, object d, string o)
    {
        if (!string.IsNullOrEmpty(o))
        {
            AppBootstrap.WriteHeadlessLine(o);
        }
        else
        {
            UiTheme.Refreshed?.Invoke();
        }
        AppBootstrap.WriteHeadlessLine(CommandResult.Success.ToString());
    }

    /// <summary>
    /// Packs the output path and flag into a PostSliceActions object and runs it on the main
    /// thread, because it changes session state and UI.
    /// </summary>
    public void RunAfterSlicing(string a, bool d)
    {
        SliceCommand.PostSliceActions actions = new SliceCommand.PostSliceActions();
        actions.runPostActions = d;
        actions.outputPath = a;
        SelectionHelper.InvokeOnMain(new Action(actions.Execute));
    }

    /// <summary>
    /// Holds the values captured for the main-thread work that runs after slicing.
    /// </summary>
    private sealed class PostSliceActions
    {
        public bool runPostActions;
        public string outputPath;

        /// <summary>
        /// First clears the rebuild flag and the active overlay, refreshes the theme and publishes
        /// the toggle options. When runPostActions is true, nothing more happens. Otherwise the
        /// first enabled option wins, checked in this order: NanoDLP, device connector, HTTP
        /// upload, UDP upload, external program. Each branch returns, so at most one of them runs.
        /// </summary>
        internal void Execute()
        {
            PrintSession.SetIsRebuildPending(false);
            PrintSession.SetActiveOverlay(null);
            UiTheme.Refreshed?.Invoke();
            MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, false, true, true, true, true));
            if (!this.runPostActions)
            {
                if (PrintSession.GetCurrentMachine().NanoDLP)
                {
                    ToolbarCommands.NanoDlp.OpenConnection(this.outputPath);
                    return;
                }
                // When the device connector is set to start after slicing, the HTTP, UDP and
                // external program options are not checked at all. The connector either shows the
                // output in the tool pane or sends the print job directly.
                if (PrintSession.GetCurrentMachine().DeviceConnectorStartAfterSlicing)
                {
                    if (PrintSession.GetCurrentMachine().DeviceConnectorShowInToolPane)
                    {
                        PrintChecksCommand.ActiveProfile = this.outputPath;
                        ToolbarCommands.PrintChecks.RaiseChanged();
                        return;
                    }
                    ToolbarCommands.GenericDeviceConnector.SendPrintJob(this.outputPath);
                    return;
                }
                else
                {
                    if (PrintSession.GetCurrentMachine().HttpUploadStartAfterSlicing)
                    {
                        ToolbarCommands.HttpUpload.UploadSlice(this.outputPath);
                        return;
                    }
                    if (PrintSession.GetCurrentMachine().UdpUploadStartAfterSlicing)
                    {
                        ToolbarCommands.UdpUpload.UploadSlice(this.outputPath);
                        return;
                    }
                    if (PrintSession.GetCurrentMachine().ExternalProgram)
                    {
                        string programName = PrintSession.GetCurrentMachine().ExternalProgramName;
                        // If no program name is configured, a default resource string is used in
                        // the confirmation prompt.
                        if (string.IsNullOrEmpty(programName))
                        {
                            programName = ResourceStrings.ResourceString296();
                        }
                        // The question is skipped when the machine suppresses it. Even after the
                        // user confirms, the program is started only if the output path is not
                        // empty.
                        if (PrintSession.GetCurrentMachine().ExternalProgramSurpressQuestionToOpen || AppBootstrap.GetLogger().Confirm(ResourceStrings.GetString200() + " " + programName + " ?", ResourceStrings.ResourceString296()))
                        {
                            if (!string.IsNullOrEmpty(this.outputPath))
                            {
                                ToolbarCommands.ExternalProgram.RunExternalProgram(this.outputPath);
                            }
                        }
                    }
                    return;
                }
            }
        }
    }
}

/// <summary>
/// A 2D point with 64-bit integer coordinates and an integer Tag, which both constructors default
/// to -1 unless a tag is given.
/// </summary>
public struct LongPoint
{
    public long X;
    public long Y;
    public int Tag;

    public LongPoint(long a, long d)
    {
        this.Tag = -1;
        this.X = a;
        this.Y = d;
    }

    public LongPoint(long a, long d, int o)
    {
        this.Tag = -1;
        this.X = a;
        this.Y = d;
        this.Tag = o;
    }

    /// <summary>
    /// Both operators change copies of their operands, because structs are passed by value, so the
    /// caller's points stay unchanged. The result keeps the left operand's Tag: (5,2) with tag 7
    /// minus (1,1) gives (4,1) with tag 7.
    /// </summary>
    public static LongPoint operator +(LongPoint a, LongPoint d)
    {
        a.X += d.X;
        a.Y += d.Y;
        return a;
    }

    public static LongPoint operator -(LongPoint a, LongPoint d)
    {
        a.X -= d.X;
        a.Y -= d.Y;
        return a;
    }

    /// <summary>
    /// Returns X² + Y², so (3,4) gives 25. Like the other products here, it assumes the values fit
    /// in a long.
    /// </summary>
    public long SquaredLength()
    {
        LongPoint a = this;
        return a.X * a.X + a.Y * a.Y;
    }

    public static long SquaredMagnitude(ref LongPoint a)
    {
        return a.X * a.X + a.Y * a.Y;
    }

    /// <summary>
    /// Builds its result with the two-argument constructor, so o.Tag is always -1, unlike the -
    /// operator, which keeps the tag.
    /// </summary>
    public static void DifferenceTo(ref LongPoint a, ref LongPoint d, out LongPoint o)
    {
        o = new LongPoint(a.X - d.X, a.Y - d.Y);
    }

    /// <summary>
    /// Changes a in place through the ref parameter, with no copy made.
    /// </summary>
    public static void SubtractFrom(ref LongPoint a, ref LongPoint d)
    {
        a.X -= d.X;
        a.Y -= d.Y;
    }

    public static void SumTo(ref LongPoint a, ref LongPoint d, out LongPoint o)
    {
        o = new LongPoint(a.X + d.X, a.Y + d.Y);
    }

    public static void AddTo(ref LongPoint a, ref LongPoint d)
    {
        a.X += d.X;
        a.Y += d.Y;
    }

    /// <summary>
    /// Computes the cross product of the edge from a to d and the edge from d to o. The sign gives
    /// the turn direction at d and zero means the points are collinear. For a=(0,0), d=(1,0),
    /// o=(1,1) it returns 1·1 − 0·0 = 1.
    /// </summary>
    public static long Orientation(ref LongPoint a, ref LongPoint d, ref LongPoint o)
    {
        return (d.X - a.X) * (o.Y - d.Y) - (d.Y - a.Y) * (o.X - d.X);
    }

    /// <summary>
    /// Compares only X and Y, so points with different Tags can still count as the same.
    /// </summary>
    public bool IsSameAs(ref LongPoint a)
    {
        LongPoint d = this;
        if (d.X == a.X && d.Y == a.Y)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True when this point equals a or lies one unit lower in X, in Y or in both. For a=(5,5), the
    /// points (5,5), (4,5), (5,4) and (4,4) match, but (6,5) does not, so the test is one-sided.
    /// </summary>
    public bool IsNeighborOf(ref LongPoint a)
    {
        LongPoint d = this;
        if ((d.X == a.X || d.X == a.X - 1L) && (d.Y == a.Y || d.Y == a.Y - 1L))
        {
            return true;
        }
        return false;
    }

    public override string ToString()
    {
        return "X=" + this.X.ToString() + ",Y=" + this.Y.ToString();
    }
}

/// <summary>
/// Sets up the G-code player page with its help text and error icon, and keeps a weight tracker for
/// the selected G-code.
/// </summary>
internal sealed class ProgressDialog : SetupPage
{
    public ItemWeightUpdater ProgressTracker = new ItemWeightUpdater("SelectGcode");

    public ProgressDialog() : base("GcodePlayer")
    {
        string a = "gcode-error.svg";
        this.AddVertexShader("A_help2", new string[]
        {
            "ToolGcodeHelp",
            "ToolGcodeHelpDesc"
        });
        this.AddFragmentShader(a);
    }

    /// <summary>
    /// Calls ShowAtHeight with the fixed height -1001f.
    /// </summary>
    public void Show(Matrix42 a)
    {
        this.ShowAtHeight(a, -1001f);
    }

    /// <summary>
    /// Sets the line width to 1 and loads the matrix before recording the height on the tracker.
    /// </summary>
    public void ShowAtHeight(Matrix42 a, float d)
    {
        AppBootstrap.GetDeviceService().GlLineWidth(1f);
        this.Load(ref a);
        this.ProgressTracker.SetItemWeight(d);
    }

    /// <summary>
    /// Sets the line width back to 1 after the base reset, so lines keep the same width after a
    /// reset.
    /// </summary>
    public override void ResetProgram()
    {
        base.ResetProgram();
        AppBootstrap.GetDeviceService().GlLineWidth(1f);
    }
}

/// <summary>
/// A help command that cannot be deleted and opens the machine configurator guide page.
/// </summary>
internal sealed class HelpCommand3 : DocumentBase
{
    public HelpCommand3() : base("MachineConfigurator")
    {
        this.SetTag("machine-configurator.svg");
        this.SetDescription("machine-configurator.svg");
        this.SetItemType(typeof(RedFrameIcon));
        this.SetCategory(ResourceStrings.LocalizedString102());
        this.SetDeletable(false);
    }

    public override string GetToolName()
    {
        return ResourceStrings.GetString153();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.GetString153();
    }

    public override bool IsSupported()
    {
        // The guide command is offered only under the Renvatix3D white label.
        return UiTheme.GetWhiteLabel() == MiteZa.WhiteLabel.Renvatix3D;
    }

    /// <summary>
    /// Runs the base notification before opening the guide page through the file launcher.
    /// </summary>
    protected override void OnChanged(EventArgs a)
    {
        base.OnChanged(a);
        FileLauncher.LaunchFile("https://learning.example/machine_configurator_beam.html", null);
    }
}
