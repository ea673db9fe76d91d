/*
 * For each selected model, builds support geometry under the mesh and collects it as new scene
 * nodes. A VolumeMesher is computed for the mesh, and layer outlines come from VolumeSupportTool.
 * Then either a solid block or a set of thin walls is built as triangles, and tip annotations are
 * collected beside them. Each tip becomes a head and beam mesh attached to the model's support
 * node. All nodes share supportNodes, are recorded as one document action, and are handed to the
 * completion callback. The inherited stopped flag is checked between stages so a cancel ends the
 * work early.
 */
#nullable disable
using System.Collections.Generic;
using System.Linq;

internal sealed class SupportGenerator : StyledControl, IReportSession, System.IDisposable
{
    private VolumeSupportSettings volumeSettings;

    /// <summary>
    /// Accumulates one ElementBinding per model that produced support triangles, across the whole
    /// run; it is what gets recorded and reported at the end.
    /// </summary>
    private CompositeNode supportNodes;

    public SupportGenerator (ProgressCallback progress, CompletionCallback completion, VolumeSupportSettings settings) : base (completion, progress)
    {
        volumeSettings = settings;
        supportNodes = new CompositeNode();
    }

    /// <summary>
    /// Lower bound on samples taken along a wall segment, so even a short segment gets a ground
    /// profile of at least six points.
    /// </summary>
    private static int minSampleCount = 6;

    /// <summary>
    /// Number of vertices used for each drainage-hole circle in a wall outline.
    /// </summary>
    private static int circleSegments = 10;

    /// <summary>
    /// Extra clearance subtracted, on top of VerticalPartOffset, from the bottom edge of
    /// line-support tips.
    /// </summary>
    private static float wallGap = 0.1f;

    protected override void ExecuteCore ()
    {
        System.Diagnostics.Stopwatch stopwatch;
        System.Collections.Generic.List<Triangle2> supports;
        System.Collections.Generic.List<Annotation> tips;
        Vector32[] vertices;
        Vector32[] transformedVertices;
        Vector32 size;
        VolumeMesher raycast;
        FoldableMesh mesh;
        stopwatch = new System.Diagnostics.Stopwatch();
        stopwatch.Start();
        foreach (StlModel stlObject in volumeSettings.selectedObjects)
        {
            supports = new System.Collections.Generic.List<Triangle2>();
            tips = new System.Collections.Generic.List<Annotation>();
            ProgressCallback progress = GetWriter();
            if (progress != null)
            {
                progress.Invoke(ResourceStrings.GetText224(), 0, 100, stlObject.Name);
            }

            mesh = System.Linq.Enumerable.First<FoldableMesh>((IEnumerable<FoldableMesh>)stlObject.GetChildren());
            vertices = mesh.GetDisplayVertices();
            transformedVertices = mesh.GetTransformedVertices();
            size = stlObject.GetBoundingBox().Size();
            // The largest bounding-box extent sets the volume resolution: b / 150, clamped to
            // between half and three times the tip diameter. With tip 0.8, a 300 extent gives
            // min(max(2, 0.4), 2.4) = 2, and a 30 extent gives 0.4.
            float b = System.Math.Max(size.VectorX, System.Math.Max(size.VectorY, size.Z));
            float tipDiameter = volumeSettings.TipDiameter;
            float fmax = System.Math.Min(System.Math.Max(b / 150f, 0.5f * tipDiameter), tipDiameter * 3f);
            raycast = new VolumeMesher(mesh, fmax, false, 0f, false, true, transformedVertices, vertices);
            raycast.Offset = fmax * 1.1f;
            raycast.Compute(GetWriter());
            // Cancelling during Compute leaves the loop before any support is built for this
            // model; nodes from earlier models are still recorded below.
            if (stopped)
            {
                break;
            }

            LayerSet layers = VolumeSupportTool.BuildVolumeSupport(volumeSettings);
            // Solid infill fills the margin_expanded outlines as one block; every other infill
            // type builds walls from the layer segments.
            if (volumeSettings.InfillType == MiteZa.fsettings.VolumeSupportInfillType.Solid)
            {
                if (layers.margin_expanded != null)
                {
                    BuildSolidSupport(layers.margin_expanded, volumeSettings, raycast, transformedVertices, vertices, supports, tips);
                }
            }
            else
            {
                BuildWallSupport(layers, volumeSettings, raycast, transformedVertices, vertices, supports, tips);
            }

            // Only a model that produced triangles gets a node, so tips collected without any
            // support triangles are dropped.
            if (!stopped && supports.Count > 0)
            {
                ConnectedMesh feature = new ConnectedMesh(PrintSession.GetAppSettings().NodeLineColor, supports);
                BasicMeshSupport item = new BasicMeshSupport(stlObject, feature, ResourceStrings.GetString166());
                if (tips.Count > 0)
                {
                    int count = tips.Count;
                    // Tip buffers are sized up front: each tip needs one head shape from Current2
                    // and one beam from Spiral, so the vertex and triangle counts are per-tip sums
                    // times the tip count.
                    Vector32[] array2 = new Vector32[count * (AppContext.Current2.GetAdjacencyCount() + AppContext.Spiral.GetAdjacencyCount())];
                    Triangle[] array3 = new Triangle[count * (AppContext.Current2.GetFaceCount() + AppContext.Spiral.GetFaceCount())];
                    int offsetv = 0;
                    int offsetf = 0;
                    // WriteVertices and SliceSegment advance offsetf and offsetv by reference, so
                    // each tip's head and beam pack directly after the previous tip's shapes in
                    // the presized arrays.
                    foreach (Annotation tip in tips)
                    {
                        Vector32 end = tip.Lower;
                        Vector32 start = tip.Upper;
                        AppContext.Current2.WriteVertices(array3, array2, ref offsetf, ref offsetv, ref start, volumeSettings.TipDiameter);
                        AppContext.Spiral.SliceSegment(array3, array2, ref offsetf, ref offsetv, ref end, volumeSettings.TipBeamDiameterBottom, ref start, volumeSettings.TipBeamDiameterTop);
                    }

                    FoldableMesh mesh2 = new FoldableMesh(PrintSession.GetAppSettings().NodeLineColor);
                    mesh2.SetVertices(array2);
                    mesh2.SetTriangles(array3);
                    // Bounds are recomputed only after both vertices and triangles are set.
                    mesh2.RecomputeBounds();
                    item.GetChildren().Add(mesh2);
                }

                ElementBinding binding = new ElementBinding(stlObject, item);
                supportNodes.Add(binding);
            }

            if (stopped)
            {
                break;
            }
        }

        // All models' supports go into a single action, and only if at least one model produced
        // one.
        if (supportNodes.HasChildren())
        {
            PrintSession.ActiveDocument.RecordAction(supportNodes, false);
        }

        stopwatch.Stop();
        DebugDraw.LogElapsed(StringPool.GetString(313783114), stopwatch);
        // running is cleared before the completion callback, which receives the cancel state and
        // the collected nodes.
        running = false;
        Style?.Invoke(stopped, supportNodes, null);
    }

