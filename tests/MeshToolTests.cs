using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;
using SkiaSharp;
using Xunit;

/// <summary>
/// Mesh tools, run behind the licence checks through the commands and the
/// mesh code they run. Models are put on the platform as the importers build them.
/// </summary>
[Collection("Program state")]
public class MeshToolTests : IDisposable
{
    public MeshToolTests()
    {
        Program.StartBehindTheChecks();
        if (AppBootstrap.GetMainForm() == null)
            AppBootstrap.SetMainForm(new MainPresenter(AppBootstrap.ResourceProvider.GetCache()));
        PrintSession.ActiveDocument = new UndoHistory();
        PrintSession.Models.Clear();
        // A machine and profile picked, as the window's and the console's start do.
        AppBootstrap.LoadMachineAndProfile();
        PrintSession.RefreshSliceState();
    }

    public void Dispose()
    {
        PrintSession.Models.Clear();
        PrintSession.ActiveDocument = new UndoHistory();
    }

    /// <summary>A closed axis-aligned cube, each face an n x n grid of outward triangle pairs.</summary>
    private static List<Triangle2> CubeTriangles(float x, float y, float z, float s, int n = 1)
    {
        var list = new List<Triangle2>();
        for (int axis = 0; axis < 3; axis++)
            for (int side = 0; side < 2; side++)
                for (int i = 0; i < n; i++)
                    for (int j = 0; j < n; j++)
                    {
                        Func<int, int, Vector32> at = (u, v) =>
                        {
                            var c = new float[3];
                            c[axis] = side * s;
                            c[(axis + 1) % 3] = (i + u) * s / n;
                            c[(axis + 2) % 3] = (j + v) * s / n;
                            return new Vector32(x + c[0], y + c[1], z + c[2]);
                        };
                        // Outward winding: counter-clockwise seen from outside.
                        if (side == 1)
                        {
                            list.Add(new Triangle2(at(0, 0), at(1, 0), at(1, 1)));
                            list.Add(new Triangle2(at(0, 0), at(1, 1), at(0, 1)));
                        }
                        else
                        {
                            list.Add(new Triangle2(at(0, 0), at(1, 1), at(1, 0)));
                            list.Add(new Triangle2(at(0, 0), at(0, 1), at(1, 1)));
                        }
                    }
        return list;
    }

    private static ConnectedMesh Cube(float x = 0, float y = 0, float z = 0, float s = 10, int n = 1)
        => new ConnectedMesh(PrintSession.NextObjectColor(), CubeTriangles(x, y, z, s, n));

    /// <summary>An imported part on the platform, selected.</summary>
    private static StlModel Place(string name, params ConnectedMesh[] meshes)
    {
        var model = new StlModel(name, meshes.ToList());
        // As ImporterBase.FinalizeImport finishes a part.
        model.UpdateBounds();
        PrintSession.Models.Add(model);
        model.SetIsStale(true);
        return model;
    }

    private static void Run(DocumentBase command) => command.RaiseChanged();

    private static int Triangles(StlModel model) => model.GetChildren().Sum(m => m.GetTriangles().Length);

    [Fact]
    public void JoinDisjointMeshes_TwoPartsBecomeOne()
    {
        Place("a", Cube());
        Place("b", Cube(20));
        Run(new JoinDisjointMeshCommand());
        var joined = Assert.Single(PrintSession.Models);
        Assert.Equal(24, Triangles(joined));
    }

    [Fact]
    public void SplitDisjoint_TwoCubesBecomeTwoParts()
    {
        var joined = ConnectedMesh.MergeMeshes(new List<FoldableMesh> { Cube(), Cube(20) }, SKColors.Gray);
        Place("pair", joined);
        Run(new SplitDisjointTool());
        Assert.Equal(2, PrintSession.Models.Count);
        Assert.All(PrintSession.Models, m => Assert.Equal(12, Triangles(m)));
    }

    [Fact]
    public void MeshCombine_TouchingCubesBecomeOnePart()
    {
        Place("a", Cube());
        Place("b", Cube(10));
        Run(new MeshCombineCommand());
        var combined = Assert.Single(PrintSession.Models);
        Assert.Equal(24, Triangles(combined));
    }

    [Fact]
    public void Hollow_FromTheConsoleTheCubeGetsAnInnerShellAndLessVolume()
    {
        var cube = Place("cube", Cube(s: 20));
        float solid = cube.GetChildren()[0].ComputeVolume();
        // The history publishes its reset once a recorded change is applied to the scene; the job's thread is then done with it.
        bool applied = false;
        Guid token = Guid.NewGuid();
        MessageBus.GetInstance().Subscribe<DocumentResetMessage>(m => applied = PrintSession.ActiveDocument.PeekUndo() != null, token);
        AppBootstrap.Headless = true;
        try
        {
            // The console's call of the command typed without arguments: the default settings on the selected part.
            Assert.Equal(CommandResult.BackgroundWorkStarted, ToolbarCommands.Hollow.Execute());
            // The console's wait for the job, here until its change is on the undo history and applied.
            for (int i = 0; i < 600 && !applied; i++)
                System.Threading.Thread.Sleep(100);
        }
        finally { AppBootstrap.Headless = false; MessageBus.GetInstance().UnsubscribeByToken(token); PrintSession.SetActiveOverlay(null); }
        FoldableMesh hollow = Assert.Single(cube.GetChildren());
        Assert.True(hollow.GetTriangles().Length > 12);
        Assert.InRange(hollow.ComputeVolume(), 0.2f * solid, 0.8f * solid);
    }

