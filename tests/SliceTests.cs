using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MiteZa.fsettings;
using MiteZa.objects;
using Xunit;

/// <summary>
/// Slicing and the machine print files: a small box on the
/// current DLP machine, sliced by SliceJob2 as SliceCommand starts it, written in the machine's format.
/// </summary>
[Collection("Program state")]
public class SliceTests : IDisposable
{
    private readonly Machine machine;
    private readonly SliceFormat format;
    private readonly int pixelsX, pixelsY;
    private readonly float sizeX, sizeY, thickness;
    private readonly string folder = Path.Combine(Path.GetTempPath(), "slicetests-" + Guid.NewGuid().ToString("N"));
    private readonly MainPresenter mainForm = AppBootstrap.GetMainForm();
    private readonly IMachineConnection viewMessages = AppBootstrap.GetConfigService();

    public SliceTests()
    {
        Program.StartBehindTheChecks();
        PrintSession.Models.Clear();
        PrintSession.LinkedCopies.Clear();
        PrintSession.ActiveDocument = new UndoHistory();
        machine = PrintSession.GetCurrentMachine();
        (format, pixelsX, pixelsY, sizeX, sizeY) = (machine.SliceFormatId, machine.PixelsX, machine.PixelsY, machine.SizeX, machine.SizeY);
        thickness = PrintSession.GetCurrentPrintProfile().LayerThickness;
        // A low resolution machine and thick layers keep every case tiny.
        machine.PixelsX = 60;
        machine.PixelsY = 40;
        machine.SizeX = 60;
        machine.SizeY = 40;
        PrintSession.GetCurrentPrintProfile().LayerThickness = 100;
        Directory.CreateDirectory(folder);
        Box();
    }

    public void Dispose()
    {
        (machine.SliceFormatId, machine.PixelsX, machine.PixelsY, machine.SizeX, machine.SizeY) = (format, pixelsX, pixelsY, sizeX, sizeY);
        PrintSession.GetCurrentPrintProfile().LayerThickness = thickness;
        PrintSession.Models.Clear();
        PrintSession.Markers.Clear();
        AppBootstrap.SetMainForm(mainForm);
        AppBootstrap.SetConfigService(viewMessages);
        Directory.Delete(folder, true);
    }

    /// <summary>A 10 x 8 x 1 mm box read by the .obj importer and laid on the platform as FinalizeImport does.</summary>
    private static void Box() => Import(new[] { (0, 0, 0), (10, 0, 0), (10, 8, 0), (0, 8, 0), (0, 0, 1), (10, 0, 1), (10, 8, 1), (0, 8, 1) },
        new[] { "1 3 2", "1 4 3", "5 6 7", "5 7 8", "1 2 6", "1 6 5", "2 3 7", "2 7 6", "3 4 8", "3 8 7", "4 1 5", "4 5 8" });

    /// <summary>A 4 x 4 x 1 mm block on the platform and, beside it, a second one floating from 2 to 3 mm.</summary>
    private static void BlockAndFloatingBlock()
    {
        var corners = new[] { (0, 0, 0), (4, 0, 0), (4, 4, 0), (0, 4, 0), (0, 0, 1), (4, 0, 1), (4, 4, 1), (0, 4, 1) };
        var faces = new[] { "1 3 2", "1 4 3", "5 6 7", "5 7 8", "1 2 6", "1 6 5", "2 3 7", "2 7 6", "3 4 8", "3 8 7", "4 1 5", "4 5 8" };
        Import(corners.Concat(corners.Select(c => (c.Item1 + 6, c.Item2, c.Item3 + 2))).ToArray(),
            faces.Concat(faces.Select(f => string.Join(" ", f.Split(' ').Select(i => int.Parse(i) + 8)))).ToArray());
    }

