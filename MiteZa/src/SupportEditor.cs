/*
 * Builds supports for an STL model in six tabbed steps. The steps are a ring-shaped cheek support
 * from picked surface points, a mirrored copy of a single support across a plane, a reorientation
 * of the model, a tip and column swept along a Bezier curve with optional branches, a base plate
 * under the column footprint, and a join of supports into the mesh. Bus messages subscribed in the
 * constructor and control events wired in OnInitialized mostly end in UpdateDisplay. UpdateDisplay
 * clears transient scene drawing, redraws the preview for whichever tool is active, and re-shows
 * an Apply button only when its preview succeeds. Each Apply method first checks that its button
 * is visible, then wraps the previewed geometry in a support object and executes an ElementBinding
 * on the active document. Shared state lives in fields: the current model, the meshes and curve
 * from the last preview, supportTriangles (refilled on each pass), a ray hit cache and user drag
 * offsets for the curve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.fui.ToolsUI.DrabeTec;
using MiteZa.objects;
using SkiaSharp;

/// <summary>
/// Works on one StlModel at a time. SetModel runs ClearModel before switching, so the caches
/// ClearModel resets do not carry from one model to the next.
/// </summary>
internal sealed class SupportEditor : ComponentBase
{
    /// <summary>
    /// Tool that is active while cheek points are picked. While it is active, OnSupportSegment
    /// turns each segment into a picked point, and UpdateDisplay looks for a cheek contour only
    /// during that time.
    /// </summary>
    private ActionCommandBase measureTool;
    /// <summary>
    /// Tool that is active while the mirror plane is chosen. While it is active, UpdateDisplay
    /// draws the reflected support and shows the plane Apply button, and ApplySupportPlane refuses
    /// to run without it.
    /// </summary>
    private PlaneSelectionTool baseTool;
    /// <summary>
    /// Despite its key, this is the tool that is active during tip and column picking. The segment,
    /// group, commit and transform handlers react only while it is active, and UpdateDisplay builds
    /// the column, tip and branch previews only then.
    /// </summary>
    private ActionCommandBase basePlateTool;
    private TextBox2 modelNameBox;
    private Label2 cheekTitleLabel;
    private GridLayout cheekHeaderLayout;
    /// <summary>
    /// Its scene name, compared with SupportEditorTab values as strings, chooses three things: the
    /// Apply step that OnSecondaryChanged runs, the 2D schematic that UpdateDisplay paints, and
    /// whether the base plate outline is drawn.
    /// </summary>
    private IScene tabScene;
    private GridLayout cheekLayout;
    private GridLayout cheekImageLayout;
    private Label2 cheekParametersLabel;
    private NumericInput cheekDepthInput;
    private NumericInput cheekWidthInput;
    private NumericInput cheekHeightInput;
    private NumericInput cheekExtensionInput;
    private NumericInput cheekTopWidthInput;
    private NumericInput cheekThicknessInput;
    private ImageView cheekPreviewImage;
    /// <summary>
    /// When unchecked, a contour that was found is neither built into a mesh nor drawn.
    /// FindCheekContour also needs this control visible before it returns any contour.
    /// </summary>
    private IPreviewItem cheekAutoCheck;
    private IFileEntry cheekApplyButton;
    private IFileEntry cheekPickButton;
    private GridLayout planeHeaderLayout;
    private GridLayout planeLayout;
    private Label2 planeTitleLabel;
    private IFileEntry planePickButton;
    private IFileEntry planeApplyButton;
    private GridLayout orientationHeaderLayout;
    private GridLayout orientationLayout;
    private Label2 orientationTitleLabel;
    private NumericInput tiltAngleInput;
    private NumericInput rollAngleInput;
    private NumericInput liftHeightInput;
    private ComboControl rotateCombo;
    private ComboControl flipCombo;
    private IFileEntry orientApplyButton;
    private StatusLabel orientStatusLabel;
    private IFileEntry orientUndoButton;
    private GridLayout tipsImageLayout;
    private GridLayout tipsHeaderLayout;
    private GridLayout tipsLayout;
    private Label2 tipsTitleLabel;
    /// <summary>
    /// FromTip takes the unlabelled picked points as anchors and adds a tip block. Any other value
    /// makes GetColumnAnchors generate a square of synthetic anchors sized by topCenterSizeInput.
    /// </summary>
    private EnumSelector<EyewearColumnStart> columnStartSelector;
    private NumericInput tipBelowInput;
    private NumericInput tipSizeInput;
    private NumericInput tipAboveInput;
    private EnumSelector<EyewearColumnShape> columnShapeSelector;
    private IPreviewItem hollowBottomCheck;
    private NumericInput columnScaleInput;
    private NumericInput columnWidthInput;
    private NumericInput topCenterSizeInput;
    private ImageView tipsPreviewImage;
    private IFileEntry tipsApplyButton;
    private IFileEntry tipsPickButton;
    private NumericInput branchAngleInput;
    private NumericInput branchWidthInput;
    private NumericInput branchDepthInput;
    private NumericInput branchOffsetInput;
    private IPreviewItem autoBranchCheck;
    /// <summary>
    /// When unchecked, the curve, rings and red outlines are still drawn, but no tip, column or
    /// branch mesh is built. The tips Apply button then stays hidden.
    /// </summary>
    private IPreviewItem previewCheck;
    private IPreviewItem slotCheck;
    private NumericInput slotWidthInput;
    private Label2 basePlateTitleLabel;
    private GridLayout basePlateHeaderLayout;
    private GridLayout basePlateLayout;
    private IFileEntry basePlateApplyButton;
    private NumericInput basePlateHeightInput;
    private NumericInput basePlateOffsetInput;
    private NumericInput basePlateMarginInput;
    private IPreviewItem drainageHolesCheck;
    private IPreviewItem textCheck;
    private IPreviewItem hollowCheck;
    private GridLayout unifyHeaderLayout;
    private GridLayout unifyLayout;
    private Label2 unifyTitleLabel;
    private IFileEntry unifyMeshButton;
    /// <summary>
    /// Target model, null until a bus message supplies one. Many steps return early, or show a
    /// message, while it is null.
    /// </summary>
    private StlModel model;
    /// <summary>
    /// Mesh from the latest cheek preview pass. ApplyCheek commits it as a new support.
    /// </summary>
    private ConnectedMesh cheekMesh;
    private ConnectedMesh tipMesh;
    /// <summary>
    /// Mesh from the latest column sweep. ApplyTips requires it before committing, and
    /// BuildBranchMesh snaps branch ends onto it with ray picks.
    /// </summary>
    private ConnectedMesh columnMesh;
    private ConnectedMesh branchMesh;
    /// <summary>
    /// Set by BuildColumnCurve and then read by DrawCurvePreview, BuildColumnMesh, DrawBranchGuides
    /// and BuildBranchMesh. BuildColumnCurve therefore has to run first within a pass.
    /// </summary>
    private BezierCurve columnCurve;
    /// <summary>
    /// Set by BuildColumnMesh when any column vertex lies below z = -0.01. UpdateDisplay then
    /// paints the column red and hides the tips Apply button.
    /// </summary>
    private bool reachesBelowPlate;

    /// <summary>
    /// Nearest hit per ray origin, used by CastToModel. The key ignores the ray target. Only hits
    /// are stored, so a miss is cast again on the next call. ClearModel empties it.
    /// </summary>
    private Dictionary<Vector32, RayTriangle> hitCache = new Dictionary<Vector32, RayTriangle>();

    /// <summary>
    /// Keys passed to the three tools the constructor creates.
    /// </summary>
    public static string ToolKeyMeasure = StringPool.GetString(313606294);

    public static string ToolKeyBase = StringPool.GetString(313606474);

    public static string ToolKeyBasePlate = StringPool.GetString(313606418);

    /// <summary>
    /// The four offsets below are user drags of the curve helper tips, added on top of the computed
    /// Bezier points in BuildColumnCurve. Vector32.Zero means no drag, and they are reset together
    /// whenever picking restarts.
    /// </summary>
    private Vector32 startOffset = Vector32.Zero;

    private Vector32 firstControlOffset = Vector32.Zero;

    private Vector32 secondControlOffset = Vector32.Zero;

    private Vector32 endOffset = Vector32.Zero;

    /// <summary>
    /// Triangles of the tip, column and branch meshes built during the current UpdateDisplay pass.
    /// UpdateDisplay empties it at the start of each pass, and ApplyTips commits the whole list as
    /// one support.
    /// </summary>
    private List<Triangle2> supportTriangles = new List<Triangle2>();

    /// <summary>
    /// Extra XY shift added to the column end point in BuildColumnCurve. It is reset to zero
    /// together with the four drag offsets.
    /// </summary>
    private Vector2 endOffsetXY = Vector2.Zero;

    /// <summary>
    /// Radius for a newly created SupportCircle. GetMainAxis sets it to half the model's longest
    /// bounding-box side, and ClearModel restores the starting value of 10.
    /// </summary>
    private float circleRadius = 10f;

    /// <summary>
    /// Subscribes to bus messages under this panel's instance id, creates the three pick tools and
    /// draws once.
    /// </summary>
    public SupportEditor(Document document) : base(document, ToolbarCommands.Eyewear)
    {
        Initialize();
        SetEnabled(true);
        MessageBus.GetInstance().Subscribe<SelectionChangedMessage>(OnSelectionChanged, GetInstanceId());
        MessageBus.GetInstance().Subscribe<SupportSegmentData>(OnSupportSegment, GetInstanceId());
        MessageBus.GetInstance().Subscribe<GroupChangedEventArgs>(OnGroupChanged, GetInstanceId());
        // An element holder supplies a model, its owner's owner, only when none is set yet. An
        // existing model is kept, and the panel redraws either way.
        MessageBus.GetInstance().Subscribe<ElementHolder>(delegate (ElementHolder holder)
        {
            if (model == null)
            {
                SetModel(holder.Owner.Owner);
            }
            UpdateDisplay();
        }, GetInstanceId());
        MessageBus.GetInstance().Subscribe<RefreshMessage>(OnRefreshMessage, GetInstanceId());
        // A commit while the tip tool is active can be a helper-tip drag. The active tip's value
        // is copied into its offset field before the redraw rebuilds the curve.
        MessageBus.GetInstance().Subscribe<CommitEvent>(delegate (CommitEvent commit)
        {
            if (PrintSession.IsActiveTool(basePlateTool))
            {
                ReadActiveHelperTip();
                UpdateDisplay();
            }
        }, GetInstanceId());
        MessageBus.GetInstance().Subscribe<DocumentResetMessage>(OnDocumentReset, GetInstanceId());
        MessageBus.GetInstance().Subscribe<TransformCommittedMessage>(OnTransformCommitted, GetInstanceId());
        // Each tool is created with SetIsOverlay(false) and reports to OnToolFinished.
        measureTool = new ActionMenuItem(ToolKeyMeasure, OnToolFinished, null);
        measureTool.SetIsOverlay(false);
        baseTool = new PlaneSelectionTool(ToolKeyBase, OnToolFinished);
        baseTool.SetIsOverlay(false);
        // Finishing the plane tool triggers a redraw, so the reflected preview and the plane Apply
        // button are refreshed.
        baseTool.SetFinishAction(delegate ()
        {
            UpdateDisplay();
        });
        basePlateTool = new PanelTool(ToolKeyBasePlate, OnToolFinished);
        basePlateTool.SetIsOverlay(false);
        UpdateDisplay();
    }

    /// <summary>
    /// Top: close, caption and apply (the secondary action runs the Apply step of the tab
    /// showing) and the model name. One tab per step (SupportEditorTab names), each a group with
    /// its pick/apply buttons and inputs; the cheek and tips tabs hold their preview images. No
    /// settings class gives the ranges, so lengths take the sibling panels' 0-100 mm, angles their
    /// 0-180 (tilt/roll 0-360) degrees; values persist by control name through UISerialization.
    /// Apply buttons carry the secondary action's caption and icon, the others those of the
    /// command they run (Orientation, Mirror, RotateTool, Undo, ConnectSupports) or the caption
    /// UpdateDisplay gives the tab's pick button.
    /// </summary>
    protected override void CreateControls()
    {
        IServiceFactory f = AppBootstrap.ViewRegistry;
        string mm = StringPool.GetString(313765065);
        string degrees = StringPool.GetString(313768189);
        // A default plate settings object gives the plate inputs and checkboxes their starting
        // values.
        FSupportBasePlateSetting plateDefaults = new FSupportBasePlateSetting();
        BuildThreeColumnLayout();
        modelNameBox = f.CreateTextItem(string.Empty, string.Empty);
        tabScene = f.CreateScene();

        cheekPickButton = f.CreateFileEntry(null, StringPool.GetString(313606763), null, null);
        cheekApplyButton = f.CreateFileEntry(null, ResourceStrings.ResourceText312(), IconCache.GetIcon(typeof(PolylineIconDrawer), null), null);
        cheekAutoCheck = f.CreatePreviewItem(nameof(cheekAutoCheck), string.Empty, true, string.Empty);
        cheekDepthInput = f.CreateBoxItem(nameof(cheekDepthInput), 1f, 0f, 100f, 0.1f, mm, string.Empty);
        cheekWidthInput = f.CreateBoxItem(nameof(cheekWidthInput), 2f, 0.1f, 100f, 0.1f, mm, string.Empty);
        cheekHeightInput = f.CreateBoxItem(nameof(cheekHeightInput), 2f, 0f, 100f, 0.1f, mm, string.Empty);
        cheekExtensionInput = f.CreateBoxItem(nameof(cheekExtensionInput), 1f, 0f, 100f, 0.1f, mm, string.Empty);
        cheekTopWidthInput = f.CreateBoxItem(nameof(cheekTopWidthInput), 1f, 0.1f, 100f, 0.1f, mm, string.Empty);
        cheekThicknessInput = f.CreateBoxItem(nameof(cheekThicknessInput), 1f, 0.1f, 100f, 0.1f, mm, string.Empty);
        cheekPreviewImage = f.CreateImageItem(400, 150, null, null, null);
        cheekHeaderLayout = f.CreateMultiGroupItem(null);
        cheekHeaderLayout.AddColumns(50f, 50f);
        cheekHeaderLayout.AddRow(cheekPickButton, cheekApplyButton);
        cheekLayout = f.CreateMultiGroupItem(null);
        cheekLayout.AddColumns(50f, 50f);
        cheekLayout.AddRow(cheekAutoCheck);
        cheekLayout.AddRow(cheekDepthInput, cheekWidthInput);
        cheekLayout.AddRow(cheekHeightInput, cheekExtensionInput);
        cheekLayout.AddRow(cheekTopWidthInput, cheekThicknessInput);
        cheekParametersLabel = f.CreateGroupItem(string.Empty, null);
        cheekParametersLabel.AddChild(cheekLayout);
        cheekImageLayout = f.CreateMultiGroupItem(null);
        cheekImageLayout.AddColumns(100f);
        cheekImageLayout.AddRow(cheekPreviewImage);
        cheekTitleLabel = f.CreateGroupItem(StringPool.GetString(313606763), null);
        cheekTitleLabel.AddChild(cheekHeaderLayout);
        cheekTitleLabel.AddChild(cheekParametersLabel);
        cheekTitleLabel.AddChild(cheekImageLayout);

        planePickButton = f.CreateFileEntry(null, ResourceStrings.LocalizedString0202(), null, null);
        planeApplyButton = f.CreateFileEntry(null, ResourceStrings.ResourceText312(), IconCache.GetIcon(typeof(PolylineIconDrawer), null), null);
        planeHeaderLayout = f.CreateMultiGroupItem(null);
        planeHeaderLayout.AddColumns(50f, 50f);
        planeHeaderLayout.AddRow(planePickButton, planeApplyButton);
        planeLayout = f.CreateMultiGroupItem(null);
        planeLayout.AddColumns(100f);
        planeLayout.AddRow(planeHeaderLayout);
        planeTitleLabel = f.CreateGroupItem(ResourceStrings.LocalizedString0202(), null);
        planeTitleLabel.AddChild(planeLayout);

        orientApplyButton = f.CreateFileEntry(null, ResourceStrings.ResourceText312(), IconCache.GetIcon(typeof(PolylineIconDrawer), null), null);
        orientUndoButton = f.CreateFileEntry(null, string.Empty, ToolbarCommands.Undo.CreateThumbnail(null), ToolbarCommands.Undo.GetToolName());
        orientUndoButton.SetIsVisible(false);
        orientStatusLabel = f.CreateFolderItem(string.Empty);
        tiltAngleInput = f.CreateBoxItem(nameof(tiltAngleInput), 0f, 0f, 360f, 1f, degrees, string.Empty);
        rollAngleInput = f.CreateBoxItem(nameof(rollAngleInput), 0f, 0f, 360f, 1f, degrees, string.Empty);
        liftHeightInput = f.CreateBoxItem(nameof(liftHeightInput), 0f, 0f, 100f, 0.1f, mm, string.Empty);
        // Index 0 runs the command (ApplyOrientation reads index 0 as enabled), index 1 leaves it.
        rotateCombo = f.CreateComboItem(nameof(rotateCombo), new List<string> { ToolbarCommands.RotateTool.GetToolName(), string.Empty }, new List<SKBitmap> { ToolbarCommands.RotateTool.CreateThumbnail(null), null });
        flipCombo = f.CreateComboItem(nameof(flipCombo), new List<string> { ToolbarCommands.Mirror.GetToolName(), string.Empty }, new List<SKBitmap> { ToolbarCommands.Mirror.CreateThumbnail(null), null });
        orientationHeaderLayout = f.CreateMultiGroupItem(null);
        orientationHeaderLayout.AddColumns(50f, 50f);
        orientationHeaderLayout.AddRow(orientApplyButton, orientUndoButton);
        orientationLayout = f.CreateMultiGroupItem(null);
        orientationLayout.AddColumns(50f, 50f);
        orientationLayout.AddRow(tiltAngleInput, rollAngleInput);
        orientationLayout.AddRow(liftHeightInput);
        orientationLayout.AddRow(rotateCombo, flipCombo);
        orientationLayout.AddRow(orientStatusLabel);
        orientationTitleLabel = f.CreateGroupItem(ToolbarCommands.Orientation.GetToolName(), null);
        orientationTitleLabel.AddChild(orientationHeaderLayout);
        orientationTitleLabel.AddChild(orientationLayout);

        tipsPickButton = f.CreateFileEntry(null, StringPool.GetString(313612824), null, null);
        tipsApplyButton = f.CreateFileEntry(null, ResourceStrings.ResourceText312(), IconCache.GetIcon(typeof(PolylineIconDrawer), null), null);
        columnStartSelector = f.CreateEnumItem<EyewearColumnStart>(nameof(columnStartSelector), string.Empty);
        // FromTip is the starting choice. The tip dimension inputs therefore show, and the
        // square-size input stays hidden until the user switches.
        columnStartSelector.SetValue(EyewearColumnStart.FromTip);
        tipBelowInput = f.CreateBoxItem(nameof(tipBelowInput), 0.5f, 0f, 100f, 0.1f, mm, string.Empty);
        tipSizeInput = f.CreateBoxItem(nameof(tipSizeInput), 1f, 0.1f, 100f, 0.1f, mm, string.Empty);
        tipAboveInput = f.CreateBoxItem(nameof(tipAboveInput), 1f, 0f, 100f, 0.1f, mm, string.Empty);
        topCenterSizeInput = f.CreateBoxItem(nameof(topCenterSizeInput), 5f, 0.1f, 100f, 0.1f, mm, string.Empty);
        columnShapeSelector = f.CreateEnumItem<EyewearColumnShape>(nameof(columnShapeSelector), string.Empty);
        columnShapeSelector.SetValue(EyewearColumnShape.Cylinder);
        hollowBottomCheck = f.CreatePreviewItem(nameof(hollowBottomCheck), string.Empty, false, string.Empty);
        slotCheck = f.CreatePreviewItem(nameof(slotCheck), string.Empty, false, string.Empty);
        slotWidthInput = f.CreateBoxItem(nameof(slotWidthInput), 1f, 0.1f, 100f, 0.1f, mm, string.Empty);
        columnScaleInput = f.CreateBoxItem(nameof(columnScaleInput), 1f, 0.1f, 10f, 0.1f, string.Empty, string.Empty);
        columnWidthInput = f.CreateBoxItem(nameof(columnWidthInput), 3f, 0.1f, 100f, 0.1f, mm, string.Empty);
        branchAngleInput = f.CreateBoxItem(nameof(branchAngleInput), 45f, 0f, 180f, 1f, degrees, string.Empty);
        branchWidthInput = f.CreateBoxItem(nameof(branchWidthInput), 2f, 0.1f, 100f, 0.1f, mm, string.Empty);
        branchDepthInput = f.CreateBoxItem(nameof(branchDepthInput), 1f, 0.1f, 100f, 0.1f, mm, string.Empty);
        branchOffsetInput = f.CreateBoxItem(nameof(branchOffsetInput), 0.5f, 0f, 100f, 0.1f, mm, string.Empty);
        autoBranchCheck = f.CreatePreviewItem(nameof(autoBranchCheck), string.Empty, false, string.Empty);
        previewCheck = f.CreatePreviewItem(nameof(previewCheck), string.Empty, true, string.Empty);
        tipsPreviewImage = f.CreateImageItem(140, 400, null, null, null);
        tipsHeaderLayout = f.CreateMultiGroupItem(null);
        tipsHeaderLayout.AddColumns(50f, 50f);
        tipsHeaderLayout.AddRow(tipsPickButton, tipsApplyButton);
        tipsLayout = f.CreateMultiGroupItem(null);
        tipsLayout.AddColumns(100f);
        tipsLayout.AddRow(columnStartSelector);
        tipsLayout.AddRow(tipBelowInput);
        tipsLayout.AddRow(tipSizeInput);
        tipsLayout.AddRow(tipAboveInput);
        tipsLayout.AddRow(topCenterSizeInput);
        tipsLayout.AddRow(columnShapeSelector);
        tipsLayout.AddRow(hollowBottomCheck);
        tipsLayout.AddRow(slotCheck);
        tipsLayout.AddRow(slotWidthInput);
        tipsLayout.AddRow(columnScaleInput);
        tipsLayout.AddRow(columnWidthInput);
        tipsLayout.AddRow(branchAngleInput);
        tipsLayout.AddRow(branchWidthInput);
        tipsLayout.AddRow(branchDepthInput);
        tipsLayout.AddRow(branchOffsetInput);
        tipsLayout.AddRow(autoBranchCheck);
        tipsLayout.AddRow(previewCheck);
        // The preview sits beside the inputs, so its height (DrawTipsPreview) follows theirs.
        tipsImageLayout = f.CreateMultiGroupItem(null);
        tipsImageLayout.AddColumns(60f, 40f);
        tipsImageLayout.AddRow(tipsLayout, tipsPreviewImage);
        tipsTitleLabel = f.CreateGroupItem(StringPool.GetString(313612824), null);
        tipsTitleLabel.AddChild(tipsHeaderLayout);
        tipsTitleLabel.AddChild(tipsImageLayout);

        basePlateApplyButton = f.CreateFileEntry(null, ResourceStrings.ResourceText312(), IconCache.GetIcon(typeof(PolylineIconDrawer), null), null);
        basePlateHeightInput = f.CreateBoxItem(nameof(basePlateHeightInput), plateDefaults.Height, 0f, 100f, 0.1f, mm, string.Empty);
        basePlateOffsetInput = f.CreateBoxItem(nameof(basePlateOffsetInput), plateDefaults.Offset, 0f, 100f, 0.1f, mm, string.Empty);
        basePlateMarginInput = f.CreateBoxItem(nameof(basePlateMarginInput), plateDefaults.Offset, 0f, 100f, 0.1f, mm, string.Empty);
        drainageHolesCheck = f.CreatePreviewItem(nameof(drainageHolesCheck), string.Empty, plateDefaults.AddDrainageHoles, string.Empty);
        textCheck = f.CreatePreviewItem(nameof(textCheck), string.Empty, plateDefaults.AddText, string.Empty);
        hollowCheck = f.CreatePreviewItem(nameof(hollowCheck), string.Empty, plateDefaults.Hollow, string.Empty);
        basePlateHeaderLayout = f.CreateMultiGroupItem(null);
        basePlateHeaderLayout.AddColumns(100f);
        basePlateHeaderLayout.AddRow(basePlateApplyButton);
        basePlateLayout = f.CreateMultiGroupItem(null);
        basePlateLayout.AddColumns(50f, 50f);
        basePlateLayout.AddRow(basePlateHeightInput, basePlateOffsetInput);
        basePlateLayout.AddRow(basePlateMarginInput);
        basePlateLayout.AddRow(drainageHolesCheck, textCheck);
        basePlateLayout.AddRow(hollowCheck);
        basePlateTitleLabel = f.CreateGroupItem(ResourceStrings.GetText162(), null);
        basePlateTitleLabel.AddChild(basePlateHeaderLayout);
        basePlateTitleLabel.AddChild(basePlateLayout);

        unifyMeshButton = f.CreateFileEntry(null, string.Empty, ToolbarCommands.ConnectSupports.CreateThumbnail(null), ToolbarCommands.ConnectSupports.GetToolName());
        unifyHeaderLayout = f.CreateMultiGroupItem(null);
        unifyHeaderLayout.AddColumns(100f);
        unifyHeaderLayout.AddRow(unifyMeshButton);
        unifyLayout = f.CreateMultiGroupItem(null);
        unifyLayout.AddColumns(100f);
        unifyLayout.AddRow(unifyHeaderLayout);
        unifyTitleLabel = f.CreateGroupItem(ToolbarCommands.ConnectSupports.GetToolName(), null);
        unifyTitleLabel.AddChild(unifyLayout);

        tabScene.AddLinkedObject(SupportEditorTab.Disk.ToString(), StringPool.GetString(313606763), cheekTitleLabel, true, null);
        tabScene.AddLinkedObject(SupportEditorTab.MirrorDisk.ToString(), ResourceStrings.LocalizedString0202(), planeTitleLabel, false, null);
        tabScene.AddLinkedObject(SupportEditorTab.Orientation.ToString(), ToolbarCommands.Orientation.GetToolName(), orientationTitleLabel, false, ToolbarCommands.Orientation.CreateThumbnail(null));
        tabScene.AddLinkedObject(SupportEditorTab.Tips.ToString(), StringPool.GetString(313612824), tipsTitleLabel, false, null);
        tabScene.AddLinkedObject(SupportEditorTab.BasePlate.ToString(), ResourceStrings.GetText162(), basePlateTitleLabel, false, null);
        tabScene.AddLinkedObject(SupportEditorTab.UnifyMesh.ToString(), ToolbarCommands.ConnectSupports.GetToolName(), unifyTitleLabel, false, ToolbarCommands.ConnectSupports.CreateThumbnail(null));
        // The panel consists of the shared layout, the model name box and the tab scene, in that
        // order.
        source.AddItems(new INamedObject[] { layout, modelNameBox, tabScene });
    }

    /// <summary>
    /// Changed and Clicked events on numeric inputs mostly repaint only the 2D schematic, which is
    /// cheap. ValueCommitted, checkbox and selector events call UpdateDisplay to rebuild the 3D
    /// preview. The top-center size input redraws fully on every event because it moves the
    /// synthetic anchors.
    /// </summary>
    protected override void OnInitialized()
    {
        base.OnInitialized();
        tabScene.AddSceneChanged(OnTabChanged);
        cheekAutoCheck.AddSelectionChanged(OnCheekAutoChanged);
        cheekDepthInput.AddValueCommitted(OnCheekDepthCommitted);
        cheekWidthInput.AddValueCommitted(delegate (object sender, EventArgs e)
        {
            UpdateDisplay();
        });
        cheekHeightInput.AddValueCommitted(delegate (object sender, EventArgs e)
        {
            UpdateDisplay();
        });
        cheekExtensionInput.AddValueCommitted(OnCheekExtensionCommitted);
        cheekTopWidthInput.AddValueCommitted(delegate (object sender, EventArgs e)
        {
            UpdateDisplay();
        });
        cheekThicknessInput.AddValueCommitted(OnCheekThicknessCommitted);
        cheekDepthInput.AddChanged(OnCheekDepthChanged);
        cheekWidthInput.AddChanged(delegate (object sender, EventArgs e)
        {
            DrawCheekPreview();
        });
        cheekHeightInput.AddChanged(delegate (object sender, EventArgs e)
        {
            DrawCheekPreview();
        });
        cheekExtensionInput.AddChanged(OnCheekExtensionChanged);
        cheekTopWidthInput.AddChanged(OnCheekTopWidthChanged);
        cheekThicknessInput.AddChanged(OnCheekThicknessChanged);
        cheekDepthInput.AddClicked(OnCheekDepthClicked);
        cheekWidthInput.AddClicked(OnCheekWidthClicked);
        cheekHeightInput.AddClicked(OnCheekHeightClicked);
        cheekExtensionInput.AddClicked(delegate (object sender, EventArgs e)
        {
            DrawCheekPreview();
        });
        cheekTopWidthInput.AddClicked(OnCheekTopWidthClicked);
        cheekThicknessInput.AddClicked(delegate (object sender, EventArgs e)
        {
            DrawCheekPreview();
        });
        // Buttons are hooked through AddNameChanged, and each handler given here is that button's
        // action.
        cheekApplyButton.AddNameChanged(OnCheekApplyClicked);
        cheekPickButton.AddNameChanged(OnCheekPickClicked);
        planeApplyButton.AddNameChanged(delegate (object sender, EventArgs e)
        {
            ApplySupportPlane();
        });
        // Pressing the button while the plane tool is active cancels the tool, clears all
        // transient drawing and redraws. Otherwise selection starts on the model along its main
        // axis, which also updates circleRadius, and then the tool is activated.
        planePickButton.AddNameChanged(delegate (object sender, EventArgs e)
        {
            if (PrintSession.IsActiveTool(baseTool))
            {
                PrintSession.ResetActiveTool();
                AppBootstrap.GetMainForm().SceneView.ClearTransient(true);
                UpdateDisplay();
            }
            else
            {
                baseTool.BeginSelection(model, null, null);
                baseTool.UpdateSelection(null, GetMainAxis());
                PrintSession.SetActiveTool(baseTool, false);
            }
        });
        orientApplyButton.AddNameChanged(OnOrientationApplyClicked);
        orientUndoButton.AddNameChanged(OnOrientationUndoClicked);
        cheekPreviewImage.AddSizeChanged(delegate (object sender, EventArgs e)
        {
            DrawCheekPreview();
        });
        tipBelowInput.AddChanged(OnTipBelowChanged);
        tipAboveInput.AddChanged(OnTipAboveChanged);
        tipSizeInput.AddChanged(OnTipSizeChanged);
        columnScaleInput.AddChanged(OnColumnScaleChanged);
        columnWidthInput.AddChanged(OnColumnWidthChanged);
        topCenterSizeInput.AddChanged(OnTopCenterSizeChanged);
        tipBelowInput.AddClicked(OnTipBelowClicked);
        tipAboveInput.AddClicked(OnTipAboveClicked);
        tipSizeInput.AddClicked(OnTipSizeClicked);
        columnScaleInput.AddClicked(OnColumnScaleClicked);
        columnWidthInput.AddClicked(OnColumnWidthClicked);
        topCenterSizeInput.AddClicked(OnTopCenterSizeClicked);
        columnStartSelector.AddSelectionListener(OnColumnStartChanged);
        tipBelowInput.AddValueCommitted(OnTipBelowCommitted);
        tipAboveInput.AddValueCommitted(OnTipAboveCommitted);
        tipSizeInput.AddValueCommitted(delegate (object sender, EventArgs e)
        {
            UpdateDisplay();
        });
        columnScaleInput.AddValueCommitted(OnColumnScaleCommitted);
        topCenterSizeInput.AddValueCommitted(OnTopCenterSizeCommitted);
        columnWidthInput.AddValueCommitted(OnColumnWidthCommitted);
        branchAngleInput.AddValueCommitted(OnBranchAngleCommitted);
        branchWidthInput.AddValueCommitted(OnBranchWidthCommitted);
        branchOffsetInput.AddValueCommitted(OnBranchOffsetCommitted);
        branchDepthInput.AddValueCommitted(delegate (object sender, EventArgs e)
        {
            UpdateDisplay();
        });
        slotCheck.AddSelectionChanged(OnSlotChanged);
        slotWidthInput.AddValueCommitted(OnSlotWidthCommitted);
        hollowBottomCheck.AddSelectionChanged(OnHollowBottomChanged);
        autoBranchCheck.AddSelectionChanged(OnAutoBranchChanged);
        columnShapeSelector.AddSelectionListener(OnColumnShapeChanged);
        previewCheck.AddSelectionChanged(OnPreviewChanged);
        tipsPreviewImage.AddSizeChanged(OnTipsPreviewResized);
        // Shows a message when there is no model. Otherwise it toggles: an active tip tool is
        // reset. Starting the tool instead zeroes every curve offset, so the new curve begins from
        // computed points.
        tipsPickButton.AddNameChanged(delegate (object sender, EventArgs e)
        {
            if (model == null)
            {
                AppBootstrap.GetLogger().ShowMessage(ResourceStrings.ResourceString313703934());
                return;
            }
            if (PrintSession.IsActiveTool(basePlateTool))
            {
                PrintSession.ResetActiveTool();
                return;
            }
            endOffsetXY = Vector2.Zero;
            startOffset = Vector32.Zero;
            firstControlOffset = Vector32.Zero;
            secondControlOffset = Vector32.Zero;
            endOffset = Vector32.Zero;
            PrintSession.SetActiveTool(basePlateTool, false);
        });
        tipsApplyButton.AddNameChanged(OnTipsApplyClicked);
        basePlateOffsetInput.AddValueCommitted(delegate (object sender, EventArgs e)
        {
            UpdateDisplay();
        });
        basePlateMarginInput.AddValueCommitted(OnBasePlateMarginCommitted);
        basePlateHeightInput.AddValueCommitted(OnBasePlateHeightCommitted);
        basePlateApplyButton.AddNameChanged(delegate (object sender, EventArgs e)
        {
            ApplyBasePlate();
        });
        unifyMeshButton.AddNameChanged(delegate (object sender, EventArgs e)
        {
            UnifyMesh();
        });
    }

    /// <summary>
    /// With a custom tool active, switching tabs only cancels that tool and skips the redraw.
    /// Otherwise the preview for the new tab is drawn.
    /// </summary>
    private void OnTabChanged(object sender, EventArgs e)
    {
        if (PrintSession.IsCustomToolActive())
        {
            PrintSession.ResetActiveTool();
            return;
        }
        UpdateDisplay();
    }

    protected override void OnActiveChanged(bool active)
    {
        base.OnActiveChanged(active);
    }

    /// <summary>
    /// Runs the Apply step of the visible tab. Nothing happens before the host is ready, or when
    /// the scene name matches no tab. Each Apply step checks its own button, so the secondary
    /// action does nothing when no preview has enabled it.
    /// </summary>
    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
        if (!AppBootstrap.GetMainForm().IsHostReady())
        {
            return;
        }
        if (tabScene.GetSceneName() == SupportEditorTab.Disk.ToString())
        {
            ApplyCheek();
            return;
        }
        if (tabScene.GetSceneName() == SupportEditorTab.MirrorDisk.ToString())
        {
            ApplySupportPlane();
            return;
        }
        if (tabScene.GetSceneName() == SupportEditorTab.Orientation.ToString())
        {
            ApplyOrientation();
            return;
        }
        if (tabScene.GetSceneName() == SupportEditorTab.Tips.ToString())
        {
            ApplyTips();
            return;
        }
        if (tabScene.GetSceneName() == SupportEditorTab.BasePlate.ToString())
        {
            ApplyBasePlate();
            return;
        }
        if (tabScene.GetSceneName() == SupportEditorTab.UnifyMesh.ToString())
        {
            UnifyMesh();
        }
    }

    /// <summary>
    /// ClearModel runs before the assignment so that caches from the previous model are dropped.
    /// The target must be non-null because its Name is read.
    /// </summary>
    private void SetModel(StlModel target)
    {
        ClearModel();
        model = target;
        modelNameBox.SetText(target.Name);
        AppBootstrap.GetMainForm().SceneView.RegisterScreenTypes();
    }

    /// <summary>
    /// Resets per-model state to its starting values: the hit cache, the name box, the curve, the
    /// meshes it lists, supportTriangles, every offset and the circle radius of 10.
    /// </summary>
    private void ClearModel()
    {
        model = null;
        hitCache.Clear();
        modelNameBox.SetText(string.Empty);
        columnMesh = null;
        tipMesh = null;
        columnMesh = null;
        branchMesh = null;
        columnCurve = null;
        supportTriangles.Clear();
        endOffsetXY = Vector2.Zero;
        circleRadius = 10f;
        startOffset = Vector32.Zero;
        firstControlOffset = Vector32.Zero;
        secondControlOffset = Vector32.Zero;
        endOffset = Vector32.Zero;
    }

    protected override void RefreshPanel() => UpdateDisplay();
    /// <summary>
    /// Central redraw, skipped completely while an overlay is active. Each pass starts clean: debug
    /// drawing is flushed, transient geometry cleared, supportTriangles emptied, pick captions
    /// reset, and the cheek, plane and tips Apply buttons hidden. Each active tool then rebuilds
    /// its preview and re-shows its button only when the preview succeeds. isLoaded stays true for
    /// the whole pass, and ToggleOptions is published at the end.
    /// </summary>
    private void UpdateDisplay()
    {
        if (PrintSession.GetActiveOverlay() != null)
        {
            return;
        }
        DebugDraw.FlushAll();
        // The argument is false only while the plane tool is active.
        AppBootstrap.GetMainForm().SceneView.ClearTransient(!PrintSession.IsActiveTool(baseTool));
        // Emptied here so that ApplyTips commits only triangles from this pass's tip, column and
        // branch builds.
        supportTriangles.Clear();
        float lineWidth = 1f;
        SKColor baseColor = SKColors.LightGray;
        isLoaded = true;
        // Default captions and hidden Apply buttons. Each active tool branch below replaces the
        // caption with the GetText234 text.
        cheekApplyButton.SetIsVisible(false);
        cheekPickButton.SetFileName(StringPool.GetString(313606763));
        planePickButton.SetFileName(ResourceStrings.LocalizedString0202());
        // A 2D schematic is repainted only when its own tab is showing.
        if (tabScene.GetSceneName() == SupportEditorTab.Disk.ToString())
        {
            DrawCheekPreview();
        }
        if (tabScene.GetSceneName() == SupportEditorTab.Tips.ToString())
        {
            DrawTipsPreview();
        }
        planePickButton.SetIsVisible(false);
        planeApplyButton.SetIsVisible(false);
        // Slot and hollow-bottom options apply only to the two hollow shapes. This is the same
        // test IsHollowShape makes.
        slotCheck.SetIsVisible(columnShapeSelector.GetSelectedValue() == EyewearColumnShape.CylinderHollow || columnShapeSelector.GetSelectedValue() == EyewearColumnShape.ConvexHollow);
        hollowBottomCheck.SetIsVisible(columnShapeSelector.GetSelectedValue() == EyewearColumnShape.CylinderHollow || columnShapeSelector.GetSelectedValue() == EyewearColumnShape.ConvexHollow);
        unifyMeshButton.SetIsVisible(false);
        // Joining is offered only when the model has at least one child.
        if (model != null && model.GetChildren2().Count > 0)
        {
            unifyMeshButton.SetIsVisible(true);
        }
        // The cheek preview needs a contour from FindCheekContour. That means at least two picks
        // to start, more than ten to return, and every edge between neighbouring picks fully hit
        // by rays.
        if (PrintSession.IsActiveTool(measureTool))
        {
            cheekPickButton.SetFileName(ResourceStrings.GetText234());
            List<ContourPoint> contour = FindCheekContour();
            if (contour != null && cheekAutoCheck.GetValue())
            {
                cheekApplyButton.SetIsVisible(true);
                cheekMesh = BuildCheekMesh(contour);
                AppBootstrap.GetMainForm().SceneView.AddBillboard(cheekMesh, Matrix42.Identity, new SKColor?(baseColor), lineWidth);
            }
        }
        // The plane step works only on exactly one matching support. With zero or several, the
        // plane pick button stays hidden.
        List<BasicMeshSupport> supports = GetMeshSupports();
        if (supports.Count == 1)
        {
            planePickButton.SetIsVisible(true);
            if (PrintSession.IsActiveTool(baseTool))
            {
                planePickButton.SetFileName(ResourceStrings.GetText234());
                planeApplyButton.SetIsVisible(true);
                // The circle persists in the scene view between passes. Only the first pass with
                // the tool active creates it, at the model's box center.
                SupportCircle circle = AppBootstrap.GetMainForm().SceneView.ActiveSupportCircle;
                if (circle == null)
                {
                    // C# evaluates arguments left to right, so GetMainAxis updates circleRadius
                    // before circleRadius is read. A 120 x 40 x 30 model gives a radius of 60.
                    circle = new SupportCircle(model, GetMainAxis(), model.GetBoundingBox().Center(), circleRadius);
                    AppBootstrap.GetMainForm().SceneView.ActiveSupportCircle = circle;
                    PrintSession.History.Refresh();
                }
                // The reflection plane passes through the circle's world center and uses its
                // transformed normal. ApplySupportPlane builds the same matrix, so the committed
                // copy matches this preview.
                Matrix42 transform = Matrix42.CreateReflection(circle.GetWorldVertexAt(circle.Center), circle.GetTransformedVertex(circle.Normal));
                AppBootstrap.GetMainForm().SceneView.AddBillboard(supports[0].GetChildren().First<FoldableMesh>(), transform, new SKColor?(baseColor), lineWidth);
            }
        }
        tipsPickButton.SetFileName(StringPool.GetString(313612824));
        tipsApplyButton.SetIsVisible(false);
        // TopCenter shows the square size. FromTip shows the below, above and size tip inputs.
        topCenterSizeInput.SetIsVisible(columnStartSelector.GetSelectedValue() == EyewearColumnStart.TopCenter);
        tipBelowInput.SetIsVisible(columnStartSelector.GetSelectedValue() == EyewearColumnStart.FromTip);
        tipAboveInput.SetIsVisible(columnStartSelector.GetSelectedValue() == EyewearColumnStart.FromTip);
        tipSizeInput.SetIsVisible(columnStartSelector.GetSelectedValue() == EyewearColumnStart.FromTip);
        if (PrintSession.IsActiveTool(basePlateTool) && model != null)
        {
            // Branch points are picked points whose label contains a pooled keyword. Unlabelled
            // picks are kept for anchors.
            List<PickablePanel> branchPoints = AppBootstrap.GetMainForm().SceneView.PickedPoints.Items.Where((PickablePanel d) => d.GetLabel() != null && d.GetLabel().Contains(StringPool.GetString(313606357))).ToList<PickablePanel>();
            // For FromTip these are the unlabelled picks. Otherwise they are four synthetic square
            // corners from GetColumnAnchors.
            List<PickablePanel> anchors = GetColumnAnchors(columnStartSelector.GetSelectedValue(), topCenterSizeInput.GetValue());
            // With fewer than three anchors every drag offset is zeroed, so the next curve starts
            // from computed points.
            if (anchors.Count < 3)
            {
                AppBootstrap.GetMainForm().SceneView.RegisterLabelTypes();
                endOffsetXY = Vector2.Zero;
                startOffset = Vector32.Zero;
                firstControlOffset = Vector32.Zero;
                secondControlOffset = Vector32.Zero;
                endOffset = Vector32.Zero;
            }
            tipsPickButton.SetFileName(ResourceStrings.GetText234());
            List<ContourPoint> tipPoints = ToContourPoints(anchors);
            // ToContourPoints already returns null below three points, so this check also covers a
            // missing model.
            if (tipPoints != null && tipPoints.Count > 2)
            {
                BuildColumnCurve(tipPoints);
                DrawCurvePreview(tipPoints);
                // The tip outline is the anchor polygon offset inward by half the tip size. Only
                // the first outline is used.
                List<Vector32> tipOutline = BuildOutlines(tipPoints, tipSizeInput.GetValue(), EyewearColumnShape.TipShape, Vector32.Zero)[0];
                // A lift of 0.01 along the first anchor's normal draws the red tip outline just
                // off the surface.
                Vector32 lift = 0.01f * tipPoints[0].Normal;
                if (columnStartSelector.GetSelectedValue() == EyewearColumnStart.FromTip)
                {
                    for (int i = 0; i < tipOutline.Count; i++)
                    {
                        // The modulo joins the last vertex back to the first, closing the loop.
                        int next = (i + 1) % tipOutline.Count;
                        AppBootstrap.GetMainForm().SceneView.AddLabel(tipOutline[i] + lift, tipOutline[next] + lift, SKColors.Red, 3f);
                    }
                }
                if (previewCheck.GetValue())
                {
                    tipsApplyButton.SetIsVisible(true);
                    if (columnStartSelector.GetSelectedValue() == EyewearColumnStart.FromTip)
                    {
                        tipMesh = BuildTipMesh(tipOutline, tipPoints);
                        AppBootstrap.GetMainForm().SceneView.AddBillboard(tipMesh, Matrix42.Identity, new SKColor?(baseColor), lineWidth);
                    }
                    Vector32 normal = tipPoints[0].Normal;
                    // Outlines are shifted by tipAbove - 0.01 along the first normal.
                    // BuildColumnCurve gives the curve start the same shift, so the column begins
                    // at the tip's top face. With tipAbove 1 the shift is 0.99.
                    List<List<Vector32>> outlines = BuildOutlines(tipPoints, columnWidthInput.GetValue(), columnShapeSelector.GetSelectedValue(), normal * (tipAboveInput.GetValue() - 0.01f));
                    // The hollow-bottom wall offset is twice the column width, which is 6 for the
                    // default width of 3.
                    columnMesh = BuildColumnMesh(outlines, columnCurve, columnShapeSelector.GetSelectedValue(), columnWidthInput.GetValue() * 2f, columnScaleInput.GetValue(), slotCheck.GetValue(), slotWidthInput.GetValue(), hollowBottomCheck.GetValue());
                    SKColor columnColor = baseColor;
                    // Set by the BuildColumnMesh call just above.
                    if (reachesBelowPlate)
                    {
                        tipsApplyButton.SetIsVisible(false);
                        columnColor = SKColors.Red;
                    }
                    AppBootstrap.GetMainForm().SceneView.AddBillboard(columnMesh, Matrix42.Identity, new SKColor?(columnColor), lineWidth);
                }
                // Automatic branches need fewer than four branch points, a curve starting above z
                // = 50 and the checkbox. Even then, branch points are completed per support only
                // when probing found exactly four candidates.
                if (branchPoints.Count < 4 && columnCurve != null && columnCurve.StartPoint.Z > 50f && autoBranchCheck.GetValue())
                {
                    List<PickablePanel> branchAnchors = FindBranchAnchors();
                    if (branchAnchors.Count == 4)
                    {
                        foreach (BasicMeshSupport support in GetMeshSupports())
                        {
                            // Branch labels are a pooled key followed by the support id, the same
                            // form FindBranchAnchors and OnGroupChanged use.
                            string supportName = StringPool.GetString(313613052) + support.Id.ToString();
                            int matches = branchPoints.Count((PickablePanel o) => o.GetLabel().Equals(supportName));
                            // A support with no branch point yet receives all of its candidates.
                            if (matches == 0)
                            {
                                foreach (PickablePanel candidate in branchAnchors)
                                {
                                    if (candidate.GetLabel().Equals(supportName))
                                    {
                                        branchPoints.Add(candidate);
                                    }
                                }
                            }
                            else if (matches == 1)
                            {
                                // With one existing point, the candidate farthest from it is added
                                // to complete the pair. Example: an existing point at z 80 and
                                // candidates straight below at z 78 and 60 gives 60. Supports with
                                // two or more points are left unchanged.
                                PickablePanel existing = branchPoints.FirstOrDefault((PickablePanel o) => o.GetLabel().Equals(supportName));
                                PickablePanel farthest = null;
                                float maxDistance = float.MinValue;
                                foreach (PickablePanel candidate in branchAnchors.Where((PickablePanel o) => o.GetLabel().Equals(supportName)))
                                {
                                    float distance = (existing.anchor - candidate.anchor).Length();
                                    if (distance > maxDistance)
                                    {
                                        farthest = candidate;
                                        maxDistance = distance;
                                    }
                                }
                                if (farthest != null)
                                {
                                    branchPoints.Add(farthest);
                                }
                            }
                        }
                    }
                }
                // Guides are drawn for any branch points, but meshes only with preview on.
                // BuildBranchMesh uses only labels that have exactly two points.
                if (branchPoints.Count > 0)
                {
                    List<Vector32> branchPositions = branchPoints.Select((PickablePanel o) => o.anchor).ToList<Vector32>();
                    DrawBranchGuides(branchPositions, columnCurve, branchAngleInput.GetValue());
                    if (previewCheck.GetValue())
                    {
                        branchMesh = BuildBranchMesh(branchPoints, branchAngleInput.GetValue(), columnCurve, branchWidthInput.GetValue(), branchDepthInput.GetValue(), branchOffsetInput.GetValue());
                        AppBootstrap.GetMainForm().SceneView.AddBillboard(branchMesh, Matrix42.Identity, new SKColor?(baseColor), lineWidth);
                    }
                }
            }
        }
        // On the base plate tab, the plate footprint is drawn as a closed red outline.
        if (tabScene.GetSceneName() == SupportEditorTab.BasePlate.ToString())
        {
            List<Vector2> plateOutline = GetBasePlateOutline(basePlateMarginInput.GetValue());
            if (plateOutline.Count > 0)
            {
                for (int j = 0; j < plateOutline.Count; j++)
                {
                    int next = (j + 1) % plateOutline.Count;
                    // Drawn at z 0.02, just above the ground.
                    AppBootstrap.GetMainForm().SceneView.AddLabel(new Vector32(plateOutline[j], 0.02f), new Vector32(plateOutline[next], 0.02f), SKColors.Red, 3f);
                }
            }
        }
        // Reset before publishing, so listeners see the pass as finished.
        isLoaded = false;
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions());
    }

    private void OnRefreshMessage(RefreshMessage message)
    {
        UpdateDisplay();
    }

    /// <summary>
    /// A pick adopts its model in three cases: no model is set, nothing is picked yet, or picks
    /// exist but the segment comes from another model. The nothing-picked case calls SetModel even
    /// for the same model, which drops its caches. The segment then goes to the active tool.
    /// </summary>
    private void OnSupportSegment(SupportSegmentData segment)
    {
        if (model == null)
        {
            SetModel(segment.model);
        }
        if (AppBootstrap.GetMainForm().SceneView.PickedPoints.GetCount() == 0)
        {
            SetModel(segment.model);
        }
        if (AppBootstrap.GetMainForm().SceneView.PickedPoints.GetCount() > 0 && model != segment.model)
        {
            SetModel(segment.model);
        }
        if (PrintSession.IsActiveTool(measureTool))
        {
            // The cheek and tip tools record the segment as a picked point, with the start as
            // anchor and the end as alignment, by executing a notifier on the active document.
            PrintSession.ActiveDocument.Execute(new ItemSelectionNotifier(new PickablePanel(segment.model, segment.startPoint, segment.endPoint, null, null, 0.5f)), false);
        }
        else if (PrintSession.IsActiveTool(baseTool))
        {
            // The plane tool restarts its selection at the picked start point.
            baseTool.BeginSelection(model, new Vector32?(segment.startPoint), null);
            baseTool.UpdateSelection(null, GetMainAxis());
        }
        else if (PrintSession.IsActiveTool(basePlateTool))
        {
            PrintSession.ActiveDocument.Execute(new ItemSelectionNotifier(new PickablePanel(segment.model, segment.startPoint, segment.endPoint, null, null, 0.5f)), false);
        }
        UpdateDisplay();
    }

    /// <summary>
    /// Only the tip tool reacts. The group's minimum bound becomes a branch point labelled with the
    /// key plus the scene id. If that label already has two points, the nearer of them goes into an
    /// ItemAddAction in the same composite, so both run in one Execute.
    /// </summary>
    private void OnGroupChanged(GroupChangedEventArgs args)
    {
        if (PrintSession.IsActiveTool(basePlateTool))
        {
            if (model == null)
            {
                SetModel(args.model);
            }
            if (model != args.model)
            {
                SetModel(args.model);
            }
            string pointName = StringPool.GetString(313613052) + args.scene.Id.ToString();
            PickablePanel panel = new PickablePanel(args.model, args.minBound, Vector32.Zero, pointName, null, 0.5f);
            CompositeNode node = new CompositeNode();
            node.Add(new ItemSelectionNotifier(panel));
            if (AppBootstrap.GetMainForm().SceneView.PickedPoints.Items.Count((PickablePanel d) => CoreExtensions.ToStringOrEmpty(d.GetLabel()) == pointName) == 2)
            {
                PickablePanel first = AppBootstrap.GetMainForm().SceneView.PickedPoints.Items.Where((PickablePanel d) => d.GetLabel() == pointName).First<PickablePanel>();
                PickablePanel last = AppBootstrap.GetMainForm().SceneView.PickedPoints.Items.Where((PickablePanel d) => d.GetLabel() == pointName).Last<PickablePanel>();
                // Squared distances are enough for the comparison. On a tie the last of the two
                // points is chosen.
                Vector32 offset = first.anchor - panel.anchor;
                float firstDistance = offset.LengthSquared();
                offset = last.anchor - panel.anchor;
                float lastDistance = offset.LengthSquared();
                if (firstDistance < lastDistance)
                {
                    node.Add(new ItemAddAction(first));
                }
                else
                {
                    node.Add(new ItemAddAction(last));
                }
            }
            PrintSession.ActiveDocument.Execute(node, false);
            UpdateDisplay();
        }
    }

    private void OnSelectionChanged(SelectionChangedMessage message)
    {
    }

    /// <summary>
    /// Returns child supports whose lower-cased name contains a pooled keyword; the keyword itself
    /// is compared as given. The list is empty when there is no model.
    /// </summary>
    private List<BasicMeshSupport> GetMeshSupports()
    {
        List<BasicMeshSupport> supports = new List<BasicMeshSupport>();
        if (model == null)
        {
            return supports;
        }
        foreach (SceneObject child in model.GetChildren2())
        {
            if (child is BasicMeshSupport support && support.Name.ToLower().Contains(StringPool.GetString(313613026)))
            {
                supports.Add(support);
            }
        }
        return supports;
    }

    /// <summary>
    /// Picks the axis of the strictly longest bounding-box side. Ties fall through to Up. Side
    /// effect: sets circleRadius to half the longest side, for example a 120 x 40 x 30 box gives
    /// Right and a radius of 60. Requires a non-null model.
    /// </summary>
    private Vector32 GetMainAxis()
    {
        Vector32 result = Vector32.Right;
        BoundingBox3 bounds = model.GetBoundingBox();
        circleRadius = bounds.LongestSide() / 2f;
        if (bounds.Size().VectorX > bounds.Size().VectorY && bounds.Size().VectorX > bounds.Size().Z)
        {
            result = Vector32.Right;
        }
        else if (bounds.Size().VectorY > bounds.Size().VectorX && bounds.Size().VectorY > bounds.Size().Z)
        {
            result = Vector32.Front;
        }
        else
        {
            result = Vector32.Up;
        }
        return result;
    }

    /// <summary>
    /// Guards check a visible button, an active plane tool, a model and exactly one support. The
    /// support is cloned, its first mesh reflected with the preview's matrix and refolded. The
    /// clone is then added to the model and the tool reset.
    /// </summary>
    private void ApplySupportPlane()
    {
        if (!planeApplyButton.GetIsVisible())
        {
            return;
        }
        if (!PrintSession.IsActiveTool(baseTool))
        {
            return;
        }
        if (model == null)
        {
            return;
        }
        List<BasicMeshSupport> supports = GetMeshSupports();
        if (supports.Count != 1)
        {
            return;
        }
        BasicMeshSupport copy = (BasicMeshSupport)supports[0].Clone();
        // UpdateDisplay creates the circle before it shows the Apply button, so the circle exists
        // once the guards pass.
        SupportCircle circle = AppBootstrap.GetMainForm().SceneView.ActiveSupportCircle;
        Matrix42 transform = Matrix42.CreateReflection(circle.GetWorldVertexAt(circle.Center), circle.GetTransformedVertex(circle.Normal));
        copy.GetChildren().First<FoldableMesh>().ApplyTransformState(transform);
        copy.GetChildren().First<FoldableMesh>().Refold();
        ElementBinding binding = new ElementBinding(model, copy);
        PrintSession.ActiveDocument.Execute(binding, false);
        PrintSession.ResetActiveTool();
    }

    /// <summary>
    /// Toggles the cheek pick tool on or off.
    /// </summary>
    private void OnCheekPickClicked(object sender, EventArgs e)
    {
        if (PrintSession.IsActiveTool(measureTool))
        {
            PrintSession.ResetActiveTool();
            return;
        }
        PrintSession.SetActiveTool(measureTool, false);
    }

    public void OnToolFinished()
    {
    }

    private void OnCheekApplyClicked(object sender, EventArgs e)
    {
        ApplyCheek();
    }

    /// <summary>
    /// Commits the last cheek preview as a new support, then resets the tool, even when no mesh was
    /// built.
    /// </summary>
    private void ApplyCheek()
    {
        if (!cheekApplyButton.GetIsVisible())
        {
            return;
        }
        if (cheekMesh != null)
        {
            cheekMesh.SetColorClamped(PrintSession.GetAppSettings().NodeLineColor);
            BasicMeshSupport support = new BasicMeshSupport(model, cheekMesh, StringPool.GetString(313613017));
            ElementBinding binding = new ElementBinding(model, support);
            PrintSession.ActiveDocument.Execute(binding, false);
        }
        PrintSession.ResetActiveTool();
    }

    /// <summary>
    /// A finished transform during tip picking can be a helper-tip drag, so the drag is stored
    /// before the next redraw.
    /// </summary>
    private void OnTransformCommitted(TransformCommittedMessage message)
    {
        if (PrintSession.IsActiveTool(basePlateTool))
        {
            ReadActiveHelperTip();
        }
    }

    /// <summary>
    /// Stores the active helper tip's anchor in the offset field that matches its label. A label
    /// that matches none of the first three goes to endOffset. With no active tip, nothing changes.
    /// BuildColumnCurve adds these offsets to its computed points.
    /// </summary>
    private void ReadActiveHelperTip()
    {
        HelperTip tip = AppBootstrap.GetMainForm().SceneView.HelperTips.FirstOrDefault((HelperTip d) => d.IsActive());
        if (tip == null)
        {
            return;
        }
        if (tip.GetLabel() == StringPool.GetString(313606330))
        {
            startOffset = tip.anchor;
            return;
        }
        if (tip.GetLabel() == StringPool.GetString(313606323))
        {
            firstControlOffset = tip.anchor;
            return;
        }
        if (tip.GetLabel() == StringPool.GetString(313606312))
        {
            secondControlOffset = tip.anchor;
            return;
        }
        endOffset = tip.anchor;
    }

    /// <summary>
    /// Picks are ordered around their fitted plane. Each neighbouring pair, wrapping from last to
    /// first, is then tested with four rays against the model. An edge counts when all four rays
    /// hit and it is not a sharp corner; it then adds its start pick and the four hit points and is
    /// drawn red. A contour is returned only if every edge counts, there are more than ten picks
    /// and the auto checkbox is visible.
    /// </summary>
    private List<ContourPoint> FindCheekContour()
    {
        if (AppBootstrap.GetMainForm().SceneView.PickedPoints.GetCount() < 2)
        {
            return null;
        }
        if (model == null)
        {
            return null;
        }
        DebugDraw.FlushAll();
        List<ContourPoint> points = new List<ContourPoint>();
        foreach (PickablePanel panel in AppBootstrap.GetMainForm().SceneView.PickedPoints.Items)
        {
            ContourPoint point = new ContourPoint
            {
                Position = panel.anchor,
                Normal = panel.alignment
            };
            points.Add(point);
        }
        points = SortByAngle(points);
        // With 5 segments the rays aim at 1/5 through 4/5 of the edge. A 10-unit edge gives
        // targets at 2, 4, 6 and 8 from its start.
        int segments = 5;
        // Ray origins sit at the same fractions along a copy of the edge raised 10 units along
        // each end's normal.
        float lift = 10f;
        bool complete = true;
        List<ContourPoint> contour = new List<ContourPoint>();
        for (int i = 0; i < points.Count; i++)
        {
            int next = (i + 1) % points.Count;
            int afterNext = (i + 2) % points.Count;
            int previous = (i + points.Count - 1) % points.Count;
            Vector32 start = points[i].Position;
            Vector32 end = points[next].Position;
            Vector32 raisedStart = points[i].Position + points[i].Normal * lift;
            Vector32 raisedEnd = points[next].Position + points[next].Normal * lift;
            Vector32 edge = start - end;
            float stepLength = edge.Length() / segments;
            edge = end - start;
            Vector32 step = stepLength * edge.Normalized();
            edge = raisedStart - raisedEnd;
            float raisedStepLength = edge.Length() / segments;
            edge = raisedEnd - raisedStart;
            Vector32 raisedStep = raisedStepLength * edge.Normalized();
            List<RayTriangle> hits = new List<RayTriangle>();
            for (int j = 1; j < segments; j++)
            {
                Vector32 target = start + j * step;
                Vector32 origin = raisedStart + j * raisedStep;
                // Misses are skipped, so fewer than four hits rejects the edge.
                RayTriangle? hit = CastToModel(origin, target);
                if (hit != null)
                {
                    hits.Add(hit.Value);
                }
            }
            bool sharpCorner = false;
            Vector32 previousPoint = points[previous].Position;
            Vector32 afterNextPoint = points[afterNext].Position;
            float maxAngle = 90f;
            // An edge is a sharp corner when both end angles, to the previous pick and to the pick
            // after next, are below 90 degrees. This applies only with more than two picks. Three
            // picks forming an equilateral triangle have 60-degree angles, so every edge is
            // rejected.
            if (MathUtil.AngleBetween(end - start, previousPoint - start) < maxAngle && MathUtil.AngleBetween(start - end, afterNextPoint - end) < maxAngle && points.Count > 2)
            {
                sharpCorner = true;
            }
            if (hits.Count == segments - 1 && !sharpCorner)
            {
                contour.Add(points[i]);
                foreach (RayTriangle hit in hits)
                {
                    ContourPoint hitPoint = new ContourPoint
                    {
                        Position = hit.GetHitPoint(),
                        Normal = hit.Mesh.GetTransformedVertex(hit.VertexIndex)
                    };
                    contour.Add(hitPoint);
                }
                // hits holds four entries at this point, so index 0 and the last index both exist.
                AppBootstrap.GetMainForm().SceneView.AddLabel(start, hits[0].GetHitPoint(), SKColors.Red, 3f);
                for (int k = 0; k < hits.Count - 1; k++)
                {
                    int nextHit = (k + 1) % hits.Count;
                    AppBootstrap.GetMainForm().SceneView.AddLabel(hits[k].GetHitPoint(), hits[nextHit].GetHitPoint(), SKColors.Red, 3f);
                }
                AppBootstrap.GetMainForm().SceneView.AddLabel(hits[hits.Count - 1].GetHitPoint(), end, SKColors.Red, 3f);
            }
            else
            {
                complete = false;
            }
        }
        // Re-sorting places the hit points among the picks by angle.
        if (complete && points.Count > 10 && cheekAutoCheck.GetIsVisible())
        {
            contour = SortByAngle(contour);
            return contour;
        }
        return null;
    }

    /// <summary>
    /// Orders points by polar angle around their centroid in the fitted plane, writing
    /// ProjectedPosition, PlanarPosition and Angle into each point. A failed fit returns the input
    /// order. Atan2 yields values in (-π, π], so planar (1,0), (0,1) and (-1,0) sort as 0, π/2 and
    /// π.
    /// </summary>
    private List<ContourPoint> SortByAngle(List<ContourPoint> points)
    {
        LightBeam? plane = Intersections.FitPlane(points.Select((ContourPoint p) => p.Position).ToList<Vector32>());
        if (plane == null)
        {
            return points;
        }
        Vector32 center = Vector32.Zero;
        foreach (ContourPoint point in points)
        {
            center += 1f / points.Count * point.Position;
        }
        // The two in-plane axes from FindBounds supply the 2D coordinates.
        Tuple<Vector32, Vector32> axes = plane.Value.FindBounds();
        foreach (ContourPoint point in points)
        {
            point.ProjectedPosition = plane.Value.SnapToLine(point.Position);
            Vector2 planar = default(Vector2);
            planar.VectorX = Vector32.Dot(point.ProjectedPosition - center, axes.Item1);
            planar.VectorY = Vector32.Dot(point.ProjectedPosition - center, axes.Item2);
            point.PlanarPosition = planar;
            point.Angle = Math.Atan2((double)planar.VectorY, (double)planar.VectorX);
        }
        return points.OrderBy((ContourPoint p) => p.Angle).ToList<ContourPoint>();
    }

    /// <summary>
    /// Builds a closed band around the contour. At each point, n points toward the contour centroid
    /// and s = cross(edge, n) lies across the band; the picked normal is overwritten. Six rings are
    /// joined by strips, and each top ring is closed by a fan to an apex near the centroid.
    /// </summary>
    private ConnectedMesh BuildCheekMesh(List<ContourPoint> points)
    {
        LightBeam? plane = Intersections.FitPlane(points.Select((ContourPoint p) => p.Position).ToList<Vector32>());
        if (plane == null)
        {
            return null;
        }
        Vector32 center = Vector32.Zero;
        foreach (ContourPoint point in points)
        {
            center += 1f / points.Count * point.Position;
        }
        float depth = cheekDepthInput.GetValue();
        float width = cheekWidthInput.GetValue();
        float height = cheekHeightInput.GetValue();
        float extension = cheekExtensionInput.GetValue();
        float topWidth = cheekTopWidthInput.GetValue();
        float thickness = cheekThicknessInput.GetValue();
        List<Vector32> lowerPlus = new List<Vector32>();
        List<Vector32> lowerMinus = new List<Vector32>();
        List<Vector32> upperPlus = new List<Vector32>();
        List<Vector32> upperMinus = new List<Vector32>();
        List<Vector32> topPlus = new List<Vector32>();
        List<Vector32> topMinus = new List<Vector32>();
        List<Triangle2> triangles = new List<Triangle2>();
        for (int i = 0; i < points.Count; i++)
        {
            int next = (i + 1) % points.Count;
            Vector32 normal = points[i].Normal;
            Vector32 direction = center - points[i].Position;
            normal = direction.Normalized();
            direction = Vector32.Cross(points[next].Position - points[i].Position, normal);
            Vector32 side = direction.Normalized();
            // Example with depth 1, width 2, height 2, extension 1 and top width 1. The rings at
            // point P are P - n ± s, P + 2n ± s and P + 3n ± 0.5s.
            Vector32 lowerPlusPoint = points[i].Position - normal * depth + side * 0.5f * width;
            Vector32 lowerMinusPoint = points[i].Position - normal * depth - side * 0.5f * width;
            Vector32 upperPlusPoint = points[i].Position + normal * height + side * 0.5f * width;
            Vector32 upperMinusPoint = points[i].Position + normal * height - side * 0.5f * width;
            Vector32 topPlusPoint = points[i].Position + normal * (height + extension) + side * 0.5f * topWidth;
            Vector32 topMinusPoint = points[i].Position + normal * (height + extension) - side * 0.5f * topWidth;
            lowerPlus.Add(lowerPlusPoint);
            lowerMinus.Add(lowerMinusPoint);
            upperPlus.Add(upperPlusPoint);
            upperMinus.Add(upperMinusPoint);
            topPlus.Add(topPlusPoint);
            topMinus.Add(topMinusPoint);
        }
        triangles.AddRange(StripBuilder.BuildStrip(lowerPlus, lowerMinus, true));
        triangles.AddRange(StripBuilder.BuildStrip(upperPlus, lowerPlus, true));
        triangles.AddRange(StripBuilder.BuildStrip(lowerMinus, upperMinus, true));
        triangles.AddRange(StripBuilder.BuildStrip(upperPlus, topPlus, false));
        triangles.AddRange(StripBuilder.BuildStrip(upperMinus, topMinus, true));
        Vector32 topPlusCenter = Vector32.Zero;
        foreach (Vector32 point in topPlus)
        {
            // Both means divide by points.Count, which equals the ring length.
            topPlusCenter += 1f / points.Count * point;
        }
        Vector32 topMinusCenter = Vector32.Zero;
        foreach (Vector32 point in topMinus)
        {
            topMinusCenter += 1f / points.Count * point;
        }
        // Each apex sits half the thickness off the centroid, on the side of the plane where its
        // top ring lies. A ring centred on the plane gets sign 0, which puts its apex at the
        // centroid.
        int plusSide = Math.Sign(plane.Value.GetProjection(topPlusCenter));
        int minusSide = Math.Sign(plane.Value.GetProjection(topMinusCenter));
        Vector32 plusApex = center + plusSide * plane.Value.GetDirection() * 0.5f * thickness;
        Vector32 minusApex = center + minusSide * plane.Value.GetDirection() * 0.5f * thickness;
        for (int j = 0; j < topPlus.Count; j++)
        {
            int next = (j + 1) % topPlus.Count;
            // The two fans take their vertices in opposite order.
            triangles.Add(new Triangle2(topPlus[j], topPlus[next], plusApex));
            triangles.Add(new Triangle2(topMinus[next], topMinus[j], minusApex));
        }
        return new ConnectedMesh(PrintSession.GetAppSettings().NodeLineColor, triangles);
    }

    /// <summary>
    /// Finds the nearest model hit along the ray from origin toward target, cast against the
    /// model's first mesh. The direction is target - origin and is not normalized. Results are
    /// cached by origin only.
    /// </summary>
    private RayTriangle? CastToModel(Vector32 origin, Vector32 target)
    {
        if (model == null)
        {
            return null;
        }
        if (hitCache.ContainsKey(origin))
        {
            return hitCache[origin];
        }
        List<RayTriangle> hits = model.GetLayoutResult().CastRayAll(new ValueRange(origin, target - origin), model.GetChildren().First<FoldableMesh>());
        if (hits == null || hits.Count == 0)
        {
            return null;
        }
        // Among all hits, the one with the smallest hit distance wins.
        RayTriangle nearest = (from x in hits
                               orderby x.GetHitDistance()
                               select x).FirstOrDefault<RayTriangle>();
        hitCache.Add(origin, nearest);
        return nearest;
    }

    /// <summary>
    /// Paints the cheek cross-section schematic: a plate strip at the right, the support profile,
    /// and dimension markers highlighted when their input has changes. Width follows the layout
    /// minus 20, or 400 on cross-platform builds, and height is 150. A width outside 1 to 1999
    /// skips drawing.
    /// </summary>
    private void DrawCheekPreview()
    {
        int width = cheekImageLayout.GetDepth() - 20;
        if (AppBootstrap.IsCrossPlatform)
        {
            width = 400;
        }
        int height = 150;
        if (width <= 0 || width >= 2000)
        {
            return;
        }
        SKBitmap bitmap = new SKBitmap(width, height, false);
        float imageWidth = bitmap.Width;
        float imageHeight = bitmap.Height;
        // For width 400 and height 150: left 33.3, middle 200, inner 266.7, right 366.7, gap 16.7;
        // top 37.5, innerTop 50, innerBottom 100, bottom 112.5, markerY 18.75.
        float left = imageWidth / 12f;
        float middle = imageWidth / 2f;
        float inner = imageWidth / 2f + imageWidth / 6f;
        float right = imageWidth - imageWidth / 12f;
        float top = imageHeight / 4f;
        float innerTop = imageHeight / 4f + imageHeight / 12f;
        float innerBottom = imageHeight / 4f + imageHeight / 2f - imageHeight / 12f;
        float bottom = imageHeight / 2f + imageHeight / 4f;
        float gap = imageWidth / 24f;
        float markerY = imageHeight / 8f;
        SKPoint topLeft = new SKPoint(left, top);
        SKPoint topMiddle = new SKPoint(middle, top);
        SKPoint innerTopLeft = new SKPoint(inner, innerTop);
        SKPoint innerTopRight = new SKPoint(right, innerTop);
        SKPoint innerBottomRight = new SKPoint(right, innerBottom);
        SKPoint innerBottomLeft = new SKPoint(inner, innerBottom);
        SKPoint bottomMiddle = new SKPoint(middle, bottom);
        SKPoint bottomLeft = new SKPoint(left, bottom);
        SKPoint plateTopLeft = new SKPoint(right - gap, 0f);
        SKPoint plateTopRight = new SKPoint(imageWidth, 0f);
        SKPoint plateBottomRight = new SKPoint(imageWidth, imageHeight);
        SKPoint plateBottomLeft = new SKPoint(right - gap, imageHeight);
        using (SKCanvas canvas = new SKCanvas(bitmap))
        {
            canvas.Clear();
            SkiaHelpers.DrawPolygon(canvas, new SKPoint[]
            {
                plateTopLeft,
                plateTopRight,
                plateBottomRight,
                plateBottomLeft
            }, PrintSession.GetAppSettings().ObjectDefaultColor, true, true);
            SkiaHelpers.DrawPolygon(canvas, new SKPoint[]
            {
                bottomLeft,
                bottomMiddle,
                innerBottomLeft,
                innerBottomRight,
                innerTopRight,
                innerTopLeft,
                topMiddle,
                topLeft
            }, PrintSession.GetAppSettings().NodeLineColor, true, true);
            // Markers in order: depth, width, height, extension, thickness and top width.
            SkiaHelpers.DrawColoredEdge(GetEdgeColor(cheekDepthInput.HasChanges()), canvas, new SKPoint(right - gap, markerY), new SKPoint(right, markerY), null);
            SkiaHelpers.DrawColoredEdge(GetEdgeColor(cheekWidthInput.HasChanges()), canvas, new SKPoint(right + gap, innerTop), new SKPoint(right + gap, innerBottom), null);
            SkiaHelpers.DrawColoredEdge(GetEdgeColor(cheekHeightInput.HasChanges()), canvas, new SKPoint(inner, innerTop - markerY), new SKPoint(right, innerTop - markerY), null);
            SkiaHelpers.DrawColoredEdge(GetEdgeColor(cheekExtensionInput.HasChanges()), canvas, new SKPoint(middle, innerTop - markerY), new SKPoint(inner, innerTop - markerY), null);
            SkiaHelpers.DrawColoredEdge(GetEdgeColor(cheekThicknessInput.HasChanges()), canvas, new SKPoint(gap, top), new SKPoint(gap, bottom), null);
            SkiaHelpers.DrawColoredEdge(GetEdgeColor(cheekTopWidthInput.HasChanges()), canvas, new SKPoint(middle, top), new SKPoint(middle, bottom), null);
        }
        // The image control is resized to match the bitmap.
        cheekPreviewImage.SetThumbnail(bitmap);
        cheekPreviewImage.SetDepth(bitmap.Width);
        cheekPreviewImage.SetOrder(bitmap.Height);
    }

    /// <summary>
    /// Marks an input whose value has changes with the selection color; otherwise the marker is
    /// black.
    /// </summary>
    private SKColor GetEdgeColor(bool highlighted)
    {
        if (highlighted)
        {
            return PrintSession.GetAppSettings().SelectionColor;
        }
        return SKColors.Black;
    }

    private void OnOrientationApplyClicked(object sender, EventArgs e)
    {
        ApplyOrientation();
    }

    /// <summary>
    /// Applies one orientation, then swaps Apply for Undo. Another apply needs an undo or a
    /// document reset first. Flip and rotate are on when index 0 is selected.
    /// </summary>
    private void ApplyOrientation()
    {
        if (!orientApplyButton.GetIsVisible())
        {
            return;
        }
        if (model == null)
        {
            AppBootstrap.GetLogger().ShowMessage(ResourceStrings.ResourceString313703934());
            return;
        }
        OrientModel(model, tiltAngleInput.GetValue(), rollAngleInput.GetValue(), liftHeightInput.GetValue(), flipCombo.GetSelectedIndex() == 0, rotateCombo.GetSelectedIndex() == 0);
        orientApplyButton.SetIsVisible(false);
        orientUndoButton.SetIsVisible(true);
    }

    /// <summary>
    /// Runs the Undo command, redraws and swaps the buttons back.
    /// </summary>
    private void OnOrientationUndoClicked(object sender, EventArgs e)
    {
        ToolbarCommands.Undo.RaiseChanged();
        UpdateDisplay();
        orientApplyButton.SetIsVisible(true);
        orientUndoButton.SetIsVisible(false);
    }

    /// <summary>
    /// After a document reset, Apply is offered again.
    /// </summary>
    private void OnDocumentReset(DocumentResetMessage message)
    {
        orientApplyButton.SetIsVisible(true);
    }

    /// <summary>
    /// Builds one matrix in a fixed order: align the longest axis, flip, rotate, tilt and roll,
    /// then lift. Each step transforms a cloned bounding box by the matrix so far, so it sees the
    /// earlier steps. The centroid is transformed again after rotating, so tilt uses its current
    /// position. The combined matrix is applied to the model once.
    /// </summary>
    private void OrientModel(StlModel target, float tilt, float roll, float height, bool flip, bool rotate)
    {
        Vector32 centroid = target.GetChildren().First<FoldableMesh>().GetCentroid();
        Matrix42 transform = Matrix42.Identity;
        AlignLongestAxis(target, ref transform);
        Vector32 center = Vector32.TransformPoint(centroid, transform);
        FlipModel(target, center, flip, ref transform);
        RotateModel(target, rotate, ref transform);
        center = Vector32.TransformPoint(centroid, transform);
        TiltModel(target, tilt, roll, center, ref transform);
        LiftModel(target, height, ref transform);
        // IsOrthographic is true only for the SetTransformForAll call.
        PrintSession.IsOrthographic = true;
        target.SetTransformForAll(transform);
        PrintSession.IsOrthographic = false;
        PrintSession.ApplyDocumentState(false);
    }

    /// <summary>
    /// Rotates a model about its box center when its strictly longest side is X or Y; a Z-longest
    /// box or a tie leaves it unchanged. Tracing every branch, X longest always ends in
    /// CreateRotation(0, 90, 0) and Y longest in CreateRotation(90, 0, 0), whatever the second
    /// axis. A 100 x 20 x 30 box takes the X path.
    /// </summary>
    private void AlignLongestAxis(StlModel target, ref Matrix42 transform)
    {
        BoundingBox3 bounds = target.GetBoundingBox();
        char longestAxis = 'z';
        if (bounds.Size().VectorX > bounds.Size().VectorY && bounds.Size().VectorX > bounds.Size().Z)
        {
            longestAxis = 'x';
        }
        else if (bounds.Size().VectorY > bounds.Size().VectorX && bounds.Size().VectorY > bounds.Size().Z)
        {
            longestAxis = 'y';
        }
        else
        {
            longestAxis = 'z';
        }
        if (longestAxis == 'z')
        {
            return;
        }
        char secondAxis = '0';
        bool swap = false;
        if (longestAxis == 'x')
        {
            if (bounds.Size().Z > bounds.Size().VectorY)
            {
                secondAxis = 'z';
            }
            else
            {
                secondAxis = 'y';
                swap = true;
            }
        }
        else if (bounds.Size().VectorX > bounds.Size().Z)
        {
            secondAxis = 'x';
            swap = true;
        }
        else
        {
            secondAxis = 'z';
        }
        if (swap)
        {
            if (secondAxis == 'y')
            {
                transform *= Matrix42.CreateRotation(0f, 90f, 0f, bounds.Center());
                return;
            }
            transform *= Matrix42.CreateRotation(90f, 0f, 0f, bounds.Center());
            return;
        }
        if (longestAxis == 'y')
        {
            transform *= Matrix42.CreateRotation(90f, 0f, 0f, bounds.Center());
            return;
        }
        transform *= Matrix42.CreateRotation(0f, 90f, 0f, bounds.Center());
    }

    /// <summary>
    /// Adds a 180-degree turn, as the second rotation argument, about the box center. An X-wide box
    /// turns when x*y &lt; 0 with flip, or x*y &gt;= 0 without it. Otherwise it turns when x*y &gt;
    /// 0 with flip, or x*y &lt;= 0 without it. A centroid at (5, 3) on an X-wide box has product
    /// 15, so it turns only without flip.
    /// </summary>
    public void FlipModel(StlModel target, Vector32 center, bool flip, ref Matrix42 transform)
    {
        BoundingBox3 bounds = target.GetBoundingBox().Clone();
        bounds.Transform(transform);
        float angle = 0f;
        if (bounds.Size().VectorX > bounds.Size().VectorY)
        {
            if (center.VectorX * center.VectorY < 0f)
            {
                if (flip)
                {
                    angle = 180f;
                }
            }
            else if (!flip)
            {
                angle = 180f;
            }
        }
        else if (center.VectorX * center.VectorY > 0f)
        {
            if (flip)
            {
                angle = 180f;
            }
        }
        else if (!flip)
        {
            angle = 180f;
        }
        if (angle > 0f)
        {
            transform *= Matrix42.CreateRotation(0f, angle, 0f, bounds.Center());
        }
    }

    /// <summary>
    /// Adds a 90-degree turn, as the third rotation argument, in two cases: rotate is on and the
    /// box is wider in X, or rotate is off and it is wider in Y. Equal X and Y widths never turn.
    /// </summary>
    public void RotateModel(StlModel target, bool rotate, ref Matrix42 transform)
    {
        BoundingBox3 bounds = target.GetBoundingBox().Clone();
        bounds.Transform(transform);
        if ((rotate && bounds.Size().VectorX > bounds.Size().VectorY) || (!rotate && bounds.Size().VectorY > bounds.Size().VectorX))
        {
            transform *= Matrix42.CreateRotation(0f, 0f, 90f, bounds.Center());
        }
    }

    /// <summary>
    /// Treats the wider of X and Y as the main axis. Roll and tilt are each skipped at zero, and
    /// their sign comes from where the centroid sits relative to the box center. On an X-wide box,
    /// roll uses the first argument, negated when the centroid is below center in Y. Tilt uses the
    /// second argument, positive when the centroid is right of center in X. A Y-wide box swaps the
    /// arguments.
    /// </summary>
    private void TiltModel(StlModel target, float tilt, float roll, Vector32 center, ref Matrix42 transform)
    {
        BoundingBox3 bounds = target.GetBoundingBox().Clone();
        bounds.Transform(transform);
        // The box center is taken once, before roll, so the tilt sign also uses the pre-roll
        // center.
        Vector32 boundsCenter = bounds.Center();
        char axis = 'y';
        if (bounds.Size().VectorX > bounds.Size().VectorY)
        {
            axis = 'x';
        }
        if (axis == 'x')
        {
            if (roll != 0f)
            {
                if (center.VectorY - boundsCenter.VectorY < 0f)
                {
                    transform *= Matrix42.CreateRotation(-roll, 0f, 0f, bounds.Center());
                }
                else
                {
                    transform *= Matrix42.CreateRotation(roll, 0f, 0f, bounds.Center());
                }
            }
            if (tilt != 0f)
            {
                if (center.VectorX - boundsCenter.VectorX > 0f)
                {
                    transform *= Matrix42.CreateRotation(0f, tilt, 0f, bounds.Center());
                    return;
                }
                transform *= Matrix42.CreateRotation(0f, -tilt, 0f, bounds.Center());
                return;
            }
        }
        else
        {
            if (roll != 0f)
            {
                if (center.VectorX - boundsCenter.VectorX < 0f)
                {
                    transform *= Matrix42.CreateRotation(0f, roll, 0f, bounds.Center());
                }
                else
                {
                    transform *= Matrix42.CreateRotation(0f, -roll, 0f, bounds.Center());
                }
            }
            if (tilt != 0f)
            {
                if (center.VectorY - boundsCenter.VectorY > 0f)
                {
                    transform *= Matrix42.CreateRotation(-tilt, 0f, 0f, bounds.Center());
                    return;
                }
                transform *= Matrix42.CreateRotation(tilt, 0f, 0f, bounds.Center());
            }
        }
    }

    /// <summary>
    /// Translates in Z so the box's lowest point lands at the lift height. A minimum z of -3 with
    /// height 5 moves the model up by 8.
    /// </summary>
    private void LiftModel(StlModel target, float height, ref Matrix42 transform)
    {
        BoundingBox3 bounds = target.GetBoundingBox().Clone();
        bounds.Transform(transform);
        float offset = height - bounds.GetMin().Z;
        if (offset == 0f)
        {
            return;
        }
        transform *= Matrix42.CreateTranslation(0f, 0f, offset);
    }

    private bool IsHollowShape()
    {
        return columnShapeSelector.GetSelectedValue() == EyewearColumnShape.CylinderHollow || columnShapeSelector.GetSelectedValue() == EyewearColumnShape.ConvexHollow;
    }

    /// <summary>
    /// Paints the tips schematic from top to bottom: plate band, tip block (FromTip only), widening
    /// column, and a white core for hollow shapes. Width is 140. Height follows the layout minus
    /// 40, or 400 on cross-platform builds, and a height outside 1 to 1999 skips drawing.
    /// </summary>
    private void DrawTipsPreview()
    {
        int width = 140;
        int height = tipsImageLayout.GetOrder() - 40;
        if (AppBootstrap.IsCrossPlatform)
        {
            height = 400;
        }
        if (height <= 0 || height >= 2000)
        {
            return;
        }
        SKBitmap bitmap = new SKBitmap(width, height, false);
        float imageWidth = bitmap.Width;
        float imageHeight = bitmap.Height;
        // For 140 x 400: column step 20, tipTop 33.3, plateBottom 66.7, tipBottom 100,
        // columnBottom 366.7, markerOffset 17.5, markerGap 16.7.
        float column1 = imageWidth / 7f;
        float column2 = 2f * column1;
        float column3 = 3f * column1;
        float column4 = 4f * column1;
        float column5 = 5f * column1;
        float column6 = 6f * column1;
        float tipTop = imageHeight / 12f;
        float plateBottom = imageHeight / 6f;
        float tipBottom = imageHeight / 4f;
        float columnBottom = imageHeight - imageHeight / 12f;
        float markerOffset = imageWidth / 8f;
        float markerGap = imageHeight / 24f;
        SKPoint plateTopLeft = new SKPoint(0f, 0f);
        SKPoint plateTopRight = new SKPoint(imageWidth, 0f);
        SKPoint plateBottomRight = new SKPoint(imageWidth, plateBottom);
        SKPoint plateBottomLeft = new SKPoint(0f, plateBottom);
        SKPoint tipTopLeft = new SKPoint(column3, tipTop);
        SKPoint tipTopRight = new SKPoint(column4, tipTop);
        SKPoint tipBottomRight = new SKPoint(column4, tipBottom);
        SKPoint tipBottomLeft = new SKPoint(column3, tipBottom);
        SKPoint columnTopLeft = new SKPoint(column2, tipBottom);
        SKPoint columnTopRight = new SKPoint(column5, tipBottom);
        SKPoint columnBottomRight = new SKPoint(column6, columnBottom);
        SKPoint columnBottomLeft = new SKPoint(column1, columnBottom);
        using (SKCanvas canvas = new SKCanvas(bitmap))
        {
            canvas.Clear(SKColors.White);
            SkiaHelpers.DrawPolygon(canvas, new SKPoint[]
            {
                plateTopLeft,
                plateTopRight,
                plateBottomRight,
                plateBottomLeft
            }, PrintSession.GetAppSettings().ObjectDefaultColor, true, true);
            if (columnStartSelector.GetSelectedValue() == EyewearColumnStart.FromTip)
            {
                SkiaHelpers.DrawPolygon(canvas, new SKPoint[]
                {
                    tipTopLeft,
                    tipTopRight,
                    tipBottomRight,
                    tipBottomLeft
                }, PrintSession.GetAppSettings().NodeLineColor, true, true);
            }
            SkiaHelpers.DrawPolygon(canvas, new SKPoint[]
            {
                columnTopLeft,
                columnTopRight,
                columnBottomRight,
                columnBottomLeft
            }, PrintSession.GetAppSettings().NodeLineColor, true, true);
            if (IsHollowShape())
            {
                // A wall of 140 / 24 ≈ 5.8 pixels insets the white core.
                float wall = imageWidth / 24f;
                SKPoint hollowTopLeft = new SKPoint(column2 + wall, tipBottom + wall);
                SKPoint hollowTopRight = new SKPoint(column5 - wall, tipBottom + wall);
                SKPoint hollowBottomRight = new SKPoint(column6 - wall, columnBottom + wall);
                SKPoint hollowBottomLeft = new SKPoint(column1 + wall, columnBottom + wall);
                SkiaHelpers.DrawPolygon(canvas, new SKPoint[]
                {
                    hollowTopLeft,
                    hollowTopRight,
                    hollowBottomRight,
                    hollowBottomLeft
                }, SKColors.White, true, true);
                float markerStart = (column1 + column2) / 2f - 2f * wall;
                float markerEnd = markerStart + wall + 4f * wall;
                float markerY = (tipBottom + columnBottom) / 2f;
                SkiaHelpers.DrawColoredEdge(GetEdgeColor(columnWidthInput.HasChanges()), canvas, new SKPoint(markerStart, markerY), new SKPoint(markerEnd, markerY), null);
            }
            // FromTip marks the below, size and above dimensions. Otherwise the square size marks
            // the column top.
            if (columnStartSelector.GetSelectedValue() == EyewearColumnStart.FromTip)
            {
                SkiaHelpers.DrawColoredEdge(GetEdgeColor(tipBelowInput.HasChanges()), canvas, new SKPoint(column3 - markerOffset, tipTop), new SKPoint(column3 - markerOffset, plateBottom), null);
                SkiaHelpers.DrawColoredEdge(GetEdgeColor(tipSizeInput.HasChanges()), canvas, new SKPoint(column3, tipTop + markerGap), new SKPoint(column4, tipTop + markerGap), null);
                SkiaHelpers.DrawColoredEdge(GetEdgeColor(tipAboveInput.HasChanges()), canvas, new SKPoint(column4 + markerOffset, tipTop), new SKPoint(column4 + markerOffset, tipBottom), null);
            }
            else
            {
                SkiaHelpers.DrawColoredEdge(GetEdgeColor(topCenterSizeInput.HasChanges()), canvas, columnTopLeft, columnTopRight, null);
            }
            SkiaHelpers.DrawColoredEdge(GetEdgeColor(columnScaleInput.HasChanges()), canvas, new SKPoint(column1, columnBottom - markerGap), new SKPoint(column6, columnBottom - markerGap), null);
        }
        tipsPreviewImage.SetThumbnail(bitmap);
        tipsPreviewImage.SetDepth(bitmap.Width);
        tipsPreviewImage.SetOrder(bitmap.Height);
    }

    private void OnTipsApplyClicked(object sender, EventArgs e)
    {
        ApplyTips();
    }

    /// <summary>
    /// Commits every triangle from the latest preview pass (tip, column and branches) as one
    /// support, which requires a column mesh. The tool is reset afterwards, whether or not anything
    /// was committed.
    /// </summary>
    private void ApplyTips()
    {
        if (!tipsApplyButton.GetIsVisible())
        {
            return;
        }
        if (columnMesh != null)
        {
            columnMesh.SetColorClamped(PrintSession.GetAppSettings().NodeLineColor);
            BasicMeshSupport support = new BasicMeshSupport(model, new ConnectedMesh(PrintSession.GetAppSettings().NodeLineColor, supportTriangles), StringPool.GetString(313613004));
            ElementBinding binding = new ElementBinding(model, support);
            PrintSession.ActiveDocument.Execute(binding, false);
        }
        PrintSession.ResetActiveTool();
    }

    /// <summary>
    /// FromTip returns the unlabelled picks. Otherwise it builds a square of side size at 90% of
    /// the model's top, with normals pointing down. Center XY (10, 20), size 5 and top 50 give
    /// (7.5,17.5,45), (7.5,22.5,45), (12.5,22.5,45) and (12.5,17.5,45). With exactly two supports,
    /// the square moves beside the higher one.
    /// </summary>
    private List<PickablePanel> GetColumnAnchors(EyewearColumnStart start, float size)
    {
        if (start == EyewearColumnStart.FromTip)
        {
            return (from d in AppBootstrap.GetMainForm().SceneView.PickedPoints.Items
                    where d.GetLabel() == null
                    select d).ToList<PickablePanel>();
        }
        Vector32 center = model.GetBoundingBox().Center();
        Vector2 centerXY = center.ToXY();
        float top = model.GetBoundingBox().GetMax().Z * 0.9f;
        float half = size / 2f;
        List<PickablePanel> anchors = new List<PickablePanel>();
        anchors.Add(new PickablePanel(model, new Vector32(centerXY.VectorX - half, centerXY.VectorY - half, top), -Vector32.Up, null, null, 0.5f));
        anchors.Add(new PickablePanel(model, new Vector32(centerXY.VectorX - half, centerXY.VectorY + half, top), -Vector32.Up, null, null, 0.5f));
        anchors.Add(new PickablePanel(model, new Vector32(centerXY.VectorX + half, centerXY.VectorY + half, top), -Vector32.Up, null, null, 0.5f));
        anchors.Add(new PickablePanel(model, new Vector32(centerXY.VectorX + half, centerXY.VectorY - half, top), -Vector32.Up, null, null, 0.5f));
        List<BasicMeshSupport> supports = GetMeshSupports();
        if (supports.Count != 2)
        {
            return anchors;
        }
        BasicMeshSupport upper = supports[0];
        if (supports[0].GetChildren()[0].GetBoundsCenter().Z < supports[1].GetChildren()[0].GetBoundsCenter().Z)
        {
            upper = supports[1];
        }
        Vector32[] vertices = upper.GetChildren().First<FoldableMesh>().GetTransformedVertices();
        BoundingBox3 bounds = upper.GetChildren().First<FoldableMesh>().ComputeTransformedBounds(null);
        LightBeam? plane = Intersections.FitPlane(vertices.ToList<Vector32>());
        if (plane == null)
        {
            return anchors;
        }
        // The higher support's fitted plane normal, turned to point downward, sets the direction.
        center = plane.Value.GetDirection();
        Vector32 direction = center.Normalized();
        if (direction.Z > 0f)
        {
            direction *= -1f;
        }
        center = bounds.Center();
        // The square's center lies 20 units along that direction from the top center of the
        // support's box.
        center = new Vector32(center.ToXY(), bounds.GetMax().Z) + 20f * direction;
        centerXY = center.ToXY();
        // across is perpendicular to the direction's XY and is not renormalized. A direction of
        // (0, -0.6, -0.8) gives across (0.6, 0), which shortens that side to 0.6 times size.
        Vector2 across = new Vector2(-direction.VectorY, direction.VectorX);
        // Two corners lie on the center line and two lie size further along the direction's XY, so
        // the square extends away from the support.
        Vector2 corner1 = centerXY + across * half + direction.ToXY() * size;
        Vector2 corner2 = centerXY + across * half;
        Vector2 corner3 = centerXY - across * half;
        Vector2 corner4 = centerXY - across * half + direction.ToXY() * size;
        anchors = new List<PickablePanel>();
        anchors.Add(new PickablePanel(model, new Vector32(corner1, top), -Vector32.Up, null, null, 0.5f));
        anchors.Add(new PickablePanel(model, new Vector32(corner2, top), -Vector32.Up, null, null, 0.5f));
        anchors.Add(new PickablePanel(model, new Vector32(corner3, top), -Vector32.Up, null, null, 0.5f));
        anchors.Add(new PickablePanel(model, new Vector32(corner4, top), -Vector32.Up, null, null, 0.5f));
        return anchors;
    }

    /// <summary>
    /// Copies anchors into contour points. Returns null below three anchors or without a model.
    /// </summary>
    private List<ContourPoint> ToContourPoints(List<PickablePanel> panels)
    {
        if (panels.Count < 3)
        {
            return null;
        }
        if (model == null)
        {
            return null;
        }
        List<ContourPoint> points = new List<ContourPoint>();
        foreach (PickablePanel panel in panels)
        {
            ContourPoint point = new ContourPoint
            {
                Position = panel.anchor,
                Normal = panel.alignment
            };
            points.Add(point);
        }
        return points;
    }

    /// <summary>
    /// Builds the column's cubic Bezier from the anchor centroid down to the ground, then syncs the
    /// helper tips. The start lies tipAbove - 0.01 along the mean normal, and the first control
    /// lies a third of the centroid height further. The second control sits above the ground point
    /// at that height, and the end on the ground. Each point gets its drag offset added.
    /// </summary>
    private void BuildColumnCurve(List<ContourPoint> points)
    {
        Vector32 center = Vector32.Zero;
        Vector32 normal = Vector32.Zero;
        foreach (ContourPoint point in points)
        {
            center += point.Position;
            normal += point.Normal;
        }
        center /= points.Count;
        Vector32 averageNormal = normal / points.Count;
        normal = averageNormal.Normalized();
        float third = center.Z / 3f;
        ValueRange ray = new ValueRange(center, normal);
        LightBeam ground = new LightBeam(Vector32.Up, Vector32.Zero);
        // The ray from the centroid along the normal is intersected with the ground plane z = 0. A
        // fifth of that distance gives the ground point's XY.
        float distance = ground.IntersectSegment(ray);
        Vector32 hit = ray.Evaluate(distance / 5f);
        Vector32 groundPoint = new Vector32(hit.ToXY(), 0f);
        // Above z = 50, the ground point moves under the model's box center instead.
        if (center.Z > 50f)
        {
            averageNormal = model.GetBoundingBox().Center();
            groundPoint = new Vector32(averageNormal.ToXY(), 0f);
        }
        // Example: centroid (0,0,30), normal (0,0,-1) and tipAbove 1 give third 10, start
        // (0,0,29.01) and first control (0,0,19.01).
        Vector32 start = startOffset + center + (tipAboveInput.GetValue() - 0.01f) * normal;
        Vector32 firstControl = firstControlOffset + start + normal * third;
        Vector32 secondControl = secondControlOffset + new Vector32(groundPoint.ToXY(), third);
        Vector32 end = endOffset + new Vector32(groundPoint.ToXY() + endOffsetXY, 0f);
        List<BasicMeshSupport> supports = GetMeshSupports();
        float reach = 10f;
        // With exactly two supports, the curve can be routed past them.
        if (supports.Count == 2)
        {
            Vector32 upperCentroid = Vector32.Zero;
            Vector32 lowerCentroid = Vector32.Zero;
            Vector32 upperNormal = Vector32.Zero;
            Vector32 lowerNormal = Vector32.Zero;
            foreach (BasicMeshSupport support in supports)
            {
                Vector32 centroid = support.GetChildren().First<FoldableMesh>().GetCentroid();
                LightBeam? plane = Intersections.FitPlane(support.GetChildren().First<FoldableMesh>().GetTransformedVertices().ToList<Vector32>());
                if (plane != null)
                {
                    // The first support with a fitted plane becomes upper. A later, higher one
                    // pushes the first down to lower.
                    if (upperCentroid == Vector32.Zero)
                    {
                        upperCentroid = centroid;
                        upperNormal = plane.Value.GetDirection();
                    }
                    else if (upperCentroid.Z < centroid.Z)
                    {
                        lowerCentroid = upperCentroid;
                        lowerNormal = upperNormal;
                        upperCentroid = centroid;
                        upperNormal = plane.Value.GetDirection();
                    }
                    else
                    {
                        lowerCentroid = centroid;
                        lowerNormal = plane.Value.GetDirection();
                    }
                    // Both normals are turned to point downward.
                    if (upperNormal.Z > 0f)
                    {
                        upperNormal *= -1f;
                    }
                    if (lowerNormal.Z > 0f)
                    {
                        lowerNormal *= -1f;
                    }
                }
            }
            // This applies only when both supports were found and the anchors lie above the upper
            // one. The controls then sit 10 past the upper centroid and 15 past the lower centroid
            // along their normals, and the end lies under the second control.
            if (upperCentroid != Vector32.Zero && lowerCentroid != Vector32.Zero && center.Z > upperCentroid.Z)
            {
                firstControl = firstControlOffset + upperCentroid + upperNormal * reach;
                secondControl = secondControlOffset + lowerCentroid + lowerNormal * reach * 1.5f;
                end = endOffset + new Vector32(secondControl.ToXY() + endOffsetXY, 0f);
            }
        }
        columnCurve = new BezierCurve(start, firstControl, secondControl, end);
        AppBootstrap.GetMainForm().SceneView.AddLabel(start, firstControl, SKColors.Red, 3f);
        AppBootstrap.GetMainForm().SceneView.AddLabel(firstControl, secondControl, SKColors.Red, 3f);
        AppBootstrap.GetMainForm().SceneView.AddLabel(secondControl, end, SKColors.Red, 3f);
        // The first pass creates the four labelled helper tips. Later passes only move the
        // existing tips, found by label, to the new points.
        if (AppBootstrap.GetMainForm().SceneView.HelperTips.Count == 0)
        {
            AppBootstrap.GetMainForm().SceneView.AddLabelItem(start, StringPool.GetString(313606330));
            AppBootstrap.GetMainForm().SceneView.AddLabelItem(firstControl, StringPool.GetString(313606323));
            AppBootstrap.GetMainForm().SceneView.AddLabelItem(secondControl, StringPool.GetString(313606312));
            AppBootstrap.GetMainForm().SceneView.AddLabelItem(end, StringPool.GetString(313606305));
            return;
        }
        HelperTip tip = AppBootstrap.GetMainForm().SceneView.HelperTips.FirstOrDefault((HelperTip o) => o.GetLabel() == StringPool.GetString(313606330));
        if (tip != null)
        {
            tip.position = start;
        }
        tip = AppBootstrap.GetMainForm().SceneView.HelperTips.FirstOrDefault((HelperTip o) => o.GetLabel() == StringPool.GetString(313606323));
        if (tip != null)
        {
            tip.position = firstControl;
        }
        tip = AppBootstrap.GetMainForm().SceneView.HelperTips.FirstOrDefault((HelperTip o) => o.GetLabel() == StringPool.GetString(313606312));
        if (tip != null)
        {
            tip.position = secondControl;
        }
        tip = AppBootstrap.GetMainForm().SceneView.HelperTips.FirstOrDefault((HelperTip o) => o.GetLabel() == StringPool.GetString(313606305));
        if (tip != null)
        {
            tip.position = end;
        }
    }

    /// <summary>
    /// Draws the centerline and, for each sample after the first, the anchor polygon turned from
    /// the start tangent to the local tangent and shifted along the curve. The sample count is arc
    /// length / 5 with a minimum of 10: length 80 gives 16 samples, length 30 gives 10. Rings are
    /// drawn open, without joining the last point to the first.
    /// </summary>
    private void DrawCurvePreview(List<ContourPoint> points)
    {
        List<Vector32> curvePoints = new List<Vector32>();
        List<Vector32> tangents = new List<Vector32>();
        int steps = (int)Math.Max(columnCurve.ArcLength(10) / 5f, 10f);
        float step = 1f / steps;
        float t = 0f;
        for (int i = 0; i <= steps; i++)
        {
            t = i * step;
            if (t > 1f)
            {
                t = 1f;
            }
            curvePoints.Add(columnCurve.PointAt(t));
            tangents.Add(columnCurve.TangentAt(t));
        }
        for (int j = 0; j < curvePoints.Count - 1; j++)
        {
            AppBootstrap.GetMainForm().SceneView.AddLabel(curvePoints[j], curvePoints[j + 1], SKColors.LightGray, 3f);
        }
        for (int k = 1; k < curvePoints.Count; k++)
        {
            List<Vector32> ring = new List<Vector32>();
            Matrix42 rotation = Matrix42.CreateRotation(tangents[0], tangents[k], curvePoints[0]);
            foreach (ContourPoint point in points)
            {
                Vector32 position = point.Position;
                // Synthetic anchors move with the start drag only here.
                if (columnStartSelector.GetSelectedValue() != EyewearColumnStart.FromTip)
                {
                    position += startOffset;
                }
                Vector32 moved = Vector32.TransformPoint(position, rotation) + (curvePoints[k] - curvePoints[0]);
                ring.Add(moved);
            }
            for (int l = 0; l < ring.Count - 1; l++)
            {
                AppBootstrap.GetMainForm().SceneView.AddLabel(ring[l], ring[l + 1], SKColors.LightBlue, 3f);
            }
        }
    }

    /// <summary>
    /// Returns 3D outlines in the anchor plane, with the outer outline first and the inner one
    /// (hollow shapes only) second. Points are projected to plane coordinates, shaped, offset, then
    /// mapped back with offset added. Returns null when the plane fit fails.
    /// </summary>
    private List<List<Vector32>> BuildOutlines(List<ContourPoint> points, float width, EyewearColumnShape shape, Vector32 offset)
    {
        LightBeam? fit = Intersections.FitPlane(points.Select((ContourPoint p) => p.Position).ToList<Vector32>());
        if (fit == null)
        {
            return null;
        }
        LightBeam plane = fit.Value;
        Vector32 center = Vector32.Zero;
        Vector32 normal = Vector32.Zero;
        foreach (ContourPoint point in points)
        {
            center += 1f / points.Count * point.Position;
            normal += 1f / points.Count * point.Normal;
        }
        // The plane normal is flipped to agree with the averaged anchor normal.
        if (MathUtil.AngleBetween(normal, plane.GetDirection()) > 90f)
        {
            plane.SetDirection(-1f * plane.GetDirection());
        }
        Tuple<Vector32, Vector32> axes = plane.FindBounds();
        foreach (ContourPoint point in points)
        {
            point.ProjectedPosition = plane.SnapToLine(point.Position);
            Vector2 planar = default(Vector2);
            planar.VectorX = Vector32.Dot(point.ProjectedPosition - center, axes.Item1);
            planar.VectorY = Vector32.Dot(point.ProjectedPosition - center, axes.Item2);
            point.PlanarPosition = planar;
            point.Angle = Math.Atan2((double)planar.VectorY, (double)planar.VectorX);
        }
        List<List<Vector2>> outlines = new List<List<Vector2>>();
        if (shape == EyewearColumnShape.TipShape)
        {
            // Tip shape: the anchor polygon, in the given order, offset inward by half the width.
            List<Vector2> outline = GeometryHelpers.OffsetPolygonInward(points.Select((ContourPoint p) => p.PlanarPosition).ToList<Vector2>(), width / 2f, true);
            outlines.Add(outline);
        }
        else if (shape == EyewearColumnShape.Convex || shape == EyewearColumnShape.ConvexHollow)
        {
            // Convex shapes use the hull, offset by +width/2 for the outer outline and -width/2
            // for the inner. The inner is reversed if it is counter-clockwise.
            List<Vector2> hull = ConvexHullBuilder.ComputeConvexHull(points.Select((ContourPoint p) => p.PlanarPosition).ToList<Vector2>());
            List<Vector2> outer = GeometryHelpers.OffsetPolygonVertices(hull, width / 2f);
            outlines.Add(outer);
            if (shape == EyewearColumnShape.ConvexHollow)
            {
                List<Vector2> inner = GeometryHelpers.OffsetPolygonVertices(hull, -width / 2f);
                if (GeometryHelpers.IsCounterClockwise(inner))
                {
                    inner.Reverse();
                }
                outlines.Add(inner);
            }
        }
        else if (shape == EyewearColumnShape.Cylinder || shape == EyewearColumnShape.CylinderHollow)
        {
            // Cylinder shapes use a 10-point circle at the 2D centroid, with the largest centroid
            // distance as radius. Distances 3, 4 and 5 give radius 5, and width 3 offsets it by
            // +1.5 and -1.5.
            Vector2 centroid = GeometryHelpers.ComputeCentroid(points.Select((ContourPoint p) => p.PlanarPosition).ToList<Vector2>());
            float radius = float.MinValue;
            foreach (Vector2 planar in points.Select((ContourPoint p) => p.PlanarPosition))
            {
                Vector2 difference = planar - centroid;
                if (difference.Length() > radius)
                {
                    difference = planar - centroid;
                    radius = difference.Length();
                }
            }
            List<Vector2> circle = GeometryHelpers.GenerateCirclePoints(centroid, radius, 10, true);
            List<Vector2> outer = GeometryHelpers.OffsetPolygonVertices(circle, width / 2f);
            outlines.Add(outer);
            if (shape == EyewearColumnShape.CylinderHollow)
            {
                List<Vector2> inner = GeometryHelpers.OffsetPolygonVertices(circle, -width / 2f);
                if (GeometryHelpers.IsCounterClockwise(inner))
                {
                    inner.Reverse();
                }
                outlines.Add(inner);
            }
        }
        // The outer outline is made counter-clockwise, while the inner one was kept clockwise
        // above.
        if (!GeometryHelpers.IsCounterClockwise(outlines[0]))
        {
            outlines[0].Reverse();
        }
        List<List<Vector32>> result = new List<List<Vector32>>();
        foreach (List<Vector2> outline in outlines)
        {
            List<Vector32> outline3D = new List<Vector32>();
            foreach (Vector2 planar in outline)
            {
                Vector32 position = center + axes.Item1 * planar.VectorX + axes.Item2 * planar.VectorY + offset;
                // Synthetic anchors get the start drag here.
                if (columnStartSelector.GetSelectedValue() != EyewearColumnStart.FromTip)
                {
                    position += startOffset;
                }
                outline3D.Add(position);
            }
            result.Add(outline3D);
        }
        return result;
    }

    /// <summary>
    /// Extrudes the tip outline into a prism along the first anchor's normal, below units under it
    /// and above units over it, with a side strip and two caps. The defaults 0.5 and 1 give a prism
    /// 1.5 thick. The triangles are also added to supportTriangles.
    /// </summary>
    private ConnectedMesh BuildTipMesh(List<Vector32> outline, List<ContourPoint> points)
    {
        Vector32 normal = points[0].Normal;
        List<Triangle2> triangles = new List<Triangle2>();
        float below = tipBelowInput.GetValue();
        float above = tipAboveInput.GetValue();
        List<Vector32> bottom = new List<Vector32>();
        List<Vector32> top = new List<Vector32>();
        foreach (Vector32 point in outline)
        {
            bottom.Add(point - below * normal);
            top.Add(point + above * normal);
        }
        triangles = StripBuilder.BuildStrip(bottom, top, true);
        triangles.AddRange(StripBuilder.BuildMatchedTriangles(new List<List<Vector32>>
        {
            bottom
        }, -normal));
        triangles.AddRange(StripBuilder.BuildMatchedTriangles(new List<List<Vector32>>
        {
            top
        }, normal));
        ConnectedMesh result = new ConnectedMesh(PrintSession.GetAppSettings().NodeLineColor, triangles);
        supportTriangles.AddRange(triangles);
        return result;
    }

    /// <summary>
    /// Sweeps each outline along the curve over arc/10 samples, at least 10. Each sample turns the
    /// outline from the start tangent to the local tangent about its centroid, moves the centroid
    /// onto the curve point and scales linearly from 1 to endScale. The last ring is flattened to z
    /// = 0. Rings are stripped together, both ends capped, and reachesBelowPlate is updated.
    /// </summary>
    private ConnectedMesh BuildColumnMesh(List<List<Vector32>> outlines, BezierCurve curve, EyewearColumnShape shape, float wallOffset, float endScale, bool withSlot, float slotWidth, bool hollowBottom)
    {
        // Hollow only for a hollow shape with the hollow-bottom option on.
        bool hollow = (shape == EyewearColumnShape.CylinderHollow || shape == EyewearColumnShape.ConvexHollow) && hollowBottom;
        int steps = (int)Math.Max(curve.ArcLength(10) / 10f, 10f);
        List<Triangle2> triangles = new List<Triangle2>();
        float step = 1f / steps;
        float t = 0f;
        Vector32 startTangent = curve.TangentAt(0f);
        Vector32 tangent = Vector32.Zero;
        List<List<Vector32>> ends = new List<List<Vector32>>();
        int outlineIndex = 0;
        int longestEdge = -1;
        int matchIndex = -1;
        Vector32 outerSlotA = Vector32.Zero;
        Vector32 outerSlotB = Vector32.Zero;
        Vector32 innerSlotA = Vector32.Zero;
        Vector32 innerSlotB = Vector32.Zero;
        float maxLength = float.MinValue;
        // For the slot, the longest outer edge and the inner vertex nearest that edge's end mark
        // the gap.
        if (outlines.Count == 2 && withSlot)
        {
            for (int i = 0; i < outlines[0].Count; i++)
            {
                int next = (i + 1) % outlines[0].Count;
                float edgeLength = (outlines[0][i] - outlines[0][next]).Length();
                if (edgeLength > maxLength)
                {
                    maxLength = edgeLength;
                    longestEdge = i;
                }
            }
            float minDistance = float.MaxValue;
            int edgeEnd = (longestEdge + 1) % outlines[0].Count;
            for (int j = 0; j < outlines[1].Count; j++)
            {
                float distance = (outlines[0][edgeEnd] - outlines[1][j]).Length();
                if (distance < minDistance)
                {
                    minDistance = distance;
                    matchIndex = j;
                }
            }
        }
        foreach (List<Vector32> outline in outlines)
        {
            Vector32 centroid = Vector32.Zero;
            foreach (Vector32 point in outline)
            {
                centroid += point;
            }
            centroid /= outline.Count;
            List<Vector32> ring = new List<Vector32>();
            List<Vector32> previous = outline.ToList<Vector32>();
            for (int k = 1; k <= steps; k++)
            {
                t = k * step;
                if (t > 1f)
                {
                    t = 1f;
                }
                // With endScale 2, the scale at t = 0.5 is 1.5.
                float scale = 1f + (endScale - 1f) * t;
                Vector32 curvePoint = columnCurve.PointAt(t);
                tangent = columnCurve.TangentAt(t);
                Matrix42 rotation = Matrix42.CreateRotation(startTangent, tangent, centroid);
                ring = new List<Vector32>();
                foreach (Vector32 point in outline)
                {
                    Vector32 moved = Vector32.TransformPoint(point, rotation) + (curvePoint - centroid);
                    if (scale != 0f)
                    {
                        moved = curvePoint + (moved - curvePoint) * scale;
                    }
                    if (k == steps)
                    {
                        moved.Z = 0f;
                    }
                    ring.Add(moved);
                }
                // The inner wall's first ring, a copy, moves wallOffset along the start tangent.
                // This leaves a solid bottom of that thickness.
                if (hollow && outlineIndex == 1 && k == 1)
                {
                    for (int l = 0; l < previous.Count; l++)
                    {
                        previous[l] += wallOffset * startTangent;
                    }
                }
                List<Triangle2> strip = StripBuilder.BuildStrip(previous, ring, true);
                // On the last step the gap edge's two triangles are removed, which assumes the
                // strip holds two triangles per edge in order. Their C and A vertices become slot
                // corners.
                if (longestEdge > -1 && steps == k)
                {
                    int edge = longestEdge;
                    if (outlineIndex == 1)
                    {
                        edge = matchIndex;
                    }
                    Triangle2 removed = strip[edge * 2];
                    strip.RemoveAt(edge * 2);
                    strip.RemoveAt(edge * 2);
                    if (outlineIndex == 0)
                    {
                        outerSlotA = removed.VertexC;
                        outerSlotB = removed.VertexA;
                    }
                    else
                    {
                        innerSlotA = removed.VertexC;
                        innerSlotB = removed.VertexA;
                    }
                }
                triangles.AddRange(strip);
                previous = ring;
            }
            ends.Add(previous);
            outlineIndex++;
        }
        // Start caps: a hollow column caps the outer and the shifted inner outline separately;
        // otherwise one cap spans all outlines.
        if (hollow)
        {
            List<List<Vector32>> bottomCap = new List<List<Vector32>>
            {
                outlines[0]
            };
            List<Vector32> shifted = new List<Vector32>();
            foreach (Vector32 point in outlines[1])
            {
                shifted.Add(point + wallOffset * startTangent);
            }
            List<List<Vector32>> topCap = new List<List<Vector32>>
            {
                shifted
            };
            triangles.AddRange(StripBuilder.BuildMatchedTriangles(bottomCap, -startTangent));
            triangles.AddRange(StripBuilder.BuildMatchedTriangles(topCap, startTangent));
        }
        else
        {
            triangles.AddRange(StripBuilder.BuildMatchedTriangles(outlines, -startTangent));
        }
        // With a slot, the end rings are rotated to start just after the gap and joined into one
        // cap, and BuildSlot fills the opening.
        if (longestEdge > -1)
        {
            List<Vector32> outerEnd = ends[0];
            List<Vector32> rotatedOuter = new List<Vector32>();
            for (int m = 0; m < outerEnd.Count; m++)
            {
                int index = (m + longestEdge + 1) % outerEnd.Count;
                rotatedOuter.Add(outerEnd[index]);
            }
            outerEnd = rotatedOuter;
            List<Vector32> innerEnd = ends[1];
            List<Vector32> rotatedInner = new List<Vector32>();
            for (int n = 0; n < innerEnd.Count; n++)
            {
                int index = (n + matchIndex + 1) % innerEnd.Count;
                rotatedInner.Add(innerEnd[index]);
            }
            innerEnd = rotatedInner;
            List<Vector32> combined = new List<Vector32>();
            combined.AddRange(outerEnd);
            combined.AddRange(innerEnd);
            triangles.AddRange(StripBuilder.BuildMatchedTriangles(new List<List<Vector32>>
            {
                combined
            }, tangent));
            Vector32 outerFirst = outerEnd[0];
            Vector32 outerLast = outerEnd[outerEnd.Count - 1];
            Vector32 innerFirst = innerEnd[0];
            Vector32 innerLast = innerEnd[innerEnd.Count - 1];
            BuildSlot(triangles, outerLast, outerFirst, outerSlotA, outerSlotB, innerFirst, innerLast, innerSlotB, innerSlotA, slotWidth);
        }
        else
        {
            triangles.AddRange(StripBuilder.BuildMatchedTriangles(ends, tangent));
        }
        // Any vertex below -0.01 marks the column as reaching below the plate.
        reachesBelowPlate = false;
        foreach (Triangle2 triangle in triangles)
        {
            if (triangle.VertexB.Z < -0.01f || triangle.VertexC.Z < -0.01f || triangle.VertexA.Z < -0.01f)
            {
                reachesBelowPlate = true;
            }
        }
        ConnectedMesh result = new ConnectedMesh(PrintSession.GetAppSettings().NodeLineColor, triangles);
        supportTriangles.AddRange(triangles);
        return result;
    }

    /// <summary>
    /// Builds an arch opening in the column base between the outer and inner gap edges, plus the
    /// floor pieces around it. The radius is half the smallest of slot width, inner gap length
    /// minus 0.2, and outerSlotA height minus 0.1. The height ratio puts the arch top at
    /// min(headroom, 10). Width 1, gap 3 and a corner at 5 give radius 0.5 and an arch top at 4.9.
    /// </summary>
    private void BuildSlot(List<Triangle2> triangles, Vector32 outerLast, Vector32 outerFirst, Vector32 outerSlotA, Vector32 outerSlotB, Vector32 innerFirst, Vector32 innerLast, Vector32 innerSlotB, Vector32 innerSlotA, float slotWidth)
    {
        float margin = 0.1f;
        Vector32 difference = innerFirst - innerLast;
        float available = difference.Length() - 2f * margin;
        float headroom = outerSlotA.Z - margin;
        float radius = Math.Min(slotWidth, Math.Min(available, headroom)) / 2f;
        float heightRatio = Math.Min(headroom, 10f) / radius;
        Vector32 outerMiddle = (outerLast + outerFirst) / 2f;
        Vector32 innerMiddle = (innerFirst + innerLast) / 2f;
        difference = outerFirst - outerLast;
        Vector32 outerDirection = difference.Normalized();
        difference = innerLast - innerFirst;
        Vector32 innerDirection = difference.Normalized();
        Vector32 outerStart = outerMiddle - outerDirection * radius;
        Vector32 outerEnd = outerMiddle + outerDirection * radius;
        Vector32 innerStart = innerMiddle - innerDirection * radius;
        Vector32 innerEnd = innerMiddle + innerDirection * radius;
        List<Vector2> arc = new List<Vector2>();
        // Seven points on a half circle at 30-degree steps, with y stretched by the height ratio.
        arc.Add(new Vector2(-1f, 0f));
        arc.Add(new Vector2(-0.8666f, 0.5f * heightRatio));
        arc.Add(new Vector2(-0.5f, 0.8666f * heightRatio));
        arc.Add(new Vector2(0f, heightRatio));
        arc.Add(new Vector2(0.5f, 0.8666f * heightRatio));
        arc.Add(new Vector2(0.8666f, 0.5f * heightRatio));
        arc.Add(new Vector2(1f, 0f));
        Vector32 outerAnchor = outerSlotB;
        Vector32 innerAnchor = innerSlotA;
        for (int i = 0; i < arc.Count - 1; i++)
        {
            int next = i + 1;
            Vector32 outerCurrent = outerMiddle + radius * outerDirection * arc[i].VectorX + radius * Vector32.Up * arc[i].VectorY;
            Vector32 innerCurrent = innerMiddle + radius * innerDirection * arc[i].VectorX + radius * Vector32.Up * arc[i].VectorY;
            Vector32 outerNext = outerMiddle + radius * outerDirection * arc[next].VectorX + radius * Vector32.Up * arc[next].VectorY;
            Vector32 innerNext = innerMiddle + radius * innerDirection * arc[next].VectorX + radius * Vector32.Up * arc[next].VectorY;
            // At the apex, the fan switches from one slot corner to the other and adds a bridging
            // pair of triangles.
            if (arc[i].VectorX == 0f)
            {
                outerAnchor = outerSlotA;
                innerAnchor = innerSlotB;
                triangles.Add(new Triangle2(outerCurrent, outerSlotA, outerSlotB));
                triangles.Add(new Triangle2(innerCurrent, innerSlotA, innerSlotB));
            }
            triangles.Add(new Triangle2(outerCurrent, outerNext, outerAnchor));
            triangles.Add(new Triangle2(innerCurrent, innerAnchor, innerNext));
            triangles.Add(new Triangle2(outerCurrent, innerCurrent, innerNext));
            triangles.Add(new Triangle2(innerNext, outerNext, outerCurrent));
        }
        // Closing pieces between the edge ends, the arch feet and the slot corners.
        triangles.Add(new Triangle2(outerLast, outerStart, outerSlotB));
        triangles.Add(new Triangle2(innerFirst, innerSlotA, innerStart));
        triangles.Add(new Triangle2(outerEnd, outerFirst, outerSlotA));
        triangles.Add(new Triangle2(innerEnd, innerSlotB, innerLast));
        triangles.Add(new Triangle2(outerLast, innerFirst, innerStart));
        triangles.Add(new Triangle2(outerLast, innerStart, outerStart));
        triangles.Add(new Triangle2(outerEnd, innerEnd, innerLast));
        triangles.Add(new Triangle2(outerEnd, innerLast, outerFirst));
    }

    /// <summary>
    /// Finds up to two branch candidates per support. The probes sit at the box center XY, 5 under
    /// the top and 5 over the bottom. Each ray starts 100 along Right, or along Front when the box
    /// is wider in X, and its direction is -10 times that axis. Each hit is labelled with the key
    /// plus the support id and faces up.
    /// </summary>
    private List<PickablePanel> FindBranchAnchors()
    {
        List<PickablePanel> anchors = new List<PickablePanel>();
        foreach (BasicMeshSupport support in GetMeshSupports())
        {
            FoldableMesh mesh = support.GetChildren().First<FoldableMesh>();
            BoundingBox3 bounds = mesh.ComputeTransformedBounds(null);
            Vector32 center = bounds.Center();
            Vector32 top = new Vector32(center.ToXY(), bounds.GetMax().Z - 5f);
            center = bounds.Center();
            Vector32 bottom = new Vector32(center.ToXY(), bounds.GetMin().Z + 5f);
            List<Vector32> probes = new List<Vector32>();
            probes.Add(top);
            probes.Add(bottom);
            foreach (Vector32 probe in probes)
            {
                ValueRange ray = new ValueRange(probe + 100f * Vector32.Right, probe - (probe + 10f * Vector32.Right));
                if (bounds.Size().VectorX > bounds.Size().VectorY)
                {
                    ray = new ValueRange(probe + 100f * Vector32.Front, probe - (probe + 10f * Vector32.Front));
                }
                Vector32? hit = mesh.RayPick(ray);
                if (hit != null)
                {
                    PickablePanel anchor = new PickablePanel(model, hit.Value, Vector32.Up, StringPool.GetString(313613052) + support.Id.ToString(), null, 0.5f);
                    anchors.Add(anchor);
                }
            }
        }
        return anchors;
    }

    /// <summary>
    /// Sorts the points by height, finds each point's curve point and draws a gray guide line to
    /// it.
    /// </summary>
    private List<ColorValue> DrawBranchGuides(List<Vector32> points, BezierCurve curve, float angle)
    {
        points = (from p in points
                  orderby p.Z descending
                  select p).ToList<Vector32>();
        List<ColorValue> curvePoints = new List<ColorValue>();
        for (int i = 0; i < points.Count; i++)
        {
            curvePoints.Add(FindCurvePoint(curve, points[i], angle));
        }
        for (int j = 0; j < points.Count; j++)
        {
            AppBootstrap.GetMainForm().SceneView.AddLabel(points[j], curvePoints[j].GetPoint(), SKColors.LightGray, 3f);
        }
        return curvePoints;
    }

    /// <summary>
    /// Walks the curve in steps of 0.01 and returns the first point from which the target lies
    /// above and steeper than the given angle. Returns ColorValue.Zero if none qualifies.
    /// </summary>
    private ColorValue FindCurvePoint(BezierCurve curve, Vector32 point, float angle)
    {
        for (float t = 0f; t < 1f; t += 0.01f)
        {
            Vector32 curvePoint = curve.PointAt(t);
            Vector32 offset = point - curvePoint;
            // Elevation of the offset from the curve point. An offset of (3, 0, 4) gives acos(3/5)
            // ≈ 53.1°, which passes the default 45.
            if (Math.Acos((double)(offset.ToXY().Length() / offset.Length())) * MathUtil.RadToDeg > angle && offset.Z > 0f)
            {
                return new ColorValue(curvePoint, t);
            }
        }
        return ColorValue.Zero;
    }

    /// <summary>
    /// Builds one branch for each label that has exactly two points. A wedge joins both picked
    /// points to the upper curve point. A band then follows the curve from the upper to the lower
    /// curve point, and its last slice is snapped onto the column. Triangles are also added to
    /// supportTriangles.
    /// </summary>
    private ConnectedMesh BuildBranchMesh(List<PickablePanel> points, float angle, BezierCurve curve, float width, float depth, float offset)
    {
        List<Triangle2> triangles = new List<Triangle2>();
        foreach (IGrouping<string, PickablePanel> group in from o in points
                                                            group o by o.GetLabel())
        {
            if (group.Count<PickablePanel>() != 2)
            {
                continue;
            }
            List<Vector32> positions = group.OrderByDescending((PickablePanel o) => o.anchor.Z).Select((PickablePanel o) => o.anchor).ToList<Vector32>();
            float pushOut = offset;
            int segments = 10;
            // Runs once for each pair.
            for (int j = 0; j < positions.Count / 2; j++)
            {
                Vector32 upper = positions[j * 2];
                Vector32 lower = positions[j * 2 + 1];
                ColorValue upperHit = FindCurvePoint(curve, upper, angle);
                ColorValue lowerHit = FindCurvePoint(curve, lower, angle);
                float upperT = upperHit.Weight;
                float lowerT = lowerHit.Weight;
                Vector32 upperCurve = upperHit.GetPoint();
                Vector32 lowerCurve = lowerHit.GetPoint();
                if (columnMesh != null)
                {
                    columnMesh.RayPick(new ValueRange(upper, (upperHit.GetPoint() - upper).Normalized()));
                    columnMesh.RayPick(new ValueRange(lower, (lowerHit.GetPoint() - lower).Normalized()));
                }
                // Each end is pushed offset units away from its curve point, 0.5 by default.
                upper += (upper - upperCurve).Normalized() * pushOut;
                lower += (lower - lowerCurve).Normalized() * pushOut;
                Vector32 side = Vector32.Cross(upperCurve - lower, upper - lower).Normalized();
                Vector32 halfWidth = width * 0.5f * side;
                Vector32 halfDepth = depth * 0.5f * side;
                triangles.Add(new Triangle2(upper + halfWidth, lower + halfWidth, upperCurve + halfDepth));
                triangles.Add(new Triangle2(upper - halfWidth, upperCurve - halfDepth, lower - halfWidth));
                triangles.Add(new Triangle2(upper - halfWidth, upper + halfWidth, upperCurve + halfDepth));
                triangles.Add(new Triangle2(upper - halfWidth, upperCurve + halfDepth, upperCurve - halfDepth));
                triangles.Add(new Triangle2(upper + halfWidth, upper - halfWidth, lower + halfWidth));
                triangles.Add(new Triangle2(upper - halfWidth, lower - halfWidth, lower + halfWidth));
                // upperT 0.2 and lowerT 0.6 give a step of 0.04. Slices i = 8 and 9 are skipped,
                // so after t = 0.48 the last slice runs straight to the lower curve point.
                float step = (lowerT - upperT) / segments;
                Vector32 previousPoint = upperCurve;
                Vector32 previousPlus = Vector32.Zero;
                Vector32 currentPlus = Vector32.Zero;
                Vector32 previousMinus = Vector32.Zero;
                Vector32 currentMinus = Vector32.Zero;
                Vector32 lowerPlus = lower + halfWidth;
                Vector32 lowerMinus = lower - halfWidth;
                for (int i = 1; i <= segments; i++)
                {
                    if (i != segments - 1 && i != segments - 2)
                    {
                        Vector32 currentPoint = curve.PointAt(upperT + i * step);
                        if (i == segments)
                        {
                            currentPoint = lowerCurve;
                        }
                        previousPlus = previousPoint + halfDepth;
                        currentPlus = currentPoint + halfDepth;
                        previousMinus = previousPoint - halfDepth;
                        currentMinus = currentPoint - halfDepth;
                        // The last slice's corners are moved to where rays from the lower corners
                        // meet the column mesh, when they hit.
                        if (i == segments && columnMesh != null)
                        {
                            Vector32? plusHit = columnMesh.RayPick(new ValueRange(lowerPlus, (currentPlus - lowerPlus).Normalized()));
                            if (plusHit != null)
                            {
                                currentPlus = plusHit.Value;
                            }
                            Vector32? minusHit = columnMesh.RayPick(new ValueRange(lowerMinus, (currentMinus - lowerMinus).Normalized()));
                            if (minusHit != null)
                            {
                                currentMinus = minusHit.Value;
                            }
                        }
                        triangles.Add(new Triangle2(lowerPlus, currentPlus, previousPlus));
                        triangles.Add(new Triangle2(lowerMinus, previousMinus, currentMinus));
                        triangles.Add(new Triangle2(previousPlus, currentPlus, currentMinus));
                        triangles.Add(new Triangle2(currentMinus, previousMinus, previousPlus));
                        previousPoint = currentPoint;
                        previousPlus = currentPlus;
                        previousMinus = currentMinus;
                    }
                }
                // Two triangles close the band's end at the lower pick.
                triangles.Add(new Triangle2(lowerPlus, lowerMinus, previousPlus));
                triangles.Add(new Triangle2(previousPlus, lowerMinus, previousMinus));
            }
        }
        ConnectedMesh result = new ConnectedMesh(PrintSession.GetAppSettings().NodeLineColor, triangles);
        supportTriangles.AddRange(triangles);
        return result;
    }

    /// <summary>
    /// Collects the XY of vertices below z 0.1 from supports whose name contains the pooled name
    /// ApplyTips gives its support. It returns their convex hull offset by margin, or an empty list
    /// with fewer than three points.
    /// </summary>
    private List<Vector2> GetBasePlateOutline(float margin)
    {
        if (model == null)
        {
            return new List<Vector2>();
        }
        List<Vector2> footprint = new List<Vector2>();
        foreach (SceneObject child in model.GetChildren2())
        {
            if (child is BasicMeshSupport support && support.Name.Contains(StringPool.GetString(313613004)))
            {
                Vector32[] vertices = support.GetChildren().First<FoldableMesh>().GetTransformedVertices();
                for (int i = 0; i < vertices.Length; i++)
                {
                    Vector32 vertex = vertices[i];
                    if (vertex.Z < 0.1f)
                    {
                        footprint.Add(vertex.ToXY());
                    }
                }
            }
        }
        if (footprint.Count < 3)
        {
            return new List<Vector2>();
        }
        List<Vector2> hull = ConvexHullBuilder.ComputeConvexHull(footprint);
        return GeometryHelpers.OffsetPolygonVertices(hull, margin);
    }

    /// <summary>
    /// Plate settings come from the inputs with holes off. The margin only shapes the outline.
    /// </summary>
    private void ApplyBasePlate()
    {
        if (!basePlateApplyButton.GetIsVisible())
        {
            return;
        }
        if (model == null)
        {
            AppBootstrap.GetLogger().ShowMessage(ResourceStrings.ResourceString313703934());
            return;
        }
        List<Vector2> outline = GetBasePlateOutline(basePlateMarginInput.GetValue());
        if (outline.Count < 3)
        {
            AppBootstrap.GetLogger().ShowMessage(StringPool.GetString(313612985));
            return;
        }
        FSupportBasePlateSetting setting = new FSupportBasePlateSetting
        {
            AddDrainageHoles = drainageHolesCheck.GetValue(),
            AddText = textCheck.GetValue(),
            AddHoles = false,
            Hollow = hollowCheck.GetValue(),
            Height = basePlateHeightInput.GetValue(),
            Offset = basePlateOffsetInput.GetValue()
        };
        BasePlateSupport plate = new BasePlateSupport(ResourceStrings.GetText162(), model, outline, setting);
        ElementBinding binding = new ElementBinding(model, plate);
        PrintSession.ActiveDocument.Execute(binding, false);
    }

    /// <summary>
    /// Joins the supports, shows every child on layer 0, refreshes and redraws. The visible button
    /// implies the model has children.
    /// </summary>
    private void UnifyMesh()
    {
        if (!unifyMeshButton.GetIsVisible())
        {
            return;
        }
        if (model == null)
        {
            return;
        }
        ToolbarCommands.ConnectSupports.JoinSupportsToMesh();
        foreach (SceneObject child in model.GetChildren2())
        {
            child.ShowForLayer(0U);
        }
        ToolbarCommands.Refresh.RaiseChanged();
        UpdateDisplay();
    }

    /// <summary>
    /// Besides the base cleanup, clears transient geometry, restores the scene view's screen and
    /// label types and publishes ToggleOptions.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        AppBootstrap.GetMainForm().SceneView.ClearTransient(true);
        AppBootstrap.GetMainForm().SceneView.RegisterScreenTypes();
        AppBootstrap.GetMainForm().SceneView.RegisterLabelTypes();
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions());
    }

    /// <summary>
    /// These checkbox and commit handlers rebuild the 3D preview through UpdateDisplay.
    /// </summary>
    private void OnCheekAutoChanged(object sender, EventArgs e)
    {
        UpdateDisplay();
    }

    private void OnCheekDepthCommitted(object sender, EventArgs e)
    {
        UpdateDisplay();
    }

    private void OnCheekExtensionCommitted(object sender, EventArgs e)
    {
        UpdateDisplay();
    }

    private void OnCheekThicknessCommitted(object sender, EventArgs e)
    {
        UpdateDisplay();
    }

    /// <summary>
    /// Changed and Clicked handlers only repaint the schematic, so marker highlighting follows
    /// HasChanges without rebuilding geometry.
    /// </summary>
    private void OnCheekDepthChanged(object sender, EventArgs e)
    {
        DrawCheekPreview();
    }

    private void OnCheekExtensionChanged(object sender, EventArgs e)
    {
        DrawCheekPreview();
    }

    private void OnCheekTopWidthChanged(object sender, EventArgs e)
    {
        DrawCheekPreview();
    }

    private void OnCheekThicknessChanged(object sender, EventArgs e)
    {
        DrawCheekPreview();
    }

    private void OnCheekDepthClicked(object sender, EventArgs e)
    {
        DrawCheekPreview();
    }

    private void OnCheekWidthClicked(object sender, EventArgs e)
    {
        DrawCheekPreview();
    }

    private void OnCheekHeightClicked(object sender, EventArgs e)
    {
        DrawCheekPreview();
    }

    private void OnCheekTopWidthClicked(object sender, EventArgs e)
    {
        DrawCheekPreview();
    }

    /// <summary>
    /// Tip and column inputs repaint the tips schematic while they are edited.
    /// </summary>
    private void OnTipBelowChanged(object sender, EventArgs e)
    {
        DrawTipsPreview();
    }

    private void OnTipAboveChanged(object sender, EventArgs e)
    {
        DrawTipsPreview();
    }

    private void OnTipSizeChanged(object sender, EventArgs e)
    {
        DrawTipsPreview();
    }

    private void OnColumnScaleChanged(object sender, EventArgs e)
    {
        DrawTipsPreview();
    }

    private void OnColumnWidthChanged(object sender, EventArgs e)
    {
        DrawTipsPreview();
    }

    /// <summary>
    /// The square size moves the synthetic anchors, so it redraws everything even while it is being
    /// edited.
    /// </summary>
    private void OnTopCenterSizeChanged(object sender, EventArgs e)
    {
        UpdateDisplay();
    }

    private void OnTipBelowClicked(object sender, EventArgs e)
    {
        DrawTipsPreview();
    }

    private void OnTipAboveClicked(object sender, EventArgs e)
    {
        DrawTipsPreview();
    }

    private void OnTipSizeClicked(object sender, EventArgs e)
    {
        DrawTipsPreview();
    }

    private void OnColumnScaleClicked(object sender, EventArgs e)
    {
        DrawTipsPreview();
    }

    private void OnColumnWidthClicked(object sender, EventArgs e)
    {
        DrawTipsPreview();
    }

    private void OnTopCenterSizeClicked(object sender, EventArgs e)
    {
        UpdateDisplay();
    }

    /// <summary>
    /// Switching the start mode changes the anchors and which inputs are visible.
    /// </summary>
    private void OnColumnStartChanged(object sender, EventArgs e)
    {
        UpdateDisplay();
    }

    private void OnTipBelowCommitted(object sender, EventArgs e)
    {
        UpdateDisplay();
    }

    private void OnTipAboveCommitted(object sender, EventArgs e)
    {
        UpdateDisplay();
    }

    private void OnColumnScaleCommitted(object sender, EventArgs e)
    {
        UpdateDisplay();
    }

    private void OnTopCenterSizeCommitted(object sender, EventArgs e)
    {
        UpdateDisplay();
    }

    private void OnColumnWidthCommitted(object sender, EventArgs e)
    {
        UpdateDisplay();
    }

    private void OnBranchAngleCommitted(object sender, EventArgs e)
    {
        UpdateDisplay();
    }

    private void OnBranchWidthCommitted(object sender, EventArgs e)
    {
        UpdateDisplay();
    }

    private void OnBranchOffsetCommitted(object sender, EventArgs e)
    {
        UpdateDisplay();
    }

    private void OnSlotChanged(object sender, EventArgs e)
    {
        UpdateDisplay();
    }

    private void OnSlotWidthCommitted(object sender, EventArgs e)
    {
        UpdateDisplay();
    }

    /// <summary>
    /// Hollow bottom changes the column's start caps, so the mesh is rebuilt.
    /// </summary>
    private void OnHollowBottomChanged(object sender, EventArgs e)
    {
        UpdateDisplay();
    }

    private void OnAutoBranchChanged(object sender, EventArgs e)
    {
        UpdateDisplay();
    }

    private void OnColumnShapeChanged(object sender, EventArgs e)
    {
        UpdateDisplay();
    }

    private void OnPreviewChanged(object sender, EventArgs e)
    {
        UpdateDisplay();
    }

    /// <summary>
    /// A resized image gets a schematic painted at the new height.
    /// </summary>
    private void OnTipsPreviewResized(object sender, EventArgs e)
    {
        DrawTipsPreview();
    }

    /// <summary>
    /// Margin changes redraw the red plate outline on the base plate tab.
    /// </summary>
    private void OnBasePlateMarginCommitted(object sender, EventArgs e)
    {
        UpdateDisplay();
    }

    /// <summary>
    /// Plate height is read by ApplyBasePlate, and the panel is redrawn here as well.
    /// </summary>
    private void OnBasePlateHeightCommitted(object sender, EventArgs e)
    {
        UpdateDisplay();
    }
}
