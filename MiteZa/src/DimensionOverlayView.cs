/*
 * Lets the user edit support dimensions in bulk across the stale structure models of every enabled
 * model, and draws a small diagram of those dimensions. Each numeric input and the shape selector
 * has a value-changed handler that walks the matching nodes, beams or curves through the Enumerate
 * methods. The handler builds one DrawItem per change and hands the list to ApplyEdits, which runs
 * it on the active document as a single TrackGroup. The models field and the original toggle
 * decide which collections every handler edits, and the isLoading flag keeps every handler from
 * editing. The other input events only redraw the preview, whose edges light up for inputs that
 * have changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;
using SkiaSharp;

internal sealed partial class DimensionOverlayView : ComponentBase
{
    /// <summary>
    /// The models every Enumerate method walks and every TrackGroup is built over; Dispose clears
    /// it.
    /// </summary>
    private List<StructureModel> models;

    /// <summary>
    /// While true, every edit handler returns at once, so values written into the inputs at that
    /// time create no edits.
    /// </summary>
    private bool isLoading;

    /// <summary>
    /// Reused between renders and replaced only when the preview size changes; this class disposes
    /// it.
    /// </summary>
    private SKBitmap previewBitmap;

    /// <summary>
    /// Set by Dispose so that a later RenderOverlay call returns before touching the disposed
    /// bitmap.
    /// </summary>
    private bool isDisposed;

    private ImageView previewImage;

    private IScene scene;

    private GridLayout optionsGrid;

    /// <summary>
    /// When its value is true, UseDerived returns false, so the original collections are read and
    /// edited; changing it reloads from the selection.
    /// </summary>
    private IPreviewItem originalToggle;

    private Label2 tipLabel;

    private GridLayout tipGrid;

    private NumericInput tipWidthInput;

    private NumericInput tipContactInput;

    private NumericInput tipJointInput;

    private Label2 beamLabel;

    private GridLayout beamGrid;

    private NumericInput upperBeamInput;

    private NumericInput lowerBeamInput;

    private EnumSelector<FSupportGeometryType> shapeSelector;

    private Label2 curveLabel;

    private GridLayout curveGrid;

    private NumericInput curveXInput;

    private NumericInput curveYInput;

    private Label2 baseLabel;

    private GridLayout baseGrid;

    private NumericInput baseHeightInput;

    private NumericInput baseDepthInput;

    private NumericInput baseWidthInput;

    private IFileEntry firstEntry;

    private IFileEntry secondEntry;

    private IFileEntry thirdEntry;

    /// <summary>
    /// Keeps only the children whose GetIsStale is true and that are StructureModel, across all
    /// enabled models, in model order; the result is a new list, which is empty when nothing
    /// matches.
    /// </summary>
    public static List<StructureModel> CollectFaces()
    {
        List<StructureModel> list = new List<StructureModel>();
        foreach (StlModel model in PrintSession.GetEnabledModels())
        {
            foreach (SceneObject item in model.GetChildren2().Where((SceneObject m) => m.GetIsStale()))
            {
                if (item is StructureModel structure)
                {
                    list.Add(structure);
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Derived collections are used only when the model is pinned and the toggle is off; for
    /// example, a pinned model with the toggle on still gives its original nodes, beams and
    /// connections.
    /// </summary>
    private bool UseDerived(StructureModel model)
    {
        if (!model.GetIsPinned())
        {
            return false;
        }
        if (originalToggle.GetValue())
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Lazy iterator, so models and UseDerived are read when a handler iterates it, not when it is
    /// called; only nodes whose Alignment equals the kind are yielded.
    /// </summary>
    public IEnumerable<BeamNode> EnumerateNodes(NodeKind kind)
    {
        foreach (StructureModel model in models)
        {
            List<BeamNode> nodes = UseDerived(model) ? model.GetDerivedNodes() : model.GetNodes();
            foreach (BeamNode node in nodes)
            {
                if (node.Alignment == kind)
                {
                    yield return node;
                }
            }
        }
    }

    public IEnumerable<BeamElement> EnumerateCurves()
    {
        foreach (StructureModel model in models)
        {
            // Same derived-or-original choice per model as EnumerateNodes, yielding every
            // connection with no kind filter.
            List<BeamElement> curves = UseDerived(model) ? model.GetDerivedConnections() : model.Connections;
            foreach (BeamElement curve in curves)
            {
                yield return curve;
            }
        }
    }

    /// <summary>
    /// With filterByKind false, every beam is yielded whatever its EndType; with true, only beams
    /// whose EndType equals the kind are yielded.
    /// </summary>
    public IEnumerable<Beam> EnumerateLinks(BeamKind kind, bool filterByKind)
    {
        foreach (StructureModel model in models)
        {
            List<Beam> beams = UseDerived(model) ? model.GetDerivedBeams() : model.GetBeams();
            foreach (Beam beam in beams)
            {
                if (!filterByKind || beam.EndType == kind)
                {
                    yield return beam;
                }
            }
        }
    }

    /// <summary>
    /// Value-changed events create model edits, while each input's Changed and Clicked events only
    /// redraw the preview, so those two can fire freely; the base call comes after all handlers are
    /// attached.
    /// </summary>
    protected override void OnInitialized()
    {
        primaryControl.AddNameChanged(new EventHandler(OnPrimaryClick));
        originalToggle.AddSelectionChanged(new EventHandler(OnToggleChanged));
        tipWidthInput.AddValueChanged(new EventHandler(OnTipWidthChanged));
        tipContactInput.AddValueChanged(new EventHandler(OnTipContactChanged));
        tipJointInput.AddValueChanged(new EventHandler(OnTipJointChanged));
        // For each Main beam whose higher node is a joint, the joint gets redoX and each beam at
        // it gets Udr if it starts there or Uds if it ends there, so every beam end meeting that
        // joint takes the new value.
        upperBeamInput.AddValueChanged(new EventHandler((object sender, EventArgs e) =>
        {
            if (isLoading)
            {
                return;
            }
            List<DrawItem> list = new List<DrawItem>();
            float value = upperBeamInput.GetValue();
            foreach (Beam beam in EnumerateLinks(BeamKind.Main, true))
            {
                BeamNode node = beam.GetHigherNode();
                if (node.Alignment == NodeKind.Joint)
                {
                    list.Add(new ShapeSnapshot(node) { redoX = value });
                    // A joint shared by several Main beams is visited once per beam, so its
                    // snapshot and connection edits are added more than once.
                    foreach (Beam connection in node.Connections)
                    {
                        if (connection.StartNode == node)
                        {
                            list.Add(new ParameterEditCommand(connection) { EditedUdr = value });
                        }
                        else
                        {
                            list.Add(new ParameterEditCommand(connection) { EditedUds = value });
                        }
                    }
                }
            }
            ApplyEdits(list);
        }));
        // Lower nodes are handled like the upper ones, but tips are skipped, and connection edits
        // are added for base nodes too, even when no base snapshot is added.
        lowerBeamInput.AddValueChanged(new EventHandler((object sender, EventArgs e) =>
        {
            if (isLoading)
            {
                return;
            }
            List<DrawItem> list = new List<DrawItem>();
            float value = lowerBeamInput.GetValue();
            foreach (Beam beam in EnumerateLinks(BeamKind.Main, true))
            {
                BeamNode node = beam.GetLowerNode();
                if (node.Alignment == NodeKind.Tip)
                {
                    continue;
                }
                if (node.Alignment == NodeKind.Joint)
                {
                    list.Add(new ShapeSnapshot(node) { redoX = value });
                }
                else if (node.Alignment == NodeKind.Base && node.Depth < value)
                {
                    list.Add(new ShapeSnapshot(node)
                    {
                        redoY = value,
                        redoX = Math.Max(value, node.Width)
                    });
                }
                foreach (Beam connection in node.Connections)
                {
                    if (connection.StartNode == node)
                    {
                        list.Add(new ParameterEditCommand(connection) { EditedUdr = value });
                    }
                    else
                    {
                        list.Add(new ParameterEditCommand(connection) { EditedUds = value });
                    }
                }
            }
            ApplyEdits(list);
        }));
        shapeSelector.AddSelectionListener(new EventHandler(OnShapeChanged));
        // Every connection from EnumerateCurves gets the same UndoX, with no filtering by kind.
        curveXInput.AddValueChanged(new EventHandler((object sender, EventArgs e) =>
        {
            if (isLoading)
            {
                return;
            }
            List<DrawItem> list = new List<DrawItem>();
            float value = curveXInput.GetValue();
            foreach (BeamElement curve in EnumerateCurves())
            {
                list.Add(new PointMoveCommand(curve) { UndoX = value });
            }
            ApplyEdits(list);
        }));
        curveYInput.AddValueChanged(new EventHandler(OnCurveYChanged));
        baseDepthInput.AddValueChanged(new EventHandler(OnBaseDepthChanged));
        baseWidthInput.AddValueChanged(new EventHandler(OnBaseWidthChanged));
        baseHeightInput.AddValueChanged(new EventHandler(OnBaseHeightChanged));
        tipWidthInput.AddChanged(new EventHandler(OnInputChanged));
        tipContactInput.AddChanged(new EventHandler(OnInputChanged));
        tipJointInput.AddChanged(new EventHandler(OnInputChanged));
        upperBeamInput.AddChanged(new EventHandler(OnInputChanged));
        lowerBeamInput.AddChanged(new EventHandler(OnInputChanged));
        curveXInput.AddChanged(new EventHandler(OnInputChanged));
        curveYInput.AddChanged(new EventHandler(OnInputChanged));
        baseDepthInput.AddChanged(new EventHandler(OnInputChanged));
        baseWidthInput.AddChanged(new EventHandler(OnInputChanged));
        baseHeightInput.AddChanged(new EventHandler(OnInputChanged));
        tipWidthInput.AddClicked(new EventHandler(OnInputChanged));
        tipContactInput.AddClicked(new EventHandler(OnInputChanged));
        tipJointInput.AddClicked(new EventHandler(OnInputChanged));
        upperBeamInput.AddClicked(new EventHandler(OnInputChanged));
        lowerBeamInput.AddClicked(new EventHandler(OnInputChanged));
        curveXInput.AddClicked(new EventHandler(OnInputChanged));
        curveYInput.AddClicked(new EventHandler(OnInputChanged));
        baseDepthInput.AddClicked(new EventHandler(OnInputChanged));
        baseWidthInput.AddClicked(new EventHandler(OnInputChanged));
        baseHeightInput.AddClicked(new EventHandler(OnInputChanged));
        base.OnInitialized();
    }

    private void OnToggleChanged(object sender, EventArgs e)
    {
        LoadFromSelection();
    }

    private void OnInputChanged(object sender, EventArgs e)
    {
        RefreshPanel();
    }

    /// <summary>
    /// Applies the value as redoScale to every base node, with the offset below.
    /// </summary>
    private void OnBaseHeightChanged(object sender, EventArgs e)
    {
        if (isLoading)
        {
            return;
        }
        List<DrawItem> list = new List<DrawItem>();
        float value = baseHeightInput.GetValue();
        foreach (BeamNode node in EnumerateNodes(NodeKind.Base))
        {
            // Y moves by half the size change, so Position.Y minus half the height stays the same:
            // Y 10, Height 4 and value 6 give 11, and 11 − 3 = 10 − 2 = 8.
            float offset = node.Position.Y - 0.5f * node.Height + 0.5f * value;
            list.Add(new ShapeSnapshot(node)
            {
                redoScale = value,
                redoOffset = new Vector32(node.Position.X, offset)
            });
        }
        ApplyEdits(list);
    }

    private void OnBaseWidthChanged(object sender, EventArgs e)
    {
        if (isLoading)
        {
            return;
        }
        // Width only sets redoX on every base node; depth sets redoY; neither changes position.
        List<DrawItem> list = new List<DrawItem>();
        float value = baseWidthInput.GetValue();
        foreach (BeamNode node in EnumerateNodes(NodeKind.Base))
        {
            list.Add(new ShapeSnapshot(node) { redoX = value });
        }
        ApplyEdits(list);
    }

    private void OnBaseDepthChanged(object sender, EventArgs e)
    {
        if (isLoading)
        {
            return;
        }
        List<DrawItem> list = new List<DrawItem>();
        float value = baseDepthInput.GetValue();
        foreach (BeamNode node in EnumerateNodes(NodeKind.Base))
        {
            list.Add(new ShapeSnapshot(node) { redoY = value });
        }
        ApplyEdits(list);
    }

    private void OnShapeChanged(object sender, EventArgs e)
    {
        if (isLoading)
        {
            return;
        }
        List<DrawItem> list = new List<DrawItem>();
        // The selector value is mapped to a ShapeKind once, and since filterByKind is false, the
        // shape is set on every beam of the models, not only Main ones.
        ShapeKind shape = SupportGeometryMapping.ToSupportShape(shapeSelector.GetSelected());
        foreach (Beam beam in EnumerateLinks(BeamKind.Main, false))
        {
            list.Add(new ParameterEditCommand(beam) { EditedUdp = shape });
        }
        ApplyEdits(list);
    }

    private void OnTipContactChanged(object sender, EventArgs e)
    {
        if (isLoading)
        {
            return;
        }
        List<DrawItem> list = new List<DrawItem>();
        float value = tipContactInput.GetValue();
        foreach (BeamNode node in EnumerateNodes(NodeKind.Tip))
        {
            // Only tips with exactly one beam are edited; tips with no beam or several beams are
            // skipped.
            if (node.Connections.Count != 1)
            {
                continue;
            }
            // The parameter written depends on which end of the beam the tip sits at: Udr when the
            // beam starts at the tip, Uds when it ends there.
            if (node.Connections[0].StartNode == node)
            {
                list.Add(new ParameterEditCommand(node.Connections[0]) { EditedUdr = value });
            }
            else
            {
                list.Add(new ParameterEditCommand(node.Connections[0]) { EditedUds = value });
            }
        }
        ApplyEdits(list);
    }

    /// <summary>
    /// Sets redoX on every tip node to the input value; beams are not touched.
    /// </summary>
    private void OnTipWidthChanged(object sender, EventArgs e)
    {
        if (isLoading)
        {
            return;
        }
        List<DrawItem> list = new List<DrawItem>();
        float value = tipWidthInput.GetValue();
        foreach (BeamNode node in EnumerateNodes(NodeKind.Tip))
        {
            list.Add(new ShapeSnapshot(node) { redoX = value });
        }
        ApplyEdits(list);
    }

    /// <summary>
    /// For each tip, every neighbour that is a joint gets redoX, and every beam at that joint gets
    /// its joint-side parameter set to the value.
    /// </summary>
    private void OnTipJointChanged(object sender, EventArgs e)
    {
        if (isLoading)
        {
            return;
        }
        List<DrawItem> list = new List<DrawItem>();
        float value = tipJointInput.GetValue();
        foreach (BeamNode tip in EnumerateNodes(NodeKind.Tip))
        {
            foreach (Beam beam in tip.Connections)
            {
                // Non-joint neighbours, such as a tip linked straight to a base, are skipped
                // without any edit.
                BeamNode joint = beam.GetOppositeNode(tip);
                if (joint.Alignment != NodeKind.Joint)
                {
                    continue;
                }
                foreach (Beam connection in joint.Connections)
                {
                    if (connection.StartNode == joint)
                    {
                        // A Main beam whose far node has at least one Branch beam gets both Udr
                        // and Uds, so its far end matches too; any other beam gets only its joint
                        // end.
                        if (connection.EndNode.Connections.Count((Beam b) => b.EndType == BeamKind.Branch) > 0 && connection.EndType == BeamKind.Main)
                        {
                            list.Add(new ParameterEditCommand(connection) { EditedUdr = value, EditedUds = value });
                        }
                        else
                        {
                            list.Add(new ParameterEditCommand(connection) { EditedUdr = value });
                        }
                    }
                    else if (connection.StartNode.Connections.Count((Beam b) => b.EndType == BeamKind.Branch) > 0 && connection.EndType == BeamKind.Main)
                    {
                        list.Add(new ParameterEditCommand(connection) { EditedUds = value, EditedUdr = value });
                    }
                    else
                    {
                        list.Add(new ParameterEditCommand(connection) { EditedUds = value });
                    }
                }
                // A joint reached from several tips gets one snapshot and one set of beam edits
                // per tip.
                list.Add(new ShapeSnapshot(joint) { redoX = value });
            }
        }
        ApplyEdits(list);
    }

    /// <summary>
    /// Like the X handler, every connection gets the same UndoY.
    /// </summary>
    private void OnCurveYChanged(object sender, EventArgs e)
    {
        if (isLoading)
        {
            return;
        }
        List<DrawItem> list = new List<DrawItem>();
        float value = curveYInput.GetValue();
        foreach (BeamElement curve in EnumerateCurves())
        {
            list.Add(new PointMoveCommand(curve) { UndoY = value });
        }
        ApplyEdits(list);
    }

    /// <summary>
    /// Null or empty lists execute nothing, so a handler that matched no items leaves the document
    /// untouched.
    /// </summary>
    private void ApplyEdits(List<DrawItem> edits)
    {
        if (edits == null || edits.Count == 0)
        {
            return;
        }
        // Each item folds itself into the running hash, which is passed with the models and edits
        // to the one TrackGroup.
        int hash = 17;
        foreach (DrawItem item in edits)
        {
            item.AccumulateHash(ref hash);
        }
        TrackGroup command = new TrackGroup(models, edits, hash);
        // All edits from one input change go into this single Execute call.
        PrintSession.ActiveDocument.Execute(command, false);
    }

    private void OnShapeGroupChanged(ShapeGroup group)
    {
        LoadFromSelection();
    }

    private void OnSelectionMessage(SelectionChangedMessage message)
    {
        LoadFromSelection();
    }

    protected override void RefreshPanel()
    {
        RenderOverlay();
    }

    /// <summary>
    /// Draws nothing after Dispose or while the image has zero or negative size.
    /// </summary>
    public void RenderOverlay()
    {
        if (isDisposed)
        {
            return;
        }
        int width = previewImage.GetWidth();
        int height = previewImage.GetHeight();
        if (width <= 0 || height <= 0)
        {
            return;
        }
        // The bitmap is rebuilt only when missing or when its size differs from the image; the old
        // one is disposed first.
        if (previewBitmap == null || width != previewBitmap.Width || height != previewBitmap.Height)
        {
            previewBitmap?.Dispose();
            previewBitmap = SkiaHelpers.CreateBlankBitmap(width, height);
        }
        // The canvas is disposed right after drawing, and the bitmap is cleared to transparent so
        // the previous frame does not show through.
        using (SKCanvas canvas = new SKCanvas(previewBitmap))
        {
            canvas.Clear(SKColors.Transparent);
            DrawDiagram(width, height, canvas);
        }
        previewImage.SetThumbnail(previewBitmap);
    }

    /// <summary>
    /// Anchor points come from integer division of the image size; for example, width 200 and
    /// height 250 give tip (50, 20), joint (100, 62), base (100, 180) and foot (100, 210).
    /// </summary>
    private void DrawDiagram(int width, int height, SKCanvas canvas)
    {
        float baseOffset = 40f;
        float tipSize = 20f;
        float jointSize = 30f;
        float lowerSize = 40f;
        float baseSize = 80f;
        float footSize = 100f;
        SKPoint tipPoint = new SKPoint(width / 4, height / 12);
        SKPoint jointPoint = new SKPoint(width / 2, height / 4);
        SKPoint basePoint = new SKPoint(width / 2, 11 * (height / 12) - (int)baseOffset);
        SKPoint footPoint = new SKPoint(width / 2, 11 * (height / 12) - 10);
        // Outline from the tip point to the left edge at twice its height, to the top-left corner,
        // and to the top edge at twice its x.
        SkiaHelpers.DrawNodeShape(canvas, new SKPoint[4]
        {
            tipPoint,
            new SKPoint(0f, tipPoint.Y * 2f),
            new SKPoint(0f, 0f),
            new SKPoint(tipPoint.X * 2f, 0f)
        }, false, false, false);
        // Arrows link tip to joint, joint to base and base to foot, with the sizes given to the
        // helper for each end.
        SkiaHelpers.DrawArrowBetween(canvas, tipPoint, jointPoint, tipSize, jointSize);
        SkiaHelpers.DrawArrowBetween(canvas, jointPoint, basePoint, jointSize, lowerSize);
        SkiaHelpers.DrawArrowBetween(canvas, basePoint, footPoint, baseSize, footSize);
        SkiaHelpers.DrawNodeDot(canvas, tipPoint, tipSize);
        SkiaHelpers.DrawNodeDot(canvas, jointPoint, jointSize);
        // Each input gets one edge near the part it sets; sizes are cast to int before halving, so
        // tipSize 20 gives a 10-pixel half-width.
        SkiaHelpers.DrawColoredEdge(GetEdgeColor(tipWidthInput.HasChanges()), canvas, new SKPoint(tipPoint.X - (int)tipSize / 2, tipPoint.Y), new SKPoint(tipPoint.X + (int)tipSize / 2, tipPoint.Y), null);
        SkiaHelpers.DrawColoredEdge(GetEdgeColor(tipContactInput.HasChanges()), canvas, new SKPoint(tipPoint.X - (int)tipSize / 2 + 10f, tipPoint.Y + 20f), new SKPoint(tipPoint.X + (int)tipSize / 2 + 10f, tipPoint.Y + 10f), null);
        SkiaHelpers.DrawColoredEdge(GetEdgeColor(tipJointInput.HasChanges()), canvas, new SKPoint(jointPoint.X - (int)jointSize / 2, jointPoint.Y), new SKPoint(jointPoint.X + (int)jointSize / 2, jointPoint.Y), null);
        SkiaHelpers.DrawColoredEdge(GetEdgeColor(upperBeamInput.HasChanges()), canvas, new SKPoint(jointPoint.X - (int)jointSize / 2, jointPoint.Y + 30f), new SKPoint(jointPoint.X + (int)jointSize / 2, jointPoint.Y + 30f), null);
        SkiaHelpers.DrawColoredEdge(GetEdgeColor(lowerBeamInput.HasChanges()), canvas, new SKPoint(basePoint.X - (int)lowerSize / 2, basePoint.Y - 50f), new SKPoint(basePoint.X + (int)lowerSize / 2, basePoint.Y - 50f), null);
        // Base height is drawn as a vertical edge at x 4, from the base point down to the foot
        // point.
        SkiaHelpers.DrawColoredEdge(GetEdgeColor(baseHeightInput.HasChanges()), canvas, new SKPoint(4f, basePoint.Y), new SKPoint(4f, footPoint.Y), null);
        SkiaHelpers.DrawColoredEdge(GetEdgeColor(baseDepthInput.HasChanges()), canvas, new SKPoint(basePoint.X - (int)baseSize / 2, basePoint.Y - 25f), new SKPoint(basePoint.X + (int)baseSize / 2, basePoint.Y - 25f), null);
        SkiaHelpers.DrawColoredEdge(GetEdgeColor(baseWidthInput.HasChanges()), canvas, new SKPoint(footPoint.X - (int)footSize / 2, footPoint.Y + 15f), new SKPoint(footPoint.X + (int)footSize / 2, footPoint.Y + 15f), null);
    }

    /// <summary>
    /// Changed inputs use the app's selection colour; all others use the theme's fallback text
    /// colour.
    /// </summary>
    private SKColor GetEdgeColor(bool changed)
    {
        if (changed)
        {
            return PrintSession.GetAppSettings().SelectionColor;
        }
        return UiTheme.GetFallbackTextColor();
    }

    public void SaveSettings()
    {
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Settings are saved only when a custom tool is active, the support profile is editable, and
    /// save-on-change is enabled.
    /// </summary>
    public override void Dispose()
    {
        if (PrintSession.IsCustomToolActive() && PrintSession.CanEditSupportProfile() && PrintSession.GetAppSettings().SupportingSaveManualSettingsToProfileOnChange)
        {
            SaveSettings();
        }
        // The flag is set before the bitmap is freed, so any render after this returns early
        // instead of drawing into a disposed bitmap.
        isDisposed = true;
        previewBitmap?.Dispose();
        models.Clear();
        base.Dispose();
    }
}