    [Fact]
    public void Reduce_HalfTheTrianglesGo()
    {
        var model = Place("fine", Cube(n: 6));
        object result = null;
        // SliceJobPage's run: the models in view, percentage, triangle-count mode; run on this thread.
        var job = new MeshOptimizer(null, (stopped, r, message) => result = r, PrintSession.GetModelsForView().ToList(), 50, true);
        job.SetActive(true);
        PrintSession.ActiveDocument.RecordAction((CompositeNode)result, false);
        Assert.InRange(Triangles(model), 1, 6 * 6 * 12 * 3 / 4);
    }

    [Fact]
    public void MeshErrors_OpenCubeCountsItsNakedEdgesAndOneHole()
    {
        var open = CubeTriangles(0, 0, 0, 10);
        open.RemoveAt(0);
        var mesh = new ConnectedMesh(SKColors.Gray, open);
        Place("open", mesh);
        // MeshCheckPanel's run over the models in view, on this thread.
        bool finished = false;
        new MeshProcessingTask((message, step, total, name) => { }, (stopped, message) => finished = !stopped, PrintSession.GetModelsForView()).SetActive(true);
        Assert.True(finished);
        Assert.Equal(3, mesh.openEdges.Count);
        Assert.Equal(1, mesh.boundaryLoops.Count + mesh.holeLoops.Count);
        Assert.Equal(1, mesh.pickedFace);
    }

    [Fact]
    public void IntersectingFaces_CrossingFacesOfALargeMeshAreEachFoundOnce()
    {
        // Over 1500 faces, so the search runs on its grid (cells of 0.5 here). The first two added
        // faces have no corner in a shared cell; the last two have corners in the same two cells.
        var faces = CubeTriangles(0, 0, 0, 100, 12);
        faces.Add(new Triangle2(new Vector32(10, 10, 50), new Vector32(90, 10, 50), new Vector32(50, 90, 50)));
        faces.Add(new Triangle2(new Vector32(50, 30, 20), new Vector32(50, 30, 80), new Vector32(50, 70, 50)));
        faces.Add(new Triangle2(new Vector32(30.1f, 30.1f, 30.2f), new Vector32(30.9f, 30.1f, 30.2f), new Vector32(30.1f, 30.4f, 30.2f)));
        faces.Add(new Triangle2(new Vector32(30.2f, 30.2f, 30.1f), new Vector32(30.8f, 30.2f, 30.1f), new Vector32(30.5f, 30.2f, 30.4f)));
        var mesh = new ConnectedMesh(SKColors.Gray, faces);

        mesh.FindIntersections();

        Assert.Equal(new[] { "1728,1729", "1730,1731" }, mesh.intersectingPairs.Select(pair => Math.Min(pair.Row, pair.Column) + "," + Math.Max(pair.Row, pair.Column)).OrderBy(pair => pair));
    }

    [Fact]
    public void DegenerateFaces_AFaceWithTwoEqualCornersIsReported()
    {
        var faces = CubeTriangles(0, 0, 0, 10);
        faces[0] = new Triangle2(faces[0].VertexA, faces[0].VertexB, faces[0].VertexB);
        var mesh = new ConnectedMesh(SKColors.Gray, faces);
        // The import page's warning note (the mesh check panel sums the same list).
        Assert.Single(mesh.degenerateFaces);
        Assert.Contains(ResourceStrings.ResourceString079() + StringPool.GetString(313760777) + 1 + Environment.NewLine, mesh.BuildReport(true));
    }

    [Theory]
    [InlineData(false, "s313763975")]
    [InlineData(true, "s313764056")]
    public void Repair_EndsOnItsOwnMessageWithoutTheToolOrTheServer(bool useServer, string failure)
    {
        var open = CubeTriangles(0, 0, 0, 10);
        open.RemoveAt(0);
        Place("open", new ConnectedMesh(SKColors.Gray, open));
        string reported = null;
        int calls = 0;
        bool failed = false;
        // StartupPage's run, on this thread: the local tool cannot be started, the upload to the
        // service (its address a pooled string) cannot be made.
        new MeshRepairJob((message, step, total, name) => { }, (stopped, result, message) => { calls++; failed = stopped; reported = message; }, PrintSession.GetModelsForView().ToList(), useServer).SetActive(true);
        Assert.Equal(1, calls);
        Assert.True(failed);
        Assert.StartsWith(failure, reported);
        Assert.Equal(11, Triangles(PrintSession.Models.Single()));
    }

    [Fact]
    public void PlaneCut_CubeCutAtMidHeightGivesTwoHalves()
    {
        var cube = Place("cube", Cube());
        var mesh = (ConnectedMesh)cube.GetChildren()[0];
        // PlaneSettingsView's click on the part: split at the picked point along the plane's normal, holes closed.
        var result = PlaneSplitter.SplitByPlane(cube, new Vector32(5, 5, 5), new Vector32(0, 0, 1), mesh, true);
        Assert.False(result.IsRendered, result.Label);
        Assert.Equal(2, result.Points.Count);
        Assert.All(result.Points, part => Assert.InRange(MeshBuilder2.BuildMesh(part).Secondary.ComputeVolume(), 450f, 550f));
    }

