/*
 * Builds a flat connector mesh that links points near the base of a model and rebuilds it from the
 * settings held by the base class. RebuildConnector gets the points from CollectSupportPoints.
 * With the Triangulation type it first tries rounded triangle slabs (BuildCurvedTriangles).
 * Otherwise it widens line segments into strips, merges them and extrudes them through
 * ExtrudeContours (BuildSegmentTriangles). The result replaces all children with one
 * ConnectedMesh, so ApplySettings must store new settings before rebuilding. Afterwards the child
 * meshes accept only translation handles, rotations about Z and moves in XY.
 */
using System.Linq;

[FileType(MiteZa.io.FTypes.FSupportFeetConnector)]
internal sealed class SupportFeetConnector : SceneObject, IPersistable
{
    public SupportFeetConnector()
    {
    }

    /// <summary>
    /// Named like the feet connector section of the support panel; the mesh is built at once.
    /// </summary>
    public SupportFeetConnector(MiteZa.objects.StlModel model, MiteZa.objects.FSupportFeetConnectorSettings settings) : base(model, settings, ResourceStrings.ResourceString315())
    {
        // RebuildConnector clears and recreates the children, so the gumball setup has to run
        // after it; run before, it would touch meshes that get discarded.
        this.RebuildConnector();
        this.ApplyDefaultBorder();
    }