    /// <summary>
    /// Makes a solid block. Outer rings sit at base height and inner rings fill the inside; both
    /// are projected up onto the model. Bottom faces use the base rings, top faces use the
    /// projected rings lowered by VerticalPartOffset, and side strips join each base ring to its
    /// projected ring, then tips are added. num is the sampling spacing and num2 the first inset, a
    /// quarter of it. For example TipDistance 2 gives num 2 and num2 0.5. For line support with
    /// WallTipDistance 1.2 and WallTipThicknessBottom 1.6, num2 would be 0.3, so it is raised to
    /// 0.8.
    /// </summary>
    private void BuildSolidSupport (System.Collections.Generic.List<PolygonNode> shapes, VolumeSupportSettings settings, VolumeMesher rayCasting, Vector32[] verts, Vector32[] tris, System.Collections.Generic.List<Triangle2> triangles, System.Collections.Generic.List<Annotation> tips)
    {
        float num = 1f;
        if (settings.TipType == MiteZa.fsettings.VolumeSupportTipType.SphericalTips)
        {
            num = settings.TipDistance;
        }
        else if (settings.TipType == MiteZa.fsettings.VolumeSupportTipType.LineSupport)
        {
            num = settings.WallTipDistance;
        }

        float num2 = 0.25f * num;
        if (settings.TipType == MiteZa.fsettings.VolumeSupportTipType.LineSupport && num2 < 0.5f * settings.WallTipThicknessBottom)
        {
            num2 = 0.5f * settings.WallTipThicknessBottom;
        }

        // With ChamferBottom the outer rings sit num2 above zero while inner rings stay at zero,
        // so the bottom face slopes up toward the outline.
        float minHeight = (settings.ChamferBottom ? num2 : 0f);
        List<List<Vector32>> list = new List<List<Vector32>>();
        foreach (PolygonNode shape in shapes)
        {
            List<Vector32> item = PolylineTools.SubdividePolyline(shape.Points.ToList(), num).Select((Vector2 p) => new Vector32(p, minHeight)).ToList();
            list.Add(item);
        }

        if (stopped)
        {
            return;
        }

        // The outlines are first inset by num2, then shrunk again by num on each pass until
        // InflateShapes returns nothing. This yields concentric rings num apart that fill the
        // inside with sample points.
        List<PolygonNode> source = GeometryHelpers.InflateShapes(shapes, -num2);
        List<List<Vector32>> innerPaths = new List<List<Vector32>>();
        while (source.Count > 0)
        {
            foreach (PolygonNode shape in source)
            {
                List<Vector32> item2 = PolylineTools.SubdividePolyline(shape.Points.ToList(), num).Select((Vector2 p) => new Vector32(p, 0f)).ToList();
                innerPaths.Add(item2);
            }

            source = GeometryHelpers.InflateShapes(source, 0f - num);
        }

        if (stopped)
        {
            return;
        }

        // Outer rings are projected with flag false, so missed points are kept at a fallback
        // height. That keeps each projected ring's length equal to its base ring for the side
        // strips below.
        List<List<Vector32>> list3 = new List<List<Vector32>>();
        foreach (List<Vector32> item3 in list)
        {
            list3.Add(ProjectToSurface(item3, rayCasting, flag: false));
        }

        if (stopped)
        {
            return;
        }

        // Inner rings are projected with flag true, so points whose ray found no usable surface
        // are removed.
        List<List<Vector32>> list4 = new List<List<Vector32>>();
        foreach (List<Vector32> shift in innerPaths)
        {
            list4.Add(ProjectToSurface(shift, rayCasting, flag: true));
        }

        if (stopped)
        {
            return;
        }

        Vector32 offset = new Vector32(0f, 0f, 0f - volumeSettings.VerticalPartOffset);
        // The bottom face is built from the unprojected base rings together with the flat inner
        // sample points.
        List<Triangle2> collection = FaceBuilder.BuildSegmentFaces(list, true, 5000f, innerPaths.SelectMany((List<Vector32> p) => p).ToList());
        if (stopped)
        {
            return;
        }

        // The top face uses the projected rings and points; it is then lowered by
        // VerticalPartOffset so the block stops short of the model.
        List<Triangle2> list5 = FaceBuilder.BuildSegmentFaces(list3, false, 5000f, list4.SelectMany((List<Vector32> p) => p).ToList());
        foreach (Triangle2 item5 in list5)
        {
            item5.Translate(offset);
        }

        triangles.AddRange(collection);
        triangles.AddRange(list5);
        // Side strips pair base ring i with projected ring i, so they are skipped entirely when
        // the ring counts differ, and per ring when point counts differ.
        if (list.Count == list3.Count)
        {
            for (int i = 0; i < list.Count; i++)
            {
                List<Vector32> list6 = list[i];
                List<Vector32> list7 = list3[i];
                if (list6.Count != list7.Count)
                {
                    continue;
                }

                for (int j = 0; j < list6.Count; j++)
                {
                    // The modulo wraps the last point back to the first, closing each ring with
                    // two triangles per edge.
                    int index = (j + 1) % list6.Count;
                    triangles.Add(new Triangle2(list6[j], list6[index], list7[index] + offset));
                    triangles.Add(new Triangle2(list6[j], list7[index] + offset, list7[j] + offset));
                }

                if (stopped)
                {
                    return;
                }
            }
        }

        if (settings.TipType == MiteZa.fsettings.VolumeSupportTipType.None)
        {
            return;
        }

        // A spherical tip is placed at a projected inner point only if it lies at least num from
        // the last tip placed. lastTip starts far away so the first point normally passes. Each
        // tip runs from beam-bottom diameter plus offset below the surface to TipDepth above it.
        // With Z 10, TipDepth 0.5, beam bottom 0.6 and offset 1, it spans 8.4 to 10.5.
        if (settings.TipType == MiteZa.fsettings.VolumeSupportTipType.SphericalTips)
        {
            Vector2 lastTip = new Vector2(1000000f, 100000f);
            foreach (List<Vector32> item6 in list4)
            {
                foreach (Vector32 item7 in item6)
                {
                    Vector2 value2 = item7.Xy();
                    if ((lastTip - value2).Length() >= num)
                    {
                        float end = item7.Z + settings.TipDepth;
                        float start = item7.Z - settings.TipBeamDiameterBottom - settings.VerticalPartOffset;
                        tips.Add(new Annotation(new Vector32(value2, start), new Vector32(value2, end)));
                        lastTip = value2;
                    }
                }

                if (stopped)
                {
                    return;
                }
            }

            return;
        }

        if (settings.TipType != MiteZa.fsettings.VolumeSupportTipType.LineSupport)
        {
            return;
        }

        // A bottom thickness larger than WallTipDistance is cut to 90% of that distance; distance
        // 1 with thickness 1.5 gives 0.9.
        float radius = settings.WallTipThicknessTop;
        float num4 = settings.WallTipThicknessBottom;
        if (num4 > settings.WallTipDistance)
        {
            num4 = settings.WallTipDistance * 0.9f;
        }

        // Each edge of every projected inner ring gets a bevelled strip. The strip runs from
        // wallGap plus offset below the surface up to WallTipDepth above it, tapering from num4 at
        // the bottom to WallTipThicknessTop at the top.
        for (int k = 0; k < list4.Count; k++)
        {
            List<Vector32> list8 = list4[k];
            for (int l = 0; l < list8.Count; l++)
            {
                int num5 = (l + 1) % list8.Count;
                Vector32 end2 = list8[l] + new Vector32(0f, 0f, 0f - (wallGap + settings.VerticalPartOffset));
                Vector32 end3 = list8[num5] + new Vector32(0f, 0f, 0f - (wallGap + settings.VerticalPartOffset));
                Vector32 end4 = list8[num5] + new Vector32(0f, 0f, settings.WallTipDepth);
                Vector32 end5 = list8[l] + new Vector32(0f, 0f, settings.WallTipDepth);
                List<Triangle2> collection2 = FaceBuilder.BuildBevelFaces(end2, end3, end4, end5, num4, radius);
                triangles.AddRange(collection2);
            }

            if (stopped)
            {
                return;
            }
        }
    }

