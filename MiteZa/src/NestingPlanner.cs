/*
 * Arranges the selected models and linked copies on the build platform, running one nesting pass
 * for each distinct base height among the selected parts. For each level a new SheetNester is
 * created and filled in a fixed order. First come the nest areas as deferred shapes, then the
 * selected items as pending polygons. After those, the other enabled items, the platform outlines
 * and the footprints of fixed models are added as already placed shapes. PlaceNext is then called
 * until nothing is pending or the job stops, and ApplyPlacement writes the result back to the
 * session. Every Add helper works on the nester field, so each one must run after that field has
 * been set for the current level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using MiteZa.objects;
using MiteZa.fobject;

internal sealed class NestingPlanner : BackgroundJobBase
{
    /// <summary>
    /// Spacing given to SheetNester, and also added twice between failed items when ApplyPlacement
    /// lines them up in a row.
    /// </summary>
    float margin = 1.0f;
    SheetNester nester;
    int currentIndex;
    List<StlModel> parts;
    double lastValue;
    bool overlapBasePlates;
    List<FLinkedCopy> linkedCopies;
    /// <summary>
    /// Number of candidate rotations passed to UpdateAngles for each pending polygon;
    /// rotationAngles is passed with it and is null unless custom angles are enabled.
    /// </summary>
    int rotationCount = 7;
    /// <summary>
    /// The nester works in coordinates multiplied by this factor, so ApplyPlacement divides each
    /// translation by it: a translation of 25000 becomes an offset of 25 units.
    /// </summary>
    long scale = 1000;
    List<List<ClipperLib.DoublePoint>> outlines = new List<List<ClipperLib.DoublePoint>>();
    bool placePartInPart = true;
    List<List<Vector2>> nestAreas;
    List<float> rotationAngles;
    bool nestAroundHoles;
    bool convexOnly;
    FitMode fitMode;

    MiteZa.fsettings.NestingPartOrder partOrder;

    /// <summary>
    /// Copies the nesting settings into fields; an Origin that matches none of the five checked
    /// values leaves fitMode at its default value.
    /// </summary>
    public NestingPlanner(ProgressCallback callback, ExportContext context, NestingSettings settings) : base(context, callback)
    {
        margin = settings.Margin;
        overlapBasePlates = settings.OverlapBasePlates;
        rotationCount = settings.NrOfRotationsToTry;
        parts = settings.selectedObjects;
        linkedCopies = settings.linkedCopies;
        nestAreas = settings.NestAreas;
        placePartInPart = settings.PlacePartInPart;
        convexOnly = settings.ConvexShapesOnly;
        partOrder = settings.PartOrder;

        if (settings.UseCustomAngles)
        {
            rotationAngles = settings.CustomRotationAngles;
        }
        else
        {
            rotationAngles = null;
        }
        nestAroundHoles = settings.NestAroundHolesInPlatform;

        if (settings.Origin == MiteZa.fsettings.NestOrigin.Center)
        {
            fitMode = FitMode.Center;
        }
        else if (settings.Origin == MiteZa.fsettings.NestOrigin.LeftBottom)
        {
            fitMode = FitMode.LeftBottom;
        }
        else if (settings.Origin == MiteZa.fsettings.NestOrigin.RightTop)
        {
            fitMode = FitMode.RightTop;
        }
        else if (settings.Origin == MiteZa.fsettings.NestOrigin.BottomRight)
        {
            fitMode = FitMode.BottomRight;
        }
        else if (settings.Origin == MiteZa.fsettings.NestOrigin.TopLeft)
        {
            fitMode = FitMode.TopLeft;
        }
    }

    int GetCurrentIndex()
    {
        return currentIndex;
    }
    void SetCurrentIndex(int n)
    {
        currentIndex = n;
    }

    /// <summary>
    /// Does nothing until a nester exists and at least one area is set; clearing the deferred list
    /// first means a repeated call replaces the areas instead of adding them twice.
    /// </summary>
    void AddNestAreas()
    {
        if (nester == null)
        {
            return;
        }

        if (nestAreas == null || nestAreas.Count < 1)
        {
            return;
        }
        nester.ClearDeferred();

        int p = 0;
        foreach (var item in nestAreas)
        {
            // Each area gets a pooled name prefix plus its running index, so names stay distinct
            // within one pass.
            Polygon2 lb = new Polygon2(item, StringPool.GetString(313560452) + p.ToString(), 0, SKColors.Red);
            nester.AddDeferred(lb);
            p++;
        }
    }

    /// <summary>
    /// Adds the platform's outside outlines as placed shapes so pending parts are kept off them; it
    /// returns quietly when the platform file name is empty or not in the component cache.
    /// </summary>
    void AddPlatformOutlines()
    {
        string platformFilename = PrintSession.GetCurrentBuildPlatform().BpPlatformStlFileName;

        if (string.IsNullOrEmpty(platformFilename) || !PrintSession.ComponentCache.ContainsKey(platformFilename))
        {
            return;
        }
        var platform = PrintSession.ComponentCache[platformFilename];
        if (platform == null)
        {
            return;
        }

        int q = 0;
        foreach (var item in platform.GetOutsideOutlines())
        {
            List<Vector2> points = item.Select(a => new Vector2((float)a.VectorX, (float)a.VectorY)).ToList();
            // Outlines are turned counterclockwise before they are added, matching the orientation
            // CreatePolygon treats as an outer boundary.
            if (!GeometryHelpers.IsCounterClockwise(points))
            {
                points.Reverse();
            }
            Polygon2 lb = new Polygon2(PolylineTools.SimplifyPolyline(points, 0.1f), StringPool.GetString(313560699) + q.ToString(), 0, SKColors.Red);
            nester.AddPlaced(lb);
            q++;
        }
    }

    /// <summary>
    /// Slices a fixed model into a single layer, merges its supports with a union step, and adds
    /// the resulting outer boundaries as placed obstacles; a model with no children is skipped.
    /// </summary>
    void AddObstacle(StlModel s, float level)
    {
        if (s.GetChildren().FirstOrDefault() == null)
        {
            return;
        }
        TrackBuilder builder = new TrackBuilder(new List<LayerInfo>() { new LayerInfo(1f, 0.5f, 0) }, PrintSession.GetAppSettings().CPUSlicingMultiThreaded)
        {
            // The build is never cancelled from here, so it always runs to completion.
            IsCancelled = () =>
            {
                return false;
            },
            Operations = new List<BaseStep>() { new SupportUnionOperation(MiteZa.fsettings.FUnionSupportCurveOperation.Union) },
            BaseIndex = 1
        };
        builder.AddItemsFrom(s);
        builder.Build(0.0f);

        var polygons = builder.Layers[0].GetParts();
        int q = 0;
        foreach (var item2 in polygons)
        {
            // Only loops that are not clockwise are added, so hole loops of the slice do not
            // become obstacles.
            if (item2.IsClockwise() == false)
            {
                Polygon2 lb = new Polygon2(PolylineTools.SimplifyPolyline(item2.Vertices.Select(a => new Vector2((float)a.VectorX, (float)a.VectorY)).ToList(), 0.1f), StringPool.GetString(313560686) + q.ToString(), 0, SKColors.Red);

                nester.AddPlaced(lb);

                q++;
            }
        }
    }

    /// <summary>
    /// With add set, the polygon is a fixed obstacle; otherwise it is queued for placement and only
    /// then receives its candidate rotation angles.
    /// </summary>
    void AddPart(StlModel s, bool add)
    {
        var polygon = CreatePolygon(s);
        if (polygon == null)
        {
            return;
        }
        if (add == true)
        {
            nester.AddPlaced(polygon);
        }
        else
        {
            nester.AddPending(polygon);
        }

        if (add == false)
        {
            polygon.UpdateAngles(rotationCount, new LongPoint(0, 1), rotationAngles);
        }
    }

    /// <summary>
    /// Builds the nesting shape from the model's support loops: clockwise loops become holes, and a
    /// counterclockwise loop becomes the outer boundary, with the last one winning if there are
    /// several.
    /// </summary>
    Polygon2 CreatePolygon(StlModel a)
    {
        List<Vector2> outer = null;
        List<Vector2[]> holes = new List<Vector2[]>();
        var loops = a.BuildSupportLoops(true, !overlapBasePlates, out _, out _, 300);

        foreach (var item in loops)
        {
            if (GeometryHelpers.IsCounterClockwise(item) == false)
            {
                holes.Add(PolylineTools.SimplifyPolyline(item, 0.1f).ToArray());
            }
            else
            {
                // Outer loops are simplified with a tolerance of 0.1, or the finer 0.01 when only
                // convex shapes are nested.
                float tolerance = 100 / 1000f;
                if (convexOnly)
                {
                    tolerance = 10 / 1000f;
                }
                outer = PolylineTools.SimplifyPolyline(item, tolerance);
            }
        }
        // A part with no outer loop gives null, and the callers skip it.
        if (outer == null)
        {
            return null;
        }
        Polygon2 lb = new Polygon2(outer, a.Name, 0, SKColors.Blue, holes);

        // The model Id is copied so that ApplyPlacement can find the model again from the placed
        // polygon.
        lb.Id = a.Id;
        lb.Anchor = a.GetClipBox();
        lb.Tolerance = a.GetTotalHeight();
        lb.LineWidth = a.GetTotalWidth();
        return lb;
    }

    /// <summary>
    /// Builds a copy's polygon by shifting the original's shape, reusing the original's pending
    /// polygon when one exists instead of slicing the model again; copies whose original model is
    /// gone are skipped.
    /// </summary>
    void AddLinkedCopy(FLinkedCopy l, bool add)
    {
        Polygon2 lb;

        StlModel o = PrintSession.Models.FirstOrDefault(a => a.Id.Equals(l.GetOriginalId()));

        if (o == null)
        {
            return;
        }

        lb = nester.Pending.Where(a => a.Id == l.GetOriginalId()).FirstOrDefault();
        if (lb == null)
        {
            lb = CreatePolygon(o);
            if (lb == null)
            {
                return;
            }
        }
        // The shift moves the original's clip box centre onto the copy's offset, for example an
        // offset of (50, 20) with a centre of (10, 10) gives a shift of (40, 10).
        Vector2 diff = l.GetOffset().ToVector2() - o.GetClipBox().GetCenter().ToVector2();

        var vertices = lb.Vertices.ToArray();
        for (int i = 0; i < vertices.Length; i++)
        {
            vertices[i] += diff;
        }
        List<Vector2[]> shiftedHoles = new List<Vector2[]>();

        foreach (var item in lb.Holes)
        {
            var hole = item.ToArray();
            for (int i = 0; i < hole.Length; i++)
            {
                hole[i] += diff;
            }
            shiftedHoles.Add(hole);
        }
        var lb2 = new Polygon2(vertices.ToList(), l.Name, 0, SKColors.Green, shiftedHoles);
        lb2.Id = l.Id;
        // IsClosed marks the polygon as a linked copy; ApplyPlacement uses this flag to look the
        // item up among LinkedCopies rather than Models.
        lb2.IsClosed = true;

        if (add == true)
        {
            nester.AddPlaced(lb2);
        }
        else
        {
            nester.AddPending(lb2);
        }

        // The areas come from the source polygon because shifting changes neither of them.
        lb2.SignedArea = lb.SignedArea;
        lb2.BoundingArea = lb.BoundingArea;
        lb.ResetAngles();
    }

    /// <summary>
    /// Writes the nesting result back to the session, with the session in orthographic mode while
    /// it does so.
    /// </summary>
    void ApplyPlacement()
    {
        PrintSession.IsOrthographic = true;

        foreach (var item in nester.Placed)
        {
            // Converts the nester's scaled translation back to session units; Z stays zero, so
            // items keep their height.
            Vector32 offset = new Vector32(item.Translation.X * 1f / scale, item.Translation.Y * 1f / scale, 0f);

            if (item.IsClosed == true)
            {
                var copy = PrintSession.LinkedCopies.Where(a => a.Id == item.Id).FirstOrDefault();
                if (copy == null)
                {
                    continue;
                }
                copy.ScaleChildren(offset);
            }
            else
            {
                var model = PrintSession.Models.Where(a => a.Id == item.Id).FirstOrDefault();
                if (model == null)
                {
                    continue;
                }

                // Only models are rotated, and before they are offset; linked copies are only
                // offset.
                if (item.Rotation != 0.0)
                {
                    model.Rotate(0, 0, (float)item.Rotation, Vector32.Zero);
                }
                model.ScaleChildren(offset);
            }
        }
        // Items that could not be placed are lined up along X, starting at minus half the machine
        // width and at half its depth.
        Vector32 position = new Vector32(-PrintSession.GetCurrentMachine().SizeX / 2f, PrintSession.GetCurrentMachine().SizeY / 2f, 0f);

        foreach (var item in nester.Failed)
        {
            if (item.IsClosed == true)
            {
                var copy = PrintSession.LinkedCopies.Where(a => a.Id == item.Id).FirstOrDefault();
                if (copy != null)
                {
                    // Each failed item is moved so that its minimum corner lands on position, and
                    // position then advances by the item's width plus twice the margin, for
                    // example 30 + 2 × 1 = 32.
                    copy.ScaleChildren(position - copy.CreateOutline(true).GetMin());
                    position += new Vector32(copy.CreateOutline(true).GetSize().VectorX + margin * 2, 0, 0);
                }
            }
            else
            {
                var model = PrintSession.Models.Where(a => a.Id == item.Id).FirstOrDefault();
                if (model != null)
                {
                    model.ScaleChildren(position - model.GetClipBox().GetMin());
                    position += new Vector32(model.GetClipBox().GetSize().VectorX + margin * 2, 0, 0);
                }
            }
        }

        PrintSession.IsOrthographic = false;
        PrintSession.ApplyDocumentState(false);
    }

    protected override void ExecuteCore()
    {
        // Levels are the distinct base heights of visible normal parts in the selection, compared
        // with exact float equality.
        var levels = parts.Where(a => a.GetMode() == ObjectKind.Normal && a.IsVisible).Select(a => a.GetBaseHeight()).Distinct().ToList();

        foreach (var level in levels)
        {
            this.nester = new SheetNester(scale, margin, fitMode, partOrder, placePartInPart, convexOnly);

            AddNestAreas();
            foreach (var item in parts.Where(b => b.GetMode() == ObjectKind.Normal && b.IsVisible && b.GetBaseHeight() == level))
            {
                AddPart(item, false);
            }
            foreach (var item in linkedCopies.Where(b => b.GetScale() == level))
            {
                AddLinkedCopy(item, false);
            }

            // Enabled items at this level that are not in the selection are added as placed, so
            // the selected parts are nested around them.
            foreach (var item in PrintSession.GetEnabledModels().Where(b => b.GetBaseHeight() == level && !parts.Contains(b)))
            {
                AddPart(item, true);
            }
            foreach (var item in PrintSession.GetEnabledLinkedCopies().Where(b => b.GetScale() == level && !linkedCopies.Contains(b)))
            {
                AddLinkedCopy(item, true);
            }

            // Platform outlines are used only for the level at the platform surface, meaning base
            // heights below 0.01.
            if (nestAroundHoles && level < 0.01f)
            {
                AddPlatformOutlines();
            }

            foreach (var item in PrintSession.Models.Where(a => a.IsVisible == true && a.GetMode() == ObjectKind.Fixed && a.GetBaseHeight() == level))
            {
                AddObstacle(item, level);
            }

            int index = 0;
            int total = this.nester.Pending.Count;
            while (this.nester.Pending.Count > 0)
            {
                // running is checked before each placement, so stopping the job leaves the
                // remaining parts pending, but the parts already placed are still applied below.
                if (running == false)
                {
                    break;
                }
                this.nester.PlaceNext();
                index++;
                Logger.Write(index, total, ResourceStrings.ResourceText223());
            }

            ApplyPlacement();

            if (running == false)
            {
                break;
            }
        }

        // Marks the job finished and reports to the callback with false and no data.
        running = false;
        resultCallback?.Invoke(false, null);
    }
}
