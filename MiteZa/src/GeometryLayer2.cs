using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using SkiaSharp;

/// <summary>
/// A display object made of layered contour loops, keyed by layer height.
/// </summary>
[FileType(MiteZa.io.FTypes.FGeometryCurvesDisplay)]
internal sealed class GeometryLayer2 : FoldableMesh, IPersistable
{
    /// <summary>
    /// The total number of contour points in all layers of this display.
    /// </summary>
    private int pointCount;

    /// <summary>The segment group dictionaries associated with this display.</summary>
    private Dictionary<float, List<List<PointPair3>>> primaryGroups, secondaryGroups;

    /// <summary>
    /// Stores the contour loops of this display, keyed by layer height.
    /// </summary>
    private SortedDictionary<float, List<Vector2[]>> layers;

    /// <summary>The line rendering handler.</summary>
    private LineMesh? lineMesh;

    /// <summary>Half of the layer thickness for this display.</summary>
    private float halfLayerThickness;

    /// <summary>
    /// Initializes a new instance of the <see cref="GeometryLayer2"/> class.
    /// </summary>
    public GeometryLayer2(int pointCount) : base(SKColors.Black)
    {
        SetLayers(new SortedDictionary<float, List<Vector2[]>>());
        SetVertices(new Vector32[0]);
        SetTriangles(new Triangle[0]);
        Gumball = new GumballFlags(true, false, false, false)
        {
            ScaleFree     = true,
            RotateEnabled = false
        };
        SetOffset(pointCount);
    }

    /// <inheritdoc/>
    public override int GetId()
    {
        return GetOffset();
    }

    /// <summary>
    /// Gets the point count for all layers in this <see cref="GeometryLayer2"/>.
    /// </summary>
    /// <returns>The point count for all layers in this <see cref="GeometryLayer2"/>.</returns>
    public int GetOffset() { return pointCount; }

    /// <summary>
    /// Recalibrates the <see cref="pointCount"/> field to contain <paramref name="count"/>.
    /// </summary>
    /// <param name="count">
    /// The new value for the <see cref="pointCount"/> field.
    /// </param>
    public void SetOffset(int count) { pointCount = count; }

    /// <summary>
    /// Gets the primary groups for this <see cref="GeometryLayer2"/>.
    /// </summary>
    /// <returns>The primary groups for this <see cref="GeometryLayer2"/>.</returns>
    public Dictionary<float, List<List<PointPair3>>> GetPrimaryGroups() { return primaryGroups; }

    /// <summary>
    /// Recalibrates the <see cref="primaryGroups"/> field to contain <paramref name="groups"/>.
    /// </summary>
    /// <param name="groups">
    /// The new value for the <see cref="primaryGroups"/> field.
    /// </param>
    public void SetPrimaryGroups(Dictionary<float, List<List<PointPair3>>> groups) { primaryGroups = groups; }

    /// <summary>
    /// Gets the secondary groups for this <see cref="GeometryLayer2"/>.
    /// </summary>
    /// <returns>The secondary groups for this <see cref="GeometryLayer2"/>.</returns>
    public Dictionary<float, List<List<PointPair3>>> GetSecondaryGroups() { return secondaryGroups; }

    /// <summary>
    /// Recalibrates the <see cref="secondaryGroups"/> field to contain <paramref name="groups"/>.
    /// </summary>
    /// <param name="groups">
    /// The new value for the <see cref="secondaryGroups"/> field.
    /// </param>
    public void SetSecondaryGroups(Dictionary<float, List<List<PointPair3>>> groups) { secondaryGroups = groups; }

    /// <summary>
    /// Gets the layers for this <see cref="GeometryLayer2"/>.
    /// </summary>
    /// <returns>The layers for this <see cref="GeometryLayer2"/>.</returns>
    public SortedDictionary<float, List<Vector2[]>> GetLayers() { return layers; }

    /// <summary>
    /// Recalibrates the <see cref="layers"/> field to contain <paramref name="newLayers"/>.
    /// </summary>
    /// <param name="newLayers">
    /// The new value for the <see cref="layers"/> field.
    /// </param>
    public void SetLayers(SortedDictionary<float, List<Vector2[]>> newLayers) { layers = newLayers; }

    /// <inheritdoc/>
    public short PropertyCount => 4;

