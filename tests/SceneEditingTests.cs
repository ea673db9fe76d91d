using System;
using System.IO;
using System.Linq;
using System.Text;
using MiteZa.objects;
using Xunit;

/// <summary>
/// Scene editing, view and placement, run behind the checks through the
/// command objects of ToolbarCommands on a small box put on the platform as the importers do.
/// </summary>
[Collection("Program state")]
public class SceneEditingTests : IDisposable
{
    public SceneEditingTests()
    {
        Program.StartBehindTheChecks();
        // The commands report busy state and close their panels through the main window's presenter.
        AppBootstrap.SetMainForm(new MainPresenter(AppBootstrap.ResourceProvider.GetCache()));
        // No tool left active by an earlier test's main window (the start's item tool selects supports only).
        PrintSession.ActiveTool = new EmptyPanel();
        Clear();
    }

    private readonly IMachineConnection annotations = AppBootstrap.GetConfigService();

    /// <summary>The main window's 3D view as its GL control's load event leaves it (picked points, annotations).</summary>
    private static void ViewportLoaded() => AppBootstrap.GetMainForm().Workspace.OnLoaded(null, EventArgs.Empty);

    public void Dispose()
    {
        // A tool panel a test opened (the floor panel listens to machine changes) closes as the next tool would close it.
        AppBootstrap.GetMainForm()?.CloseActiveTool();
        Clear();
        AppBootstrap.SetConfigService(annotations);
        AppBootstrap.SetMainForm(null);
    }

    private static void Clear()
    {
        ToolbarCommands.DeselectAll.ClearSelection(false);
        PrintSession.Models.Clear();
        PrintSession.LinkedCopies.Clear();
        PrintSession.ActiveDocument = new UndoHistory();
        PrintSession.RefreshSliceState();
    }