    [Fact]
    public void PlanarHoleFill_OpenCubeGetsClosed()
    {
        var open = CubeTriangles(0, 0, 0, 10);
        open.RemoveRange(0, 2);
        Place("open", new ConnectedMesh(SKColors.Gray, open));
        Run(new PlanarHoleFillCommand());
        var filled = (ConnectedMesh)PrintSession.Models.Single().GetChildren().Single();
        filled.BuildBoundaryLoopsIndexed();
        Assert.Empty(filled.boundaryLoops);
        Assert.InRange(filled.ComputeVolume(), 990f, 1010f);
    }

    [Fact]
    public void PlanarHoleFill_TheMirroredCopyOfAnOpenCubeGetsClosedFacingOut()
    {
        var open = CubeTriangles(0, 0, 0, 10);
        open.RemoveRange(0, 2);
        var part = Place("open", new ConnectedMesh(SKColors.Gray, open));
        // The mirror tool's copy in X: the copy's faces are turned back, its open edges are kept as found before.
        var mirror = (FlipMirrorPanel)OpenTool(ToolbarCommands.Mirror);
        try
        {
            ((IPreviewItem)typeof(FlipMirrorPanel).GetField("copyBox", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(mirror)).SetIsSelected(true);
            mirror.RaiseSecondaryClick();
        }
        finally { CloseTool(); }
        var copy = PrintSession.Models.Single(m => m != part);
        part.SetIsStale(false);
        copy.SetIsStale(true);
        Run(new PlanarHoleFillCommand());
        var filled = (ConnectedMesh)copy.GetChildren().Single();
        filled.BuildBoundaryLoopsIndexed();
        Assert.Empty(filled.boundaryLoops);
        Assert.InRange(filled.ComputeVolume(), 990f, 1010f);
    }

    /// <summary>Runs a panel's background job on this thread and hands back its result node.</summary>
    private static CompositeNode RunJob(Func<CompletionCallback, StyledControl> job)
    {
        object result = null;
        string message = null;
        job((failed, r, m) => { result = r; message = m; }).SetActive(true);
        Assert.True(string.IsNullOrEmpty(message), message);
        return (CompositeNode)result;
    }

    [Fact]
    public void ShrinkWrap_CubeGetsANewEnvelopeOfAboutItsVolume()
    {
        var cube = Place("cube", Cube());
        // SurfaceSettingsPanel's run: models in view, grid step 1 mm, no offset.
        var node = RunJob(done => new MeshSliceJob((m, s, t, n) => { }, done, PrintSession.GetModelsForView().ToList(), 1f, 0f));
        PrintSession.ActiveDocument.AddNode(node, false);
        var wrapped = Assert.Single(cube.GetChildren());
        Assert.InRange(wrapped.ComputeVolume(), 700f, 1300f);
    }

    [Fact]
    public void ShrinkWrap_APartWithoutAMeshIsPassedOverAndTheNextIsWrapped()
    {
        // A part without a mesh child, listed first.
        var empty = new StlModel("empty", new List<ConnectedMesh>());
        var cube = Place("cube", Cube());
        var original = cube.GetChildren().Single();
        var node = RunJob(done => new MeshSliceJob((m, s, t, n) => { }, done, new List<StlModel> { empty, cube }, 1f, 0f));
        PrintSession.ActiveDocument.AddNode(node, false);
        Assert.NotSame(original, Assert.Single(cube.GetChildren()));
    }

    [Fact]
    public void Infill_LatticeIsAddedInsideTheHollowCube()
    {
        // A hollowed cube: the outer shell and an inner shell facing inwards.
        var shell = CubeTriangles(0, 0, 0, 20);
        shell.AddRange(CubeTriangles(4, 4, 4, 12).Select(t => new Triangle2(t.VertexA, t.VertexC, t.VertexB)));
        var cube = Place("hollow", new ConnectedMesh(SKColors.Gray, shell));
        // PageCache's run: models in view, cell size 4, diameter 1, joined.
        var node = RunJob(done => new FaceMeshBuilder((m, s, t, n) => { }, done, PrintSession.GetModelsForView().ToList(), 4f, 1f, true));
        PrintSession.ActiveDocument.RecordAction(node, false);
        var lattice = Assert.Single(cube.GetChildren2().OfType<StructureModel>());
        Assert.NotEmpty(lattice.GetBeams());
    }

    [Fact]
    public void ZBleedCorrection_DownFacingFacesAboveTheBedMoveUp()
    {
        var cube = Place("cube", Cube(z: 5));
        var profile = PrintSession.GetCurrentPrintProfile();
        // StashEditor's run with the profile's values, the whole model.
        var output = new CompositeNode();
        output.Add(new JunctionStroke(cube, 0.5f, false, profile.ZBleedBottomVerticesMargin, profile.ZBleedMaxZNormal, profile.ZBleedMinSurface));
        PrintSession.ActiveDocument.Execute(output, false);
        cube.UpdateBounds();
        var mesh = cube.GetChildren()[0];
        Assert.InRange(mesh.ComputeVolume(), 900f, 990f);
    }

    [Fact]
    public void ZBleedCorrection_ADownFacingSurfaceBelowTheMinimumStaysPut()
    {
        // One part: a 10 mm cube (bottom 100 mm2) and a 0.5 mm cube (bottom 0.25 mm2, under the
        // profile's minimum surface of 1 mm2), both above the bed.
        var faces = CubeTriangles(0, 0, 5, 10);
        faces.AddRange(CubeTriangles(20, 0, 5, 0.5f));
        var part = Place("part", new ConnectedMesh(SKColors.Gray, faces));
        var profile = PrintSession.GetCurrentPrintProfile();
        var output = new CompositeNode();
        output.Add(new JunctionStroke(part, 0.5f, false, profile.ZBleedBottomVerticesMargin, profile.ZBleedMaxZNormal, profile.ZBleedMinSurface));
        PrintSession.ActiveDocument.Execute(output, false);
        // The big cube loses its 0.5 mm bleed (950 mm3), the small one keeps its 0.125 mm3.
        Assert.InRange(part.GetChildren()[0].ComputeVolume(), 950.1f, 950.2f);
    }

    /// <summary>The main window shown, so its 3D view (which tools draw in) is set up.</summary>
    private static System.Windows.Forms.Form ShowWindow()
    {
        IEditorHost host = AppBootstrap.ResourceProvider.GetCache();
        AppBootstrap.SetMainForm(new MainPresenter(host));
        var form = (System.Windows.Forms.Form)host;
        form.Show();
        System.Windows.Forms.Application.DoEvents();
        return form;
    }

    private static void CloseWindow(System.Windows.Forms.Form form)
    {
        PrintSession.SetActiveTool(new EmptyPanel(), false);
        // The paint tool leaves its mode button lit.
        foreach (var button in ModeButtons())
            button.SetActive(false);
        // No unsaved changes, so closing asks nothing.
        PrintSession.ActiveDocument = new UndoHistory();
        form.Close();
    }

    /// <summary>The faces of a part as the viewport's picking hands them on.</summary>
    private static List<Triangle2> Picked(StlModel model, IEnumerable<int> faces)
        => faces.Select(i => new Triangle2(Vector32.Zero, Vector32.Zero, Vector32.Zero, SKColors.Gray, model.Id, i)).ToList();

    [Fact]
    public void Smooth_PickedFacesAreSmoothedAndTheCubeShrinks()
    {
        var cube = Place("cube", Cube(n: 2));
        var mesh = cube.GetChildren()[0];
        var form = ShowWindow();
        try
        {
            Run(new SmoothCommand());
            // The probe tool's pick of all faces.
            MessageBus.GetInstance().Publish(new ItemList(Picked(cube, Enumerable.Range(0, mesh.GetTriangles().Length))));
            Assert.InRange(mesh.ComputeVolume(), 100f, 990f);
        }
        finally { CloseWindow(form); }
    }

    [Fact]
    public void SmoothApply_TheSelectedPartIsSmoothedAndUndoPutsItBack()
    {
        var cube = Place("cube", Cube(n: 2));
        var before = cube.GetChildren()[0].GetVertices().ToArray();
        var form = ShowWindow();
        try
        {
            // The panel's apply button.
            Assert.IsType<ObjectSelectionView>(OpenTool(new SmoothCommand())).RaiseSecondaryClick();
            Assert.NotEqual(before, cube.GetChildren()[0].GetVertices());
            PrintSession.ActiveDocument.Undo();
            Assert.Equal(before, cube.GetChildren()[0].GetVertices());
        }
        finally { CloseTool(); CloseWindow(form); }
    }

    /// <summary>A click on a face from above, as ClickHandler hands it to the active tool.</summary>
    private static void Click(StlModel model, int face)
    {
        var mesh = model.GetChildren()[0];
        var triangle = mesh.BuildFace(face, model.Id);
        // From above or, for a face looking down, from below.
        float up = Math.Sign(triangle.GetNormal().Z);
        var hit = triangle.VertexA + (triangle.VertexB - triangle.VertexA) * 0.25f + (triangle.VertexC - triangle.VertexA) * 0.25f;
        PrintSession.ActiveTool.HandleLoadMessage(new SupportSegmentData(0, 0, 0, model, hit, triangle.GetNormal(), triangle, face, new ValueRange(hit + new Vector32(0, 0, 30 * up), new Vector32(0, 0, -up))));
    }

    /// <summary>The seven mode buttons of the paint tool's panel at the bottom of the 3D view, in its order.</summary>
    private static DocumentBase[] ModeButtons() => new DocumentBase[]
    {
        ToolbarCommands.MachineStatus, ToolbarCommands.ShowEditor, ToolbarCommands.DeviceStatus, ToolbarCommands.StartupExtension,
        ToolbarCommands.ProfileRefresh, ToolbarCommands.ExportActionItem, ToolbarCommands.ToolActivation
    };

    private static int SelectedFaces() => AppBootstrap.GetMainForm().Canvas.selectionTriangles.GetItems().Count;

    [Theory]
    [InlineData(0, 10, 1)]
    [InlineData(2, 10, 2)]
    [InlineData(3, 10, 2)]
    [InlineData(4, 10, 12)]
    [InlineData(5, 8, 2)]
    public void FacePaintModes_AClickWithEachModeButtonSelectsItsFaces(int button, int face, int selected)
    {
        // Raised, so its bottom is an overhang.
        var cube = Place("cube", Cube(z: 5));
        var form = ShowWindow();
        try
        {
            // Removing faces opens the paint tool and its mode panel; a tile of the panel runs its command.
            Run(new RemoveFacesCommand());
            var panel = AppBootstrap.GetMainForm().sceneView.Overlays().OfType<ItemGridControl>().Single();
            Assert.Equal(7, panel.GetItemCount());
            Run(ModeButtons()[button]);
            Assert.Equal(new[] { button }, Enumerable.Range(0, 7).Where(i => ModeButtons()[i].IsActive()));
            Click(cube, face);
            Assert.Equal(selected, SelectedFaces());
        }
        finally { CloseWindow(form); }
    }

    /// <summary>
    /// The view's picking pass over the part, with the top face's two triangles under the left and right
    /// half of the view: the GL stand-in draws no ids, so the test writes what the pass would read back.
    /// </summary>
    private static SceneView PickTop(StlModel cube)
    {
        var view = AppBootstrap.GetMainForm().sceneView;
        var buffer = view.PickBuffer();
        buffer.EnsureSize(view.GetWidth(), view.GetHeight());
        buffer.RefreshIfDirty();
        uint top = cube.GetChildren()[0].GetFlags() + 10;
        var ids = (uint[])typeof(DragLimits).GetField("pickIds", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(buffer);
        for (int i = 0; i < ids.Length; i++)
            ids[i] = top + (i % buffer.Width < buffer.Width / 2 ? 0u : 1u);
        return view;
    }

    /// <summary>A left-button drag through the points, as the scene view publishes press, moves and release.</summary>
    private static void Drag(SceneView view, params SKPointI[] points)
    {
        int h = view.GetHeight();
        var bus = MessageBus.GetInstance();
        bus.Publish(new ItemBinding(EntrySource.Left, points[0].X, points[0].Y, h - points[0].Y));
        foreach (var p in points)
            bus.Publish(new ScheduledEntry(EntrySource.Left, p.X, p.Y, h - p.Y, view.UpdatePickRay(p)));
        var last = points.Last();
        bus.Publish(new PointerReleasedEvent(EntrySource.Left, last.X, last.Y, h - last.Y, view.UpdatePickRay(last)));
    }

    [Theory]
    [InlineData(1, false)]
    [InlineData(6, true)]
    public void BrushAndLasso_ADragAcrossTheTopSelectsItsFaces(int button, bool loop)
    {
        var cube = Place("cube", Cube());
        var form = ShowWindow();
        try
        {
            Run(new RemoveFacesCommand());
            Run(ModeButtons()[button]);
            var view = PickTop(cube);
            int x = view.GetWidth() / 2, y = view.GetHeight() / 2;
            if (loop)
                Drag(view, new SKPointI(x - 30, y - 30), new SKPointI(x + 30, y - 30), new SKPointI(x + 30, y + 30), new SKPointI(x - 30, y + 30));
            else
                Drag(view, new SKPointI(x - 20, y), new SKPointI(x + 20, y));
            Assert.Equal(2, SelectedFaces());
            // The release made the stroke one undo step.
            PrintSession.ActiveDocument.Undo();
            Assert.Equal(0, SelectedFaces());
        }
        finally { CloseWindow(form); }
    }

    [Fact]
    public void Lasso_ALoopPastTheTopOfTheViewSelectsTheFacesInside()
    {
        var cube = Place("cube", Cube());
        var form = ShowWindow();
        try
        {
            Run(new RemoveFacesCommand());
            Run(ModeButtons()[6]);
            var view = PickTop(cube);
            int x = view.GetWidth() / 2, y = view.GetHeight() / 2;
            Drag(view, new SKPointI(x - 30, -20), new SKPointI(x + 30, -20), new SKPointI(x + 30, y + 30), new SKPointI(x - 30, y + 30));
            Assert.Equal(2, SelectedFaces());
        }
        finally { CloseWindow(form); }
    }

    [Fact]
    public void RemoveFaces_ThePaintedTopGoes()
    {
        var cube = Place("cube", Cube());
        var form = ShowWindow();
        try
        {
            Run(new RemoveFacesCommand());
            var tool = (PaintToolController)PrintSession.ActiveTool;
            tool.ApplyMode(DeviceRole.Plane);
            Click(cube, 10);
            // Enter runs the panel's remove.
            tool.GetOnEnter()();
            Assert.Equal(10, Triangles(PrintSession.Models.Single()));
        }
        finally { CloseWindow(form); }
    }

    [Fact]
    public void DrainageHole_AClickOnTheTopAddsAHole()
    {
        var cube = Place("cube", Cube(s: 10));
        var form = ShowWindow();
        try
        {
            Run(new AddHoleTool());
            Click(cube, 10);
            var hole = Assert.Single(cube.GetChildren2().OfType<DrainageHoleObject>());
            Assert.NotEmpty(hole.GetChildren()[0].GetTriangles());
        }
        finally { CloseWindow(form); }
    }

    [Fact]
    public void BooleanHole_AClickOnTheTopCutsAHoleThrough()
    {
        var cube = Place("cube", Cube(s: 10));
        var form = ShowWindow();
        try
        {
            Run(new BooleanHoleTool());
            Click(cube, 10);
            float volume = cube.GetChildren().Single().ComputeVolume();
            Assert.InRange(volume, 500f, 995f);
        }
        finally { CloseWindow(form); }
    }

    [Fact]
    public void MergeSupports_TheSelectedSupportJoinsThePartMesh()
    {
        var part = Place("part", Cube(z: 5));
        // A support pillar under the part, added as the support tools add theirs, and selected.
        var support = new BasicMeshSupport(part, Cube(4, 4, 0, 2), "pillar");
        PrintSession.ActiveDocument.Execute(new ElementBinding(part, support), false);
        support.SetIsStale(true);
        new ConnectSupportsTool().JoinSupportsToMesh();
        Assert.Equal(24, Triangles(part));
        Assert.DoesNotContain(support, part.GetChildren2());
    }

    [Fact]
    public void ExtrudeOpenHoles_TheOpenCubeIsExtrudedAndClosed()
    {
        var open = CubeTriangles(0, 0, 5, 10);
        open.RemoveRange(10, 2);
        var part = Place("open", new ConnectedMesh(SKColors.Gray, open));
        var form = ShowWindow();
        try
        {
            // The command's panel (it takes the only part as its target) and its run button.
            var panel = new MeshPanel(AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313710886), false));
            panel.RaiseSecondaryClick();
            panel.Dispose();
            var mesh = (ConnectedMesh)part.GetChildren().Single();
            Assert.True(mesh.GetTriangles().Length > 10);
            mesh.BuildBoundaryLoopsIndexed();
            Assert.Empty(mesh.boundaryLoops);
        }
        finally { CloseWindow(form); }
    }

