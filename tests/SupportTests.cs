using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;
using Xunit;

/// <summary>
/// Supports, run behind the licence and brand checks on a small part put on the
/// platform as an importer puts it there.
/// </summary>
[Collection("Program state")]
public class SupportTests : IDisposable
{
    /// <summary>An importer whose file holds boxes given by their corners (as the point-file importer builds one).</summary>
    private sealed class BoxImporter : ImporterBase
    {
        private readonly Vector32[] corners;

        /// <param name="corners">Low and high corner of each box, in pairs.</param>
        public BoxImporter(params Vector32[] corners) : base(null, null, "box.stl")
        {
            hasPartTransforms = true;
            autoPlaceSingle = false;
            this.corners = corners;
        }

        protected override void ExecuteCore()
        {
            int[] faces = { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
            var vertices = new List<Vector32>();
            for (int b = 0; b < corners.Length; b += 2)
            {
                Vector32 low = corners[b], high = corners[b + 1];
                Vector32[] c = Enumerable.Range(0, 8).Select(i => new Vector32((i & 1) == 0 ? low.X : high.X, (i & 2) == 0 ? low.Y : high.Y, (i & 4) == 0 ? low.Z : high.Z)).ToArray();
                vertices.AddRange(faces.Select(i => c[i]));
            }
            var triangles = new Triangle[vertices.Count / 3];
            for (int i = 0; i < triangles.Length; i++)
            {
                Vector32 e1 = vertices[i * 3 + 1] - vertices[i * 3];
                Vector32 e2 = vertices[i * 3 + 2] - vertices[i * 3];
                Vector32.Cross(ref e1, ref e2, out triangles[i].Normal);
                triangles[i].Normal.Normalize();
            }
            var mesh = new ConnectedMesh(PrintSession.NextObjectColor());
            mesh.SetTriangles(triangles);
            triangleVertexSets.Add(vertices.ToArray());
            importedParts.Add(new StlModel(GetFileName(), mesh));
        }
    }

    /// <summary>A 6 x 6 mm square picked on the raised part's underside (z = 5), as the support panels hand it on.</summary>
    private static List<Vector32> SquareUnderThePart() => new List<Vector32> { new Vector32(-3f, -3f, 5f), new Vector32(3f, -3f, 5f), new Vector32(3f, 3f, 5f), new Vector32(-3f, 3f, 5f) };

    /// <summary>A box part 10 x 10 x 2 mm raised 5 mm above the platform, selected, on a cleared platform.</summary>
    private static StlModel RaisedPart(params Vector32[] moreBoxes)
    {
        Program.StartBehindTheChecks();
        // Dispose ends the active tool, which the main window's side bar holds.
        EnsureMainWindow();
        AppBootstrap.Headless = true;
        PrintSession.Models.Clear();
        var importer = new BoxImporter(new[] { new Vector32(-5f, -5f, 5f), new Vector32(5f, 5f, 7f) }.Concat(moreBoxes).ToArray());
        importer.SetActive(true);
        importer.FinalizeImport();
        return PrintSession.Models.Single();
    }

    public void Dispose()
    {
        // Tool panels a test opened (they listen to clicks and selections) close as the next tool would close them.
        PrintSession.ResetActiveTool();
        AppBootstrap.GetMainForm()?.CloseActiveTool();
        AppBootstrap.Headless = false;
        PrintSession.Models.Clear();
        PrintSession.SetActiveOverlay(null);
    }

    private static void WaitForBackgroundWork()
    {
        IReportSession job = PrintSession.GetActiveOverlay();
        for (int i = 0; i < 600 && job.IsOpen(); i++)
            System.Threading.Thread.Sleep(100);
        Assert.False(job.IsOpen());
    }

    [Fact]
    public void AutomaticSupportsReachFromTheOverhangToThePlatform()
    {
        StlModel part = RaisedPart();
        CommandResult result = ToolbarCommands.Support.Execute();
        Assert.Equal(CommandResult.BackgroundWorkStarted, result);
        WaitForBackgroundWork();
        List<SupportPoint> supports = part.supportModel.GetSupportPoints().Where(p => p.IsEnabled).ToList();
        Assert.NotEmpty(supports);
        // The profile lifts the part to its height above the base; every support touches the part's
        // lower face and stands on the platform, and the structure is added to the part.
        float bottom = part.GetBoundingBox().GetMin().Z;
        Assert.All(supports, p => Assert.Equal(bottom, p.WorldPosition.Z, 3));
        Assert.All(supports, p => Assert.Equal(0f, p.TouchPoint.Z, 3));
        Assert.Contains(part.GetChildren2(), c => c is StructureModel);
    }

