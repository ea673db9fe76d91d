/*
 * Panel that picks a plane normal, from a direction list or three custom inputs, and drives a
 * PlaneSelectionTool with it. It previews and then commits a mirrored copy of the pinned selection
 * across the plane given by the canvas's titleBanner circle. Message-bus events (segment data,
 * linked edit requests, commits) and control changes all lead to RefreshState, which redraws the
 * preview on the main thread. RefreshState sets isLoaded while it updates the controls, and the
 * change handlers return early while it is set, so the panel's own updates don't trigger another
 * refresh. ActiveView holds the pinned part.
 */
using System;
using System.Linq;
using MiteZa.fsettings;
using MiteZa.objects;

/// <summary>
/// Settings panel for choosing a cutting plane and copying the selection across it.
/// </summary>
internal sealed class PlaneSettingsPanel : ComponentBase
{
    private Label2 titleLabel;
    private GridLayout layoutGrid;
    private StatusLabel directionLabel;
    private StatusLabel normalLabel;
    private ISelectionGroup<PlaneDirection> directionGroup;
    private NumericInput normalXInput;
    private NumericInput normalYInput;
    private NumericInput normalZInput;
    private StatusLabel optionsLabel;
    private TextBox2 infoBox;
    private IPreviewItem keepActiveOption;
    private IPreviewItem copyOption;
    /// <summary>
    /// Part whose selection is mirrored. It is set by linked edit requests and cleared after a
    /// commit, when the model changes, or on disposal.
    /// </summary>
    public StructureModel ActiveView;
    private PlaneSelectionTool selectionTool;

    public PlaneSettingsPanel(Document document) : base(document, ToolbarCommands.ShellSupport)
    {
        Initialize();
        MessageBus.GetInstance().Subscribe<SupportSegmentData>(OnSegmentData, GetInstanceId());
        MessageBus.GetInstance().Subscribe<LinkedEditRequest>(OnLinkedEditRequest, GetInstanceId());
        MessageBus.GetInstance().Subscribe<CommitEvent>(OnCommit, GetInstanceId());
        // The panel takes over an already active PlaneSelectionTool, applies the keep-active
        // option to it and hides it. Otherwise selectionTool stays null.
        if (PrintSession.IsActiveTool(typeof(PlaneSelectionTool)))
        {
            selectionTool = (PlaneSelectionTool)PrintSession.ActiveTool;
            selectionTool.SetKeepActive(keepActiveOption.GetValue());
            selectionTool.SetHidden(true);
        }
        // A selection starts at once when exactly one model is visible, or else when
        // GetModelCountCategory reports 1; in that case the first model for the view is used,
        // together with the current plane normal.
        if (PrintSession.CountVisibleModels() == 1)
        {
            selectionTool.BeginSelection(PrintSession.GetVisibleModels().First(), default(Vector32?), GetPlaneNormal());
        }
        else if (PrintSession.GetModelCountCategory() == 1)
        {
            selectionTool.BeginSelection(PrintSession.GetModelsForView().First(), default(Vector32?), GetPlaneNormal());
        }
        RefreshState();
    }

    /// <summary>
    /// The group carries the owning command's name. The custom normal is entered as three
    /// components from -1 to 1 (GetPlaneNormal normalises them) and starts at the Z axis; the
    /// inputs show only while Custom is chosen (RefreshState). Item names are the field names, so
    /// the stored values find their items again.
    /// </summary>
    protected override void CreateControls()
    {
        BuildThreeColumnLayout();
        titleLabel = AppBootstrap.ViewRegistry.CreateGroupItem(ToolbarCommands.ShellSupport.GetToolName());
        layoutGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem();
        directionLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
        normalLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
        optionsLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
        directionGroup = AppBootstrap.ViewRegistry.CreateEnumListItem<PlaneDirection>(nameof(directionGroup));
        normalXInput = AppBootstrap.ViewRegistry.CreateBoxItem(nameof(normalXInput), 0f, -1f, 1f, 0.1f, string.Empty);
        normalYInput = AppBootstrap.ViewRegistry.CreateBoxItem(nameof(normalYInput), 0f, -1f, 1f, 0.1f, string.Empty);
        normalZInput = AppBootstrap.ViewRegistry.CreateBoxItem(nameof(normalZInput), 1f, -1f, 1f, 0.1f, string.Empty);
        infoBox = AppBootstrap.ViewRegistry.CreateTextItem(nameof(infoBox), string.Empty);
        infoBox.MakeReadOnly();
        keepActiveOption = AppBootstrap.ViewRegistry.CreatePreviewItem(nameof(keepActiveOption), string.Empty, false, string.Empty);
        copyOption = AppBootstrap.ViewRegistry.CreatePreviewItem(nameof(copyOption), string.Empty, false, string.Empty);
        layoutGrid.AddColumns(100f);
        layoutGrid.AddRow(directionLabel);
        layoutGrid.AddRow(directionGroup);
        layoutGrid.AddRow(normalLabel);
        layoutGrid.AddRow(normalXInput);
        layoutGrid.AddRow(normalYInput);
        layoutGrid.AddRow(normalZInput);
        layoutGrid.AddRow(optionsLabel);
        layoutGrid.AddRow(keepActiveOption);
        layoutGrid.AddRow(copyOption);
        layoutGrid.AddRow(infoBox);
        titleLabel.AddChild(layoutGrid);
        source.AddItems(new INamedObject[] { titleLabel, layout });
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        normalXInput.AddValueChanged(OnPlaneInputChanged);
        normalYInput.AddValueChanged(OnPlaneInputChanged);
        normalZInput.AddValueChanged(OnPlaneInputChanged);
        directionGroup.SelectionChanged += OnPlaneInputChanged;
        copyOption.AddSelectionChanged(OnCopyOptionChanged);
        keepActiveOption.AddSelectionChanged(OnKeepActiveChanged);
    }