    /// <summary>Closes the tool panel as its close button does; the panel stores its captions, which are put back.</summary>
    private static void CloseTool()
    {
        var stored = PrintSession.GetAppSettings().UISerialization?.ToList();
        AppBootstrap.GetMainForm().CloseActiveTool();
        PrintSession.GetAppSettings().UISerialization = stored;
    }

    /// <summary>A command's button run; the panel it opens in the tool slot.</summary>
    private static ToolBase OpenTool(DocumentBase command)
    {
        Run(command);
        return AppBootstrap.GetMainForm().GetCurrentTool();
    }

    [Fact]
    public void ExtrudeHoles_PathToolExtrudesTheOpenBottomToThePlateAndCloses()
    {
        // Raised 5 mm, its bottom face missing.
        var open = CubeTriangles(0, 0, 5, 10);
        open.RemoveRange(8, 2);
        var part = Place("open", new ConnectedMesh(SKColors.Gray, open));
        var form = ShowWindow();
        try
        {
            // The command opens the path tool, which takes the only part; its apply button runs.
            Assert.IsType<PathTool>(OpenTool(ToolbarCommands.ExtrudeHoles)).RaiseSecondaryClick();
            var mesh = (ConnectedMesh)part.GetChildren().Single();
            mesh.BuildBoundaryLoopsIndexed();
            Assert.Empty(mesh.boundaryLoops);
            Assert.InRange(mesh.ComputeVolume(), 1490f, 1510f);
            PrintSession.ActiveDocument.Undo();
            Assert.Equal(10, Triangles(part));
        }
        finally { CloseTool(); CloseWindow(form); }
    }