    /// <inheritdoc/>
    public void WriteData(DataWriter writer)
    {
        // WriteData and ReadState must keep the same field order: offset, primary groups,
        // secondary groups, then layers.
        if (!TypeRegistry.IsValidating)
            base.WriteProperties(writer);
        TypeRegistry.ApplyDepth(writer, PropertyCount);
        // The point count is written first so that ReadState can restore it before the groups.
        writer.Write(GetOffset());
        writer.Write(GetPrimaryGroups());
        writer.Write(GetSecondaryGroups());
        writer.Write(GetLayers());
    }

    /// <inheritdoc/>
    public void ReadState(ISettingsReader reader)
    {
        // Base state is read only under the same flag check that WriteData uses, so both sides
        // agree on whether it is present.
        if (!TypeRegistry.IsValidating)
            base.ReadProperties(reader);

        TypeRegistry.LoadDepth(reader);
        SetOffset(reader.GetInt());
        SetPrimaryGroups(reader.GetPointPairLayers());
        SetSecondaryGroups(reader.GetPointPairLayers());

        // Layers are read only when the nesting depth is nonzero; otherwise the layers from the
        // constructor or an earlier SetLayers call are kept.
        if (TypeRegistry.NestingDepth == 0)
            return;
        SetLayers(reader.GetSortedHeightMap());
    }

    /// <summary>
    /// Returns the value obtained by casting a copy of this instance to type <see cref="GeometryLayer2"/>.
    /// </summary>
    /// <returns>
    /// A copy of this instance, in the form of a <see cref="GeometryLayer2"/>.
    /// </returns>
    public GeometryLayer2 Clone()
    {
        return (GeometryLayer2)CloneCore();
    }

    /// <inheritdoc/>
    protected override FoldableMesh CloneCore()
    {
        // The line mesh is cleared so the copy builds its own mesh from its own layers on the next
        // draw.
        GeometryLayer2 toReturn = (GeometryLayer2)base.CloneCore();
        toReturn.lineMesh = null; // Force line mesh regeneration
        // The copied dictionary holds the same loop lists as the original, so later edits to a
        // list show up in both displays; only adding or removing keys is independent.
        toReturn.SetLayers(new SortedDictionary<float, List<Vector2[]>>(GetLayers()));
        return toReturn;
    }

    /// <summary>
    /// Retrieves the contour loop holding the point with index <paramref name="pointIndex"/>,
    /// stores that loop's layer z-position in the variable <paramref name="z"/> and returns the loop.
    /// If no such loop exists, <paramref name="z"/> is set to <i>-1</i> and null is returned.
    /// </summary>
    /// <param name="pointIndex">The point index to search a loop for.</param>
    /// <param name="z">The z-coordinate of the loop holding <paramref name="pointIndex"/>.</param>
    /// <returns>
    /// A <see cref="Vector2"/>[] instance representing the loop holding the point with index
    /// <paramref name="pointIndex"/>, if one exists; otherwise, null.
    /// </returns>
    /// <remarks>
    /// This method should <i>not</i> be called often, since it loops through all layers until it finds a
    /// candidate.
    /// </remarks>
    public Vector2[]? FindLayerAt(uint pointIndex, out float z)
    {
        // Point indices start at GetFlags() and run through the loops in ascending layer order,
        // then loop order. For example, with a start of 10 and loops of 4 and 6 points, index 12
        // is in the first loop and index 14 is in the second.
        var lastLayer = new KeyValuePair<float, List<Vector2[]>>(); var currentIndex = GetFlags();
        foreach (var layer in GetLayers())
        {
            lastLayer = layer;
            foreach (var loop in lastLayer.Value)
            {
                if (pointIndex >= currentIndex && pointIndex < (currentIndex + loop.Length))
                {
                    z = lastLayer.Key;
                    Vector2[] toReturn = loop;
                    return toReturn;
                }
                // Loops that do not contain the index only move the running start forward.
                currentIndex += (uint)loop.Length;
            }
        }
        // Minus one marks "not found", because no layer key is searched for here.
        z = -1f;
        return null;
    }

    /// <inheritdoc/>
    public override int CountTriangles()
    {
        return GetOffset();
    }