    /// <summary>
    /// Lifts each point to the surface above it, working on a copy so the caller's list is
    /// unchanged. A point whose ray misses is marked with a debug point, red for inner and blue for
    /// outer. With flag true it is removed; otherwise it takes the lowest height found among the
    /// hits, or 0 if nothing was hit.
    /// </summary>
    private System.Collections.Generic.List<Vector32> ProjectToSurface (System.Collections.Generic.List<Vector32> downVectors, VolumeMesher castRay, bool flag)
    {
        System.Collections.Generic.List<Vector32> list = downVectors.ToList();
        System.Collections.Generic.List<int> removigIndexes = new System.Collections.Generic.List<int>();
        System.Collections.Generic.List<float> heights = new System.Collections.Generic.List<float>();
        System.Collections.Generic.List<ColorValue> raycastBuffer = new System.Collections.Generic.List<ColorValue>();
        for (int i = 0; i < list.Count; i++)
        {
            Vector32 vPos = list[i];
            float? num = CastRayUp(ref vPos, castRay, raycastBuffer);
            if (num.HasValue)
            {
                list[i] = new Vector32(list[i].Xy(), num.Value);
                heights.Add(num.Value);
            }
            else
            {
                if (flag)
                {
                    DebugDraw.AddPoint(vPos, false, new SkiaSharp.SKColor?(SkiaSharp.SKColors.Red), 13f, null);
                }
                else
                {
                    DebugDraw.AddPoint(vPos, false, new SkiaSharp.SKColor?(SkiaSharp.SKColors.Blue), 13f, null);
                }

                // Inserting at the front keeps the indices in descending order, so removals never
                // shift pending ones. Misses at 2 and 5 give [5, 2], and removing 5 first leaves 2
                // valid.
                removigIndexes.Insert(0, i);
            }
        }

        float defaultHeight = 0f;
        if (heights.Count > 0)
        {
            defaultHeight = heights.Min();
        }

        foreach (int item in removigIndexes)
        {
            if (flag)
            {
                list.RemoveAt(item);
                continue;
            }

            list[item] = new Vector32(list[item].Xy(), defaultHeight);
        }

        return list;
    }

