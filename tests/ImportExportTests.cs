using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

/// <summary>
/// Model import and export and the project file. Input is a unit cube (12 triangles) made
/// here; files carry the extension id FileImportExport compares with ("s" + id of the hidden extension).
/// </summary>
[Collection("Program state")]
public class ImportExportTests : IDisposable
{
    private static readonly float[][] CubeCorners =
    {
        new[] { 0f, 0f, 0f }, new[] { 10f, 0f, 0f }, new[] { 10f, 10f, 0f }, new[] { 0f, 10f, 0f },
        new[] { 0f, 0f, 10f }, new[] { 10f, 0f, 10f }, new[] { 10f, 10f, 10f }, new[] { 0f, 10f, 10f },
    };

    private static readonly int[][] CubeFaces =
    {
        new[] { 0, 2, 1 }, new[] { 0, 3, 2 }, new[] { 4, 5, 6 }, new[] { 4, 6, 7 },
        new[] { 0, 1, 5 }, new[] { 0, 5, 4 }, new[] { 1, 2, 6 }, new[] { 1, 6, 5 },
        new[] { 2, 3, 7 }, new[] { 2, 7, 6 }, new[] { 3, 0, 4 }, new[] { 3, 4, 7 },
    };

    private static string TempFile(int extensionId) => TempFile("." + StringPool.GetString(extensionId));

    /// <summary>A 5 mm tetrahedron of 4 triangles as OBJ lines.</summary>
    private static readonly string[] Tetrahedron = { "v 0 0 0", "v 5 0 0", "v 0 5 0", "v 0 0 5", "f 1 3 2", "f 1 2 4", "f 2 3 4", "f 1 4 3" };

    // One folder per run: other runs of the suite on the machine use their own. Emptied after each test.
    private static readonly string Folder = Path.Combine(Path.GetTempPath(), "miteza-io-" + System.Diagnostics.Process.GetCurrentProcess().Id);

    /// <summary>The program's main thread before the test: CubeInScene makes the test's thread the main thread.</summary>
    private readonly int uiThread = AppBootstrap.UiThreadId;

    private static bool cubeInScene;

    public void Dispose()
    {
        if (cubeInScene)
        {
            cubeInScene = false;
            FileImportExport.ResetScene();
            AppBootstrap.UiThreadId = uiThread;
        }
        if (Directory.Exists(Folder))
            Directory.Delete(Folder, true);
    }

    private static string TempFile(string extension)
    {
        Directory.CreateDirectory(Folder);
        return Path.Combine(Folder, "cube" + extension);
    }

    private static string Num(float f) => f.ToString(CultureInfo.InvariantCulture);

    private static string BinaryStlCube()
    {
        string path = TempFile(313755577);
        using (var w = new BinaryWriter(File.Create(path)))
        {
            w.Write(new byte[80]);
            w.Write(CubeFaces.Length);
            foreach (int[] f in CubeFaces)
            {
                float[] a = CubeCorners[f[0]], b = CubeCorners[f[1]], d = CubeCorners[f[2]];
                float[] u = { b[0] - a[0], b[1] - a[1], b[2] - a[2] }, v = { d[0] - a[0], d[1] - a[1], d[2] - a[2] };
                float[] n = { u[1] * v[2] - u[2] * v[1], u[2] * v[0] - u[0] * v[2], u[0] * v[1] - u[1] * v[0] };
                float len = (float)Math.Sqrt(n[0] * n[0] + n[1] * n[1] + n[2] * n[2]);
                w.Write(n[0] / len); w.Write(n[1] / len); w.Write(n[2] / len);
                foreach (int i in f)
                    foreach (float c in CubeCorners[i])
                        w.Write(c);
                w.Write((short)0);
            }
        }
        return path;
    }

    /// <summary>Runs an importer the way FileImportExport.StartImport does (synchronously) and returns it.</summary>
    private static ImporterBase Import(Func<CompletionCallback, ImporterBase> make)
    {
        Program.StartBehindTheChecks();
        string error = null;
        bool done = false;
        ImporterBase importer = make((failed, result, message) => { done = true; error = failed || !string.IsNullOrEmpty(message) ? message ?? "failed" : null; });
        importer.SetActive(true);
        Assert.True(done);
        Assert.Null(error);
        return importer;
    }

    private static int Triangles(ImporterBase importer) =>
        importer.importedParts.Sum(p => p.GetChildren().Sum(m => m.triangles.Length));

    [Fact]
    public void ImportBinaryStl()
    {
        string path = BinaryStlCube();
        ImporterBase importer = Import(cb => new StlImporter(cb, FileImportExport.ReportLocation, path));
        Assert.Single(importer.importedParts);
        Assert.Equal(12, Triangles(importer));
    }

    [Fact]
    public void ImportAsciiStl()
    {
        string path = TempFile(313755577);
        var sb = new StringBuilder("solid cube\n");
        foreach (int[] f in CubeFaces)
        {
            sb.Append("  facet normal 0 0 0\n    outer loop\n");
            foreach (int i in f)
                sb.Append("      vertex " + string.Join(" ", CubeCorners[i].Select(Num)) + "\n");
            sb.Append("    endloop\n  endfacet\n");
        }
        File.WriteAllText(path, sb.Append("endsolid cube\n").ToString());
        ImporterBase importer = Import(cb => new StlImporter(cb, FileImportExport.ReportLocation, path));
        Assert.Equal(12, Triangles(importer));
    }

    [Fact]
    public void ImportObj()
    {
        string path = TempFile(313756955);
        File.WriteAllLines(path, CubeCorners.Select(c => "v " + string.Join(" ", c.Select(Num)))
            .Concat(CubeFaces.Select(f => "f " + string.Join(" ", f.Select(i => (i + 1).ToString())))));
        ImporterBase importer = Import(cb => new ObjImporter(cb, FileImportExport.ReportLocation, path));
        Assert.Equal(12, Triangles(importer));
    }

    [Fact]
    public void ImportObjWhoseFacesAlsoNameTextureAndNormalIndices()
    {
        // Faces as "v/vt/vn" and "v//vn": only the index before the first slash is a vertex.
        string path = TempFile(313756955);
        File.WriteAllLines(path, CubeCorners.Select(c => "v " + string.Join(" ", c.Select(Num)))
            .Concat(CubeFaces.Select((f, n) => "f " + string.Join(" ", f.Select(i => (i + 1) + (n % 2 == 0 ? "/1/1" : "//1"))))));
        ImporterBase importer = Import(cb => new ObjImporter(cb, FileImportExport.ReportLocation, path));
        Assert.Equal(12, Triangles(importer));
    }

    [Fact]
    public void ImportAsciiPly()
    {
        // SplitRecord splits an element line at a hidden delimiter, so the header carries its stand-in.
        string path = TempFile(313753632), gap = StringPool.GetString(313760837);
        var lines = new List<string> { "ply", "format ascii 1.0", "element" + gap + "vertex" + gap + "8", "property float x", "property float y", "property float z",
            "element" + gap + "face" + gap + "12", "property list uchar int vertex_index", "end_header" };
        lines.AddRange(CubeCorners.Select(c => string.Join(" ", c.Select(Num))));
        lines.AddRange(CubeFaces.Select(f => "3 " + string.Join(" ", f)));
        File.WriteAllLines(path, lines);
        ImporterBase importer = Import(cb => new PlyImporter(cb, FileImportExport.ReportLocation, path, MiteZa.fsettings.FUnit.Millimeters));
        Assert.Equal(12, Triangles(importer));
    }