    [Fact]
    public void ExtrudeHoles_WithTwoPartsTheClickedOneIsExtruded()
    {
        var open = CubeTriangles(0, 0, 5, 10);
        open.RemoveRange(8, 2);
        var part = Place("open", new ConnectedMesh(SKColors.Gray, open));
        var closed = Place("closed", Cube(20, 0, 5));
        var form = ShowWindow();
        try
        {
            var tool = Assert.IsType<PathTool>(OpenTool(ToolbarCommands.ExtrudeHoles));
            // No part taken yet: apply does nothing.
            tool.RaiseSecondaryClick();
            Assert.Equal(10, Triangles(part));
            // A click on the open part's side (face 0, x = 0), as the scene view hands it on.
            uint id = part.GetChildren()[0].GetFlags();
            ToolbarCommands.ClickHandling.HandleClick(id, EntrySource.Left, new ValueRange(new Vector32(-30, 5, 10), new Vector32(1, 0, 0)), 0, 0, 0, DateTime.Now.Ticks);
            tool.RaiseSecondaryClick();
            Assert.Equal(20, Triangles(part));
            Assert.Equal(12, Triangles(closed));
        }
        finally { CloseTool(); CloseWindow(form); }
    }

    [Fact]
    public void ExtrudeHoles_AClosedPartIsLeftAsItIs()
    {
        var part = Place("closed", Cube(z: 5));
        var form = ShowWindow();
        try
        {
            Assert.IsType<PathTool>(OpenTool(ToolbarCommands.ExtrudeHoles)).RaiseSecondaryClick();
            Assert.Equal(12, Triangles(part));
            Assert.Null(PrintSession.ActiveDocument.PeekUndo());
        }
        finally { CloseTool(); CloseWindow(form); }
    }