    /// <summary>
    /// Zero is passed to ApplyDepth as the count of properties this class adds beyond the base
    /// ones.
    /// </summary>
    public short PropertyCount
    {
        get
        {
            return 0;
        }
    }
    public void WriteProperties(DataWriter writer)
	{
		// Base properties are written only when IsValidating is false. ApplyPlacement reads them under the
		// same condition, so the two must stay in step.
		if (!TypeRegistry.IsValidating)
		{
			base.WriteProperties(writer);
		}
		// ApplyDepth is always written, and LoadDepth in ReadProperties is always read, so the two
		// streams stay aligned whatever IsValidating is.
		TypeRegistry.ApplyDepth(writer, PropertyCount);
	}
    public void ReadProperties(ISettingsReader reader)
	{
		if (!TypeRegistry.IsValidating)
		{
			// Mirrors WriteProperties: base state is read only when it was written.
			base.LoadState(reader);
		}
		TypeRegistry.LoadDepth(reader);
	}
    public SupportFeetConnector Clone()
    {
        // The cast holds because the CreateClone override below builds the copy through
        // base.CreateClone on this same type.
        return (SupportFeetConnector)this.CreateClone();
    }
    protected override Part CreateClone()
    {
        SupportFeetConnector copy = (SupportFeetConnector)base.CreateClone();
        // The copy gets the result of the settings' Clone() instead of the same reference, because
        // BuildCurvedTriangles writes into the settings (the Taper clamp).
        copy.SetSettings(this.GetSettings().Clone());
        return copy;
    }
    public override void ApplyDefaultBorder()
    {
        // The foreach casts every child to FoldableMesh, so a child of any other type throws
        // InvalidCastException here.
        foreach (FoldableMesh mesh in this.GetChildren())
        {
            // SetAll(false) comes first so that only the flags set after it stay on: enabled,
            // translate and free scale.
            mesh.Gumball.SetAll(false);
            mesh.Gumball.Enabled = true;
            mesh.Gumball.TranslateEnabled = true;
            mesh.Gumball.ScaleFree = true;
        }
    }
    /// <summary>
    /// Returns at least three points. They come from the structure nodes, from slice centroids or
    /// clustered low vertices when the model sits within height of its base, and otherwise from the
    /// four corners of the bounds.
    /// </summary>
    public static System.Collections.Generic.List<Vector32> CollectSupportPoints(MiteZa.objects.StlModel model, float height)
    {
        Vector32 point = default;
        System.Collections.Generic.List<Vector32> points = new System.Collections.Generic.List<Vector32>();
        StructureModel structure = model.FindAttachedByKey(0);
        if (structure != null)
        {
            var positions = from node in structure.GetNodes() where node.Alignment == 0 select node.Position;
            foreach (Vector32 position in positions)
            {
                point = position;
                // Only node positions with Alignment 0 are used, and each is dropped to Z = 0.
                point.Z = 0f;
                points.Add(point);
            }
        }
        BoundingBox3 bounds = model.GetBoundingBox();
        // With no structure points, the clip box replaces the bounding box for both the height
        // test below and the corner fallback at the end.
        if (points.Count == 0)
        {
            bounds = model.GetClipBox();
        }
        // The slicing runs only when the model's lowest point is less than height above its base
        // height. For example, min Z 1.5, base 0 and height 2 gives 1.5 < 2, so it runs; min Z 5
        // skips it.
        if (bounds.GetMin().Z - model.GetBaseHeight() < height)
        {
            try
            {
                TrackBuilder builder = new TrackBuilder(new System.Collections.Generic.List<LayerInfo>()
                {   new LayerInfo(2f*height, height, 0)
                }, PrintSession.GetAppSettings().CPUSlicingMultiThreaded);
                // Cancellation always reports false, so the build runs to the end.
                builder.IsCancelled = () =>false;
                builder.Operations = new System.Collections.Generic.List<BaseStep>()
                {   new SupportUnionOperation(MiteZa.fsettings.FUnionSupportCurveOperation.Union)
                };
                builder.AddItemsFrom(model);
                builder.Build(PrintSession.GetCurrentPrintProfile().CurveReductionEpsilon);
                // Only one LayerInfo was supplied, so layer 0 is the only layer read; each polygon
                // part adds its centroid as one point.
                System.Collections.Generic.List<Polygon> polygons = builder.Layers[0].GetParts();
                foreach (Polygon polygon in polygons)
                {
                    points.Add(CoreExtensions.ToFloat(polygon.GetCentroid3D()));
                }
                // The empty case is thrown on purpose so that it takes the same vertex-cluster
                // fallback as any exception from the builder.
                if (polygons.Count == 0 && points.Count == 0)
                {
                    throw new System.Exception();
                }
            }
            catch (System.Exception)
            {
                // Only the first child's vertices are used. First() throws when the model has no
                // children, and since that happens inside the catch, it leaves this method.
                Vector32[] vertices = model.GetChildren().First().GetTransformedVertices();
                System.Collections.Generic.List<Vector32> nearBase = new System.Collections.Generic.List<Vector32>();
                foreach (Vector32 vertex in vertices)
                {
                    // The test uses absolute Z, not Z relative to the base height.
                    if (System.Math.Abs(vertex.Z) < height)
                    {
                        nearBase.Add(vertex);
                    }
                }
                // Clustering runs only on more than four low vertices; the points returned in
                // Item1 are added.
                if (nearBase.Count > 4)
                {
                    System.Tuple<System.Collections.Generic.List<Vector32>, int[]> clusters = ClusterAnalysis.Cluster(nearBase, 0.5);
                    points.AddRange(clusters.Item1);
                }
            }
        }
        // Two points, for example, are discarded and replaced by the four corners of whichever box
        // bounds holds.
        if (points.Count < 3)
        {
            points.Clear();
            points.Add(bounds.MinCorner());
            points.Add(bounds.CornerXMax());
            points.Add(bounds.CornerXYMax());
            points.Add(bounds.CornerYMax());
        }
        return points;
    }
    public void RebuildConnector()
    {
        // The rebuilt mesh becomes the only child, which the First() calls in RelayoutChildren
        // depend on.
        base.ClearChildren();
        MiteZa.objects.FSupportFeetConnectorSettings settings = (MiteZa.objects.FSupportFeetConnectorSettings)this.GetSettings();
        System.Collections.Generic.List<Vector32> supportPoints = SupportFeetConnector.CollectSupportPoints(this.GetModel(), settings.Height);
        System.Collections.Generic.List<Triangle2> triangles = new System.Collections.Generic.List<Triangle2>();
        // An empty curved result, which also covers any exception inside BuildCurvedTriangles,
        // falls back to segments. With four or more points no segment branch matches
        // Triangulation, so the mesh then has no triangles.
        if (settings.Type == MiteZa.objects.FeetConnectorType.Triangulation)
        {
            triangles = this.BuildCurvedTriangles(settings, supportPoints);
            if (triangles.Count == 0)
            {
                triangles = this.BuildSegmentTriangles(settings, supportPoints);
            }
        }
        else
        {
            triangles = this.BuildSegmentTriangles(settings, supportPoints);
        }
        ConnectedMesh mesh = new ConnectedMesh(PrintSession.GetAppSettings().NodeColor, triangles);
        this.GetChildren().Add(mesh);
    }
    private System.Collections.Generic.List<Triangle2> BuildSegmentTriangles(MiteZa.objects.FSupportFeetConnectorSettings settings, System.Collections.Generic.List<Vector32> points)
    {
        System.Collections.Generic.List<Triangle2> triangles = new System.Collections.Generic.List<Triangle2>();
        System.Collections.Generic.List<PointPair3> segments = new System.Collections.Generic.List<PointPair3>();
        try
        {
            // Fewer than four points always use BuildSegments, whatever the type.
            if (points.Count < 4)
            {
                segments = SegmentBuilder.BuildSegments(points);
            }
            else if (settings.Type == MiteZa.objects.FeetConnectorType.Minimal)
            {
                segments = SegmentBuilder.BuildSegments(points);
            }
            else if (settings.Type == MiteZa.objects.FeetConnectorType.Spider)
            {
                // Spider draws one spoke from each point to the mean XY point. For example, the
                // corners (0,0), (4,0), (4,4) and (0,4) give center (2,2) and four spokes.
                float centerX = points.Average((p) =>p.VectorX), centerY = points.Average((p) =>p.VectorY);
                foreach (Vector32 point in points)
                {
                    segments.Add(new PointPair3(new Vector32(point.VectorX, point.VectorY, 0f), new Vector32(centerX, centerY, 0f)));
                }
            }
            else if (settings.Type == MiteZa.objects.FeetConnectorType.Grid)
            {
                // Lines are spaced 6×Width across the model's bounding box, and the max edge is
                // excluded. For example, Width 1 and X from 0 to 10 give lines at x = 0 and x = 6.
                BoundingBox3 bounds = this.GetModel().GetBoundingBox();
                float spacing = settings.Width*6f;
                for (float x = bounds.GetMin().VectorX; x < bounds.GetMax().VectorX; x += spacing)
                {
                    segments.Add(new PointPair3(new Vector32(x, bounds.GetMin().VectorY, 0f), new Vector32(x, bounds.GetMax().VectorY, 0f)));
                }
                for (float y = bounds.GetMin().VectorY; y < bounds.GetMax().VectorY; y += spacing)
                {
                    segments.Add(new PointPair3(new Vector32(bounds.GetMin().VectorX, y, 0f), new Vector32(bounds.GetMax().VectorX, y, 0f)));
                }
            }
            else if (settings.Type == MiteZa.objects.FeetConnectorType.GridBuildPlate)
            {
                // Lines start half a grid cell in from the dead-zone minimum. For example, min 0,
                // max 10 and grid 4 give lines at 2 and 6.
                QuadNode plate = BuildPlatformTools.GetDeadZoneRect(null, null);
                Vector2 min = plate.Min, max = plate.Max;
                float gridSize = PrintSession.GetAppSettings().GridSizeMm;
                for (float x = min.VectorX + gridSize / 2f; x < max.VectorX; x += gridSize)
                {
                    segments.Add(new PointPair3(new Vector32(x, min.VectorY, 0f), new Vector32(x, max.VectorY, 0f)));
                }
                for (float y = min.VectorY + gridSize / 2f; y < max.VectorY; y += gridSize)
                {
                    segments.Add(new PointPair3(new Vector32(min.VectorX, y, 0f), new Vector32(max.VectorX, y, 0f)));
                }
            }
        }
        catch (System.Exception)
        {
            // Any exception while building segments falls back to BuildSegments on the same
            // points.
            segments = SegmentBuilder.BuildSegments(points);
        }
        if (segments.Count == 0)
        {
            return new System.Collections.Generic.List<Triangle2>();
        }
        System.Collections.Generic.List<PointPair3> uniqueSegments = new System.Collections.Generic.List<PointPair3>();
        foreach (PointPair3 segment in segments)
        {
            // A segment counts as a duplicate when both ends match an earlier one within 0.001, in
            // either direction.
            if (!uniqueSegments.Any((other)=>(segment.first - other.first).Length() < 0.001f && (segment.second - other.second).Length() < 0.001f) && !uniqueSegments.Any((other)=>(segment.first - other.second).Length() < 0.001f && (segment.second - other.first).Length() < 0.001f))
            {
                uniqueSegments.Add(segment);
            }
        }
        System.Collections.Generic.List<System.Collections.Generic.List<Vector2>> outlines = new System.Collections.Generic.List<System.Collections.Generic.List<Vector2>>();
        // Each strip is built Width/2 wide (half width Width/4), and the offset by inset then
        // grows it back to Width so that touching strips merge. For example, Width 2 gives a
        // 1-wide strip offset by 0.5 per side.
        float inset = settings.Width/4f;
        foreach (PointPair3 segment in uniqueSegments)
        {
            Vector2 direction = (segment.second.Xy() - segment.first.Xy()).Normalized();
            Vector2 normal = new Vector2(-direction.VectorY, direction.VectorX);
            float halfWidth = 0.5f*settings.Width - inset;
            System.Collections.Generic.List<Vector2> outline = new System.Collections.Generic.List<Vector2>();
            // The four corners run along one side and back along the other, forming a closed
            // rectangle around the segment.
            outline.Add(segment.first.Xy() + -normal*halfWidth);
            outline.Add(segment.second.Xy() + -normal*halfWidth);
            outline.Add(segment.second.Xy() + normal*halfWidth);
            outline.Add(segment.first.Xy() + normal*halfWidth);
            outlines.Add(outline);
        }
        System.Collections.Generic.List<System.Collections.Generic.List<Vector2>> merged = GeometryHelpers.FromClipperPathsFloat(GeometryHelpers.OffsetPaths(GeometryHelpers.NormalizePaths(GeometryHelpers.ToClipperPaths(outlines)), inset, true));
        System.Collections.Generic.List<System.Collections.Generic.List<Vector2>> contours = new System.Collections.Generic.List<System.Collections.Generic.List<Vector2>>();
        foreach (System.Collections.Generic.List<Vector2> path in merged)
        {
            // Simplified with tolerance 0.01, then passed 3×Width for subdivision.
            System.Collections.Generic.List<Vector2> contour = PolylineTools.SubdividePolyline(PolylineTools.SimplifyPolyline(path, 0.01f), settings.Width*3f);
            contours.Add(contour);
        }
        // Up to 50 tries. When a try fails, every contour point is shifted by the same jitter and
        // the extrusion is rebuilt. After 50 failures the triangles of the last try are returned
        // anyway.
        for (int attempt = 0; attempt < 50; attempt++)
        {
            triangles.Clear();
            bool connected = this.ExtrudeContours(contours, triangles, settings);
            if (connected)
            {
                break;
            }
            DebugDraw.LogDebugOutput("The base is not connected properly. " + attempt);
            // One jitter vector is used for all points, so the contours move together without
            // changing shape.
            Vector2 jitter = new Vector2(RandomUtil.JitteredScale(0.05f));
            foreach (System.Collections.Generic.List<Vector2> contour in contours)
            {
                for (int index = 0; index < contour.Count; index++)
                {
                    contour[index] += jitter;
                }
            }
        }
        return triangles;
    }
    /// <summary>
    /// Returns an empty list on any exception, which RebuildConnector reads as the signal to fall
    /// back to segments.
    /// </summary>
    private System.Collections.Generic.List<Triangle2> BuildCurvedTriangles(MiteZa.objects.FSupportFeetConnectorSettings settings, System.Collections.Generic.List<Vector32> points)
    {
        // This clamp writes into the settings object, so it persists. The top radius Width/2 +
        // Taper therefore stays at least Width/4; for example, Width 2 and Taper −1 become Taper
        // −0.5 and a top radius of 0.5.
        if (settings.Taper < -settings.Width/4f)
        {
            settings.Taper = -settings.Width/4f;
        }
        System.Collections.Generic.List<Triangle2> triangles = new System.Collections.Generic.List<Triangle2>();
        DebugDraw.FlushAll();
        try
        {
            float scale = 1000f;
            // Points are scaled by 1000 to integers before triangulation, and Distinct merges
            // points that land on the same integer position.
            System.Collections.Generic.List<LongPoint> scaledPoints = PolygonMath.FromFloatPoints(points.Select((point)=>point.Xy()).ToArray(), (long)scale, false, 0).ToList().Distinct().ToList();
            foreach (Triangle3 face in MeshBuilder.Triangulate(new System.Collections.Generic.List<LongPoint[]>(), scaledPoints, false))
            {
                Vector2 cornerA = new Vector2(face.VertexA.X/scale, face.VertexA.Y/scale), cornerB = new Vector2(face.VertexB.X/scale, face.VertexB.Y/scale), cornerC = new Vector2(face.VertexC.X/scale, face.VertexC.Y/scale);
                // An edge without a neighbouring face lies on the outer boundary; it gets a
                // vertical wall below and is passed on for rounding.
                bool openAB = face.NeighborAB == null, openBC = face.NeighborBC == null, openCA = face.NeighborCA == null;
                Vector2[] bottomCorners = new Vector2[]{cornerA, cornerB, cornerC};
                // The corner arrays are read again after these calls as the rounded corners, so
                // top and bottom each get their own array.
                bool bottomRounded = GeometryHelpers.TryBuildRoundedTriangle(settings.Width/2f, bottomCorners, openAB, openBC, openCA);
                Vector2[] topCorners = new Vector2[]{cornerA, cornerB, cornerC};
                bool topRounded = GeometryHelpers.TryBuildRoundedTriangle(settings.Width/2f + settings.Taper, topCorners, openAB, openBC, openCA);
                Vector32[] baseBottom = new Vector32[]{new Vector32(cornerA), new Vector32(cornerB), new Vector32(cornerC)}, baseTop = new Vector32[]{new Vector32(cornerA.VectorX, cornerA.VectorY, settings.Height), new Vector32(cornerB.VectorX, cornerB.VectorY, settings.Height), new Vector32(cornerC.VectorX, cornerC.VectorY, settings.Height)};
                // When both roundings succeed, 18 triangles are added: six walls between the
                // rounded bottom and top rings, six joining the top ring to the plain top corners,
                // and six joining the bottom ring to the plain bottom corners.
                if (topRounded && bottomRounded)
                {
                    Vector32[] edgeBottom = new Vector32[]{new Vector32(bottomCorners[0]), new Vector32(bottomCorners[1]), new Vector32(bottomCorners[2])};
                    Vector32[] edgeTop = new Vector32[]{new Vector32(topCorners[0].VectorX, topCorners[0].VectorY, settings.Height), new Vector32(topCorners[1].VectorX, topCorners[1].VectorY, settings.Height), new Vector32(topCorners[2].VectorX, topCorners[2].VectorY, settings.Height)};
                    triangles.Add(new Triangle2(edgeBottom[1], edgeBottom[0], edgeTop[1]));
                    triangles.Add(new Triangle2(edgeTop[1], edgeBottom[0], edgeTop[0]));
                    triangles.Add(new Triangle2(edgeBottom[2], edgeBottom[1], edgeTop[2]));
                    triangles.Add(new Triangle2(edgeTop[2], edgeBottom[1], edgeTop[1]));
                    triangles.Add(new Triangle2(edgeBottom[0], edgeBottom[2], edgeTop[0]));
                    triangles.Add(new Triangle2(edgeTop[0], edgeBottom[2], edgeTop[2]));
                    triangles.Add(new Triangle2(baseTop[0], baseTop[1], edgeTop[1]));
                    triangles.Add(new Triangle2(baseTop[0], edgeTop[1], edgeTop[0]));
                    triangles.Add(new Triangle2(baseTop[1], baseTop[2], edgeTop[2]));
                    triangles.Add(new Triangle2(baseTop[1], edgeTop[2], edgeTop[1]));
                    triangles.Add(new Triangle2(baseTop[2], baseTop[0], edgeTop[0]));
                    triangles.Add(new Triangle2(baseTop[2], edgeTop[0], edgeTop[2]));
                    triangles.Add(new Triangle2(baseBottom[1], baseBottom[0], edgeBottom[1]));
                    triangles.Add(new Triangle2(edgeBottom[1], baseBottom[0], edgeBottom[0]));
                    triangles.Add(new Triangle2(baseBottom[2], baseBottom[1], edgeBottom[2]));
                    triangles.Add(new Triangle2(edgeBottom[2], baseBottom[1], edgeBottom[1]));
                    triangles.Add(new Triangle2(baseBottom[0], baseBottom[2], edgeBottom[0]));
                    triangles.Add(new Triangle2(edgeBottom[0], baseBottom[2], edgeBottom[2]));
                }
                else
                {
                    triangles.Add(new Triangle2(new Vector32(cornerA, settings.Height), new Vector32(cornerB, settings.Height), new Vector32(cornerC, settings.Height)));
                    // The bottom face lists B, A, C, the reverse of the top's order.
                    triangles.Add(new Triangle2(new Vector32(cornerB, 0f), new Vector32(cornerA, 0f), new Vector32(cornerC, 0f)));
                }
                // Each boundary edge gets a vertical quad from the plate up to Height, split into
                // two triangles.
                if (openAB)
                {
                    triangles.Add(new Triangle2(baseBottom[0], baseBottom[1], baseTop[1]));
                    triangles.Add(new Triangle2(baseBottom[0], baseTop[1], baseTop[0]));
                }
                if (openBC)
                {
                    triangles.Add(new Triangle2(baseBottom[1], baseBottom[2], baseTop[2]));
                    triangles.Add(new Triangle2(baseBottom[1], baseTop[2], baseTop[1]));
                }
                if (openCA)
                {
                    triangles.Add(new Triangle2(baseBottom[2], baseBottom[0], baseTop[0]));
                    triangles.Add(new Triangle2(baseBottom[2], baseTop[0], baseTop[2]));
                }
            }
            return triangles;
        }
        catch (System.Exception)
        {
            return new System.Collections.Generic.List<Triangle2>();
        }
    }
    /// <summary>
    /// Adds caps at Z 0 and Height plus two wall triangles for each contour edge. Returns false
    /// when the caps number fewer than half the wall triangles; for example, one 10-point contour
    /// gives 20 walls and needs at least 10 cap triangles.
    /// </summary>
    private bool ExtrudeContours(System.Collections.Generic.List<System.Collections.Generic.List<Vector2>> contours, System.Collections.Generic.List<Triangle2> triangles, MiteZa.objects.FSupportFeetConnectorSettings settings)
    {
        int index;
        Vector2 current, next;
        int wallCount;
        System.Collections.Generic.List<Triangle2> bottomFaces = FaceBuilder.BuildLayerFaces(contours, 0f, true, 5000f, null);
        System.Collections.Generic.List<Triangle2> topFaces = FaceBuilder.BuildLayerFaces(contours, settings.Height, false, 5000f, null);
        triangles.AddRange(bottomFaces);
        triangles.AddRange(topFaces);
        wallCount = 0;
        // The count is taken before the walls are added, so it covers only the caps.
        int capCount = triangles.Count;
        Triangle2 upperWall, lowerWall;
        foreach (System.Collections.Generic.List<Vector2> contour in contours)
        {
            for (index = 0; index < contour.Count; index++)
            {
                current = contour[index];
                // The last point pairs with index 0, closing each contour.
                next = contour[index == contour.Count - 1 ? 0 : index + 1];
                upperWall = new Triangle2(new Vector32(next.VectorX, next.VectorY, settings.Height), new Vector32(current.VectorX, current.VectorY, settings.Height), new Vector32(current.VectorX, current.VectorY, 0f));
                lowerWall = new Triangle2(new Vector32(next.VectorX, next.VectorY, settings.Height), new Vector32(current.VectorX, current.VectorY, 0f), new Vector32(next.VectorX, next.VectorY, 0f));
                wallCount += 2;
                triangles.Add(upperWall);
                triangles.Add(lowerWall);
            }
        }
        if (capCount < wallCount/2)
        {
            return false;
        }
        return true;
    }
    public override void ApplySettings(MiteZa.objects.FAttachedObjectSettings settings)
    {
        // The settings must be stored before RebuildConnector, which reads them through
        // GetSettings.
        this.SetSettings((MiteZa.objects.FSupportFeetConnectorSettings)settings);
        this.RebuildConnector();
        this.ApplyDefaultBorder();
        this.ShowForLayer(0u);
    }
    public override void RelayoutChildren()
    {
        // Nothing is laid out while the session reports IsModified, not even the base relayout.
        if (PrintSession.IsModified)
        {
            return;
        }
        if (PrintSession.ShouldHideSupports(0f))
        {
            if (this.GetChildren().Count > 0)
            {
                // The hidden state shrinks the first child to 0.3 scale, and the else branch
                // restores it to 1.
                this.GetChildren().First().SetScale(0.3f);
            }
            // When PickingMode is set, the base relayout is skipped as well.
            if (PrintSession.PickingMode)
            {
                return;
            }
        }
        else if (this.GetChildren().Count > 0)
        {
            this.GetChildren().First().SetScale(1f);
        }
        base.RelayoutChildren();
    }
    public override void RotateNodes(float angleX, float angleY, float angleZ, Vector32 center)
    {
        // The call is applied only when it is a pure Z rotation; any X or Y component makes the
        // whole call do nothing.
        if (angleZ != 0f && angleX == 0f && angleY == 0f)
        {
            foreach (FoldableMesh mesh in this.GetChildren())
            {
                mesh.ApplyRotation(angleX, angleY, angleZ, center, false);
            }
        }
    }
    public override void ScaleChildren(float dx, float dy, float dz)
    {
        // Despite the name, the children are translated by dx and dy, and dz is dropped; nothing
        // happens when both are zero.
        if (dx != 0f || dy != 0f)
        {
            foreach (FoldableMesh mesh in this.GetChildren())
            {
                mesh.TranslateBy(dx, dy, 0f);
            }
        }
    }
}