    [Fact]
    public void ImportBinaryPlyWithCrLfHeader()
    {
        // A header written with Windows line ends: the data starts after the LF of "end_header".
        string path = TempFile(313753632), gap = StringPool.GetString(313760837);
        string header = string.Join("\r\n", "ply", "format binary_little_endian 1.0", "element" + gap + "vertex" + gap + "8", "property float x",
            "property float y", "property float z", "element" + gap + "face" + gap + "12", "property list uchar int vertex_index", "end_header") + "\r\n";
        using (var w = new BinaryWriter(File.Create(path)))
        {
            w.Write(Encoding.ASCII.GetBytes(header));
            foreach (float[] c in CubeCorners)
                foreach (float f in c)
                    w.Write(f);
            foreach (int[] f in CubeFaces)
            {
                w.Write((byte)3);
                foreach (int i in f)
                    w.Write(i);
            }
        }
        ImporterBase importer = Import(cb => new PlyImporter(cb, FileImportExport.ReportLocation, path, MiteZa.fsettings.FUnit.Millimeters));
        Assert.Equal(12, Triangles(importer));
    }

    /// <summary>
    /// The cube in the scene as FileImportExport.ReportResult puts an import there; after the test Dispose clears the
    /// scene and gives the main thread back.
    /// </summary>
    private static void CubeInScene()
    {
        cubeInScene = true;
        Program.StartBehindTheChecks();
        // As the start does before its first scene: machine and print profile chosen.
        AppBootstrap.LoadMachineAndProfile();
        FileImportExport.ResetScene();
        string path = BinaryStlCube();
        // The result is handed over on the main thread; the test thread is the program's main thread here.
        AppBootstrap.UiThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
        ImportIntoScene(new StlImporter(FileImportExport.ReportResult, FileImportExport.ReportLocation, path));
        Assert.Single(PrintSession.Models);
    }

    /// <summary>
    /// Runs the import as FileImportExport.StartImport does, laid out on this thread as in a headless run: the test thread has no
    /// message loop for the layout's continuation, which would otherwise run later on a pool thread, racing the test's next steps.
    /// </summary>
    private static void ImportIntoScene(ImporterBase importer)
    {
        bool headless = AppBootstrap.Headless;
        AppBootstrap.Headless = true;
        try
        {
            FileImportExport.StartImport(importer, true);
        }
        finally
        {
            AppBootstrap.Headless = headless;
        }
    }

    /// <summary>The cube and, imported after it, the tetrahedron in the scene.</summary>
    private static void CubeAndTetrahedronInScene()
    {
        CubeInScene();
        string path = TempFile(313756955);
        File.WriteAllLines(path, Tetrahedron);
        ImportIntoScene(new ObjImporter(FileImportExport.ReportResult, FileImportExport.ReportLocation, path));
        Assert.Equal(2, PrintSession.Models.Count);
    }

    [Fact]
    public void ASecondAutoPlacedCubeIsPlacedBesideTheFirst()
    {
        CubeInScene();
        var placement = PrintSession.GetAppSettings().ImportPlacement;
        PrintSession.GetAppSettings().ImportPlacement = MiteZa.code.ImportPartPlacement.AutoArrange;
        try
        {
            ImportIntoScene(new StlImporter(FileImportExport.ReportResult, FileImportExport.ReportLocation, BinaryStlCube()));
            Assert.Equal(2, PrintSession.Models.Count);
            BoundingBox3 a = PrintSession.Models[0].GetClipBox(), b = PrintSession.Models[1].GetClipBox();
            Assert.True(a.GetMax().X <= b.GetMin().X || b.GetMax().X <= a.GetMin().X || a.GetMax().Y <= b.GetMin().Y || b.GetMax().Y <= a.GetMin().Y);
        }
        finally
        {
            PrintSession.GetAppSettings().ImportPlacement = placement;
        }
    }

    private static void Export(FileOperationBase exporter)
    {
        string error = "not run";
        exporter.resultCallback = (ok, message) => error = string.IsNullOrEmpty(message) ? null : message;
        exporter.SetWriter((a, b, c, d) => { });
        exporter.SetActive(true);
        Assert.Null(error);
    }

    private static int RoundTrip(Func<string, FileOperationBase> exporter, string extension, Func<CompletionCallback, string, ImporterBase> importer, Func<ImporterBase, int> measure = null)
    {
        CubeInScene();
        string path = TempFile(extension);
        File.Delete(path);
        Export(exporter(path));
        return (measure ?? Triangles)(Import(cb => importer(cb, path)));
    }

    [Fact]
    public void ExportStlAndReadBack()
    {
        Assert.Equal(12, RoundTrip(p => new StlExporter(null, null, p, new MiteZa.fsettings.FExportStlSettings(), false), "." + StringPool.GetString(313769306),
            (cb, p) => new StlImporter(cb, FileImportExport.ReportLocation, p)));
    }

    [Fact]
    public void ExportAmfAndReadBack()
    {
        Assert.Equal(12, RoundTrip(p => new AdditiveManufacturingExporter(null, null, p, false), "." + StringPool.GetString(313769275),
            (cb, p) => new AmfImporter(cb, FileImportExport.ReportLocation, p, true)));
    }

    [Fact]
    public void ExportStlcAndReadBack()
    {
        Assert.Equal(12, RoundTrip(p => new StlcExporter(null, null, p, false), "." + StringPool.GetString(313763995),
            (cb, p) => new StlcImporter(cb, FileImportExport.ReportLocation, p)));
    }

    [Fact]
    public void SaveProjectAndOpenIt()
    {
        Assert.Equal(12, RoundTrip(p => new ProjectFileSaver(null, null, p, false), ".prj",
            (cb, p) => new ProjectFileLoader(cb, FileImportExport.ReportLocation, p)));
    }

    /// <summary>A 3MF package with one model part, named as ThreeMfImporter looks for it (hidden prefix and suffix).</summary>
    private static string ThreeMfPackage(string modelXml)
    {
        string path = TempFile(".3mf");
        File.Delete(path);
        using (var zip = new Ionic.Zip.ZipFile())
        {
            zip.AddEntry(StringPool.GetString(313572053) + "model" + StringPool.GetString(313572064), modelXml);
            zip.Save(path);
        }
        return path;
    }

    [Fact]
    public void StlcOfTwoMeshesReadsBackWithEveryTriangleOnItsOwnVertices()
    {
        CubeAndTetrahedronInScene();
        string path = TempFile("." + StringPool.GetString(313763995));
        Export(new StlcExporter(null, null, path, false));
        ConnectedMesh mesh = (ConnectedMesh)Import(cb => new StlcImporter(cb, FileImportExport.ReportLocation, path)).importedParts.Single().GetChildren().Single();
        Assert.Equal(12 + 4, mesh.GetTriangles().Length);
        // Every one of the 8 + 4 vertices is used: the tetrahedron's triangles do not point at the cube's vertices.
        Assert.Equal(Enumerable.Range(0, 8 + 4), mesh.GetTriangles().SelectMany(t => new[] { t.Vertices[0], t.Vertices[1], t.Vertices[2] }).Distinct().OrderBy(i => i));
    }

    [Fact]
    public void TheImportCheckPageAddsEachPartOfATwoPartAmfOnce()
    {
        CubeAndTetrahedronInScene();
        string path = TempFile("." + StringPool.GetString(313769275));
        Export(new AdditiveManufacturingExporter(null, null, path, false));
        FileImportExport.ResetScene();
        // The import as ImportFile makes it for the import-with-repair command (skipExisting): its result opens the check page,
        // whose OK adds the checked parts; once they are in, the page is closed.
        Program.AnswerDialogs(() => ImportIntoScene(new AmfImporter(FileImportExport.ReportResult, FileImportExport.ReportLocation, path) { skipExisting = true }), page =>
        {
            Assert.False(page.GetCanExecute()());
            for (int i = 0; i < 200 && PrintSession.GetActiveOverlay() != null; i++)
                System.Threading.Thread.Sleep(50);
            page.Close();
            return false;
        });
        Assert.Equal(new[] { 12, 4 }, PrintSession.Models.Select(m => m.GetChildren().Sum(c => c.triangles.Length)));
    }