    /// <summary>
    /// Builds thin walls. Outer walls come from each edge of the render-base polygons, and infill
    /// walls from the precomputed infill segments, with separate thicknesses. outputCntr counts the
    /// segments that actually added triangles and is reset between the two passes for progress.
    /// </summary>
    private void BuildWallSupport (LayerSet layers, VolumeSupportSettings settings, VolumeMesher rayCasting, Vector32[] verts, Vector32[] tris, System.Collections.Generic.List<Triangle2> triangles, System.Collections.Generic.List<Annotation> tips)
    {
        int outputCntr = 0;
        if (settings.OuterWall && layers.margin_expanded_for_render_base != null)
        {
            foreach (PolygonNode polygon in layers.margin_expanded_for_render_base)
            {
                for (int j = 0; j < polygon.Points.Length; j++)
                {
                    // The modulo joins the last polygon point back to the first, closing each
                    // outer wall loop.
                    int index = (j + 1) % polygon.Points.Length;
                    PointPair3 item = default(PointPair3);
                    item.first = new Vector32(polygon.Points[j], 0f);
                    item.second = new Vector32(polygon.Points[index], 0f);
                    PointPair3 pair = item;
                    BuildWallSegment(pair, settings.OuterWallThickness, settings, rayCasting, verts, tris, triangles, tips, ref outputCntr);
                }
            }

            if (stopped)
            {
                return;
            }

            // Outer-wall progress is reported once, after all outer polygons are processed.
            GetWriter()?.Invoke(ResourceStrings.ResourceString313697849() + StringPool.GetString(313760837) + outputCntr.ToString() + StringPool.GetString(313761022) + layers.margin_expanded_for_render_base.Count.ToString(), outputCntr, layers.margin_expanded_for_render_base.Count, string.Empty);
        }

        outputCntr = 0;
        if (layers.polydata_infill == null)
        {
            return;
        }

        foreach (PointPair3 pair2 in layers.polydata_infill)
        {
            BuildWallSegment(pair2, settings.InfillWallThickness, settings, rayCasting, verts, tris, triangles, tips, ref outputCntr);
            if (stopped)
            {
                return;
            }

            // Infill progress is reported after each segment, against the total infill segment
            // count.
            GetWriter()?.Invoke(ResourceStrings.LocalizedString080() + StringPool.GetString(313760837) + outputCntr.ToString() + StringPool.GetString(313761022) + layers.polydata_infill.Count.ToString(), outputCntr, layers.polydata_infill.Count, string.Empty);
        }
    }