    /// <inheritdoc/>
    public override void ResetState()
    {
        // The line mesh is built lazily and then refilled from the current layers and point count
        // on every reset.
        if (lineMesh == null)
            lineMesh = new LineMesh(StringPool.GetString(313723803));
        lineMesh.SetPoints(GetLayers(), GetOffset());
        lineMesh.RequestUpdate();

        // Half the layer thickness is changed only when the first layer sits at zero or at one
        // layer thickness. The profile value is divided by 1000, so 50 gives a thickness of 0.05
        // and a first key of 0.05 sets 0.025. In every other case the previous value is kept.
        if (GetLayers().Count > 0)
        {
            var firstLayer = GetLayers().First();
            var layerZ = firstLayer.Key; var layerThickness = PrintSession.GetCurrentPrintProfile().LayerThickness / 1000f;
            // A relative tolerance of 0.001 is used here rather than exact float equality.
            if (layerZ == 0 || Math.Abs(layerZ / layerThickness - 1f) < 0.001f)
                halfLayerThickness = layerThickness / 2f;
        }

        needsUpload = false;
    }

    /// <inheritdoc/>
    public override void Draw(BoundingBox3? offsets = null, ImageFilter? overrideColor = null, BaseGlTexture? cameraInfo = null)
    {
        // needsUpload forces a rebuild before drawing, so layer changes become visible.
        if (lineMesh == null || needsUpload)
            ResetState();
        // While slicing is active, only the outline pass runs and the normal colored draw is
        // skipped.
        if (PrintSession.IsSliceActive)
        {
            DrawSelection();
            return;
        }
        // With a pending transform, the mesh is drawn twice: once at the combined transform in the
        // selection or body color, and once in gray at the displayed transform.
        if (PrintSession.History.IsInteracting && pendingTransform != Matrix42.Identity && !PrintSession.IsSliceTracking)
        {
            ServiceLocator.GetCameraManager().ApplyOutsideTableStyle(GetCombinedTransform(),
                IsSelected() ? SkiaHelpers.ToHsla(PrintSession.GetAppSettings().SelectionColor) : SkiaHelpers.ToHsla(GetColor()), false);
            lineMesh?.Draw();
            ServiceLocator.GetCameraManager().ApplyOutsideTableStyle(GetDisplayedTransform(false), SkiaHelpers.ToHsla(SKColors.Gray), false);
            lineMesh?.Draw();
        }
        else
        {
            ServiceLocator.GetCameraManager().ApplyOutsideTableStyle(GetDisplayedTransform(false), IsSelected() ? SkiaHelpers.ToHsla(PrintSession.GetAppSettings().SelectionColor) :
                SkiaHelpers.ToHsla(GetColor()), true);
            lineMesh?.Draw();
        }
        ServiceLocator.ClearCache();
    }

    /// <inheritdoc/>
    public override void Reset()
    {
        PickSupportTool tool = ServiceLocator.GetPreviewManager();
        tool.UpdateSelection(GetDisplayedTransform(false), (OverlayMode)2, this);
        // lineMesh is used without a null check, so ResetState or Draw must have run first.
        lineMesh.Draw();
        ServiceLocator.GetPreviewManager().ResetProgram();
    }

    /// <summary>
    /// Renders the outline contour of this <see cref="GeometryLayer2"/> instance's layers.
    /// </summary>
    public void DrawSelection()
    {
        TransformPanel panel = ServiceLocator.GetSceneManager();
        // halfLayerThickness is the value that ResetState last set; before that it is zero.
        panel.ApplyTransform(GetDisplayedTransform(false), SkiaHelpers.ToHsla(GetColor()), 1f, halfLayerThickness);
        // lineMesh is used here without a null check as well.
        lineMesh.Draw();
        ServiceLocator.GetSceneManager().ResetProgram();
    }

    /// <inheritdoc/>
    public override void Apply()
    {
        // The line mesh is applied before the base mesh.
        lineMesh?.Apply();
        base.Apply();
    }

