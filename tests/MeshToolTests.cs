using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;
using SkiaSharp;
using Xunit;

/// <summary>
/// Mesh tools (issue 6, jobs D1-D22), run behind the licence checks through the commands and the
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

    /// <summary>A closed axis-aligned cube of 12 outward triangles.</summary>
    private static List<Triangle2> CubeTriangles(float x, float y, float z, float s)
    {
        var p = new Vector32[8];
        for (int i = 0; i < 8; i++)
            p[i] = new Vector32(x + ((i & 1) != 0 ? s : 0), y + ((i & 2) != 0 ? s : 0), z + ((i & 4) != 0 ? s : 0));
        int[] f = { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
        var list = new List<Triangle2>();
        for (int i = 0; i < f.Length; i += 3)
            list.Add(new Triangle2(p[f[i]], p[f[i + 1]], p[f[i + 2]]));
        return list;
    }

    private static ConnectedMesh Cube(float x = 0, float y = 0, float z = 0, float s = 10)
        => new ConnectedMesh(PrintSession.NextObjectColor(), CubeTriangles(x, y, z, s));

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
    public void D1_JoinDisjointMeshes_TwoPartsBecomeOne()
    {
        Place("a", Cube());
        Place("b", Cube(20));
        Run(new JoinDisjointMeshCommand());
        var joined = Assert.Single(PrintSession.Models);
        Assert.Equal(24, Triangles(joined));
    }

    [Fact]
    public void D2_SplitDisjoint_TwoCubesBecomeTwoParts()
    {
        var joined = ConnectedMesh.MergeMeshes(new List<FoldableMesh> { Cube(), Cube(20) }, SKColors.Gray);
        Place("pair", joined);
        Run(new SplitDisjointTool());
        Assert.Equal(2, PrintSession.Models.Count);
        Assert.All(PrintSession.Models, m => Assert.Equal(12, Triangles(m)));
    }

    [Fact]
    public void D4_MeshCombine_TouchingCubesBecomeOnePart()
    {
        Place("a", Cube());
        Place("b", Cube(10));
        Run(new MeshCombineCommand());
        var combined = Assert.Single(PrintSession.Models);
        Assert.Equal(24, Triangles(combined));
    }

    [Fact]
    public void D9_Hollow_CubeGetsAnInnerShellAndLessVolume()
    {
        var cube = Place("cube", Cube(s: 20));
        float solid = cube.GetChildren()[0].ComputeVolume();
        var settings = new HollowingSettings { WallThickness = 2, ReduceMesh = false };
        Assert.True(settings.ValidateFilters(new string[0]));
        object result = null;
        var done = new System.Threading.ManualResetEvent(false);
        var outcome = new HollowCommand().RunHollow(null, (cancelled, r, message) => { result = r; done.Set(); }, settings);
        Assert.Equal(CommandResult.BackgroundWorkStarted, outcome);
        Assert.True(done.WaitOne(60000));
        PrintSession.ActiveDocument.AddNode((CompositeNode)result, false);
        FoldableMesh hollow = Assert.Single(cube.GetChildren());
        Assert.True(hollow.GetTriangles().Length > 12);
        Assert.InRange(hollow.ComputeVolume(), 0.2f * solid, 0.8f * solid);
    }
}
