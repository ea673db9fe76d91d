/*
 * Turns sliced objects into inkjet dot supports laid on a per-object grid of columns and Y
 * positions. The constructor precomputes a small dot outline and alphaCount shrunken copies of it.
 * OnComplete builds one SupportLine per object group and marks SupportDepths with the layers
 * covered by segments cut vertically through each object's mesh. It then counts in ObjectCounts
 * the grid points inside each layer's inset hole-flagged area, and rewrites SupportDepths as run
 * depths from the top. AppendSegments then adds, per layer, a dot polygon sized by that depth, so
 * it adds nothing until OnComplete has filled supportLines.
 */
using MiteZa.fsettings;
using System.Numerics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MiteZa.objects;
using System.Diagnostics;

internal sealed class InkjetSupportBuilder : SliceStepBase {
    #region declarations
    private float halfVerticalInterval; // half the vertical interval
    private MiteZa.fsettings.InkjetSupportShape supportShape;
    private float dropDiameter; // drop diameter
    private float touchInterval; // touch interval
    /// <summary>
    /// One copy of dotShape per depth value; textures[i - 1] is dotShape scaled by i / alphaCount,
    /// so the last entry is full size.
    /// </summary>
    private List<Vector2d>[] textures;
    private int dropCount = 1000; // drop count
    /// <summary>
    /// Filled by CreateSupportLines; each entry's SupportDepths and ObjectCounts arrays are indexed
    /// by Y position and then by layer number.
    /// </summary>
    private List<SupportLine> supportLines = new List<SupportLine>(); // support lines per object
    /// <summary>
    /// These defaults, like dotRadius below, are replaced by CalculatePoints whenever supports are
    /// enabled.
    /// </summary>
    private float horizontalInterval = 0.6f; // Horizontal base interval between drops
    private float verticalInterval = 0.6f; // vertical base interval
    private float dotRadius = 0.25f; // radius of a dot
    /// <summary>
    /// Number of dot sizes, and also the depth at or above which AppendSegments draws the full dot.
    /// </summary>
    private int alphaCount = 40; // alpha count
    /// <summary>
    /// Cleared when the shape is None or the drop diameter or touch interval is zero; OnComplete
    /// and AppendSegments then return at once and no textures are built.
    /// </summary>
    private bool supportEnabled = true;
    /// <summary>
    /// Dot outline centred on the origin, so scaling it shrinks it toward its centre and adding a
    /// grid position moves it into place.
    /// </summary>
    private List<Vector2d> dotShape = new List<Vector2d>();
    /// <summary>
    /// Serialises writes to the SupportDepths and ObjectCounts arrays from the parallel loops.
    /// </summary>
    private readonly object lockObject = new object();
    #endregion
    #region constructor
    /// <summary>
    /// Parameters are the support shape, drop diameter, touch interval and alpha count. alphaCount
    /// is stored before the early returns, but the grid spacing and textures are only computed when
    /// all checks pass.
    /// </summary>
    public InkjetSupportBuilder(MiteZa.fsettings.InkjetSupportShape a, float d, float o, int t) : base(ResourceStrings.LocalizedString0892()) {
        SetEnabled(true);
        IsSelected = false;
        alphaCount = t; // alpha count
        supportShape = a;
        if (a == InkjetSupportShape.None) {
            supportEnabled = false;
            return;
        }
        touchInterval = o; // touch interval
        dropDiameter = d; // drop diameter
        if (d == 0 || o == 0) {
            supportEnabled = false;
            return;
        }
        // Half the drop diameter becomes the dot radius. Example: diameter 0.5 and touch interval
        // 0.1 give radius 0.25, horizontal interval 0.375, vertical interval about 0.433 and a dot
        // outline of radius 0.2.
        CalculatePoints(d / 2, o);
        CalculateTextures();
    }
    #endregion
    #region methods
    /// <summary>
    /// Derives the grid spacing from the dot radius: 1.5 times the radius across and √3 times it
    /// along, the spacings of a hexagonal tiling with that circumradius. The drawn outline is
    /// shrunk by half the touch interval (parameter d) and built with a point count argument of 6.
    /// </summary>
    private void CalculatePoints(float a, float d) {
        dotRadius = a; // set dot radius
        horizontalInterval = 1.5f * a; // horizontal base interval
        verticalInterval = (float)Math.Sqrt(3) * a; // vertical base interval
        dotShape = GeometryHelpers.GenerateCirclePoints(Vector2d.Zero, dotRadius - d / 2, 6, false);
        halfVerticalInterval = verticalInterval / 2; // half the height of the hexagon
    }
    /// <summary>
    /// Builds alphaCount copies of dotShape scaled by i / alphaCount for i from 1 to alphaCount.
    /// With alphaCount 40, textures[0] is at 0.025 of full size and textures[39] is an unscaled
    /// copy; an alphaCount of 0 leaves the array empty.
    /// </summary>
    private void CalculateTextures() {
        textures = new List<Vector2d>[alphaCount];
        double num = 1;
        for (int i = 1; i <= alphaCount; i++) {
            num = (double)i / alphaCount;
            // ToList makes a new list, so reassigning its elements below leaves dotShape's list
            // untouched.
            List<Vector2d> list = dotShape.ToList();
            for (int j = 0; j < list.Count; j++) {
                if (num != 1) {
                    list[j] *= num;
                }
            }
            textures[i - 1] = list;
        }
    }
    #endregion
    #region InkjetSupportStructure
    /// <summary>
    /// Empty: this step does no work before slicing.
    /// </summary>
    public override void PrepareModels(List<StlModel> a) {
    }