    private void OnKeepActiveChanged(object sender, EventArgs e)
    {
        if (selectionTool != null)
        {
            selectionTool.SetKeepActive(keepActiveOption.GetValue());
        }
    }

    private void OnCopyOptionChanged(object sender, EventArgs e)
    {
        if (isLoaded)
        {
            return;
        }
        RefreshState();
    }

    private void OnCommit(CommitEvent message)
    {
        RefreshState();
    }

    private void OnPlaneInputChanged(object sender, EventArgs e)
    {
        if (isLoaded)
        {
            return;
        }
        // Outside RefreshState, the tool receives the new normal before the panel refreshes.
        selectionTool.UpdateSelection(default(Vector32?), GetPlaneNormal());
        RefreshState();
    }

    private bool HasPinnedView()
    {
        // A view counts as selected only when it exists and is pinned. This check gates both the
        // preview and the commit.
        return ActiveView != null && ActiveView.GetIsPinned();
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
        // The canvas's titleBanner circle defines the mirror plane; without it, or without a model
        // on it, nothing is copied.
        SupportCircle circle = AppBootstrap.GetMainForm().Canvas.titleBanner;
        if (circle == null || circle.Model == null)
        {
            return;
        }
        if (!HasPinnedView())
        {
            return;
        }
        // The reflection plane passes through the circle's centre in world space and uses its
        // transformed normal. This is the same transform that RefreshState uses for the preview.
        Matrix42 transform = Matrix42.CreateReflection(circle.GetWorldVertexAt(circle.Center), circle.GetTransformedVertex(circle.Normal));
        SelectionHelper.ShowBusy();
        // The copies go into a new scene item group, which is recorded on the active document as
        // one action.
        SceneItemGroup group = new SceneItemGroup(ActiveView, null, null, null, false);
        ActiveView?.CopySelection(ref transform, copyOption.GetValue(), group.Solids, group.Edges, group.Notes);
        PrintSession.ActiveDocument.RecordAction(group, false);
        // After the copy, the source part's layer 0 is hidden, the tool's selection is reset and
        // ActiveView is dropped, so the panel returns to its no-selection state.
        ActiveView?.HideForLayer(0u);
        selectionTool.ResetSelectionState();
        ClearActiveView();
        PrintSession.History.RecalculateCenter();
        SelectionHelper.HideBusy();
        MessageBus.GetInstance().Publish(new ToggleOptions(true, false, false, true, false, true));
    }

    private void OnSelectionChanged(SelectionChangedMessage message)
    {
        RefreshState();
    }