    private void BuildWallSegment (PointPair3 line, float y, VolumeSupportSettings settings, VolumeMesher rayCasting, Vector32[] verts, Vector32[] tris, System.Collections.Generic.List<Triangle2> triangles, System.Collections.Generic.List<Annotation> tips, ref int outputCntr)
    {
        // Segments shorter than 5% of the wall thickness are skipped; a thickness of 1 drops
        // anything under 0.05.
        if (line.Length() < y * 0.05f)
        {
            return;
        }

        // A null profile means no sample hit the model, so the segment produces nothing and is not
        // counted.
        Vector2[] array = SampleGroundProfile(ref line, rayCasting, y);
        if (array == null)
        {
            return;
        }

        // Outlines are built in a local 2D frame where X runs along the segment from its first
        // point and Y is height.
        List<List<Vector2>> leftFloor = BuildWallOutline(ref line, settings, array, y, ref outputCntr);
        List<Vector2> list = null;
        if (settings.TipType == MiteZa.fsettings.VolumeSupportTipType.LineSupport)
        {
            list = BuildLineSupportOutline(ref line, settings, array);
        }

        // If face building throws for either outline, the segment is skipped without adding
        // triangles or counting.
        List<Triangle2> list2 = null;
        try
        {
            list2 = BuildExtrudedFaces(leftFloor, y);
            if (list != null)
            {
                System.Collections.Generic.List<Triangle2> range = BuildExtrudedFaces(new System.Collections.Generic.List<System.Collections.Generic.List<Vector2>> { list }, settings.WallTipThicknessTop);
                list2.AddRange(range);
            }
        }
        catch (System.Exception)
        {
            return;
        }

        Vector2 value = line.second.Xy() - line.first.Xy();
        float num = (float)System.Math.Atan2(value.VectorY, value.VectorX);
        // The flat local slab is stood upright, turned to the segment's heading from atan2 of its
        // XY direction, and moved to the segment's first point.
        Matrix42 transform = Matrix42.CreateRotationX(MathUtil.DegToRad * 90f) * Matrix42.CreateRotationZ(num) * Matrix42.CreateTranslation(line.first);
        // Any vertex that lands below Z = 0 after the transform is clamped onto the build plane.
        foreach (Triangle2 item in list2)
        {
            item.ApplyTransform(transform);
            Vector32 value2 = item.VertexB;
            if (value2.Z < 0f)
            {
                item.VertexB = new Vector32(value2.Xy(), 0f);
            }

            Vector32 value3 = item.fix;
            if (value3.Z < 0f)
            {
                item.fix = new Vector32(value3.Xy(), 0f);
            }

            Vector32 value4 = item.VertexA;
            if (value4.Z < 0f)
            {
                item.VertexA = new Vector32(value4.Xy(), 0f);
            }
        }

        triangles.AddRange(list2);
        if (settings.TipType == MiteZa.fsettings.VolumeSupportTipType.SphericalTips)
        {
            AddSegmentTips(ref line, settings, tips, array, rayCasting);
        }

        // The counter advances only for segments whose triangles were added.
        outputCntr++;
    }