    [Fact]
    public void TheSupportPanelsRunWithNestingOffStillReportsItsEnd()
    {
        StlModel part = RaisedPart();
        var settings = new OrientationSettings(part) { Optimization = MiteZa.fsettings.AutoOrientateOptimization.None, SupportProfileName = ResourceStrings.ResourceText254() };
        int ends = 0;
        // SupportSettingsPanel's run with its third nesting mode (no nesting), on this thread.
        new LinkedCopyNestingTask(false, new List<OrientationSettings> { settings }, (failed, message) => ends++, (m, s, t, n) => { }, false, false, 1f, default(MiteZa.fsettings.NestOrigin), 1).SetActive(true);
        Assert.Equal(1, ends);
    }

    [Fact]
    public void TheSupportPanelOpensFromItsButtonAndItsGenerateButtonMakesTheSupports()
    {
        StlModel part = RaisedPart();
        // No tool left active by an earlier test: inside the pick-regions tools Generate only adds points to the picked regions.
        PrintSession.ResetActiveTool();
        ToolbarCommands.Support.RaiseChanged();
        var panel = Assert.IsType<SupportController>(AppBootstrap.GetMainForm().GetCurrentTool());
        // The part clicked, then the panel's Generate button.
        part.ShowForLayer(0);
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        INamedObject Button(string name) => (INamedObject)typeof(SupportController).GetField(name, flags).GetValue(panel);
        typeof(System.Windows.Forms.Control).GetMethod("OnClick", flags).Invoke(Button("generateButton"), new object[] { EventArgs.Empty });
        // The build's end (its callback included) as the job reports it.
        WaitForBackgroundWork();
        Assert.NotEmpty(part.supportModel.GetSupportPoints().Where(p => p.IsEnabled));
        Assert.Contains(part.GetChildren2(), c => c is StructureModel);
        // Done and apply belong to the pick-regions tools, which are not active after a build.
        Assert.False(Button("doneButton").GetIsVisible());
        Assert.False(Button("applyButton").GetIsVisible());
    }

    [Fact]
    public void LateralSupportAddsAMeshedVolumeBesideThePart()
    {
        StlModel part = RaisedPart();
        // The panel's call: a polygon picked under the part, the part selected.
        var settings = new LateralSupportSettings { SelectionType = MiteZa.fsettings.LateralSupportSelectionType.ManualPolygonSelection };
        settings.SelectedPoints = SquareUnderThePart();
        Assert.True(settings.ValidateFilters(new string[0]));
        Assert.Equal(CommandResult.BackgroundWorkStarted, ToolbarCommands.LateralSupport.Execute(null, null, settings));
        WaitForBackgroundWork();
        BasicMeshSupport support = part.GetChildren2().OfType<BasicMeshSupport>().Single();
        Assert.NotEmpty(support.GetMeshes().Single().GetTriangles());
    }

    [Fact]
    public void AnalysisOfASolidSlabFindsOneLargeCrossSectionAndNoCavity()
    {
        StlModel part = RaisedPart();
        // The analysis panel sits in the main window, whose scene view registers the service the
        // analyzer logs to once it is loaded.
        if (AppBootstrap.GetConfigService() == null)
        {
            IEditorHost host = AppBootstrap.ResourceProvider.GetCache();
            AppBootstrap.SetMainForm(new MainPresenter(host));
            var form = (MainForm)host;
            form.Show();
            System.Windows.Forms.Application.DoEvents();
            form.Hide();
        }
        // As the support settings panel starts it, run to its end on this thread.
        bool finished = false;
        var analyzer = new SupportAnalyzer(null, new ExportContext((stopped, error) => finished = !stopped), PrintSession.GetModelsForView(), true, true, true, true, true, true, true);
        analyzer.SetActive(true);
        Assert.True(finished);
        // A solid 10 x 10 mm slab: one large cross-section group, no enclosed cavity, no cup.
        Assert.Single(analyzer.CrossSectionGroups[part.Id]);
        Assert.False(analyzer.EnclosedFlags[part.Id]);
        Assert.Empty(analyzer.BlockGroups[part.Id]);
    }

    /// <summary>The main window and its scene view, loaded once, as the program shows them.</summary>
    private static void EnsureMainWindow()
    {
        if (AppBootstrap.GetConfigService() == null)
        {
            IEditorHost host = AppBootstrap.ResourceProvider.GetCache();
            AppBootstrap.SetMainForm(new MainPresenter(host));
            var form = (MainForm)host;
            form.Show();
            System.Windows.Forms.Application.DoEvents();
            form.Hide();
        }
    }

    /// <summary>Clicks on the part as the viewport reports them (point and surface normal), then Enter.</summary>
    private static void PickAndEnter(StlModel part, params Vector32[] points)
    {
        foreach (Vector32 p in points)
            MessageBus.GetInstance().Publish(new SupportSegmentData(0, 0, 0, part, p, new Vector32(0f, 0f, -1f), default(Triangle2), 0, default(ValueRange)));
        PrintSession.ActiveTool.ApplyChanges();
        PrintSession.ResetActiveTool();
    }

    private static int StructureMembers(StlModel part)
    {
        StructureModel s = part.GetChildren2().OfType<StructureModel>().SingleOrDefault();
        return s == null ? 0 : s.GetNodes().Count + s.GetBeams().Count;
    }