    /// <summary>
    /// Splits a display into its separate bodies, where loops on neighbouring layers that overlap
    /// belong to the same body.
    /// </summary>
    /// <param name="self">
    /// The display that is being split.
    /// </param>
    /// <param name="abortTask">
    /// The lambda that will be evaluated to determine whether the loop should be
    /// aborted. If <see langword="null"/>, the loop will not break.
    /// </param>
    public static List<GeometryLayer2> SplitIntoSegments(GeometryLayer2 self, Func<bool>? abortTask)
    {
        // i is the layer index. It is stored as each polygon's Priority so that a later layer is
        // compared only against the layer directly below it.
        var toReturn = new List<GeometryLayer2>(); var bodyList = new List<MeshBatch>(); var matchingBodies = new List<MeshBatch>(); int i = 0;
        var stopwatch = Stopwatch.StartNew();
        foreach (var layer in self.GetLayers())
        {
            // An abort returns before any display is built, so the caller gets an empty list.
            if (abortTask != null && abortTask.Invoke())
                return toReturn;
            if (i == 0)
            {
                // Every loop on the first layer starts a body of its own
                foreach (var @set in layer.Value)
                {
                    var tempPolygon = new Polygon(@set.Select(x => new Vector2d(x.VectorX, x.VectorY)).ToList(),
                        layer.Key, 0, false, i, false, Guid.Empty, Guid.Empty, 0f);
                    var toAdd = new MeshBatch();
                    toAdd.AddItem(tempPolygon);
                    bodyList.Add(toAdd);
                }
            }
            else
            {
                // There already are bodies from the previous layers
                foreach (var @set in layer.Value)
                {
                    matchingBodies.Clear();
                    var tempPolygon = new Polygon(@set.Select(x => new Vector2d(x.VectorX, x.VectorY)).ToList(),
                        layer.Key, 0, false, i, false, Guid.Empty, Guid.Empty, 0f);
                    foreach (var body in bodyList)
                    {
                        // The bounds test is a cheap filter that runs before the per-polygon
                        // overlap checks.
                        if (tempPolygon.IsInside(body.minBounds, body.maxBounds))
                        {
                            var previousLayerPolygons = body.GetItems().Where(polygon => polygon.Priority == i - 1);
                            foreach (var polygon in previousLayerPolygons)
                            {
                                // A body matches when a previous-layer polygon passes IsInside and
                                // the shape relation is not 0. One hit is enough, so the loop
                                // breaks.
                                if (polygon.IsInside(tempPolygon) &&
                                    GeometryHelpers.ClassifyShapeRelation(tempPolygon, polygon, false) != 0)
                                {
                                    matchingBodies.Add(body);
                                    break;
                                }
                            }
                        }
                    }
                    if (matchingBodies.Count == 0)
                    {
                        // New body
                        var newBody = new MeshBatch();
                        newBody.AddItem(tempPolygon);
                        bodyList.Add(newBody);
                    }
                    else if (matchingBodies.Count == 1)
                    {
                        // Adding our polygon to the only matching body
                        matchingBodies[0].AddItem(tempPolygon);
                    }
                    else
                    {
                        // All bodies that overlap our polygon are merged into a single body.
                        var newBody = new MeshBatch();
                        newBody.AddItem(tempPolygon);
                        foreach (var body in matchingBodies)
                        {
                            newBody.AddItems(body.GetItems());
                            // Removing an item from bodyList is allowed here because the loop runs
                            // over matchingBodies, not bodyList.
                            bodyList.Remove(body);
                        }
                        bodyList.Add(newBody);
                    }
                }
            }
            Logger.Write(i, self.GetLayers().Count, ResourceStrings.LocalizedString1882());
            i++;
        }

        // Each body becomes a display of its own
        foreach (var body in bodyList)
        {
            // The point count passed in is the node count of the body; ComputeBounds recounts it
            // from the loops afterwards.
            var newDisplay = new GeometryLayer2(body.CountNodes());
            newDisplay.SetLayers(new SortedDictionary<float, List<Vector2[]>>());
            newDisplay.transform = self.transform;
            foreach (var polygon in body.GetItems())
            {
                var layerZ = (float)polygon.Elevation;
                var loop = new Vector2[polygon.Vertices.Count];
                // Reusing i is allowed because the layer pass has finished.
                for (i = 0; i < polygon.Vertices.Count; i++)
                {
                    loop[i].VectorX = (float)polygon.Vertices[i].VectorX;
                    loop[i].VectorY = (float)polygon.Vertices[i].VectorY;
                }
                // Polygons of one body that share a height are collected into the same layer.
                if (newDisplay.GetLayers().ContainsKey(layerZ))
                    newDisplay.GetLayers()[layerZ].Add(loop);
                else
                    newDisplay.GetLayers().Add(layerZ, [loop]);
            }
            // Bodies without loops produce no display.
            if (newDisplay.GetLayers().Count > 0)
            {
                newDisplay.ComputeBounds(); toReturn.Add(newDisplay);
            }
        }

        DebugDraw.LogElapsed(StringPool.GetString(313723785), stopwatch);

        return toReturn;
    }

