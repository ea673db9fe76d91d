/*
 * Each test builds its input in code, mostly from the Cube and Square helpers at the end, passes
 * it through one geometry entry point and compares the result with values worked out by hand. The
 * tests that need program objects first call Program.StartBehindTheChecks. The window tests show
 * the main form with a new MainPresenter, then close the form in a finally block. Shared session
 * values they change, such as PrintSession.SupportMode or the model list, are put back the same
 * way, because every class in the "Program state" collection sees the same static state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ClipperLib;
using SkiaSharp;
using Xunit;

/// <summary>
/// Geometry and mesh core: the maths layer, meshes and their error analysis,
/// polygon booleans, slicing to contours, marching-cubes remeshing, the 3D view's camera and picking, and
/// the 3D mouse stand-in.
/// </summary>
[Collection("Program state")]
public class GeometryTests
{
    [Fact]
    public void MatrixTransformRotatesAndTranslatesAndItsInverseUndoesIt()
    {
        // Rotation comes first, then translation: UnitX turns a quarter about Z to (0, 1, 0) and
        // is then moved by (1, 2, 3) to (1, 3, 3), which the asserts below check.
        Matrix42 m = Matrix42.CreateRotationZ((float)Math.PI / 2f) * Matrix42.CreateTranslation(1f, 2f, 3f);

        Vector32 p = Vector32.Transform(Vector32.UnitX, m);
        Vector32 back = Vector32.Transform(p, m.Inverted());

        Assert.Equal(1f, p.X, 4);
        Assert.Equal(3f, p.Y, 4);
        Assert.Equal(3f, p.Z, 4);
        Assert.True((back - Vector32.UnitX).Length() < 1e-5f);
    }

    [Fact]
    public void AQuaternionTimesItsConjugateIsItsSquaredLength()
    {
        // Whatever the component order, q times its conjugate is 1 + 4 + 9 + 16 = 30 in the scalar
        // part with a zero vector part.
        var q = new Quaternion2(1f, 2f, 3f, 4f);

        Quaternion2 p = q * q.Conjugated();

        Assert.True(p.GetVectorPart().Length() < 1e-5f);
        Assert.Equal(30f, p.GetW(), 4);
    }

    [Fact]
    public void ClosestPointOnATriangleBeyondACornerIsThatCorner()
    {
        var corners = new[] { new Vector32(0f, 0f, 0f), new Vector32(10f, 0f, 0f), new Vector32(0f, 10f, 0f) };

        // (12, -2) lies past the end of the edge along X (12 > 10) and behind the start of the
        // edge from (10, 0) to (0, 10), whose dot product is (2, -2)·(-10, 10) = -40. That puts it
        // in the corner's region, so the result is the corner itself.
        Assert.Equal(corners[1], Intersections.ClosestPointOnTriangle(corners, Vector32.UnitZ, new Vector32(12f, -2f, 0f)));
    }

    [Fact]
    public void ClosestPointOnATriangleToAPointAboveItIsItsFootOnTheFace()
    {
        var corners = new[] { new Vector32(0f, 0f, 0f), new Vector32(10f, 0f, 0f), new Vector32(0f, 10f, 0f) };

        // (2, 3) lies inside the triangle (2 + 3 < 10), so the closest point is the point dropped
        // straight onto the face at z = 0.
        Assert.Equal(new Vector32(2f, 3f, 0f), Intersections.ClosestPointOnTriangle(corners, Vector32.UnitZ, new Vector32(2f, 3f, 5f)));
    }

    [Fact]
    public void ClosedCubeMeshHasItsBoundsVolumeAreaAndNoErrors()
    {
        Program.StartBehindTheChecks();
        // The 12 triangles share corners, so the mesh merges them into 8 vertices. Volume is 10³ =
        // 1000 and area is 6 × 100 = 600.
        var mesh = new ConnectedMesh(SKColors.Gray, Cube(10f, 0f));

        Assert.Equal(8, mesh.GetVertexCount());
        Assert.Equal(new Vector32(10f, 10f, 10f), mesh.GetBounds().Size());
        Assert.Equal(1000f, mesh.ComputeVolume(), 1);
        Assert.Equal(600f, mesh.ComputeMeshArea(), 1);
        Assert.Empty(mesh.openEdges);
        Assert.Empty(mesh.nonManifoldEdges);
    }

    [Fact]
    public void OpenAndNonManifoldMeshesReportTheirBorderAndNonManifoldEdges()
    {
        Program.StartBehindTheChecks();
        // The first two triangles of Cube form the bottom face, so dropping them leaves a box open
        // along the four bottom edges.
        List<Triangle2> open = Cube(10f, 0f).Skip(2).ToList();
        // The fin shares the edge (0,0,0)–(10,0,0), which the bottom and front faces already use,
        // so that edge has three triangles and is the one non-manifold edge.
        var fin = new Triangle2(new Vector32(0f, 0f, 0f), new Vector32(10f, 0f, 0f), new Vector32(5f, -5f, -5f));
        List<Triangle2> finned = Cube(10f, 0f).Concat(new[] { fin }).ToList();

        var openMesh = new ConnectedMesh(SKColors.Gray, open);
        var finnedMesh = new ConnectedMesh(SKColors.Gray, finned);

        Assert.Equal(4, openMesh.openEdges.Count);
        Assert.Empty(openMesh.nonManifoldEdges);
        Assert.Single(finnedMesh.nonManifoldEdges);
    }

    [Fact]
    public void TheOuterLoopOfAnOpenBoxRunsAlongItsOpenEdge()
    {
        Program.StartBehindTheChecks();
        var mesh = new ConnectedMesh(SKColors.Gray, Cube(10f, 0f).Skip(2).ToList());

        // The indices cover every triangle of the open box, so the loop is the rim left by the
        // missing bottom: four corners at z = 0.
        List<Vector32> loop = mesh.GetOuterLoop(Enumerable.Range(0, mesh.GetTriangles().Length).ToList());

        Assert.Equal(4, loop.Count);
        Assert.All(loop, p => Assert.Equal(0f, p.Z, 3));
    }

    [Fact]
    public void BoundsOfAMeshUnderUpdateWithNoPendingVerticesDoNotWaitForTheUpdate()
    {
        Program.StartBehindTheChecks();
        var mesh = new ConnectedMesh(SKColors.Gray, Cube(10f, 0f));
        mesh.SetUpdating(true);

        // The call runs on a pool thread, and the 5 s wait turns a call that blocks on the
        // updating flag into a failed test instead of a hung run. The flag is cleared only after
        // the call has returned.
        var bounds = System.Threading.Tasks.Task.Run(() => mesh.ComputeTransformedBounds(null));
        bool done = bounds.Wait(5000);
        if (done)
            mesh.SetUpdating(false);

        Assert.True(done);
        Assert.Equal(10f, bounds.Result.Size().Z, 3);
    }

    [Fact]
    public void MeshesCombineInWorldCoordinatesAndSplitBackIntoTheirShells()
    {
        Program.StartBehindTheChecks();
        var first = new ConnectedMesh(SKColors.Gray, Cube(10f, 0f));
        var second = new ConnectedMesh(SKColors.Gray, Cube(10f, 0f));
        // The second cube then spans x 20..30, so combining in world coordinates gives max X 30
        // and two separate closed shells of 1000 each.
        second.TranslateBy(20f, 0f, 0f);

        ConnectedMesh combined = ConnectedMesh.CombineMeshes(new List<FoldableMesh> { first, second }, null);
        List<ConnectedMesh> shells = combined.SplitComponents();

        Assert.Equal(30f, combined.GetBounds().GetMax().X, 3);
        Assert.Equal(2000f, combined.ComputeVolume(), 1);
        Assert.Equal(2, shells.Count);
        Assert.All(shells, shell => Assert.Equal(1000f, shell.ComputeVolume(), 1));
        Assert.All(shells, shell => Assert.Empty(shell.openEdges));
    }

    [Fact]
    public void PolygonUnionAndDifferenceGiveTheAreasOfTwoOverlappingSquares()
    {
        Program.StartBehindTheChecks();
        // Clipper works on integer points, so areas come back scaled by scale² and are divided by
        // it to give mm².
        double scale = GeometryHelpers.GetClipperScale();
        List<IntPoint> a = GeometryHelpers.ToClipperPath(Square(0f, 0f, 10f));
        List<IntPoint> b = GeometryHelpers.ToClipperPath(Square(5f, 0f, 10f));

        double union = GeometryHelpers.SumSignedAreas(GeometryHelpers.NormalizePaths(new List<List<IntPoint>> { a, b })) / (scale * scale);
        double difference = GeometryHelpers.SumSignedAreas(GeometryHelpers.UnionPaths(new List<List<IntPoint>> { a }, new List<List<IntPoint>> { b })) / (scale * scale);
        List<Vector2> grown = GeometryHelpers.OffsetPolygonOutline(Square(0f, 0f, 10f), 1f);

        // The squares overlap in a 5 × 10 strip: the union is 100 + 100 − 50 = 150, and the part
        // of a outside b is 5 × 10 = 50.
        Assert.Equal(150.0, union, 1);
        Assert.Equal(50.0, difference, 1);
        // Growing the square by 1 gives 144 with square corners or about 100 + 40 + π ≈ 143.1 with
        // round ones, so the range admits either corner style.
        Assert.InRange(Math.Abs(GeometryHelpers.ComputeSignedArea(grown)), 140.0, 144.01);
    }

    [Fact]
    public void ACollinearSegmentEndingInsideALongerOneFromTheSameStartOverlapsIt()
    {
        var flags = new ValidationFlags();
        // Both segments start at (0, 0) on the X axis, and the shorter one ends at x = 2, inside
        // the longer one.
        LongPoint start1 = new LongPoint(0, 0), end1 = new LongPoint(2, 0), start2 = new LongPoint(0, 0), end2 = new LongPoint(4, 0);

        Assert.True(PolygonMath.ComputeSegmentIntersection(ref flags, ref start1, ref end1, ref start2, ref end2));
        Assert.Equal(ActivationMode.CollinearOverlap, flags.mode);
    }

    [Fact]
    public void TheKernelPointSearchOnAClockwiseHoleKeepsEachVertexsTag()
    {
        // The shoelace sum of these corners is −200, so the loop is clockwise. The third argument
        // is each point's tag, 0 to 3 in order.
        LongPoint[] hole = { new LongPoint(0, 0, 0), new LongPoint(0, 10, 1), new LongPoint(10, 10, 2), new LongPoint(10, 0, 3) };

        Assert.True(PolygonMath.TryFindKernelPoint(hole, out _));
        Assert.Equal(new[] { 0, 1, 2, 3 }, hole.Select(p => p.Tag));
    }

    [Fact]
    public void SlicingACubeAtMidHeightGivesOneSquareContour()
    {
        Program.StartBehindTheChecks();
        var mesh = new ConnectedMesh(SKColors.Gray, Cube(10f, -5f));
        // The cube spans x and y −5..5 and z 0..10, and the planes are cut every 1 mm over 10 mm.
        var builder = new TrackBuilder(TickHelper.CreateTicks(10f, 1f), false)
        {
            IsCancelled = () => false,
            Operations = new List<BaseStep>(),
            ReportProgress = false,
        };
        builder.AddItem(Guid.NewGuid(), Guid.NewGuid(), mesh);

        builder.Build(0f);

        Assert.Equal(10, builder.Layers.Count);
        Polygon contour = Assert.Single(builder.Layers[5].GetParts());
        Assert.Equal(100.0, Math.Abs(contour.GetArea()), 1);
        // Every side face is two triangles, so each side of the square is cut in two collinear pieces.
        Assert.All(contour.Vertices, v => Assert.Equal(5.0, Math.Max(Math.Abs(v.X), Math.Abs(v.Y)), 3));
    }

    [Fact]
    public void SlicePlanesAboveTheMeshAreLeftOutOfTheStack()
    {
        Program.StartBehindTheChecks();
        var mesh = new ConnectedMesh(SKColors.Gray, Cube(10f, -5f));
        // Planes are asked for up to 12 mm, but the cube is only 10 mm tall.
        var builder = new TrackBuilder(TickHelper.CreateTicks(12f, 1f), false) { IsCancelled = () => false, Operations = new List<BaseStep>(), ReportProgress = false };
        builder.AddItem(Guid.NewGuid(), Guid.NewGuid(), mesh);

        builder.Build(0f);

        // The stack ends with the last layer a triangle reaches.
        Assert.Equal(10, builder.Layers.Count);
        Assert.Single(builder.Layers[9].GetParts());
    }

    [Fact]
    public void MarchingCubesMeshesASphereToAClosedMeshOfItsVolume()
    {
        Program.StartBehindTheChecks();
        // A sphere of radius 5 centred at z = 5 has volume 4/3·π·125 ≈ 523.6 and spans z 0..10.
        // The range allows the faceted surface to come out up to 5 % small.
        var mesher = new MarchingCubesMesher(new CircularBound(new Vector32(0f, 0f, 5f), 5f), 0f);

        mesher.Generate();
        ConnectedMesh mesh = mesher.BuildMesh();

        Assert.Empty(mesh.openEdges);
        Assert.InRange(mesh.ComputeVolume(), 0.95f * 523.6f, 1.01f * 523.6f);
        Assert.Equal(10f, mesh.GetBounds().Size().Z, 0);
    }

    [Fact]
    public void CancelledRemeshingLeavesAnEmptyMesh()
    {
        Program.StartBehindTheChecks();
        // IsCancelled is set before Generate runs, so the mesh that BuildMesh gives has no
        // triangles.
        var mesher = new MarchingCubesMesher(new CircularBound(new Vector32(0f, 0f, 5f), 5f), 0f) { IsCancelled = true };

        mesher.Generate();

        Assert.Empty(mesher.BuildMesh().GetTriangles());
    }

    [Fact]
    public void HollowingOffsetsACubeInwardByTheWallThicknessThroughTheVolumeField()
    {
        Program.StartBehindTheChecks();
        var cube = new ConnectedMesh(SKColors.Gray, Cube(20f, -10f));
        // The cube is 20 mm, so a −2 mm wall leaves an inner cube of 16 mm, whose volume is 16³ =
        // 4096. Abs accepts the inner surface wound either way.
        float cell = MarchingCubesMesher.ComputeCellSize(cube.GetBounds().Size(), 0f);
        var volume = new VolumeMesher(cube, cell, true, -2f, false, true, null, null);

        volume.Compute(null);
        var mesher = new MarchingCubesMesher(volume, -2f, true);
        mesher.Generate();
        ConnectedMesh inner = mesher.BuildMesh();

        Assert.Empty(inner.openEdges);
        Assert.InRange(Math.Abs(inner.ComputeVolume()), 0.9f * 4096f, 1.1f * 4096f);
        Assert.Equal(16f, inner.GetBounds().Size().X, 0);
    }

    [Fact]
    public void CameraPresetChangesTheViewAndTheCentrePixelPicksTheCubeTop()
    {
        Program.StartBehindTheChecks();
        // The editor host is the main form itself. DoEvents processes the messages left by Show so
        // the view exists before it is used.
        IEditorHost host = AppBootstrap.ResourceProvider.GetCache();
        var form = (MainForm)host;
        AppBootstrap.SetMainForm(new MainPresenter(host));
        form.Show();
        Application.DoEvents();
        ViewMode2 mode = PrintSession.SupportMode;
        SceneView view = AppBootstrap.GetMainForm().Canvas;
        try
        {
            // Switching from front to top must change the base transform. The cube's top face is
            // at z = 10, and the centre pixel's ray should hit it near x = 0.
            ToolbarCommands.FrontView.RaiseChanged();
            view.ApplyProjection();
            Matrix42 front = PrintSession.GetBaseTransform();
            ToolbarCommands.TopView.RaiseChanged();
            view.ApplyProjection();
            var cube = new ConnectedMesh(SKColors.Gray, Cube(10f, -5f));

            ValueRange ray = view.UpdatePickRay(new SKPointI(view.GetWidth() / 2, view.GetHeight() / 2));
            Vector32? hit = cube.RayPick(ray);

            Assert.NotEqual(front, PrintSession.GetBaseTransform());
            Assert.True(hit.HasValue);
            Assert.Equal(10f, hit.Value.Z, 2);
            Assert.InRange(hit.Value.X, -0.5f, 0.5f);
        }
        finally
        {
            // The view presets may change this shared mode, so it is restored for the other tests
            // in the collection.
            PrintSession.SupportMode = mode;
            form.Close();
        }
    }

    [Fact]
    public void SceneWithAModelDrawsAFrameThroughTheStandInRenderer()
    {
        Program.StartBehindTheChecks();
        IEditorHost host = AppBootstrap.ResourceProvider.GetCache();
        var form = (MainForm)host;
        AppBootstrap.SetMainForm(new MainPresenter(host));
        form.Show();
        Application.DoEvents();
        // A new model's mesh needs uploading. The Refresh and DoEvents below draw one frame, which
        // clears that flag.
        var model = new MiteZa.objects.StlModel("cube", new ConnectedMesh(SKColors.Gray, Cube(10f, -5f)));
        PrintSession.Models.Add(model);
        try
        {
            Assert.True(model.GetChildren().First<FoldableMesh>().needsUpload);
            ((Control)host.Viewport).Refresh();
            Application.DoEvents();

            Assert.True(AppBootstrap.GetMainForm().Canvas.IsInitialized());
            Assert.False(SceneView.isRendering);
            // The frame drew the model: its mesh went to the renderer's buffers.
            Assert.False(model.GetChildren().First<FoldableMesh>().needsUpload);
        }
        finally
        {
            // The model is removed so that later tests in the collection start with the scene as
            // they found it.
            PrintSession.Models.Remove(model);
            form.Close();
        }
    }

    [Fact]
    public void PickingARayBesideTheMeshFindsNothing()
    {
        Program.StartBehindTheChecks();
        var cube = new ConnectedMesh(SKColors.Gray, Cube(10f, -5f));

        // The first ray passes at x = 20, outside the cube's −5..5. The second starts above the
        // cube and points away from it, so the ray is treated as a half-line.
        Assert.Null(cube.RayPick(new ValueRange(new Vector32(20f, 0f, 20f), -Vector32.UnitZ)));
        Assert.Null(cube.RayPick(new ValueRange(new Vector32(0f, 0f, 20f), Vector32.UnitZ)));
    }

    [Fact]
    public void SpaceMouseHostReportsNoDeviceAndOpensNothing()
    {
        Program.StartBehindTheChecks();

        // SiApp here returns SI_NO_DRIVER from SiInitialize and a zero handle from SiOpenEx, so
        // the host should open nothing and keep a state other than OK.
        bool opened = SiAppHost.InitializeSiApp(IntPtr.Zero);
        SiAppHost.CloseSiApp();

        Assert.False(opened);
        Assert.Equal(IntPtr.Zero, SiAppHost.openHandle);
        Assert.NotEqual(MiteZa.fcode.ui.SiApp.SiReturnCode.SI_RC_OK, SiAppHost.siAppState);
    }

    /// <summary>A closed cube of the given edge from (o, o, 0), its faces wound outward.</summary>
    private static List<Triangle2> Cube(float s, float o)
    {
        // Only x and y take the offset o, so every cube made here stands on z = 0.
        Vector32 P(int x, int y, int z) => new Vector32(o + x * s, o + y * s, z * s);
        // Each row holds three corners as 0/1 grid indices, two rows per face: bottom, top, y = 0,
        // y = 1, x = 0, then x = 1.
        int[][] faces =
        {
            new[] { 0, 0, 0, 1, 1, 0, 1, 0, 0 }, new[] { 0, 0, 0, 0, 1, 0, 1, 1, 0 },
            new[] { 0, 0, 1, 1, 0, 1, 1, 1, 1 }, new[] { 0, 0, 1, 1, 1, 1, 0, 1, 1 },
            new[] { 0, 0, 0, 1, 0, 0, 1, 0, 1 }, new[] { 0, 0, 0, 1, 0, 1, 0, 0, 1 },
            new[] { 0, 1, 0, 1, 1, 1, 1, 1, 0 }, new[] { 0, 1, 0, 0, 1, 1, 1, 1, 1 },
            new[] { 0, 0, 0, 0, 0, 1, 0, 1, 1 }, new[] { 0, 0, 0, 0, 1, 1, 0, 1, 0 },
            new[] { 1, 0, 0, 1, 1, 0, 1, 1, 1 }, new[] { 1, 0, 0, 1, 1, 1, 1, 0, 1 },
        };
        return faces.Select(f => new Triangle2(P(f[0], f[1], f[2]), P(f[3], f[4], f[5]), P(f[6], f[7], f[8]))).ToList();
    }

    private static List<Vector2> Square(float x, float y, float s)
    {
        // The corners run counter-clockwise from (x, y), so the signed area is positive, s².
        return new List<Vector2> { new Vector2(x, y), new Vector2(x + s, y), new Vector2(x + s, y + s), new Vector2(x, y + s) };
    }
}