    [Fact]
    public void ArrayPlacementPutsSupportsAlongThePickedLine()
    {
        StlModel part = RaisedPart();
        ToolbarCommands.Supports.RaiseChanged();
        PickAndEnter(part, new Vector32(-4f, 0f, 5f), new Vector32(4f, 0f, 5f));
        Assert.True(StructureMembers(part) >= 2);
    }

    [Theory]
    [InlineData("single")]
    [InlineData("basic")]
    [InlineData("lattice")]
    [InlineData("internal")]
    [InlineData("tree")]
    public void ManualSupportToolBuildsItsSupportAtThePickedPoints(string type)
    {
        StlModel part = RaisedPart();
        DocumentBase tool = type == "single" ? ToolbarCommands.SingleSupport : type == "basic" ? ToolbarCommands.BasicSupport : type == "lattice" ? ToolbarCommands.LatticeSupport : type == "internal" ? (DocumentBase)ToolbarCommands.InternalSupport : ToolbarCommands.TreeSupport;
        tool.RaiseChanged();
        PickAndEnter(part, new Vector32(-3f, -3f, 5f), new Vector32(3f, 3f, 5f));
        Assert.True(StructureMembers(part) >= 2);
    }

    [Fact]
    public void LatticeUnderAPartLessThanTwoCellsUpStandsOnThePlatform()
    {
        // The part's underside at z 5, less than two cells (of the default 5.4 mm) above the platform.
        StlModel part = RaisedPart();
        ToolbarCommands.LatticeSupport.RaiseChanged();
        PickAndEnter(part, new Vector32(-3f, -3f, 5f), new Vector32(3f, 3f, 5f));
        List<BeamNode> nodes = part.GetChildren2().OfType<StructureModel>().Single().GetNodes();
        Assert.All(nodes, n => Assert.True(n.Position.Z >= 0f, n.Position.ToString()));
    }

    /// <summary>A brace between two sloped lattice beams, moved up by 1 mm, has both ends 1 mm higher.</summary>
    [Fact]
    public void ABraceBetweenSlopedBeamsMovesUpByTheOffset()
    {
        Program.StartBehindTheChecks();
        EnsureMainWindow();
        Beam Sloped(float x)
        {
            Vector32 low = new Vector32(x, 0f, 0f), high = new Vector32(x + 10f, 0f, 10f);
            return new Beam(ShapeKind.Beam, BeamKind.Standard, new BeamNode(NodeKind.Joint, ref low, 1f), new BeamNode(NodeKind.Joint, ref high, 1f));
        }
        var brace = new BeamElement(Sloped(0f), 0.2f, Sloped(5f), 0.2f, 1f, 1f);
        Assert.Equal(1f, brace.ApplyOffset(1f), 3);
        Assert.Equal(3f, brace.GetStartPoint().Z, 3);
        Assert.Equal(3f, brace.GetEndPoint().Z, 3);
    }

    [Fact]
    public void CrossSupportBindsAWallToThePart()
    {
        StlModel part = RaisedPart();
        ToolbarCommands.CrossSupport.RaiseChanged();
        PickAndEnter(part, new Vector32(-3f, 0f, 5f), new Vector32(3f, 0f, 5f));
        Assert.Contains(part.GetChildren2(), c => c is SupportCrossObject);
    }

    [Fact]
    public void VolumeSupportFillsThePickedPolygonUnderThePart()
    {
        StlModel part = RaisedPart();
        var settings = new VolumeSupportSettings { PlacementType = MiteZa.fsettings.VolumeSupportPlacement.ManualPolygonSelection };
        settings.SelectedPoints = SquareUnderThePart();
        Assert.True(settings.ValidateFilters(new string[0]));
        Assert.Equal(CommandResult.BackgroundWorkStarted, ToolbarCommands.VolumeSupport.Generate(null, null, settings));
        WaitForBackgroundWork();
        // The volume and, with tips, a second mesh of tip heads and beams.
        BasicMeshSupport support = part.GetChildren2().OfType<BasicMeshSupport>().Single();
        Assert.All(support.GetMeshes(), m => Assert.NotEmpty(m.GetTriangles()));
    }