    /// <summary>
    /// Moves the non-empty layers of a layer buffer down onto the heights of the empty layers before them,
    /// so that the result holds no empty layers.
    /// </summary>
    /// <param name="layers">
    /// The layer buffer to be compacted.
    /// </param>
    /// <param name="successful">
    /// <see langword="false"/> if no empty layer was found in the buffer; otherwise, <see
    /// langword="true"/>.
    /// </param>
    /// <returns>
    /// The compacted layer buffer, or an empty buffer if no empty layer was found.
    /// </returns>
    public static SortedDictionary<float, List<Vector2[]>> ShiftEmptyLayers(SortedDictionary<float, List<Vector2[]>> layers, out bool successful)
    {
        var toReturn = new SortedDictionary<float, List<Vector2[]>>();
        var hasEmptyLayer = false;
        foreach (var layer in layers)
        {
            // A single empty layer is enough to trigger compaction.
            if (layer.Value.Count == 0)
            {
                hasEmptyLayer = true;
                break;
            }
        }
        if (!hasEmptyLayer)
        {
            // Nothing to shift.
            successful = false;
            // When there are no empty layers, the result is an empty buffer, not a copy, so
            // callers must check successful.
            return toReturn;
        }
        // The queue holds heights that are still free, in ascending order. For keys 0.1 (empty),
        // 0.2 (loop A) and 0.3 (loop B), A moves to 0.1 and B moves to 0.2. Trailing empty layers
        // are dropped.
        var layerZ = new Queue<float>();
        foreach (var layer in layers)
        {
            layerZ.Enqueue(layer.Key);
            if (layer.Value.Count > 0)
            {
                // The loops move to the lowest free height
                var currentZ = layerZ.Dequeue();
                var currentLayerLoops = new List<Vector2[]>();
                foreach (var loop in layer.Value)
                    currentLayerLoops.Add(loop.ToArray()); // Copy the array
                toReturn.Add(currentZ, currentLayerLoops);
            }
        }
        successful = true;
        return toReturn;
    }

    /// <summary>
    /// Traverses through the layers of this display to count its points and determine its bounding box.
    /// </summary>
    public void ComputeBounds()
    {
        var max = new Vector32(float.MinValue); var min = new Vector32(float.MaxValue);
        // The point count is rebuilt here by summing the lengths of all loops.
        SetOffset(0);
        foreach (var layer in GetLayers())
        {
            foreach (var points in layer.Value)
            {
                foreach (var point in points)
                {
                    max.VectorX = Math.Max(point.VectorX, max.VectorX);
                    max.VectorY = Math.Max(point.VectorY, max.VectorY);
                    max.Z = Math.Max(layer.Key, max.Z);
                    min.VectorX = Math.Min(point.VectorX, min.VectorX);
                    min.VectorY = Math.Min(point.VectorY, min.VectorY);
                    min.Z = Math.Min(layer.Key, min.Z);
                }
                SetOffset(GetOffset() + points.Length);
            }
        }
        // Set bounding box info
        if (GetLayers().Keys.Count > 0)
        {
            // The minimum z is always 0. The maximum z gains a full GetLayerThicknessMm() when the first layer is
            // at 0, and half of that otherwise.
            if (GetLayers().Keys.First() == 0)
            {
                min.Z = 0;
                max.Z += PrintSession.GetCurrentPrintProfile().GetLayerThicknessMm();
            }
            else
            {
                min.Z = 0;
                max.Z += 0.5f * PrintSession.GetCurrentPrintProfile().GetLayerThicknessMm();
            }
        }
        SetBounds(new BoundingBox3(min, max));
    }

    /// <inheritdoc/>
    public override float ComputeVolume()
    {
        // The volume is computed once and cached until volumeDirty is set again.
        if (volumeDirty)
        {
            float volume = 0f;
            volumeDirty = false;
            float layerThickness = PrintSession.GetCurrentPrintProfile().GetLayerThicknessMm();
            foreach (var layer in GetLayers())
            {
                foreach (var loop in layer.Value)
                    volume += GeometryHelpers.ComputeArea(loop) * layerThickness;
            }
            SetVolume(volume);
        }
        return GetVolume();
    }

    /// <inheritdoc/>
    public override float ComputeMeshArea()
    {
        return base.ComputeMeshArea();
    }
}