    [Theory]
    [InlineData(nameof(ToolbarCommands.ShrinkWrap), typeof(SurfaceSettingsPanel))]
    [InlineData(nameof(ToolbarCommands.MeshReduce), typeof(SliceJobPage))]
    [InlineData(nameof(ToolbarCommands.Infill), typeof(PageCache))]
    [InlineData(nameof(ToolbarCommands.ZBleedCorrection), typeof(StashEditor))]
    [InlineData(nameof(ToolbarCommands.MeshRepair), typeof(StartupPage))]
    [InlineData(nameof(ToolbarCommands.MeshErrors), typeof(MeshCheckPanel))]
    [InlineData(nameof(ToolbarCommands.PlaneCut), typeof(PlaneSettingsView))]
    [InlineData(nameof(ToolbarCommands.ExtrudeOpen), typeof(MeshPanel))]
    [InlineData(nameof(ToolbarCommands.DisplacementTexture), typeof(ImageEditorPage))]
    public void EachPanelCommandOpensItsPanel(string command, Type panel)
    {
        Place("cube", Cube());
        var form = ShowWindow();
        try
        {
            // The tests above run what these panels run; here their commands' buttons open them.
            var tool = OpenTool((DocumentBase)typeof(ToolbarCommands).GetField(command).GetValue(null));
            Assert.IsType(panel, tool);
        }
        finally { CloseTool(); CloseWindow(form); }
    }