    /// <summary>A 10 x 20 x 5 box read by the .obj importer and laid on the platform as FinalizeImport does.</summary>
    private static StlModel Box(string name = "box", float x = 10, float y = 20, float z = 5)
    {
        var obj = new StringBuilder();
        foreach (var v in new[] { (0, 0, 0), (x, 0, 0), (x, y, 0), (0, y, 0), (0, 0, z), (x, 0, z), (x, y, z), (0, y, z) })
            obj.AppendLine(FormattableString.Invariant($"v {v.Item1} {v.Item2} {v.Item3}"));
        foreach (string f in new[] { "1 3 2", "1 4 3", "5 6 7", "5 7 8", "1 2 6", "1 6 5", "2 3 7", "2 7 6", "3 4 8", "3 8 7", "4 1 5", "4 5 8" })
            obj.AppendLine("f " + f);
        var importer = new ObjImporter(null, null, name);
        importer.SetFileName(name);
        using (var reader = new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes(obj.ToString())), Encoding.ASCII))
            importer.ParseObj(reader);
        bool headless = AppBootstrap.Headless;
        AppBootstrap.Headless = true;
        importer.OnCompleted();
        importer.FinalizeImport();
        AppBootstrap.Headless = headless;
        return PrintSession.Models.Single(m => m.Name == name);
    }

    private static int Selected() => PrintSession.Models.Count(m => m.GetIsStale());

    [Fact]
    public void CopyThenPasteAddsAnOffsetClone()
    {
        StlModel box = Box();
        box.ShowForLayer(0);
        ToolbarCommands.Copy.RaiseChanged();
        ToolbarCommands.Paste.RaiseChanged();
        Assert.Equal(2, PrintSession.Models.Count);
        Assert.NotEqual(box.GetClipBox().GetMin(), PrintSession.Models[1].GetClipBox().GetMin());
        ToolbarCommands.Undo.Execute();
        Assert.Single(PrintSession.Models);
        ToolbarCommands.Redo.Execute();
        Assert.Equal(2, PrintSession.Models.Count);
    }

    [Fact]
    public void PasteLinkedCopiesAddsLinkedCopiesOfTheSelection()
    {
        Box().ShowForLayer(0);
        ToolbarCommands.Copy.RaiseChanged();
        ToolbarCommands.PasteLinkedCopies.RaiseChanged();
        Assert.NotEmpty(PrintSession.LinkedCopies);
    }

    [Fact]
    public void DeleteSelectionRemovesTheSelectedPart()
    {
        Box("a");
        Box("b").ShowForLayer(0);
        ToolbarCommands.DeleteSelection.RaiseChanged();
        Assert.Equal(new[] { "a" }, PrintSession.Models.Select(m => m.Name));
        ToolbarCommands.Undo.Execute();
        Assert.Equal(2, PrintSession.Models.Count);
    }

    [Fact]
    public void SelectAllThenDeselectAll()
    {
        Box("a");
        Box("b");
        ToolbarCommands.SelectAll.RaiseChanged();
        Assert.Equal(2, Selected());
        ToolbarCommands.DeselectAll.RaiseChanged();
        Assert.Equal(0, Selected());
    }

    [Fact]
    public void UndoRemovesTheImportAndRedoBringsItBack()
    {
        Box();
        ToolbarCommands.Undo.Execute();
        Assert.Empty(PrintSession.Models);
        ToolbarCommands.Redo.Execute();
        Assert.Single(PrintSession.Models);
    }

    [Fact]
    public void PartInfoOpensThePartsPreview()
    {
        Box();
        ToolbarCommands.PartInfo.RaiseChanged();
        Assert.IsType<PartsPreviewView>(AppBootstrap.GetMainForm().GetCurrentTool());
    }

    [Fact]
    public void RenameCommandRenamesTheSelectedPartThroughItsDialogAndUndoes()
    {
        StlModel box = Box("old");
        box.ShowForLayer(0);
        Program.AnswerDialogs(() => ToolbarCommands.NamedPart.RaiseChanged(), d => { Controls(d).OfType<System.Windows.Forms.TextBox>().Single().Text = "new"; return false; });
        Assert.Equal("new", box.Name);
        ToolbarCommands.Undo.Execute();
        Assert.Equal("old", box.Name);
    }

    [Fact]
    public void FocusShowsOnlyThePartAndAgainShowsAll()
    {
        StlModel a = Box("a");
        StlModel b = Box("b");
        a.ShowForLayer(0);
        ToolbarCommands.Focus.RaiseChanged();
        Assert.True(a.IsVisible);
        Assert.False(b.IsVisible);
        a.ShowForLayer(0);
        ToolbarCommands.Focus.RaiseChanged();
        Assert.True(b.IsVisible);
    }

    [Fact]
    public void CameraPresetsSetTheViewMode()
    {
        var mode = PrintSession.SupportMode;
        Box();
        ToolbarCommands.LeftView.RaiseChanged();
        Assert.Equal(ViewMode2.Left, PrintSession.SupportMode);
        ToolbarCommands.SwitchView.RaiseChanged();
        Assert.Equal(ViewMode2.RightView, PrintSession.SupportMode);
        ToolbarCommands.TopView.RaiseChanged();
        Assert.Equal(ViewMode2.Top, PrintSession.SupportMode);
        ToolbarCommands.BottomView.RaiseChanged();
        Assert.Equal(ViewMode2.Bottom, PrintSession.SupportMode);
        ToolbarCommands.FrontView.RaiseChanged();
        Assert.Equal(ViewMode2.Front, PrintSession.SupportMode);
        ToolbarCommands.IsometricView.RaiseChanged();
        Assert.True(ToolbarCommands.IsometricView.IsActive());
        Assert.False(ToolbarCommands.FrontView.IsActive());
        PrintSession.SupportMode = mode;
    }

    [Fact]
    public void RenderModesSetTheRenderPass()
    {
        var pass = PrintSession.SliceMode;
        ToolbarCommands.WireframeView.RaiseChanged();
        Assert.Equal(RenderPass.Wireframe, PrintSession.SliceMode);
        ToolbarCommands.TransparentView.RaiseChanged();
        Assert.Equal(RenderPass.TransparentMesh, PrintSession.SliceMode);
        ToolbarCommands.AlternateViewMode.RaiseChanged();
        Assert.Equal(RenderPass.Filled, PrintSession.SliceMode);
        ToolbarCommands.ShadedView.RaiseChanged();
        Assert.Equal(RenderPass.Hand, PrintSession.SliceMode);
        PrintSession.SliceMode = pass;
    }

    private static void AssertToggles(DocumentBase command, Func<MiteZa.code.FSettings, bool> flag)
    {
        bool before = flag(PrintSession.GetAppSettings());
        command.RaiseChanged();
        Assert.Equal(!before, flag(PrintSession.GetAppSettings()));
        command.RaiseChanged();
        Assert.Equal(before, flag(PrintSession.GetAppSettings()));
    }

    [Fact]
    public void SnapAndGridTogglesFlipTheirSettings()
    {
        Box();
        AssertToggles(ToolbarCommands.GridSnap, s => s.GridSnap);
        AssertToggles(ToolbarCommands.PixelSnap, s => s.PixelSnap);
        AssertToggles(ToolbarCommands.ShowPixelGrid, s => s.ShowPixelGrid);
        AssertToggles(ToolbarCommands.CrossSection, s => s.DrawCrossSection);
        AssertToggles(ToolbarCommands.LiveSupport, s => s.LiveSupportHelp);
    }

    [Fact]
    public void PrintabilityOverlaysFlipTheirSettings()
    {
        Box();
        AssertToggles(ToolbarCommands.CriticalArea, s => s.DrawCriticalArea);
        AssertToggles(ToolbarCommands.ZMinima, s => s.ShowZMinima);
        AssertToggles(ToolbarCommands.Cups, s => s.ShowCups);
        AssertToggles(ToolbarCommands.Islands, s => s.ShowIslands);
        AssertToggles(ToolbarCommands.LargeCrossSection, s => s.ShowLargeCrossSections);
        AssertToggles(ToolbarCommands.ExactSupportCollision, s => s.CalculateExactPartSupportCollision);
        AssertToggles(ToolbarCommands.ShallowParts, s => s.CalculateShallowParts);
    }

    [Fact]
    public void PaidOverlaysStayAsTheyAreWithoutAPaidLicence()
    {
        var settings = PrintSession.GetAppSettings();
        bool collision = settings.CollisionDetection, ground = settings.CollisionDetectionGroundPlane, printability = settings.DrawPrintibility;
        ToolbarCommands.CollisionDetection.RaiseChanged();
        ToolbarCommands.CollisionGroundPlane.RaiseChanged();
        ToolbarCommands.Printability.RaiseChanged();
        Assert.Equal(collision, settings.CollisionDetection);
        Assert.Equal(ground, settings.CollisionDetectionGroundPlane);
        Assert.Equal(printability, settings.DrawPrintibility);
    }

    /// <summary>Runs the job under a white label as BrandSetup.ApplyBrand sets it once its token check has passed, then
    /// puts every setting of UiTheme back.</summary>
    internal static void UnderBrand(MiteZa.WhiteLabel brand, Action job)
    {
        var fields = typeof(FWinForms.UiTheme).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly).ToArray();
        object[] saved = fields.Select(f => f.GetValue(null)).ToArray();
        try
        {
            LicenceAndHelpTests.ApplyBrandBehindTheTokenCheck(brand, "Configure" + brand);
            job();
        }
        finally
        {
            for (int i = 0; i < fields.Length; i++)
                fields[i].SetValue(null, saved[i]);
        }
    }

    [Fact]
    public void PaidOverlaysFlipUnderABrandThatHasThemAndThePartIsAnalysed()
    {
        StlModel box = Box();
        ViewportLoaded();
        var settings = PrintSession.GetAppSettings();
        UnderBrand(MiteZa.WhiteLabel.Eldera, () =>
        {
            AssertToggles(ToolbarCommands.CollisionDetection, s => s.CollisionDetection);
            AssertToggles(ToolbarCommands.CollisionGroundPlane, s => s.CollisionDetectionGroundPlane);
            AssertToggles(ToolbarCommands.Printability, s => s.DrawPrintibility);
            // With printability on, the part's overlay analyses it and holds the under-supported areas as its texture.
            ToolbarCommands.Printability.RaiseChanged();
            try
            {
                Assert.True(settings.DrawPrintibility);
                for (int i = 0; i < 300 && box.supportRenderer.IsSlicing; i++)
                    System.Threading.Thread.Sleep(100);
                Assert.True(box.supportRenderer.HasTextureData());
            }
            finally
            {
                box.supportRenderer.CancelSlice();
                ToolbarCommands.Printability.RaiseChanged();
            }
        });
    }

    private static Vector32 Min(StlModel m) => m.GetClipBox().GetMin();

    [Fact]
    public void MoveToHeightCommandsLiftAndDropThePartAndUndo()
    {
        StlModel box = Box();
        var machine = PrintSession.GetCurrentMachine();
        ToolbarCommands.MoveToHeightStep.RaiseChanged();
        Assert.Equal(machine.BuildTableDistanceLow, Min(box).Z, 3);
        ToolbarCommands.HeightAdjust.RaiseChanged();
        Assert.Equal(machine.BuildTableDistanceHigh, Min(box).Z, 3);
        ToolbarCommands.MoveToHeight.RaiseChanged();
        Assert.Equal(0, Min(box).Z, 3);
        ToolbarCommands.Undo.Execute();
        Assert.Equal(machine.BuildTableDistanceHigh, Min(box).Z, 3);
    }

    [Fact]
    public void NumericMoveShiftsThePartByTheOffset()
    {
        StlModel box = Box();
        Vector32 before = Min(box);
        var move = new ToolStripParameter { TranslationX = 5, TranslationY = -3 };
        Assert.True(move.TryParse(new string[0]));
        ToolbarCommands.Move.ApplyMove(move);
        Assert.Equal(before.VectorX + 5, Min(box).VectorX, 3);
        Assert.Equal(before.VectorY - 3, Min(box).VectorY, 3);
        ToolbarCommands.Undo.Execute();
        Assert.Equal(before.VectorX, Min(box).VectorX, 3);
        ToolbarCommands.Redo.Execute();
        Assert.Equal(before.VectorX + 5, Min(box).VectorX, 3);
    }

    [Fact]
    public void RotateAboutZTurnsTheFootprint()
    {
        StlModel box = Box();
        var rotate = new ToolStripParameter { IsRotation = true, RotationZ = 90 };
        Assert.True(rotate.TryParse(new string[0]));
        ToolbarCommands.Move.ApplyMove(rotate);
        Vector32 size = box.GetClipBox().GetSize();
        Assert.Equal(20, size.VectorX, 2);
        Assert.Equal(10, size.VectorY, 2);
        ToolbarCommands.Undo.Execute();
        Assert.Equal(10, box.GetClipBox().GetSize().VectorX, 2);
    }

    private static void WaitForBackgroundWork()
    {
        for (int i = 0; i < 600 && PrintSession.GetActiveOverlay().IsOpen(); i++)
            System.Threading.Thread.Sleep(100);
        Assert.False(PrintSession.GetActiveOverlay().IsOpen());
    }

    [Fact]
    public void ConsoleEntriesRefuseAMalformedArgumentAndLeaveThePartAlone()
    {
        StlModel box = Box();
        Vector32 min = Min(box), size = box.GetClipBox().GetSize();
        foreach (DocumentBase command in new DocumentBase[] { ToolbarCommands.Orientation, ToolbarCommands.Nesting, ToolbarCommands.Move, ToolbarCommands.PixelAlign })
            Assert.Equal(CommandResult.InvalidArguments, command.Execute("no-value"));
        Assert.Equal(0, (Min(box) - min).Length(), 4);
        Assert.Equal(0, (box.GetClipBox().GetSize() - size).Length(), 4);
    }

    [Fact]
    public void AutoOrientEndsWithTheBoxOnTheFloor()
    {
        StlModel box = Box();
        Assert.Equal(CommandResult.BackgroundWorkStarted, ToolbarCommands.Orientation.Execute());
        WaitForBackgroundWork();
        // A valid orientation: a finite, turned box that does not reach below the platform.
        Vector32 size = box.GetClipBox().GetSize();
        Assert.False(float.IsNaN(size.VectorX + size.VectorY + size.Z));
        Assert.True(size.VectorX + size.VectorY + size.Z >= 35 - 0.01f);
        Assert.True(Min(box).Z >= -0.01f);
    }

    [Fact]
    public void NestingPlacesPartsInsideThePlatformWithoutOverlap()
    {
        Box("a");
        Box("b");
        Box("c");
        var before = PrintSession.Models.Select(Min).ToList();
        Assert.Equal(CommandResult.BackgroundWorkStarted, ToolbarCommands.Nesting.Execute());
        WaitForBackgroundWork();
        QuadNode platform = BuildPlatformTools.GetDeadZoneRect(null, null);
        var boxes = PrintSession.Models.Select(m => m.GetClipBox()).ToList();
        foreach (var b in boxes)
        {
            Assert.True(b.GetMin().VectorX >= platform.Min.X - 0.01f && b.GetMax().VectorX <= platform.Min.X + platform.Size.X + 0.01f, b.GetMin() + " " + b.GetMax() + " in " + platform.Min.X + "," + platform.Min.Y + " size " + platform.Size.X + "," + platform.Size.Y);
            Assert.True(b.GetMin().VectorY >= platform.Min.Y - 0.01f && b.GetMax().VectorY <= platform.Min.Y + platform.Size.Y + 0.01f, b.GetMin() + " " + b.GetMax() + " in " + platform.Min.X + "," + platform.Min.Y + " size " + platform.Size.X + "," + platform.Size.Y);
        }
        for (int i = 0; i < boxes.Count; i++)
            for (int j = i + 1; j < boxes.Count; j++)
                Assert.False(boxes[i].GetMin().VectorX < boxes[j].GetMax().VectorX - 0.01f && boxes[j].GetMin().VectorX < boxes[i].GetMax().VectorX - 0.01f
                    && boxes[i].GetMin().VectorY < boxes[j].GetMax().VectorY - 0.01f && boxes[j].GetMin().VectorY < boxes[i].GetMax().VectorY - 0.01f);
        ToolbarCommands.Undo.Execute();
        Assert.All(PrintSession.Models.Select((m, i) => (Min(m) - before[i]).Length()), d => Assert.True(d < 0.001f));
    }

    /// <summary>The box with automatic supports (the Support command's job), the structure returned.</summary>
    private static StructureModel Supported(StlModel box)
    {
        box.ShowForLayer(0);
        Assert.Equal(CommandResult.BackgroundWorkStarted, ToolbarCommands.Support.Execute());
        for (int i = 0; i < 600 && PrintSession.GetActiveOverlay().IsOpen(); i++)
            System.Threading.Thread.Sleep(100);
        ToolbarCommands.DeselectAll.ClearSelection(false);
        return box.GetChildren2().OfType<StructureModel>().Single();
    }

    /// <summary>The handler a panel's button calls (its apply handler), on the tool the command opened.</summary>
    private static T OpenedTool<T>(DocumentBase command)
    {
        command.RaiseChanged();
        return Assert.IsType<T>(AppBootstrap.GetMainForm().GetCurrentTool());
    }

    private static object Call(object target, string method, params object[] args) =>
        target.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).Invoke(target, args);

    private static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);

    [Fact]
    public void DeleteSupportRemovesTheWholeSelectedSupport()
    {
        StlModel box = Box(z: 2);
        StructureModel support = Supported(box);
        support.ShowForLayer(0);
        ToolbarCommands.DeleteSupport.RaiseChanged();
        Assert.DoesNotContain(support, box.GetChildren2());
    }

    [Fact]
    public void DeleteDirectPartRemovesOnlyTheSelectedNode()
    {
        StlModel box = Box(z: 2);
        StructureModel support = Supported(box);
        int nodes = support.GetNodes().Count;
        // The picking pass gives the node its pick id; a click on it selects that member alone.
        BeamNode node = support.GetNodes()[0];
        DragLimits.WriteSeedState(node);
        support.ShowForLayer(node.GetFlags());
        Assert.True(support.GetIsPinned());
        ToolbarCommands.DeleteDirectPart.RaiseChanged();
        Assert.Contains(support, box.GetChildren2());
        Assert.True(support.GetNodes().Count < nodes && support.GetNodes().Count > 0);
    }

    [Fact]
    public void SupportEditOpensTheEditorOfTheSelectedSupport()
    {
        StructureModel support = Supported(Box(z: 2));
        support.ShowForLayer(0);
        ToolbarCommands.SupportEdit.RaiseChanged();
        Assert.IsType<DimensionOverlayView>(AppBootstrap.GetMainForm().GetCurrentTool());
    }

    [Fact]
    public void SupportDisplayModesSetTheProjectionMode()
    {
        var mode = PrintSession.ProjectionMode;
        ToolbarCommands.SupportView.RaiseChanged();
        Assert.Equal(ViewMode.Line, PrintSession.ProjectionMode);
        ToolbarCommands.SupportView.RaiseChanged();
        Assert.Equal(ViewMode.None, PrintSession.ProjectionMode);
        ToolbarCommands.PointMode.RaiseChanged();
        Assert.Equal(ViewMode.Points, PrintSession.ProjectionMode);
        ToolbarCommands.IntersectionMode.RaiseChanged();
        Assert.Equal(ViewMode.Intersection, PrintSession.ProjectionMode);
        ToolbarCommands.ViewMode.RaiseChanged();
        Assert.Equal(ViewMode.Normal, PrintSession.ProjectionMode);
        PrintSession.ProjectionMode = mode;
    }

    /// <summary>A floor grid added through the floor tool's panel (FloorTool -> GridPanel, its apply handler).</summary>
    private static StlModel Floor()
    {
        ViewportLoaded();
        GridPanel panel = OpenedTool<GridPanel>(ToolbarCommands.Floor);
        Call(panel, "OnSecondaryChanged", null, EventArgs.Empty);
        return PrintSession.Models.Single(m => m.GetMode() == ObjectKind.Grid);
    }

    [Fact]
    public void FloorPanelAddsAFloorGrid()
    {
        Assert.True(Floor().GetClipBox().GetSize().VectorX > 0);
    }

    private static System.Collections.Generic.IEnumerable<System.Windows.Forms.Control> Controls(System.Windows.Forms.Control parent) =>
        parent.Controls.Cast<System.Windows.Forms.Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));

    [Fact]
    public void FloorAssignmentPutsTheSelectedPartOnThePickedFloorAndUndoes()
    {
        float top = Floor().GetBoundingBox().Size().Z;
        StlModel box = Box();
        box.ShowForLayer(0);
        Program.AnswerDialogs(() => ToolbarCommands.FloorAssignment.RaiseChanged(), d => { Controls(d).OfType<System.Windows.Forms.ComboBox>().Single().SelectedIndex = 1; return false; });
        Assert.Equal(top, Min(box).Z, 2);
        ToolbarCommands.Undo.Execute();
        Assert.Equal(0, Min(box).Z, 2);
    }

    [Fact]
    public void OrientToFaceTurnsThePickedFaceDown()
    {
        StlModel box = Box();
        // The face x = 10 (normal +X) picked: afterwards the box stands 10 high on it.
        ToolbarCommands.OrientToFace.OnFaceSelected(new SupportSegmentData(0, 0, 0, box, new Vector32(10, 10, 2), new Vector32(1, 0, 0), default, 0, default));
        Assert.Equal(10, box.GetClipBox().GetSize().Z, 2);
        Assert.Equal(0, Min(box).Z, 2);
    }

    /// <summary>The index of the box's first face whose three corners all lie on the side <paramref name="onSide"/> picks.</summary>
    private static int Face(StlModel box, Func<Vector32, bool> onSide) => Enumerable.Range(0, 12).First(i =>
    {
        var face = box.GetChildren().First().BuildFace(i, box.Id);
        return onSide(face.VertexA) && onSide(face.VertexB) && onSide(face.VertexC);
    });

    private static int FaceOnPlusX(StlModel box) => Face(box, v => Math.Abs(v.X - box.GetClipBox().GetMax().VectorX) < 0.01f);

    [Fact]
    public void OrientFaceAndZeroPutsThePickedFaceOnThePlatformAndUndoes()
    {
        StlModel box = Box();
        ToolbarCommands.OrientFace.TryOrientToFace(new SupportSegmentData(0, 0, 0, box, new Vector32(10, 10, 2), new Vector32(1, 0, 0), default, FaceOnPlusX(box), default));
        Assert.Equal(10, box.GetClipBox().GetSize().Z, 2);
        Assert.Equal(0, Min(box).Z, 2);
        // Two steps: the turn, then the drop.
        ToolbarCommands.Undo.Execute();
        ToolbarCommands.Undo.Execute();
        Assert.Equal(5, box.GetClipBox().GetSize().Z, 2);
        Assert.Contains(box, PrintSession.Models);
    }

    [Fact]
    public void OrientToPlaneThroughThreePointsTurnsThePlaneDown()
    {
        ViewportLoaded();
        StlModel box = Box();
        var points = AppBootstrap.GetMainForm().Workspace.PointSelection;
        foreach (var p in new[] { new Vector32(0, 0, 0), new Vector32(0, 20, 0), new Vector32(0, 0, 5) })
            points.Add(new PickablePanel(box, p, new Vector32(-1, 0, 0)));
        ToolbarCommands.OrientToPlane.OrientToPlane();
        points.Clear();
        Assert.Equal(10, box.GetClipBox().GetSize().Z, 2);
        Assert.Equal(0, Min(box).Z, 2);
        // Two steps: the turn, then the drop.
        ToolbarCommands.Undo.Execute();
        ToolbarCommands.Undo.Execute();
        Assert.Equal(5, box.GetClipBox().GetSize().Z, 2);
        Assert.Contains(box, PrintSession.Models);
    }

    [Fact]
    public void PixelAlignPutsTheCornerOnTheGrid()
    {
        StlModel box = Box();
        box.ShowForLayer(0);
        bool grid = PrintSession.GetAppSettings().ShowPixelGrid;
        Assert.Equal(CommandResult.Success, ToolbarCommands.PixelAlign.Execute(new string[0]));
        PrintSession.GetAppSettings().ShowPixelGrid = grid;
        Vector32 corner = box.GetBoundingBox().PointAt(new OrientationSettings2().BoundingBoxPoint);
        Assert.Equal(0, AlignFacesToPixelGrid.GetSnapOffset(corner, 10).VectorX, 3);
        Assert.Equal(0, AlignFacesToPixelGrid.GetSnapOffset(corner, 10).VectorY, 3);
    }

    /// <summary>The box moved by the numeric move (MoveAction), off the pixel grid and the layer planes.</summary>
    private static StlModel ShiftedBox(float x, float y, float z)
    {
        StlModel box = Box();
        var move = new ToolStripParameter { TranslationX = x, TranslationY = y, TranslationZ = z };
        Assert.True(move.TryParse(new string[0]));
        ToolbarCommands.Move.ApplyMove(move);
        return box;
    }

    [Fact]
    public void AlignFaceToPixelGridPutsThePickedVertexOnTheGridAndUndoes()
    {
        StlModel box = ShiftedBox(0.013f, 0.021f, 0);
        Vector32 corner = new Vector32(box.GetClipBox().GetMax().VectorX, Min(box).VectorY, Min(box).Z);
        ToolbarCommands.AlignFaces.AlignSelectedFace(new SupportSegmentData(0, 0, 0, box, corner, new Vector32(1, 0, 0), default, FaceOnPlusX(box), default));
        Vector32 moved = new Vector32(box.GetClipBox().GetMax().VectorX, Min(box).VectorY, Min(box).Z);
        Assert.Equal(0, (AlignFacesToPixelGrid.SnapToGrid(moved) - moved).Length(), 3);
        Assert.NotEqual(0, (moved - corner).Length(), 3);
        ToolbarCommands.Undo.Execute();
        Assert.Equal(corner.VectorX, box.GetClipBox().GetMax().VectorX, 3);
    }

    [Fact]
    public void AlignTopFaceToSlicePlaneLiftsItToTheNextLayerTop()
    {
        StlModel box = ShiftedBox(0, 0, 0.013f);
        float top = box.GetClipBox().GetMax().Z;
        int face = Face(box, v => v.Z > top - 0.01f);
        ToolbarCommands.SliceAlign.ApplyAlignment(new SupportSegmentData(0, 0, 0, box, default, new Vector32(0, 0, 1), default, face, default));
        float aligned = box.GetClipBox().GetMax().Z;
        Assert.True(aligned > top);
        Assert.Contains(PrintSession.GetSlicer().Items(), layer => Math.Abs(layer.GetEnd() - aligned) < 0.001f);
    }

    [Fact]
    public void AFaceAlreadyOnALayerTopOrBottomIsNotMovedBySliceAlign()
    {
        Box();
        LayerInfo layer = PrintSession.GetSlicer().Items()[2];
        Vector32 onTop = new Vector32(0, 0, layer.GetEnd()), onBottom = new Vector32(0, 0, layer.GetStart());
        Assert.Equal(0, SliceAlignCommand.ComputeOffset(new Triangle2(onTop, onTop + new Vector32(1, 0, 0), onTop + new Vector32(0, 1, 0)), new Vector32(0, 0, 1)).Z);
        Assert.Equal(0, SliceAlignCommand.ComputeOffset(new Triangle2(onBottom, onBottom + new Vector32(1, 0, 0), onBottom + new Vector32(0, 1, 0)), new Vector32(0, 0, -1)).Z);
    }

    [Fact]
    public void RotateToolShowsTheGumballWithRotationOnly()
    {
        Box().ShowForLayer(0);
        ToolbarCommands.RotateTool.RaiseChanged();
        GumballFlags gizmo = PrintSession.History.Gizmo;
        Assert.True(gizmo.ShowRotation);
        Assert.False(gizmo.TranslateEnabled);
        Assert.False(gizmo.ShowScale);
    }

    [Fact]
    public void MirroredCopyInXLiesBesideThePart()
    {
        StlModel box = Box();
        box.ShowForLayer(0);
        FlipMirrorPanel panel = OpenedTool<FlipMirrorPanel>(ToolbarCommands.Mirror);
        Field<IPreviewItem>(panel, "copyBox").SetIsSelected(true);
        Call(panel, "OnSecondaryChanged", null, EventArgs.Empty);
        StlModel copy = PrintSession.Models.Single(m => m != box);
        Assert.Equal(box.GetClipBox().GetMax().VectorX, Min(copy).VectorX, 2);
        Assert.Equal(Min(box).VectorY, Min(copy).VectorY, 2);
        ToolbarCommands.Undo.Execute();
        Assert.Equal(new[] { box }, PrintSession.Models);
    }

    [Fact]
    public void UniformScaleDoublesThePart()
    {
        StlModel box = Box();
        box.ShowForLayer(0);
        ScalePage page = OpenedTool<ScalePage>(ToolbarCommands.Scale);
        Field<NumericInput>(page, "uniformScaleInput").SetValue(2);
        Call(page, "OnUniformScaleChanged", null, EventArgs.Empty);
        Assert.Equal(20, box.GetClipBox().GetSize().VectorX, 2);
        Assert.Equal(10, box.GetClipBox().GetSize().Z, 2);
        ToolbarCommands.Undo.Execute();
        Assert.Equal(10, box.GetClipBox().GetSize().VectorX, 2);
    }

    [Fact]
    public void ArrayMakesTheCopiesSideBySide()
    {
        Box().ShowForLayer(0);
        PatternPanel panel = OpenedTool<PatternPanel>(ToolbarCommands.ArrayCopies);
        Field<NumericInput>(panel, "copiesInput").SetValue(3);
        Call(panel, "OnSecondaryChanged", null, EventArgs.Empty);
        Assert.Equal(3, PrintSession.Models.Count);
        Assert.Equal(3, PrintSession.Models.Select(m => Min(m).VectorX + 1000 * Min(m).VectorY).Distinct().Count());
        ToolbarCommands.Undo.Execute();
        Assert.Single(PrintSession.Models);
    }

}
