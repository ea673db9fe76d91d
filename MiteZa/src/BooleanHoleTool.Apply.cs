using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;

/// <summary>
/// Pick handler of the boolean hole tool: the hole is cut into the model mesh itself. The mesh is
/// turned into a distance field, the hole (a capsule of the outside diameter along the same axis
/// as an added drainage hole) is subtracted, and the result is meshed again and replaces the
/// model's meshes (undoable).
/// </summary>
internal sealed partial class BooleanHoleTool
{
    private void CutHole(SupportSegmentData e)
    {
        StlModel model = e.model;
        FoldableMesh mesh = model?.GetChildren().FirstOrDefault();
        if (mesh == null)
        {
            return;
        }
        float diameter = PrintSession.GetCurrentSupportProfile().DrainageHoleSettings.DiameterOutside;
        AddHoleTool.GetHoleAxis(model, e.startPoint, e.endPoint, diameter, out Vector32 outside, out Vector32 inside);
        SelectionHelper.ShowBusy();
        VolumeMesher volume = new VolumeMesher(mesh, MarchingCubesMesher.ComputeCellSize(model.GetBoundingBox().GetSize(), 50f), false, 0f, false, true, null, null);
        volume.Compute(null);
        ImplicitSurface result = new MaxDistanceNode(new ScaleRange(volume, 0f), new BoundsPair(outside, inside, diameter / 2f));
        MarchingCubesMesher mesher = new MarchingCubesMesher(result, 0f);
        mesher.Generate();
        ConnectedMesh cut = mesher.BuildMesh();
        volume.ClearField();
        SelectionHelper.HideBusy();
        PrintSession.ActiveDocument.Execute(new ItemBinding2(model, new List<FoldableMesh> { cut }), false);
    }
}
