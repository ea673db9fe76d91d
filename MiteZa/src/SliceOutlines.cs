/*
 * A build-platform model that holds two sets of 2D outlines taken from one cut through its first
 * child mesh. ComputeOutlines moves that mesh to z = 0, builds a single layer with a union step,
 * moves the mesh back and sorts the resulting polygons by winding into the inside and outside
 * lists. RelayoutChildren draws the first child with several display settings overridden, then
 * puts them back. Saving and loading go through the base model except while
 * TypeRegistry.IsValidating is set. In both cases they add a depth marker with no properties of
 * its own.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.fsettings;
using MiteZa.io;
using MiteZa.objects;

[FileType(FTypes.FBuildPlatform)]
internal sealed class SliceOutlines : StlModel, IPersistable
{
    public SliceOutlines()
    {
    }

    public SliceOutlines(string name) : base(name)
    {
    }

    /// <summary>
    /// Null until ComputeOutlines or SetOutsideOutlines runs; the stored list itself is returned,
    /// so changes to it affect this object.
    /// </summary>
    public List<List<Vector2d>> GetOutsideOutlines()
    {
        return this.printOutline;
    }

    public void SetOutsideOutlines(List<List<Vector2d>> outlines)
    {
        this.printOutline = outlines;
    }

    public List<List<Vector2d>> GetInsideOutlines()
    {
        return this.supportOutline;
    }

    public void SetInsideOutlines(List<List<Vector2d>> outlines)
    {
        this.supportOutline = outlines;
    }

    /// <summary>
    /// Zero, since this type adds no properties beyond the base model's.
    /// </summary>
    public short PropertyCount
    {
        get
        {
            return 0;
        }
    }

    /// <summary>
    /// The base model properties are written only when TypeRegistry.IsValidating is false; reading must
    /// follow the same rule to stay aligned.
    /// </summary>
    public new void WriteProperties(DataWriter writer)
    {
        if (!TypeRegistry.IsValidating)
        {
            base.WriteProperties(writer);
        }
        // The depth marker is written in both cases with a count of 0; ReadProperties consumes it
        // with LoadDepth.
        TypeRegistry.ApplyDepth(writer, this.PropertyCount);
    }

    /// <summary>
    /// Declared with new, so a call made through a StlModel-typed reference runs the base version
    /// instead.
    /// </summary>
    public new void ReadProperties(ISettingsReader reader)
    {
        if (!TypeRegistry.IsValidating)
        {
            base.ReadProperties(reader);
        }
        TypeRegistry.LoadDepth(reader);
    }

    /// <summary>
    /// Skips drawing in picking mode, when ViewSize.Z is negative, or when there are no children.
    /// </summary>
    public override void RelayoutChildren()
    {
        if (PrintSession.PickingMode)
        {
            return;
        }
        if (PrintSession.ViewSize.Z < 0f)
        {
            return;
        }
        if (this.GetChildren() == null || this.GetChildren().Count == 0)
        {
            return;
        }
        // The critical-area option, first-layer color, outside-table warning and slice mode are
        // each saved, overridden for the draw and restored afterwards in this method.
        int anti_aliasing = ToolbarCommands.CriticalArea.GetOption();
        bool showFirstLayerColor = PrintSession.GetAppSettings().ShowFirstLayerColor;
        ToolbarCommands.CriticalArea.SetOption(0);
        PrintSession.GetAppSettings().ShowFirstLayerColor = false;
        bool drawOutsideBuildTableWarning = PrintSession.GetAppSettings().DrawOutsideBuildTableWarning;
        PrintSession.GetAppSettings().DrawOutsideBuildTableWarning = false;
        RenderPass transparentMode = PrintSession.SliceMode;
        PrintSession.SliceMode = RenderPass.Both;
        // Only the first child is drawn, with null for all three arguments.
        this.GetChildren().First<FoldableMesh>().Draw(null, null, null);
        PrintSession.GetAppSettings().DrawOutsideBuildTableWarning = drawOutsideBuildTableWarning;
        PrintSession.SliceMode = transparentMode;
        ToolbarCommands.CriticalArea.SetOption(anti_aliasing);
        PrintSession.GetAppSettings().ShowFirstLayerColor = showFirstLayerColor;
    }

    public void ComputeOutlines()
    {
        // Only the first child mesh is cut; with no children, nothing changes and any earlier
        // outlines stay.
        FoldableMesh pplane = this.GetChildren().FirstOrDefault<FoldableMesh>();
        if (pplane == null)
        {
            return;
        }
        BoundingBox3 bounds = pplane.ComputeTransformedBounds(null);
        // Shifts the mesh so its lowest point sits at z = 0. LayerInfo gets the full height and
        // half of it: for z from 10 to 30, the mesh moves down 10 and the layer is (20, 10, 0).
        pplane.TranslateBy(0f, 0f, -bounds.GetMin().Z);
        TrackBuilder supportGenerator = new TrackBuilder(new List<LayerInfo>
        {
            new LayerInfo(bounds.Size().Z, 0.5f * bounds.Size().Z, 0)
        }, PrintSession.GetAppSettings().CPUSlicingMultiThreaded);
        // Never reports cancellation, so the build always runs to the end.
        supportGenerator.IsCancelled = () => false;
        supportGenerator.Operations = new List<BaseStep>
        {
            new SupportUnionOperation(FUnionSupportCurveOperation.Union)
        };
        supportGenerator.BaseIndex = 1;
        supportGenerator.AddItemsFrom(this);
        supportGenerator.Build(PrintSession.GetCurrentPrintProfile().CurveReductionEpsilon);
        // Only layer 0 exists, since exactly one LayerInfo was supplied.
        List<Polygon> polylist = supportGenerator.Layers[0].GetParts();
        // Moves the mesh back by the minimum z taken before the shift, restoring its position.
        pplane.TranslateBy(0f, 0f, bounds.GetMin().Z);
        // Both lists are replaced with new ones before filling, so results never mix with an
        // earlier run.
        this.SetOutsideOutlines(new List<List<Vector2d>>());
        this.SetInsideOutlines(new List<List<Vector2d>>());
        foreach (Polygon polygon in polylist)
        {
            // Counterclockwise polygons go into the inside list and all others into the outside
            // list; the vertex lists are added by reference.
            if (polygon.IsCounterClockwise())
            {
                this.GetInsideOutlines().Add(polygon.Vertices);
            }
            else
            {
                this.GetOutsideOutlines().Add(polygon.Vertices);
            }
        }
    }

    private List<List<Vector2d>> printOutline;

    private List<List<Vector2d>> supportOutline;
}