    [Fact]
    public void Export3mfAndReadBack()
    {
        // The exporter names its model part plainly; the importer's entry names are hidden, so the part is repacked.
        Assert.Equal(12, RoundTrip(p => new ThreeMfExporter(null, null, p, false), ".3mf", (cb, p) =>
        {
            string xml;
            using (var zip = Ionic.Zip.ZipFile.Read(p))
            using (var r = new StreamReader(zip["3D/3dmodel.model"].OpenReader()))
                xml = r.ReadToEnd();
            return new ThreeMfImporter(cb, FileImportExport.ReportLocation, ThreeMfPackage(xml));
        }));
    }

    [Fact]
    public void Import3mf()
    {
        string ns = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02";
        string path = ThreeMfPackage("<model unit=\"millimeter\" xmlns=\"" + ns + "\"><resources><object id=\"1\" type=\"model\"><mesh><vertices>"
            + string.Concat(CubeCorners.Select(c => $"<vertex x=\"{Num(c[0])}\" y=\"{Num(c[1])}\" z=\"{Num(c[2])}\"/>"))
            + "</vertices><triangles>" + string.Concat(CubeFaces.Select(f => $"<triangle v1=\"{f[0]}\" v2=\"{f[1]}\" v3=\"{f[2]}\"/>"))
            + "</triangles></mesh></object></resources><build><item objectid=\"1\"/></build></model>");
        ImporterBase importer = Import(cb => new ThreeMfImporter(cb, FileImportExport.ReportLocation, path));
        Assert.Single(importer.importedParts);
        Assert.Equal(12, Triangles(importer));
    }

    /// <summary>Slice-stack imports (settings as saved: kept as slices, not meshed) hold their outlines in a GeometryLayer2.</summary>
    private static int Layers(ImporterBase importer) =>
        importer.importedParts.SelectMany(p => p.GetChildren()).OfType<GeometryLayer2>().Sum(l => l.GetLayers().Count);

    [Fact]
    public void ExportSlcAndImportIt()
    {
        Program.StartBehindTheChecks();
        var s = PrintSession.GetAppSettings().ImportSlcSettings;
        Assert.True(0 < RoundTrip(p => new SlcExportJob(null, null, p, PrintSession.GetAppSettings().ExportSlcSettings, false), ".slc",
            (cb, p) => new SliceFileImporter(cb, FileImportExport.ReportLocation, p, !s.ImportSLC, s.XYResolution, s.KeepSLCFile, s.ReduceMesh, (int)s.ReduceMeshPct, s.UseMultiThreading, s.SplitIntoSeperateParts), Layers));
    }

    [Fact]
    public void SeparateStlAndSlcFilesGiveALinkedCopyUnderTheCubesNameAFileOfItsOwn()
    {
        CubeInScene();
        // A linked copy beside the cube under the cube's name (a rename checks only the other models' names).
        PrintSession.LinkedCopies.Add(new MiteZa.fobject.FLinkedCopy(PrintSession.Models[0], new Vector32(20f, 0f, 0f)));
        var slc = PrintSession.GetAppSettings().ExportSlcSettings;
        bool separate = slc.SeperateFiles;
        slc.SeperateFiles = true;
        try
        {
            string stlFolder = TempFile(".stl-parts"), slcFolder = TempFile(".slc-parts");
            Export(new StlExporter(null, null, stlFolder, new MiteZa.fsettings.FExportStlSettings { SeperateFiles = true }, false));
            Export(new SlcExportJob(null, null, slcFolder, slc, false));
            // The folder separator is a hidden string: the files lie beside the folder, their names joined by its stand-in.
            foreach (string folder in new[] { stlFolder, slcFolder })
                Assert.Equal(2, Directory.GetFiles(Path.GetDirectoryName(folder), Path.GetFileName(folder) + FileSystemUtils.GetDirectorySeparator() + "*").Length);
        }
        finally
        {
            slc.SeperateFiles = separate;
        }
    }

    [Fact]
    public void ImportSvgSliceStack()
    {
        Program.StartBehindTheChecks();
        // The exporter writes its markup as hidden strings, so the stack is made here with the names the importer compares.
        Func<int, string> h = StringPool.GetString;
        string square = string.Join(h(313760837), new[] { "0,0", "10,0", "10,10", "0,10" });
        string path = TempFile(".svg");
        File.WriteAllText(path, "<svg xmlns=\"http://www.w3.org/2000/svg\">" + string.Concat(new[] { "0.05", "0.1" }.Select(z =>
            $"<{h(313573327)} {h(313611809)}=\"{z}\"><{h(313561297)} {h(313573308)}=\"{square}\"/></{h(313573327)}>")) + "</svg>");
        var s = PrintSession.GetAppSettings().ImportSvgSettings;
        ImporterBase importer = Import(cb => new SvgImportJob(cb, FileImportExport.ReportLocation, path, !s.ImportSvg, s.XYResolution, s.KeepSvgFile, s.ReduceMesh, (int)s.ReduceMeshPct));
        Assert.Equal(2, Layers(importer));
    }

    [Fact]
    public void ImportGcode()
    {
        string path = TempFile(313753981);
        File.WriteAllLines(path, new[] { "; Perimeter", "G1 Z0.2 F600", "G1 X0 Y0", "G1 X10 Y0", "G1 X10 Y10", "G1 Z0.4", "G1 X0 Y10", "G1 X0 Y0" });
        ImporterBase importer = Import(cb => new GCodeImporter(cb, FileImportExport.ReportLocation, path));
        Assert.NotEmpty(((GCodeImporter)importer).GetModel().GetLayerSegments());
    }

    [Fact]
    public void ImportGcodeKeepsAMissingAxisAndTheDrawnLayerHeight()
    {
        string path = TempFile(313753981);
        File.WriteAllLines(path, new[] { "G1 Z0.2 F600", "G1 X0 Y0", "G1 X10 Y10", "G1 X20", "G1 Z5" });
        var layers = ((GCodeImporter)Import(cb => new GCodeImporter(cb, FileImportExport.ReportLocation, path))).GetModel().GetLayerSegments();
        // The closing lift draws nothing, so the last layer stays at 0.2; X20 keeps Y10.
        Assert.False(layers.ContainsKey(5f));
        List<DimensionLine> layer = layers[0.2f];
        Assert.Equal(layer[1].End.Y, layer[2].End.Y);
    }