    /// <summary>
    /// Places tips evenly along a wall segment. The count is max(1, floor(length / TipDistance)),
    /// the spacing is length / count, and the first tip sits half a spacing in. A length of 5 with
    /// TipDistance 2 gives 2 tips at 1.25 and 3.75. Heights come from the ground profile, whose X
    /// values are distances along the segment.
    /// </summary>
    private void AddSegmentTips (ref PointPair3 line, VolumeSupportSettings settings, System.Collections.Generic.List<Annotation> tips, Vector2[] groundPoints, VolumeMesher rayCasting)
    {
        float num = line.Length();
        int val = System.Math.Max(1, (int)(num / settings.TipDistance));
        float num2 = num / val;
        float num3 = num2 / 2f;
        Vector2 value = (line.second - line.first).Xy().Normalized();
        Vector2 value2 = value * num2;
        float num4 = value2.Length();
        float num5 = PrintSession.GetAngleCosine(settings.TipMaxSurfaceAngle);
        for (int i = 0; i < val; i++)
        {
            Vector2 value3 = line.first.Xy() + num3 * value + i * value2;
            float xpos = num3 + i * num4;
            float height = InterpolateHeight(xpos, groundPoints);
            Vector32 point = new Vector32(value3, height);
            // A tip is kept only where the Z of FindNearestVertex's result does not exceed the
            // cosine of TipMaxSurfaceAngle.
            if (!(rayCasting.FindNearestVertex(ref point).Z > num5))
            {
                float end2 = height + settings.TipDepth;
                float end3 = height - settings.VerticalPartOffset - settings.TipBeamDiameterBottom;
                tips.Add(new Annotation(new Vector32(value3, end3), new Vector32(value3, end2)));
            }
        }
    }

    /// <summary>
    /// Linearly interpolates Y at xpos from points sorted by ascending X, as SampleGroundProfile
    /// produces. It finds the last point at or before xpos and the first at or after it, clamping
    /// to the ends outside the range. Points (0,2) and (1,4) at xpos 0.25 give 2 + 2 × 0.25 = 2.5.
    /// </summary>
    public float InterpolateHeight (float xpos, Vector2[] groundPoints)
    {
        int index = -1;
        int num = -1;
        for (int i = 0; i < groundPoints.Length; i++)
        {
            if (!(groundPoints[i].VectorX <= xpos))
            {
                break;
            }

            index = i;
        }

        for (int j = 0; j < groundPoints.Length; j++)
        {
            if (groundPoints[j].VectorX >= xpos)
            {
                num = j;
                break;
            }
        }

        if (index == -1)
        {
            index = 0;
        }

        if (num == -1)
        {
            num = groundPoints.Length - 1;
        }

        // When both searches land on one point, its Y is returned directly, which also avoids
        // dividing by a zero X span.
        if (index == num)
        {
            return groundPoints[index].VectorY;
        }

        return groundPoints[index].VectorY + (groundPoints[num].VectorY - groundPoints[index].VectorY) * (xpos - groundPoints[index].VectorX) / (groundPoints[num].VectorX - groundPoints[index].VectorX);
    }

    /// <summary>
    /// Casts a ray straight up and returns the height of the hit with the smallest absolute W. It
    /// returns null when there is no hit or when FindNearestVertex reports a positive Z at the hit.
    /// </summary>
    private float? CastRayUp (ref Vector32 input, VolumeMesher rayCasting, List<ColorValue> raycastBuffer)
    {
        Vector32 next = new Vector32(input) + new Vector32(0f, 0f, 100000f);
        raycastBuffer.Clear();
        if (rayCasting.Intersect(ref input, ref next, 0f, raycastBuffer))
        {
            raycastBuffer = raycastBuffer.OrderBy((ColorValue p) => System.Math.Abs(p.W)).ToList();
            if (raycastBuffer.Count > 0)
            {
                ColorValue hit = raycastBuffer[0];
                Vector32 next2 = hit.GetXyz();
                if (rayCasting.FindNearestVertex(ref next2).Z > 0f)
                {
                    return default(float?);
                }

                return next2.Z;
            }
        }

        return default(float?);
    }

