/*
 * Builds a scene part that scatters support points over a chosen set of mesh faces and draws those
 * faces as a highlighted overlay. Draw clears the points this part owns and optionally draws hatch
 * lines along the stored contours. It then calls DispatchSampling, which picks one of six
 * strategies: random, square grid, hexagonal grid, concentric circles, image skeleton or repeated
 * contour insets. Each strategy turns 2D positions in projected space into depths on the face
 * plane and hands them to AddSupportPoint, which filters by minimum Z and by optional inset
 * polygons. Serialize and Deserialize must keep the same property order, and OnPrepare lazily
 * builds the render geometry shared with HitTest and GetDrawColor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FClipper2;
using MiteZa.fsettings;
using MiteZa.objects;
using SkiaSharp;
using MiteZa;

/// <summary>Critical Surfaces.</summary>
[FileType(MiteZa.io.FTypes.FCriticalSurface)]
internal sealed class PointScatterNode : Part2, IPersistable
{
    /// <summary>
    /// Distance between samples: lattice pitch for grid, hexagonal and circular sampling, ring
    /// pitch for contour offsets, and the interval along skeleton and contour polylines.
    /// </summary>
    private float spacing;
    /// <summary>
    /// Holds the region's area as set by the constructor; it is only stored and serialized here.
    /// </summary>
    private float margin;
    /// <summary>
    /// Face indices into the owning mesh's triangle list; every sampler and the overlay mesh read
    /// faces through this list.
    /// </summary>
    private List<int> sourceIndices;
    private PointSampling sampling;
    /// <summary>
    /// Closed boundary chains of the region; each edge's FirstIndex picks a vertex in the projected
    /// array when the chains are turned into polygons.
    /// </summary>
    private List<List<Edge>> contours;
    /// <summary>
    /// A nonzero value turns off the hatch outline in Draw and is passed to DispatchSampling as the
    /// inset distance for clip polygons.
    /// </summary>
    private float rotation;
    private bool showOutline = true;
    private bool isEnabled = true;
    /// <summary>
    /// Overlay geometry is built on the first OnPrepare, so it starts empty; each clone gets its
    /// own instance.
    /// </summary>
    private BufferedMesh renderMesh = new BufferedMesh(0.01f, StringPool.GetString(313572183));

    public PointScatterNode()
    {
    }

    public PointScatterNode(string name, float spacing, in FoldableMesh.RegionInfo region, PointSampling sampling, StlModel model, float rotation, bool showOutline, bool isEnabled = true)
        : base(name, SKColors.Salmon, model)
    {
        // The face list is taken from the region before the contours are grouped, and the contours
        // list is created empty first because GroupChains fills the list it is given.
        SetSourceIndices(region.GetFaces());
        SetSpacing(spacing);
        SetMargin(region.Area);
        SetSampling(sampling);
        SetShowOutline(showOutline);
        SetRotation(rotation);
        SetIsEnabled(isEnabled);
        SetContours(new List<List<Edge>>());
        GroupChains(region.GetEdges().ToList(), GetContours());
    }

    public float GetSpacing()
    {
        return spacing;
    }

    public void SetSpacing(float b)
    {
        spacing = b;
    }

    public float GetMargin()
    {
        return margin;
    }

    public void SetMargin(float b)
    {
        margin = b;
    }

    public List<int> GetSourceIndices()
    {
        return sourceIndices;
    }

    public void SetSourceIndices(List<int> b)
    {
        sourceIndices = b;
    }

    public PointSampling GetSampling()
    {
        return sampling;
    }

    public void SetSampling(PointSampling b)
    {
        sampling = b;
    }

    public List<List<Edge>> GetContours()
    {
        return contours;
    }

    public void SetContours(List<List<Edge>> b)
    {
        contours = b;
    }

    public float GetRotation()
    {
        return rotation;
    }

    public void SetRotation(float b)
    {
        rotation = b;
    }

    public bool GetShowOutline()
    {
        return showOutline;
    }

    public void SetShowOutline(bool b)
    {
        showOutline = b;
    }

    public bool GetIsEnabled()
    {
        return isEnabled;
    }

    public void SetIsEnabled(bool b)
    {
        isEnabled = b;
    }

    /// <summary>
    /// Must equal the number of values Serialize writes after ApplyDepth; there are eight writes.
    /// </summary>
    public short PropertyCount => 8;

    public void Serialize(DataWriter b)
    {
        if (!TypeRegistry.IsValidating)
        {
            // Base properties are written only outside validation, so a validating pass writes
            // just this type's own values.
            base.WriteProperties(b);
        }

        TypeRegistry.ApplyDepth(b, PropertyCount);
        b.Write(GetSpacing());
        b.Write(GetMargin());
        b.Write(GetSourceIndices());
        // The sampling enum is stored as its integer value and cast back in Deserialize.
        b.Write((int)GetSampling());
        b.Write(GetContours());
        b.Write(GetRotation());
        b.Write(GetShowOutline());
        b.Write(GetIsEnabled());
    }

    public void Deserialize(ISettingsReader b)
    {
        if (!TypeRegistry.IsValidating)
        {
            base.ReadProperties(b);
        }

        // Reads must follow the same order as the writes in Serialize.
        TypeRegistry.LoadDepth(b);
        SetSpacing(b.GetFloat());
        SetMargin(b.GetFloat());
        SetSourceIndices(b.GetIntList());
        SetSampling((PointSampling)b.GetInt());
        SetContours(b.GetLayerGroups());

        // When NestingDepth is zero the last three values are not read, so rotation, showOutline
        // and isEnabled keep whatever the object already held (the field defaults are 0, true and
        // true on a new instance).
        if (TypeRegistry.NestingDepth == 0)
        {
            return;
        }

        SetRotation(b.GetFloat());
        SetShowOutline(b.GetBool());
        SetIsEnabled(b.GetBool());
    }

    public override Part2 CloneWith(StlModel b)
    {
        // MemberwiseClone copies field references, so the lists below are replaced with copies and
        // the clone gets a new render mesh; without this, edits on the clone would change the
        // original's faces and contours.
        var clipperObject = (PointScatterNode)MemberwiseClone();

        clipperObject.Style = b;
        clipperObject.SetSourceIndices(GetSourceIndices().ToList());
        clipperObject.renderMesh = new BufferedMesh(0.01f, StringPool.GetString(313572146));

        // A null contour list on this instance is replaced with an empty one before copying, so
        // the loop below never iterates null.
        if (GetContours() == null)
        {
            SetContours(new List<List<Edge>>());
        }

        clipperObject.SetContours(new List<List<Edge>>());

        foreach (var cl in GetContours())
        {
            // Each chain is copied with ToList, so the clone's chains are separate lists holding
            // the same edge values.
            clipperObject.GetContours().Add(cl.ToList());
        }

        return clipperObject;
    }

    public override void Draw(FoldableMesh mesh, List<SupportPoint> points, float minZ, float lineWidth, bool highlight,
        float scale, bool clip, float offset, Vector32[] projected,
        Vector32[] normals, float[] depths = null,
        bool[] bBackfaceCull = null)
    {
        // Runs before any point is appended, so nothing it removes can be one of the points this
        // pass adds.
        RemoveOwnedItems(points);

        // Hatch lines along the outline are drawn only when rotation is exactly zero and the
        // outline is switched on.
        if (GetRotation() == 0f && GetShowOutline())
        {
            foreach (var cl in GetContours())
            {
                PolylineTools.GenerateHatchLines(Style, mesh, GetId(), GetIsEnabled(), points, cl, projected, normals,
                    clip, GetSpacing(), minZ, 0f, lineWidth);
            }
        }

        // The rotation value goes into the mmSampleFootprint parameter, so a positive rotation
        // also enables inset clip polygons.
        DispatchSampling(GetIsEnabled(), Style, this, mesh, points, GetSourceIndices(), GetSpacing(), minZ, projected,
            normals, GetRotation());
    }

    public static void DispatchSampling(bool cap, StlModel fstl, PointScatterNode node, FoldableMesh mesh, List<SupportPoint> points,
        List<int> faces, float spacing, float minZ, Vector32[] projected, Vector32[] normals, float mmSampleFootprint)
    {
        // Bounds are taken over the given faces in projected space; if even the highest point lies
        // below minZ, every candidate would fail the depth test, so nothing is sampled.
        var bounds = mesh.ComputeBoundsOf(faces, projected);

        if (bounds.GetMax().Z < minZ)
        {
            return;
        }

        List<List<Vector2>> holesPolyS = new List<List<Vector2>>();

        if (mmSampleFootprint > 0f)
        {
            // With a positive inset, an empty result means the contours vanished after shrinking,
            // and sampling stops with no points added.
            holesPolyS = BuildClipPolygons(projected, node, mmSampleFootprint);

            if (holesPolyS.Count == 0)
            {
                return;
            }
        }

        // A sampling value with no matching case falls through and adds nothing.
        switch (node.GetSampling())
        {
            case PointSampling.Random:
                SampleRandom(cap, fstl, node, mesh, points, bounds, projected, normals, faces, spacing, minZ, holesPolyS);
                break;
            case PointSampling.Grid:
                SampleGrid(cap, fstl, node, mesh, points, bounds, projected, normals, faces, spacing, minZ, holesPolyS);
                break;
            case PointSampling.Hexagonal:
                SampleHexagonal(cap, fstl, node, mesh, points, bounds, projected, normals, faces, spacing, minZ, holesPolyS);
                break;
            case PointSampling.Circle:
                SampleCircular(cap, fstl, node, mesh, points, bounds, projected, normals, faces, spacing, minZ, holesPolyS);
                break;
            case PointSampling.Skeleton:
                SampleSkeleton(cap, fstl, node, mesh, points, bounds, projected, normals, faces, spacing, minZ, holesPolyS);
                break;
            case PointSampling.ContourOffsets:
                SampleContourOffsets(cap, fstl, node, mesh, points, bounds, projected, normals, faces, spacing, minZ, holesPolyS);
                break;
        }
    }

    /// <summary>
    /// Turns each contour into a 2D polygon from projected vertices, orients the largest as the
    /// outer boundary and the rest as holes, then shrinks all of them by val in one offset call.
    /// </summary>
    private static List<List<Vector2>> BuildClipPolygons(Vector32[] c, PointScatterNode node, float val)
    {
        var holesPolyS = new List<List<Vector2>>();

        foreach (var poly in node.GetContours())
        {
            var holePoly = new List<Vector2>(poly.Count);

            foreach (var edge in poly)
            {
                holePoly.Add(c[edge.FirstIndex].ToVector2());
            }

            holesPolyS.Add(holePoly);
        }

        // Sorting by absolute signed area puts the largest polygon first; it is treated as the
        // outer boundary regardless of where it sat in the contour list.
        holesPolyS = holesPolyS.OrderByDescending(static a => Math.Abs(GeometryHelpers.ComputeSignedArea(a))).ToList();

        for (var i = 0; i < holesPolyS.Count; i++)
        {
            if (i == 0)
            {
                // The outer polygon is forced counter-clockwise and every other polygon clockwise,
                // so the offset call treats the smaller ones as holes.
                if (!GeometryHelpers.IsCounterClockwise(holesPolyS[i]))
                {
                    holesPolyS[i].Reverse();
                }
            }
            else
            {
                if (GeometryHelpers.IsCounterClockwise(holesPolyS[i]))
                {
                    holesPolyS[i].Reverse();
                }
            }
        }

        // A negative delta shrinks outer boundaries and grows holes, so the result is the region
        // inset by val; polygons narrower than twice val disappear.
        return GeometryHelpers.FromPaths64Float(GeometryHelpers.InflatePaths(GeometryHelpers.ToPaths64Float(holesPolyS), -val, true));
    }

    private static void SampleRandom(bool cap, StlModel fstl, PointScatterNode node, FoldableMesh mesh, List<SupportPoint> points,
        BoundingBox3 bounds, Vector32[] projected, Vector32[] normals,
        List<int> id, float val, float minZ, List<List<Vector2>> holesPolyS)
    {
        // The point budget equals the number of spacing-sized cells in the bounding box: for a 20
        // by 10 box with spacing 2, that is 10 times 5, giving 50 random points.
        var countX = (int)((bounds.GetMax().VectorX - bounds.GetMin().VectorX) / val);
        var countY = (int)((bounds.GetMax().VectorY - bounds.GetMin().VectorY) / val);
        var hitCountMax = countX * countY;

        // Despite the name, this is the total area of all listed faces, used to normalise each
        // face's weight.
        var pointsPerArea = id.Sum(f => mesh.GetFaceArea(f));
        float[] propArea = new float[id.Count];
        float[] cdf = new float[id.Count];

        for (int i = 0; i < id.Count; i++)
        {
            var index = id[i];
            // Each face's weight is its area divided by the total area of all faces. The cumulative
            // array cdf is therefore normalised to 1.
            var triArea = mesh.GetFaceArea(index) / pointsPerArea;
            propArea[i] = triArea;

            if (i > 0)
            {
                cdf[i] = cdf[i - 1] + triArea;
            }
            else
            {
                cdf[i] = triArea;
            }
        }

        for (var i = 0; i < hitCountMax; i++)
        {
            var rndT = RandomUtil.NextUnitFloat();
            // Falls back to the last face when the random value is not below the final cumulative
            // value, for example when rounding leaves it slightly under 1.
            var assignedTriangleIndex = id.Last();

            // Scanning from the end and overwriting leaves the lowest index whose cumulative value
            // exceeds the random number. With areas 1, 1 and 2, cdf is 0.25, 0.5 and 1; a draw of
            // 0.3 picks the second face.
            for (var selIndexI = id.Count - 1; selIndexI >= 0; selIndexI--)
            {
                if (rndT < cdf[selIndexI])
                {
                    assignedTriangleIndex = id[selIndexI];
                }
            }

            var tris = mesh.GetFaceVertices(assignedTriangleIndex);

            var a1 = RandomUtil.NextUnitFloat();
            var a2 = RandomUtil.NextUnitFloat();

            // Uniform point in a triangle: the weights 1 minus the root of a1, root a1 times (1
            // minus a2), and root a1 times a2 sum to 1, and the square root stops points
            // clustering at the first vertex.
            Vector32 p =
                (float)(1d - Math.Sqrt(a1)) * tris[0] +
                (float)(Math.Sqrt(a1) * (1f - a2)) * tris[1] +
                (float)(a2 * Math.Sqrt(a1)) * tris[2];

            AddSupportPoint(cap, points, fstl, mesh, node, minZ, assignedTriangleIndex,
                p.VectorX, p.VectorY, p.Z, holesPolyS);
        }
    }

    private static void SampleGrid(bool cap, StlModel fstl, PointScatterNode node, FoldableMesh mesh, List<SupportPoint> points,
        BoundingBox3 bounds, Vector32[] projected, Vector32[] normals,
        List<int> id, float val, float minZ, List<List<Vector2>> holesPolyS)
    {
        // The lattice is anchored at the bounds centre, so points sit at whole multiples of
        // spacing from it in X and Y, and neighbouring triangles share the same lattice.
        Vector2 origin = bounds.Center().ToVector2();
        Vector2 pos = default;

        foreach (var ti in id)
        {
            var tri = mesh.GetTriangles()[ti];

            // Degenerate triangles are skipped; a zero-area face gives no useful containment test.
            if (tri.IsDegenerate())
            {
                continue;
            }

            Vector2 p1 = new Vector2(projected[tri.Vertices[0]].VectorX, projected[tri.Vertices[0]].VectorY);
            Vector2 p2 = new Vector2(projected[tri.Vertices[1]].VectorX, projected[tri.Vertices[1]].VectorY);
            Vector2 p3 = new Vector2(projected[tri.Vertices[2]].VectorX, projected[tri.Vertices[2]].VectorY);

            // Only lattice steps covering the triangle's projected 2D box are visited; the end
            // steps get one extra step so the far edge is covered.
            var startSearchXStep = (int)((MathUtil.Min3(p1.VectorX, p2.VectorX, p3.VectorX) - origin.VectorX) / val);
            var endSearchXStep = (int)((MathUtil.Max3(p1.VectorX, p2.VectorX, p3.VectorX) - origin.VectorX) / val) + 1;
            var startSearchYStep = (int)((MathUtil.Min3(p1.VectorY, p2.VectorY, p3.VectorY) - origin.VectorY) / val);
            var endSearchYStep = (int)((MathUtil.Max3(p1.VectorY, p2.VectorY, p3.VectorY) - origin.VectorY) / val) + 1;

            for (var stepX = startSearchXStep; stepX <= endSearchXStep; stepX++)
            {
                pos.VectorX = origin.VectorX + val * stepX;

                for (var stepY = startSearchYStep; stepY <= endSearchYStep; stepY++)
                {
                    pos.VectorY = origin.VectorY + val * stepY;

                    // Only lattice positions for which this triangle test returns true get a depth
                    // and become candidates.
                    if (GeometryHelpers.IsPointOutsideTriangle(ref pos, ref p1, ref p2, ref p3))
                    {
                        // Depth comes from the triangle's own plane at the lattice position, using
                        // the face normal and its first projected vertex.
                        var a9 = ProjectDepth(pos.VectorX, pos.VectorY, ref projected[tri.Vertices[0]], ref normals[ti]);

                        AddSupportPoint(cap, points, fstl, mesh, node, minZ, ti,
                            pos.VectorX, pos.VectorY, a9, holesPolyS);
                    }
                }
            }
        }
    }

    private static void SampleSkeleton(bool cap, StlModel fstl, PointScatterNode node, FoldableMesh mesh, List<SupportPoint> points,
        BoundingBox3 bounds, Vector32[] projected, Vector32[] normals,
        List<int> id, float val, float minZ, List<List<Vector2>> holesPolyS)
    {
        // Renders the faces into an index bitmap and thins its mask to a one-pixel skeleton, which
        // is then resampled at the spacing.
        var bitmapData = RenderIdBitmap(id, bounds, projected, mesh, out var w, out var h, out var mmSampleFootprint);

        if (bitmapData == null)
        {
            return;
        }

        var wxh = w * h;
        var imageData = new byte[wxh];

        for (var i = 0; i < imageData.Length; i++)
        {
            // Keeps only the fourth byte of each 4-byte pixel as a one-byte-per-pixel mask for
            // thinning.
            imageData[i] = bitmapData[i * 4 + 3];
        }

        // Stops unless IsEdgeEmpty reports true for the mask; the 5 percent inflation in
        // RenderIdBitmap leaves a margin around the drawn faces.
        if (!SkiaHelpers.IsEdgeEmpty(imageData, w, h))
        {
            return;
        }

        var skeletonImageData = SkeletonThinner.ExtractContours(SkeletonThinner.ThinImage(imageData, w, h), w, h);

        foreach (var d1 in skeletonImageData)
        {
            var skelePolys = new List<Vector32>();

            foreach (var p in d1)
            {
                // Skeleton entries are pixel indices, so the triangle is looked up straight from
                // the pixel instead of from a position.
                var p3 = LookupTriangle(bitmapData, id, bounds, w, h, p, 0f, 0f);

                if (p3 == -1)
                {
                    continue;
                }

                var tri = mesh.GetTriangles()[p3];
                // Pixel index to position: column p mod w and row p divided by w are scaled by
                // bounds size over image size and offset by the minimum. With w 100, p 250 gives
                // column 50, halfway across X.
                var x = (float)(p % w) / w * bounds.Size().VectorX + bounds.GetMin().VectorX;
                var y = (float)(p / w) / h * bounds.Size().VectorY + bounds.GetMin().VectorY;

                var a9 = ProjectDepth(x, y, ref projected[tri.Vertices[0]], ref normals[p3]);

                skelePolys.Add(new Vector32(x, y, a9));
            }

            // The tolerance is one pixel's size in mm (0.2 at 5 pixels per mm), which removes the
            // staircase from pixel chains before resampling.
            skelePolys = PolylineTools.SimplifyPolyline(skelePolys, mmSampleFootprint);

            foreach (var sample in PolylineTools.SamplePolylineAtIntervals(skelePolys, val, 0f, true, true))
            {
                // Resampled points lie between pixels, so the triangle is found again from the
                // position, passing -1 as the pixel index.
                var i3 = LookupTriangle(bitmapData, id, bounds, w, h, -1, sample.VectorX, sample.VectorY);

                if (i3 == -1)
                {
                    continue;
                }

                var tri = mesh.GetTriangles()[i3];

                var qq = ProjectDepth(sample.VectorX, sample.VectorY, ref projected[tri.Vertices[0]], ref normals[i3]);

                AddSupportPoint(cap, points, fstl, mesh, node, minZ, i3, sample.VectorX,
                    sample.VectorY, qq, holesPolyS);
            }
        }
    }

    private static void SampleCircular(bool cap, StlModel fstl, PointScatterNode node, FoldableMesh mesh, List<SupportPoint> points,
        BoundingBox3 bounds, Vector32[] projected, Vector32[] normals,
        List<int> id, float val, float minZ, List<List<Vector2>> holesPolyS)
    {
        // Rings are centred on the bounds centre; ring d has radius d times spacing and holds
        // about 2 pi d evenly spaced positions.
        Vector2 searchCenter = bounds.Center().ToVector2();
        Vector2 pos20 = default;
        bool centerAdded = false;

        // Keys are ring and angle step, so a position covered by two adjacent triangles is added
        // only once.
        var addedPositions = new HashSet<IntRange>();

        foreach (var ti in id)
        {
            var tri = mesh.GetTriangles()[ti];

            if (tri.IsDegenerate())
            {
                continue;
            }

            Vector2 p1 = new Vector2(projected[tri.Vertices[0]].VectorX, projected[tri.Vertices[0]].VectorY);
            Vector2 p2 = new Vector2(projected[tri.Vertices[1]].VectorX, projected[tri.Vertices[1]].VectorY);
            Vector2 p3 = new Vector2(projected[tri.Vertices[2]].VectorX, projected[tri.Vertices[2]].VectorY);

            var bba = p1 - searchCenter;
            var bbb = p2 - searchCenter;
            var bbc = p3 - searchCenter;

            DoublePair polarA = default;
            DoublePair polarB = default;
            DoublePair polarC = default;

            polarA.First = bba.Length();
            polarB.First = bbb.Length();
            polarC.First = bbc.Length();

            // Vertex angles are moved into 0 to 2 pi so the minimum and maximum bound the angular
            // range the triangle spans.
            polarA.Second = Math.Atan2(bba.VectorY, bba.VectorX);
            polarB.Second = Math.Atan2(bbb.VectorY, bbb.VectorX);
            polarC.Second = Math.Atan2(bbc.VectorY, bbc.VectorX);

            if (polarA.Second < 0d)
            {
                polarA.Second += 2 * Math.PI;
            }

            if (polarB.Second < 0d)
            {
                polarB.Second += 2 * Math.PI;
            }

            if (polarC.Second < 0d)
            {
                polarC.Second += 2 * Math.PI;
            }

            float lenA = GeometryHelpers.DistanceToSegmentByRef(ref p1, ref p2, ref searchCenter);
            float lenB = GeometryHelpers.DistanceToSegmentByRef(ref p2, ref p3, ref searchCenter);
            float lenC = GeometryHelpers.DistanceToSegmentByRef(ref p3, ref p1, ref searchCenter);

            // The first ring is the nearest distance from the centre to any edge, in whole spacing
            // steps; the last ring is one past the farthest vertex.
            var startSearchDStep = (int)(MathUtil.Min3(lenA, lenB, lenC) / val);
            var endSearchDStep = (int)(MathUtil.Max3(polarA.First, polarB.First, polarC.First) / val) + 1;

            var d2 = GeometryHelpers.IsPointOutsideTriangle(ref searchCenter, ref p1, ref p2, ref p3);

            // When the centre passes the triangle test the search starts at ring zero, since the
            // triangle reaches the centre.
            if (d2)
            {
                startSearchDStep = 0;
            }

            double angleMin = MathUtil.Min3(polarA.Second, polarB.Second, polarC.Second);
            double angleMax = MathUtil.Max3(polarA.Second, polarB.Second, polarC.Second);

            // If vertices lie on both sides of the centre's horizontal line, the triangle may
            // cross the 0 and 2 pi seam, so the whole circle is searched.
            if (!MathUtil.SameSign(bba.VectorY, bbb.VectorY, bbc.VectorY))
            {
                angleMin = 0d;
                angleMax = 2 * Math.PI;
            }

            for (var d = startSearchDStep; d <= endSearchDStep; d++)
            {
                var dLength = d * val;

                // Segment count keeps the arc between points close to spacing. With spacing 2 and
                // ring 1, radius is 2, giving 6 segments at about 1.047 radians each.
                var circleSegments = (int)(2 * Math.PI * dLength / val);

                var stepSize3 = 2 * Math.PI / circleSegments;

                var stepSizeD = stepSize3 * dLength;

                // Angles times radius become arc lengths, and dividing by the arc step gives angle
                // step indices, so this matches angleMin and angleMax divided by the angle step.
                var angleBlend = dLength * angleMin;
                var angleBlendT = dLength * angleMax;

                var interpolStep3 = (int)(angleBlend / stepSizeD);
                var interpolStep4 = (int)(angleBlendT / stepSizeD) + 1;

                for (var interpolStep2 = interpolStep3; interpolStep2 <= interpolStep4; interpolStep2++)
                {
                    IntRange a4 = new IntRange(d, interpolStep2);

                    if (addedPositions.Contains(a4))
                    {
                        continue;
                    }

                    var angle3 = interpolStep2 * stepSize3;

                    pos20.VectorX = (float)(searchCenter.VectorX + dLength * Math.Cos(angle3));
                    pos20.VectorY = (float)(searchCenter.VectorY + dLength * Math.Sin(angle3));

                    if (GeometryHelpers.IsPointOutsideTriangle(ref pos20, ref p1, ref p2, ref p3))
                    {
                        addedPositions.Add(a4);

                        var depth = ProjectDepth(pos20.VectorX, pos20.VectorY, ref projected[tri.Vertices[0]], ref normals[ti]);

                        AddSupportPoint(cap, points, fstl, mesh, node, minZ, ti, pos20.VectorX, pos20.VectorY, depth, holesPolyS);
                    }
                }
            }

            // The centre is added at most once across all triangles, using the first triangle for
            // which the centre passed the test.
            if (d2 && !centerAdded)
            {
                pos20 = searchCenter;

                var qq = ProjectDepth(pos20.VectorX, pos20.VectorY, ref projected[tri.Vertices[0]], ref normals[ti]);

                AddSupportPoint(cap, points, fstl, mesh, node, minZ, ti, pos20.VectorX, pos20.VectorY, qq, holesPolyS);

                centerAdded = true;
            }
        }
    }

    private static void SampleHexagonal(bool cap, StlModel fstl, PointScatterNode node, FoldableMesh mesh, List<SupportPoint> points,
        BoundingBox3 bounds, Vector32[] projected, Vector32[] normals,
        List<int> id, float val, float minZ, List<List<Vector2>> holesPolyS)
    {
        // Named min but holds the bounds centre; the hexagonal lattice is anchored there as in
        // SampleGrid.
        Vector2 min = bounds.Center().ToVector2();
        Vector2 pos15 = default;

        float fc44 = val;
        // Row pitch is spacing times root 3 over 2, so each point is spacing away from its six
        // neighbours. With spacing 2 rows are about 1.732 apart and even rows shift by 1.
        float val17 = 0.5f * (float)Math.Sqrt(3d) * val;
        float halfStepX = 0.5f * val;

        foreach (var ti in id)
        {
            var tri = mesh.GetTriangles()[ti];

            if (tri.IsDegenerate())
            {
                continue;
            }

            Vector2 bbMin = new Vector2(projected[tri.Vertices[0]].VectorX, projected[tri.Vertices[0]].VectorY);
            Vector2 p2 = new Vector2(projected[tri.Vertices[1]].VectorX, projected[tri.Vertices[1]].VectorY);
            Vector2 p3 = new Vector2(projected[tri.Vertices[2]].VectorX, projected[tri.Vertices[2]].VectorY);

            //this finds the grid cells that are overlapping with the triangle
            var startSearchXStep = (int)Math.Floor((MathUtil.Min3(bbMin.VectorX,
                                                         p2.VectorX, p3.VectorX) - min.VectorX) /
                                                     fc44);

            var endSearchXStep = (int)((MathUtil.Max3(bbMin.VectorX, p2.VectorX,
                                            p3.VectorX) -
                                        min.VectorX) / fc44) + 1;

            var startSearchYStep = (int)Math.Floor((MathUtil.Min3(bbMin.VectorY,
                                                         p2.VectorY, p3.VectorY) -
                                                     min.VectorY) / val17);

            var endSearchYStep = (int)((MathUtil.Max3(bbMin.VectorY, p2.VectorY,
                                            p3.VectorY) -
                                        min.VectorY) / val17) + 1;

            for (var stepX = startSearchXStep;
                 stepX <= endSearchXStep;
                 stepX++) //search for triangle overlap in grid and project 2d point to depth and clip against polygon boundaries
            {
                for (var stepY = startSearchYStep;
                     stepY <= endSearchYStep;
                     stepY++) //search for triangle overlap in grid and project 2d point to depth and clip against polygon boundaries
                {
                    pos15.VectorX = min.VectorX + fc44 * stepX;

                    // In C#, -2 % 2 is 0 and -1 % 2 is -1, so rows keep alternating on both sides
                    // of the centre: even rows are shifted, odd rows are not.
                    if (stepY % 2 == 0)
                    {
                        pos15.VectorX += halfStepX;
                    }

                    pos15.VectorY = min.VectorY + val17 * stepY;

                    var flag13 = GeometryHelpers.IsPointOutsideTriangle(ref pos15, ref bbMin, ref p2, ref p3);
                    if (flag13)
                    {
                        var q = ProjectDepth(pos15.VectorX, pos15.VectorY, ref projected[tri.Vertices[0]], ref normals[ti]);

                        AddSupportPoint(cap, points, fstl, mesh, node, minZ, ti, pos15.VectorX,
                            pos15.VectorY, q, holesPolyS);
                    }
                }
            }
        }
    }

    private static void SampleContourOffsets(bool cap, StlModel fstl, PointScatterNode node, FoldableMesh mesh, List<SupportPoint> points,
        BoundingBox3 bounds, Vector32[] projected, Vector32[] normals,
        List<int> id, float val, float minZ, List<List<Vector2>> holesPolyS)
    {
        int imgWidth = 0;
        int imgHeight = 0;

        // The index bitmap is used only to find which face lies under each sample on the inset
        // rings.
        var bitmapData = RenderIdBitmap(id, bounds, projected, mesh, out imgWidth, out imgHeight, out float mmSampleFootprint);

        if (bitmapData == null)
        {
            return;
        }

        List<List<Vector2>> outlinePolyS = new List<List<Vector2>>();
        foreach (var contour in node.GetContours())
        {
            var polyToMMCoord =
                new List<Vector2>(contour.Count);

            foreach (var t in contour)
            {
                // Each contour becomes a 2D polygon by taking the first vertex of each edge in
                // projected space.
                polyToMMCoord.Add(projected[t.FirstIndex].ToVector2());
            }

            outlinePolyS.Add(polyToMMCoord);
        }

        var contoursPolyS = new List<List<Vector2>>();

        var errorInd = 0;

        // Starts at 1 so the loop runs at least once.
        int pathsCount = 1;

        Paths64 outlinePolyE = GeometryHelpers.ToPaths64Float(outlinePolyS);

        // Each pass insets the previous result by spacing and collects the rings, until the offset
        // collapses to nothing or 200 passes have run; the unshrunk outline itself is never
        // sampled.
        while (errorInd < 200 && pathsCount > 0)
        {
            outlinePolyE = GeometryHelpers.InflatePaths(outlinePolyE, -val, true);

            foreach (var path in GeometryHelpers.FromPaths64Float(outlinePolyE))
            {
                contoursPolyS.Add(path);
            }

            pathsCount = outlinePolyE.Count;

            errorInd++;
        }

        foreach (var poly in contoursPolyS)
        {
            var pointsS = PolylineTools.SamplePolylineAtIntervals(poly, val, 0f);

            foreach (var p in pointsS)
            {
                var index = LookupTriangle(bitmapData, id, bounds, imgWidth, imgHeight, -1, p.VectorX, p.VectorY);

                // Misses, and ids outside the triangle array, are skipped instead of indexing past
                // the mesh.
                if (index < 0 || index >= mesh.GetTriangles().Length)
                {
                    continue;
                }

                var tri = mesh.GetTriangles()[index];

                var a9 = ProjectDepth(p.VectorX, p.VectorY, ref projected[tri.Vertices[0]], ref normals[index]);

                AddSupportPoint(cap, points, fstl, mesh, node, minZ,
                    index, p.VectorX, p.VectorY,
                    a9, holesPolyS);
            }
        }
    }

    /// <summary>
    /// Draws the faces with SkiaHelpers into a bitmap whose pixels encode which listed face covers
    /// them; returns null when the area is too small to render.
    /// </summary>
    private static byte[] RenderIdBitmap(List<int> id, BoundingBox3 bounds, Vector32[] projected, FoldableMesh mesh, out int w, out int h,
        out float mmSampleFootprint)
    {
        w = 0;
        h = 0;

        Vector2 stepSize;

        // 5 pixels per mm gives a 0.2 mm pixel, which is returned as mmSampleFootprint for
        // polyline simplification.
        float pixelsPerMm = 5f;
        mmSampleFootprint = 1f / pixelsPerMm;

        float pixelSizeMin = 100f;
        float pixelSizeMax = 1000f;

        // Faces spanning under 0.5 mm in X or Y are not rendered, and the callers then add no
        // points.
        if (bounds.Size().VectorX < 0.5f || bounds.Size().VectorY < 0.5f)
        {
            return null;
        }

        bounds.Inflate(0.05f * bounds.Size().VectorX,
            0.05f * bounds.Size().VectorY, 0f);

        // Each clamp below scales both axes by one factor, keeping the aspect ratio. A 10 by 40
        // size gives 50 by 200 pixels, then is scaled by 2 to 100 by 400.
        stepSize = bounds.Size().ToVector2() * pixelsPerMm;

        if (stepSize.VectorX < pixelSizeMin)
        {
            stepSize *= pixelSizeMin / stepSize.VectorX;
        }

        if (stepSize.VectorY < pixelSizeMin)
        {
            stepSize *= pixelSizeMin / stepSize.VectorY;
        }

        if (stepSize.VectorX > pixelSizeMax)
        {
            stepSize *= pixelSizeMax / stepSize.VectorX;
        }

        if (stepSize.VectorY > pixelSizeMax)
        {
            stepSize *= pixelSizeMax / stepSize.VectorY;
        }

        w = (int)stepSize.VectorX;
        h = (int)stepSize.VectorY;

        // With a very thin region the maximum clamp can push one side under 10 pixels, and such
        // images are rejected.
        if (w < 10 || h < 10)
        {
            return null;
        }

        // The lock makes drawing and pixel reading run one at a time across threads using
        // SkiaHelpers.
        lock (SkiaHelpers.lockObject)
        {
            using (var bitmap = SkiaHelpers.CreateBlankBitmap(w, h))
            {
                using (var canvas = new SKCanvas(bitmap))
                {
                    SkiaHelpers.DrawGradientMesh(canvas, projected, id, mesh, bounds.GetMin(),
                        bounds.GetMax(), w, h);
                }

                return SkiaHelpers.GetPixelBytes(bitmap, false);
            }
        }
    }

    /// <summary>
    /// Decodes which listed face covers a pixel. A pixel index of -1 means the pixel is computed
    /// from the position: with min X 0, size 20 and width 100, X 5 maps to column 25.
    /// </summary>
    private static int LookupTriangle(byte[] imageData, List<int> id, BoundingBox3 bounds, int imgWidth, int imgHeight,
        int index, float positionX, float positionY)
    {
        if (index == -1)
        {
            var stepX = (int)((positionX - bounds.GetMin().VectorX) / bounds.Size().VectorX * imgWidth);
            var stepY = (int)((positionY - bounds.GetMin().VectorY) / bounds.Size().VectorY * imgHeight);

            index = imgWidth * stepY + stepX;
        }

        var imgIndex = index * 4 + 3;

        if (index < 0 || imgIndex >= imageData.Length)
        {
            return -1;
        }

        byte high = imageData[index * 4];
        byte mid = imageData[index * 4 + 1];
        byte low = imageData[index * 4 + 2];

        // A zero fourth byte marks a pixel no face was drawn on.
        if (imageData[imgIndex] == 0)
        {
            return -1;
        }

        // The first three bytes form a 24-bit number with the first byte highest; it is a position
        // in the face list, not a mesh face index, and is mapped through the list below.
        uint triangleId = low | (uint)mid << 8 | (uint)high << 16;

        if (triangleId >= id.Count)
        {
            return -1;
        }

        return id[(int)triangleId];
    }

    /// <summary>
    /// Final filter and builder for every sampler: rejects points below minZ or outside the inset
    /// region, then turns the rest into support points in mesh space.
    /// </summary>
    private static void AddSupportPoint(bool cap, List<SupportPoint> c1, StlModel fstl, FoldableMesh mesh, Part2 q,
        float minZ, int index, float x, float y, float depth, List<List<Vector2>> holesPolyS)
    {
        if (depth < minZ)
        {
            return;
        }

        // A point is kept only if some counter-clockwise polygon contains it and no clockwise
        // polygon does; a clockwise container rejects it at once, whatever the order.
        if (holesPolyS is {Count: > 0 })
        {
            Vector2 p0 = new Vector2(x, y);

            bool add = false;

            foreach (var l in holesPolyS)
            {
                bool isPositive = !GeometryHelpers.IsCounterClockwise(l);

                if (GeometryHelpers.ClassifyPointWinding(l, p0) != Containment.Inside)
                {
                    continue;
                }

                if (isPositive)
                {
                    return;
                }

                add = true;
            }

            if (!add)
            {
                return;
            }
        }

        Vector32 p = new Vector32(x, y, depth);

        Vector32 pos = mesh.TransformVertex(ref p);

        // The cap flag selects between the two scattered styles, so points from a disabled part
        // are still created but marked disabled.
        LineStyle pointType = cap
            ? LineStyle.Scattered
            : LineStyle.ScatteredDisabled;

        // The point's ordinal is the list count before adding, and it records the single face it
        // was sampled from.
        SupportPoint pointObj = new SupportPoint(fstl, pos, mesh.GetTriangles()[index].Normal, pointType, q.GetId(), c1.Count, new List<int>() { index });
        pointObj.UpdateWorldPosition(mesh);

        c1.Add(pointObj);
    }

    /// <summary>
    /// Solves the plane equation n dot p equals n dot point for Z at the given X and Y. With normal
    /// (0, 0, 1) and a point at Z 3, it returns 3 for any X and Y.
    /// </summary>
    private static float ProjectDepth(float x, float y, ref Vector32 point, ref Vector32 normal)
    {
        float planeDistance = Vector32.Dot(ref point, ref normal);

        return (planeDistance - x * normal.VectorX - y * normal.VectorY) / normal.Z;
    }

    public override void OnPrepare(FoldableMesh mesh)
    {
        if (!IsVisible())
        {
            return;
        }

        // Geometry is built once: three unshared vertices per source face plus one normal per
        // face, taken from the mesh's vertices, not the projected array.
        if (!renderMesh.HasLayout())
        {
            var vertices = new Vector32[GetSourceIndices().Count * 3];
            var faceNormals = new Vector32[GetSourceIndices().Count];

            for (var i = 0; i < GetSourceIndices().Count; i++)
            {
                var face = GetSourceIndices()[i];
                faceNormals[i] = mesh.GetTriangles()[face].Normal;

                for (var k = 0; k < 3; k++)
                {
                    vertices[i * 3 + k] = mesh.GetVertices()[mesh.GetTriangles()[face].Vertices[k]];
                }
            }

            renderMesh.SetGeometry(vertices, faceNormals);
        }

        // The transform is refreshed every frame even when the geometry is reused.
        renderMesh.Mode = mesh.GetDisplayedTransform(false);

        // In picking mode the mesh is reset and nothing is drawn with the shading program.
        if (PrintSession.PickingMode)
        {
            renderMesh.Reset();
            return;
        }

        // The slicer program is set with this part's colour before rendering and reset after, so
        // later draws do not inherit it.
        ServiceLocator.GetSlicerManager().ApplyOptions(mesh.GetDisplayedTransform(false), SkiaHelpers.ToHsla(GetDrawColor()), false, false, false);
        renderMesh.RenderFrame();
        ServiceLocator.GetSlicerManager().ResetProgram();
    }

    public override bool HitTest(uint id)
    {
        // Hit testing relies on the render mesh, so it sees the overlay geometry built by
        // OnPrepare.
        return ((IPickable)renderMesh).HasFlag(id);
    }

    private SKColor GetDrawColor()
    {
        // Precedence: a disabled part is dimmed, selection replaces the colour, and hovering
        // brightens whichever colour was chosen.
        SKColor color = PrintSession.GetAppSettings().SupportedSurfaceColor;

        if (!GetIsEnabled())
        {
            color = SkiaHelpers.OffsetColor(color, 50);
        }

        if (IsSelected())
        {
            color = PrintSession.GetAppSettings().SelectionColor;
        }

        if (HitTest(AppBootstrap.GetMainForm().Viewport.hoveredId))
        {
            color = SkiaHelpers.OffsetChannels(color, 30);
        }

        return color;
    }

    public override void Dispose()
    {
        if (renderMesh != null)
        {
            // The mesh is queued on GlHelper instead of being released directly here.
            GlHelper.Enqueue(renderMesh);
        }
    }
}