    [Fact]
    public void TheVolumeSupportPanelStartsWithTheDefaultWallTipDistance()
    {
        RaisedPart();
        PrintSession.ResetActiveTool();
        ToolbarCommands.VolumeSupport.RaiseChanged();
        var panel = Assert.IsType<VolumeSupportPanel>(AppBootstrap.GetMainForm().GetCurrentTool());
        // The settings the panel's Generate hands on, read from its controls.
        var settings = (VolumeSupportSettings)typeof(VolumeSupportPanel).GetMethod("CreatePreview", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(panel, null);
        Assert.Equal(new VolumeSupportSettings().WallTipDistance, settings.WallTipDistance);
    }

    [Theory]
    [InlineData(MiteZa.fsettings.SupportFootType.BasePlate, typeof(BasePlateSupport))]
    [InlineData(MiteZa.fsettings.SupportFootType.FeetConnector, typeof(SupportFeetConnector))]
    public void TheProfilesFootTypeAddsABasePlateOrFeetConnector(MiteZa.fsettings.SupportFootType foot, Type expected)
    {
        StlModel part = RaisedPart();
        var profile = PrintSession.GetCurrentSupportProfile();
        var before = profile.SupportFootType;
        profile.SupportFootType = foot;
        try
        {
            Assert.Equal(CommandResult.BackgroundWorkStarted, ToolbarCommands.Support.Execute());
            WaitForBackgroundWork();
        }
        finally
        {
            profile.SupportFootType = before;
        }
        Assert.Single(part.GetChildren2(), c => expected.IsInstanceOfType(c));
    }

    [Fact]
    public void SinglePolesInStructureSegmentsAreBuiltOnceAndKeepTheProfilesBrace()
    {
        StlModel part = RaisedPart();
        var profile = PrintSession.GetCurrentSupportProfile();
        var before = (profile.SupportStructureType, profile.StructureSegments, profile.StructureSegmentsX, profile.StructureSegmentsY, profile.SupportSingleSetting.Brace);
        // Single poles with braces, the platform split into 2 x 2 structure segments.
        (profile.SupportStructureType, profile.StructureSegments, profile.StructureSegmentsX, profile.StructureSegmentsY, profile.SupportSingleSetting.Brace) = (MiteZa.fsettings.SupportStructureType.SinglePoles, true, 2, 2, true);
        bool brace;
        try
        {
            Assert.Equal(CommandResult.BackgroundWorkStarted, ToolbarCommands.Support.Execute());
            WaitForBackgroundWork();
            brace = profile.SupportSingleSetting.Brace;
        }
        finally
        {
            (profile.SupportStructureType, profile.StructureSegments, profile.StructureSegmentsX, profile.StructureSegmentsY, profile.SupportSingleSetting.Brace) = before;
        }
        // One tip per support point, and the profile still asks for braces.
        int points = part.supportModel.GetSupportPoints().Count(p => p.IsEnabled);
        Assert.Equal(points, part.GetChildren2().OfType<StructureModel>().Single().GetNodes().Count(n => n.Alignment == NodeKind.Tip));
        Assert.True(brace);
    }

    /// <summary>The user's answer to the one confirmation a job asks; everything else goes to the program's logger.</summary>
    private sealed class AnsweringLog : ActionLog
    {
        public readonly ActionLog inner = AppBootstrap.GetLogger();
        public readonly List<string> Asked = new List<string>();
        public readonly List<string> Shown = new List<string>();
        public bool Confirm(string message, string title) { Asked.Add(message); return true; }
        public void ShowNoticeWithTitle(string message, string title) => inner.ShowNoticeWithTitle(message, title);
        public void ShowNotice(string message) => inner.ShowNotice(message);
        public void ShowMessage(string message, string title = "", AlertLevel level = AlertLevel.INFORMATION) => Shown.Add(message);
        public void ShowReport(string message, bool isError) => inner.ShowReport(message, isError);
        public bool ConfirmWithLevel(string message, string title, AlertLevel level) => inner.ConfirmWithLevel(message, title, level);
        public bool? AskYesNo(string message, string title) => inner.AskYesNo(message, title);
        public void ShowInfo(string message) => inner.ShowInfo(message);
        public void ShowInfoWithTitle(string message, string title) => inner.ShowInfoWithTitle(message, title);
        public void ShowWarning(string message) => inner.ShowWarning(message);
        public void ShowError(string message) => Shown.Add(message);
        public void ShowException(Exception ex, string message, string title) => inner.ShowException(ex, message, title);
        public void CopyToClipboard(string text, bool showMessage) => inner.CopyToClipboard(text, showMessage);
    }

    [Fact]
    public void DeleteSupportsAsksOnceAndRemovesTheStructure()
    {
        StlModel part = RaisedPart();
        ToolbarCommands.Support.Execute();
        WaitForBackgroundWork();
        Assert.Contains(part.GetChildren2(), c => c is StructureModel);
        var log = new AnsweringLog();
        AppBootstrap.SetLogger(log);
        try
        {
            ToolbarCommands.DeleteSupports.RaiseChanged();
        }
        finally
        {
            AppBootstrap.SetLogger(log.inner);
        }
        Assert.Single(log.Asked);
        Assert.DoesNotContain(part.GetChildren2(), c => c is StructureModel);
    }

    [Fact]
    public void PaintedFacesBecomeThePartsSupportRegion()
    {
        StlModel part = RaisedPart();
        ToolbarCommands.SupportMarker.RaiseChanged();
        // The two triangles of the lower face painted, as the paint tool outlines them; then Enter.
        FoldableMesh mesh = part.GetChildren().First();
        AppBootstrap.GetMainForm().View.SetSelectionOutline(new List<Triangle2> { mesh.BuildFace(0, part.Id), mesh.BuildFace(1, part.Id) });
        PrintSession.ActiveTool.ApplyChanges();
        Assert.True(part.supportModel.GetMetadata().GetSupported());
        Assert.Equal(new[] { 0, 1 }, part.supportModel.GetMetadata().GetFaces().OrderBy(f => f));
        AppBootstrap.GetMainForm().View.SetSelectionOutline(new List<Triangle2>());
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void InkjetSlicingAddsSupportOnTheContoursOrInThePixels(bool inPixels)
    {
        RaisedPart();
        var machine = PrintSession.GetCurrentMachine();
        var (type, add, pixels, names) = (machine.Type, machine.InkjetAddSupport, machine.InkjetAddSupportInPixelPostProcessor, machine.SliceFileName);
        // The layer file name numbered by the layer placeholder (the pooled default carries none, so
        // every layer would share one file).
        (machine.Type, machine.InkjetAddSupport, machine.InkjetAddSupportInPixelPostProcessor, machine.SliceFileName) = (MiteZa.fsettings.MachineType.Inkjet, true, inPixels, StringPool.GetString(313730258));
        string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sup2-inkjet-" + Guid.NewGuid().ToString("N"));
        System.IO.Directory.CreateDirectory(folder);
        try
        {
            string error = null;
            object written = null;
            var job = new SliceJob2(System.IO.Path.Combine(folder, "box.zip"), null, (failed, result, message) => { error = failed ? message ?? "failed" : null; written = result; }, machine, PrintSession.GetCurrentPrintProfile());
            // The support step sits in exactly one of the two places.
            Assert.Equal(!inPixels, job.CreateSupportModifiers().OfType<InkjetSupportBuilder>().Any());
            Assert.Equal(inPixels, job.CreatePixelPostProcessors().OfType<InkjetSupportGenerator>().Any());
            job.SetActive(true);
            Assert.Null(error);
            Assert.NotNull(written);
            // The bottom layer lies 5 mm under the part: the pixel pass grows support down to it (the
            // contour pass puts its dots on the layers that hold the part's outlines only).
            PrintJob exporter = job.GetExporter();
            using (var bottom = SkiaSharp.SKBitmap.Decode(exporter.FilePath + FileSystemUtils.GetDirectorySeparator() + exporter.Slices[0].Filename))
                Assert.Equal(inPixels, bottom.Pixels.Any(p => p.Red == machine.InkjetSupportColor));
        }
        finally
        {
            (machine.Type, machine.InkjetAddSupport, machine.InkjetAddSupportInPixelPostProcessor, machine.SliceFileName) = (type, add, pixels, names);
            System.IO.Directory.Delete(folder, true);
        }
    }

    [Theory]
    [InlineData("bar", typeof(JunctionPathItem))]
    [InlineData("single", typeof(SprueSingle))]
    [InlineData("multi", typeof(MultiSprue))]
    [InlineData("multi feature", typeof(SprueMultiFeature))]
    [InlineData("star", typeof(SprueStarBuilder))]
    [InlineData("ring", typeof(SprueRingElement))]
    [InlineData("curve", typeof(SprueLongElement))]
    [InlineData("reservoir", typeof(FSprueReservoirInternal))]
    public void SprueToolAttachesItsSprueToThePart(string tool, Type expected)
    {
        StlModel part = RaisedPart();
        var tools = new Dictionary<string, DocumentBase> { ["bar"] = ToolbarCommands.SprueBar, ["single"] = ToolbarCommands.InfoPanel, ["multi"] = ToolbarCommands.Settings, ["multi feature"] = ToolbarCommands.StartupScreen, ["star"] = ToolbarCommands.SprueStarSettings, ["ring"] = ToolbarCommands.SprueConnection, ["curve"] = ToolbarCommands.Curve, ["reservoir"] = ToolbarCommands.SprueReservoir };
        tools[tool].RaiseChanged();
        PickAndEnter(part, new Vector32(-3f, 0f, 5f), new Vector32(3f, 0f, 5f));
        Assert.Contains(part.GetChildren2(), c => expected.IsInstanceOfType(c));
    }

    [Fact]
    public void SupportConnectorJoinsTwoPointsOnThePartWithATippedBeam()
    {
        StlModel part = RaisedPart();
        ToolbarCommands.SupportConnector.RaiseChanged();
        PickAndEnter(part, new Vector32(-3f, 0f, 5f), new Vector32(3f, 0f, 5f));
        Assert.True(StructureMembers(part) >= 2);
    }

    [Fact]
    public void OutlinePreviewMergesTheSupportsOfTheSelectedPartIntoOneMesh()
    {
        StlModel part = RaisedPart();
        // A meshed support under the part: the volume support.
        var settings = new VolumeSupportSettings { PlacementType = MiteZa.fsettings.VolumeSupportPlacement.ManualPolygonSelection };
        settings.SelectedPoints = SquareUnderThePart();
        settings.ValidateFilters(new string[0]);
        ToolbarCommands.VolumeSupport.Generate(null, null, settings);
        WaitForBackgroundWork();
        int supportTriangles = part.GetAllParts(false).Sum(m => m.GetTriangles().Length);
        Assert.True(supportTriangles > 0);
        part.ShowForLayer(0);
        ToolbarCommands.ObjectDiagram.RaiseChanged();
        SceneObject outline = part.GetChildren2().Single(c => c.GetType() == typeof(SceneObject));
        Assert.Equal(supportTriangles, outline.GetChildren().Single().GetTriangles().Length);
    }

    [Fact]
    public void ShellSupportCopiesThePickedSupportMemberAcrossThePlane()
    {
        StlModel part = RaisedPart();
        ToolbarCommands.SingleSupport.RaiseChanged();
        PickAndEnter(part, new Vector32(-3f, 0f, 5f));
        StructureModel structure = part.GetChildren2().OfType<StructureModel>().Single();
        int nodes = structure.GetNodes().Count;
        ToolbarCommands.ShellSupport.RaiseChanged();
        // A click on the part places the plane; a click on a support member (its pick id given as a
        // picking pass gives it) picks the member; Enter copies it.
        MessageBus.GetInstance().Publish(new SupportSegmentData(0, 0, 0, part, new Vector32(0f, 0f, 5f), new Vector32(0f, 0f, -1f), default(Triangle2), 0, default(ValueRange)));
        BeamNode node = structure.GetNodes().First();
        DragLimits.WriteSeedState(node);
        MessageBus.GetInstance().Publish(new LinkedEditRequest(part, structure, node.GetFlags(), node.Position, node.Position, Guid.Empty));
        PrintSession.ActiveTool.ApplyChanges();
        PrintSession.ResetActiveTool();
        Assert.True(structure.GetNodes().Count > nodes);
    }

    [Fact]
    public void ShellCopyPutsTheBaseShellsSupportsUnderTheOtherShell()
    {
        // Two equal boxes, 20 mm apart, as two shells of one part; a single support under the first.
        StlModel part = RaisedPart(new Vector32(15f, -5f, 5f), new Vector32(25f, 5f, 7f));
        ToolbarCommands.SingleSupport.RaiseChanged();
        PickAndEnter(part, new Vector32(-3f, 0f, 5f));
        StructureModel structure = part.GetChildren2().OfType<StructureModel>().Single();
        int nodes = structure.GetNodes().Count;
        ToolbarCommands.ShellSupportCopy.RaiseChanged();
        var planner = (FloorPlanner)AppBootstrap.GetMainForm().GetCurrentTool();
        // A click on the first shell (triangle 0) makes it the base; one on the second (triangle 12)
        // searches its placement.
        foreach (int triangle in new[] { 0, 12 })
            MessageBus.GetInstance().Publish(new SupportSegmentData(0, 0, 0, part, new Vector32(0f, 0f, 5f), new Vector32(0f, 0f, -1f), default(Triangle2), triangle, default(ValueRange)));
        WaitUntilNoOverlay();
        // A click on a support member (its pick id given as a picking pass gives it) makes its
        // structure the one to copy; then the panel's apply button.
        BeamNode node = structure.GetNodes().First();
        DragLimits.WriteSeedState(node);
        MessageBus.GetInstance().Publish(new LinkedEditRequest(part, structure, node.GetFlags(), node.Position, node.Position, Guid.Empty));
        typeof(FloorPlanner).GetMethod("OnApplyClicked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(planner, new object[] { null, EventArgs.Empty });
        WaitUntilNoOverlay();
        PrintSession.ResetActiveTool();
        // The picked tip, moved as the second shell lies to the first: 20 mm along X.
        List<BeamNode> all = part.GetChildren2().OfType<StructureModel>().SelectMany(s => s.GetNodes()).ToList();
        Assert.Equal(nodes + 1, all.Count);
        Assert.Contains(all, n => Math.Abs(n.Position.X - (node.Position.X + 20f)) < 1e-3f && Math.Abs(n.Position.Y - node.Position.Y) < 1e-3f && Math.Abs(n.Position.Z - node.Position.Z) < 1e-3f);
    }

    private static void WaitUntilNoOverlay()
    {
        for (int i = 0; i < 600 && PrintSession.GetActiveOverlay() != null; i++)
            System.Threading.Thread.Sleep(100);
        Assert.Null(PrintSession.GetActiveOverlay());
        // A job clears the overlay inside its completion block, which in these headless runs goes on
        // on the job's own thread (re-enabling editing, refreshing its panel); the next test must not
        // start while it does.
        System.Threading.Thread.Sleep(200);
    }

    [Theory]
    [InlineData("base plate", typeof(BasePlateSupport))]
    [InlineData("feet connector", typeof(SupportFeetConnector))]
    public void BasePlateAndFeetConnectorCommandsAddTheProfilesFootUnderTheSelectedPart(string command, Type expected)
    {
        StlModel part = RaisedPart();
        ToolbarCommands.Support.Execute();
        WaitForBackgroundWork();
        part.ShowForLayer(0);
        (command == "base plate" ? (DocumentBase)ToolbarCommands.BasePlateSupport : ToolbarCommands.SupportFeetConnector).RaiseChanged();
        SceneObject foot = part.GetChildren2().Single(c => expected.IsInstanceOfType(c));
        Assert.NotSame(PrintSession.GetCurrentSupportProfile().SupportBasePlateSetting, foot.GetSettings());
        Assert.NotSame(PrintSession.GetCurrentSupportProfile().SupportFeetConnectorSettings, foot.GetSettings());
        // One undo step takes it away again.
        PrintSession.ActiveDocument.Undo();
        Assert.DoesNotContain(part.GetChildren2(), c => expected.IsInstanceOfType(c));
    }

    [Fact]
    public void BaseConnectorJoinsTheSelectedPartsAndWantsTwoOfThem()
    {
        StlModel first = RaisedPart();
        var log = new AnsweringLog();
        AppBootstrap.SetLogger(log);
        try
        {
            // One part selected: the command warns and adds nothing.
            first.ShowForLayer(0);
            ToolbarCommands.Connector.RaiseChanged();
            Assert.Single(log.Shown);
            Assert.Empty(first.GetChildren2());
            var importer = new BoxImporter(new Vector32(15f, -5f, 5f), new Vector32(25f, 5f, 7f));
            importer.SetActive(true);
            importer.FinalizeImport();
            StlModel second = PrintSession.Models.Single(m => m != first);
            first.ShowForLayer(0);
            second.ShowForLayer(0);
            ToolbarCommands.Connector.RaiseChanged();
        }
        finally
        {
            AppBootstrap.SetLogger(log.inner);
        }
        SupportConnector connector = first.GetChildren2().OfType<SupportConnector>().Single();
        Assert.Equal(PrintSession.Models.Select(m => m.Id), connector.GetPointIds());
        // One bar between the two part centres.
        Assert.NotEmpty(connector.GetChildren().Single().GetTriangles());
    }

    [Fact]
    public void SupportGroupGivesTheOtherPartsMeshesToTheChosenPartAsSupports()
    {
        StlModel receiver = RaisedPart();
        var importer = new BoxImporter(new Vector32(15f, -5f, 0f), new Vector32(25f, 5f, 5f));
        importer.SetActive(true);
        importer.FinalizeImport();
        StlModel giver = PrintSession.Models.Single(m => m != receiver);
        receiver.ShowForLayer(0);
        giver.ShowForLayer(0);
        // The page SupportGroupCommand opens on the selected parts (its Update shows it as a dialog):
        // the receiver chosen in its list, then OK.
        List<StlModel> models = PrintSession.GetVisibleModels();
        var page = new ObjectGraphPage(AppBootstrap.ResourceProvider.CreateEntry(nameof(ToolbarCommands.SupportGroup), true), models);
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        ((ISelectableList<ImageListItem>)typeof(ObjectGraphPage).GetField("modelList", flags).GetValue(page)).SetSelectedIndex(models.IndexOf(receiver));
        typeof(ObjectGraphPage).GetMethod("OnPrimaryChanged", flags).Invoke(page, new object[] { null, EventArgs.Empty });
        BasicMeshSupport support = receiver.GetChildren2().OfType<BasicMeshSupport>().Single();
        Assert.Equal(12, support.GetChildren().Single().GetTriangles().Length);
    }

    [Fact]
    public void EyewearEditingStaysClosedOutsideItsWhiteLabel()
    {
        RaisedPart();
        Assert.NotEqual(MiteZa.WhiteLabel.DordaNor, FWinForms.UiTheme.GetWhiteLabel());
        Assert.False(ToolbarCommands.Eyewear.IsSupported());
        ToolbarCommands.Eyewear.RaiseChanged();
        Assert.False(AppBootstrap.GetMainForm().GetCurrentTool() is SupportEditor);
    }

    [Fact]
    public void EyewearEditingOpensItsEditorUnderItsWhiteLabel()
    {
        RaisedPart();
        SceneEditingTests.UnderBrand(MiteZa.WhiteLabel.DordaNor, () =>
        {
            ToolbarCommands.Eyewear.RaiseChanged();
            Assert.True(AppBootstrap.GetMainForm().GetCurrentTool() is SupportEditor);
        });
    }

    /// <summary>
    /// The eyewear editor opened under its white label; the job clicks its buttons (by field name). The scene
    /// view's screens are put back after.
    /// </summary>
    private static void WithEyewearEditor(Action<Action<string>> job)
    {
        EnsureMainWindow();
        SceneEditingTests.UnderBrand(MiteZa.WhiteLabel.DordaNor, () =>
        {
            ToolbarCommands.Eyewear.RaiseChanged();
            var editor = Assert.IsType<SupportEditor>(AppBootstrap.GetMainForm().GetCurrentTool());
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            try
            {
                job(button => typeof(System.Windows.Forms.Control).GetMethod("OnClick", flags).Invoke(typeof(SupportEditor).GetField(button, flags).GetValue(editor), new object[] { EventArgs.Empty }));
            }
            finally
            {
                AppBootstrap.GetMainForm().SceneView.RegisterScreenTypes();
            }
        });
    }

    [Fact]
    public void EyewearCheekFromTwelvePicksAddsOneSupportToThePartAndUndoTakesItOff()
    {
        StlModel part = RaisedPart();
        WithEyewearEditor(click =>
        {
            // Its pick button, then twelve clicks in a ring on the part's top face as the viewport hands them on.
            click("cheekPickButton");
            for (int i = 0; i < 12; i++)
                MessageBus.GetInstance().Publish(new SupportSegmentData(0, 0, 0, part, new Vector32(4f * (float)Math.Cos(i * Math.PI / 6), 4f * (float)Math.Sin(i * Math.PI / 6), 7f), new Vector32(0f, 0f, 1f), default(Triangle2), 0, default(ValueRange)));
            click("cheekApplyButton");
            Assert.IsType<BasicMeshSupport>(Assert.Single(part.GetChildren2()));
            ToolbarCommands.Undo.RaiseChanged();
            Assert.Empty(part.GetChildren2());
        });
    }

    [Fact]
    public void EyewearTipsStandAColumnOnTheGroundTheBasePlateGoesUnderItAndThePlaneMirrorsTheSupport()
    {
        StlModel part = RaisedPart();
        WithEyewearEditor(click =>
        {
            Action<float, float, float> pick = (x, y, z) => MessageBus.GetInstance().Publish(new SupportSegmentData(0, 0, 0, part, new Vector32(x, y, z), new Vector32(0f, 0f, z > 6f ? 1f : -1f), default(Triangle2), 0, default(ValueRange)));
            Func<int, BoundingBox3> bounds = i => part.GetChildren2()[i].GetChildren().Single().ComputeTransformedBounds(null);
            // The part chosen by a first pick; the tips pick button, three picks on its underside (z = 5), apply:
            // the tip reaches 0.5 mm into the part and its column stands on the ground.
            pick(0f, 0f, 7f);
            click("tipsPickButton");
            pick(-1f, -1f, 5f); pick(1f, -1f, 5f); pick(0f, 1f, 5f);
            click("tipsApplyButton");
            Assert.Equal(new[] { 0f, 5.5f }, new[] { bounds(0).GetMin().Z, bounds(0).GetMax().Z });
            click("basePlateApplyButton");
            Assert.True(part.GetChildren2()[1] is BasePlateSupport && bounds(1).GetMin().Z == 0f && bounds(1).GetMin().VectorX < bounds(0).GetMin().VectorX && bounds(1).GetMax().VectorX > bounds(0).GetMax().VectorX);
            ToolbarCommands.Undo.RaiseChanged();
            // The plane copies the one support named as the cheek's filter (a hidden string) mirrored across the plane picked at z = 5.
            part.GetChildren2().Single().Name = StringPool.GetString(313613026);
            click("planePickButton");
            pick(0f, 0f, 5f);
            click("planeApplyButton");
            Assert.Equal(new[] { 4.5f, 10f }, new[] { bounds(1).GetMin().Z, bounds(1).GetMax().Z });
            ToolbarCommands.Undo.RaiseChanged();
            ToolbarCommands.Undo.RaiseChanged();
            Assert.Empty(part.GetChildren2());
        });
    }

    [Fact]
    public void SettingsEditorsTakeTheFirstGeometryTypeAfterAnother()
    {
        Program.StartBehindTheChecks();
        EnsureMainWindow();
        // The support panel's editors, filled from one support's settings and then from another's.
        var renderer = new SettingsRenderer(new FSupportSingleSettings { Type = FSupportGeometryType.Flange3 });
        renderer.PullSettingValues(new FSupportSingleSettings { Type = FSupportGeometryType.Cylinder });
        var edited = new FSupportSingleSettings { Type = FSupportGeometryType.Flange3 };
        renderer.PushEditorValues(edited);
        Assert.Equal(FSupportGeometryType.Cylinder, edited.Type);
    }

    [Fact]
    public void PlatformClosureWithoutAPlatformGeometryOnlyReportsIt()
    {
        RaisedPart();
        Assert.False(PrintSession.ComponentCache.ContainsKey(PrintSession.GetCurrentBuildPlatform().BpPlatformStlFileName ?? string.Empty));
        var log = new AnsweringLog();
        AppBootstrap.SetLogger(log);
        try
        {
            ToolbarCommands.PlatformClosure.RaiseChanged();
        }
        finally
        {
            AppBootstrap.SetLogger(log.inner);
        }
        Assert.Single(log.Shown);
        Assert.False(AppBootstrap.GetMainForm().GetCurrentTool() is SupportGeneratorPanel);
    }
}