    [Fact]
    public void DisplacementTexture_TheCubeIsRemeshedAndDisplaced()
    {
        var cube = Place("cube", Cube());
        float solid = cube.GetChildren()[0].ComputeVolume();
        // A black and white stripe map.
        string map = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "mesh2-map.png");
        using (var bitmap = new SKBitmap(8, 8))
        {
            for (int x = 0; x < 8; x++)
                for (int y = 0; y < 8; y++)
                    bitmap.SetPixel(x, y, x < 4 ? SKColors.White : SKColors.Black);
            using (var file = System.IO.File.Create(map))
                bitmap.Encode(file, SKEncodedImageFormat.Png, 100);
        }
        // ImageEditorPage's run: the whole part, its settings.
        var settings = new DisplacementSettings { DisplacementMapFilePath = map, Size = 5, Amplitude = 0.5f, Offset = 0, MaxEdgeLength = 1, MaxTriangleCount = 100000 };
        settings.selectedObjects.Add(cube);
        string message = null;
        new ImageSliceTask((m, st, t, n) => { }, (failed, r, m) => message = m, settings).SetActive(true);
        Assert.True(string.IsNullOrEmpty(message), message);
        var textured = cube.GetChildren().Single();
        Assert.True(textured.GetTriangles().Length > 200);
        Assert.NotEqual(solid, textured.ComputeVolume(), 0);
    }

    [Fact]
    public void DisplacementTexture_AMissingMapEndsTheRunWithOneFailedCompletion()
    {
        var cube = Place("cube", Cube());
        var settings = new DisplacementSettings { DisplacementMapFilePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "mesh2-no-map.png"), Size = 5, Amplitude = 0.5f, Offset = 0, MaxEdgeLength = 1, MaxTriangleCount = 100000 };
        settings.selectedObjects.Add(cube);
        var completions = new List<bool>();
        new ImageSliceTask((m, st, t, n) => { }, (failed, r, m) => completions.Add(failed), settings).SetActive(true);
        Assert.True(Assert.Single(completions));
    }

    [Fact]
    public void TextEmboss_TextIsPlacedBetweenTheTwoPickedPoints()
    {
        var cube = Place("cube", Cube());
        // The text panel's settings after two picks on the top face.
        var settings = new TextShapeSettings { Text = "AB", Height = 3, Depth = 1, Point2Other = new Vector32(2, 5, 10), Point2 = new Vector32(8, 5, 10), Normal1 = new Vector32(0, 0, 1), Normal2 = new Vector32(0, 0, 1) };
        settings.selectedObjects.Add(cube);
        Assert.Equal(CommandResult.Success, new TextCommand().Execute(settings));
        var text = Assert.Single(cube.GetChildren2().OfType<BasicMeshSupport>());
        Assert.NotEmpty(text.GetMeshes().Single().GetTriangles());
        // Picked beside the cube, where the second glyph's ray misses it: that glyph, near the first
        // pick, lies nearly as flat as the first (the blend leans to the first pick's normal).
        var beside = new TextShapeSettings { Text = "AB", Height = 3, Depth = 1, Point2 = new Vector32(20, 5, 5), Point2Other = new Vector32(40, 5, 5), Normal1 = new Vector32(0, 0, 1), Normal2 = new Vector32(0, 1, 0) };
        beside.selectedObjects.Add(cube);
        Assert.Equal(CommandResult.Success, new TextCommand().Execute(beside));
        var heights = cube.GetChildren2().OfType<BasicMeshSupport>().Last().GetMeshes().Single().GetVertices().Select(v => v.Z).ToList();
        Assert.True(heights.Max() - heights.Min() < 3.5f, (heights.Max() - heights.Min()).ToString());
    }

    /// <summary>An SLC part as SliceFileImporter builds it, selected: square columns at x over three layers.</summary>
    private static void SlcPart(params float[] xs)
    {
        var layer = new GeometryLayer2(0);
        layer.SetLayers(new SortedDictionary<float, List<Vector2[]>>());
        for (int z = 1; z <= 3; z++)
            layer.GetLayers()[z * 0.1f] = xs.Select(x => new[] { new Vector2(x, 0), new Vector2(x + 2, 0), new Vector2(x + 2, 2), new Vector2(x, 2) }).ToList();
        layer.ComputeBounds();
        var slc = new ObjectListDisplay("part.slc");
        slc.GetChildren().Add(layer);
        slc.UpdateBounds();
        PrintSession.Models.Add(slc);
        slc.SetIsStale(true);
    }

    [Fact]
    public void SplitCurves_TwoSeparateColumnsBecomeTwoParts()
    {
        SlcPart(0, 5);
        // The command's overlay task, run on this thread.
        var command = new SplitCurvesCommand();
        PrintSession.SetActiveOverlay(new CallbackTask((failed, r, m) => { }, (n, s, p, t) => { }, command.ExecuteSplit));
        PrintSession.GetActiveOverlay().SetActive(true);
        PrintSession.SetActiveOverlay(null);
        Assert.Equal(2, PrintSession.Models.Count);
        Assert.All(PrintSession.Models, m => Assert.Equal(3, ((GeometryLayer2)m.GetChildren().Single()).GetLayers().Count));
    }

    [Fact]
    public void JoinSliceCurves_TwoSlcPartsBecomeOne()
    {
        SlcPart(0);
        SlcPart(5);
        Run(new JoinSliceCurvesCommand());
        var joined = Assert.Single(PrintSession.Models);
        Assert.All(((GeometryLayer2)joined.GetChildren().Single()).GetLayers().Values, curves => Assert.Equal(2, curves.Count));
    }

    [Fact]
    public void CompactSliceCurves_AnEmptyLayerIsClosedUp()
    {
        SlcPart(0);
        var layers = ((GeometryLayer2)PrintSession.Models.Single().GetChildren().Single()).GetLayers();
        layers[0.2f].Clear();
        Run(new CompactSliceCurvesCommand());
        var compacted = ((GeometryLayer2)PrintSession.Models.Single().GetChildren().Single()).GetLayers();
        Assert.Equal(new[] { 0.1f, 0.2f }, compacted.Keys);
    }

    [Fact]
    public void SliceToMesh_TheColumnBecomesAMeshPartInItsPlace()
    {
        SlcPart(0);
        var slc = PrintSession.Models.Single();
        // The command's page and its run button, with its defaults (curves not kept). The job reports back
        // through InvokeOnMain, which a headless run does in place; the page then clears the overlay.
        var form = ShowWindow();
        AppBootstrap.Headless = true;
        try
        {
            Assert.IsType<ExposureSettingsPage>(OpenTool(ToolbarCommands.SliceToMesh)).RaiseSecondaryClick();
            for (int i = 0; i < 600 && PrintSession.GetActiveOverlay() != null; i++)
                System.Threading.Thread.Sleep(100);
            Assert.Null(PrintSession.GetActiveOverlay());
        }
        finally { AppBootstrap.Headless = false; CloseTool(); CloseWindow(form); }
        var part = Assert.Single(PrintSession.Models);
        Assert.NotSame(slc, part);
        Assert.InRange(part.GetChildren().Single().ComputeVolume(), 0.6f, 1.8f);
    }

    [Fact]
    public void SliceCurvePick_ThePickedCurveGoesFromItsLayer()
    {
        SlcPart(0, 5);
        var slc = PrintSession.Models.Single();
        var layer = (GeometryLayer2)slc.GetChildren().Single();
        var form = ShowWindow();
        try
        {
            Run(ToolbarCommands.SliceCurveJoin);
            var tool = (SelectionTool)PrintSession.ActiveTool;
            // A click on the first curve of the lowest layer, as ClickHandler hands it on; Enter submits.
            MessageBus.GetInstance().Publish(new TileRecord2(0, 0, 0, slc, layer.GetFlags(), new ValueRange(new Vector32(1, 0, 5), new Vector32(0, 0, -1))));
            Assert.Single(tool.SelectedItems);
            tool.GetOnEnter()();
            Assert.Equal(new[] { 1, 2, 2 }, layer.GetLayers().Values.Select(curves => curves.Count));
            Assert.False(PrintSession.IsActiveTool(typeof(SelectionTool)));
        }
        finally { CloseWindow(form); }
    }

    [Fact]
    public void SliceToMesh_NoPartEndsAtOnceWithItsMessage()
    {
        bool failed = false;
        string message = null;
        var done = new System.Threading.ManualResetEvent(false);
        ToolbarCommands.SliceToMesh.StartConversion(null, (f, r, m) => { failed = f; message = m; done.Set(); }, new ReductionSettings());
        // The overlay's work runs on its own thread; the overlay is cleared once it has reported.
        Assert.True(done.WaitOne(60000));
        PrintSession.SetActiveOverlay(null);
        Assert.True(failed);
        Assert.False(string.IsNullOrEmpty(message));
    }

    [Fact]
    public void SliceCurvePick_ASecondClickOnTheCurveTakesItOutOfThePick()
    {
        SlcPart(0);
        var slc = PrintSession.Models.Single();
        var layer = (GeometryLayer2)slc.GetChildren().Single();
        var form = ShowWindow();
        try
        {
            Run(ToolbarCommands.SliceCurveJoin);
            var tool = (SelectionTool)PrintSession.ActiveTool;
            for (int i = 0; i < 2; i++)
                MessageBus.GetInstance().Publish(new TileRecord2(0, 0, 0, slc, layer.GetFlags() + 2, new ValueRange(new Vector32(1, 0, 5), new Vector32(0, 0, -1))));
            Assert.Empty(tool.SelectedItems);
            PrintSession.ResetActiveTool();
            Assert.All(layer.GetLayers().Values, curves => Assert.Single(curves));
        }
        finally { CloseWindow(form); }
    }
}
