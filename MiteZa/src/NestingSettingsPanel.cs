using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

/// <summary>
/// Nesting panel with two parts: a settings tab and, with nest areas enabled, an areas tab. The
/// areas tab edits the current machine's nest areas. The secondary control either starts a
/// background nesting run through ToolbarCommands.Nesting.StartNesting or, while one is running,
/// cancels it.
/// </summary>
internal sealed class NestingSettingsPanel : ProgressDialogBase
{
    /// <summary>
    /// Fixed at construction. It picks which path SyncAreas takes, turns RefreshAreaList into a
    /// no-op when false, and decides whether the areas tab is added to the scene.
    /// </summary>
    private bool nestAreasEnabled;
    private GridLayout settingsGrid;
    private NumericInput marginInput;
    private NumericInput areaMarginInput;
    private IPreviewItem useCustomAnglesCheck;
    private IPreviewItem overlapBasePlatesCheck;
    private IPreviewItem partInPartCheck;
    private IPreviewItem nestAroundHolesCheck;
    private EnumSelector<MiteZa.fsettings.NestAlgoritm> algorithmSelector;
    private EnumSelector<MiteZa.fsettings.NestOrigin> originSelector;
    private EnumSelector<MiteZa.fsettings.NestingPartOrder> partOrderSelector;
    private NumericInput rotationsInput;
    private TextBox2 customAnglesBox;
    private GridLayout angleGrid;
    /// <summary>
    /// True only while UpdateSelection writes the selected area into the editor fields, so
    /// ApplyAreaEdits ignores any change events those writes raise.
    /// </summary>
    private bool isUpdating;
    private IScene scene;
    private Label2 areaTitleLabel;
    private GridLayout areaGrid;
    private TextBox2 areaNameBox;
    private ColorField areaColorField;
    private IPreviewItem areaEnabledCheck;
    private TextBox2 xCoordinatesBox;
    private TextBox2 yCoordinatesBox;
    private IFileEntry applyButton;
    /// <summary>
    /// Holds one item per area in the machine's nestareas list; GetResults is the current
    /// selection, which the editor, delete and toggle code act on.
    /// </summary>
    private IRenderJob<MiteZa.fsettings.public_objects.NestArea> areaList;
    private IFileEntry addRedAreaButton;
    private IFileEntry addFromPartsButton;
    private IFileEntry addFromSelectionButton;
    private IFileEntry deleteButton;
    /// <summary>
    /// Filled by TryParseAngles and handed to the nesting settings as CustomRotationAngles.
    /// </summary>
    private List<float> customAngles;
    /// <summary>
    /// Picked at random each time a picking tool starts; the preview lines and the area created
    /// from the picked points both use it.
    /// </summary>
    protected SkiaSharp.SKColor highlightColor;

    /// <summary>
    /// nestAreas is the command's ShouldUseEldera: only then can the machine's own nest areas be
    /// listed and edited; otherwise the plate shrunk by the area margin is the one area (SyncAreas).
    /// </summary>
    public NestingSettingsPanel(Document document, bool nestAreas)
        : base(document, ResourceStrings.ResourceText223(), typeof(PanelGridLayer))
    {
        nestAreasEnabled = nestAreas;
        customAngles = [];
        Initialize();
        // All three subscriptions use this instance's id, so selection, area-list and single-area
        // changes each lead to UpdateControls and/or RefreshAreaList.
        MessageBus.GetInstance().Subscribe<SelectionChangedMessage>(OnSelectionChanged, GetInstanceId());
        MessageBus.GetInstance().Subscribe<AreasChangedArgs>(OnAreasChanged, GetInstanceId());
        MessageBus.GetInstance().Subscribe<NestAreaChangedMessage>(OnNestAreaChanged, GetInstanceId());
        // UpdateControls syncs the areas first, which gives the machine its area list.
        RefreshPanel();
        RefreshAreaList();
    }