    [Fact]
    public void TopViewPngShowsThePlatformParts()
    {
        CubeInScene();
        using (SkiaSharp.SKBitmap image = ToolbarCommands.TopViewExport.RenderTopViewImage())
        using (SkiaSharp.SKData png = image.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100))
        {
            Assert.Equal(1920, Math.Max(image.Width, image.Height));
            Assert.Contains(image.Pixels, c => c != SkiaSharp.SKColors.White);
            Assert.True(png.Size > 0);
        }
    }

    [Fact]
    public void RecentFilesKeepTheLastTen()
    {
        Program.StartBehindTheChecks();
        var settings = PrintSession.GetAppSettings();
        List<string> before = settings.RecentFiles;
        settings.RecentFiles = null;
        var add = typeof(FileImportExport).GetMethod("AddToRecentFiles", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        try
        {
            for (int i = 0; i < 12; i++)
                add.Invoke(null, new object[] { "f" + i });
            add.Invoke(null, new object[] { "f5" });
            Assert.Equal(new[] { "f5", "f11", "f10", "f9", "f8", "f7", "f6", "f4", "f3", "f2" }, settings.RecentFiles);
        }
        finally
        {
            settings.RecentFiles = before;
        }
    }

    [Fact]
    public void TheRecentFilesMenuListsTheSettingsFilesAndOpensTheOneClicked()
    {
        Program.StartBehindTheChecks();
        var settings = PrintSession.GetAppSettings();
        List<string> before = settings.RecentFiles;
        // A file that is not there: ImportFile names it in its error, so the open shows.
        string missing = TempFile(".missing");
        settings.RecentFiles = new List<string> { missing, "other" };
        ActionLog logBefore = AppBootstrap.GetLogger();
        var log = new ErrorLog();
        AppBootstrap.SetLogger(log);
        try
        {
            Assert.Equal(settings.RecentFiles, ToolbarCommands.RecentFiles.GetProperties2().Select(i => i.Title));
            var click = new ValueEventArgs();
            click.SetPayload(missing);
            ToolbarCommands.RecentFiles.RaiseChanged(click);

            Assert.EndsWith(Environment.NewLine + missing, Assert.Single(log.Errors));
        }
        finally
        {
            settings.RecentFiles = before;
            AppBootstrap.SetLogger(logBefore);
        }
    }

    /// <summary>The five arguments of the model-cache ready mode (data root, output folder, ready).</summary>
    private static string[] ReadyModeArguments(string root) => new[] { StringPool.GetString(313566622), root, StringPool.GetString(313566602), "out", "ready" };

    /// <summary>Runs the job in the model-cache mode the command line starts, then leaves that mode.</summary>
    private static void InModelCacheMode(string[] args, Action job)
    {
        Program.StartBehindTheChecks();
        bool saveEnabled = ToolbarCommands.Save.IsEnabled();
        try
        {
            FileImportExport.HandleCommandLine(args);
            job();
        }
        finally
        {
            ModelCacheLoader.SetDataRoot(null);
            ModelCacheLoader.SetOutputDirectory(null);
            ModelCacheLoader.SetIsReady(false);
            ModelCacheLoader.SetModelData(null);
            ModelCacheLoader.SetModelEntries(null);
            ToolbarCommands.Save.SetEnabled(saveEnabled);
            ToolbarCommands.SaveAs.SetEnabled(saveEnabled);
        }
    }

    [Fact]
    public void CommandLineModelCacheMode()
    {
        InModelCacheMode(ReadyModeArguments("root"), () =>
        {
            Assert.Equal("root", ModelCacheLoader.GetDataRoot());
            Assert.Equal("out", ModelCacheLoader.GetOutputDirectory());
            Assert.True(ModelCacheLoader.GetIsReady());
            Assert.False(ToolbarCommands.Save.IsEnabled());
            // A wrong keyword is no cache call: the arguments are files, and missing ones are skipped.
            FileImportExport.HandleCommandLine(new[] { "x", "root", StringPool.GetString(313566602), "out" });
            Assert.Empty(FileImportExport.PendingFiles);
        });
    }

    [Fact]
    public void ModelCacheReadyModeSavesTheProjectAndWritesTheExport()
    {
        CubeInScene();
        string sep = FileSystemUtils.GetDirectorySeparator(), root = TempFile(".cache"), index = root + sep + StringPool.GetString(313566226);
        Directory.CreateDirectory(root + sep + StringPool.GetString(313568136) + sep);
        // The cache's index, which the start loads.
        File.WriteAllText(index, "{\"Id\":\"7\",\"models\":[],\"modifications\":[]}");
        Action settle = () =>
        {
            for (int i = 0; i < 100 && PrintSession.GetActiveOverlay() != null; i++)
            {
                System.Threading.Thread.Sleep(50);
                System.Windows.Forms.Application.DoEvents();
            }
        };
        WithMainWindow(() => InModelCacheMode(ReadyModeArguments(root), () => SceneEditingTests.UnderBrand(MiteZa.WhiteLabel.DordaNor, () =>
        {
            // The cache load that the start (ProcessStartupFiles) begins once the main window is up.
            FileImportExport.StartImport(new ModelCacheLoader(FileImportExport.ReportResult, FileImportExport.ReportLocation), false);
            settle();
            Assert.NotNull(ModelCacheLoader.GetModelData());
            ToolbarCommands.Generic.RaiseChanged(EventArgs.Empty);
            settle();
            Assert.True(File.Exists(ModelCacheLoader.GetCacheFilePath()));
            Assert.Contains("cube", File.ReadAllText(index));
            Assert.True(File.Exists(root + sep + StringPool.GetString(313566352) + sep + "1" + sep + StringPool.GetString(313566543)));
        })));
    }

    [Fact]
    public void ImportCliSliceStack()
    {
        Program.StartBehindTheChecks();
        // A binary CLI: text header, then per layer a layer-start command (127, z) and a polyline (130, id, dir, n, n points).
        string path = TempFile(".cli");
        using (var w = new BinaryWriter(File.Create(path)))
        {
            w.Write(Encoding.ASCII.GetBytes("$$HEADERSTART\n$$BINARY\n$$UNITS/1\n$$HEADEREND"));
            foreach (float z in new[] { 0.05f, 0.1f, 0.15f })
            {
                w.Write((ushort)127); w.Write(z);
                if (z > 0.1f) break;
                w.Write((ushort)130); w.Write(1); w.Write(0); w.Write(5);
                foreach (float c in new[] { 0f, 0f, 10f, 0f, 10f, 10f, 0f, 10f, 0f, 0f })
                    w.Write(c);
            }
        }
        var s = PrintSession.GetAppSettings().ImportCliSettings;
        ImporterBase importer = Import(cb => new CliFileImporter(cb, FileImportExport.ReportLocation, path, !s.ImportSLC, s.XYResolution, s.KeepSLCFile, s.ReduceMesh, (int)s.ReduceMeshPct, s.UseMultiThreading));
        Assert.Equal(2, Layers(importer));
    }

    /// <summary>Records the errors the program would show in a message box (a box would block the test).</summary>
    private sealed class ErrorLog : ActionLog
    {
        public readonly List<string> Errors = new List<string>();
        public readonly List<string> Messages = new List<string>();
        public void ShowError(string message) => Errors.Add(message);
        public void ShowNoticeWithTitle(string message, string title) { }
        public void ShowNotice(string message) { }
        public void ShowMessage(string message, string title = "", AlertLevel level = AlertLevel.INFORMATION) => Messages.Add(message);
        public void ShowReport(string message, bool isError) { }
        public bool Confirm(string message, string title) => false;
        public bool ConfirmWithLevel(string message, string title, AlertLevel level) => false;
        public bool? AskYesNo(string message, string title) => null;
        public void ShowInfo(string message) { }
        public void ShowInfoWithTitle(string message, string title) { }
        public void ShowWarning(string message) { }
        public void ShowException(Exception ex, string message, string title) { }
        public void CopyToClipboard(string text, bool showMessage) { }
    }

    [Fact]
    public void DroppedFilesGoToTheImport()
    {
        Program.StartBehindTheChecks();
        var form = (MainForm)AppBootstrap.ResourceProvider.GetCache();
        // The presenter joins the form's drop event to the import (as the start does for its window).
        MainPresenter presenter = AppBootstrap.GetMainForm();
        AppBootstrap.SetMainForm(new MainPresenter(form));
        ActionLog before = AppBootstrap.GetLogger();
        var log = new ErrorLog();
        AppBootstrap.SetLogger(log);
        string missing = TempFile(".missing");
        File.Delete(missing);
        try
        {
            var drop = new System.Windows.Forms.DragEventArgs(new System.Windows.Forms.DataObject(System.Windows.Forms.DataFormats.FileDrop, new[] { missing }),
                0, 0, 0, System.Windows.Forms.DragDropEffects.Copy, System.Windows.Forms.DragDropEffects.Copy);
            typeof(MainForm).GetMethod("MainForm_DragDrop", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(form, new object[] { form, drop });
            // The path reaches FileImportExport.ImportFile, which reports a file that is not there.
            Assert.Contains(log.Errors, e => e.EndsWith(Environment.NewLine + missing));
        }
        finally
        {
            AppBootstrap.SetLogger(before);
            AppBootstrap.SetMainForm(presenter);
        }
    }

    [Fact]
    public void AFailedImportDropsTheImportsQueuedBehindIt()
    {
        CubeInScene();
        ActionLog before = AppBootstrap.GetLogger();
        bool headless = AppBootstrap.Headless;
        AppBootstrap.SetLogger(new ErrorLog());
        try
        {
            // A second file given while the first import runs waits in the queue, as ImportFile queues it.
            FileImportExport.ImportQueue.Enqueue(new StlImporter(FileImportExport.ReportResult, FileImportExport.ReportLocation, BinaryStlCube()));
            // The first import's file lies in a folder that is not there, so it fails.
            ImportIntoScene(new StlImporter(FileImportExport.ReportResult, FileImportExport.ReportLocation, Path.Combine(Folder, "missing", "cube.stl")));
            Assert.Empty(FileImportExport.ImportQueue);
            Assert.Single(PrintSession.Models);
            // A good import gathered for the import page, then a failing one behind it: the page is not
            // shown and the good one is not kept for the next batch's page.
            FileImportExport.ImportQueue.Enqueue(new StlImporter(FileImportExport.ReportResult, FileImportExport.ReportLocation, Path.Combine(Folder, "missing", "cube.stl")));
            // The queued import runs on its own thread and reports headless, as ImportIntoScene's does.
            AppBootstrap.Headless = true;
            FileImportExport.StartImport(new StlImporter(FileImportExport.ReportResult, FileImportExport.ReportLocation, BinaryStlCube()) { skipExisting = true }, true);
            for (int i = 0; i < 200 && PrintSession.GetActiveOverlay() != null; i++)
                System.Threading.Thread.Sleep(50);
            Assert.Empty(FileImportExport.CombinedImports);
        }
        finally
        {
            AppBootstrap.Headless = headless;
            FileImportExport.CombinedImports.Clear();
            FileImportExport.ImportQueue.Clear();
            AppBootstrap.SetLogger(before);
        }
    }

    [Fact]
    public void AnImportQueuedWhileAnExportRunsStartsWhenTheExportEnds()
    {
        CubeInScene();
        WithMainWindow(() =>
        {
            bool headless = AppBootstrap.Headless;
            try
            {
                // A file given while the export runs waits in the queue, as ImportFile queues it behind the active overlay.
                FileImportExport.ImportQueue.Enqueue(new StlImporter(FileImportExport.ReportResult, FileImportExport.ReportLocation, BinaryStlCube()));
                string path = TempFile("." + StringPool.GetString(313769306));
                File.Delete(path);
                var exporter = new StlExporter(FileImportExport.ReportStatus, null, path, new MiteZa.fsettings.FExportStlSettings(), false, null, null);
                exporter.SetWriter((a, b, c, d) => { });
                PrintSession.SetActiveOverlay(exporter);
                // The queued import runs on its own thread and reports headless, as ImportIntoScene's does.
                AppBootstrap.Headless = true;
                exporter.SetActive(true);
                for (int i = 0; i < 200 && (PrintSession.GetActiveOverlay() != null || PrintSession.Models.Count < 2); i++)
                    System.Threading.Thread.Sleep(50);
                Assert.Empty(FileImportExport.ImportQueue);
                Assert.Equal(2, PrintSession.Models.Count);
            }
            finally
            {
                AppBootstrap.Headless = headless;
                FileImportExport.ImportQueue.Clear();
                PrintSession.SetActiveOverlay(null);
                // The window closes without asking to save the scene the import changed.
                PrintSession.ActiveDocument.ResetChangeCount();
            }
        });
    }

    /// <summary>The cube in the scene exported by the given writer; gives the file's lines.</summary>
    private static string[] ExportedLines(Func<string, FileOperationBase> exporter, string extension)
    {
        CubeInScene();
        string path = TempFile(extension);
        Export(exporter(path));
        return File.ReadAllLines(path);
    }

    [Fact]
    public void ExportObjWritesTheCubesVerticesAndFaces()
    {
        // The keywords are hidden strings, so the .obj importer (plain "v"/"f") cannot read the file back.
        string[] lines = ExportedLines(p => new ObjExporter(null, null, p, false), ".obj");
        string vertex = StringPool.GetString(313567147), face = StringPool.GetString(313567136);
        Assert.Equal(8, lines.Count(l => l.StartsWith(vertex)));
        Assert.Equal(12, lines.Count(l => l.StartsWith(face)));
    }

    [Fact]
    public void ExportAsciiPlyCountsMatchItsBody()
    {
        var settings = new MiteZa.fsettings.FExportPlySettings { Binary = false };
        string[] lines = ExportedLines(p => new PlyExporter(null, null, p, settings, false), ".ply");
        int body = Array.IndexOf(lines, "end_header") + 1;
        Assert.Equal(new[] { "element vertex 8", "element face 12" }, lines.Where(l => l.StartsWith("element")));
        Assert.Equal(8 + 12, lines.Length - body);
    }

    [Fact]
    public void ExportBinaryPlyHeaderLinesEndInLineFeeds()
    {
        var settings = new MiteZa.fsettings.FExportPlySettings { Binary = true };
        CubeInScene();
        string path = TempFile(".ply");
        Export(new PlyExporter(null, null, path, settings, false));
        Assert.StartsWith("ply\nformat binary_little_endian 1.0\n", Encoding.ASCII.GetString(File.ReadAllBytes(path)));
    }

    [Fact]
    public void ReplaceFileSwapsTheMeshOfTheSelectedModel()
    {
        CubeInScene();
        MiteZa.objects.StlModel model = PrintSession.Models[0];
        string name = model.Name, path = TempFile(313756955);
        File.WriteAllLines(path, Tetrahedron);
        ActionLog before = AppBootstrap.GetLogger();
        var log = new ErrorLog();
        AppBootstrap.SetLogger(log);
        IAppServices services = AppBootstrap.ResourceProvider;
        AppBootstrap.ResourceProvider = new PickedFiles(path);
        try
        {
            // The command keeps the selected models and hands the picked file to ImportFile, which finds no importer
            // (the extension's dot is a hidden string); the import ImportFile makes for .obj is then run as it would run it.
            model.ShowForLayer(0);
            ToolbarCommands.ReplaceFile.RaiseChanged();
            Assert.Equal(new[] { model.Id }, ToolbarCommands.ReplaceFile.SelectedIds);
            Assert.Single(log.Errors);
            FileImportExport.StartImport(new ObjImporter(FileImportExport.ReportResult, FileImportExport.ReportLocation, path) { replaceExisting = true }, true);
            Assert.Same(model, Assert.Single(PrintSession.Models));
            Assert.Equal(4, model.GetChildren().Sum(m => m.triangles.Length));
            // The other file name is not taken over when the user declines.
            Assert.Equal(name, model.Name);
        }
        finally
        {
            AppBootstrap.ResourceProvider = services;
            AppBootstrap.SetLogger(before);
            ToolbarCommands.ReplaceFile.SelectedIds.Clear();
        }
    }

    /// <summary>
    /// Imports a print request of two entries for the same cube, the first turned a quarter about Z and named with
    /// firstSuffix added to its path. Laid out on this thread as in a headless run: the test thread has no window
    /// message loop for the layout's continuation.
    /// </summary>
    private static void ImportExocadPrintRequest(string firstSuffix)
    {
        CubeInScene();
        FileImportExport.ResetScene();
        string stl = BinaryStlCube(), path = TempFile(313753938);
        File.WriteAllText(path, "<PrintRequest><Files><File><Path>" + stl + firstSuffix + "</Path><TransformationMatrix><_00>0</_00><_01>1</_01><_10>-1</_10><_11>0</_11></TransformationMatrix></File>"
            + "<File><Path>" + stl + "</Path><TransformationMatrix/></File></Files></PrintRequest>");
        bool headless = AppBootstrap.Headless;
        AppBootstrap.Headless = true;
        try
        {
            FileImportExport.StartImport(new ExocadImportCommand(FileImportExport.ReportResult, FileImportExport.ReportLocation, path), true);
        }
        finally
        {
            AppBootstrap.Headless = headless;
        }
    }

    [Fact]
    public void ImportExocadPrintRequestPlacesItsModels()
    {
        ImportExocadPrintRequest(string.Empty);
        Assert.Equal(2, PrintSession.Models.Count);
        Assert.All(PrintSession.Models, m => Assert.Equal(12, m.GetChildren().Sum(c => c.triangles.Length)));
        // Each model takes its own matrix from the request: the first is turned a quarter about Z, the second stays.
        Vector32[] min = PrintSession.Models.Select(m => { var b = m.GetChildren()[0].GetBounds().Clone(); b.Transform(m.GetChildren()[0].GetDisplayedTransform(false)); return b.GetMin(); }).ToArray();
        Assert.Equal(new[] { -10f, 0f }, min.Select(v => (float)Math.Round(v.X, 3)));
    }

    [Fact]
    public void ImportExocadPrintRequestGivesEachModelItsOwnMatrixPastAMissingFile()
    {
        // The missing file's warning goes to a log instead of a message box.
        ActionLog before = AppBootstrap.GetLogger();
        AppBootstrap.SetLogger(new RecordingLog());
        try
        {
            ImportExocadPrintRequest(".missing");
        }
        finally
        {
            AppBootstrap.SetLogger(before);
        }
        // The found file keeps its own (unturned) matrix, not the missing entry's quarter turn.
        var model = Assert.Single(PrintSession.Models);
        Assert.Equal(1f, model.GetChildren()[0].GetDisplayedTransform(false).Row0.X, 3);
    }

    [Fact]
    public void ImportMagicsThinSupportsAttachesTheSupportToItsPart()
    {
        CubeInScene();
        string dir = Path.Combine(Path.GetDirectoryName(BinaryStlCube()), "supports");
        Directory.CreateDirectory(dir);
        string support = Path.Combine(dir, Path.GetFileName(BinaryStlCube()));
        File.Copy(BinaryStlCube(), support, true);
        // As FileImportExport.ImportFile builds the import while the command's settings (suffix, thickness) are set.
        FileImportExport.StartImport(new StlImporter(FileImportExport.ReportResult, FileImportExport.ReportLocation, support, "supports", 0.5f), true);
        MiteZa.objects.StlModel part = Assert.Single(PrintSession.Models);
        Assert.NotEmpty(Assert.Single(part.GetChildren2()).GetChildren());
    }

    /// <summary>A stand-in external program: a script that writes the argument it was started with next to itself.</summary>
    private static string LinkProgram(out string argumentFile)
    {
        string script = TempFile(".sh");
        argumentFile = script + ".arg";
        File.Delete(argumentFile);
        File.WriteAllText(script, "#!/bin/sh\necho \"$1\" > \"" + argumentFile + "\"\n");
        System.Diagnostics.Process.Start("chmod", "+x " + script).WaitForExit();
        return script;
    }

    /// <summary>Runs the job with the main window up: an export's end (ReportStatus) switches it back to editing.</summary>
    private static void WithMainWindow(Action job)
    {
        MainPresenter presenter = AppBootstrap.GetMainForm();
        IEditorHost host = AppBootstrap.ResourceProvider.GetCache();
        AppBootstrap.SetMainForm(new MainPresenter(host));
        var form = (System.Windows.Forms.Form)host;
        form.Show();
        System.Windows.Forms.Application.DoEvents();
        try
        {
            job();
        }
        finally
        {
            form.Close();
            AppBootstrap.SetMainForm(presenter);
        }
    }

    [Fact]
    public void ExportToProgramOpensTheExportedStlInIt()
    {
        CubeInScene();
        WithMainWindow(() =>
        {
            ActionLog before = AppBootstrap.GetLogger();
            AppBootstrap.SetLogger(new ErrorLog());
            try
            {
                var program = new ValueEventArgs();
                program.SetPayload(LinkProgram(out string argumentFile));
                ToolbarCommands.ExportProgram.RaiseChanged(program);
                // ExportFile picks no writer (the extension's dot is a hidden string), so its STL branch is taken here.
                Assert.True(ToolbarCommands.StlLinkExport.IsExportPending);
                string path = (string)typeof(StlLinkExporter).GetField("exportFilePath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ToolbarCommands.StlLinkExport);
                var exporter = new StlExporter(FileImportExport.ReportStatus, null, path, new MiteZa.fsettings.FExportStlSettings(), false, null, null);
                exporter.SetWriter((a, b, c, d) => { });
                PrintSession.SetActiveOverlay(exporter);
                exporter.SetActive(true);
                Assert.False(ToolbarCommands.StlLinkExport.IsExportPending);
                for (int i = 0; i < 100 && !File.Exists(argumentFile); i++)
                    System.Threading.Thread.Sleep(50);
                Assert.Equal(path, File.ReadAllText(argumentFile).Trim());
                // With the extension's dot hidden the path has no extension, so the writer takes it for a folder and adds its default name.
                Assert.Equal(84 + 12 * 50, new FileInfo(exporter.GetSourcePath()).Length);
                File.Delete(exporter.GetSourcePath());
            }
            finally
            {
                ToolbarCommands.StlLinkExport.IsExportPending = false;
                PrintSession.SetActiveOverlay(null);
                AppBootstrap.SetLogger(before);
            }
        });
    }

    [Fact]
    public void ASaveBeforeANewSceneThatFailsKeepsTheScene()
    {
        CubeInScene();
        WithMainWindow(() =>
        {
            ActionLog before = AppBootstrap.GetLogger();
            string vendor = FWinForms.UiTheme.GetVendorName(), path = FileImportExport.GetCurrentFilePath();
            AppBootstrap.SetLogger(new ErrorLog());
            // The project extension is a hidden string; the test's own stands in for it. The saved file's folder is not there.
            FWinForms.UiTheme.SetVendorName(".prj");
            FileImportExport.SetCurrentFilePath(Path.Combine(Folder, "missing", "cube.prj"));
            try
            {
                // Yes to the new-scene prompt's "save first?".
                ToolbarCommands.Save.NotifyChanged(true, false);
                for (int i = 0; i < 200 && PrintSession.GetActiveOverlay() != null; i++)
                {
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }
                Assert.Null(PrintSession.GetActiveOverlay());
                Assert.Single(PrintSession.Models);
            }
            finally
            {
                FileImportExport.ResetAfterExport = false;
                FileImportExport.SetCurrentFilePath(path);
                FWinForms.UiTheme.SetVendorName(vendor);
                AppBootstrap.SetLogger(before);
            }
        });
    }

    [Fact]
    public void StlLinkRefusesAProgramThatIsNotThere()
    {
        Program.StartBehindTheChecks();
        MiteZa.fsettings.Machine machine = PrintSession.GetCurrentMachine() ?? PrintSession.GetAppSettings().Machines2[0];
        string link = machine.StlLinkPath;
        machine.StlLinkPath = TempFile(".nothing");
        ActionLog before = AppBootstrap.GetLogger();
        var log = new ErrorLog();
        AppBootstrap.SetLogger(log);
        try
        {
            ToolbarCommands.StlLinkExport.RaiseChanged();
            Assert.StartsWith(machine.StlLinkPath, Assert.Single(log.Errors));
            Assert.False(ToolbarCommands.StlLinkExport.IsExportPending);
        }
        finally
        {
            machine.StlLinkPath = link;
            AppBootstrap.SetLogger(before);
        }
    }

    private static int Occurrences(string text, string word) => System.Text.RegularExpressions.Regex.Matches(text, System.Text.RegularExpressions.Regex.Escape(word)).Count;

    /// <summary>The scene's cube cut in 1 mm layers (as the slicer's TrackBuilder cuts it), outlines tagged with the model's id.</summary>
    private static List<Layer> CubeLayers()
    {
        MiteZa.objects.StlModel model = PrintSession.Models[0];
        var builder = new TrackBuilder(TickHelper.CreateTicks(10f, 1f), false) { IsCancelled = () => false, Operations = new List<BaseStep>(), ReportProgress = false };
        builder.AddItem(model.Id, Guid.NewGuid(), model.GetChildren()[0]);
        builder.Build(0f);
        return builder.Layers;
    }

    [Fact]
    public void CliExportWritesAFilePerModel()
    {
        CubeInScene();
        var settings = PrintSession.GetAppSettings().ExportCliSettings;
        (bool separate, bool binary) = (settings.SeperateFiles, settings.Binary);
        (settings.SeperateFiles, settings.Binary) = (true, false);
        string folder = TempFile(".cli-models");
        try
        {
            new CliExporter(null, null, folder, CubeLayers()).SetActive(true);
            // The folder separator and the line ends are hidden strings: the model's file lies beside the folder, its name joined
            // by the separator's stand-in, and its entries are counted by their keywords.
            string text = File.ReadAllText(Assert.Single(Directory.GetFiles(Path.GetDirectoryName(folder), Path.GetFileName(folder) + FileSystemUtils.GetDirectorySeparator() + "*")));
            // The bottom of the first layer, then the top of each of the 10 layers, each with the cube's square.
            Assert.Equal(11, Occurrences(text, StringPool.GetString(313568907)));
            Assert.Equal(10, Occurrences(text, StringPool.GetString(313569146)));

            // A linked copy beside the cube under the cube's name (a rename checks only the other models' names) gets a file
            // of its own; the cube's file keeps the cube's layers.
            MiteZa.objects.StlModel model = PrintSession.Models[0];
            PrintSession.LinkedCopies.Add(new MiteZa.fobject.FLinkedCopy(model, new Vector32(20f, 0f, 0f)));
            string both = TempFile(".cli-copies");
            new CliExporter(null, null, both, CubeLayers()).SetActive(true);
            string[] files = Directory.GetFiles(Path.GetDirectoryName(both), Path.GetFileName(both) + FileSystemUtils.GetDirectorySeparator() + "*");
            Assert.Equal(2, files.Length);
            Assert.Contains(files, f => Occurrences(File.ReadAllText(f), StringPool.GetString(313569146)) == 10);
        }
        finally
        {
            (settings.SeperateFiles, settings.Binary) = (separate, binary);
        }
    }

    [Fact]
    public void GcodeExportWritesTheLayerTemplateForEveryLayer()
    {
        CubeInScene();
        MiteZa.fsettings.Machine machine = PrintSession.GetCurrentMachine();
        string layer = machine.GCodeLayer;
        machine.GCodeLayer = ";layer " + StringPool.GetString(313558359);
        string path = TempFile(".gcode");
        try
        {
            new GCodeExporter(null, null, path, CubeLayers()).SetActive(true);
            // The line end is a hidden string, so the layer lines are found by their text.
            var layers = System.Text.RegularExpressions.Regex.Matches(File.ReadAllText(path), ";layer (\\d+)").Cast<System.Text.RegularExpressions.Match>();
            Assert.Equal(Enumerable.Range(0, 10).Select(i => i.ToString()), layers.Select(m => m.Groups[1].Value));
        }
        finally
        {
            machine.GCodeLayer = layer;
        }
    }

    [Fact]
    public void BatchProcessorRunsToTheEndAndSupportsThePart()
    {
        CubeInScene();
        MiteZa.objects.StlModel part = PrintSession.Models[0];
        // The batch runs on its own thread and reports back through InvokeOnMain, which a headless run does in place.
        bool headless = AppBootstrap.Headless;
        AppBootstrap.Headless = true;
        // The panel BatchProcessor opens; its OK button runs Submit. Each part starts checked with the machine's first support profile.
        var panel = new SupportSettingsPanel(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313643602), true));
        try
        {
            Assert.False(panel.Submit());
            for (int i = 0; i < 400 && PrintSession.GetActiveOverlay() != null; i++)
                System.Threading.Thread.Sleep(50);
            Assert.Null(PrintSession.GetActiveOverlay());
            Assert.NotEmpty(part.supportModel.GetSupportPoints());
        }
        finally
        {
            PrintSession.GetActiveOverlay()?.Open2();
            PrintSession.SetActiveOverlay(null);
            panel.Dispose();
            AppBootstrap.Headless = headless;
        }
    }

    [Fact]
    public void BatchProcessorWithNoPartsStartsNothing()
    {
        Program.StartBehindTheChecks();
        AppBootstrap.LoadMachineAndProfile();
        FileImportExport.ResetScene();
        ActionLog before = AppBootstrap.GetLogger();
        AppBootstrap.SetLogger(new ErrorLog());
        var panel = new SupportSettingsPanel(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313643602), true));
        try
        {
            Assert.False(panel.Submit());
            Assert.Null(PrintSession.GetActiveOverlay());
        }
        finally
        {
            panel.Dispose();
            AppBootstrap.SetLogger(before);
        }
    }

    /// <summary>The program's services with a file dialog that answers OK with the given files (a real one waits for the user).</summary>
    internal sealed class PickedFiles : IAppServices, FileDialog
    {
        private readonly ServiceFactory services = new ServiceFactory();
        private readonly string[] files;
        public PickedFiles(params string[] files) { this.files = files; }
        public FileDialog GetPathProvider() => this;
        public string GetFileName() => files[0];
        public string[] GetFileNames() => files;
        public int SelectedFilterIndex() => 2;
        public bool Show(List<TypeKey> fileTypes, bool onlyFilter, bool multiSelect, string title, int defaultIndex = -1) => true;
        public void Dispose() { }
        public IColorMapper GetColorMapper() => services.GetColorMapper();
        public ConfirmDialog GetStorage() => services.GetStorage();
        public DialogBase GetLogger() => services.GetLogger();
        public IModelItem GetSlot(int index) => services.GetSlot(index);
        public IEditorHost GetCache() => services.GetCache();
        public Document OpenFile(string path, bool readOnly) => services.OpenFile(path, readOnly);
        public IPanelView CreateEntry(string name, bool show) => services.CreateEntry(name, show);
    }

    [Fact]
    public void OpenClearsThePlatformAndImportsMagicsSupportFilesLast()
    {
        CubeInScene();
        var settings = PrintSession.GetAppSettings();
        var magics = ToolbarCommands.ImportMagicsThinSupports;
        (bool imported, string suffix, int filter) = (magics.IsImported, magics.SupportSuffix, settings.OpenDialogFilterIndex);
        IAppServices services = AppBootstrap.ResourceProvider;
        ActionLog before = AppBootstrap.GetLogger();
        var log = new ErrorLog();
        AppBootstrap.SetLogger(log);
        // Files that are not there: ImportFile names each one in its error, so the order of the imports shows.
        string support = TempFile("_sup.missing"), part = TempFile(".missing");
        (magics.IsImported, magics.SupportSuffix) = (true, "_sup");
        AppBootstrap.ResourceProvider = new PickedFiles(support, part);
        try
        {
            ToolbarCommands.OpenFile.ShowOpenDialog(false, false, null);
            Assert.Empty(PrintSession.Models);
            Assert.Equal(new[] { part, support }, log.Errors.Select(e => e.Substring(e.LastIndexOf(Environment.NewLine) + Environment.NewLine.Length)));
            Assert.False(magics.IsImported);
            Assert.Equal(2, settings.OpenDialogFilterIndex);
        }
        finally
        {
            AppBootstrap.ResourceProvider = services;
            AppBootstrap.SetLogger(before);
            (magics.IsImported, magics.SupportSuffix, settings.OpenDialogFilterIndex) = (imported, suffix, filter);
        }
    }

    /// <summary>
    /// Runs an import command with the picked .obj file: ImportFile finds no importer for it (the extension's dot is a
    /// hidden string), so the import ImportFile makes for .obj is then run as it would run it, its callback included.
    /// </summary>
    private static void ImportThroughCommand(DocumentBase command, params string[] objLines)
    {
        string path = TempFile(313756955);
        File.WriteAllLines(path, objLines);
        ActionLog before = AppBootstrap.GetLogger();
        var log = new ErrorLog();
        AppBootstrap.SetLogger(log);
        IAppServices services = AppBootstrap.ResourceProvider;
        AppBootstrap.ResourceProvider = new PickedFiles(path);
        try
        {
            command.RaiseChanged();
            // The platform is kept: the command adds to the scene.
            Assert.Single(PrintSession.Models);
            Assert.Single(log.Errors);
            FileImportExport.StartImport(new ObjImporter(FileImportExport.ReportResult, FileImportExport.ReportLocation, path), true);
        }
        finally
        {
            AppBootstrap.ResourceProvider = services;
            AppBootstrap.SetLogger(before);
        }
    }

    [Fact]
    public void ImportAddsThePickedFileToTheModelsInTheScene()
    {
        CubeInScene();
        MiteZa.objects.StlModel cube = PrintSession.Models[0];
        ImportThroughCommand(ToolbarCommands.Import, Tetrahedron);

        Assert.Equal(2, PrintSession.Models.Count);
        Assert.Same(cube, PrintSession.Models[0]);
        Assert.Equal(4, PrintSession.Models[1].GetChildren().Sum(m => m.triangles.Length));
    }

    [Fact]
    public void ImportAndArrangeTurnsTheImportedPartAQuarterAboutZ()
    {
        CubeInScene();
        // A wedge 8 mm long in X and 2 mm wide in Y.
        ImportThroughCommand(ToolbarCommands.ArrangeTool, "v 0 0 0", "v 8 0 0", "v 0 2 0", "v 0 0 2", "f 1 3 2", "f 1 2 4", "f 2 3 4", "f 1 4 3");

        Vector32 size = PrintSession.Models[1].GetBoundingBox().Size();
        Assert.Equal(2f, size.VectorX, 3);
        Assert.Equal(8f, size.VectorY, 3);
    }

    [Fact]
    public void ImportWithRepairWithoutAPaidLicenceSaysSoAndOpensNoFileDialog()
    {
        Program.StartBehindTheChecks();
        IAppServices services = AppBootstrap.ResourceProvider;
        var output = new StringWriter();
        TextWriter previous = Console.Out;
        Console.SetOut(output);
        // A file dialog that would fail the test if it were opened.
        AppBootstrap.ResourceProvider = null;
        AppBootstrap.Headless = true;
        try
        {
            ToolbarCommands.Import2.RaiseChanged();
        }
        finally
        {
            AppBootstrap.Headless = false;
            Console.SetOut(previous);
            AppBootstrap.ResourceProvider = services;
        }

        Assert.Equal(StringPool.GetString(313596563), output.ToString().Trim());
    }

    [Fact]
    public void ImportWithRepairUnderABrandThatHasItTakesThePickedFileIntoTheScene()
    {
        CubeInScene();
        SceneEditingTests.UnderBrand(MiteZa.WhiteLabel.Eldera, () =>
            ImportThroughCommand(ToolbarCommands.Import2, Tetrahedron));

        Assert.Equal(2, PrintSession.Models.Count);
        Assert.Equal(4, PrintSession.Models[1].GetChildren().Sum(m => m.triangles.Length));
    }

    [Fact]
    public void ExportSelectedWithNothingSelectedSaysSoAndOpensNoSaveDialog()
    {
        CubeInScene();
        ActionLog before = AppBootstrap.GetLogger();
        var log = new ErrorLog();
        AppBootstrap.SetLogger(log);
        IAppServices services = AppBootstrap.ResourceProvider;
        // A save dialog would fail the test if it were opened.
        AppBootstrap.ResourceProvider = null;
        try
        {
            ToolbarCommands.DeselectAll.RaiseChanged();
            ToolbarCommands.ExportSelected.RaiseChanged();

            Assert.Equal(new[] { ResourceStrings.ResourceString313706781() }, log.Messages);
            Assert.Empty(log.Errors);
        }
        finally
        {
            AppBootstrap.ResourceProvider = services;
            AppBootstrap.SetLogger(before);
        }
    }

    [Fact]
    public void ExportSvgJoinsOneGroupPerLayer()
    {
        var settings = new MiteZa.fsettings.FExportSvgSettings { JoinAllSVGLayersInOneFile = true, LayerThickness = 1f };
        // The layer element's markup is a hidden string, so the SVG importer (plain names) cannot read it back: it is counted.
        string text = string.Join("\n", ExportedLines(p => new SvgExporter(null, null, p, settings, false), ".svg"));
        Assert.Equal(10, Occurrences(text, StringPool.GetString(313573075)));
    }

    [Fact]
    public void ExportSvgPolygonsOfTwoOverlappingOutlinesFinishes()
    {
        Program.StartBehindTheChecks();
        AppBootstrap.LoadMachineAndProfile();
        Func<double, double, FLanguage.Vector2d> pt = (x, y) => new FLanguage.Vector2d(x, y);
        // Each outline's first vertex lies inside the other one.
        var layer = new LayerStream(0, 0.1f, 0.1f);
        layer.SetParts(new List<Polygon>
        {
            new Polygon(new List<FLanguage.Vector2d> { pt(10, 10), pt(0, 10), pt(0, 0), pt(10, 0) }, 0.1, 0, false, 0, false, Guid.Empty, Guid.Empty, 0f),
            new Polygon(new List<FLanguage.Vector2d> { pt(5, 5), pt(15, 5), pt(15, 15), pt(5, 15) }, 0.1, 0, false, 0, false, Guid.Empty, Guid.Empty, 0f),
        });
        var settings = new MiteZa.fsettings.FExportSvgSettings();
        var exporter = new SvgExporter(null, null, TempFile(".svg"), new List<Layer> { layer }, true, false, false, false, settings);
        var done = new System.Threading.ManualResetEventSlim();
        exporter.resultCallback = (ok, message) => done.Set();
        exporter.SetWriter((a, b, c, d) => { });
        exporter.SetActive();
        Assert.True(done.Wait(20000), "the export did not finish");
    }
}