    /// <summary>
    /// Runs once all layers exist. It reads the parts of a[0], so a needs at least one layer, and
    /// the three passes must keep this order because the depth pass reads both arrays the first two
    /// fill.
    /// </summary>
    public override void OnComplete(List<Layer> a) {
        if (!supportEnabled) { return; }
        DebugDraw.LogDebugOutput(StringPool.GetString(313762350));
        Stopwatch stopwatch;
        int num, k, alpha;
        // Support lines are built only from the polygons of the first layer.
        Dictionary<int, List<Polygon>> cliplines = GroupByGuid(a[0].GetParts());
        CreateSupportLines(cliplines, a.Count);
        stopwatch = new Stopwatch();
        stopwatch.Restart();
        ApplySupportToObjects(a);
        stopwatch.Stop();
        DebugDraw.LogElapsed(StringPool.GetString(313762317), stopwatch);
        stopwatch.Restart();
        // Every layer is processed in parallel. Each call adds to the ObjectCounts counters of the objects
        // present on that layer.
        ParallelHelper.ParallelForCancellable(PrintSession.GetAppSettings().CPUSlicingMultiThreaded, true, StringPool.GetString(313762547), () => false, 0, a.Count, (int num, ParallelLoopState parallelLoopState) => {
            this.GenerateSupports(a[num].GetParts(), a[num].LayerNrZeroBased);
        });
        stopwatch.Stop();
        DebugDraw.LogElapsed(StringPool.GetString(313762517), stopwatch);
        // This pass runs after both marking passes. At each grid point it walks the layers from
        // top to bottom and counts unbroken runs where SupportDepths and ObjectCounts are both nonzero. It then
        // writes the position in the run back into SupportDepths. For example, three marked layers in a row
        // get 1, 2 and 3 from the top, and any gap restarts the count at 1.
        foreach (SupportLine supportLayerContainer in this.supportLines) {
            foreach (ScanlineData supportPolygon in supportLayerContainer.Segments) {
                num = 1;
                for (k = 0; k < supportPolygon.YPositions.Count; k++) {
                    num = 1;
                    for (alpha = a.Count - 1; alpha >= 0; alpha--) {
                        byte b = supportPolygon.SupportDepths[k, alpha];
                        byte b2 = supportPolygon.ObjectCounts[k, alpha];
                        if (b == 0 || b2 == 0) {
                            num = 1;
                        } else {
                            // From the 256th layer of a run on, nothing is written, so those cells
                            // keep the nonzero value they already hold, which is 255 when set by
                            // ApplySupportToObjects.
                            if (num < 256) {
                                supportPolygon.SupportDepths[k, alpha] = (byte)num;
                            }
                            num++;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Makes one SupportLine with d layers per non-empty group. Despite their names, min
    /// accumulates the component-wise maximum of every MaxBounds and max the minimum of every
    /// MinBounds. Example: boxes (0,0)-(2,1) and (1,-1)-(3,2) leave max at (0,-1) and min at (3,2),
    /// and max is passed before min.
    /// </summary>
    private void CreateSupportLines(Dictionary<int, List<Polygon>> a, int d) {
        Vector2d min;
        Vector2d max;
        SupportLine o;
        foreach (KeyValuePair<int, List<Polygon>> t in a) {
            if (t.Value.Count == 0) { continue; }
            min = new Vector2d(double.MinValue, double.MinValue);
            max = new Vector2d(double.MaxValue, double.MaxValue);
            foreach (Polygon w in t.Value) {
                min = Vector2d.ComponentMax(w.MaxBounds, min);
                max = Vector2d.ComponentMin(w.MinBounds, max);
            }
            // The Id of the group's first polygon identifies the object for the later model and
            // polygon lookups.
            o = new SupportLine(t.Value[0].Id, max, min, horizontalInterval, verticalInterval, halfVerticalInterval, d);
            supportLines.Add(o);
        }
    }
    /// <summary>
    /// At each grid point, a vertical line from twice the machine height down to -1 is cut through
    /// the object's mesh. Any layer whose Z value falls within a resulting segment is marked 255 in
    /// SupportDepths. The check stops at the first segment that matches.
    /// </summary>
    public void ApplySupportToObjects(List<Layer> a) {
        // Objects are matched to models by Id; a SupportLine with no matching model is left
        // unmarked.
        foreach (SupportLine supportLine in supportLines) {
            StlModel stl = PrintSession.Models.FirstOrDefault(s => s.Id.Equals(supportLine.Id));
            if (stl != null) {
                float num = 0.1f; // precision
                // The mesher is built and computed once per object and then shared by every column
                // task below.
                VolumeMesher cliplinesGenerator = new VolumeMesher(stl.GetChildren().First(), 0.250f, false, 0f, false, true);
                cliplinesGenerator.Compute(null);
                // Each task handles one column k and only writes into that column's arrays;
                // lineSegments and colors are created per task, so tasks never share them.
                ParallelHelper.ParallelForCancellable(PrintSession.GetAppSettings().CPUSlicingMultiThreaded, true, StringPool.GetString(313762491) + stl.Name, () => false, 0, supportLine.Segments.Count, delegate (int k, ParallelLoopState parallelLoopState) {
                    ScanlineData supportPolygons_ = supportLine.Segments[k];
                    List<PointPair3> lineSegments = new List<PointPair3>();
                    List<ColorValue> colors = new List<ColorValue>();
                    for (int alpha_ = 0; alpha_ < supportPolygons_.YPositions.Count; alpha_++) {
                        double Y = supportPolygons_.YPositions[alpha_];
                        double x = supportPolygons_.X;
                        lineSegments.Clear();
                        colors.Clear();
                        Vector32 _min = new Vector32((float)x, (float)Y, PrintSession.GetCurrentMachine().SizeZ * 2);
                        Vector32 _max = new Vector32((float)x, (float)Y, -1);
                        cliplinesGenerator.BuildContours(ref _min, ref _max, num, colors, lineSegments, true, 0.001f);
                        // Layers that fall in no segment keep the value they already had, so this
                        // pass only ever sets cells to 255.
                        foreach (Layer layer in a) {
                            int layerNr = layer.LayerNrZeroBased;
                            double z = layer.ZMm;
                            foreach (PointPair3 segment in lineSegments) {
                                if (segment.IntersectsX(z)) {
                                    lock (this.lockObject) {
                                        supportPolygons_.SupportDepths[alpha_, layerNr] = byte.MaxValue;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                });
            }
        }
    }
    /// <summary>
    /// Marks SupportDepths from downward rays cast from twice the machine height at each grid
    /// point, hitting the model's first child and sorted by distance. For an even hit count, pairs
    /// (1,2), (3,4) and so on add segments when their vertices pass the dot-product test, and the
    /// farthest hit adds a segment down to Z 0. Layers whose Z lies in any segment get 255; an odd
    /// count marks nothing at that point.
    /// </summary>
    public void ApplyPointSupports(List<Layer> a) {
        foreach (SupportLine supportLayerContainer in this.supportLines) {
            StlModel stl = PrintSession.Models.FirstOrDefault(s => s.Id.Equals(supportLayerContainer.Id));
            if (stl != null) {

                ParallelHelper.ParallelForCancellable(PrintSession.GetAppSettings().CPUSlicingMultiThreaded, true, StringPool.GetString(313762491) + stl.Name, () => false, 0, supportLayerContainer.Segments.Count, delegate (int k, ParallelLoopState parallelLoopState) {
                    ScanlineData supportPolygons_ = supportLayerContainer.Segments[k];
                    List<PointPair3> lineSegments = new List<PointPair3>();
                    for (int alpha_ = 0; alpha_ < supportPolygons_.YPositions.Count; alpha_++) {
                        double Y = supportPolygons_.YPositions[alpha_];
                        double x = supportPolygons_.X;
                        lineSegments.Clear();

                        // -Vector32.Up is both the ray direction and the vector used in the
                        // dot-product test below.
                        Vector32 @return = -Vector32.Up;
                        ValueRange rayQuery = new ValueRange(new Vector32((float)x, (float)Y, PrintSession.GetCurrentMachine().SizeZ * 2), @return);
                        var list_ = stl.GetLayoutResult().CastRayFiltered(rayQuery, stl.GetChildren().First());
                        var list = list_.OrderBy(on => on.GetHitDistance()).ToList();
                        if (list.Count == 0) { continue; }
                        var selist = new List<RayTriangle>();
                        foreach (var b in list) {
                            // Keeps only the first of any hits whose distances differ by less than
                            // 0.0001, so coincident hits count once in the parity check.
                            Boolean isDouble = false;
                            foreach (var b2 in selist) {
                                if (Math.Abs(b2.GetHitDistance() - b.GetHitDistance()) < 0.0001) {
                                    isDouble = true;
                                }
                            }
                            if (!isDouble) {
                                selist.Add(b);
                            }
                        }
                        list = selist;
                        // Example: hits 0 to 5 test pairs (1,2) and (3,4) since the loop runs
                        // while i < 4; two hits skip the loop and leave only the segment from hit
                        // 1 to Z 0. Hit 0 is never paired.
                        if (list.Count % 2 == 0) { // only for stl's with closed meshes
                            for (var i = 1; i < list.Count - 2; i += 2) {
                                var q = i + 1;
                                // Both vertices are read through the mesh of the first hit, using
                                // each hit's own VertexIndex.
                                var f1 = Vector32.Dot(list[0].Mesh.GetTransformedVertex(list[i].VertexIndex), @return);
                                var f2 = Vector32.Dot(list[0].Mesh.GetTransformedVertex(list[q].VertexIndex), @return);
                                if (f1 > 0.0f && f2 < 0.0f) {
                                    RayTriangle bvh_ = list[i];
                                    var a = bvh_.GetHitPoint();
                                    bvh_ = list[q];
                                    var b = bvh_.GetHitPoint();
                                    lineSegments.Add(new PointPair3(a, b));
                                }
                            }
                            // The last, farthest hit is joined straight down to Z 0 at the same X
                            // and Y.
                            RayTriangle bvh_1 = list[list.Count - 1];
                            var b3 = bvh_1.GetHitPoint();
                            Vector32 test = new Vector32(b3.X, b3.Y, 0);
                            lineSegments.Add(new PointPair3(b3, test));

                            foreach (Layer layer in a) {
                                int layerNr = layer.LayerNrZeroBased;
                                double z = layer.ZMm;
                                foreach (PointPair3 segment in lineSegments) {
                                    if (segment.IntersectsX(z)) {
                                        lock (this.lockObject) {
                                            supportPolygons_.SupportDepths[alpha_, layerNr] = byte.MaxValue;
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                });
            }
        }
    }
    /// <summary>
    /// Layer d is filled in for every object with polygons flagged IsHole. The object's area is inset
    /// by 1.05 dot radii so that a whole dot fits inside the outline. Grid points that fall inside
    /// the filled spans get their ObjectCounts counter raised.
    /// </summary>
    public void GenerateSupports(List<Polygon> a, int d) {
        // Only polygons flagged IsHole take part, grouped per object Id; each group is offset and
        // filled on its own.
        foreach (IGrouping<Guid, Polygon> group in a.Where(p => p.IsHole).GroupBy(p => p.Id)) {
            List<List<ClipperLib.IntPoint>> paths = new List<List<ClipperLib.IntPoint>>();
            foreach (Polygon polygon in group) {
                paths.Add(GeometryHelpers.ToClipperPath(polygon.Vertices));
            }
            // With dotRadius 0.25 the inset is 0.2625; if no path is left the group is skipped.
            paths = GeometryHelpers.OffsetPaths(paths, -1.05f * dotRadius, true);
            if (paths.Count == 0) { continue; }
            List<List<Vector2d>> contours = GeometryHelpers.FromClipperPaths(paths);
            List<List<Vector2d>> outlines = new List<List<Vector2d>>();
            List<List<Vector2d>> holes = new List<List<Vector2d>>();
            foreach (List<Vector2d> contour in contours) {
                // Counter-clockwise contours are taken as outlines and all others as holes.
                if (GeometryHelpers.IsCounterClockwise(contour)) {
                    outlines.Add(contour);
                } else {
                    holes.Add(contour);
                }
            }
            SupportLine supportLine = supportLines.FirstOrDefault(s => s.Id == group.Key);
            if (supportLine == null) { continue; }
            int rowCount = supportLine.Segments.Count;
            foreach (List<Vector2d> outline in outlines) {
                // Each outline is filled with only the holes directly inside it, so holes of an
                // island nested in this outline do not cut into it again.
                List<List<Vector2d>> innerHoles = GetDirectHoles(outline, outlines, holes);
                List<List<Vector2d>> rows = new List<List<Vector2d>>();
                // One more list than there are columns is passed in; only the first rowCount lists
                // are read below.
                for (int i = 0; i < rowCount + 1; i++) {
                    rows.Add(new List<Vector2d>());
                }
                // The outline and then each direct hole are passed with the grid's starting X and
                // horizontalInterval, and the returned per-row point lists replace rows.
                rows = PolylineTools.GenerateContourLines(outline, supportLine.Start.X, horizontalInterval, rows);
                foreach (List<Vector2d> hole in innerHoles) {
                    rows = PolylineTools.GenerateContourLines(hole, supportLine.Start.X, horizontalInterval, rows);
                }
                for (int row = 0; row < rowCount; row++) {
                    // Points sorted by Y are paired 0-1, 2-3 and so on as filled spans; for Y
                    // values 1, 2, 3, 4 the spans are 1 to 2 and 3 to 4, and with an odd count the
                    // last point stays unpaired.
                    List<Vector2d> points = rows[row].OrderBy(p => p.Y).ToList();
                    if (points.Count > 1) {
                        for (int j = 0; j < points.Count - 1; j++) {
                            if (j % 2 == 0) {
                                Vector2d start = points[j];
                                Vector2d end = points[j + 1];
                                // Both ends use the Elevation of the first polygon in a as Z.
                                Vector32 from = CoreExtensions.ToFloat(new Point3D(start.X, start.Y, a[0].Elevation));
                                Vector32 to = CoreExtensions.ToFloat(new Point3D(end.X, end.Y, a[0].Elevation));
                                PointPair3 segment = new PointPair3(from, to);
                                // The counter is stored in the column of layer d.
                                int layerIndex = d;
                                ScanlineData scanline = supportLine.Segments[row];
                                for (int l = 0; l < scanline.YPositions.Count; l++) {
                                    if (segment.IntersectsY(scanline.YPositions[l])) {
                                        // Calls for different layers run in parallel and update
                                        // the shared ObjectCounts arrays, so increments happen
                                        // under lockObject; a grid point gains one count per span
                                        // it lies in.
                                        lock (lockObject) {
                                            scanline.ObjectCounts[l, layerIndex]++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Returns the holes whose first vertex the outline classifies as 'i', leaving out any hole
    /// whose second vertex lies inside another outline that itself starts inside this outline. Each
    /// hole must therefore have at least two vertices.
    /// </summary>
    private List<List<Vector2d>> GetDirectHoles(List<Vector2d> a, List<List<Vector2d>> d, List<List<Vector2d>> o) {
        List<List<Vector2d>> result = new List<List<Vector2d>>();
        foreach (List<Vector2d> hole in o) {
            if (GeometryHelpers.ClassifyPointInPolygon(a, hole[0]) != 'i') { continue; }
            bool nested = false;
            foreach (List<Vector2d> outline in d) {
                if (outline != a && GeometryHelpers.ClassifyPointWinding(outline, hole[1]) == Containment.Inside && GeometryHelpers.ClassifyPointWinding(a, outline[0]) == Containment.Inside) {
                    nested = true;
                }
            }
            if (!nested) {
                result.Add(hole);
            }
        }
        return result;
    }
    /// <summary>
    /// Runs per layer d after OnComplete. For every object with hole-flagged polygons on this layer
    /// it adds a dot polygon at each grid point whose SupportDepths and ObjectCounts cells for
    /// layer d are both nonzero.
    /// </summary>
    public override void AppendSegments(List<Polygon> a, int d, List<Layer> o) {
        if (!supportEnabled) { return; }
        List<Polygon> whatever;
        Stopwatch stopwatch = StartTimer();
        this.GroupByGuid(a);
        List<Polygon> list = new List<Polygon>();
        foreach (SupportLine supportLayerContainer in this.supportLines) {
            // Only IsHole polygons of this object count; an object without any on this layer gets
            // no dots here.
            var lines = a.Where(a => a.Id == supportLayerContainer.Id && a.IsHole).ToList();
            whatever = lines;
            if (whatever.Count == 0) { continue; }
            int objectid = lines[0].Priority;
            // Elevation, parent Id and padding are copied from the object's first matching
            // polygon.
            double num = lines[0].Elevation;
            Guid fromexternal = lines[0].GetParentId();
            float num2 = lines[0].GetPadding();
            int num3 = 0;
            foreach (ScanlineData supportPolygon in supportLayerContainer.Segments) {
                // loops over points on the layer
                for (int j = 0; j < supportPolygon.YPositions.Count; j++) {
                    if (supportPolygon.SupportDepths[j, d] != 0 && supportPolygon.ObjectCounts[j, d] != 0) { //if alpha value is not 0 this tells where a texture has to be placed for this layer
                        // generate the actual path for this point
                        double num4 = supportPolygon.YPositions[j];
                        // y holds the column's X and num4 the row's Y, so Vector2d(y, num4) below
                        // is (X, Y).
                        double y = supportPolygon.X;
                        int num5 = supportPolygon.SupportDepths[j, d];
                        List<Vector2d> list2 = new List<Vector2d>(this.dotShape.Count);
                        // The value in SupportDepths is the support depth and is at least 1 here. A depth
                        // below alphaCount picks textures[depth - 1], which is scaled by depth /
                        // alphaCount. For example, with alphaCount 40 and depth 10 the dot is
                        // drawn at 0.25 of full size. Any deeper value uses the full dotShape.
                        if (num5 < alphaCount) { // scaled textures
                            for (int j2 = 0; j2 < this.dotShape.Count; j2++) {
                                // Depths 1 to alphaCount - 1 reach indexes 0 to alphaCount - 2, so
                                // the unscaled last texture is never used; full-size dots come
                                // from dotShape in the other branch.
                                list2.Add(this.textures[num5 - 1][j2] + new Vector2d(y, num4));
                            }
                        } else { // last texture
                            for (int k = 0; k < this.dotShape.Count; k++) {
                                list2.Add(this.dotShape[k] + new Vector2d(y, num4)); //DOT center pos
                            }
                        }
                        // The dot is offset to (X, YPositions[j]). It takes its Z value and its
                        // remaining properties from the first matching polygon of the same object
                        // on this layer.
                        Polygon polygon = new Polygon(list2, num, whatever[0].WalkIndex, false,
                            d, true, supportLayerContainer.Id, fromexternal, num2);
                        // New dots are kept in list and added to a after the loop, so the
                        // per-object lookups over a see only this layer's original polygons.
                        list.Add(polygon);
                    }
                }
                num3++;
            }
        }
        a.AddRange(list);
        StopTimer(stopwatch);
        // Aggressive cleanup collects garbage every 10th layer index and Default every 50th; layer
        // 0 triggers it in both modes.
        if ((PrintSession.GetAppSettings().SliceMemoryCleanUp == MiteZa.fsettings.SliceMemoryCleanUp.Aggressive && d % 10 == 0) || (PrintSession.GetAppSettings().SliceMemoryCleanUp == MiteZa.fsettings.SliceMemoryCleanUp.Default && d % 50 == 0)) {
            MemoryCleaner.CollectGarbage();
        }
    }


    #endregion
}
