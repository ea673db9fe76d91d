/*
 * A supports menu command that opens the volume support panel and starts generation. Generation
 * runs either from panel callbacks or from command-line arguments parsed into
 * VolumeSupportSettings. BuildVolumeSupport turns the settings into geometry in stages. Base
 * polygons come from a user-drawn polygon or from the outline of selected faces. These are grown
 * by the horizontal offset and merged, then shrunk for rendering. Finally they are filled with hex
 * or square infill lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;

[MenuItem(CommandCategory.Supports, "The volume support tool allows you to select area's of triangle (manually select faces, select a polygon or automated) and place a volume support below that. The volume can be solid, hollow or filled with an infill pattern. Part connection can be either solid, with tips or small lines.", 0)]
internal sealed class VolumeSupportTool : DocumentBase
{
    public VolumeSupportTool() : base(StringPool.GetString(313600165))
    {
        SetTag(StringPool.GetString(313736025));
        SetDescription(StringPool.GetString(313716420));
        SetLocked(false);
        SetItemType(typeof(GeometryLayer));
        SetCategory(ResourceStrings.GetText051());
        SetVisible(true);
    }
    public override string GetToolName()
    {
        return ResourceStrings.GetText066();
    }
    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString3192();
    }
    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        // The panel is built only when the main form allows it. The same settings document is
        // passed to the panel and to Attach.
        if (AppBootstrap.GetMainForm().CanShowPanel<VolumeSupportPanel>() == true)
        {
            Document asetting = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313600136), false);
            VolumeSupportPanel cms = new VolumeSupportPanel(asetting);
            Attach(cms, asetting);
        }
    }
    public void HandleSelection(PathSegment agui)
    {
    }
    public void Deactivate()
    {
        SetActive(false);
    }
    public CommandResult Generate(ProgressCallback loader, CompletionCallback cache_settings, VolumeSupportSettings aprofilelite)
    {
        // A validation message takes priority over an empty selection. Either case writes a line
        // and returns without starting any work.
        string stepresult = aprofilelite.GetValidationError();
        if (string.IsNullOrEmpty(stepresult) == false)
        {
            AppBootstrap.WriteHeadlessLine(stepresult);
            return CommandResult.Error;
        }
        else if (aprofilelite.selectedObjects.Count == 0)
        {
            AppBootstrap.WriteHeadlessLine(StringPool.GetString(313643042) + aprofilelite.PartId.ToString());
            return CommandResult.InvalidArguments;
        }
        // The work is handed to a SupportGenerator installed as the active overlay. The command
        // returns BackgroundWorkStarted rather than a finished result.
        PrintSession.SetActiveOverlay(new SupportGenerator(loader, cache_settings, aprofilelite));
        PrintSession.GetActiveOverlay().SetActive(false);
        return CommandResult.BackgroundWorkStarted;
    }
    public override CommandResult Execute(params string[] arguments)
    {
        VolumeSupportSettings aprofilelite = new VolumeSupportSettings();
        if (aprofilelite.ValidateFilters(arguments) == false)
        {
            return CommandResult.InvalidArguments;
        }
        // When run from arguments, no progress or completion callbacks are supplied.
        return Generate(null, null, aprofilelite);
    }
    public override void Persist()
    {
        VolumeSupportSettings aprofilelite = new VolumeSupportSettings();
        // The settings object is freshly constructed, so this writes the default property
        // description under the trimmed title.
        AppBootstrap.WriteHeadlessLine(Title().Replace(StringPool.GetString(313782613), string.Empty) + StringPool.GetString(313760837) + aprofilelite.DescribeProperties());
    }
    /// <summary>
    /// Fills the LayerSet stage by stage. A null stage returns the partial result with later fields
    /// left unset, so callers must check each field.
    /// </summary>
    public static LayerSet BuildVolumeSupport(VolumeSupportSettings aprofilelite)
    {
        LayerSet result = new LayerSet();
        //create base of volume support
        result.polydata = createvolumesupport_base_around_archs(aprofilelite);
        if (result.polydata == null)
        {
            return result;
        }
        List<PolygonNode> expanded = GeometryHelpers.InflateShapes(result.polydata, (double)aprofilelite.HorizontalOffset);
        if (expanded == null)
        {
            return result;
        }
        // Inflating can make neighbouring shapes overlap, and the self-union merges them into
        // single outlines.
        result.margin_expanded = GeometryHelpers.SelfUnionShapes(expanded);
        if (result.margin_expanded == null)
        {
            return result;
        }
        // The render outline is shrunk by the full wall thickness and the base by half. For
        // example, a thickness of 1.0 gives offsets of -1.0 and -0.5.
        result.margin_expanded_for_render = GeometryHelpers.InflateShapes(result.margin_expanded, -aprofilelite.OuterWallThickness);
        result.margin_expanded_for_render_base = GeometryHelpers.InflateShapes(result.margin_expanded, -aprofilelite.OuterWallThickness / 2f);
        if (result.margin_expanded_for_render_base == null)
        {
            return result;
        }
        // With an outer wall, the infill is placed inside the half-wall-shrunk outline; without
        // one, it spans the whole expanded outline.
        if (aprofilelite.OuterWall)
        {
            result.polydata_infill = create_infill(aprofilelite, result.margin_expanded_for_render_base);
        }
        else
        {
            result.polydata_infill = create_infill(aprofilelite, result.margin_expanded);
        }
        return result;
    }
    static List<PolygonNode> createvolumesupport_base_around_archs(VolumeSupportSettings aprofilelite)
    {
        List<PolygonNode> cavalierpoly = new List<PolygonNode>();
        // Returns null on an empty selection, which BuildVolumeSupport treats as "stop". Only the
        // first selected object and its first child mesh are used.
        if (aprofilelite.selectedObjects.Count == 0)
        {
            return null;
        }
        StlModel aml = aprofilelite.selectedObjects[0];
        FoldableMesh sf = aml.GetChildren().First();
        List<PolygonNode> resultpoly = new List<PolygonNode>();
        //placement
        if (aprofilelite.PlacementType == MiteZa.fsettings.VolumeSupportPlacement.ManualPolygonSelection)
        {
            // The selected points are reduced to 2D to form a single polygon.
            PolygonNode apoly = new PolygonNode(aprofilelite.SelectedPoints.Select(q => q.ToVector2()).ToArray());// we are using the polygon that user made interactively
            resultpoly.Add(apoly);
        }
        else if (aprofilelite.PlacementType == MiteZa.fsettings.VolumeSupportPlacement.ManualFaceSelection)
        {
            List<Triangle2> alof = new List<Triangle2>();
            foreach (int n in aprofilelite.SelectedFaces)
            {
                alof.Add(sf.BuildFace(n, aml.Id));
            }
            // This runs over the built faces before the contour step, which reads their per-edge
            // flags.
            ConnectedMesh.MarkFlippedEdges(alof, sf.GetTriangles().Length, null);
            resultpoly = createvolumesupport_base_around_archs_contour_AID(alof, sf, aml.Id);
        }
        // A placement type other than the two manual ones leaves resultpoly empty, so an empty
        // list comes back.
        cavalierpoly.AddRange(resultpoly);
        // The polygons are nested into a tree and then flattened back into a list.
        return PolygonNode.FlattenAll(PolygonNode.BuildTree(cavalierpoly));
    }
    static List<PolygonNode> createvolumesupport_base_around_archs_contour_AID(List<Triangle2> aidlist, FoldableMesh fc, Guid id)
    {
        List<IndexPair> singlepath = new List<IndexPair>();
        foreach (var aid in aidlist)
        {
            // Each flagged side of a triangle becomes one index pair: IsPinned gives D to E,
            // IsHidden gives E to F, and IsMarked gives F to D. Together these cover the three
            // sides in order.
            if (aid.IsPinned == true)
            {
                singlepath.Add(new IndexPair(aid.NeighborD, aid.NeighborE));
            }
            if (aid.IsHidden == true)
            {
                singlepath.Add(new IndexPair(aid.NeighborE, aid.NeighborF));
            }
            if (aid.IsMarked == true)
            {
                singlepath.Add(new IndexPair(aid.NeighborF, aid.NeighborD));
            }
        }
        List<List<IndexPair>> dsf = new List<List<IndexPair>>();
        // ChainSegments fills dsf with chains of these pairs. Each chain becomes one polygon built
        // from the mesh's vertices.
        GeometryHelpers.ChainSegments(singlepath, dsf);
        List<PolygonNode> rc = new List<PolygonNode>();
        foreach (List<IndexPair> asinglepath in dsf)
        {
            PolygonNode apoly = new PolygonNode(asinglepath, fc);
            // Orientation is normalised so every returned contour is clockwise; a
            // counter-clockwise loop is reversed in place.
            if (apoly.IsClockwise == false)
            {
                apoly.Reverse();
            }
            rc.Add(apoly);
        }
        return rc;
    }
    static List<PointPair3> create_infill(VolumeSupportSettings aprofilelite, List<PolygonNode> p1)
    {
        List<PointPair3> result = new List<PointPair3>();
        // Both patterns are clipped to p1 and spaced by InfillPatternSize. Any other infill type
        // returns an empty list.
        if (aprofilelite.InfillType == MiteZa.fsettings.VolumeSupportInfillType.HoneyComb)
        {
            List<PointPair3> infilllines = GridLayoutBuilder.BuildHexGrid(p1, aprofilelite.InfillPatternSize);//list of start-endpoint pairs
            result.AddRange(infilllines);
        }
        else if (aprofilelite.InfillType == MiteZa.fsettings.VolumeSupportInfillType.Squares)
        {
            List<PointPair3> triangles = GridLayoutBuilder.BuildGridLines(p1, aprofilelite.InfillPatternSize);
            result.AddRange(triangles);
        }
        return result;
    }
}
