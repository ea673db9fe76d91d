/*
 * Holds a part outline as float vertices plus hole rings, and turns it into an integer working
 * contour scaled by Resolution that can be offset, simplified, triangulated, then moved, rotated
 * and restored during placement. Rebuild creates the working arrays (WorkVertices, EdgeMin,
 * EdgeMax, BasePoints); RestoreBase and UpdateAngles do nothing until it has run. Every change to
 * WorkVertices is followed by RecalcContourMinMax, which keeps the bounds, extreme points and
 * per-edge boxes in step. InsertPoint records positions so that RemoveInsertedPoints can take the
 * added points out again. Angles collects candidate rotation values, either from an explicit list
 * or from hull edges. Save and Load persist only the title and color.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SkiaSharp;

sealed class Polygon2
{
    public Guid Id;
    public Guid? ParentId;
    public bool IsClosed;
    public float LineWidth, Tolerance;
    public BoundingBox3 Anchor;

    public Vector2[] Vertices;
    public List<Vector2[]> Holes;          // Additional holes

    public bool HasHoles;
    public string? Title;   // Display name
    public long Resolution;

    public SKColor Color; // Contour color
    public double Rotation;
    private bool isBuilt;
    public double OutlineRotation;

    /// <summary>
    /// Working integer contour that placement mutates; BasePoints is the as-built snapshot that
    /// RestoreBase copies back.
    /// </summary>
    public LongPoint[] WorkVertices;
    /// <summary>
    /// Per-edge bounding boxes, where edge i runs from vertex i to vertex i+1 and the last edge
    /// wraps to vertex 0. They must match WorkVertices in length, because RecalcContourMinMax
    /// indexes all of these arrays together.
    /// </summary>
    public LongPoint[] EdgeMax;
    public LongPoint[] EdgeMin;
    public LongPoint[] BasePoints;
    public LongPoint[] FirstPolyPoints => WorkVertices;

    public long SignedArea;
    public long BoundingArea;
    public LongPoint MinCorner;
    public LongPoint MaxCorner;
    public LongPoint LeftPoint, RightPoint, TopPoint, BottomPoint;

    /// <summary>
    /// Positions of points added by InsertPoint, in insertion order. Null means no points have been
    /// inserted.
    /// </summary>
    private List<int> insertedIndexes;

    /// <summary>
    /// Segments produced by the triangulation in Rebuild.
    /// </summary>
    public List<IntVector3> Segments;
    private bool isConvexComputed;
    private bool isConvex;

    /// <summary>
    /// Extra distance added to the offset in Rebuild. Only the contour constructor sets it, so
    /// other instances use zero.
    /// </summary>
    private float offsetExtra;

    public PartState Kind = PartState.Normal;
    public LongPoint Translation = new LongPoint(0, 0);
    /// <summary>
    /// Smallest absolute hole area seen in Rebuild. It starts at float.MaxValue so that the first
    /// hole always replaces it.
    /// </summary>
    public float MinGap = float.MaxValue;
    public List<double> Angles = new List<double>();
    /// <summary>
    /// Rebuild keeps simplifying while any path has more vertices than this.
    /// </summary>
    private int maxVertexCount = 20;

    #region Constructors

    /// <summary>
    /// The working arrays are duplicated with ToArray, so moving the copy leaves the source alone.
    /// Vertices, Holes, Segments and Angles are shared references. The source must already be
    /// built, because ToArray on a null array throws. Fields not assigned here keep their
    /// initializers, for example a zero Translation.
    /// </summary>
    public Polygon2(Polygon2 copyRpr)
    {
        this.Id = copyRpr.Id;
        this.Vertices = copyRpr.Vertices;
        this.Holes = copyRpr.Holes;
        this.HasHoles = copyRpr.HasHoles;
        this.Title = copyRpr.Title;
        this.Resolution = copyRpr.Resolution;
        this.Color = copyRpr.Color;
        this.Kind = copyRpr.Kind;
        this.Rotation = copyRpr.Rotation;
        this.isBuilt = copyRpr.isBuilt;
        this.WorkVertices = copyRpr.WorkVertices.ToArray();
        this.EdgeMin = copyRpr.EdgeMin.ToArray();
        this.EdgeMax = copyRpr.EdgeMax.ToArray();
        this.BasePoints = copyRpr.BasePoints.ToArray();
        this.SignedArea = copyRpr.SignedArea;
        this.MinCorner = copyRpr.MinCorner;
        this.MaxCorner = copyRpr.MaxCorner;
        this.TopPoint = copyRpr.TopPoint;
        this.BottomPoint = copyRpr.BottomPoint;
        this.RightPoint = copyRpr.RightPoint;
        this.LeftPoint = copyRpr.LeftPoint;
        this.insertedIndexes = null;
        this.Segments = copyRpr.Segments;
        this.isConvex = copyRpr.isConvex;
        this.isConvexComputed = copyRpr.isConvexComputed;
        this.Angles = copyRpr.Angles;
    }

    /// <summary>
    /// Copies the contour and holes into new arrays. The working arrays stay null until Rebuild
    /// runs.
    /// </summary>
    public Polygon2(List<Vector2> contour, string name, float g, SKColor color, List<Vector2[]> addI = null)
    {
        this.Id = Guid.NewGuid();
        this.Title = name;
        this.Color = color;
        this.Angles = new List<double>();
        this.offsetExtra = g;
        SetContour(contour, addI);
    }

    /// <summary>
    /// Sets only Resolution and Id, so Vertices and Holes are null until they are set elsewhere.
    /// </summary>
    public Polygon2(long level)
    {
        this.Resolution = level;
        this.Id = Guid.NewGuid();
    }
    #endregion

    public LongPoint GetCenter()
    {
        // Integer division truncates, so MinCorner 0 and MaxCorner 5 give 2.
        return new LongPoint((MinCorner.X + MaxCorner.X) / 2, (MinCorner.Y + MaxCorner.Y) / 2);
    }

    public LongPoint GetSize()
    {
        return new LongPoint(MaxCorner.X - MinCorner.X, MaxCorner.Y - MinCorner.Y);
    }

    /// <summary>
    /// The result is cached until Rebuild clears the flag. Rotate, InsertPoint and Reverse do not
    /// reset the cache.
    /// </summary>
    public bool IsConvex()
    {
        if (isConvexComputed == false)
        {
            isConvex = PolygonMath.IsConvex(WorkVertices);
            isConvexComputed = true;
        }
        return isConvex;
    }

    private void SetContour(List<Vector2> cont, List<Vector2[]> holes)
    {
        this.Vertices = new Vector2[cont.Count];

        for (int i = 0; i < cont.Count; i++)
        {
            this.Vertices[i].VectorX = cont[i].VectorX;
            this.Vertices[i].VectorY = cont[i].VectorY;
        }

        // Holes is always a non-null list after this, even when no holes are passed.
        Holes = new List<Vector2[]>();

        if (holes != null)
        {
            foreach (var hh in holes)
            {
                var h1 = new Vector2[hh.Length];

                for (int j = 0; j < hh.Length; j++)
                {
                    h1[j].VectorX = hh[j].VectorX;
                    h1[j].VectorY = hh[j].VectorY;
                }

                Holes.Add(h1);
            }
        }
    }

    /// <summary>
    /// Returns the outer ring first, then each hole in order. It works from the float Vertices and
    /// Holes, not from WorkVertices, and applies OutlineRotation and Translation.
    /// </summary>
    public List<Vector2[]> GetOutlines()
    {
        Vector2[] h1 = null;

        var res = new List<Vector2[]>();
        res.Add(ToOutline(this.Vertices));

        foreach (var hh in this.Holes)
        {
            h1 = hh;
            res.Add(ToOutline(h1));
        }

        return res;
    }

    private Vector2[] ToOutline(Vector2[] xd)
    {
        // Scales to integer coordinates, rotates by OutlineRotation, shifts by Translation, then
        // scales back by the same Resolution.
        var pContourMM = PolygonMath.FromFloatPoints(xd, this.Resolution, false, 0);

        PolygonMath.RotateVertices(pContourMM, this.OutlineRotation);

        PolygonMath.OffsetAll(pContourMM, ref this.Translation);
        return PolygonMath.ToFloatPoints(pContourMM, this.Resolution);
    }

    public void Rebuild(long resolution, double offset, bool useHoles, bool convexHull, bool invert)
    {
        SheetNester.BeginStage(ProtocolCommandCode.Contour);
        this.Resolution = resolution;
        this.Rotation = offset;

        // Length of the longest ring, which drives the simplification loop below.
        int maxLength = this.Vertices.Length;
        var outer = PolygonMath.FromFloatPoints(this.Vertices, resolution, false, 0);

        // The contour is about to change, so the cached convexity is cleared unless the hull
        // result sets it again.
        this.isConvexComputed = false;
        if (convexHull)
        {
            outer = PolygonMath.ConvexHull(outer);
            this.isConvexComputed = true;
            this.isConvex = true;
        }

        var holes = new List<LongPoint[]>();

        // Holes are used only when requested and not in hull mode. In hull mode the holes list
        // stays empty.
        if (this.Holes.Count > 0 && useHoles)
        {
            if (convexHull == false)
            {
                this.HasHoles = true;
                foreach (var hole in this.Holes)
                {
                    var points = PolygonMath.FromFloatPoints(hole, resolution, false, 0);
                    float area = Math.Abs(GeometryHelpers.ComputeArea(hole));
                    if (area < this.MinGap)
                        this.MinGap = area;

                    holes.Add(points);
                    maxLength = Math.Max(hole.Length, maxLength);
                }
            }
        }

        // The outer ring goes first and the holes follow, so everything is offset in one call.
        var paths = new List<LongPoint[]>();
        paths.Add(outer);
        paths.AddRange(holes);

        if (invert == false)
        {
            if (convexHull)
            {
                // Hull mode offsets only for a positive offset and takes the first returned path
                // as the new outer ring.
                if (offset > 0)
                    outer = PolygonMath.OffsetPaths(paths, offset + this.offsetExtra, resolution)[0];
            }
            else
            {
                // Tolerance is at least 0.5. Offset 0.2 with extra 0.1 gives 0.5; offset 2 with
                // extra 0 gives 2.
                float simplify = (float)Math.Max(offset + this.offsetExtra, 0.5);
                var result = paths;

                // Runs at least once and repeats while the longest result exceeds maxVertexCount,
                // raising the tolerance by 0.1 each pass. Every pass starts again from the
                // original paths, not from the previous result.
                for (int pass = 0; maxLength > this.maxVertexCount || pass == 0; pass++)
                {
                    result = OffsetAndSimplify(paths, (float)offset + this.offsetExtra, simplify, ref maxLength);
                    simplify += 0.1f;
                }

                holes.Clear();
                foreach (var path in result)
                {
                    // Orientation sorts the results: counterclockwise paths are treated as the
                    // outer ring, and if several qualify, the last one wins. All others become
                    // holes.
                    if (PolygonMath.IsCounterClockwise(path))
                        outer = path;
                    else
                        holes.Add(path);
                }

                // Drops every hole that has any edge crossing an edge of the outer ring. Both
                // rings wrap through the modulo so their closing edges are tested too.
                var kept = new List<LongPoint[]>();
                foreach (var hole in holes)
                {
                    var flags = default(ValidationFlags);
                    bool crosses = false;

                    for (int i = 0; i < outer.Length; i++)
                    {
                        int i2 = (i + 1) % outer.Length;
                        for (int j = 0; j < hole.Length; j++)
                        {
                            int j2 = (j + 1) % hole.Length;
                            if (PolygonMath.ComputeSegmentIntersection(ref flags, ref outer[i], ref outer[i2], ref hole[j], ref hole[j2]))
                                crosses = true;
                        }
                    }

                    if (crosses == false)
                        kept.Add(hole);
                }
                holes = kept;
            }
        }
        else
        {
            // Inverted mode: the part's own outline, reversed in place, becomes a hole inside a
            // rectangle that reaches twice the outline's size past each side. Bounds 0..10 give a
            // rectangle from -20 to 30.
            this.Kind = PartState.Inverted;
            var inner = outer;
            PolygonMath.ReverseVertices(inner);
            holes.Add(inner);

            PolygonMath.GetBounds(inner, out var min, out var max);
            var size = max - min;
            int margin = 2;

            outer = new LongPoint[4];
            outer[0] = new LongPoint(min.X - margin * size.X, min.Y - margin * size.Y);
            outer[1] = new LongPoint(max.X + margin * size.X, min.Y - margin * size.Y);
            outer[2] = new LongPoint(max.X + margin * size.X, max.Y + margin * size.Y);
            outer[3] = new LongPoint(min.X - margin * size.X, max.Y + margin * size.Y);
        }

        // Triangulation replaces outer with its point set, so the working contour holds the
        // triangulation points.
        var triangulation = DelaunayTriangulator.Triangulate(outer, holes);
        outer = triangulation.Points;
        this.Segments = triangulation.Segments;

        // EdgeMax and EdgeMin are allocated at the same length before RecalcContourMinMax fills
        // them.
        this.WorkVertices = new LongPoint[outer.Length];
        this.EdgeMax = new LongPoint[outer.Length];
        this.EdgeMin = new LongPoint[outer.Length];
        this.BasePoints = new LongPoint[outer.Length];

        // BasePoints keeps a separate copy of the built points, which RestoreBase copies back
        // later.
        for (int i = 0; i < outer.Length; i++)
        {
            this.WorkVertices[i].X = outer[i].X;
            this.WorkVertices[i].Y = outer[i].Y;
            this.BasePoints[i].X = outer[i].X;
            this.BasePoints[i].Y = outer[i].Y;
        }

        RecalcContourMinMax();
        this.SignedArea = PolygonMath.SignedArea(this.WorkVertices);
        this.BoundingArea = GetSize().X * GetSize().Y;
        // Lets RestoreBase and UpdateAngles act from now on.
        this.isBuilt = true;

        SheetNester.EndStage(ProtocolCommandCode.Contour);
    }

    /// <summary>
    /// Resets maxLength to the longest simplified path. An offset smaller than the tolerance is
    /// raised to the tolerance.
    /// </summary>
    private List<LongPoint[]> OffsetAndSimplify(List<LongPoint[]> paths, float offset, float tolerance, ref int maxLength)
    {
        maxLength = 0;
        if (offset < tolerance)
            offset = tolerance;

        var offsetPaths = PolygonMath.OffsetPaths(paths, offset, this.Resolution);
        var result = new List<LongPoint[]>();

        foreach (var path in offsetPaths)
        {
            // The tolerance is scaled into integer units: 0.5 at Resolution 1000 becomes 500.
            var simplified = PolygonMath.SimplifyArray(path, tolerance * this.Resolution);
            result.Add(simplified);
            maxLength = Math.Max(simplified.Length, maxLength);
        }

        return result;
    }

    public void ResetAngles()
    {
        Angles.Clear();
        RestoreBase();
    }

    /// <summary>
    /// Does nothing before Rebuild. A non-empty list replaces Angles outright. Otherwise, when
    /// line_num is above 1, hull-edge angles are added and then evenly spaced values up to 300 fill
    /// the gap.
    /// </summary>
    public void UpdateAngles(int line_num, LongPoint v, List<float> list)
    {
        float p;

        if (isBuilt == false)
            return;

        if (list != null && list.Count > 0)
        {
            this.Angles.Clear();
            foreach (float d in list)
            {
                p = d;

                this.Angles.Add(p);
            }

            return;
        }

        if (line_num <= 1) return;

        AddToLines(line_num, v);
        var qq = (line_num - this.Angles.Count);
        if (qq > 0)
        {
            // 300 / qq is integer division: qq 3 gives steps 100, 200 and 300, while qq 7 gives a
            // step of 42.
            double d1 = 300 / qq;

            for (double d = d1; d <= 300; d += d1)
                CoreExtensions.AddIfMissing(this.Angles, d);
        }
    }

    /// <summary>
    /// Looks at each convex hull edge that is also an edge of the working contour, in the same
    /// direction. It measures that edge's angle relative to v in whole degrees and keeps one entry
    /// per angle, with the squared length in X. Then it adds up to line_num angles, longest edges
    /// first, without checking what Angles already holds.
    /// </summary>
    private void AddToLines(int line_num, LongPoint v)
    {
        var pOriginalMergedConts = PolygonMath.ConvexHull(this.WorkVertices);
        int i, j;

        var ww = Math.Atan2(v.Y, v.X);
        // Both directions are folded into the range 0 to π before subtracting. With v = (1,0) and
        // edge (0,5), the difference is -π/2, which wraps to 3π/2, giving 270.
        if (ww < 0) ww += Math.PI;

        var res = new List<LongPoint>();

        for (i = 0; i < pOriginalMergedConts.Length; i++)
        {
            var i2 = (i + 1) % pOriginalMergedConts.Length;

            for (j = 0; j < WorkVertices.Length; j++)
            {
                var j2 = (j + 1) % WorkVertices.Length;
                if (WorkVertices[j].Equals(pOriginalMergedConts[i]) && WorkVertices[j2].Equals(pOriginalMergedConts[i2]))
                {
                    long line_angle;

                    var v2 = pOriginalMergedConts[i2] - pOriginalMergedConts[i];

                    var r = Math.Atan2(v2.Y, v2.X);
                    if (r < 0) r += Math.PI;
                    var dif = ww - r;

                    if (dif < 0)
                        dif += Math.PI * 2;

                    line_angle = (long)(dif * 180 / Math.PI); // From 0 to 360

                    var lin_th = res.Count(e => e.Y == line_angle);
                    if (lin_th == 0)
                    {
                        res.Add(new LongPoint(v2.SquaredLength(), line_angle));
                    }
                }
            }
        }

        int cou = 0;
        foreach (var c in res.OrderByDescending(r => r.X))
        {
            Angles.Add(c.Y);
            cou++;
            if (cou == line_num) break;
        }
    }

    /// <summary>
    /// Skips duplicates and keeps the list sorted. It assigns a new list, so any instance that
    /// shares the old Angles list stops seeing changes.
    /// </summary>
    public void AddAngle(double res)
    {
        if (Angles.Contains(res)) return;

        Angles.Add(res);

        Angles = this.Angles.OrderBy(f => f).ToList();
    }

    public void Reverse()
    {
        // Reverses the working vertices in place and recomputes the bounds.
        PolygonMath.ReverseVertices(WorkVertices);

        Vertices.Reverse();

        RecalcContourMinMax();
    }

    /// <summary>
    /// Layout is a length-prefixed UTF-8 title followed by the color as a uint. Title must not be
    /// null. Disposing the writer also closes the stream.
    /// </summary>
    public void Save(Stream stream)
    {
        byte[] strBytes;

        BinaryWriter iof = new BinaryWriter(stream);
        try
        {
            strBytes = Encoding.UTF8.GetBytes(Title);
            iof.Write(strBytes.Length);
            iof.Write(strBytes);
            iof.Write((uint)Color);
        }
        finally
        {
            ((IDisposable)iof).Dispose();
        }
    }

    /// <summary>
    /// Reads fields in the same order Save writes them. The stream is closed when the reader is
    /// disposed.
    /// </summary>
    public void Load(Stream stream)
    {
        int plen;
        byte[] strBytes;

        BinaryReader iof = new BinaryReader(stream);
        try
        {
            plen = iof.ReadInt32();
            strBytes = iof.ReadBytes(plen);
            Title = Encoding.UTF8.GetString(strBytes);
            Color = new SKColor(iof.ReadUInt32());
        }
        finally
        {
            ((IDisposable)iof).Dispose();
        }
    }

    /// <summary>
    /// Inserts new_start right after index i and records i + 1 as its position. With 4 vertices and
    /// i = 2 the result is v0, v1, v2, new, v3, and 3 is recorded.
    /// </summary>
    public void InsertPoint(ref LongPoint new_start, int i)
    {
        if (i < 0 || i > WorkVertices.Length - 1) throw new ArgumentException(StringPool.GetString(313762969));

        if (insertedIndexes == null)
            insertedIndexes = new List<int>(WorkVertices.Length * 2);

        insertedIndexes.Add(i + 1);

        var new_array = new LongPoint[WorkVertices.Length + 1];

        // The edge arrays are resized to the new length before RecalcContourMinMax fills them.
        EdgeMin = new LongPoint[new_array.Length];
        EdgeMax = new LongPoint[new_array.Length];

        int j = 0;
        for (int k = 0; k < WorkVertices.Length; k++)
        {
            new_array[j] = WorkVertices[k];
            j++;
            if (k == i)
            {
                new_array[j] = new_start;
                j++;
            }
        }

        WorkVertices = new_array;
        RecalcContourMinMax();
    }

    public void RemoveInsertedPoints()
    {
        if (insertedIndexes == null) return;

        var live = WorkVertices.ToList();
        // Each recorded position refers to the array as it was at that insertion, so removal runs
        // from the last record back to the first. Records 3 then 1 remove index 1 first, then
        // index 3.
        for (int i = insertedIndexes.Count - 1; i >= 0; i--)
        {
            live.RemoveAt(insertedIndexes[i]);
        }

        WorkVertices = live.ToArray();
        EdgeMax = new LongPoint[WorkVertices.Length];
        EdgeMin = new LongPoint[WorkVertices.Length];
        RecalcContourMinMax();

        insertedIndexes = null;
    }

    /// <summary>
    /// Shifts vertices, edge boxes, bounds and extreme points by the same delta instead of
    /// recomputing them. BasePoints stays unchanged, so RestoreBase undoes the shift.
    /// </summary>
    public void ApplyOffset(ref LongPoint delta)
    {
        for (int i = 0; i < WorkVertices.Length; i++)
        {
            LongPoint.AddTo(ref WorkVertices[i], ref delta);
            LongPoint.AddTo(ref EdgeMax[i], ref delta);
            LongPoint.AddTo(ref EdgeMin[i], ref delta);
        }

        LongPoint.AddTo(ref MinCorner, ref delta);
        LongPoint.AddTo(ref MaxCorner, ref delta);
        LongPoint.AddTo(ref BottomPoint, ref delta);
        LongPoint.AddTo(ref LeftPoint, ref delta);
        LongPoint.AddTo(ref RightPoint, ref delta);
        LongPoint.AddTo(ref TopPoint, ref delta);
    }

    /// <summary>
    /// Rotates only the working vertices and recomputes the bounds. BasePoints keeps the built
    /// orientation.
    /// </summary>
    public void Rotate(double lev)
    {
        PolygonMath.RotateVertices(this.WorkVertices, lev);

        RecalcContourMinMax();
    }

    public void RestoreBase()
    {
        if (isBuilt == false) return;
        for (int i = 0; i < this.WorkVertices.Length; i++)
        {
            this.WorkVertices[i].X = this.BasePoints[i].X;
            this.WorkVertices[i].Y = this.BasePoints[i].Y;
        }
        RecalcContourMinMax();
    }

    /// <summary>
    /// Starts from extreme sentinels so the first vertex replaces each one. An empty contour leaves
    /// the sentinels in place.
    /// </summary>
    private void RecalcContourMinMax()
    {
        this.MinCorner = new LongPoint(long.MaxValue, long.MaxValue);
        this.MaxCorner = new LongPoint(long.MinValue, long.MinValue);
        BottomPoint = new LongPoint(long.MaxValue, long.MaxValue);
        TopPoint = new LongPoint(long.MinValue, long.MinValue);
        LeftPoint = new LongPoint(long.MaxValue, long.MinValue);
        RightPoint = new LongPoint(long.MinValue, long.MaxValue);

        for (int i = 0; i < this.WorkVertices.Length; i++)
        {
            if (this.WorkVertices[i].X > this.MaxCorner.X) this.MaxCorner.X = this.WorkVertices[i].X;
            if (this.WorkVertices[i].Y > this.MaxCorner.Y) this.MaxCorner.Y = this.WorkVertices[i].Y;
            if (this.WorkVertices[i].X < this.MinCorner.X) this.MinCorner.X = this.WorkVertices[i].X;
            if (this.WorkVertices[i].Y < this.MinCorner.Y) this.MinCorner.Y = this.WorkVertices[i].Y;

            // Ties are broken as follows: Top takes the rightmost of the highest, Bottom the
            // leftmost of the lowest, Left the highest of the leftmost, and Right the lowest of
            // the rightmost.
            if (this.WorkVertices[i].Y > TopPoint.Y) TopPoint = this.WorkVertices[i];
            else if (this.WorkVertices[i].Y == TopPoint.Y && this.WorkVertices[i].X > TopPoint.X) TopPoint = this.WorkVertices[i];
            if (this.WorkVertices[i].Y < BottomPoint.Y) BottomPoint = this.WorkVertices[i];
            else if (this.WorkVertices[i].Y == BottomPoint.Y && this.WorkVertices[i].X < BottomPoint.X) BottomPoint = this.WorkVertices[i];
            if (this.WorkVertices[i].X < LeftPoint.X) LeftPoint = this.WorkVertices[i];
            else if (this.WorkVertices[i].X == LeftPoint.X && this.WorkVertices[i].Y > LeftPoint.Y) LeftPoint = this.WorkVertices[i];
            if (this.WorkVertices[i].X > RightPoint.X) RightPoint = this.WorkVertices[i];
            else if (this.WorkVertices[i].X == RightPoint.X && this.WorkVertices[i].Y < RightPoint.Y) RightPoint = this.WorkVertices[i];

            int p = (i + 1) % this.WorkVertices.Length;
            this.EdgeMax[i].X = Math.Max(this.WorkVertices[i].X, this.WorkVertices[p].X);
            this.EdgeMax[i].Y = Math.Max(this.WorkVertices[i].Y, this.WorkVertices[p].Y);
            this.EdgeMin[i].X = Math.Min(this.WorkVertices[i].X, this.WorkVertices[p].X);
            this.EdgeMin[i].Y = Math.Min(this.WorkVertices[i].Y, this.WorkVertices[p].Y);
        }
    }

    public void ComputeSlopes()
    {
        double tpx;
        for (int i = 0; i < this.WorkVertices.Length; i++)
        {
            var nex = (i + 1) % this.WorkVertices.Length;
            double dx = this.WorkVertices[nex].X - this.WorkVertices[i].X;
            double dy = this.WorkVertices[nex].Y - this.WorkVertices[i].Y;

            tpx = dx / dy;
        }
    }
}
