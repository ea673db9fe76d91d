/*
 * Turns points picked on a model into an array of supports, or into translated copies of a pinned
 * selection, and shows a live preview before anything is committed. Message-bus handlers record
 * the target model, picks and copy source, then call RequestUpdate, which queues UpdateCommand on
 * the main thread. UpdateCommand clears the viewport, syncs the controls and caption, and runs
 * PlaceSupports(false). PlaceSupports gathers points, draws guides, computes positions
 * (ComputePositions), projects them onto the model (DetectSurfacePoints) and builds them by
 * support type (CreateSupports). OnSecondaryChanged runs the same pipeline with commit set, so
 * CreateSupports submits one composite node to the document. The isLoaded flag stays set during a
 * rebuild so guarded control handlers ignore changes the rebuild makes itself.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using MiteZa.objects;
using MiteZa.fsettings;

internal sealed class ArraySupportPlacer : ComponentBase
{
    /// <summary>
    /// Copy source for SelectedSupport mode, set by OnLinkedEditRequest. ResetSelection hides its
    /// layer 0 and sets it back to null.
    /// </summary>
    public StructureModel SelectedElement;
    /// <summary>
    /// Model that picks and supports belong to. While it is null, DetectSurfacePoints returns an
    /// empty list and CreateSupports returns at once, so nothing is previewed or committed.
    /// </summary>
    private StlModel targetModel;
    /// <summary>
    /// Set to 0 at the start of each UpdateCommand and raised by CreateSupports as it builds items;
    /// after the rebuild the commit control is shown only when it is above 0.
    /// </summary>
    private int createdCount;

    private ISelectionGroup<ArrayPlaceSupportType> supportTypeSelector;
    private ISelectionGroup<ArrayPlaceSupportDirection> directionSelector;

    /// <summary>
    /// Cleared and refilled on each CriticalSurface pick with what CollectPrimitives returns for
    /// the picked index and the session's critical angle.
    /// </summary>
    public List<Triangle2> candidateSupports;
    /// <summary>
    /// Index loops written by CollectPrimitives during a CriticalSurface pick; each inner list is
    /// one contour of vertex index pairs.
    /// </summary>
    public List<List<IndexPair>> contourGroups;
    /// <summary>
    /// Contour chosen as the outer boundary in CriticalSurface mode; PlaceSupports turns the
    /// FirstIndex of each pair into an outline point and a normal.
    /// </summary>
    public List<IndexPair> selectedContour;
    /// <summary>
    /// World-space points of selectedContour, kept alongside it when the contour is chosen.
    /// </summary>
    public List<Vector32> selectedRing;
    /// <summary>
    /// Hole outlines. Grid positions that fall inside any of them are dropped in ComputePositions,
    /// and DrawGuides draws them. A direction change clears them, and each CriticalSurface pick
    /// replaces them.
    /// </summary>
    public List<List<Vector32>> innerRings;

    /// <summary>
    /// Box lists keyed by model Id, read by DrawSupportBoxes and cleared on Dispose.
    /// DrawSupportBoxes reads the entry for the target's Id through the indexer, so that entry must
    /// exist when it runs.
    /// </summary>
    public Dictionary<Guid, List<GridAccumulator>> supportBoxesById;

    private Label2 typeLabel;
    private Label2 directionLabel;
    private Label2 spacingLabel;

    private GridLayout typeGrid;
    private GridLayout directionGrid;
    private GridLayout optionsGrid;

    private TextBox2 modelText;

    private NumericInput spacingInput;
    private NumericInput offsetInput;

    private IPreviewItem fitSpacingOption;

    private EnumSelector<ArrayPlaceBraceStrategy> braceStrategySelector;

    private IntEditor treeGroupSizeEditor;
    /// <summary>
    /// Static lock held around the list adds inside the ParallelFor bodies of ComputePositions and
    /// DetectSurfacePoints, because List&lt;T&gt; does not support concurrent adds.
    /// </summary>
    public static object SyncRoot = new object();

    /// <summary>
    /// Picks on the model (segments) drive the placement; moved nodes, picked points and linked
    /// edits of the copy source rebuild the preview.
    /// </summary>
    public ArraySupportPlacer(Document document) : base(document, ToolbarCommands.Supports)
    {
        candidateSupports = new List<Triangle2>();
        contourGroups = new List<List<IndexPair>>();
        selectedContour = new List<IndexPair>();
        selectedRing = new List<Vector32>();
        innerRings = new List<List<Vector32>>();
        supportBoxesById = new Dictionary<Guid, List<GridAccumulator>>();
        Initialize();
        MessageBus.GetInstance().Subscribe<SupportSegmentData>(OnSupportSegment, GetInstanceId());
        MessageBus.GetInstance().Subscribe<ElementHolder>(OnElementHolder, GetInstanceId());
        MessageBus.GetInstance().Subscribe<NodeMovedMessage>(OnNodeMoved, GetInstanceId());
        MessageBus.GetInstance().Subscribe<SelectionChangedMessage>(OnSelectionChanged, GetInstanceId());
        MessageBus.GetInstance().Subscribe<LinkedEditRequest>(OnLinkedEditRequest, GetInstanceId());
        RequestUpdate();
    }

    /// <summary>
    /// Support type, direction and options each in their own group. No settings class backs these
    /// inputs: the spacing takes the lattice grid spacing's range and default (FSupportLatticeSettings
    /// GridSizeX), the offset starts at 0 (no inset) and the tree group size at 1 (one tree per
    /// point). The spacing goes through the guarded handler because fit-to-points sets it during a
    /// rebuild.
    /// </summary>
    protected override void CreateControls()
    {
        IServiceFactory f = AppBootstrap.ViewRegistry;
        // Pool string passed as the unit suffix of both numeric boxes.
        string mm = StringPool.GetString(313765065);
        BuildThreeColumnLayout();
        typeLabel = f.CreateGroupItem(string.Empty, null);
        directionLabel = f.CreateGroupItem(string.Empty, null);
        spacingLabel = f.CreateGroupItem(string.Empty, null);
        typeGrid = f.CreateMultiGroupItem(null);
        directionGrid = f.CreateMultiGroupItem(null);
        optionsGrid = f.CreateMultiGroupItem(null);
        supportTypeSelector = f.CreateEnumListItem<ArrayPlaceSupportType>(nameof(ArrayPlaceSupportType));
        directionSelector = f.CreateEnumListItem<ArrayPlaceSupportDirection>(nameof(ArrayPlaceSupportDirection));
        modelText = f.CreateTextItem(string.Empty, ResourceStrings.ResourceText263());
        spacingInput = f.CreateBoxItem(nameof(spacingInput), 5f, 0.5f, 50f, 0.5f, mm, string.Empty);
        fitSpacingOption = f.CreatePreviewItem(nameof(fitSpacingOption), string.Empty, false, string.Empty);
        offsetInput = f.CreateBoxItem(nameof(offsetInput), 0f, 0f, 50f, 0.1f, mm, string.Empty);
        treeGroupSizeEditor = f.CreateRangeItem(nameof(treeGroupSizeEditor), 1, 1, 100, 1, string.Empty, string.Empty);
        braceStrategySelector = f.CreateEnumItem<ArrayPlaceBraceStrategy>(nameof(ArrayPlaceBraceStrategy), string.Empty);
        // The spacing box and the fit option route through OnOptionChanged, which ignores events
        // while isLoaded is set. The offset and tree size route through OnValueChanged, which
        // always asks for a rebuild.
        spacingInput.AddValueChanged(OnOptionChanged);
        fitSpacingOption.AddSelectionChanged(OnOptionChanged);
        offsetInput.AddValueChanged(OnValueChanged);
        treeGroupSizeEditor.AddChanged(OnValueChanged);
        typeGrid.AddColumns(100f);
        typeGrid.AddRow(supportTypeSelector);
        typeLabel.AddChild(typeGrid);
        directionGrid.AddColumns(100f);
        directionGrid.AddRow(directionSelector);
        directionLabel.AddChild(directionGrid);
        // Two columns at 40 and 60: the fit option sits beside the spacing box, and the other
        // inputs take the right column with an empty left cell.
        optionsGrid.AddColumns(40f, 60f);
        optionsGrid.AddRow(modelText);
        optionsGrid.AddRow(fitSpacingOption, spacingInput);
        optionsGrid.AddRow(string.Empty, offsetInput);
        optionsGrid.AddRow(string.Empty, treeGroupSizeEditor);
        optionsGrid.AddRow(string.Empty, braceStrategySelector);
        spacingLabel.AddChild(optionsGrid);
        // The three groups are added ahead of layout, the container built by
        // BuildThreeColumnLayout.
        source.AddItems(new INamedObject[] { typeLabel, directionLabel, spacingLabel, layout });
    }

    /// <summary>
    /// Hooked after initialization. All three handlers return early while isLoaded is set, so the
    /// direction change UpdateCommand forces in SelectedSupport mode does not start a nested
    /// rebuild.
    /// </summary>
    protected override void OnInitialized()
    {
        supportTypeSelector.SelectionChanged += new EventHandler(OnSupportTypeChanged);
        directionSelector.SelectionChanged += new EventHandler(OnDirectionChanged);

        braceStrategySelector.AddSelectionListener(new EventHandler(OnBraceStrategyChanged));
    }

    private ArrayPlaceSupportDirection GetDirection()
    {
        return directionSelector.GetSelectedEnum();
    }

    private ArrayPlaceSupportType GetSupportType()
    {
        return supportTypeSelector.GetSelectedEnum();
    }

    /// <summary>
    /// True for every support type except SelectedSupport and CrossSupport. Those two add their own
    /// item straight to the composite node, while the rest need a SceneItemGroup attached to the
    /// target.
    /// </summary>
    private bool CreatesGroup()
    {
        if (supportTypeSelector.GetSelectedEnum() == ArrayPlaceSupportType.SelectedSupport)
            return false;
        if (supportTypeSelector.GetSelectedEnum() == ArrayPlaceSupportType.CrossSupport)
            return false;

        return true;
    }

    /// <summary>
    /// Commit path. It builds the supports for real under the busy indicator, then clears picks and
    /// resets the selection, which also nulls targetModel. The rebuild that follows therefore
    /// starts with no points and shows an empty preview.
    /// </summary>
    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
        SelectionHelper.ShowBusy();

        PlaceSupports(true);
        SelectionHelper.HideBusy();

        AppBootstrap.GetMainForm().Viewport.ClearPicks();

        ResetSelection();

        RequestUpdate();
    }

    /// <summary>
    /// No isLoaded guard here, so offset and tree-size edits rebuild even when they arrive during a
    /// rebuild.
    /// </summary>
    private void OnValueChanged(object sender, EventArgs e)
    {
        RequestUpdate();
    }

    /// <summary>
    /// Only the first holder decides the target, through its owner's owner. Later holders just
    /// trigger a rebuild.
    /// </summary>
    private void OnElementHolder(ElementHolder holder)
    {
        if (targetModel == null)
            targetModel = holder.Owner.Owner;

        RequestUpdate();
    }

    /// <summary>
    /// Node moves are ignored until a target exists, since a rebuild without one has nothing to
    /// place.
    /// </summary>
    private void OnNodeMoved(NodeMovedMessage message)
    {
        if (targetModel == null)
            return;

        RequestUpdate();
    }

    /// <summary>
    /// A new support type drops the picks, the copy source and the target, so the next pick starts
    /// a fresh placement.
    /// </summary>
    private void OnSupportTypeChanged(object sender, EventArgs e)
    {
        if (isLoaded)
            return;

        AppBootstrap.GetMainForm().Viewport.ClearPicks();
        ResetSelection();

        RequestUpdate();
    }
    /// <summary>
    /// A new direction drops the picks and the hole outlines but keeps the target model.
    /// </summary>
    private void OnDirectionChanged(object sender, EventArgs e)
    {
        if (isLoaded)
            return;

        AppBootstrap.GetMainForm().Viewport.ClearPicks();
        innerRings?.Clear();

        RequestUpdate();
    }

    private void OnOptionChanged(object sender, EventArgs e)
    {
        if (isLoaded)
            return;

        RequestUpdate();
    }
    private void OnBraceStrategyChanged(object sender, EventArgs e)
    {
        if (isLoaded)
            return;

        RequestUpdate();
    }

    /// <summary>
    /// Only tells listeners to refresh their option state; the preview is not rebuilt here.
    /// </summary>
    private void OnSelectionChanged(SelectionChangedMessage message)
    {
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions());
    }

    /// <summary>
    /// Adopts data.model as target when there is none, when nothing is picked, or when picks exist
    /// on another model. In the last case the old picks are cleared first, so points from two
    /// models never mix. After this block targetModel equals data.model in every case.
    /// </summary>
    private void OnSupportSegment(SupportSegmentData data)
    {
        if (targetModel == null)
            targetModel = data.model;

        if (AppBootstrap.GetMainForm().Viewport.PickedPoints.GetCount() == 0)
            targetModel = data.model;

        if (AppBootstrap.GetMainForm().Viewport.PickedPoints.GetCount() > 0 && targetModel != data.model)
        {
            AppBootstrap.GetMainForm().Viewport.ClearPicks();
            targetModel = data.model;
        }

        // Line and Surface accept any number of picks. Circle and Arc3Point stop at three, since
        // ComputePositions and DrawGuides need exactly three.
        if (GetDirection() == ArrayPlaceSupportDirection.Line)
        {
            PrintSession.ActiveDocument.Submit(new ItemSelectionNotifier(new PickablePanel(data.model, data.startPoint, data.endPoint, null, new Guid?(), 0.5f)), false);
        }
        else if (GetDirection() == ArrayPlaceSupportDirection.Circle)
        {
            if (AppBootstrap.GetMainForm().Viewport.PickedPoints.GetCount() == 3)
                return;

            PrintSession.ActiveDocument.Submit(new ItemSelectionNotifier(new PickablePanel(data.model, data.startPoint, data.endPoint, null, new Guid?(), 0.5f)), false);
        }
        else if (GetDirection() == ArrayPlaceSupportDirection.Surface)
        {
            PrintSession.ActiveDocument.Submit(new ItemSelectionNotifier(new PickablePanel(data.model, data.startPoint, data.endPoint, null, new Guid?(), 0.5f)), false);
        }
        else if (GetDirection() == ArrayPlaceSupportDirection.Arc3Point)
        {
            if (AppBootstrap.GetMainForm().Viewport.PickedPoints.GetCount() == 3)
                return;

            PrintSession.ActiveDocument.Submit(new ItemSelectionNotifier(new PickablePanel(data.model, data.startPoint, data.endPoint, null, new Guid?(), 0.5f)), false);
        }
        else if (GetDirection() == ArrayPlaceSupportDirection.CriticalSurface)
        {
            // CriticalSurface does not add a pick. It rebuilds the boundary from the contours
            // CollectPrimitives returns for the clicked index, so every contour list is replaced
            // first.
            contourGroups = new List<List<IndexPair>>();
            innerRings = new List<List<Vector32>>();

            selectedRing = new List<Vector32>();
            selectedContour = new List<IndexPair>();

            candidateSupports.Clear();
            candidateSupports.AddRange(targetModel.CollectPrimitives(data.index, PrintSession.GetCriticalAngle(), true, contourGroups));
            // Starts at float.MinValue so the first counter-clockwise contour is always taken.
            float next = float.MinValue;
            var coreObj = data.model.GetChildren().First();

            // Counter-clockwise contours compete for the outer boundary by area, and the rest
            // become holes. Example: two CCW contours with areas 40 and 120 and one clockwise
            // contour select the area-120 contour, and the clockwise one goes to innerRings. With
            // no CCW contour, selectedContour stays empty and PlaceSupports stops for lack of
            // points.
            foreach (var list in contourGroups)
            {
                var points = list.Select(d => coreObj.GetWorldVertexAt(d.FirstIndex)).ToList();

                var area = GeometryHelpers.ComputeArea(points.Select(d => d.ToVector2()).ToArray());

                if (GeometryHelpers.IsCounterClockwise(points.Select(d => d.ToVector2()).ToList()))
                {
                    if (area > next)
                    {
                        next = area;
                        selectedRing = points;
                        selectedContour = list;
                    }
                }
                else
                    innerRings.Add(points);
            }
        }

        RequestUpdate();
    }

    /// <summary>
    /// Acts only in SelectedSupport mode. It toggles the part's layer at the given index, hiding it
    /// when something there is selected and showing it otherwise, and records the part as the copy
    /// source.
    /// </summary>
    private void OnLinkedEditRequest(LinkedEditRequest request)
    {
        if (GetSupportType() != ArrayPlaceSupportType.SelectedSupport)
            return;

        if (request.Part.IsAnySelected(request.Index))
        {
            request.Part.HideForLayer(request.Index);
        }
        else
        {
            request.Part.ShowForLayer(request.Index);
        }

        SelectedElement = request.Part;

        RequestUpdate();
    }

    /// <summary>
    /// True only when a copy source exists and reports itself pinned. CreateSupports copies nothing
    /// without it.
    /// </summary>
    private bool HasPinnedSelection()
    {
        if (SelectedElement == null)
            return false;

        if (!SelectedElement.GetIsPinned())
            return false;

        return true;
    }

    protected override void RefreshPanel() => RequestUpdate();
    /// <summary>
    /// Every bus handler and control event funnels through here, so the rebuild always runs on the
    /// main thread no matter which thread sent the message.
    /// </summary>
    private void RequestUpdate()
    {
        SelectionHelper.InvokeOnMain(new Action(UpdateCommand));
    }

    private void UpdateCommand()
    {
        //Inicio del comando

        isLoaded = true;

        // The preview and scene are wiped each time, so every rebuild redraws the guides and
        // supports from scratch.
        AppBootstrap.GetMainForm().Viewport.ClearPreview(true);
        AppBootstrap.GetMainForm().Viewport.ResetScene();

        createdCount = 0;

        if (targetModel == null)
            modelText.SetTitle(ResourceStrings.ResourceText263());
        else
            modelText.SetTitle(targetModel.Name);

        directionLabel.SetIsVisible(true);

        // These inputs appear only where CreateSupports reads them: tree size for TreeSupport,
        // brace strategy for the tree, single and basic builders.
        treeGroupSizeEditor.SetIsVisible(GetSupportType() == ArrayPlaceSupportType.TreeSupport);

        braceStrategySelector.SetIsVisible(GetSupportType() == ArrayPlaceSupportType.TreeSupport ||
                                        GetSupportType() == ArrayPlaceSupportType.SingleSupport ||
                                        GetSupportType() == ArrayPlaceSupportType.BasicSupport);

        // Only the two surface modes use the offset in ComputePositions and DrawGuides.
        offsetInput.SetIsVisible(GetDirection() == ArrayPlaceSupportDirection.Surface || GetDirection() == ArrayPlaceSupportDirection.CriticalSurface);


        modelText.SetTitle(string.Empty);
        if (GetSupportType() == ArrayPlaceSupportType.SelectedSupport)
        {
            // Shows 1 or 0 in the title, depending on whether a pinned copy source exists.
            int act = HasPinnedSelection() ? 1 : 0;

            modelText.SetTitle(act + StringPool.GetString(313760837) + ResourceStrings.LocalizedString2862() + StringPool.GetString(313760837) + ResourceStrings.ResourceString313708541());

            // Copies are laid out along a line, so SelectedSupport forces Line and hides the
            // direction group. The resulting selection event is ignored because isLoaded is set.
            if (GetDirection() != ArrayPlaceSupportDirection.Line)
                directionSelector.SetSelectedEnum(ArrayPlaceSupportDirection.Line);

            directionLabel.SetIsVisible(false);
        }

        // Caption per direction. Circle and Arc3Point use the same middle string.
        if (GetDirection() == ArrayPlaceSupportDirection.Line)
        {
            caption.SetTitle(ResourceStrings.ResourceString313708146() + StringPool.GetString(313607815) + ResourceStrings.ResourceString313704267());
        }
        else if (GetDirection() == ArrayPlaceSupportDirection.Circle)
        {
            caption.SetTitle(ResourceStrings.ResourceString313708146() + StringPool.GetString(313608058) + ResourceStrings.ResourceString313704267());
        }
        else if (GetDirection() == ArrayPlaceSupportDirection.Surface)
        {
            caption.SetTitle(ResourceStrings.ResourceString313708146() + StringPool.GetString(313608048) + ResourceStrings.ResourceString313704267());
        }
        else if (GetDirection() == ArrayPlaceSupportDirection.Arc3Point)
        {
            caption.SetTitle(ResourceStrings.ResourceString313708146() + StringPool.GetString(313608058) + ResourceStrings.ResourceString313704267());
        }
        else if (GetDirection() == ArrayPlaceSupportDirection.CriticalSurface)
        {
            caption.SetTitle(ResourceStrings.ResourceString313708135());
        }

        // Preview build (commit false): results go to the viewport preview lists, not to the
        // document.
        SelectionHelper.ShowBusy();

        PlaceSupports(false);

        SelectionHelper.HideBusy();
        //Fin del comando

        secondaryControl.SetIsVisible(createdCount > 0);

        // Cleared before publishing, so listeners reacting to ToggleOptions can change controls
        // and trigger a normal rebuild.
        isLoaded = false;

        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions());
    }

    private void PlaceSupports(bool commit)
    {
        // Anchors and alignments come from the same pick list, so points[i] and normals[i] belong
        // together.
        List<Vector32> points = AppBootstrap.GetMainForm().Viewport.PickedPoints.Points.Select(d => d.anchor).ToList();
        List<Vector32> normals = AppBootstrap.GetMainForm().Viewport.PickedPoints.Points.Select(d => d.alignment).ToList();

        // In CriticalSurface the picks are replaced by the chosen contour's vertices, each point
        // paired with the vertex value GetWorldVertexTransformed returns.
        if (GetDirection() == ArrayPlaceSupportDirection.CriticalSurface && targetModel != null)
        {
            points.Clear();
            normals.Clear();

            var core = targetModel.GetChildren().First();

            foreach (var item in selectedContour)
            {
                points.Add(core.GetWorldVertexAt(item.FirstIndex));
                normals.Add(core.GetWorldVertexTransformed(item.FirstIndex));
            }
        }

        // A single point cannot define a line, arc or outline, so fewer than two points produce no
        // preview.
        if (points.Count < 2)
            return;

        // With exactly two picks and fit enabled, the spacing is set to their distance minus
        // 0.001. Example: picks 10 apart give spacing 9.999.
        if (fitSpacingOption.GetValue() && points.Count == 2)
            spacingInput.SetValue((points[0] - points[1]).Length() - 0.001f);

        // Each stage is timed and its duration logged under its own pool string.
        Stopwatch sw = new Stopwatch();

        sw.Restart();
        // Guides are drawn before positions are computed, so a line, arc or outline still shows
        // when no position results.
        DrawGuides(points, normals);
        sw.Stop();
        DebugDraw.LogElapsed(StringPool.GetString(313607917), sw);

        List<Vector32> finalPositions = null;

        sw.Restart();
        finalPositions = ComputePositions(points);
        sw.Stop();
        DebugDraw.LogElapsed(StringPool.GetString(313607884), sw);

        // No positions means nothing to project or build, so the later stages are skipped.
        if (finalPositions.Count == 0)
            return;

        sw.Restart();
        var detectedsFC = DetectSurfacePoints(finalPositions);
        sw.Stop();
        DebugDraw.LogElapsed(StringPool.GetString(313607865), sw);

        sw.Restart();
        CreateSupports(detectedsFC, finalPositions, commit);
        sw.Stop();
        DebugDraw.LogElapsed(StringPool.GetString(313607832), sw);
    }

    /// <summary>
    /// Returns candidate positions before projection. Line and arc modes give points along a curve,
    /// and surface modes give grid points at Z 0 for DetectSurfacePoints to lift onto the model.
    /// </summary>
    private List<Vector32> ComputePositions(List<Vector32> points)
    {
        List<Vector32> calculedPositions = new List<Vector32>();

        if (GetDirection() == ArrayPlaceSupportDirection.Line)
        {
            // The picked points form an open polyline, sampled every spacing units.
            calculedPositions = PolylineTools.SamplePolylineAtIntervals(points, spacingInput.GetValue(), 0f, false, false);
        }
        else if (GetDirection() == ArrayPlaceSupportDirection.Circle || GetDirection() == ArrayPlaceSupportDirection.Arc3Point)
        {
            // An arc needs exactly three points. When ComputeArcCenter gives no value for them,
            // the result is empty.
            if (points.Count != 3)
                return calculedPositions;

            Keyframe an = ArcGeometry.ComputeArcCenter(points[0], points[1], points[2]);

            if (an.HasValue == false)
                return calculedPositions;

            // Circle samples the full arc data at 100 points and closes the loop for sampling.
            // Arc3Point samples a spiral through the three picks and leaves it open.
            var pointsF = ArcGeometry.SampleArc(an.OutHandle, an.InHandle, an.Weight, 100);

            if (GetDirection() == ArrayPlaceSupportDirection.Arc3Point)
                pointsF = ArcGeometry.SampleSpiral(an.OutHandle, an.InHandle, points[0], points[1], points[2], an.Weight, 100);

            bool closed = true;
            if (GetDirection() == ArrayPlaceSupportDirection.Arc3Point)
                closed = false;

            calculedPositions = PolylineTools.SamplePolylineAtIntervals(pointsF, spacingInput.GetValue(), 0f, false, closed);
        }
        else if (GetDirection() == ArrayPlaceSupportDirection.Surface || GetDirection() == ArrayPlaceSupportDirection.CriticalSurface)
        {
            // Grid bounds come from the raw outline points, before any offset.
            var bounds = new BoundingBox3(points);

            var outline = points.Select(d => d.ToVector2()).ToList();

            // The outline is made counter-clockwise before offsetting, so a negative offset moves
            // it inward. Holes are offset by the positive value, which grows them, so positions
            // keep the offset distance from both boundaries.
            if (!GeometryHelpers.IsCounterClockwise(outline))
                outline.Reverse();

            if (offsetInput.GetValue() > 0)
                outline = GeometryHelpers.OffsetPolygonOutline(outline, -offsetInput.GetValue());

            List<List<Vector2>> holes2d = new List<List<Vector2>>();

            foreach (var item in innerRings)
            {
                List<Vector2> a2 = item.Select(d => d.ToVector2()).ToList();
                if (offsetInput.GetValue() > 0)
                    a2 = GeometryHelpers.OffsetPolygonOutline(a2, offsetInput.GetValue());

                holes2d.Add(a2);
            }

            // An outline with two or fewer points encloses nothing, so no grid is built.
            if (outline.Count > 2)
            {
                var pointsF = new List<Vector2>();

                // Grid from the minimum corner in steps of spacing, excluding the maximum edge.
                // Example: X bounds 0 to 10 with spacing 5 give X values 0 and 5. The spacing
                // box's minimum of 0.5 keeps the loops finite.
                for (float x = bounds.GetMin().VectorX; x < bounds.GetMax().VectorX; x += spacingInput.GetValue())
                    for (float y = bounds.GetMin().VectorY; y < bounds.GetMax().VectorY; y += spacingInput.GetValue())
                        pointsF.Add(new Vector2(x, y));

                ParallelHelper.ParallelFor(true, 0, pointsF.Count, (index, state) =>
                {
                    var point = pointsF[index];

                    // A grid point is kept when its classification against the outline is anything
                    // but Outside, and it is Outside every hole.
                    if (GeometryHelpers.ClassifyPointWinding(outline, point) != Containment.Outside)
                    {
                        bool isHoleStart = false;

                        foreach (var item in holes2d)
                        {
                            if (GeometryHelpers.ClassifyPointWinding(item, point) != Containment.Outside)
                            {
                                isHoleStart = true;
                                break;
                            }
                        }

                        if (isHoleStart == false)
                        {
                            lock (SyncRoot)
                            {
                                calculedPositions.Add(new Vector32(point, 0f));
                            }
                        }
                    }
                });

                // Parallel adds arrive in arbitrary order, so sorting by X then Y gives a stable
                // order for later grouping, such as tree chunks.
                calculedPositions = calculedPositions.OrderBy(d => d.VectorX).ThenBy(d => d.VectorY).ToList();
            }
        }

        return calculedPositions;
    }

    /// <summary>
    /// Draws the construction geometry in the same shape ComputePositions samples, so the preview
    /// matches the placement.
    /// </summary>
    private void DrawGuides(List<Vector32> points, List<Vector32> normals)
    {
        if (GetDirection() == ArrayPlaceSupportDirection.Line)
        {
            for (int c = 0; c < points.Count - 1; c++)
            {
                // Each segment is lifted 0.01 along its end normals so it is not hidden in the
                // surface.
                AppBootstrap.GetMainForm().Viewport.DrawLine(points[c] + normals[c] * 0.01f, points[c + 1] + normals[c + 1] * 0.01f, SkiaSharp.SKColors.Gray, 2f);
            }
        }
        else if (GetDirection() == ArrayPlaceSupportDirection.Circle || GetDirection() == ArrayPlaceSupportDirection.Arc3Point)
        {
            if (points.Count != 3)
                return;

            Keyframe an = ArcGeometry.ComputeArcCenter(points[0], points[1], points[2]);

            if (an.HasValue == false)
                return;

            var pointsF = ArcGeometry.SampleArc(an.OutHandle, an.InHandle, an.Weight, 100);

            if (GetDirection() == ArrayPlaceSupportDirection.Arc3Point)
                pointsF = ArcGeometry.SampleSpiral(an.OutHandle, an.InHandle, points[0], points[1], points[2], an.Weight, 100);

            for (int c = 0; c < pointsF.Count - 1; c++)
            {
                AppBootstrap.GetMainForm().Viewport.DrawLine(pointsF[c], pointsF[c + 1], SkiaSharp.SKColors.Gray, 2f);
            }

            // Only the full circle gets a closing segment from the last sample back to the first.
            if (GetDirection() == ArrayPlaceSupportDirection.Circle)
                AppBootstrap.GetMainForm().Viewport.DrawLine(pointsF[pointsF.Count - 1], pointsF[0], SkiaSharp.SKColors.Gray, 2f);
        }
        else if (GetDirection() == ArrayPlaceSupportDirection.Surface || GetDirection() == ArrayPlaceSupportDirection.CriticalSurface)
        {
            // Outline and holes are drawn twice: at their real heights in the selection color,
            // then flattened to Z 0.1 in gray.
            DrawOutline(points, false, PrintSession.GetAppSettings().SelectionColor);
            foreach (var item in innerRings)
                DrawOutline(item, false, PrintSession.GetAppSettings().SelectionColor);


            DrawOutline(points.ToList(), true, SkiaSharp.SKColors.Gray);
            foreach (var item in innerRings)
                DrawOutline(item.ToList(), true, SkiaSharp.SKColors.Gray);

            // The offset outlines use the same CCW order and offset signs as ComputePositions, so
            // the light-blue lines show the actual placement boundary.
            if (offsetInput.GetValue() > 0)
            {
                var a1 = points.Select(d => d.ToVector2()).ToList();
                if (!GeometryHelpers.IsCounterClockwise(a1))
                    a1.Reverse();

                var toTop = GeometryHelpers.OffsetPolygonOutline(a1, -offsetInput.GetValue());

                DrawOutline(toTop, 0.1f, SkiaSharp.SKColors.LightBlue);
                foreach (var item in innerRings)
                {
                    var a3 = item.Select(d => d.ToVector2()).ToList();
                    a3 = GeometryHelpers.OffsetPolygonOutline(a3, offsetInput.GetValue());
                    DrawOutline(a3, 0.1f, SkiaSharp.SKColors.LightBlue);
                }
            }
        }

        return;
    }

    /// <summary>
    /// Draws a closed loop of 2D points at a fixed height. The index wraps with modulo, so for four
    /// points the last edge runs from 3 back to 0. Fewer than three points draw nothing.
    /// </summary>
    private void DrawOutline(List<Vector2> points, float height, SkiaSharp.SKColor color)
    {
        if (points.Count < 3)
            return;

        for (int c = 0; c < points.Count; c++)
        {
            int index1 = (c + 1) % points.Count;
            var point1 = new Vector32(points[c], height);
            var point2 = new Vector32(points[index1], height);

            AppBootstrap.GetMainForm().Viewport.DrawLine(point1, point2, color, 2f);
        }
    }

    /// <summary>
    /// Closed loop of 3D points. With force set, both ends of every segment get Z 0.1 and the loop
    /// lies flat. Fewer than three points draw nothing.
    /// </summary>
    private void DrawOutline(List<Vector32> points, bool force, SkiaSharp.SKColor color)
    {
        if (points.Count < 3)
            return;

        for (int c = 0; c < points.Count; c++)
        {
            int index1 = (c + 1) % points.Count;
            var point1 = points[c];
            var point2 = points[index1];

            if (force)
            {
                point1.VectorZ = 0.1f;
                point2.VectorZ = 0.1f;
            }

            AppBootstrap.GetMainForm().Viewport.DrawLine(point1, point2, color, 2f);
        }
    }

    /// <summary>
    /// Projects each position onto the model by a ray along Up from 0.2 below it. Positions with
    /// no hit are dropped, so the result can be shorter than the input and its indexes need not
    /// match finalPositions.
    /// </summary>
    private List<PathPoint> DetectSurfacePoints(List<Vector32> points)
    {
        List<PathPoint> detecteds = new List<PathPoint>();

        if (targetModel == null)
            return detecteds;

        // Only surface modes re-sort the hits by X then Y afterwards; line and arc results are not
        // re-sorted.
        bool searchCurve = false;

        if (GetDirection() == ArrayPlaceSupportDirection.Surface || GetDirection() == ArrayPlaceSupportDirection.CriticalSurface)
            searchCurve = true;

        // Paraeliza este for
        ParallelHelper.ParallelFor(searchCurve, 0, points.Count, (i, state) =>
        {
            var center = points[i];

            // The ray starts 0.2 below the position, so a position lying on the surface still hits
            // it.
            ValueRange rayFC = new ValueRange(new Vector32(center.VectorX, center.VectorY, center.VectorZ - 0.2f), Vector32.Up);

            RayTriangle? detected = targetModel.FindNearestCandidate(rayFC);

            if (!detected.HasValue)
                return;

            var pos = detected.Value.GetHitPoint();

            // The normal is what GetTransformedVertex returns for the hit triangle's VertexIndex
            // on the model's first child.
            var normal = targetModel.GetChildren().First().GetTransformedVertex(detected.Value.VertexIndex);

            lock (SyncRoot)
                detecteds.Add(new PathPoint(pos, normal));

        });

        if (searchCurve)
            detecteds = detecteds.OrderBy(d => d.Position.VectorX).ThenBy(d => d.Position.VectorY).ToList();
        return detecteds;
    }

    /// <summary>
    /// detecteds gives the projected points and normals, and finalPositions the unprojected
    /// positions used by SelectedSupport. doit selects commit over preview.
    /// </summary>
    private void CreateSupports(List<PathPoint> detecteds, List<Vector32> finalPositions, bool doit)
    {
        if (targetModel == null)
            return;

        // Parallel arrays: element c of the points and of the normals describe the same support.
        // They are passed by ref to the single and basic builders.
        var detectedsPoints = detecteds.Select(d => d.Position).ToArray();

        var detectedsNormals = detecteds.Select(d => d.Normal).ToArray();

        // Collects everything committed in this call. It is submitted once, at the end, and only
        // if it has children.
        CompositeNode cj = new CompositeNode();

        SceneItemGroup cjt = null;
        // A group attached to the target is made only when committing a grouped type; in preview
        // cjt stays null.
        if (doit == true && CreatesGroup() == true)
            cjt = new SceneItemGroup(targetModel.GetOrCreateAttached(cj), null, null, null, false);

        if (GetSupportType() == ArrayPlaceSupportType.SingleSupport)
        {
            // Single supports are built into a buffer, which is merged into the group on commit or
            // added to the preview otherwise. The builder gets !doit as its last flag before the
            // brace strategy.
            ItemBuffer cjs = new ItemBuffer();
            for (int c = 0; c < detectedsPoints.Length; c++)
            {
                SingleSupportElement.BuildSupports(ref detectedsPoints[c], ref detectedsNormals[c], default, PrintSession.GetCurrentSupportProfile().SupportSingleSetting, targetModel,
                                                     cjs, !doit, braceStrategySelector.GetSelectedEnum());
                createdCount++;
            }

            if (doit)
                cjt?.MergeFrom(cjs);
            else
                AppBootstrap.GetMainForm().Viewport.AddPreview(cjs);
        }

        else if (GetSupportType() == ArrayPlaceSupportType.BasicSupport)
        {
            // Same buffer flow as the single supports, with the basic builder and settings.
            ItemBuffer cjs = new ItemBuffer();
            for (int c = 0; c < detectedsPoints.Length; c++)
            {
                SupportBody.BuildSupportGeometry(ref detectedsPoints[c], ref detectedsNormals[c], default, PrintSession.GetCurrentSupportProfile().SupportBasicSettings, targetModel,
                                                     cjs, !doit, braceStrategySelector.GetSelectedEnum());
                createdCount++;
            }

            if (doit)
                cjt?.MergeFrom(cjs);
            else
                AppBootstrap.GetMainForm().Viewport.AddPreview(cjs);
        }

        else if (GetSupportType() == ArrayPlaceSupportType.InternalProp)
        {
            for (int c = 0; c < detectedsPoints.Length; c++)
            {
                // Casts downward from 0.1 below each surface point to find the surface underneath.
                // The prop tip spans from the upper point to that hit. Points with no hit below
                // get no prop.
                ValueRange ray = new ValueRange(detectedsPoints[c] + new Vector32(0f, 0f, -0.1f), -Vector32.Up);

                RayTriangle? detected = targetModel.FindNearestCandidate(ray);

                if (detected.HasValue)
                {
                    var pos = detected.Value.GetHitPoint();

                    var normal = targetModel.GetChildren().First().GetTransformedVertex(detected.Value.VertexIndex);

                    if (doit == true && cjt != null)
                    {
                        SupportTipBuilder.AddSupportTip(detectedsPoints[c], detectedsNormals[c], pos, normal, PrintSession.GetCurrentSupportProfile().SupportInternalPropSettings, targetModel, cjt.Solids, cjt.Edges, cjt.Notes);
                    }
                    else
                    {
                        SupportTipBuilder.AddSupportTip(detectedsPoints[c], detectedsNormals[c], pos, normal, PrintSession.GetCurrentSupportProfile().SupportInternalPropSettings, targetModel, AppBootstrap.GetMainForm().Viewport.PreviewSolids, AppBootstrap.GetMainForm().Viewport.PreviewEdges, AppBootstrap.GetMainForm().Viewport.PreviewNotes);
                        createdCount++;
                    }
                }
                
            }
        }

        else if(GetSupportType() == ArrayPlaceSupportType.LatticeSupport)
        {
            // All points go to one lattice build; the preview counts it as one created item.
            if (doit == true && cjt != null)
            {
                SupportLattice.BuildSupports(detectedsPoints.ToList(), detectedsNormals.ToList(), PrintSession.GetCurrentSupportProfile().SupportLatticeSetting, targetModel, cjt.Solids, cjt.Edges, cjt.Notes, null);
            }
            else
            {
                SupportLattice.BuildSupports(detectedsPoints.ToList(), detectedsNormals.ToList(), PrintSession.GetCurrentSupportProfile().SupportLatticeSetting, targetModel, AppBootstrap.GetMainForm().Viewport.PreviewSolids, AppBootstrap.GetMainForm().Viewport.PreviewEdges, AppBootstrap.GetMainForm().Viewport.PreviewNotes, null);
                createdCount++;
            }
        }
        else if (GetSupportType() == ArrayPlaceSupportType.TreeSupport)
        {
            // Points are taken in chunks of the group size and each chunk becomes one tree. Chunks
            // with a single point are skipped. Example: 7 points with size 3 give chunks 0–2, 3–5
            // and 6, so only two trees are built.
            for (var a = 0; a < detectedsPoints.Length; a += treeGroupSizeEditor.GetValue())
            {
                var dp = detectedsPoints.Skip(a).Take(Math.Min(treeGroupSizeEditor.GetValue(), detectedsPoints.Length - a)).ToList();
                var dn = detectedsNormals.Skip(a).Take(Math.Min(treeGroupSizeEditor.GetValue(), detectedsPoints.Length - a)).ToList();

                if (dp.Count > 1)
                {
                    if (doit == true && cjt != null)
                    {
                        SupportTree.BuildSupports(dp, dn, PrintSession.GetCurrentSupportProfile().SupportTreeSetting, targetModel, cjt.Solids, cjt.Edges, cjt.Notes, braceStrategySelector.GetSelectedEnum());
                    }
                    else
                    {
                        SupportTree.BuildSupports(dp, dn, PrintSession.GetCurrentSupportProfile().SupportTreeSetting, targetModel, AppBootstrap.GetMainForm().Viewport.PreviewSolids, AppBootstrap.GetMainForm().Viewport.PreviewEdges, AppBootstrap.GetMainForm().Viewport.PreviewNotes, braceStrategySelector.GetSelectedEnum());
                        createdCount++;
                    }
                }
            }
        }

        else if (GetSupportType() == ArrayPlaceSupportType.CrossSupport)
        {
            // Commit wraps all points in one cross-support object bound to the target and added
            // straight to the composite, without a group. The surface flag is set only for Surface
            // direction, not CriticalSurface.
            if (doit == true)
            {
                bool surface = GetDirection() == ArrayPlaceSupportDirection.Surface;
                SupportCrossObject ccv = new SupportCrossObject(targetModel, detectedsPoints.ToList(), detectedsNormals.ToList(), surface, PrintSession.GetCurrentSupportProfile().SupportCrossSettings);

                cj.Add(new ElementBinding(targetModel, ccv));
            }
            else
            {
                SupportCrossObject.BuildTipBeams(detectedsPoints.ToList(), detectedsNormals.ToList(), PrintSession.GetCurrentSupportProfile().SupportCrossSettings, targetModel, AppBootstrap.GetMainForm().Viewport.PreviewSolids, AppBootstrap.GetMainForm().Viewport.PreviewEdges, AppBootstrap.GetMainForm().Viewport.PreviewNotes);

                // The preview tip beams count as one item, and only when at least one point was
                // projected.
                if (detectedsPoints.Length > 0)
                    createdCount++;
            }
        }

        else if (GetSupportType() == ArrayPlaceSupportType.SelectedSupport)
        {
            if (HasPinnedSelection())
            {
                if (SelectedElement == null)
                    return;

                var ss = new SceneItemGroup(SelectedElement, null, null, null, false);

                // The first position marks the source. Every later position gets a copy translated
                // by its offset from the first. Example: positions (0,0), (5,0) and (10,0) give
                // copies moved by (5,0) and (10,0).
                for (var a = 1; a < finalPositions.Count; a++)
                {
                    Matrix42 let = Matrix42.CreateTranslation(finalPositions[a] - finalPositions[0]);
                    if (doit == true)
                    {
                        SelectedElement?.CopySelection(ref let, false, ss.Solids, ss.Edges, ss.Notes);

                    }
                    else
                    {
                        SelectedElement?.CopySelection(ref let, false, AppBootstrap.GetMainForm().Viewport.PreviewSolids, AppBootstrap.GetMainForm().Viewport.PreviewEdges, AppBootstrap.GetMainForm().Viewport.PreviewNotes);
                        createdCount++;
                    }
                }
                if (doit == true)
                    cj.Add(ss);
            }
        }

        // The attached group joins the composite after any direct children, then the composite is
        // submitted without further checks.
        if (CreatesGroup() && doit == true && cjt != null)
        {
            cj.Add(cjt);
        }

        if (cj.HasChildren())
            PrintSession.ActiveDocument.Submit(cj, false);
    }

    /// <summary>
    /// Marks each point as a target and joins consecutive points with lines. The last point's
    /// target is added after the loop, so a single point shows only its target.
    /// </summary>
    private void DrawPath(List<Vector32> points)
    {
        if (points.Count == 0)
            return;

        for (int c = 0; c < points.Count - 1; c++)
        {
            AppBootstrap.GetMainForm().Viewport.AddTarget(points[c]);
            AppBootstrap.GetMainForm().Viewport.DrawLine(points[c], points[c + 1], PrintSession.GetAppSettings().NodeLineColor, 2f);
        }

        AppBootstrap.GetMainForm().Viewport.AddTarget(points.Last());
    }

    /// <summary>
    /// Draws each valid box as 12 edges: corners 0–3 form one face, 4–7 the opposite face, and
    /// corner k joins corner k+4. Entries without a value are skipped.
    /// </summary>
    private void DrawSupportBoxes()
    {
        GridAccumulator abbg = default;

        if (targetModel == null)
            return;

        foreach (var item in supportBoxesById[targetModel.Id])
        {
            if (!item.hasValue)
                continue;

            abbg = item;

            AppBootstrap.GetMainForm().Viewport.DrawLine(abbg.corners[0], abbg.corners[1], SkiaSharp.SKColors.Gray, 2f);
            AppBootstrap.GetMainForm().Viewport.DrawLine(abbg.corners[1], abbg.corners[2], SkiaSharp.SKColors.Gray, 2f);
            AppBootstrap.GetMainForm().Viewport.DrawLine(abbg.corners[2], abbg.corners[3], SkiaSharp.SKColors.Gray, 2f);
            AppBootstrap.GetMainForm().Viewport.DrawLine(abbg.corners[3], abbg.corners[0], SkiaSharp.SKColors.Gray, 2f);

            AppBootstrap.GetMainForm().Viewport.DrawLine(abbg.corners[4], abbg.corners[5], SkiaSharp.SKColors.Gray, 2f);
            AppBootstrap.GetMainForm().Viewport.DrawLine(abbg.corners[5], abbg.corners[6], SkiaSharp.SKColors.Gray, 2f);
            AppBootstrap.GetMainForm().Viewport.DrawLine(abbg.corners[6], abbg.corners[7], SkiaSharp.SKColors.Gray, 2f);
            AppBootstrap.GetMainForm().Viewport.DrawLine(abbg.corners[7], abbg.corners[4], SkiaSharp.SKColors.Gray, 2f);

            AppBootstrap.GetMainForm().Viewport.DrawLine(abbg.corners[0], abbg.corners[4], SkiaSharp.SKColors.Gray, 2f);
            AppBootstrap.GetMainForm().Viewport.DrawLine(abbg.corners[1], abbg.corners[5], SkiaSharp.SKColors.Gray, 2f);
            AppBootstrap.GetMainForm().Viewport.DrawLine(abbg.corners[2], abbg.corners[6], SkiaSharp.SKColors.Gray, 2f);
            AppBootstrap.GetMainForm().Viewport.DrawLine(abbg.corners[3], abbg.corners[7], SkiaSharp.SKColors.Gray, 2f);
        }

        return;
    }

    /// <summary>
    /// Hides the copy source's layer 0 before dropping it, and forgets the target, so the next pick
    /// or holder chooses a new model.
    /// </summary>
    private void ResetSelection()
    {
        if (SelectedElement != null)
        {
            SelectedElement.HideForLayer(0u);
            SelectedElement = null;
        }

        targetModel = null;
    }

    /// <summary>
    /// After base disposal, clears picks, the selection, the box cache and the preview, then
    /// publishes ToggleOptions so other panels refresh their option state.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();

        AppBootstrap.GetMainForm().Viewport.ClearPicks();

        ResetSelection();

        supportBoxesById.Clear();

        AppBootstrap.GetMainForm().Viewport.ClearPreview(true);

        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions());
    }
}
