/*
 * Shows a tool panel for aligning models to a pixel multiple and previews the result in the
 * viewport. The constructor builds the controls, then marks the panel ready and draws the first
 * preview. Editor changes and selection messages redraw the preview. OnSecondaryChanged applies
 * the alignment to the shown models and visible linked copies, then redraws. Each preview clears
 * the viewport's transient overlay and draws every model's and linked copy's box, plus its snapped
 * position when the two differ.
 */
using System;
internal sealed class BoundingBoxEditor : ComponentBase
{
    private Label2 titleLabel;
    private GridLayout layoutGrid;
    private IntEditor pixelMultipleEditor;
    private EnumSelector<MiteZa.fsettings.BoundingBoxSideLocation> sideLocationSelector;
    /// <summary>
    /// Stays false until the constructor's Initialize call returns, so UpdatePreview skips any
    /// preview requested while the controls are still being built.
    /// </summary>
    private bool isReady;
    public BoundingBoxEditor(Document document) : base(document, ToolbarCommands.PixelAlign)
    {
        Initialize();
        isReady = true;
        UpdatePreview();
    }
    /// <summary>
    /// The editors are OrientationSettings2's: pixel multiple 1 to 1000 in steps of 1 (default 10)
    /// and the bounding-box point.
    /// </summary>
    protected override void CreateControls()
    {
        BuildThreeColumnLayout();
        OrientationSettings2 defaults = new OrientationSettings2();
        titleLabel = AppBootstrap.ViewRegistry.CreateGroupItem(ToolbarCommands.PixelAlign.GetToolName(), null);
        layoutGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        // The id is a fresh GUID string, so it differs for every panel built.
        pixelMultipleEditor = AppBootstrap.ViewRegistry.CreateRangeItem(Guid.NewGuid().ToString(), defaults.AlignToMultipleOfPixels, 1, 1000, 1, "pixels");
        sideLocationSelector = AppBootstrap.ViewRegistry.CreateEnumItem<MiteZa.fsettings.BoundingBoxSideLocation>(Guid.NewGuid().ToString(), string.Empty);
        // One column of width 100, with the side selector above the pixel editor.
        layoutGrid.AddColumns(100f);
        layoutGrid.AddRow(sideLocationSelector);
        layoutGrid.AddRow(pixelMultipleEditor);
        titleLabel.AddChild(layoutGrid);
        source.AddItems(new INamedObject[] { titleLabel, layout });
    }

    protected override void OnInitialized()
    {
        sideLocationSelector.AddSelectionListener(new EventHandler(OnSideLocationChanged));
        pixelMultipleEditor.AddChanged(new EventHandler(OnPixelMultipleChanged));
        MessageBus.GetInstance().Subscribe<SelectionChangedMessage>(OnSelectionChanged, GetInstanceId());
    }

    private void OnPixelMultipleChanged(object sender, EventArgs e)
    {
        UpdatePreview();
    }

    private void OnSideLocationChanged(object sender, EventArgs e)
    {
        UpdatePreview();
    }

    protected override void OnShown()
    {
    }
    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
        // Starts from fresh defaults, then fills in the models, the visible linked copies and both
        // editor values before applying.
        OrientationSettings2 settings = new OrientationSettings2();
        settings.selectedObjects = PrintSession.GetModelsForView();
        settings.linkedCopies = PrintSession.GetVisibleLinkedCopies();
        settings.AlignToMultipleOfPixels = pixelMultipleEditor.GetValue();
        settings.BoundingBoxPoint = sideLocationSelector.GetSelectedValue();
        ToolbarCommands.PixelAlign.ApplyAlignment(settings);
        UpdatePreview();
    }

    private void OnSelectionChanged(SelectionChangedMessage message)
    {
        UpdatePreview();
    }

    protected override void RefreshPanel() => UpdatePreview();
    private void UpdatePreview()
    {
        if (!isReady)
        {
            return;
        }
        isLoaded = true;
        // A count above zero makes the panel active; zero makes it inactive.
        int modelCount = PrintSession.GetModelCountCategory();
        OnActiveChanged(modelCount > 0);
        // Each preview adds new lines, so clearing first keeps boxes from earlier previews from
        // piling up.
        AppBootstrap.GetMainForm().Viewport.ClearTransient(true);
        foreach (MiteZa.objects.StlModel model in PrintSession.GetModelsForView())
        {
            DrawBoundingBox(model.GetBoundingBox());
        }
        foreach (MiteZa.fobject.FLinkedCopy copy in PrintSession.GetVisibleLinkedCopies())
        {
            DrawBoundingBox(copy.CreateOutline(false));
        }
        isLoaded = false;
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions());
    }

    private void DrawBoundingBox(BoundingBox3 box)
    {
        Vector32 anchor = box.PointAt(sideLocationSelector.GetSelectedValue());
        Vector32 offset = AlignFacesToPixelGrid.GetSnapOffset(anchor, pixelMultipleEditor.GetValue());
        // Offsets of 0.0001 or less count as already aligned, so float noise such as a length of
        // 0.00005 draws only the single box.
        if (offset.Length() > 0.0001f)
        {
            // The box as it is gets the sky color, the snapped box gets the OK color, and a 2-wide
            // line joins the anchor to its snapped point.
            DrawRectangle(box, UiTheme.GetSkyColor(), 1f, Vector2.Zero);
            DrawRectangle(box, UiTheme.GetModeOkColor(), 1f, offset.ToVector2());
            AppBootstrap.GetMainForm().Viewport.AddLabel(new Vector32(anchor.ToVector2(), 0.01f), new Vector32((anchor + offset).ToVector2(), 0.01f), UiTheme.GetModeOkColor(), 2f);
        }
        else
        {
            DrawRectangle(box, UiTheme.GetModeOkColor(), 1f, Vector2.Zero);
        }
    }

    private void DrawRectangle(BoundingBox3 box, SkiaSharp.SKColor color, float width, Vector2 offset)
    {
        for (int i = 0; i < 4; i++)
        {
            // When i is 3, next wraps to corner 0 and closes the outline. Only the first four
            // corners are used, flattened to 2D at height 0.01 and shifted by offset.
            int next = (i + 1) % 4;
            AppBootstrap.GetMainForm().Viewport.AddLabel(new Vector32(box.Corners()[i].ToVector2() + offset, 0.01f), new Vector32(box.Corners()[next].ToVector2() + offset, 0.01f), color, width);
        }
    }
    public override void Dispose()
    {
        base.Dispose();
        // Removes the preview lines so they do not stay in the viewport after the panel is
        // disposed.
        AppBootstrap.GetMainForm().Viewport.ClearTransient(true);
    }
    protected override void OnActiveChanged(bool active)
    {
        base.OnActiveChanged(active);
        // Both editors stay visible whether or not the panel is active.
        sideLocationSelector.SetIsVisible(true);
        pixelMultipleEditor.SetIsVisible(true);
    }
}