    /// <summary>
    /// Samples the surface height above a segment, at max(minSampleCount, floor(length /
    /// thickness)) evenly spaced points. Length 3 at thickness 1 gives 6 samples 0.6 apart. X holds
    /// the distance along the segment, so it ascends as the interpolation helpers require. A sample
    /// with no accepted hit keeps a default height of 1.5 × thickness. If no sample hits at all,
    /// null is returned.
    /// </summary>
    private Vector2[] SampleGroundProfile (ref PointPair3 pair, VolumeMesher castRay, float pixelRay)
    {
        Vector2 delta = pair.first.Xy() - pair.second.Xy();
        float length = delta.Length();
        Vector2[] array = new Vector2[System.Math.Max(minSampleCount, (int)(length / pixelRay))];
        Vector2 position = pair.first.Xy() + new Vector2(0.0013f, 0.0013f);
        Vector2 value2 = (pair.second.Xy() - pair.first.Xy()) / (array.Length - 1);
        float num2 = value2.Length();
        int num3 = 0;
        for (int i = 0; i < array.Length; i++)
        {
            // Rays start slightly above the plane at Z 0.1 and reach up to Z 10000.
            Vector32 next = new Vector32(position, 0.1f);
            Vector32 next2 = new Vector32(position, 10000f);
            List<ColorValue> list = new List<ColorValue>();
            array[i].VectorX = i * num2;
            array[i].VectorY = System.Math.Abs(pixelRay * 1.5f);
            if (castRay.Intersect(ref next, ref next2, 0f, list))
            {
                list = list.OrderBy((ColorValue p) => System.Math.Abs(p.W)).ToList();
                if (list.Count > 0)
                {
                    ColorValue hit = list[0];
                    Vector32 next3 = hit.GetXyz();
                    if (castRay.FindNearestVertex(ref next3).Z > 0f)
                    {
                        array[i].VectorY += 0f;
                    }
                    else
                    {
                        array[i].VectorY = next3.Z;
                        num3++;
                    }
                }
            }

            position += value2;
        }

        if (num3 == 0)
        {
            return null;
        }

        return array;
    }

    /// <summary>
    /// Returns the lowest Y over the points spanning xStart to xEnd, from the last point at or
    /// before xStart to the first at or after xEnd. X values 0–3 with Y 5, 3, 4, 6 over 0.5–1.5
    /// scan indices 0 to 2 and return 3.
    /// </summary>
    public float MinHeightInRange (float xStart, float xEnd, Vector2[] points)
    {
        int index = -1;
        int num = -1;
        for (int i = 0; i < points.Length; i++)
        {
            if (!(points[i].VectorX <= xStart))
            {
                break;
            }

            index = i;
        }

        for (int j = 0; j < points.Length; j++)
        {
            if (points[j].VectorX >= xEnd)
            {
                num = j;
                break;
            }
        }

        if (index == -1)
        {
            index = 0;
        }

        if (num == -1)
        {
            num = points.Length - 1;
        }

        float num2 = float.MaxValue;
        for (int k = index; k <= num; k++)
        {
            if (points[k].VectorY < num2)
            {
                num2 = points[k].VectorY;
            }
        }

        return num2;
    }