    protected override void RefreshPanel() => RefreshState();
    private void RefreshState()
    {
        bool hasSelection = HasPinnedView();
        SelectionHelper.InvokeOnMain(() =>
        {
            isLoaded = true;
            if (hasSelection)
            {
                infoBox.SetTitle(StringPool.GetString(313611788) + ResourceStrings.ResourceString313708461());
            }
            else
            {
                infoBox.SetTitle(ResourceStrings.LocalizedString0012());
            }
            normalXInput.SetIsVisible(directionGroup.GetSelectedEnum() == PlaneDirection.Custom);
            normalYInput.SetIsVisible(directionGroup.GetSelectedEnum() == PlaneDirection.Custom);
            normalZInput.SetIsVisible(directionGroup.GetSelectedEnum() == PlaneDirection.Custom);
            // ClearTransient(false) removes the previous preview before a new one is drawn;
            // Dispose calls it with true.
            AppBootstrap.GetMainForm().Canvas.ClearTransient(false);
            if (AppBootstrap.GetMainForm().Canvas.titleBanner != null & hasSelection)
            {
                SupportCircle circle = AppBootstrap.GetMainForm().Canvas.titleBanner;
                // With both a plane and a pinned selection, the secondary control is shown and the
                // mirrored copy is written into the canvas preview collections rather than into
                // the document.
                secondaryControl.SetIsVisible(true);
                caption.SetTitle(string.Empty);
                Matrix42 transform = Matrix42.CreateReflection(circle.GetWorldVertexAt(circle.Center), circle.GetTransformedVertex(circle.Normal));
                ActiveView?.CopySelection(ref transform, copyOption.GetValue(), AppBootstrap.GetMainForm().Canvas.previewVisuals, AppBootstrap.GetMainForm().Canvas.previewTexts, AppBootstrap.GetMainForm().Canvas.previewElements);
            }
            else
            {
                secondaryControl.SetIsVisible(false);
                // The caption depends on what is missing: GetText268 when there is no plane,
                // otherwise LocalizedString0012 when nothing is selected, which is the same text
                // the info box shows.
                if (AppBootstrap.GetMainForm().Canvas.titleBanner == null)
                {
                    caption.SetTitle(ResourceStrings.GetText268());
                }
                else if (!hasSelection)
                {
                    caption.SetTitle(ResourceStrings.LocalizedString0012());
                }
            }
            isLoaded = false;
            MessageBus.GetInstance().Publish(new ToggleOptions());
        });
    }

    private void OnSegmentData(SupportSegmentData data)
    {
        // New segment data first deselects everything. An ActiveView on a model other than
        // data.model is then cleared, while one on the same model is kept.
        ToolbarCommands.DeselectAll.RaiseChanged(EventArgs.Empty);
        if (ActiveView != null && !ReferenceEquals(ActiveView.GetModel(), data.model))
        {
            ClearActiveView();
        }
        RefreshState();
    }

    private void OnLinkedEditRequest(LinkedEditRequest request)
    {
        // The request toggles the part at request.Index: an existing selection there is hidden,
        // otherwise it is shown. The part then becomes ActiveView.
        if (request.Part.IsAnySelected(request.Index))
        {
            request.Part.HideForLayer(request.Index);
        }
        else
        {
            request.Part.ShowForLayer(request.Index);
        }
        ActiveView = request.Part;
        RefreshState();
    }

    private Vector32 GetPlaneNormal()
    {
        PlaneDirection direction = directionGroup.GetSelectedEnum();
        // UnitX is the fallback for PlaneDirection.X and for any value not matched below; Z maps
        // to Up and Y maps to Front.
        Vector32 normal = Vector32.UnitX;
        if (direction == PlaneDirection.Z)
        {
            normal = Vector32.Up;
        }
        if (direction == PlaneDirection.Y)
        {
            normal = Vector32.Front;
        }
        if (direction == PlaneDirection.Custom)
        {
            // The custom normal is built from the three inputs and passed through Normalized before it
            // is used.
            normal = new Vector32(normalXInput.GetValue(), normalYInput.GetValue(), normalZInput.GetValue()).Normalized();
        }
        // For custom inputs (1, 1, 0), the result is about (0.707, 0.707, 0), while the starting
        // values (0, 0, 1) come back unchanged.
        return normal;
    }

    private void ClearActiveView()
    {
        // The method acts only when a view is set: it hides that view's layer 0 before dropping
        // the reference, so a second call does nothing.
        if (ActiveView != null)
        {
            ActiveView.HideForLayer(0u);
            ActiveView = null;
        }
    }

    public override void Dispose()
    {
        base.Dispose();
        // Disposal clears the pinned view and all transient canvas output, then publishes
        // ToggleOptions.
        ClearActiveView();
        AppBootstrap.GetMainForm().Canvas.ClearTransient(true);
        MessageBus.GetInstance().Publish(new ToggleOptions());
    }

    protected override void OnActiveChanged(bool active)
    {
        base.OnActiveChanged(active);
        titleLabel.SetIsVisible(active);
    }
}