    /// <summary>
    /// Inputs start at NestingSettings' defaults and take its attribute ranges; the area margin
    /// runs from 0 (the margin StartNesting gives its default area) up to the margin's maximum.
    /// The settings tab carries the nesting command's name. The areas tab (list, add/delete
    /// buttons and the editor of the one selected area) is added only with nest areas enabled.
    /// Add buttons carry the names of the picking tools they start; the red-area button shows the
    /// red dot the list draws for it, delete the Delete Selection command's icon.
    /// </summary>
    protected override void CreateControls()
    {
        // The built-in NestingSettings defaults below are what the controls show at first; the
        // margin and rotation ranges come from attributes on the matching NestingSettings
        // properties.
        InitializeControls(true);
        NestingSettings defaults = new NestingSettings();
        FloatOption marginOption = (FloatOption)Attribute.GetCustomAttribute(typeof(NestingSettings).GetProperty(nameof(NestingSettings.Margin)), typeof(FloatOption));
        IntRangeAttribute rotationsOption = (IntRangeAttribute)Attribute.GetCustomAttribute(typeof(NestingSettings).GetProperty(nameof(NestingSettings.NrOfRotationsToTry)), typeof(IntRangeAttribute));
        scene = AppBootstrap.ViewRegistry.CreateScene();
        settingsGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem();
        angleGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem();
        algorithmSelector = AppBootstrap.ViewRegistry.CreateEnumItem<MiteZa.fsettings.NestAlgoritm>(nameof(algorithmSelector), string.Empty);
        // Maps the two booleans to one choice: IrregularShapeNesting false gives Rectangular, true
        // with ConvexShapesOnly gives Convex, otherwise Irregular; OnSecondaryChanged maps the
        // choice back the same way.
        algorithmSelector.SetValue(defaults.IrregularShapeNesting ? (defaults.ConvexShapesOnly ? MiteZa.fsettings.NestAlgoritm.Convex : MiteZa.fsettings.NestAlgoritm.Irregular) : MiteZa.fsettings.NestAlgoritm.Rectangular);
        originSelector = AppBootstrap.ViewRegistry.CreateEnumItem<MiteZa.fsettings.NestOrigin>(nameof(NestingSettings.Origin), string.Empty);
        originSelector.SetValue(defaults.Origin);
        partOrderSelector = AppBootstrap.ViewRegistry.CreateEnumItem<MiteZa.fsettings.NestingPartOrder>(nameof(NestingSettings.PartOrder), string.Empty);
        partOrderSelector.SetValue(defaults.PartOrder);
        marginInput = AppBootstrap.ViewRegistry.CreateBoxItem(nameof(NestingSettings.Margin), defaults.Margin, marginOption.MinValue, marginOption.MaxValue, marginOption.StepValue, marginOption.Unit, string.Empty);
        areaMarginInput = AppBootstrap.ViewRegistry.CreateBoxItem(nameof(areaMarginInput), 0f, 0f, marginOption.MaxValue, marginOption.StepValue, marginOption.Unit, string.Empty);
        rotationsInput = AppBootstrap.ViewRegistry.CreateBoxItem(nameof(NestingSettings.NrOfRotationsToTry), defaults.NrOfRotationsToTry, rotationsOption.MinValue, rotationsOption.MaxValue, rotationsOption.StepValue, rotationsOption.Unit, string.Empty);
        useCustomAnglesCheck = AppBootstrap.ViewRegistry.CreatePreviewItem(nameof(NestingSettings.UseCustomAngles), string.Empty, defaults.UseCustomAngles, string.Empty);
        // Joined with commas, the same separator TryParseAngles splits on, so the default text
        // parses back into the same list.
        customAnglesBox = AppBootstrap.ViewRegistry.CreateTextItem(nameof(NestingSettings.CustomRotationAngles), string.Join(",", defaults.CustomRotationAngles));
        overlapBasePlatesCheck = AppBootstrap.ViewRegistry.CreatePreviewItem(nameof(NestingSettings.OverlapBasePlates), string.Empty, defaults.OverlapBasePlates, string.Empty);
        partInPartCheck = AppBootstrap.ViewRegistry.CreatePreviewItem(nameof(NestingSettings.PlacePartInPart), string.Empty, defaults.PlacePartInPart, string.Empty);
        nestAroundHolesCheck = AppBootstrap.ViewRegistry.CreatePreviewItem(nameof(NestingSettings.NestAroundHolesInPlatform), string.Empty, defaults.NestAroundHolesInPlatform, string.Empty);
        // The rotation count, custom-angle check and angle text share a nested grid that sits as
        // one row of the settings grid.
        angleGrid.AddColumns(100f);
        angleGrid.AddRow(rotationsInput);
        angleGrid.AddRow(useCustomAnglesCheck);
        angleGrid.AddRow(customAnglesBox);
        settingsGrid.AddColumns(100f);
        settingsGrid.AddRow(algorithmSelector);
        settingsGrid.AddRow(originSelector);
        settingsGrid.AddRow(partOrderSelector);
        settingsGrid.AddRow(marginInput);
        settingsGrid.AddRow(areaMarginInput);
        settingsGrid.AddRow(angleGrid);
        settingsGrid.AddRow(partInPartCheck);
        settingsGrid.AddRow(nestAroundHolesCheck);
        settingsGrid.AddRow(overlapBasePlatesCheck);
        scene.AddLinkedObject(nameof(settingsGrid), ResourceStrings.ResourceText223(), settingsGrid, true, null);

        areaList = AppBootstrap.ViewRegistry.CreateRenderJob<MiteZa.fsettings.public_objects.NestArea>(30);
        addRedAreaButton = AppBootstrap.ViewRegistry.CreateFileEntry(null, string.Empty, SkiaHelpers.CreateCircleIcon(SkiaSharp.SKColors.Red, 18, 18, false), null);
        addFromPartsButton = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.GetText040(), null, null);
        addFromSelectionButton = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.GetText041(), null, null);
        deleteButton = AppBootstrap.ViewRegistry.CreateFileEntry(null, string.Empty, ToolbarCommands.DeleteSelection.CreateThumbnail(null), ToolbarCommands.DeleteSelection.GetToolName());
        areaTitleLabel = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.ResourceString185());
        areaGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem();
        areaNameBox = AppBootstrap.ViewRegistry.CreateTextItem(nameof(areaNameBox), string.Empty);
        areaColorField = AppBootstrap.ViewRegistry.CreateColorItem(nameof(areaColorField), SkiaSharp.SKColors.Gray, false);
        areaEnabledCheck = AppBootstrap.ViewRegistry.CreatePreviewItem(nameof(areaEnabledCheck), string.Empty, false, string.Empty);
        xCoordinatesBox = AppBootstrap.ViewRegistry.CreateTextItem(nameof(xCoordinatesBox), string.Empty);
        yCoordinatesBox = AppBootstrap.ViewRegistry.CreateTextItem(nameof(yCoordinatesBox), string.Empty);
        applyButton = AppBootstrap.ViewRegistry.CreateFileEntry(null, string.Empty, null, null);
        areaGrid.AddColumns(100f);
        areaGrid.AddRow(areaNameBox);
        areaGrid.AddRow(areaColorField);
        areaGrid.AddRow(areaEnabledCheck);
        areaGrid.AddRow(xCoordinatesBox);
        areaGrid.AddRow(yCoordinatesBox);
        areaGrid.AddRow(applyButton);
        // The area editor grid is a child of the title label, so hiding the label in
        // UpdateSelection hides the whole editor.
        areaTitleLabel.AddChild(areaGrid);
        // Area controls are created even when nest areas are off, so the handlers wired in
        // OnInitialized always have non-null controls; only their placement in the scene depends
        // on the flag.
        if (nestAreasEnabled)
        {
            GridLayout areasLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem();
            // Four equal columns let the four add/delete buttons share one row under the list.
            areasLayout.AddColumns(25f, 25f, 25f, 25f);
            areasLayout.AddRow(areaList);
            areasLayout.AddRow(addRedAreaButton, addFromPartsButton, addFromSelectionButton, deleteButton);
            areasLayout.AddRow(areaTitleLabel);
            scene.AddLinkedObject(nameof(areaGrid), ResourceStrings.ResourceString185(), areasLayout, true, null);
        }

        source.AddItems(new INamedObject[] { scene, layout });
    }

    protected override void OnInitialized()
    {
        areaMarginInput.AddValueChanged(OnAreaMarginChanged);
        useCustomAnglesCheck.AddSelectionChanged(OnCustomAnglesToggled);
        algorithmSelector.AddSelectionListener((a, d) => UpdateControls());
        // A non-null item from the list goes to ShowAreaInfo, which only asks the top view to
        // redraw.
        areaList.AddProgressChanged((a, d) =>
        {
            if (a == null) return;
            ShowAreaInfo((MiteZa.fsettings.public_objects.NestArea)a);
        });
        // When the list reports finished, the selection is re-read so the editor, the delete
        // button and the areas' Selected flags follow it.
        areaList.AddFinished(OnAreaSelectionChanged);
        deleteButton.AddNameChanged(OnDeleteClicked);
        addFromSelectionButton.AddNameChanged(OnAddFromSelectionClicked);
        addFromPartsButton.AddNameChanged(OnAddFromPartsClicked);
        addRedAreaButton.AddNameChanged(OnAddRedAreaClicked);
        applyButton.AddNameChanged(OnApplyClicked);
    }

    private void OnSettingChanged(object? a, EventArgs d)
    {
        UpdateControls();
    }

    /// <summary>
    /// Null or empty text returns true and leaves customAngles untouched. Otherwise the list is
    /// replaced and each comma piece is parsed with the current culture. Example: "0, 90,180" gives
    /// [0, 90, 180], since default float parsing allows surrounding spaces. One bad piece returns
    /// false and leaves the pieces before it in the list.
    /// </summary>
    public bool TryParseAngles(string? a)
    {
        if (string.IsNullOrEmpty(a))
            return true;
        var array = a.Split(',');
        customAngles = [];
        foreach (var text in array)
            if (!float.TryParse(text, out var num))
                return false;
            else
                customAngles.Add(num);

        return true;
    }

    protected override void OnSecondaryChanged(object? a, EventArgs d)
    {
        // Cleared first so that empty angle text, which TryParseAngles does not touch, yields an
        // empty angle list rather than the previous one.
        customAngles.Clear();
        if (!TryParseAngles(customAnglesBox.GetTitle()))
        {
            AppBootstrap.GetLogger().ShowMessage(
                ResourceStrings.ResourceString224() + StringPool.GetString(313761014) + customAnglesBox.GetTitle());
            return;
        }

        // The factory list read here is rebuilt by SyncAreas on every UpdateControls; it is empty
        // when every machine area is disabled.
        if (PrintSession.GetNestAreas() == null || PrintSession.GetNestAreas().Count == 0)
        {
            AppBootstrap.GetLogger().ShowMessage(ResourceStrings.ResourceText270() + StringPool.GetString(313760837) +
                                                 ResourceStrings.ResourceText225());
            return;
        }

        if (!isRunning)
        {
            var num = (int)rotationsInput.GetValue();
            // With custom angles the explicit list is used, so the rotation count is forced to 1;
            // for example, 8 rotations with the check on sends 1.
            if (useCustomAnglesCheck.GetValue()) num = 1;
            var settings = new NestingSettings
            {
                UseCustomAngles = useCustomAnglesCheck.GetValue(),
                NrOfRotationsToTry = num,
                Origin = originSelector.GetSelected(),
                Margin = marginInput.GetValue(),
                OverlapBasePlates = overlapBasePlatesCheck.GetValue()
            };
            // Each session area is converted to its point form before it goes into the settings.
            foreach (var area in PrintSession.GetNestAreas()) settings.NestAreas.Add(NestAreaFactory.ToPoints(area));

            // Reverses the mapping used when the selector was set up: Rectangular turns irregular
            // nesting off, and Convex alone turns convex-only on.
            settings.IrregularShapeNesting = algorithmSelector.GetSelected() != MiteZa.fsettings.NestAlgoritm.Rectangular;
            settings.ConvexShapesOnly = algorithmSelector.GetSelected() == MiteZa.fsettings.NestAlgoritm.Convex;
            settings.PartOrder = partOrderSelector.GetSelected();
            settings.PlacePartInPart = partInPartCheck.GetValue();
            settings.CustomRotationAngles = customAngles;
            settings.NestAroundHolesInPlatform = nestAroundHolesCheck.GetValue();
            // Visible models and linked copies take precedence; only when none are visible are all
            // enabled ones nested. CountParts makes the same visible-first choice for the number
            // shown on the button.
            if (PrintSession.CountVisibleLinkedCopies() + PrintSession.CountVisibleModels() > 0)
            {
                settings.selectedObjects = PrintSession.GetVisibleModels();
                settings.linkedCopies = PrintSession.GetVisibleLinkedCopies();
            }
            else
            {
                settings.selectedObjects = PrintSession.GetEnabledModels().ToList();
                settings.linkedCopies = PrintSession.GetEnabledLinkedCopies().ToList();
            }

            // The running state is shown before starting; if StartNesting does not report
            // background work, FinishWithMessage returns the panel to idle at once, and otherwise
            // OnNestingFinished does it later.
            ShowRunningState();
            if (ToolbarCommands.Nesting.StartNesting(ReportProgress, OnNestingFinished, settings, false) !=
                CommandResult.BackgroundWorkStarted)
                FinishWithMessage(null);
        }
        else
        {
            CancelCurrentTask();
        }
    }

    private void OnNestingFinished(bool a, string d)
    {
        // The finish callback is marshalled to the main thread before it touches the overlay and
        // the panel.
        SelectionHelper.InvokeOnMain(delegate
        {
            PrintSession.GetActiveOverlay().WriteLine(d);
            // Emptying the factory list here is safe because the next UpdateControls refills it
            // through SyncAreas.
            NestAreaFactory.ClearNestAreas();
            base.FinishWithMessage(null);
        });
    }

    private void OnSelectionChanged(SelectionChangedMessage a)
    {
        UpdateControls();
    }

    private void OnAreasChanged(AreasChangedArgs a)
    {
        UpdateControls();
        RefreshAreaList();
    }

    /// <summary>
    /// Returns the visible count when it is above zero, else counts enabled models of kind Normal
    /// plus enabled linked copies. Example: nothing visible, 3 enabled models of which 2 are
    /// Normal, and 1 linked copy gives 3.
    /// </summary>
    public int CountParts()
    {
        var num = PrintSession.CountVisibleModels() + PrintSession.CountVisibleLinkedCopies();
        if (num > 0) return num;
        return PrintSession.GetEnabledModels().Count(a => a.GetMode() == ObjectKind.Normal) +
               PrintSession.GetEnabledLinkedCopies().Count;
    }

    protected void SyncAreas()
    {
        // Without nest areas, the factory holds one default area built from the machine and the
        // current area margin, so a margin change reshapes it on the next UpdateControls.
        if (!nestAreasEnabled)
        {
            NestAreaFactory.SetNestAreas(NestAreaFactory.CreateDefaultNestArea(PrintSession.GetCurrentMachine(),
                areaMarginInput.GetValue()));
            return;
        }

        // Makes sure the machine always has a list with at least one area. The default area added
        // here stays in the machine's own list.
        if (PrintSession.GetCurrentMachine().nestareas == null) PrintSession.GetCurrentMachine().nestareas = [];
        if (PrintSession.GetCurrentMachine().nestareas!.Count == 0)
            PrintSession.GetCurrentMachine().nestareas!.Add(
                NestAreaFactory.CreateDefaultNestArea(PrintSession.GetCurrentMachine(), areaMarginInput.GetValue()));
        // Rebuilds the factory list from enabled machine areas only; areas A (enabled) and B
        // (disabled) leave just A for nesting.
        NestAreaFactory.ClearNestAreas();
        foreach (var area in PrintSession.GetCurrentMachine().nestareas!.Where(a => a.NaEnabled))
            NestAreaFactory.AddToNestAreas(area);
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, false, false, true, false, true));
    }

    protected void RefreshAreaList()
    {
        if (!nestAreasEnabled) return;
        areaList.ClearItems();
        // Lists every machine area, enabled or not, with a dot in its NaColor and the enabled flag
        // as text; UpdateSelection then brings the editor in line with the rebuilt list.
        foreach (var area in PrintSession.GetCurrentMachine().nestareas)
        {
            var icon = SkiaHelpers.CreateCircleIcon(SkiaHelpers.ParseColor(area.NaColor), 18, 18, false);
            areaList.AddItem(area, icon, area.NaName, new[] { area.NaEnabled.ToString() });
        }

        UpdateSelection();
    }

    protected void UpdateSelection()
    {
        // Shown only when at least one area is selected but not all, so deleting can never empty
        // the list; with 3 areas, selecting all 3 hides it.
        deleteButton.SetIsVisible(areaList.GetResults().Count > 0 &&
                                  areaList.GetResults().Count < PrintSession.GetCurrentMachine().nestareas.Count);
        // Copies the list selection onto each area's Selected flag.
        foreach (var area in PrintSession.GetCurrentMachine().nestareas)
            area.Selected = areaList.GetResults().Contains(area);
        MessageBus.GetInstance()
            .Publish<ToggleOptions>(new ToggleOptions(true, false, false, true, false, true));
        // Guards ApplyAreaEdits against the field writes below.
        isUpdating = true;
        // Only a single selection is editable; any other count hides the editor and resets its
        // fields.
        if (areaList.GetResults().Count == 1)
        {
            areaTitleLabel.SetIsVisible(true);
            areaNameBox.SetTitle(areaList.GetResults()[0].NaName);
            areaTitleLabel.SetTitle(ResourceStrings.ResourceString185() + StringPool.GetString(313760837) +
                                    areaNameBox.GetTitle());
            areaEnabledCheck.SetIsSelected(areaList.GetResults()[0].NaEnabled);
            areaColorField.SetTag2(areaList.GetResults()[0].NaColor);
            // Coordinates are written with the invariant culture, so the invariant parsing in
            // ValidateCoordinates and ApplyAreaEdits, which split on ';', reads them back.
            xCoordinatesBox.SetTitle(string.Join(StringPool.GetString(313754504),
                areaList.GetResults()[0].XCoordinates.Select(a => a.ToString(CultureInfo.InvariantCulture))));
            yCoordinatesBox.SetTitle(string.Join(StringPool.GetString(313754504),
                areaList.GetResults()[0].YCoordinates.Select(a => a.ToString(CultureInfo.InvariantCulture))));
        }
        else
        {
            areaTitleLabel.SetTitle(ResourceStrings.ResourceString185());
            areaTitleLabel.SetIsVisible(false);
            areaNameBox.SetTitle(ResourceStrings.ResourceString313703934());
            areaEnabledCheck.SetIsSelected(false);
            areaColorField.SetColor(SkiaSharp.SKColors.Gray);
            xCoordinatesBox.SetTitle(string.Empty);
            yCoordinatesBox.SetTitle(string.Empty);
        }

        isUpdating = false;
    }

    protected void ApplyAreaEdits()
    {
        // Ignored while UpdateSelection is filling the fields, and when the selection is not
        // exactly one area.
        if (isUpdating) return;
        if (areaList.GetResults().Count == 1)
        {
            // All text is checked before anything changes, so an invalid entry leaves the area as
            // it was and only shows the message.
            var text = ValidateCoordinates();
            if (!string.IsNullOrEmpty(text))
            {
                AppBootstrap.GetLogger().ShowMessage(text);
                return;
            }

            // The index is taken before RefreshAreaList rebuilds the items, so the list can return
            // to this area's page afterwards.
            var index = PrintSession.GetCurrentMachine().nestareas.IndexOf(areaList.GetResults()[0]);
            areaList.GetResults()[0].NaName = areaNameBox.GetTitle();
            areaList.GetResults()[0].NaEnabled = areaEnabledCheck.GetValue();
            areaList.GetResults()[0].NaColor = areaColorField.GetTag2().ToString();
            // Both coordinate lists are replaced, not appended to. Example: "0;100;100;0" gives
            // [0, 100, 100, 0].
            areaList.GetResults()[0].XCoordinates = [];
            areaList.GetResults()[0].YCoordinates = [];
            var num = 0f;
            foreach (var text2 in xCoordinatesBox.GetTitle().Split(';'))
                if (float.TryParse(text2, NumberStyles.Float, CultureInfo.InvariantCulture, out num))
                    areaList.GetResults()[0].XCoordinates.Add(num);

            foreach (var text3 in yCoordinatesBox.GetTitle().Split(';'))
                if (float.TryParse(text3, NumberStyles.Float, CultureInfo.InvariantCulture, out num))
                    areaList.GetResults()[0].YCoordinates.Add(num);

            RefreshAreaList();
            UpdateControls();
            areaList.SetPageIndex(index);
        }
    }

    /// <summary>
    /// Returns an empty string when the text is valid, otherwise the first error message. Each box
    /// is split on ';' and every piece must parse with the invariant culture; an empty piece fails,
    /// so "10;20;" is rejected.
    /// </summary>
    public string ValidateCoordinates()
    {
        var num = 0;
        var num3 = 0;
        var array = xCoordinatesBox.GetTitle().Split(';');
        var num2 = 0f;
        foreach (var text in array)
        {
            if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out num2))
                return StringPool.GetString(313610454);
            num++;
        }

        array = yCoordinatesBox.GetTitle().Split(';');
        foreach (var text2 in array)
        {
            if (!float.TryParse(text2, NumberStyles.Float, CultureInfo.InvariantCulture, out num2))
                return StringPool.GetString(313610412);
            num3++;
        }

        // The counts must match and be at least three. Example: x "0;10;10" with y "0;0;10" gives
        // 3 and 3, which passes.
        if (num != num3) return StringPool.GetString(313610370);
        if (num < 3 || num3 < 3) return StringPool.GetString(313610585);
        return string.Empty;
    }

    protected void DeleteSelectedAreas()
    {
        if (!AppBootstrap.GetLogger().Confirm(ResourceStrings.GetText120(), ResourceStrings.GetText119())) return;
        // One NestAreaItemCommand per selected area, bundled so the document executes them in one
        // call; nothing runs if the selection is empty.
        var composite = new CompositeNode();
        foreach (var area in areaList.GetResults())
        {
            var command = new NestAreaItemCommand(area, PrintSession.GetCurrentMachine());
            composite.Add(command);
        }

        if (composite.HasChildren()) PrintSession.ActiveDocument.Execute(composite, false);
    }

    protected void ShowAreaInfo(MiteZa.fsettings.public_objects.NestArea a)
    {
        // The area argument is not read; only a top-view redraw is requested.
        ToolbarCommands.TopView.RaiseChanged();
    }

    protected void AddAreaFromSelection()
    {
        // CreateBoundingArea runs when picking completes and CancelEditing when it is cancelled.
        // CreateBoundingArea reads the first two picked points.
        var aboutDialog = new ToolbarCommand(ResourceStrings.GetText041(), CreateBoundingArea, CancelEditing, true, 2);
        highlightColor = SkiaHelpers.RandomDarkColor();
        // Adds the rectangle preview to the tool's message handler, so it draws alongside what the
        // tool already draws.
        aboutDialog.SetOnMessage(aboutDialog.GetOnMessage() + DrawRectanglePreview);
        PrintSession.SetActiveTool(aboutDialog, false);
        // Hides this panel's scene while the tool is picking; both the create and cancel paths
        // show it again.
        OnActiveChanged(false);
    }

    public void CreateBoundingArea()
    {
        // The two picked points are opposite corners. The other two corners take one X and one Y
        // from each point, with the first point's Z.
        var vertex = AppBootstrap.GetMainForm().Viewer.PointPicker.Points[0].anchor;
        var vertex2 = AppBootstrap.GetMainForm().Viewer.PointPicker.Points[1].anchor;
        var vertex3 = new Vector32(vertex2.X, vertex.Y, vertex.Z);
        var vertex4 = new Vector32(vertex.X, vertex2.Y, vertex.Z);
        // The order corner, (x2,y1), opposite corner, (x1,y2) walks the rectangle's edge. Example:
        // (0,0) and (10,5) give (0,0),(10,0),(10,5),(0,5), which is counterclockwise and is kept.
        var list = new List<Vector2>
        {
            vertex.ToVector2(),
            vertex3.ToVector2(),
            vertex2.ToVector2(),
            vertex4.ToVector2()
        };
        // Reversed when needed so every area built from picked points is stored counterclockwise.
        if (!GeometryHelpers.IsCounterClockwise(list)) list.Reverse();
        var area = NestAreaFactory.CreateNestAreaFromPoints(ResourceStrings.ResourceString313701479(), true, list);
        area.NaColor = SkiaHelpers.ToHexString(highlightColor);
        PrintSession.ActiveDocument.Execute(new NestAreaBinding(area, PrintSession.GetCurrentMachine()), false);
        PrintSession.ResetActiveTool();
        OnActiveChanged(true);
    }

    public void AddRedArea()
    {
        // The same default area SyncAreas creates, made red to match the button's dot and added
        // through a NestAreaBinding on the document.
        var area = NestAreaFactory.CreateDefaultNestArea(PrintSession.GetCurrentMachine(), areaMarginInput.GetValue());
        area.NaColor = SkiaHelpers.ToHexString(SkiaSharp.SKColors.Red);
        PrintSession.ActiveDocument.Execute(new NestAreaBinding(area, PrintSession.GetCurrentMachine()), false);
    }

    public void CreateAreaFromAllParts()
    {
        // Every picked point becomes a polygon vertex in pick order, then gets the same
        // counterclockwise check as the rectangle.
        var list = AppBootstrap.GetMainForm().Viewer.PointPicker.Points.Select(a => a.anchor.ToVector2()).ToList();
        if (!GeometryHelpers.IsCounterClockwise(list)) list.Reverse();
        var area = NestAreaFactory.CreateNestAreaFromPoints(ResourceStrings.ResourceString313704392(), true, list);
        area.NaColor = SkiaHelpers.ToHexString(highlightColor);
        PrintSession.ActiveDocument.Execute(new NestAreaBinding(area, PrintSession.GetCurrentMachine()), false);
        PrintSession.ResetActiveTool();
        OnActiveChanged(true);
    }

    public void CancelEditing()
    {
        // Restores the viewer's screen types and shows the panel again after a cancelled pick.
        AppBootstrap.GetMainForm().Viewer.RegisterScreenTypes();
        OnActiveChanged(true);
        MessageBus.GetInstance()
            .Publish<ToggleOptions>(new ToggleOptions(true, false, false, true, false, true));
    }

    protected void AddAreaFromParts()
    {
        // Same flow as AddAreaFromSelection, but CreateAreaFromAllParts turns every picked point
        // into the polygon and the preview draws the open polygon.
        var aboutDialog = new ToolbarCommand(ResourceStrings.GetText040(), CreateAreaFromAllParts, CancelEditing, true, 0);
        highlightColor = SkiaHelpers.RandomDarkColor();
        aboutDialog.SetOnMessage(aboutDialog.GetOnMessage() + DrawPolygonPreview);
        PrintSession.SetActiveTool(aboutDialog, false);
        OnActiveChanged(false);
    }

    private void OnNestAreaChanged(NestAreaChangedMessage a)
    {
        RefreshAreaList();
        UpdateControls();
    }

    protected void ToggleAreasEnabled()
    {
        // Flips each selected area's enabled flag. SyncAreas then rebuilds the factory list so
        // nesting uses the new set.
        foreach (var area in areaList.GetResults())
            area.NaEnabled = !area.NaEnabled;
        RefreshAreaList();
        SyncAreas();
    }

    protected override void RefreshPanel() => UpdateControls();
    private void UpdateControls()
    {
        // Does nothing while PrintSession has an active overlay.
        if (PrintSession.GetActiveOverlay() != null) return;
        isLoaded = true;
        var num = CountParts();
        // Re-syncing on every refresh keeps the factory areas in step with the machine list and
        // the area margin; this is why the margin's change handler calls UpdateControls.
        SyncAreas();
        // The start control is hidden when CountParts finds no parts, and otherwise shows the
        // count in its title.
        secondaryControl
            .SetIsVisible(num > 0);
        if (num > 0)
            secondaryControl
                .SetTitle(
                    ResourceStrings.LocalizedString2152() + StringPool.GetString(313760837) + num +
                    StringPool.GetString(313760837) +
                    ResourceStrings.ResourceString313727444());
        else
            secondaryControl
                .SetTitle(ResourceStrings.LocalizedString2152());

        originSelector.SetIsVisible(true);
        // Order matters: the custom-angle check copies the rotation input's visibility before the
        // last step resets it. Final result: the rotation count shows whenever custom angles are
        // off; the check shows for non-rectangular algorithms; the angle text shows only with the
        // check on and a non-rectangular algorithm. Example: Rectangular with the check off shows
        // only the rotation count.
        rotationsInput
            .SetIsVisible(algorithmSelector.GetSelected() != MiteZa.fsettings.NestAlgoritm.Rectangular);
        customAnglesBox.SetIsVisible(rotationsInput.GetIsVisible());
        useCustomAnglesCheck
            .SetIsVisible(rotationsInput.GetIsVisible());
        customAnglesBox.SetIsVisible(useCustomAnglesCheck.GetValue() &&
                                     algorithmSelector.GetSelected() !=
                                     MiteZa.fsettings.NestAlgoritm.Rectangular);
        rotationsInput
            .SetIsVisible(!useCustomAnglesCheck
                .GetValue());
        // Part-in-part is offered only for Irregular; nesting around holes for Irregular or
        // Convex.
        partInPartCheck.SetIsVisible(algorithmSelector.GetSelected() ==
                                     MiteZa.fsettings.NestAlgoritm.Irregular);
        nestAroundHolesCheck
            .SetIsVisible(algorithmSelector
                              .GetSelected() !=
                          MiteZa.fsettings.NestAlgoritm.Rectangular);
        isLoaded = false;
        MessageBus.GetInstance()
            .Publish<ToggleOptions>(new ToggleOptions());
    }

    public override void Dispose()
    {
        base.Dispose();
        // Clears the factory areas and saves the application settings when the panel goes away. A
        // save failure is shown as a message instead of being thrown.
        NestAreaFactory.ClearNestAreas();
        try
        {
            SettingsManager.SaveSettings(PrintSession.GetAppSettings(), string.Empty);
        }
        catch (Exception ex)
        {
            AppBootstrap.GetLogger()
                .ShowMessage(
                    ResourceStrings.ResourceString216() + StringPool.GetString(313761014) +
                    ex.Message);
        }

        MessageBus.GetInstance()
            .Publish<ToggleOptions>(new ToggleOptions());
    }

    protected override void OnActiveChanged(bool a)
    {
        base.OnActiveChanged(a);
        // The panel's scene follows the active state, which is how the picking tools hide and
        // restore it.
        scene.SetIsVisible(a);
    }

    private void OnAreaMarginChanged(object? a, EventArgs d)
    {
        UpdateControls();
    }

    private void OnCustomAnglesToggled(object? a, EventArgs d)
    {
        UpdateControls();
    }

    private void OnAreaSelectionChanged(object? a, EventArgs d)
    {
        UpdateSelection();
    }

    private void OnDeleteClicked(object? a, EventArgs d)
    {
        DeleteSelectedAreas();
    }

    private void OnAddFromSelectionClicked(object? a, EventArgs d)
    {
        AddAreaFromSelection();
    }

    private void OnAddFromPartsClicked(object? a, EventArgs d)
    {
        AddAreaFromParts();
    }

    private void OnAddRedAreaClicked(object? a, EventArgs d)
    {
        AddRedArea();
    }

    private void OnApplyClicked(object? a, EventArgs d)
    {
        ApplyAreaEdits();
    }

    private void DrawRectanglePreview(ScheduledEntry a)
    {
        // Draws only once the first corner is picked. The second corner follows the cursor through
        // GeometryMath.RayLineIntersection, and the lines are lifted 0.1 in Z.
        if (AppBootstrap.GetMainForm().Viewer.PointPicker.GetPointCount() == 1)
        {
            var num = 0.1f;
            var vertex = AppBootstrap.GetMainForm().Viewer.PointPicker.Points[0].anchor +
                         new Vector32(0f, 0f, num);
            var vertex2 = GeometryMath.RayLineIntersection(a.Target, Vector32.Up,
                              Vector32.Zero) +
                          new Vector32(0f, 0f, num);
            var vertex3 = new Vector32(vertex2.X, vertex.Y, num);
            var vertex4 = new Vector32(vertex.X, vertex2.Y, num);
            AppBootstrap.GetMainForm().Viewer.DrawLine(vertex, vertex3, highlightColor, 2f);
            AppBootstrap.GetMainForm().Viewer.DrawLine(vertex2, vertex3, highlightColor, 2f);
            AppBootstrap.GetMainForm().Viewer.DrawLine(vertex4, vertex2, highlightColor, 2f);
            AppBootstrap.GetMainForm().Viewer.DrawLine(vertex4, vertex, highlightColor, 2f);
        }
    }

    private void DrawPolygonPreview(ScheduledEntry a)
    {
        // Draws the edges between picked points in order, then from the last point to the cursor.
        // From two points on, it also closes the shape back to the first point. Example: three
        // points give p0-p1, p1-p2, p2-cursor and cursor-p0.
        if (AppBootstrap.GetMainForm().Viewer.PointPicker.GetPointCount() > 0)
        {
            var num = 0.1f;
            for (var i = 0; i < AppBootstrap.GetMainForm().Viewer.PointPicker.GetPointCount() - 1; i++)
            {
                var num2 = i + 1;
                var vertex = AppBootstrap.GetMainForm().Viewer.PointPicker.Points[i].anchor +
                             new Vector32(0f, 0f, num);
                var vertex2 = AppBootstrap.GetMainForm().Viewer.PointPicker.Points[num2].anchor +
                              new Vector32(0f, 0f, num);
                AppBootstrap.GetMainForm().Viewer.DrawLine(vertex, vertex2, highlightColor, 2f);
            }

            var vertex3 = AppBootstrap.GetMainForm().Viewer.PointPicker.Points.Last().anchor +
                          new Vector32(0f, 0f, num);
            var vertex4 = GeometryMath.RayLineIntersection(a.Target, Vector32.Up,
                Vector32.Zero) + new Vector32(0f, 0f, num);
            AppBootstrap.GetMainForm().Viewer.DrawLine(vertex3, vertex4, highlightColor, 2f);
            if (AppBootstrap.GetMainForm().Viewer.PointPicker.GetPointCount() > 1)
            {
                var vertex5 = AppBootstrap.GetMainForm().Viewer.PointPicker.Points.First().anchor +
                              new Vector32(0f, 0f, num);
                AppBootstrap.GetMainForm().Viewer.DrawLine(vertex5, vertex4, highlightColor, 2f);
            }
        }
    }
}