    /// <summary>
    /// Traces a wall outline in local coordinates. It runs along the floor from (0,0) to
    /// (length,0), cutting half-circle drainage notches along the way. It then returns right to
    /// left along the ground profile lowered by VerticalPartOffset, forming one closed loop without
    /// crossing. Extra circles above each hole are added as separate paths ahead of the outline.
    /// </summary>
    private System.Collections.Generic.List<System.Collections.Generic.List<Vector2>> BuildWallOutline (ref PointPair3 pair, VolumeSupportSettings settings, Vector2[] groundPoints, float travel, ref int count)
    {
        System.Collections.Generic.List<System.Collections.Generic.List<Vector2>> list = new System.Collections.Generic.List<System.Collections.Generic.List<Vector2>>();
        System.Collections.Generic.List<Vector2> leftFloor = new System.Collections.Generic.List<Vector2>();
        float x2 = pair.Length();
        float step = x2 / (groundPoints.Length - 1);
        float radius = settings.DrainageHoleDiameter / 2f;
        // Holes are cut only when drainage is on and the hole diameter is less than the segment
        // length plus twice the wall thickness.
        bool flag = settings.DrainageHoles && settings.DrainageHoleDiameter < x2 + 2f * travel;
        leftFloor.Add(new Vector2(0f, 0f));
        // Each hole takes 2.75 radii, which sets the hole count; the gaps then split the leftover
        // length evenly. Length 10 with diameter 2 gives 3 holes, gaps of 1, and centres at 2, 5
        // and 8.
        float num2 = 2f * radius + 0.75f * radius;
        int num3 = (int)(x2 / num2);
        float num4 = (x2 - num3 * 2f * radius) / (num3 + 1);
        if (flag)
        {
            for (float xpos = num4 + radius; xpos < x2 - travel; xpos += num4 + 2f * radius)
            {
                // value is the headroom above a hole: the lowest ground over its width minus
                // thickness, radius and VerticalPartOffset. The notch is cut only when it is
                // positive.
                float value = MinHeightInRange(xpos - radius, xpos + radius, groundPoints) - travel - radius - settings.VerticalPartOffset;
                if (value > 0f)
                {
                    // Keeping only points with Y above −0.001 leaves the upper half of the circle,
                    // which forms the notch in the floor edge.
                    List<Vector2> range = GeometryHelpers.GeneratePolygonVertices(new Vector2(xpos, 0f), radius, circleSegments, false).Where((Vector2 p) => p.VectorY > -0.001f).ToList();
                    leftFloor.AddRange(range);
                }

                // Further circles are stacked from 3 radii upward every 2.75 radii while below
                // value; radius 1 and value 8 give circles at 3 and 5.75.
                float x3 = 3f * radius;
                while (x3 < value)
                {
                    Vector2[] array = GeometryHelpers.GeneratePolygonVertices(new Vector2(xpos, x3), radius, circleSegments, false);
                    list.Add(array.ToList());
                    x3 += 2.75f * radius;
                }
            }
        }

        leftFloor.Add(new Vector2(x2, 0f));
        for (int num5 = 0; num5 < groundPoints.Length; num5++)
        {
            int num6 = groundPoints.Length - num5 - 1;
            leftFloor.Add(new Vector2(0f + num6 * step, groundPoints[num6].VectorY - settings.VerticalPartOffset));
        }

        list.Add(leftFloor);
        return list;
    }

    private System.Collections.Generic.List<Vector2> BuildLineSupportOutline (ref PointPair3 pair, VolumeSupportSettings settings, Vector2[] groundPoints)
    {
        System.Collections.Generic.List<Vector2> list = new System.Collections.Generic.List<Vector2>();
        // Builds a closed band for a line-support tip. The bottom edge runs left to right at
        // ground minus offset and wallGap, and the top edge runs back right to left at ground plus
        // WallTipDepth.
        float num = pair.Length() / (groundPoints.Length - 1);
        for (int i = 0; i < groundPoints.Length; i++)
        {
            list.Add(new Vector2(i * num, groundPoints[i].VectorY - settings.VerticalPartOffset - wallGap));
        }

        for (int j = 0; j < groundPoints.Length; j++)
        {
            int index = groundPoints.Length - j - 1;
            list.Add(new Vector2(0f + index * num, groundPoints[index].VectorY + settings.WallTipDepth));
        }

        return list;
    }

    /// <summary>
    /// Turns 2D paths into a slab centred on Z = 0. Face triangles are built with half the
    /// thickness, copied, shifted down by the full thickness and flipped to face the other way.
    /// Side quads then span Z −r to r along every path edge, so thickness 1 gives r 0.5.
    /// </summary>
    private System.Collections.Generic.List<Triangle2> BuildExtrudedFaces (System.Collections.Generic.List<System.Collections.Generic.List<Vector2>> paths, float thickness)
    {
        float r = 0.5f * thickness;
        System.Collections.Generic.List<Triangle2> list = FaceBuilder.BuildLayerFaces(paths, r, false, 5000f, null);
        // Iterating a snapshot lets the copies be appended to the same list without disturbing the
        // loop.
        foreach (Triangle2 item in list.ToList())
        {
            Triangle2 copy = item.Clone();
            copy.Translate(new Vector32(0f, 0f, 0f - thickness));
            copy.Flip();
            list.Add(copy);
        }

        foreach (System.Collections.Generic.List<Vector2> path in paths)
        {
            for (int i = 0; i < path.Count; i++)
            {
                // The modulo closes each path, so the last point also gets a side quad back to the
                // first.
                int index = (i + 1) % path.Count;
                Vector32 topLP = new Vector32(path[i], 0f - r);
                Vector32 topRP = new Vector32(path[index], 0f - r);
                Vector32 downLP = new Vector32(path[i], r);
                Vector32 downRP = new Vector32(path[index], r);
                Triangle2 item2 = new Triangle2(topLP, topRP, downRP);
                Triangle2 item3 = new Triangle2(topLP, downRP, downLP);
                list.Add(item2);
                list.Add(item3);
            }
        }

        return list;
    }
}