    private static void Import((int, int, int)[] vertices, string[] faces)
    {
        var obj = new StringBuilder();
        foreach (var v in vertices)
            obj.AppendLine(FormattableString.Invariant($"v {v.Item1} {v.Item2} {v.Item3}"));
        foreach (string f in faces)
            obj.AppendLine("f " + f);
        var importer = new ObjImporter(null, null, "box");
        importer.SetFileName("box");
        using (var reader = new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes(obj.ToString())), Encoding.ASCII))
            importer.ParseObj(reader);
        bool headless = AppBootstrap.Headless;
        AppBootstrap.Headless = true;
        importer.OnCompleted();
        importer.FinalizeImport();
        AppBootstrap.Headless = headless;
    }

    /// <summary>Slices the platform as SliceCommand.StartSlicing does, but on this thread; gives the writer.</summary>
    private PrintJob Slice(SliceFormat sliceFormat, string name)
    {
        machine.SliceFormatId = sliceFormat;
        string path = Path.Combine(folder, name);
        string error = null;
        PrintJob written = null;
        var job = new SliceJob2(path, null, (failed, result, message) => { error = failed ? message ?? "failed" : null; written = result as PrintJob; }, machine, PrintSession.GetCurrentPrintProfile());
        job.SetActive(true);
        Assert.Null(error);
        Assert.NotNull(written);
        return written;
    }

    /// <summary>
    /// The print file opened again and added to the platform's jobs as ImportSliceCommand
    /// adds it, then picked in the view as a click on one of its layers picks it.
    /// </summary>
    private PrintJob Reopened(SliceFormat sliceFormat)
    {
        PrintJob written = Slice(sliceFormat, "box");
        var reader = (PrintJob)Activator.CreateInstance(written.GetType(), written.FilePath);
        reader.ImportFiles(() => false);
        PrintSession.Markers.Add(reader);
        reader.SetLayerIndex(0);
        return reader;
    }

    /// <summary>Runs the command as its menu entry does and gives the panel it opens in the main window.</summary>
    private static T OpenedPanel<T>(DocumentBase command)
    {
        AppBootstrap.SetMainForm(new MainPresenter(AppBootstrap.ResourceProvider.GetCache()));
        command.RaiseChanged();
        return Assert.IsType<T>(AppBootstrap.GetMainForm().GetCurrentTool());
    }

    private static TField Field<TField>(object target, string name) =>
        (TField)target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);

    /// <summary>
    /// Presses the panel's run button (the handler it calls) and waits for the check it starts in the
    /// background; the result is shown on the calling thread, as in the console.
    /// </summary>
    private static void PressRun(ProgressDialogBase panel)
    {
        // A running check locks the window's machine/profile and part list panels, which the
        // window's start (MainPresenter.OnStartup) sets up.
        typeof(MainPresenter).GetMethod("Panels_Setup", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(AppBootstrap.GetMainForm(), null);
        // The checks report to the 3D view's message overlay, which the view's load event sets up.
        AppBootstrap.GetMainForm().Workspace.OnLoaded(null, EventArgs.Empty);
        bool headless = AppBootstrap.Headless;
        AppBootstrap.Headless = true;
        try
        {
            panel.GetType().GetMethod("OnSecondaryChanged", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(panel, new object[] { null, EventArgs.Empty });
            for (int i = 0; i < 600 && PrintSession.GetActiveOverlay() != null; i++)
                System.Threading.Thread.Sleep(100);
            Assert.Null(PrintSession.GetActiveOverlay());
        }
        finally
        {
            AppBootstrap.Headless = headless;
        }
    }

    [Fact]
    public void SliceWritesThePngZipOfTheDefaultFormat()
    {
        PrintJob job = Slice(default(SliceFormat), "box.zip");
        Assert.Equal(10, job.SliceCount);
        Assert.True(File.Exists(job.FilePath) || Directory.Exists(job.FilePath), job.FilePath + ": " + string.Join(", ", Directory.GetFileSystemEntries(folder)));
    }

    /// <summary>
    /// From the window: the Slice button opens the slice dialog on the box, its start button slices in the
    /// background, then the dialog is closed. Its folder is the settings' default slice folder, given with a
    /// trailing separator (the dialog joins folder and name with a pooled separator).
    /// </summary>
    [Fact]
    public void TheSliceDialogFromTheSliceButtonWritesThePrintFile()
    {
        AppBootstrap.SetMainForm(new MainPresenter(AppBootstrap.ResourceProvider.GetCache()));
        var settings = PrintSession.GetAppSettings();
        var saved = (settings.DefaultSliceFolder, machine.SliceFileName);
        settings.DefaultSliceFolder = folder + Path.DirectorySeparatorChar;
        // The dialog wants the layer number placeholder in the layer file name (the pooled default
        // carries none); the layer namer's own placeholder numbers the layers.
        machine.SliceFileName = StringPool.GetString(313569855) + StringPool.GetString(313730258);
        // The job's closing line would be a message box; its end is handed on without a main window's loop.
        ActionLog before = AppBootstrap.GetLogger();
        AppBootstrap.SetLogger(new RecordingLog());
        AppBootstrap.Headless = true;
        var bounds = System.Drawing.Rectangle.Empty;
        try
        {
            Program.AnswerDialogs(() => ToolbarCommands.Slice.RaiseChanged(), dialog =>
            {
                bounds = dialog.Bounds;
                dialog.DialogResult = System.Windows.Forms.DialogResult.OK;
                for (int i = 0; i < 600 && PrintSession.GetActiveOverlay() != null; i++)
                    System.Threading.Thread.Sleep(100);
                dialog.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                return false;
            });
        }
        finally
        {
            AppBootstrap.Headless = false;
            AppBootstrap.SetLogger(before);
            (settings.DefaultSliceFolder, machine.SliceFileName) = saved;
        }
        // The whole dialog, its start (OK) button included, fits on the screen (where it stands is the window manager's).
        Assert.True(bounds.Height <= System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height, bounds.ToString());
        // The job's folder and its ten layer files, numbered after the placeholder.
        Assert.Single(Directory.GetDirectories(folder));
        Assert.Equal(10, Directory.GetFiles(folder, "*" + StringPool.GetString(313569855) + "*").Length);
    }

    /// <summary>
    /// ThreeWn: ResinFileExporter hands the model and every layer to the vendor's native library
    /// (SuperfineSDK, a plain stand-in here: stubs/native/SuperfineSDK.c), which writes the file;
    /// the library's layer callback prints one progress line per layer.
    /// </summary>
    [Fact]
    public void ThreeWnHandsEveryLayerToTheNativeLibrary()
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Assert.IsType<ResinFileExporter>(Slice(SliceFormat.ThreeWn, "box"));
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Equal(10, output.ToString().Split('\n').Count(line => line.TrimEnd() == "1" + StringPool.GetString(313764406)));
    }

    /// <summary>
    /// ThreeWn cancelled during its run, as SliceJob2 runs the writer with its cancel check: the layers
    /// after the first are never handed over, and Finish still ends the run.
    /// </summary>
    [Fact]
    public void ThreeWnCancelledAfterItsFirstLayerStillFinishes()
    {
        var exporter = Assert.IsType<ResinFileExporter>(Slice(SliceFormat.ThreeWn, "box"));
        int checks = 0;
        exporter.Run(() => checks++ > 0);
        Assert.Equal(2, checks);
    }

    public static IEnumerable<object[]> Formats() => new[]
    {
        SliceFormat.Png24, SliceFormat.Png32, SliceFormat.Png8, SliceFormat.Png24_MonoScreenXDir, SliceFormat.CWS, SliceFormat.PulseSlicer_RAV,
        SliceFormat.CTB, SliceFormat.CTBSdk, SliceFormat.CXDLP, SliceFormat.CXDLP_V3, SliceFormat.CXDLP_V4,
        SliceFormat.Photon, SliceFormat.Photon_V2, SliceFormat.Cbddlp, SliceFormat.Cbddlp_V2, SliceFormat.PhotonS,
        SliceFormat.PWS, SliceFormat.PWS_Anycubic, SliceFormat.PW0, SliceFormat.PWMX, SliceFormat.M5SP, SliceFormat.PW0_Anycubic,
        SliceFormat.PWSZ, SliceFormat.PWSZ_Vector, SliceFormat.PHZ_SonicMini,
        SliceFormat.Slc, SliceFormat.CLI, SliceFormat.Svg, SliceFormat.GCode_SLA,
        SliceFormat.Tiff1, SliceFormat.Tiff8_Reversed, SliceFormat.CHF, SliceFormat.OSF, SliceFormat.GOO, SliceFormat.PRZ, SliceFormat.Welbetia_3MF,
    }.Select(f => new object[] { f });

    [Theory]
    [MemberData(nameof(Formats))]
    public void SliceWritesTheMachinesPrintFile(SliceFormat sliceFormat)
    {
        PrintJob job = Slice(sliceFormat, "box");
        Assert.Equal(10, job.SliceCount);
        Assert.NotEmpty(Directory.GetFileSystemEntries(folder));
    }

    [Fact]
    public void OsfHeaderTotalLiftIsTheSlowPlusTheFastDistance()
    {
        PrintProfile profile = PrintSession.GetCurrentPrintProfile();
        var saved = (profile.ZLiftDistance, profile.ZLiftDistanceFast);
        (profile.ZLiftDistance, profile.ZLiftDistanceFast) = (2f, 3f);
        try
        {
            Assert.Equal(5f, ((ModelDocument)Reopened(SliceFormat.OSF)).ZLiftDistanceTotal, 3);
        }
        finally
        {
            (profile.ZLiftDistance, profile.ZLiftDistanceFast) = saved;
        }
    }

    [Fact]
    public void SlaCustomOffsetsAreReadAlikeUnderACultureWithADecimalComma()
    {
        var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            Assert.Equal(new List<float> { -0.05f, -0.1f }, PrintProfile.BuildSlicePositions(0.067f, 1f, 0.067f, true, "0,05mm" + Environment.NewLine + "0.1"));
        }
        finally
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    /// <summary>
    /// CHF: the ring 4.5 mm round the box's centre crosses the 10 x 8 mm box in an arc round 0 and one
    /// across ±π, so its PNG row is lit at both of the image's ends.
    /// </summary>
    [Fact]
    public void ChfLightsTheArcAcrossThePiSeam()
    {
        (float width, int nozzles, float radius) = (machine.SwathWidth, machine.SwathNozzleCount, machine.InkjetCircularInnerRadiusMm);
        (machine.SwathWidth, machine.SwathNozzleCount, machine.InkjetCircularInnerRadiusMm) = (8f, 8, 1f);
        try
        {
            Slice(SliceFormat.CHF, "box");
            var png = SkiaSharp.SKBitmap.Decode(Directory.GetFiles(folder).Single(file => file.EndsWith(StringPool.GetString(313759914))));
            // Rows run from the outermost ring inward: row 4 is nozzle 3, at 1 + 3.5 mm.
            Assert.True(png.GetPixel(0, 4).Red > 0 && png.GetPixel(png.Width - 1, 4).Red > 0);
        }
        finally
        {
            (machine.SwathWidth, machine.SwathNozzleCount, machine.InkjetCircularInnerRadiusMm) = (width, nozzles, radius);
        }
    }

    /// <summary>
    /// Bmp1 / Bmp1_Reversed: one 1-bit BMP per layer (named per layer by the layer number
    /// placeholder), 60 x 40 pixels, the box's 10 x 8 mm lit as about 80 1 mm pixels; reversed
    /// writes the same picture inverted.
    /// </summary>
    [Theory]
    [InlineData(SliceFormat.Bmp1, false)]
    [InlineData(SliceFormat.Bmp1_Reversed, true)]
    public void Bmp1WritesAOneBitBmpPerLayer(SliceFormat sliceFormat, bool reversed)
    {
        string fileName = machine.SliceFileName;
        machine.SliceFileName = "box" + StringPool.GetString(313730258);
        try
        {
            PrintJob job = Slice(sliceFormat, "box");
            Assert.Equal(10, job.Slices.Select(slice => slice.Filename).Distinct().Count());
            byte[] bmp = File.ReadAllBytes(job.FilePath + FileSystemUtils.GetDirectorySeparator() + job.Slices[0].Filename);
            Assert.Equal(("BM", bmp.Length, 60, 40, (short)1), (Encoding.ASCII.GetString(bmp, 0, 2), BitConverter.ToInt32(bmp, 2), BitConverter.ToInt32(bmp, 18), BitConverter.ToInt32(bmp, 22), BitConverter.ToInt16(bmp, 28)));
            // Rows of 60 pixels are padded to 8 bytes after the 62-byte header and palette.
            int set = Enumerable.Range(0, 40 * 60).Count(p => (bmp[62 + p / 60 * 8 + p % 60 / 8] & (128 >> p % 60 % 8)) != 0);
            Assert.InRange(reversed ? 2400 - set : set, 70, 90);
        }
        finally
        {
            machine.SliceFileName = fileName;
        }
    }

    /// <summary>
    /// G-code for DLP: with GCodeExportForDlp on, the console slice writes the machine's G-code file
    /// beside the layers: the start lines, the layer lines once per layer with the layer's
    /// placeholders filled in, the end lines (lines joined by the machine's pooled line ending).
    /// </summary>
    [Theory]
    [InlineData(MachineType.DLP)]
    [InlineData(MachineType.DLPSLA)]
    public void GCodeForDlpIsWrittenBesideTheLayers(MachineType type)
    {
        var saved = (machine.Type, machine.GCodeExportForDlp, machine.GCodeStart, machine.GCodeLayer, machine.GCodeEnd, machine.GCodeLineEnding);
        (machine.Type, machine.GCodeExportForDlp, machine.GCodeStart, machine.GCodeLayer, machine.GCodeEnd) = (type, true, "G28", "G1 current_layer current_layer_1", "M84");
        machine.GCodeLineEnding = MiteZa.fjobV2.machineexportfiles.gcode_zaxis.GCodeEndOfLineChar.LF;
        try
        {
            PrintJob job = SliceFromConsole("box");
            string gcode = File.ReadAllText(job.FilePath + FileSystemUtils.GetDirectorySeparator() + machine.GcodeFilename);
            string[] lines = gcode.Split(new[] { StringPool.GetString(313758690) }, StringSplitOptions.None);
            Assert.Equal(new[] { "G28", "G1 0 1" }, lines.Take(2));
            // The SLA-style exporter writes each layer's moves after the layer's lines.
            Assert.Equal(Enumerable.Range(0, 10).Select(i => "G1 " + i + " " + (i + 1)), lines.Where(line => line.StartsWith("G1 ")));
            Assert.Equal(new[] { "M84", "" }, lines.Skip(lines.Length - 2));
        }
        finally
        {
            (machine.Type, machine.GCodeExportForDlp, machine.GCodeStart, machine.GCodeLayer, machine.GCodeEnd, machine.GCodeLineEnding) = saved;
        }
    }

    /// <summary>
    /// G-code templates: a longer variable name is replaced whole, not by a shorter name it starts with; a whole number
    /// of 1000 or more (the off time, 1000 ms) is written without group separators.
    /// </summary>
    [Fact]
    public void GCodeTemplateReplacesLongerNamesWhole()
    {
        SliceFromConsole("box");
        PrintProfile profile = PrintSession.GetCurrentPrintProfile();
        string line = new ScriptTemplate("a z_lift_speed_retract_bottom b initial_exposure_time_sec c z_off_time_ms_1 d").RenderTemplate(0, 10, profile, machine, 0, 0);

        // Decimal values come out in their pooled number formats.
        Assert.Equal("a " + StringPool.GetString(313723746) + " b " + StringPool.GetString(313762683) + " c " + profile.ExposureOffTimeBetweenLayers + " d", line);
    }

    /// <summary>Layer formulas (thickness, exposure): less-or-equal and greater-or-equal pick the branch their comparison gives.</summary>
    [Fact]
    public void LayerFormulaComparesLessOrEqualAndGreaterOrEqual()
    {
        string[] layer = { "n" };
        Assert.Equal(30.0, new FormulaNode2("n<=5?30:3", layer, null).Evaluate(new double[] { 5 }));
        Assert.Equal(3.0, new FormulaNode2("n<=5?30:3", layer, null).Evaluate(new double[] { 6 }));
        Assert.Equal(30.0, new FormulaNode2("n>=5?30:3", layer, null).Evaluate(new double[] { 5 }));
        Assert.Equal(3.0, new FormulaNode2("n>=5?30:3", layer, null).Evaluate(new double[] { 4 }));
    }

    /// <summary>
    /// The file opens again through the reader PrintJob.CreateFromFile names for its format (the
    /// factory's own extension test compares with pooled extensions that the string stand-in does not
    /// give, so the reader is made here as the factory makes it), with the same layer count and the
    /// same sizes in mm and pixels. Pixels of 0.5 mm: OSF stores the pitch in hundredths of a
    /// micrometre in 16 bits, so its pixels can be at most 0.655 mm.
    /// </summary>
    [Theory]
    [InlineData(SliceFormat.CTB)]
    [InlineData(SliceFormat.CTBSdk)]
    [InlineData(SliceFormat.CXDLP)]
    [InlineData(SliceFormat.CXDLP_V3)]
    [InlineData(SliceFormat.CXDLP_V4)]
    [InlineData(SliceFormat.Photon)]
    [InlineData(SliceFormat.Photon_V2)]
    [InlineData(SliceFormat.Cbddlp)]
    [InlineData(SliceFormat.Cbddlp_V2)]
    [InlineData(SliceFormat.PhotonS)]
    [InlineData(SliceFormat.PWS)]
    [InlineData(SliceFormat.PWS_Anycubic)]
    [InlineData(SliceFormat.PW0)]
    [InlineData(SliceFormat.PWMX)]
    [InlineData(SliceFormat.M5SP)]
    [InlineData(SliceFormat.PW0_Anycubic)]
    [InlineData(SliceFormat.PHZ_SonicMini)]
    [InlineData(SliceFormat.OSF)]
    [InlineData(SliceFormat.GOO)]
    [InlineData(SliceFormat.PRZ)]
    public void PrintFileOpensAgainWithItsLayers(SliceFormat sliceFormat)
    {
        (machine.PixelsX, machine.PixelsY) = (120, 80);
        var written = (SliceRendererBase)Slice(sliceFormat, "box");
        var reader = (SliceRendererBase)Activator.CreateInstance(written.GetType(), written.FilePath);
        reader.ImportFiles(() => false);
        Assert.Equal(written.SliceCount, reader.Slices.Count);
        Assert.Equal((60f, 40f), (reader.GetImageSize().VectorX, reader.GetImageSize().VectorY));
        Assert.Equal((120, 80), (reader.GetSliceSize().Start, reader.GetSliceSize().End));
    }

    /// <summary>
    /// The reopened file's first layer shows the box's 10 x 8 mm as about 80 lit 1 mm pixels, and
    /// the writer's own job (masked on writing) still shows the same layer.
    /// </summary>
    [Fact]
    public void ALayerOfTheReopenedFileLightsTheBoxsArea()
    {
        PrintJob written = Slice(SliceFormat.CTB, "box");
        var reader = (PrintJob)Activator.CreateInstance(written.GetType(), written.FilePath);
        reader.ImportFiles(() => false);
        byte[] layer = ((SliceRendererBase)reader).RenderSlicePixels(0);
        Assert.InRange(layer.Count(pixel => pixel != 0), 70, 90);
        Assert.Equal(layer, ((SliceRendererBase)written).RenderSlicePixels(0));
    }

    /// <summary>A layer of the encrypted CXDLP v4 file shows the box's area each time it is read.</summary>
    [Fact]
    public void ALayerOfTheEncryptedFileReadsTheSameEachTime()
    {
        var written = (SliceRendererBase)Slice(SliceFormat.CXDLP_V4, "box");
        byte[] layer = written.RenderSlicePixels(0);
        Assert.InRange(layer.Count(pixel => pixel != 0), 70, 90);
        Assert.Equal(layer, written.RenderSlicePixels(0));
    }

    /// <summary>With direct write to disk the layers are written from the parallel render loop.</summary>
    [Theory]
    [InlineData(SliceFormat.PWSZ)]
    [InlineData(SliceFormat.CTB)]
    [InlineData(default(SliceFormat))]
    public void DirectWriteToDiskWritesEveryLayerFromTheParallelLoop(SliceFormat sliceFormat)
    {
        var settings = PrintSession.GetAppSettings();
        bool direct = settings.ForceDirectWriteToDisk;
        settings.ForceDirectWriteToDisk = true;
        string fileName = machine.SliceFileName;
        // Image files are named per layer by the layer number placeholder in the machine's file name.
        machine.SliceFileName = "box" + StringPool.GetString(313730258);
        try
        {
            PrintJob job = Slice(sliceFormat, "box");
            Assert.Equal(10, job.SliceCount);
            Assert.NotEmpty(Directory.GetFileSystemEntries(folder));
        }
        finally
        {
            settings.ForceDirectWriteToDisk = direct;
            machine.SliceFileName = fileName;
        }
    }

    /// <summary>Runs SliceCommand as the console does: Execute starts SliceJob2, then wait as ExecuteCommand waits.</summary>
    private PrintJob SliceFromConsole(string name)
    {
        // The filter must hold the pooled key/value separator that ValidateFilters looks for.
        string path = Path.Combine(folder, name) + StringPool.GetString(313782700);
        var before = PrintSession.GetActiveOverlay();
        Assert.Equal(CommandResult.BackgroundWorkStarted, ToolbarCommands.Slice.Execute("Path=" + path));
        for (int i = 0; i < 600 && PrintSession.GetActiveOverlay() != null && PrintSession.GetActiveOverlay().IsOpen(); i++)
            System.Threading.Thread.Sleep(100);
        var job = ((SliceJob2)PrintSession.GetActiveOverlay()).GetExporter();
        PrintSession.SetActiveOverlay(before);
        return job;
    }

    [Fact]
    public void SliceCommandRunsFromTheConsoleInTheBackground()
    {
        PrintJob job = SliceFromConsole("box");
        Assert.Equal(10, job.SliceCount);
        Assert.NotEmpty(Directory.GetFileSystemEntries(folder));
    }

    [Fact]
    public void SliceCommandRefusesAMalformedFilter()
    {
        var overlay = PrintSession.GetActiveOverlay();
        Assert.Equal(CommandResult.InvalidArguments, ToolbarCommands.Slice.Execute("Path"));
        Assert.Same(overlay, PrintSession.GetActiveOverlay());
    }

    [Fact]
    public void ExtraJobFilesAreWrittenNextToTheJob()
    {
        var extra = new[] { MachineExportFileType.JobJson, MachineExportFileType.JobXml, MachineExportFileType.MachineXml, MachineExportFileType.SlicePartsLog }
            .Select((type, i) => new MachineExportFile(machine.Id, i) { FTypeId = type, FFileName = "extra" + i + ".txt" }).ToList();
        machine.exportfiles.AddRange(extra);
        try
        {
            PrintJob job = SliceFromConsole("box");
            // The program joins the names with its (pooled) directory separator.
            foreach (var file in extra)
                Assert.True(File.Exists(job.FilePath + FileSystemUtils.GetDirectorySeparator() + file.FFileName), file.FTypeId.ToString());
        }
        finally
        {
            extra.ForEach(file => machine.exportfiles.Remove(file));
        }
    }

    [Fact]
    public void ThePrintSummaryHoldsTheEstimatedTimeAndResin()
    {
        var job = (AnycubicZipJob)Slice(SliceFormat.PWSZ, "box");
        PrintSummary summary = job.GetExposureSettings();
        Assert.Equal(PrintSession.GetCurrentPrintProfile().CalculatePrintSeconds(machine, 10), summary.PrintTime);
        Assert.True(summary.PrintTime > 0);
        // 10 x 8 x 1 mm is 80 mm3, stored as 0.08 ml.
        Assert.Equal(0.08f, summary.Volume, 3);
    }

    [Fact]
    public void AdaptiveLayersAreThinnerOnTheSlopedRoof()
    {
        // A 10 x 8 mm house: upright walls to 1 mm, then a shallow gable roof with its ridge at 2 mm.
        PrintSession.Models.Clear();
        Import(new[] { (0, 0, 0), (10, 0, 0), (10, 8, 0), (0, 8, 0), (0, 0, 1), (10, 0, 1), (10, 8, 1), (0, 8, 1), (5, 0, 2), (5, 8, 2) },
            new[] { "1 3 2", "1 4 3", "1 2 6", "1 6 5", "2 3 7", "2 7 6", "3 4 8", "3 8 7", "4 1 5", "4 5 8",
                    "5 6 9", "8 10 7", "5 9 10", "5 10 8", "6 7 10", "6 10 9" });
        // The thickness limit scales with the pixel pitch: 0.1 mm here, so the 1:5 roof asks for 0.02 mm.
        (machine.PixelsX, machine.PixelsY) = (600, 400);
        PrintProfile profile = PrintSession.GetCurrentPrintProfile();
        var (mode, skip) = (profile.LayerMode, profile.AdaptiveLayerThicknessSkipBottomLayers);
        (profile.LayerMode, profile.AdaptiveLayerThicknessSkipBottomLayers) = (FLayerMode.AdaptiveOnSurfaceAngle, false);
        try
        {
            PrintSession.RefreshSliceState();
            var layers = Assert.IsType<AdaptiveLayerPlanner>(PrintSession.GetSlicer()).Items();
            float Thickest(Func<LayerInfo, bool> where) => layers.Where(where).Max(l => l.Length);
            Assert.Equal(0.1f, Thickest(l => l.Center < 0.9f), 3);
            Assert.True(Thickest(l => l.Center > 1.1f) < 0.1f);
            Assert.Equal(2f, layers.Sum(l => l.Length), 2);
        }
        finally
        {
            (profile.LayerMode, profile.AdaptiveLayerThicknessSkipBottomLayers) = (mode, skip);
            PrintSession.RefreshSliceState();
        }
    }

    /// <summary>A profile without machine energy gives an exponential adaptive exposure past the int range; it is capped.</summary>
    [Fact]
    public void AdaptiveExponentialExposureWithoutMachineEnergyIsCapped()
    {
        PrintProfile profile = PrintSession.GetCurrentPrintProfile();
        var (mode, skip, type, energy) = (profile.LayerMode, profile.AdaptiveLayerThicknessSkipBottomLayers, profile.AdaptiveLayerExposureType, profile.ExposureEnergyMachine);
        (profile.LayerMode, profile.AdaptiveLayerThicknessSkipBottomLayers) = (FLayerMode.AdaptiveOnSurfaceAngle, false);
        (profile.AdaptiveLayerExposureType, profile.ExposureEnergyMachine) = (AdaptiveLayerExposureType.Exponential, 0f);
        try
        {
            PrintSession.RefreshSliceState();
            var planner = Assert.IsType<AdaptiveLayerPlanner>(PrintSession.GetSlicer());
            Assert.Equal(int.MaxValue, planner.GetExposureTime(0, profile, machine));
        }
        finally
        {
            (profile.LayerMode, profile.AdaptiveLayerThicknessSkipBottomLayers) = (mode, skip);
            (profile.AdaptiveLayerExposureType, profile.ExposureEnergyMachine) = (type, energy);
            PrintSession.RefreshSliceState();
        }
    }

    [Fact]
    public void DataTableLayersReadTheirDecimalThicknessUnderACommaCulture()
    {
        PrintProfile profile = PrintSession.GetCurrentPrintProfile();
        var (mode, data, culture) = (profile.LayerMode, profile.LayerThicknessData, System.Threading.Thread.CurrentThread.CurrentCulture);
        (profile.LayerMode, profile.LayerThicknessData) = (FLayerMode.DataTable, "100 50.5");
        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            PrintSession.RefreshSliceState();
            // 50.5 micrometres, not 505.
            Assert.Equal(0.0505f, Assert.IsType<LayerProfileLoader>(PrintSession.GetSlicer()).Items().First().Length, 4);
        }
        finally
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            (profile.LayerMode, profile.LayerThicknessData) = (mode, data);
            PrintSession.RefreshSliceState();
        }
    }

    [Fact]
    public void JobPropertiesShowThePickedJob()
    {
        PrintJob job = Reopened(SliceFormat.CTB);
        var panel = OpenedPanel<ActiveSelectionPanel>(ToolbarCommands.ShowJobProperties);
        Assert.Same(job, Field<System.Windows.Forms.PropertyGrid>(panel, "selectionButton").SelectedObject);
    }

    /// <summary>The job summary shows the statistics of the layer shown in the view: the box's 80 mm2.</summary>
    [Fact]
    public void JobSummaryShowsTheViewedLayersBuildArea()
    {
        PrintJob job = Reopened(SliceFormat.CTB);
        job.SetLayerCount(0);
        var panel = OpenedPanel<ResinSelectionPanel>(ToolbarCommands.JobSummary);
        var statistics = Assert.IsType<SliceStatistics>(Field<System.Windows.Forms.PropertyGrid>(panel, "resinInfo").SelectedObject);
        Assert.InRange(statistics.SurfaceMm2, 70f, 90f);
    }

    [Fact]
    public void DiagnoseFindsTheFloatingBlockAsOneIsland()
    {
        PrintSession.Models.Clear();
        BlockAndFloatingBlock();
        var job = (SliceRendererBase)Reopened(SliceFormat.CTB);
        PressRun(OpenedPanel<SizeSettingsPanel>(ToolbarCommands.Diagnose));
        Assert.Single(job.settingsHolder.GetIslands());
    }

    /// <summary>
    /// ExportJobPlugin asks for the new file name in a save dialog; from there it runs as the
    /// command does: the header value edited in the job's properties is in the new file.
    /// </summary>
    [Fact]
    public void ReExportWritesTheEditedHeaderValue()
    {
        var job = (ResinPrintFile)Reopened(SliceFormat.CTB);
        job.ExposureTimeSeconds = 7.5f;
        job.FilePath = Path.Combine(folder, "edited");
        Assert.True(job.InitExport());
        string error = null;
        new PollingTask((failed, message) => error = failed ? message ?? "stopped" : error, (message, done, total, name) => { }, job).SetActive(true);
        Assert.Null(error);
        var again = new ResinPrintFile(job.FilePath);
        again.ImportFiles(() => false);
        Assert.Equal(7.5f, again.ExposureTimeSeconds);
        Assert.Equal(job.Slices.Count, again.Slices.Count);
    }

    /// <summary>Reversed 1-bit TIFF: a sampled (second set) pixel clears its bit, as it sets it in the plain TIFF.</summary>
    [Fact]
    public void ReversedOneBitTiffShowsASampledPixel()
    {
        // 1-bit jobs rasterize without anti-aliasing (SliceExportDocument); full level 15 is lit.
        PixelPacking.SetMode(AntiAliasingSamples.None);
        var sink = new TiffBitmapWriter(new IntRange(8, 1), new Vector2(100f, 100f), true, 1);
        long lit = 0, sum = 0;
        sink.BeginRow(0);
        sink.WriteFill(0, 0, 0, 15, true, ref lit, ref sum);
        sink.EndRow(0);
        sink.Finish();
        var row = new byte[1];
        using (var tiff = BitMiracle.LibTiff.Classic.Tiff.ClientOpen("layer", "r", new MemoryStream(sink.GetData()), new BitMiracle.LibTiff.Classic.TiffStream()))
            tiff.ReadScanline(row, 0);
        Assert.Equal(0x7F, row[0]);
    }

    /// <summary>A layer whose last pixel stands alone ends in a one-byte token; it decodes too.</summary>
    [Fact]
    public void LayerCodecsKeepALoneLastPixel()
    {
        Assert.Equal(new byte[] { 0, 0, 200 }, PixelRunCodec.DecodeSpanRuns(3, 1, PixelRunCodec.EncodeVarintRuns(new byte[] { 0, 0, 200 }, 3, 1)));
        Assert.Equal(new byte[] { 0, 0, 255 }, PixelRunCodec.DecodeParityRuns(3, 1, PixelRunCodec.EncodeFlaggedRuns(new byte[] { 0, 0, 255 }, 3, 1, 0)));
    }

    [Theory]
    [InlineData(true, 1)]
    [InlineData(false, 0)]
    public void PrintChecksCountTheIslandsOfThePartsOnThePlatform(bool floatingBlock, int islands)
    {
        if (floatingBlock)
        {
            PrintSession.Models.Clear();
            BlockAndFloatingBlock();
        }
        PressRun(OpenedPanel<SupportSettingsPanel2>(ToolbarCommands.PrintChecks2));
        Assert.Equal(islands, PrintSession.Models.Sum(model => model.supportRenderer.GetIslandCount()));
    }
}
