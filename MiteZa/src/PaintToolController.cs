/*
 * Runs an interactive face-selection tool over the session's mesh models, with behaviour chosen by
 * a DeviceRole mode: single pick, brush painting, flat plane, crease-bounded region, connected
 * part, overhang and freehand lasso. Activate subscribes handlers on the MessageBus for press
 * (ItemBinding), move, release, click (SlotAssignment), collected faces and scroll, then calls
 * ApplyMode to set the toolbar toggles, notice and cursor. A brush stroke collects triangles in
 * selectedItems between press and release and commits them as one document command. A lasso stroke
 * draws into an RGBA buffer that is flood-filled on release and then sampled against the pick
 * buffer. Picks resolve through the scene's selection layer when supports are hidden, and through
 * per-model triangle lookups otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Axtra3D.Bridge.SDK.AXModules;
using MiteZa.objects;
using SkiaSharp;

internal sealed class PaintToolController : ActionCommandBase
{
    /// <summary>
    /// Read by every handler to choose its branch; it is changed only through SetMode, which
    /// ApplyMode also calls.
    /// </summary>
    private DeviceRole currentMode;
    /// <summary>
    /// Pixel-tracking object handed to GatherPixelsInRadius while painting. It is recreated each
    /// time Brush mode is applied, reset at stroke press and release, and set to null by
    /// Deactivate, so users null-check it.
    /// </summary>
    public TrackedObjects Selection;

    /// <summary>
    /// When true, a pick on a model already in the selection layer calls RegisterViewTypes.
    /// BuildSelection also adds a UniqueItemSelector over the layer's triangles from other models
    /// ahead of the new set.
    /// </summary>
    private bool mergeEnabled = true;
    /// <summary>
    /// Triangles painted during the current brush stroke. The press handler sets it to an empty
    /// list and release sets it back to null; PaintAt returns early while it is null, so moves
    /// outside a stroke paint nothing.
    /// </summary>
    private List<Triangle2> selectedItems = new List<Triangle2>();
    /// <summary>
    /// Snapshot of the selection layer's triangles taken at stroke press. It is passed to
    /// ResolveTriangles when supports are hidden and cleared to null on release.
    /// </summary>
    private List<Triangle2> anchorItems = new List<Triangle2>();

    /// <summary>
    /// Static brush diameter in pixels, shared by every instance; PaintAt gathers pixels within
    /// half of it. Only OnScrolled keeps it inside 10..300, because SetBrushSize stores any value
    /// it receives.
    /// </summary>
    public static int brushSize = 30;
    /// <summary>
    /// Lasso canvas, four bytes per pixel in row-major order (width * height * 4). An alpha of 0
    /// marks an untouched pixel; the buffer is allocated at press and set to null after release.
    /// </summary>
    private byte[] lassoPixels;
    private int lassoHeight;
    private int lassoWidth;
    /// <summary>
    /// Serves both as the stamp radius and as the spacing of interpolated stamps, so radius-5
    /// circles placed every 5 pixels overlap into an unbroken outline.
    /// </summary>
    private int lassoStep = 5;
    /// <summary>
    /// GPU copy of lassoPixels, re-uploaded on every lasso move and drawn by OnShown. A texture
    /// being replaced or unloaded is passed to GlHelper.Enqueue first.
    /// </summary>
    private BaseGlTexture lassoTexture;
    /// <summary>
    /// Cursor positions in stroke order. They are used for gap filling, the closing edge, the
    /// bounding box and the winding test in ApplyLasso.
    /// </summary>
    private List<Vector2> lassoPoints = new List<Vector2>();

    public PaintToolController(DeviceRole mode, Action onExit = null, Action onEnter = null)
        : base(ResourceStrings.ResourceText179(), true, true, true)
    {
        // The constructor only records the mode and callbacks; toolbar state and cursor are
        // applied later, when Activate calls ApplyMode.
        SetMode(mode);
        SetOnEnter(onEnter);
        SetOnExit(onExit);
    }

    public DeviceRole GetMode()
    {
        return currentMode;
    }

    public void SetMode(DeviceRole mode)
    {
        currentMode = mode;
    }

    public bool IsMergeEnabled()
    {
        return mergeEnabled;
    }

    public void SetMergeEnabled(bool value)
    {
        mergeEnabled = value;
    }

    public List<Triangle2> GetSelectedItems()
    {
        return selectedItems;
    }

    public void SetSelectedItems(List<Triangle2> items)
    {
        selectedItems = items;
    }

    public List<Triangle2> GetAnchorItems()
    {
        return anchorItems;
    }

    public void SetAnchorItems(List<Triangle2> items)
    {
        anchorItems = items;
    }

    /// <summary>
    /// Clears all seven toolbar toggles, the expanded and highlighted flags and the cursor, then
    /// turns on only what the new mode uses. Because of that clearing step, a toggle lit by the
    /// previous mode does not stay on. Example: switching Pick to Brush turns MachineStatus off and
    /// ShowEditor on, installs the brush cursor and starts a fresh TrackedObjects.
    /// </summary>
    public void ApplyMode(DeviceRole mode)
    {
        SetMode(mode);
        var title = BuildTitle();
        // BuildTitle sets the mode's title and returns the base title; the notice is hidden and
        // shown again only when that text is non-empty.
        if (!string.IsNullOrEmpty(title))
        {
            AppBootstrap.GetMainForm().sceneView.HideNotice();
            AppBootstrap.GetMainForm().sceneView.ShowNotice(title);
        }

        ToolbarCommands.MachineStatus.SetActive(false);
        ToolbarCommands.ShowEditor.SetActive(false);
        ToolbarCommands.DeviceStatus.SetActive(false);
        ToolbarCommands.StartupExtension.SetActive(false);
        ToolbarCommands.ProfileRefresh.SetActive(false);
        ToolbarCommands.ExportActionItem.SetActive(false);
        ToolbarCommands.ToolActivation.SetActive(false);

        SetIsExpanded(false);
        SetIsHighlighted(false);

        // With the cursor cleared here, modes other than Brush and Lasso fall back to the default
        // cursor; those two install their own below through SetBrushSize or ResetBrush.
        AppBootstrap.GetMainForm().SetCursorImage(null);

        if (mode == DeviceRole.Pick)
        {
            ToolbarCommands.MachineStatus.SetActive(true);
            SetIsHighlighted(true);
        }
        else if (mode == DeviceRole.Brush)
        {
            ToolbarCommands.ShowEditor.SetActive(true);
            SetIsExpanded(true);
            SetBrushSize(brushSize);
            // A new TrackedObjects on each entry into Brush mode drops pixel tracking left over
            // from any earlier brush session.
            Selection = new TrackedObjects();
        }
        else if (mode == DeviceRole.Plane)
        {
            ToolbarCommands.DeviceStatus.SetActive(true);
        }
        else if (mode == DeviceRole.Region)
        {
            ToolbarCommands.StartupExtension.SetActive(true);
        }
        else if (mode == DeviceRole.Part)
        {
            ToolbarCommands.ProfileRefresh.SetActive(true);
        }
        else if (mode == DeviceRole.Overhang)
        {
            ToolbarCommands.ExportActionItem.SetActive(true);
        }
        else if (mode == DeviceRole.Lasso)
        {
            ToolbarCommands.ToolActivation.SetActive(true);

            ResetBrush();

            SetIsExpanded(true);
        }

        // Hover is reset last, after SetBrushSize or ResetBrush have also set it, so the final
        // state is Idle whatever the mode.
        AppBootstrap.GetMainForm().sceneView.SetHoverState(HoverState.Idle);
    }

    /// <summary>
    /// Sets the title text for the current mode, then returns whatever the base builds; a mode not
    /// listed here leaves the previous title in place.
    /// </summary>
    public override string BuildTitle()
    {
        if (GetMode() == DeviceRole.Pick)
            SetTitle(ResourceStrings.ResourceText179());
        else if (GetMode() == DeviceRole.Brush)
            SetTitle(ResourceStrings.LocalizedString0052());
        else if (GetMode() == DeviceRole.Plane)
            SetTitle(ResourceStrings.LocalizedString0092());
        else if (GetMode() == DeviceRole.Region)
            SetTitle(ResourceStrings.LocalizedString0072());
        else if (GetMode() == DeviceRole.Part)
            SetTitle(ResourceStrings.LocalizedString0102());
        else if (GetMode() == DeviceRole.Overhang)
            SetTitle(ResourceStrings.LocalizedString0062());
        else if (GetMode() == DeviceRole.Lasso)
            SetTitle(ResourceStrings.LocalizedString0082());

        return base.BuildTitle();
    }

    /// <summary>
    /// Stores the size without clamping, draws a CrossMarkPainter bitmap of that size as the cursor
    /// and publishes the same ToggleOptions flags as ResetBrush.
    /// </summary>
    public void SetBrushSize(int size)
    {
        brushSize = size;

        var painter = new CrossMarkPainter(brushSize);
        AppBootstrap.GetMainForm().SetCursorImage(painter.Bitmap);
        AppBootstrap.GetMainForm().sceneView.SetHoverState(HoverState.Idle);

        MessageBus.GetInstance().Publish(new ToggleOptions(true, false, false, false, false, true));
    }

    /// <summary>
    /// The lasso cursor is built at a fixed 16, independent of brushSize.
    /// </summary>
    public void ResetBrush()
    {
        var sampleView = new CurveSampleView(16);
        AppBootstrap.GetMainForm().SetCursorImage(sampleView.Bitmap);
        AppBootstrap.GetMainForm().sceneView.SetHoverState(HoverState.Idle);

        MessageBus.GetInstance().Publish(new ToggleOptions(true, false, false, false, false, true));
    }

    /// <summary>
    /// Handles the hit reported by a SupportSegmentData. Region modes pass distinct = true, so they
    /// execute a DistinctItemSet, and Brush paints with commit = true, so the hit becomes a command
    /// at once. Lasso does nothing here; Pick and any other mode execute an ItemSelector on the
    /// hit's infillMode.
    /// </summary>
    public override void HandleLoadMessage(SupportSegmentData data)
    {
        // A hit is ignored when endPoint has a positive dot product with the owner's step, the
        // same sign test BuildSelection and PaintAt apply to triangle normals against the pick
        // ray.
        if (Vector32.Dot(data.endPoint, data.owner.step) > 0) return;

        if (IsMergeEnabled())
        {
            // With merging on, RegisterViewTypes is called before the mode-specific selection
            // whenever the hit model already has items in the selection layer.
            if (AppBootstrap.GetMainForm().sceneView.selectionLayer.HasItemWithId(data.model.Id)) AppBootstrap.GetMainForm().sceneView.RegisterViewTypes();
        }

        if (GetMode() == DeviceRole.Brush)
            PaintAt(true, data.originX, data.originY, data.originZ, true);
        else if (GetMode() == DeviceRole.Plane)
            SelectFlatArea(data.model, data.index, true);
        else if (GetMode() == DeviceRole.Overhang)
            SelectOverhang(data.model, data.index, true);
        else if (GetMode() == DeviceRole.Region)
            SelectCreaseRegion(data.model, data.index, true);
        else if (GetMode() == DeviceRole.Part)
            SelectConnectedPart(data.model, data.index, true);
        else if (GetMode() != DeviceRole.Lasso)
        {
            var node = new CompositeNode();
            node.Add(new ItemSelector(data.infillMode));
            PrintSession.ActiveDocument.Execute(node, false);
        }
    }

    /// <summary>
    /// Click counterpart of HandleLoadMessage. Region modes here pass distinct = false and so
    /// execute a UniqueItemSelector. The model is found by matching the owner's group id against
    /// PrintSession.Models, and nothing happens when no model matches. Brush paints from here only
    /// when supports are hidden.
    /// </summary>
    private void OnSlotAssigned(SlotAssignment assignment)
    {
        if (GetMode() == DeviceRole.Brush)
        {
            if (PrintSession.GetIsSupportsHidden())
                PaintAt(true, assignment.Row, assignment.Column, assignment.Span, true);
        }
        else if (GetMode() == DeviceRole.Plane)
        {
            assignment.Owner.GetLabel();
            var model = PrintSession.Models.FirstOrDefault(m => m.Id == assignment.Owner.GetGroupId());
            if (model != null) SelectFlatArea(model, assignment.Owner.GetIndex(), false);
        }
        else if (GetMode() == DeviceRole.Region)
        {
            assignment.Owner.GetLabel();
            var model2 = PrintSession.Models.FirstOrDefault(m => m.Id == assignment.Owner.GetGroupId());
            if (model2 != null) SelectCreaseRegion(model2, assignment.Owner.GetIndex(), false);
        }
        else if (GetMode() == DeviceRole.Part)
        {
            assignment.Owner.GetLabel();
            var model3 = PrintSession.Models.FirstOrDefault(m => m.Id == assignment.Owner.GetGroupId());
            if (model3 != null) SelectConnectedPart(model3, assignment.Owner.GetIndex(), false);
        }
        else if (GetMode() == DeviceRole.Overhang)
        {
            assignment.Owner.GetLabel();
            var model4 = PrintSession.Models.FirstOrDefault(m => m.Id == assignment.Owner.GetGroupId());
            if (model4 != null) SelectOverhang(model4, assignment.Owner.GetIndex(), false);
        }
        else if (GetMode() != DeviceRole.Lasso && assignment.Owner != null)
        {
            if (PrintSession.GetIsSupportsHidden())
            {
                var list = CollectConnected(assignment.Owner, AppBootstrap.GetMainForm().sceneView.selectionLayer.GetTriangles());
                PrintSession.ActiveDocument.Execute(new UniqueItemSelector(list, false), false);
            }
            else
                PrintSession.ActiveDocument.Execute(new TriangleSelectionStep(assignment.Owner), false);
        }
    }

    /// <summary>
    /// Breadth-first walk over NeighborA/B/C that only follows neighbours present in candidates,
    /// after candidates are narrowed to the start's group. An index of -1 means no neighbour.
    /// Indices are marked visited when enqueued, so each one is queued at most once, and the start
    /// is returned even if it is not among the candidates. Example: start 10 with neighbours 11, 12
    /// and -1, where only 11 is a candidate, yields 10, then 11, then whatever 11 reaches. Each
    /// neighbour lookup scans candidates linearly.
    /// </summary>
    private List<Triangle2> CollectConnected(Triangle2 start, List<Triangle2> candidates)
    {
        var queue = new Queue<Triangle2>();
        var visited = new HashSet<int>();
        queue.Enqueue(start);
        candidates = candidates.Where(candidate => candidate.GetGroupId() == start.GetGroupId()).ToList();
        visited.Add(start.GetIndex());
        var list = new List<Triangle2>();
        while (queue.Count > 0)
        {
            var current = queue.Dequeue();
            list.Add(current);
            if (current.NeighborA != -1 && !visited.Contains(current.NeighborA))
            {
                var neighborA = candidates.FirstOrDefault(candidate => candidate.GetIndex() == current.NeighborA);
                if (neighborA != null)
                {
                    queue.Enqueue(neighborA);
                    visited.Add(neighborA.GetIndex());
                }
            }

            if (current.NeighborB != -1 && !visited.Contains(current.NeighborB))
            {
                var neighborB = candidates.FirstOrDefault(candidate => candidate.GetIndex() == current.NeighborB);
                if (neighborB != null)
                {
                    queue.Enqueue(neighborB);
                    visited.Add(neighborB.GetIndex());
                }
            }

            if (current.NeighborC != -1 && !visited.Contains(current.NeighborC))
            {
                var neighborC = candidates.FirstOrDefault(candidate => candidate.GetIndex() == current.NeighborC);
                if (neighborC != null)
                {
                    queue.Enqueue(neighborC);
                    visited.Add(neighborC.GetIndex());
                }
            }
        }

        return list;
    }

    private void OnFacesCollected(FacesCollectedEvent e)
    {
        // Face ids at or above 4228250625 are dropped before being resolved to triangles.
        var list = e.GetFaceIds().Where(faceId => faceId < 4228250625u).ToList();
        if (PrintSession.GetIsSupportsHidden())
        {
            var list2 = AppBootstrap.GetMainForm().sceneView.selectionLayer.ResolveTriangles(list, null);
            if (list2.Count > 0)
                PrintSession.ActiveDocument.Execute(new UniqueItemSelector(list2, false), false);
        }
        else
        {
            var node = BuildSelection(list, e.GetRange());

            // Execution is skipped when no triangle survived, because BuildSelection then returns
            // a node with no children.
            if (node.HasChildren())
                PrintSession.ActiveDocument.Execute(node, false);
        }
    }

    /// <summary>
    /// Resolves face ids to support triangles, keeping the last model while it still contains the
    /// next id so Models is not rescanned for runs of faces from one model. Triangles whose normal
    /// has a positive dot product with range.step are skipped and do not count. Only triangles of
    /// the model with the most counted hits are kept. Example: five ids, three on model A and two
    /// on model B, keep only A's triangles.
    /// </summary>
    private CompositeNode BuildSelection(List<uint> faceIds, ValueRange range)
    {
        var node = new CompositeNode();
        var list = new List<Triangle2>();
        StlModel model = null;
        var counts = new Dictionary<Guid, int>();
        foreach (var faceId in faceIds)
        {
            if (model == null || !model.ContainsLayer(faceId))
            {
                model = PrintSession.Models.Where(m => m.ContainsLayer(faceId)).FirstOrDefault();
            }

            if (model != null)
            {
                var triangle = model.FindSupportTriangle(faceId, true);
                if (triangle != null && Vector32.Dot(triangle.GetNormal(), range.step) > 0) continue;

                if (triangle != null)
                {
                    list.Add(triangle);
                }

                // A hit still counts for its model when FindSupportTriangle returns null, so the
                // winning model reflects every hit on it that was not skipped.
                if (counts.ContainsKey(model.Id))
                    counts[model.Id] += 1;
                else
                    counts.Add(model.Id, 1);
            }
        }

        if (list.Count > 0)
        {
            var ranked = counts.OrderByDescending(kvp => kvp.Value).ToList();
            var id = ranked[0].Key;
            if (ranked.Count > 0) list = list.Where(triangle => triangle.GetGroupId() == id).ToList();

            // Selection-layer triangles that belong to models other than the winning one.
            var list2 = AppBootstrap.GetMainForm().sceneView.selectionLayer.GetTriangles().Where(triangle => !triangle.GetGroupId().Equals(id)).ToList();
            if (IsMergeEnabled() && list2.Count > 0)
                node.Add(new UniqueItemSelector(list2, false));

            node.Add(new DistinctItemSet(list, false));
        }

        return node;
    }

    /// <summary>
    /// For both Brush and Lasso, GetInterval is the x position and GetLimit is the pick-space y.
    /// Brush paints without committing and leaves the command to release. Lasso stamps the new
    /// point and then fills any gap from the previous one. Example: previous point (0,0), new point
    /// (12,0) with step 5 gives a distance of 12, so extra stamps go at x=5 and x=10.
    /// </summary>
    private void OnPointerMoved(ScheduledEntry e)
    {
        var append = true;
        if (GetMode() == DeviceRole.Brush)
        {
            PaintAt(false, e.GetInterval(), e.GetCount(), e.GetLimit(), append);
            return;
        }

        if (GetMode() == DeviceRole.Lasso)
        {
            StampCircle(lassoPixels, lassoHeight, lassoWidth, e.GetInterval(), e.GetLimit(), lassoStep);
            var point = new Vector2(e.GetInterval(), e.GetLimit());
            // The first point of a stroke has no predecessor, so it gets only its own stamp.
            if (lassoPoints.Count > 0)
            {
                var distance = (lassoPoints.Last() - point).Length();
                if (distance > lassoStep)
                {
                    var direction = (point - lassoPoints.Last()).Normalized();
                    for (float offset = lassoStep; offset < distance; offset += lassoStep)
                    {
                        var between = lassoPoints.Last() + direction * offset;
                        StampCircle(lassoPixels, lassoHeight, lassoWidth, (int)between.X,
                            (int)between.Y, lassoStep);
                    }
                }
            }

            lassoPoints.Add(point);
            // The whole buffer is uploaded after every move so the overlay drawn in OnShown
            // follows the stroke.
            lassoTexture.LoadRaw(lassoPixels, lassoWidth, lassoHeight, PixelFormat.Rgba);
        }
    }

    /// <summary>
    /// On brush release, tracking is reset and the stroke's triangles are committed as one command.
    /// When supports are shown, FillSelectionGaps runs first to add enclosed holes. selectedItems
    /// is then set to null so moves paint nothing until the next press.
    /// </summary>
    private void OnPointerReleased(PointerReleasedEvent e)
    {
        if (GetMode() == DeviceRole.Brush)
        {
            Selection?.ResetAllEntries();

            if (GetSelectedItems() != null && GetSelectedItems().Count > 0)
            {
                if (PrintSession.GetIsSupportsHidden())
                {
                    PrintSession.ActiveDocument.Execute(new UniqueItemSelector(GetSelectedItems(), true), false);
                }
                else
                {
                    FillSelectionGaps();
                    PrintSession.ActiveDocument.Execute(new DistinctItemSet(GetSelectedItems(), true), false);
                }

                SetSelectedItems(null);
            }

            SetAnchorItems(null);
        }
        else if (GetMode() == DeviceRole.Lasso)
        {
            // An area needs more than two points. The closing segment from the last point back to
            // the first is stamped the same way as move gaps, so the outline is closed before
            // ApplyLasso floods its inside.
            if (lassoPoints.Count > 2)
            {
                var last = lassoPoints.Last();
                var first = lassoPoints.First();
                var distance = (last - first).Length();
                if (distance > lassoStep)
                {
                    var direction = (first - last).Normalized();
                    for (float offset = lassoStep; offset < distance; offset += lassoStep)
                    {
                        var between = last + direction * offset;
                        StampCircle(lassoPixels, lassoHeight, lassoWidth, (int)between.X,
                            (int)between.Y, lassoStep);
                    }
                }

                ApplyLasso(e.GetRange());
            }

            // The buffer and points are discarded whether or not the lasso was applied; the
            // texture is kept, and OnShown stops drawing because lassoPixels is now null.
            lassoPixels = null;
            lassoHeight = 0;
            lassoWidth = 0;
            lassoPoints.Clear();
        }
    }

    /// <summary>
    /// Draws the overlay only during a lasso stroke with a live texture and a non-empty buffer,
    /// stretching the texture over the full view size centred at half width and half height.
    /// </summary>
    public override void OnShown()
    {
        if (GetMode() != DeviceRole.Lasso || lassoTexture == null || lassoPixels == null || lassoHeight <= 0 || lassoWidth <= 0) return;

        SceneView.BeginOverlay(lassoWidth, lassoHeight);
        lassoTexture.Bind(true);

        AppBootstrap.GetMainForm().sceneView.planeRenderer.Draw(lassoWidth, lassoHeight, lassoWidth / 2, lassoHeight / 2, 0.9f);

        lassoTexture.Unbind();
        SceneView.FinishFrame();
    }

    public override void OnUnloaded()
    {
        // The field is cleared after the texture is queued, so a later unload or press does not
        // queue the same texture twice.
        if (lassoTexture != null) GlHelper.Enqueue(lassoTexture);
        lassoTexture = null;
    }

    /// <summary>
    /// Paints opaque red on pixels strictly inside the radius. The scan covers a square running
    /// from centre - radius up to, but not including, centre + radius on each axis, and pixels
    /// outside the buffer are skipped. Example: radius 5 at (0,0) scans -5..4 on each axis; only
    /// 0..4 are in bounds, and (4,2) is painted because 16+4 &lt; 25 while (4,3) is not because
    /// 16+9 = 25.
    /// </summary>
    private void StampCircle(byte[] pixels, int height, int width, int centerX, int centerY, int radius)
    {
        var startX = centerX - radius;
        var startY = centerY - radius;
        var radiusSquared = radius * radius;
        for (var i = startX; i < startX + 2 * radius; i++)
        {
            for (var j = startY; j < startY + 2 * radius; j++)
            {
                if (i >= 0 && j >= 0 && i <= width - 1 && j <= height - 1)
                {
                    // Row-major offset of the pixel's first byte: (j * width + i) * 4.
                    var offset = j * width * 4 + i * 4;
                    if ((i - centerX) * (i - centerX) + (j - centerY) * (j - centerY) < radiusSquared)
                    {
                        pixels[offset] = byte.MaxValue;
                        pixels[offset + 1] = 0;
                        pixels[offset + 2] = 0;
                        pixels[offset + 3] = byte.MaxValue;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Gathers face ids within brushSize/2 of (x, pickY) from the pick buffer, using Selection to
    /// track pixels already taken. With supports hidden, the ids resolve through the selection
    /// layer against the anchor snapshot. Otherwise each id's model and triangle are looked up, and
    /// faces whose normal has a positive dot product with the pick ray through (x, y) are dropped.
    /// Found triangles go into the selection layer for live feedback and into selectedItems, and
    /// commit executes a command immediately.
    /// </summary>
    private void PaintAt(bool commit, int x, int y, int pickY, bool append)
    {
        // A null list means no stroke is in progress.
        if (GetSelectedItems() == null) return;

        var list = AppBootstrap.GetMainForm().sceneView.PickBuffer().GatherPixelsInRadius(x, pickY, brushSize / 2, Selection, append);
        if (list.Count > 0)
        {
            var list2 = new List<Triangle2>();
            if (PrintSession.GetIsSupportsHidden())
            {
                list2 = AppBootstrap.GetMainForm().sceneView.selectionLayer.ResolveTriangles(list, GetAnchorItems());
            }
            else
            {
                StlModel model = null;
                var range = AppBootstrap.GetMainForm().sceneView.UpdatePickRay(new SKPointI(x, y), null, null);
                foreach (var faceId in list)
                {
                    model = PrintSession.Models.FirstOrDefault(m => m.ContainsLayer(faceId));
                    if (model != null)
                    {
                        if (IsMergeEnabled() && AppBootstrap.GetMainForm().sceneView.selectionLayer.HasItemWithId(model.Id)) AppBootstrap.GetMainForm().sceneView.RegisterViewTypes();

                        var triangle = model.FindSupportTriangle(faceId, true);
                        if (triangle != null && !(Vector32.Dot(triangle.GetNormal(), range.step) > 0))
                            list2.Add(triangle);
                    }
                }
            }

            if (list2.Count > 0)
            {
                if (PrintSession.GetIsSupportsHidden())
                {
                    // Only triangles the layer actually accepted through TryAdd join
                    // selectedItems, so a triangle already in the layer is not recorded twice; the
                    // immediate command still receives all of list2.
                    foreach (var triangle in list2)
                        if (AppBootstrap.GetMainForm().sceneView.selectionLayer.TryAdd(triangle))
                            GetSelectedItems().Add(triangle);

                    if (commit)
                        PrintSession.ActiveDocument.Execute(new UniqueItemSelector(list2, true), false);
                }
                else
                {
                    AppBootstrap.GetMainForm().sceneView.selectionLayer.AddItems(list2, true);
                    GetSelectedItems().AddRange(list2);
                    if (commit)
                        PrintSession.ActiveDocument.Execute(new DistinctItemSet(list2, true), false);
                }
            }
        }
    }

    /// <summary>
    /// Runs only after strokes of at least 30 triangles and makes a single pass. It collects
    /// unselected neighbour indices of the selected triangles, counts how many of each face's three
    /// edges are open (index &lt; 0) or border a selected face, and adds faces where that count
    /// exceeds one. Example: neighbours [selected, selected, unselected] count 2 and the face is
    /// added; [selected, unselected, unselected] count 1 and it is left out. Faces added here do
    /// not trigger further fills.
    /// </summary>
    private void FillSelectionGaps()
    {
        if (GetSelectedItems() == null || GetSelectedItems().Count < 30) return;

        var neighborIndices = new HashSet<int>();
        var guid = Guid.Empty;
        foreach (var triangle in GetSelectedItems())
        {
            if (triangle.NeighborA != -1 && !AppBootstrap.GetMainForm().sceneView.selectionLayer.ContainsKey(triangle.NeighborA, triangle.GetGroupId()))
                neighborIndices.Add(triangle.NeighborA);

            if (triangle.NeighborB != -1 && !AppBootstrap.GetMainForm().sceneView.selectionLayer.ContainsKey(triangle.NeighborB, triangle.GetGroupId()))
                neighborIndices.Add(triangle.NeighborB);

            if (triangle.NeighborC != -1 && !AppBootstrap.GetMainForm().sceneView.selectionLayer.ContainsKey(triangle.NeighborC, triangle.GetGroupId()))
                neighborIndices.Add(triangle.NeighborC);

            // Ends as the group of the last selected triangle, and all neighbour indices are
            // resolved against that model's first child mesh.
            guid = triangle.GetGroupId();
        }

        var model = PrintSession.Models.FirstOrDefault(m => m.Id.Equals(guid));
        var mesh = model.GetChildren().FirstOrDefault();
        if (mesh == null) return;

        var list = new List<Triangle2>();
        var indices = neighborIndices.ToList();
        foreach (var index in indices)
            if (index <= mesh.CountTriangles() - 1)
            {
                var face = mesh.GetTriangles()[index];
                var openEdges = 0;
                for (var i = 0; i < 3; i++)
                {
                    var neighbor = face.Neighbors[i];
                    if (neighbor < 0)
                        openEdges++;
                    else if (AppBootstrap.GetMainForm().sceneView.selectionLayer.ContainsKey(neighbor, model.Id)) openEdges++;
                }

                if (openEdges > 1)
                {
                    var item = model.GetChildren().First().BuildFace(index, model.Id);
                    list.Add(item);
                }
            }

        if (list.Count > 0)
        {
            AppBootstrap.GetMainForm().sceneView.selectionLayer.AddItems(list, true);
            GetSelectedItems().AddRange(list);
        }
    }

    /// <summary>
    /// Breadth-first walk from index that takes a triangle only when its normal is approximately
    /// equal to the seed's normal. Neighbours of a rejected triangle are not expanded, so the
    /// region stops at the first differing face. Every comparison is made against the seed normal
    /// rather than the previous face's, which stops the region from creeping around a gentle curve.
    /// </summary>
    private void SelectFlatArea(StlModel model, int index, bool distinct)
    {
        var mesh = model.GetChildren().FirstOrDefault();
        if (mesh == null) return;

        var list = new List<Triangle2>();
        var normal = mesh.GetTriangles()[index].Normal;
        var queue = new Queue<int>();
        queue.Enqueue(index);
        var visited = new HashSet<int>();
        visited.Add(index);
        while (queue.Count > 0)
        {
            var current = queue.Dequeue();
            if (mesh.GetTriangles()[current].Normal.IsApproximately(normal))
            {
                var triangle = mesh.BuildFace(current, model.Id);
                list.Add(triangle);
                foreach (var neighbor in mesh.GetTriangles()[current].EnumerateNeighbors())
                    if (neighbor != -1 && !visited.Contains(neighbor))
                    {
                        queue.Enqueue(neighbor);
                        visited.Add(neighbor);
                    }
            }
        }

        if (list.Count > 0)
        {
            // distinct is true on the HandleLoadMessage path (DistinctItemSet) and false on the
            // click path (UniqueItemSelector); the other region selectors follow the same rule.
            if (distinct)
                PrintSession.ActiveDocument.Execute(new DistinctItemSet(list, false), false);
            else
                PrintSession.ActiveDocument.Execute(new UniqueItemSelector(list, false), false);
        }
    }

    /// <summary>
    /// Breadth-first walk that crosses every shared edge except those between triangle pairs listed
    /// as creases. Each crease pair (Z, W) is stored as a key in both orders, joined by a pooled
    /// separator, so a step is blocked whichever side it starts from. Example: crease (3,7) stores
    /// keys for 3→7 and 7→3, so triangle 7 is not reached from 3 through that edge.
    /// </summary>
    private void SelectCreaseRegion(StlModel model, int index, bool distinct)
    {
        var mesh = model.GetChildren().FirstOrDefault();
        if (mesh == null) return;

        var list = new List<Triangle2>();
        var start = mesh.GetTriangles()[index];
        var queue = new Queue<int>();
        queue.Enqueue(index);
        var visited = new HashSet<int>();
        visited.Add(index);
        var creases = mesh.GetCreases();
        var creaseKeys = new HashSet<string>();
        foreach (var crease in creases)
        {
            creaseKeys.Add(crease.Z + StringPool.GetString(313769127) + crease.W);
            creaseKeys.Add(crease.W + StringPool.GetString(313769127) + crease.Z);
        }

        while (queue.Count > 0)
        {
            var current = queue.Dequeue();
            var triangle = mesh.BuildFace(current, model.Id);
            list.Add(triangle);
            foreach (var neighbor in mesh.GetTriangles()[current].EnumerateNeighbors())
                if (neighbor != -1 && !visited.Contains(neighbor) && !creaseKeys.Contains(neighbor + StringPool.GetString(313769127) + current) &&
                    !creaseKeys.Contains(current + StringPool.GetString(313769127) + neighbor))
                {
                    queue.Enqueue(neighbor);
                    visited.Add(neighbor);
                }
        }

        if (list.Count > 0)
        {
            if (distinct)
                PrintSession.ActiveDocument.Execute(new DistinctItemSet(list, false), false);
            else
                PrintSession.ActiveDocument.Execute(new UniqueItemSelector(list, false), false);
        }
    }

    /// <summary>
    /// Breadth-first walk across every non-negative neighbour with no geometric test, collecting
    /// the edge-connected component of the seed; the visited flags are a bool array sized to the
    /// triangle count.
    /// </summary>
    private void SelectConnectedPart(StlModel model, int index, bool distinct)
    {
        var mesh = model.GetChildren().FirstOrDefault();
        if (mesh == null) return;

        var list = new List<Triangle2>();
        var start = mesh.GetTriangles()[index];
        var queue = new Queue<int>();
        queue.Enqueue(index);
        var visited = new bool[mesh.CountTriangles()];
        while (queue.Count > 0)
        {
            var current = queue.Dequeue();
            var triangle = mesh.BuildFace(current, model.Id);
            list.Add(triangle);
            foreach (var neighbor in mesh.GetTriangles()[current].EnumerateNeighbors())
                if (neighbor != -1 && !visited[neighbor])
                {
                    queue.Enqueue(neighbor);
                    visited[neighbor] = true;
                }
        }

        if (list.Count > 0)
        {
            if (distinct)
                PrintSession.ActiveDocument.Execute(new DistinctItemSet(list, false), false);
            else
                PrintSession.ActiveDocument.Execute(new UniqueItemSelector(list, false), false);
        }
    }

    private void SelectOverhang(StlModel model, int index, bool distinct)
    {
        // Collection is delegated to the model, using the session's critical angle and the picked
        // index as the seed.
        var list = model.CollectPrimitives(index, PrintSession.GetCriticalAngle(), false, null);
        if (list.Count > 0)
        {
            if (distinct)
                PrintSession.ActiveDocument.Execute(new DistinctItemSet(list, false), false);
            else
                PrintSession.ActiveDocument.Execute(new UniqueItemSelector(list, false), false);
        }
    }

    /// <summary>
    /// Finds a seed inside the closed outline and flood-fills from it, then sends the pick-buffer
    /// id of every stroked or filled pixel in the bounding box through the same selection paths as
    /// OnFacesCollected.
    /// </summary>
    private void ApplyLasso(ValueRange range)
    {
        var min = new Vector2(float.MaxValue, float.MaxValue);
        var max = new Vector2(float.MinValue, float.MinValue);
        foreach (var point in lassoPoints)
        {
            min = Vector2.Min(min, point);
            max = Vector2.Max(max, point);
        }

        var center = (min + max) / 2f;
        var size = max - min;
        var seed = center;
        var containment = GeometryHelpers.ClassifyPointWinding(lassoPoints, seed);
        // The box centre can fall outside a concave outline such as a C shape, so interior grid
        // points at tenths of the box width and height are tried until one tests Inside.
        if (containment != Containment.Inside)
        {
            var stepX = size.X / 10f;
            var stepY = size.Y / 10f;
            for (var x = min.X + stepX; x < max.X; x += stepX)
            {
                for (var y = min.Y + stepY; y < max.Y; y += stepY)
                {
                    seed = new Vector2(x, y);
                    containment = GeometryHelpers.ClassifyPointWinding(lassoPoints, seed);
                    if (containment == Containment.Inside) break;
                }

                if (containment == Containment.Inside) break;
            }
        }

        // If no candidate point lies inside, nothing is selected.
        if (containment != Containment.Inside) return;

        var queue = new Queue<int>();
        // Converts the seed point to the byte offset of that pixel's first channel.
        var seedIndex = (int)seed.Y * lassoWidth * 4 + (int)seed.X * 4;
        queue.Enqueue(seedIndex);
        // Pixels are marked before they are enqueued, so a marked pixel has alpha 255 and cannot
        // be queued again; the fill stops at the stamped outline for the same reason.
        MarkPixel(seedIndex);
        while (queue.Count > 0)
        {
            var current = queue.Dequeue();
            var left = current - 4;
            var right = current + 4;
            var below = current + lassoWidth * 4;
            var above = current - lassoWidth * 4;
            if (left >= 0 && lassoPixels[left + 3] == 0)
            {
                MarkPixel(left);
                queue.Enqueue(left);
            }

            if (right + 3 < lassoPixels.Length && lassoPixels[right + 3] == 0)
            {
                MarkPixel(right);
                queue.Enqueue(right);
            }

            if (below + 3 < lassoPixels.Length && lassoPixels[below + 3] == 0)
            {
                MarkPixel(below);
                queue.Enqueue(below);
            }

            if (above >= 0 && lassoPixels[above + 3] == 0)
            {
                MarkPixel(above);
                queue.Enqueue(above);
            }
        }

        var list = new List<uint>();
        // The scan covers only the bounding box clamped to the buffer, with the max edge excluded,
        // and reads pick ids at the same x and y used for stamping.
        for (var i = Math.Max(0, (int)min.X); i < Math.Min(lassoWidth, (int)max.X); i++)
        {
            for (var j = Math.Max(0, (int)min.Y); j < Math.Min(lassoHeight, (int)max.Y); j++)
            {
                var offset = 4 * (j * lassoWidth + i);
                if (lassoPixels[offset + 3] != 0) list.Add(AppBootstrap.GetMainForm().sceneView.PickBuffer().GetPixel(i, j));
            }
        }

        if (list.Count == 0) return;

        if (PrintSession.GetIsSupportsHidden())
        {
            var list2 = AppBootstrap.GetMainForm().sceneView.selectionLayer.ResolveTriangles(list, null);
            if (list2.Count > 0)
                PrintSession.ActiveDocument.Execute(new UniqueItemSelector(list2, false), false);
        }
        else
        {
            var node = BuildSelection(list, range);
            if (node.HasChildren())
                PrintSession.ActiveDocument.Execute(node, false);
        }
    }

    /// <summary>
    /// Marks a filled pixel opaque white, in contrast to the red outline; both have alpha 255,
    /// which is the value the fill and the scan test.
    /// </summary>
    private void MarkPixel(int offset)
    {
        lassoPixels[offset] = byte.MaxValue;
        lassoPixels[offset + 1] = byte.MaxValue;
        lassoPixels[offset + 2] = byte.MaxValue;
        lassoPixels[offset + 3] = byte.MaxValue;
    }

    /// <summary>
    /// Brush mode only. A positive value grows the brush by 3 up to 300; zero or a negative value
    /// shrinks it by 3 down to 10. Example: 298 + 3 becomes 300, and 12 - 3 becomes 10.
    /// </summary>
    private void OnScrolled(IndexHolder e)
    {
        if (GetMode() == DeviceRole.Brush)
        {
            if (e.GetValue() > 0)
                SetBrushSize(Math.Min(300, brushSize + 3));
            else
                SetBrushSize(Math.Max(10, brushSize - 3));
        }
    }

    /// <summary>
    /// Subscribes each handler under this command's id, ensures the default panel, and then applies
    /// the current mode so toolbar and cursor match it.
    /// </summary>
    public override void Activate()
    {
        base.Activate();

        MessageBus.GetInstance().Subscribe<FacesCollectedEvent>(OnFacesCollected, GetId());

        // Stroke start. Brush snapshots the current selection layer as anchors and opens an empty
        // selectedItems. Lasso allocates a zeroed canvas sized to the view, so every alpha starts
        // at 0, and replaces the texture, queueing the old one.
        MessageBus.GetInstance().Subscribe<ItemBinding>(a =>
        {
            if (GetMode() == DeviceRole.Brush)
            {
                SetAnchorItems(AppBootstrap.GetMainForm().sceneView.selectionLayer.GetTriangles().ToList());
                SetSelectedItems(new List<Triangle2>());
                Selection?.ResetAllEntries();
            }
            else if (GetMode() == DeviceRole.Lasso)
            {
                lassoHeight = AppBootstrap.GetMainForm().sceneView.GetHeight();
                lassoWidth = AppBootstrap.GetMainForm().sceneView.GetWidth();
                lassoPixels = new byte[lassoHeight * lassoWidth * 4];
                lassoPoints.Clear();
                if (lassoTexture != null) GlHelper.Enqueue(lassoTexture);
                lassoTexture = new BaseGlTexture(StringPool.GetString(313769711));
                lassoTexture.LoadRaw(lassoPixels, lassoWidth, lassoHeight, PixelFormat.Rgba);
            }
        }, GetId());

        MessageBus.GetInstance().Subscribe<ScheduledEntry>(OnPointerMoved, GetId());
        MessageBus.GetInstance().Subscribe<PointerReleasedEvent>(OnPointerReleased, GetId());
        MessageBus.GetInstance().Subscribe<SlotAssignment>(OnSlotAssigned, GetId());
        MessageBus.GetInstance().Subscribe<IndexHolder>(OnScrolled, GetId());

        AppBootstrap.GetMainForm().sceneView.EnsureDefaultPanel();

        ApplyMode(GetMode());
    }

    /// <summary>
    /// Undoes the tool's view state (panel, cursor, hover and brush tracking) after the base
    /// deactivation, and invokes the exit callback last.
    /// </summary>
    public override void Deactivate(bool value)
    {
        base.Deactivate(value);

        AppBootstrap.GetMainForm().sceneView.RemoveDefaultPanel();
        AppBootstrap.GetMainForm().SetCursorImage(null);
        AppBootstrap.GetMainForm().sceneView.SetHoverState(HoverState.Idle);

        Selection = null;

        GetOnExit()?.Invoke();
    }
}
