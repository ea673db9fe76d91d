/*
 * Slices a triangle mesh into horizontal contour polygons, one set per layer height. Build
 * transforms the mesh vertices, pushes any vertex lying too close to a layer plane off it, and
 * assigns each triangle to every layer plane its Z range spans. It then slices each level in
 * parallel: SliceLayer cuts that layer's triangles into segments, ChainSegments links the segments
 * through triangle neighbours, JoinChains closes open chains, and AddCurve stores the resulting
 * polygons by level. FinalizeLinks or LinkNeighbors then relate polygons on adjacent levels using
 * the mesh and transformed points, so ClearCaches, which drops those points, has to come after
 * linking.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

internal sealed class ContourBuilder
{
    public Guid Id;
    private int progressIndex;
    private int progressTotal;
    private FoldableMesh mesh;
    /// <summary>
    /// Mesh vertices after the displayed transform and snapping, indexed like the mesh's vertex
    /// array; filled by TransformPoints.
    /// </summary>
    private Point3D[] points;
    /// <summary>
    /// Per-triangle vectors from the mesh's display vertices, indexed by triangle number (a
    /// segment's PartIndex); their XY orients segments and chains, and their Z sets polygon line
    /// width and tolerance.
    /// </summary>
    private Vector32[] faceVectors;
    /// <summary>
    /// Starts at double.MinValue and only grows through Point3D.Max, so despite its name it ends as
    /// the upper corner of the transformed points.
    /// </summary>
    private Point3D start;
    /// <summary>
    /// Starts at double.MaxValue and only shrinks through Point3D.Min, so it ends as the lower
    /// corner of the transformed points.
    /// </summary>
    private Point3D end;
    private BoundingBox3 bounds;
    /// <summary>
    /// Lowest and highest absolute layer index that any triangle reaches; curve level 0 corresponds
    /// to layer firstIndex.
    /// </summary>
    private int firstIndex;
    private int lastIndex;
    /// <summary>
    /// Set to the height of layer firstIndex; also the base height when uniformSpacing is on.
    /// </summary>
    private double threshold;
    private double minValue;
    private double layerStep;
    /// <summary>
    /// One thousandth of the thinnest layer's thickness, e.g. 0.2 gives 0.0002; vertices closer
    /// than this to a layer height are pushed this far away from it.
    /// </summary>
    private double snapDistance;
    /// <summary>
    /// Number of levels to slice, lastIndex - firstIndex + 1 after triangle assignment, or
    /// ForcedCount when that is positive.
    /// </summary>
    private int minCount;
    private bool useThreads;
    private bool showProgress;
    private float simplifyTolerance;
    /// <summary>
    /// When positive, overrides the level count computed from the mesh.
    /// </summary>
    public int ForcedCount = -1;
    public bool TrackSegments;
    public bool ExportIndices;
    private List<LayerInfo> layers;
    private bool uniformSpacing;
    /// <summary>
    /// Triangle numbers per absolute layer index, filled by AssignTrianglesToLayers and read by
    /// SliceLayer.
    /// </summary>
    private List<int>[] layerTriangles;
    /// <summary>
    /// Finished polygons per relative level; index i holds the contours at layer firstIndex + i.
    /// </summary>
    private List<Polygon>[] curves;
    private bool isSecondary;
    private bool isReversed;
    private Guid key;
    public Stopwatch InterpTimer = new Stopwatch();
    public Stopwatch SortTimer = new Stopwatch();
    public Stopwatch ChainTimer = new Stopwatch();
    public Stopwatch SpareTimer = new Stopwatch();
    public Stopwatch CurveTimer = new Stopwatch();
    public Stopwatch IndexTimer = new Stopwatch();

    /// <summary>
    /// Start and end are seeded with extreme values so the first real point replaces both in
    /// TransformPoints.
    /// </summary>
    public ContourBuilder(Guid id, Guid key, FoldableMesh mesh, bool isSecondary = false)
    {
        Id = id;
        SetStart(new Point3D(double.MinValue));
        SetEnd(new Point3D(double.MaxValue));
        SetIsSecondary(isSecondary);
        SetMesh(mesh);
        SetKey(key);
    }

    private FoldableMesh GetMesh()
    {
        return mesh;
    }

    private void SetMesh(FoldableMesh value)
    {
        mesh = value;
    }

    private Point3D[] GetPoints()
    {
        return points;
    }

    private void SetPoints(Point3D[] value)
    {
        points = value;
    }

    private Vector32[] GetFaceVectors()
    {
        return faceVectors;
    }

    private void SetFaceVectors(Vector32[] value)
    {
        faceVectors = value;
    }

    public Point3D GetStart()
    {
        return start;
    }

    public void SetStart(Point3D value)
    {
        start = value;
    }

    public Point3D GetEnd()
    {
        return end;
    }

    public void SetEnd(Point3D value)
    {
        end = value;
    }

    public BoundingBox3 GetBounds()
    {
        return bounds;
    }

    public void SetBounds(BoundingBox3 value)
    {
        bounds = value;
    }

    public int GetFirstIndex()
    {
        return firstIndex;
    }

    public void SetFirstIndex(int value)
    {
        firstIndex = value;
    }

    public int GetLastIndex()
    {
        return lastIndex;
    }

    public void SetLastIndex(int value)
    {
        lastIndex = value;
    }

    public double GetThreshold()
    {
        return threshold;
    }

    public void SetThreshold(double value)
    {
        threshold = value;
    }

    public double GetMinValue()
    {
        return minValue;
    }

    public void SetMinValue(double value)
    {
        minValue = value;
    }

    private double GetLayerStep()
    {
        return layerStep;
    }

    private double GetSnapDistance()
    {
        return snapDistance;
    }

    private void SetSnapDistance(double value)
    {
        snapDistance = value;
    }

    public int GetMinCount()
    {
        return minCount;
    }

    public void SetMinCount(int value)
    {
        minCount = value;
    }

    private List<int>[] GetLayerTriangles()
    {
        return layerTriangles;
    }

    private void SetLayerTriangles(List<int>[] value)
    {
        layerTriangles = value;
    }

    public List<Polygon>[] GetCurves()
    {
        return curves;
    }

    public void SetCurves(List<Polygon>[] value)
    {
        curves = value;
    }

    private bool GetIsSecondary()
    {
        return isSecondary;
    }

    private void SetIsSecondary(bool value)
    {
        isSecondary = value;
    }

    public bool GetIsReversed()
    {
        return isReversed;
    }

    public void SetIsReversed(bool value)
    {
        isReversed = value;
    }

    public Guid GetKey()
    {
        return key;
    }

    public void SetKey(Guid value)
    {
        key = value;
    }

    /// <summary>
    /// Sums vertex counts over all levels; curves must already exist (Build has run), otherwise the
    /// foreach has nothing to enumerate and throws.
    /// </summary>
    public int CountCurvePoints()
    {
        var total = 0;
        foreach (var layer in GetCurves())
        {
            foreach (var polygon in layer)
            {
                total += polygon.Vertices.Count;
            }
        }

        return total;
    }

    /// <summary>
    /// Turns a relative level into an absolute layer index, e.g. firstIndex 5 and level 2 give
    /// layer 7.
    /// </summary>
    public int OffsetLevel(int index)
    {
        return index + GetFirstIndex();
    }

    /// <summary>
    /// MemberwiseClone is shallow, so the copy shares mesh, points, face vectors, layer triangles
    /// and the stopwatches with this instance. Only start, end, bounds and curves are replaced.
    /// </summary>
    public ContourBuilder ShiftedCopy(Guid id, Vector2d offset)
    {
        var copy = (ContourBuilder)MemberwiseClone();
        copy.SetStart(GetStart() + new Point3D(offset));
        copy.SetEnd(GetEnd() + new Point3D(offset));
        // Bounds are cloned before translating so that moving the copy leaves this instance's box
        // where it was.
        copy.SetBounds(GetBounds().Clone());
        copy.GetBounds().Translate(new Vector32((float)offset.X, (float)offset.Y, 0f));
        // Each polygon is cloned with the offset and the new id, so the copy's curves are
        // independent lists, although its own Id field keeps the source value.
        copy.SetCurves(new List<Polygon>[GetCurves().Length]);
        for (var i = 0; i < GetCurves().Length; i++)
        {
            copy.GetCurves()[i] = new List<Polygon>(GetCurves()[i].Count);
            foreach (var polygon in GetCurves()[i])
            {
                var shifted = polygon.CloneWithOffset(id, offset);
                copy.GetCurves()[i].Add(shifted);
            }
        }

        return copy;
    }

    /// <summary>
    /// Runs the whole slicing pipeline. Points must be transformed before triangles are assigned to
    /// layers, because assignment reads the transformed Z values, and slicing needs both.
    /// </summary>
    public void Build(bool showProgress, bool useThreads, float simplifyTolerance, Func<bool> isCancelled, int progressIndex, int progressTotal, float spacing, List<LayerInfo> layers, LookupEntry[] lookup)
    {
        uniformSpacing = false;
        this.layers = layers;
        // Layers must be non-empty here; Min on an empty list throws.
        SetSnapDistance(layers.Min(layer => layer.Thickness) / 1000.0f);
        this.useThreads = useThreads;
        this.showProgress = showProgress;
        this.simplifyTolerance = simplifyTolerance;
        this.progressIndex = progressIndex;
        this.progressTotal = progressTotal;
        SetLayerTriangles(new List<int>[layers.Count]);
        for (var i = 0; i < layers.Count; i++)
        {
            GetLayerTriangles()[i] = new List<int>();
        }

        TransformPoints(lookup);
        AssignTrianglesToLayers(lookup);
        // If no triangle reached any layer, minCount keeps its earlier value, 0 on a fresh
        // instance, and the builder ends with an empty curve array.
        if (GetMinCount() < 1)
        {
            SetCurves(new List<Polygon>[0]);
            return;
        }

        if (ForcedCount > 0)
        {
            SetMinCount(ForcedCount);
        }

        // One polygon list per relative level; BuildLayer's parallel iterations each add only to
        // their own index.
        SetCurves(new List<Polygon>[GetMinCount()]);
        for (var i = 0; i < GetMinCount(); i++)
        {
            GetCurves()[i] = new List<Polygon>();
        }

        var stopwatch = new Stopwatch();
        stopwatch.Start();
        BuildLayers(isCancelled);
        stopwatch.Start();
        DebugDraw.LogDebugOutput("Adding xyz points to triangles: " + stopwatch.ElapsedMilliseconds + " ms");
    }

    /// <summary>
    /// Transforms every mesh vertex into display space and records the extents. The lookup table is
    /// indexed by Z in thousandths, truncated, so z = 1.2345 reads entries 1234 and 1235.
    /// </summary>
    private void TransformPoints(LookupEntry[] lookup)
    {
        SetPoints(new Point3D[GetMesh().GetVertices().Length]);
        Point3D point;
        int i, index, layerIndex, nextLayerIndex;
        float layerHeight;
        var transform = GetMesh().GetDisplayedTransform(false);
        var threadCount = 0;
        var mtpTime = 0;
        for (i = 0; i < GetMesh().GetVertices().Length; i++)
        {
            point = Vector32.Transform(GetMesh().GetVertices()[i], transform).ToDouble();
            index = (int)(point.Z * 1000.0);
            var nextIndex = index + 1;
            layerIndex = -1;
            nextLayerIndex = -1;
            // Entries outside the table leave both layer indices at -1, and the vertex is then
            // kept unsnapped.
            if (lookup.Length > index && index > -1)
            {
                layerIndex = lookup[index].LayerIndex;
                if (lookup.Length > nextIndex)
                {
                    nextLayerIndex = lookup[index + 1].LayerIndex;
                }
            }

            if (layerIndex > -1 || nextLayerIndex > -1)
            {
                // The entry one step above takes precedence, so the layer checked is the one the
                // vertex's thousandth cell rounds up toward.
                if (nextLayerIndex > -1)
                {
                    layerIndex = nextLayerIndex;
                }

                layerHeight = layers[layerIndex].Height;
                // SliceLayer compares with strict inequalities, so a vertex lying exactly on a
                // layer plane would not be counted on either side. Pushing it away by snapDistance
                // prevents that: with a height of 1.0 and a snap distance of 0.0002, z = 0.99995
                // becomes 0.99975.
                if (Math.Abs(layerHeight - point.Z) < GetSnapDistance())
                {
                    if (point.Z > layerHeight)
                    {
                        point = new Point3D(point.X, point.Y, point.Z + GetSnapDistance());
                    }
                    else
                    {
                        point = new Point3D(point.X, point.Y, point.Z - GetSnapDistance());
                    }
                }
            }

            GetPoints()[i] = point;
            // NaN heights are stored but kept out of the extents, so they cannot poison the
            // bounds.
            if (!double.IsNaN(point.Z))
            {
                SetStart(Point3D.Max(GetStart(), point));
                SetEnd(Point3D.Min(GetEnd(), point));
            }
        }

        IndexTimer.Start();
        // Face vectors are taken directly from the mesh's display vertices and indexed later by
        // triangle number.
        SetFaceVectors(GetMesh().GetDisplayVertices());
        IndexTimer.Stop();
        DebugDraw.LogDebugOutput("OpenTK4 threads: " + threadCount);
        DebugDraw.LogDebugOutput("Mtp time: " + mtpTime);
        // End holds the lower corner and start the upper one, so they are passed in that order.
        SetBounds(new BoundingBox3(GetEnd().ToFloat(), GetStart().ToFloat()));
    }

    /// <summary>
    /// Works out, for each triangle, the range of layers whose height lies strictly between its
    /// lowest and highest Z, and adds the triangle to each of them. Worked example: layers at 0.2,
    /// 0.4 and 0.6 with a triangle spanning Z 0.3 to 0.5 put the triangle only in layer 1.
    /// </summary>
    private void AssignTrianglesToLayers(LookupEntry[] lookup)
    {
        SetFirstIndex(int.MaxValue);
        SetLastIndex(int.MinValue);
        int layerIndex, triangle, lowIndex, highIndex;
        double minZ;
        double maxZ;
        int corner;
        double z;
        int firstLayer, lastLayer, layer, i;
        for (triangle = 0; triangle < GetMesh().GetTriangles().Length; triangle++)
        {
            minZ = double.MaxValue;
            maxZ = double.MinValue;
            for (corner = 0; corner < 3; corner++)
            {
                z = GetPoints()[GetMesh().GetTriangles()[triangle].Vertices[corner]].Z;
                if (z < minZ)
                {
                    minZ = z;
                }

                if (z > maxZ)
                {
                    maxZ = z;
                }
            }

            // Converting to thousandths matches the lookup table's indexing; negative minima are
            // clamped to entry 0.
            lowIndex = (int)(minZ * 1000.0);
            highIndex = (int)(maxZ * 1000.0);
            if (lowIndex < 0)
            {
                lowIndex = 0;
            }

            // Triangles lying entirely below the table or above its end are skipped.
            if (highIndex >= 0 && lowIndex <= lookup.Length - 1)
            {
                if (highIndex > lookup.Length - 1)
                {
                    highIndex = lookup.Length - 1;
                }

                firstLayer = -1;
                lastLayer = -1;
                layerIndex = lookup[lowIndex].LayerIndex;
                // The layer at the low cell counts only if it lies above the triangle's minimum;
                // otherwise the next layer upward is used, and the triangle is skipped if there is
                // none.
                if (layerIndex != -1 && layers[layerIndex].Height > minZ)
                {
                    firstLayer = layerIndex;
                }
                else
                {
                    var next = lookup[lowIndex].NextLayerIndex;
                    if (next == -1)
                    {
                        continue;
                    }

                    firstLayer = next;
                }

                layerIndex = lookup[highIndex].LayerIndex;
                // Mirrors the low end: the layer at the high cell counts only if it lies below the
                // maximum, otherwise the previous layer, and the triangle is skipped if there is
                // none.
                if (layerIndex != -1 && layers[layerIndex].Height < maxZ)
                {
                    lastLayer = layerIndex;
                }
                else
                {
                    var previous = lookup[highIndex].PreviousLayerIndex;
                    if (previous == -1)
                    {
                        continue;
                    }

                    lastLayer = previous;
                }

                for (layer = firstLayer; layer <= lastLayer; layer++)
                {
                    GetLayerTriangles()[layer].Add(triangle);
                }

                SetFirstIndex(Math.Min(GetFirstIndex(), firstLayer));
                SetLastIndex(Math.Max(GetLastIndex(), lastLayer));
            }
        }

        // Both sentinels unchanged means no triangle reached any layer, so the count, threshold
        // and min value are left as they were.
        if (GetFirstIndex() == int.MaxValue && GetLastIndex() == int.MinValue)
        {
            return;
        }

        // Threshold receives the lowest covered layer's height and minValue the highest.
        SetMinCount(GetLastIndex() - GetFirstIndex() + 1);
        SetThreshold(layers[GetFirstIndex()].Height);
        SetMinValue(layers[GetLastIndex()].Height);
        for (i = 0; i < GetMinCount(); i++)
        {
            GetLayerTriangles()[i]?.TrimExcess();
        }
    }

    /// <summary>
    /// Slices levels 0 to minCount - 1 through the cancellable parallel helper, threaded only when
    /// useThreads is set; the progress text adds the batch position when progress is shown.
    /// </summary>
    private void BuildLayers(Func<bool> isCancelled)
    {
        var text = ResourceStrings.LocalizedString1652();
        if (showProgress)
        {
            text = text + "\n" + progressIndex + " - " + progressTotal + " - ";
        }

        ParallelHelper.ParallelForCancellable(showProgress, useThreads, text, isCancelled, 0, GetMinCount(), BuildLayer);
    }

    /// <summary>
    /// Stamps every polygon on every level with the same walk index.
    /// </summary>
    public void SetCurveLevel(int level)
    {
        foreach (var layer in GetCurves())
        {
            foreach (var polygon in layer)
            {
                polygon.WalkIndex = level;
            }
        }
    }

    /// <summary>
    /// Cuts each triangle of the level's layer at the given height. A triangle whose vertices lie
    /// strictly on both sides crosses exactly two of its edges; edge k runs from vertex k to k+1
    /// and is paired with Neighbors[k], the triangle sharing that edge.
    /// </summary>
    private void SliceLayer(double height, int level)
    {
        InterpTimer.Start();
        var startPoint = Point3D.Zero;
        var endPoint = Point3D.Zero;
        var startNeighbor = -1;
        var endNeighbor = -1;
        var index = OffsetLevel(level);
        // In uniform mode the level number is used directly as the layer index, without adding
        // firstIndex.
        if (uniformSpacing)
        {
            index = level;
        }

        var count = GetLayerTriangles()[index].Count;
        var found = 0;
        // Sized for the worst case of one segment per triangle and trimmed afterwards.
        var segments = new EdgeSegment[count];
        for (var i = 0; i < count; i++)
        {
            var triangle = GetLayerTriangles()[index][i];
            var p0 = GetPoints()[GetMesh().GetTriangles()[triangle].Vertices[0]];
            var p1 = GetPoints()[GetMesh().GetTriangles()[triangle].Vertices[1]];
            var p2 = GetPoints()[GetMesh().GetTriangles()[triangle].Vertices[2]];
            var x0 = p0.X;
            var y0 = p0.Y;
            var z0 = p0.Z;
            var x1 = p1.X;
            var y1 = p1.Y;
            var z1 = p1.Z;
            var x2 = p2.X;
            var y2 = p2.Y;
            var z2 = p2.Z;
            double ratio;
            var hasStart = false;
            var hasEnd = false;
            if ((z0 > height && z1 < height) || (z1 > height && z0 < height))
            {
                hasStart = true;
                startNeighbor = GetMesh().GetTriangles()[triangle].Neighbors[0];
                // Linear interpolation along the edge; e.g. z0 = 0, z1 = 2 and height 0.5 give
                // ratio 0.25, a quarter of the way from p0 to p1.
                ratio = (height - z0) / (z1 - z0);
                startPoint.X = x0 + (x1 - x0) * ratio;
                startPoint.Y = y0 + (y1 - y0) * ratio;
                startPoint.Z = z0 + (z1 - z0) * ratio;
            }

            // If edge 0-1 already gave the start, a crossing on edge 1-2 becomes the end;
            // otherwise it becomes the start.
            if ((z1 > height && z2 < height) || (z2 > height && z1 < height))
            {
                if (hasStart)
                {
                    hasEnd = true;
                    endNeighbor = GetMesh().GetTriangles()[triangle].Neighbors[1];
                    ratio = (height - z1) / (z2 - z1);
                    endPoint.X = x1 + (x2 - x1) * ratio;
                    endPoint.Y = y1 + (y2 - y1) * ratio;
                    endPoint.Z = z1 + (z2 - z1) * ratio;
                }
                else
                {
                    hasStart = true;
                    startNeighbor = GetMesh().GetTriangles()[triangle].Neighbors[1];
                    ratio = (height - z1) / (z2 - z1);
                    startPoint.X = x1 + (x2 - x1) * ratio;
                    startPoint.Y = y1 + (y2 - y1) * ratio;
                    startPoint.Z = z1 + (z2 - z1) * ratio;
                }
            }

            // Edge 2-0 is checked only when no end has been found yet, so no more than two
            // crossings are recorded per triangle.
            if (!hasEnd && ((z2 > height && z0 < height) || (z0 > height && z2 < height)))
            {
                hasEnd = true;
                endNeighbor = GetMesh().GetTriangles()[triangle].Neighbors[2];
                ratio = (height - z2) / (z0 - z2);
                endPoint.X = x2 + (x0 - x2) * ratio;
                endPoint.Y = y2 + (y0 - y2) * ratio;
                endPoint.Z = z2 + (z0 - z2) * ratio;
            }

            // Triangles with fewer than two crossings contribute nothing. Each segment stores its
            // own triangle and the neighbours across its start and end edges, and is flipped when
            // IsOnSegment rejects its direction against the face vectors.
            if (hasStart && hasEnd)
            {
                segments[found].Assign(startPoint.ToVector2d(), endPoint.ToVector2d(), triangle, startNeighbor, endNeighbor);
                if (!segments[found].IsOnSegment(GetFaceVectors()))
                {
                    segments[found].Reverse();
                }

                found++;
            }
        }

        InterpTimer.Stop();
        if (found < segments.Length)
        {
            var trimmed = new EdgeSegment[found];
            Array.Copy(segments, 0, trimmed, 0, found);
            segments = trimmed;
        }

        ChainSegments(segments, height, level);
    }

    /// <summary>
    /// Links segments into chains by following neighbour triangle indices: StartWeight and
    /// EndWeight are matched against other segments' PartIndex keys. Closed chains become polygons
    /// at once, and open ones are passed on to JoinChains.
    /// </summary>
    private void ChainSegments(EdgeSegment[] segments, double height, int level)
    {
        SortTimer.Start();
        // Keyed by triangle number; since each triangle yields at most one segment per layer, keys
        // do not repeat. Segments whose start and end neighbours are both -1 are left out.
        var open = new Dictionary<int, EdgeSegment>();
        foreach (var segment in segments)
        {
            if (segment.StartWeight != -1 || segment.EndWeight != -1)
            {
                open.Add(segment.PartIndex, segment);
            }
        }

        var chains = new List<List<EdgeSegment>>();
        while (open.Count > 0)
        {
            var chain = new List<EdgeSegment>();
            var first = open.First().Value;
            // If the seed segment has no end neighbour it is turned round, so the forward walk has
            // somewhere to go.
            if (first.EndWeight == -1)
            {
                first.Reverse();
            }

            var startIndex = first.PartIndex;
            var previous = startIndex;
            var backward = first.StartWeight;
            var next = first.EndWeight;
            open.Remove(startIndex);
            chain.Add(first);
            var reversed = false;
            // Walks forward from the seed along end neighbours. When that runs out, it restarts
            // once from the seed's start neighbour and walks backward. A neighbour whose
            // orientation opposes the walking direction stops the walk, and reaching the seed's
            // triangle again closes the loop.
            while (true)
            {
                if (next != -1 && open.ContainsKey(next))
                {
                    var segment = open[next];
                    if ((segment.StartWeight == previous && reversed) || (segment.EndWeight == previous && !reversed))
                    {
                        break;
                    }

                    open.Remove(next);
                    if (segment.StartWeight == previous)
                    {
                        previous = next;
                        next = segment.EndWeight;
                        chain.Add(segment);
                    }
                    else if (segment.EndWeight == previous)
                    {
                        previous = next;
                        next = segment.StartWeight;
                        chain.Insert(0, segment);
                    }

                    if (next == startIndex)
                    {
                        break;
                    }
                }
                else
                {
                    if (reversed || backward == -1)
                    {
                        break;
                    }

                    next = backward;
                    previous = startIndex;
                    reversed = true;
                }
            }

            ChainTimer.Start();
            // Chains of two or fewer segments are discarded.
            if (chain.Count > 2)
            {
                // Each real segment votes by the sign of the 2D cross product between its face
                // vector's XY and its direction; a negative total reverses the chain order and
                // every segment, so that all chains turn the same way.
                var winding = 0;
                foreach (var segment in chain)
                {
                    if (segment.PartIndex >= 0)
                    {
                        var normal = GetFaceVectors()[segment.PartIndex].ToVector2();
                        if (normal.X * (segment.End.Y - segment.Start.Y) -
                            normal.Y * (segment.End.X - segment.Start.X) > 0.0)
                        {
                            winding++;
                        }
                        else
                        {
                            winding--;
                        }
                    }
                }

                if (winding < 0)
                {
                    chain.Reverse();
                    for (var j = 0; j < chain.Count; j++)
                    {
                        chain[j] = chain[j].Reverse();
                    }
                }

                // The chain is closed when its first and last segments name each other as
                // neighbours; only then does it go straight to AddCurve.
                if (chain[0].PartIndex == chain[chain.Count - 1].EndWeight &&
                    chain[chain.Count - 1].PartIndex == chain[0].StartWeight)
                {
                    AddCurve(chain, height, level);
                }
                else
                {
                    chains.Add(chain);
                }
            }

            ChainTimer.Stop();
        }

        JoinChains(chains, level, height);
        SortTimer.Stop();
    }

    /// <summary>
    /// Closes chains that did not link up through the mesh by adding bridging segments with
    /// PartIndex -2. The start and end of these bridges are both taken from existing chain ends.
    /// </summary>
    public void JoinChains(List<List<EdgeSegment>> chains, int level, double height)
    {
        if (chains.Count == 1)
        {
            var chain = chains.First();
            chain.Add(new EdgeSegment(chain.Last().End, chain.First().Start, -2, chain.Last().EndWeight,
                chain.First().StartWeight));
            AddCurve(chain, height, level);
            return;
        }

        if (chains.Count > 1)
        {
            var gaps = new List<GapRange>(chains.Count);
            // For each chain, Length is the gap between its own end and start, and MinGap is the
            // distance from its end to the nearest start of any other chain.
            foreach (var chain in chains)
            {
                var gap = new GapRange { MinGap = double.MaxValue };
                gap.Length = (chain.First().Start - chain.Last().End).Length();
                var chainEnd = chain[chain.Count - 1].End;
                foreach (var other in chains)
                {
                    if (other != chain)
                    {
                        var distance = (other.First().Start - chainEnd).Length();
                        if (distance < gap.MinGap)
                        {
                            gap.MinGap = distance;
                        }
                    }
                }

                gaps.Add(gap);
            }

            var remaining = new List<List<EdgeSegment>>();
            for (var i = 0; i < gaps.Count; i++)
            {
                // A chain whose own gap is smaller than the distance to any other chain is closed
                // by itself. For example, a gap of 0.01 against a nearest other start of 0.5
                // closes the chain alone.
                if (gaps[i].Length < gaps[i].MinGap)
                {
                    var chain = chains[i];
                    chain.Add(new EdgeSegment(chain.Last().End, chain.First().Start, -2,
                        chain.Last().EndWeight, chain.First().StartWeight));
                    AddCurve(chain, height, level);
                }
                else
                {
                    remaining.Add(chains[i]);
                }
            }

            chains = remaining;
            // Greedily joins the closest end-to-start pair. The pair search includes a chain with
            // itself, so when a chain's own gap is the smallest it is closed and emitted;
            // otherwise the second chain is appended to the first through a bridge, and the pair
            // counts as one chain from then on.
            while (chains.Count > 1)
            {
                List<EdgeSegment> first = null;
                List<EdgeSegment> second = null;
                var best = double.MaxValue;
                foreach (var chain in chains)
                {
                    foreach (var other in chains)
                    {
                        var distance = (other.First().Start - chain.Last().End).Length();
                        if (distance < best)
                        {
                            best = distance;
                            first = chain;
                            second = other;
                        }
                    }
                }

                if (first == second)
                {
                    first.Add(new EdgeSegment(first.Last().End, second.First().Start, -2,
                        first.Last().EndWeight, second.First().StartWeight));
                    chains.Remove(first);
                    AddCurve(first, height, level);
                }
                else
                {
                    first.Add(new EdgeSegment(first.Last().End, second.First().Start, -2,
                        first.Last().EndWeight, second.First().StartWeight));
                    first.AddRange(second);
                    chains.Remove(second);
                }
            }

            // The single chain left, if any, is closed back onto itself.
            foreach (var chain in chains)
            {
                chain.Add(new EdgeSegment(chain.Last().End, chain.First().Start, -2, chain.Last().EndWeight,
                    chain.First().StartWeight));
                AddCurve(chain, height, level);
            }
        }
    }

    /// <summary>
    /// Turns a closed chain into a polygon on the given relative level. Each segment's start
    /// becomes a vertex, since consecutive segments share their end and start points.
    /// </summary>
    public void AddCurve(List<EdgeSegment> segments, double height, int level)
    {
        var vertices = new List<Vector2d>(segments.Count);
        for (var i = 0; i < segments.Count; i++)
        {
            vertices.Add(segments[i].Start);
        }

        // Layers are indexed absolutely, so the level is offset before the thickness is looked up.
        var layerThickness = layers[OffsetLevel(level)].Thickness;
        CurveTimer.Start();
        var polygon = new Polygon(vertices, height, 0,
            GetIsSecondary(), OffsetLevel(level), GetIsReversed(), Id, GetKey(), layerThickness);
        foreach (var segment in segments)
        {
            // Bridging segments (PartIndex -2) have no triangle and are left out of the width and
            // tolerance, which take the minimum and maximum face-vector Z combined with the values
            // the polygon already holds.
            if (segment.PartIndex >= 0)
            {
                var z = GetFaceVectors()[segment.PartIndex].Z;
                polygon.SetLineWidth(Math.Min(z, polygon.GetLineWidth()));
                polygon.SetTolerance(Math.Max(z, polygon.GetTolerance()));
            }
        }

        if (ExportIndices)
        {
            polygon.SetMeshPoints(new List<Vector32>(segments.Count));
            for (var i = 0; i < segments.Count; i++)
            {
                if (segments[i].PartIndex < 0)
                {
                    // Bridging segments get UnitZ, so the list stays one entry per segment, in
                    // line with the vertices.
                    polygon.GetMeshPoints().Add(Vector32.UnitZ);
                }
                else
                {
                    polygon.GetMeshPoints().Add(GetFaceVectors()[segments[i].PartIndex]);
                }
            }
        }

        if (TrackSegments)
        {
            // The set includes -2 whenever the polygon contains a bridging segment.
            polygon.SetConnectedIndices(new HashSet<int>(segments.Select(segment => segment.PartIndex)));
        }

        GetCurves()[level].Add(polygon);
        CurveTimer.Stop();
    }

    /// <summary>
    /// Runs LinkLayer over every level without threads, relating each polygon to the polygons on
    /// the level below and the level above; the mesh and points must still be present.
    /// </summary>
    public void FinalizeLinks(Func<bool> isCancelled, bool showProgress)
    {
        if (GetCurves() == null)
        {
            return;
        }

        ParallelHelper.ParallelForCancellable(showProgress, false, "SetHasNeighbors: ", isCancelled, 0, GetCurves().Length, LinkLayer);
    }

    /// <summary>
    /// Like FinalizeLinks but only looks downward: level 0 gets an empty contained list, and every
    /// other level is matched against the level below it.
    /// </summary>
    public void LinkNeighbors(Func<bool> isCancelled, bool showProgress)
    {
        if (GetCurves() == null)
        {
            return;
        }

        ParallelHelper.ParallelForCancellable(showProgress, false, "BuildNeighbors: ", isCancelled, 0, GetCurves().Length,
            delegate(int index, ParallelLoopState _)
            {
                foreach (var polygon in GetCurves()[index])
                {
                    if (index > 0)
                    {
                        polygon.AssignContained(GetCurves()[index - 1], GetMesh(), GetPoints());
                    }
                    else
                    {
                        polygon.SetContainedPolygons(new List<Polygon>());
                    }
                }
            });
    }

    /// <summary>
    /// Releases the per-vertex and per-triangle arrays after slicing and linking; linking after
    /// this would pass null points to the polygons.
    /// </summary>
    public void ClearCaches()
    {
        SetLayerTriangles(null);
        SetPoints(null);
        SetFaceVectors(null);
    }

    /// <summary>
    /// Slices one relative level; in uniform mode the height is threshold plus index times
    /// layerStep, otherwise it is the height of layer firstIndex + index.
    /// </summary>
    private void BuildLayer(int index, ParallelLoopState state)
    {
        var height = 0.0;
        if (uniformSpacing)
        {
            height = GetThreshold() + index * GetLayerStep();
        }
        else
        {
            height = layers[GetFirstIndex() + index].Height;
        }

        SliceLayer(height, index);
        // Simplification runs only for a positive tolerance and replaces each polygon's vertex
        // list.
        if (simplifyTolerance > 0f)
        {
            foreach (var polygon in GetCurves()[index])
            {
                polygon.Vertices = PolylineTools.SimplifyPolyline(polygon.Vertices, simplifyTolerance);
            }
        }
    }

    /// <summary>
    /// The lowest level has nothing below it and the highest nothing above it, so those levels get
    /// empty lists instead of a search.
    /// </summary>
    private void LinkLayer(int index, ParallelLoopState state)
    {
        foreach (var polygon in GetCurves()[index])
        {
            if (index > 0)
            {
                polygon.AssignContained(GetCurves()[index - 1], GetMesh(), GetPoints());
            }
            else
            {
                polygon.SetContainedPolygons(new List<Polygon>());
            }

            if (index < GetCurves().Length - 1)
            {
                polygon.AssignContaining(GetCurves()[index + 1], GetMesh(), GetPoints());
            }
            else
            {
                polygon.SetContainingPolygons(new List<Polygon>());
            }
        }
    }

    /// <summary>
    /// Per-chain distances used by JoinChains: Length is the gap between a chain's end and its own
    /// start, and MinGap is the gap to the nearest other chain's start.
    /// </summary>
    public struct GapRange
    {
        public double Length;

        public double MinGap;
    }
}
