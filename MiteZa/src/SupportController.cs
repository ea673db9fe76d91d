/*
 * Runs the support command's panel. It builds the controls and keeps them in step with the session
 * through message-bus subscriptions. It also starts, tracks and cancels support builds.
 * LoadProfile moves values from the current support profile in PrintSession into the settings
 * panel and the foot and structure renderers, and SaveProfile writes them back into a profile
 * before each build. A button press either builds over the target models right away or first
 * installs a blocking picking tool whose Enter action calls GenerateSupports, with pendingModels
 * carrying the models captured when that tool started. Build progress and completion arrive
 * through callbacks wrapped in SelectionHelper.InvokeOnMain, and RefreshView and UpdateButtons
 * choose which controls show for the active tool and target models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.fsettings;
using MiteZa.objects;

internal sealed class SupportController : ComponentBase
{
    private GridLayout layoutGrid;
    private Label2 settingsTitle;
    private GridLayout progressGrid;
    private ProgressBar progressBar;
    private StatusLabel statusLabel;
    private IScene settingsScene;
    private IFileEntry generateButton;
    private IFileEntry editButton;
    private IFileEntry deleteButton;
    private IFileEntry profileButton;
    private IFileEntry profileOptionsButton;
    private IFileEntry resetProfileButton;
    private GridLayout pointsGrid;
    private Label2 pointsCountLabel;
    private Label2 creaseCountLabel;
    private GridLayout selectionGrid;
    private GridLayout creaseGrid;
    private IFileEntry selectButton;
    private IFileEntry doneButton;
    private IFileEntry applyButton;
    private NumericInput densityInput;
    private EnumSelector<PointSampling> samplingSelector;
    private IPreviewItem sampleBorderToggle;
    private NumericInput offsetInput;
    private NumericInput creaseDensityInput;
    private IPreviewItem creaseOffsetToggle;
    private NumericInput creaseOffsetAmountInput;
    private EnumSelector<PointPlacement> placementSelector;
    /// <summary>
    /// Version taken from the last profile passed to LoadProfile, after any upgrade; SaveProfile
    /// stamps it onto the profile it writes, so saved profiles carry the loaded version.
    /// </summary>
    private int profileVersion;
    private SupportSettingsPanel3 settingsPanel;
    /// <summary>
    /// Renderer for the foot type chosen in the settings panel; ApplyFootSettings sets it to null
    /// for foot types that have no settings of their own.
    /// </summary>
    private SettingsRenderer footSettings;
    /// <summary>
    /// Renderer for the chosen structure type; GetReferenceDiameter reads its default settings, and
    /// SaveProfile and LoadProfile pass it the profile.
    /// </summary>
    private SettingsRenderer structureSettings;
    /// <summary>
    /// Target models captured when a picking tool starts; RunBuild uses them in place of the
    /// current targets and then clears the list.
    /// </summary>
    private List<StlModel> pendingModels;
    /// <summary>
    /// True only while OnGlobalRefresh runs the import, so OnProfileChanged skips reloading the
    /// panel during that call. It is static because OnGlobalRefresh is static.
    /// </summary>
    private static bool isImportingProfile;

    /// <summary>
    /// The panel of the support command. With beginSelection the pick-regions tool
    /// (BeginSupportCreationFromMenu) starts as soon as the panel is open.
    /// </summary>
    public SupportController(Document document, bool beginSelection) : base(document, ToolbarCommands.Support)
    {
        // The list is created before any handler or tool start can fill it.
        pendingModels = new List<StlModel>();
        Initialize();
        // Both Apply methods use settingsScene and settingsPanel, so they must run only after
        // those controls exist.
        ApplyStructureSettings();
        ApplyFootSettings();
        // Each subscription is keyed by this instance's id; the handlers either refresh the view
        // or reload the profile when session state changes.
        MessageBus.GetInstance().Subscribe<ObjectsChangedMessage>(OnObjectsChanged, GetInstanceId());
        MessageBus.GetInstance().Subscribe<SceneChangedMessage>(OnSceneChanged, GetInstanceId());
        MessageBus.GetInstance().Subscribe<ToolChangedMessage>(OnToolChanged, GetInstanceId());
        MessageBus.GetInstance().Subscribe<SelectionChangedMessage>(OnSelectionChanged, GetInstanceId());
        MessageBus.GetInstance().Subscribe<ProfileChangedMessage>(OnProfileChanged, GetInstanceId());
        MessageBus.GetInstance().Subscribe<NavigationRequest>(OnNavigationRequested, GetInstanceId());
        // The initial refresh sets captions and visibility before the optional region pick
        // switches the active tool.
        RefreshView();
        if (beginSelection)
        {
            BeginSupportCreationFromMenu();
        }
    }

    /// <summary>
    /// Top row: close, profile edit/import/reset (notes as on the attached-object panel) and the
    /// generate button, which is also the panel's secondary (Enter) action. Below: progress, the
    /// support actions, the region inputs grouped under the selected point and crease counts
    /// (labels as the support settings panel gives them) and the profile settings with the foot and
    /// structure sections. Button captions are set by UpdateButtons.
    /// </summary>
    protected override void CreateControls()
    {
        IServiceFactory f = AppBootstrap.ViewRegistry;
        // Suffix string passed to every CreateBoxItem call below.
        string mm = StringPool.GetString(313765065);
        // A fresh profile supplies only the starting values of the region inputs; OnObjectsChanged
        // later overwrites them from the selected regions or the current profile.
        SupportProfile defaults = new SupportProfile();
        CreatePrimaryControl();
        generateButton = f.CreateFileEntry(null, ResourceStrings.LocalizedString077(), IconCache.GetIcon(typeof(PolylineIconDrawer), null), null);
        secondaryControl = generateButton;
        // The panel's current values are written into the current profile before its editor opens,
        // so the editor sees edits that have not been saved yet.
        profileButton = f.CreateFileEntry((sender, e) =>
        {
            SaveProfile(PrintSession.GetCurrentSupportProfile());
            PrintSession.OnEditSupportProfile(sender, e);
        }, string.Empty, null, null);
        profileButton.SetNote(ResourceStrings.ResourceString313701326());
        // Runs the static profile import; see OnGlobalRefresh for the flag set around it.
        profileOptionsButton = f.CreateFileEntry(OnGlobalRefresh, string.Empty, null, null);
        profileOptionsButton.SetNote(ResourceStrings.ResourceString313701132());
        // These buttons get no handler here; OnInitialized attaches them through AddNameChanged.
        resetProfileButton = f.CreateFileEntry(null, string.Empty, null, null);
        resetProfileButton.SetNote(ResourceStrings.ResourceString313702072());
        editButton = f.CreateFileEntry(null, string.Empty, null, null);
        deleteButton = f.CreateFileEntry(null, string.Empty, null, null);
        selectButton = f.CreateFileEntry(null, string.Empty, null, null);
        doneButton = f.CreateFileEntry(null, string.Empty, null, null);
        applyButton = f.CreateFileEntry(null, string.Empty, null, null);
        progressBar = f.CreateSeparatorItem();
        statusLabel = f.CreateFolderItem(string.Empty);
        // Density inputs pass 0.1f as the third argument where offset inputs pass 0f; the other
        // numbers are the same for all box items.
        densityInput = f.CreateBoxItem(nameof(SupportProfile.CriticalSurfaceDensity), defaults.CriticalSurfaceDensity, 0.1f, 100f, 0.1f, mm, string.Empty);
        samplingSelector = f.CreateEnumItem<PointSampling>(nameof(SupportProfile.PointSampling), string.Empty);
        sampleBorderToggle = f.CreatePreviewItem(nameof(SupportProfile.CriticalSurfaceSampleBorder), string.Empty, defaults.CriticalSurfaceSampleBorder, string.Empty);
        offsetInput = f.CreateBoxItem(nameof(SupportProfile.CriticalSurfaceOffset), defaults.CriticalSurfaceOffset, 0f, 100f, 0.1f, mm, string.Empty);
        creaseDensityInput = f.CreateBoxItem(nameof(SupportProfile.CreaseDensity), defaults.CreaseDensity, 0.1f, 100f, 0.1f, mm, string.Empty);
        creaseOffsetToggle = f.CreatePreviewItem(nameof(SupportProfile.CreaseOffset), string.Empty, defaults.CreaseOffset, string.Empty);
        creaseOffsetAmountInput = f.CreateBoxItem(nameof(SupportProfile.CreaseOffsetAmount), defaults.CreaseOffsetAmount, 0f, 100f, 0.1f, mm, string.Empty);
        settingsPanel = new SupportSettingsPanel3();
        // BuildLayout has to come before GeneralGroup is added to settingsTitle below.
        settingsPanel.BuildLayout();
        settingsScene = f.CreateScene();
        layoutGrid = f.CreateMultiGroupItem(null);
        // The widths sum to 100 (31 + 13 + 13 + 13 + 30); the other grids follow the same rule
        // with 100, 50/50 and 40/60.
        layoutGrid.AddColumns(31f, 13f, 13f, 13f, 30f);
        layoutGrid.AddRow(primaryControl, profileButton, profileOptionsButton, resetProfileButton, generateButton);
        progressGrid = f.CreateMultiGroupItem(null);
        progressGrid.AddColumns(100f);
        progressGrid.AddRow(progressBar);
        progressGrid.AddRow(statusLabel);
        selectionGrid = f.CreateMultiGroupItem(null);
        selectionGrid.AddColumns(50f, 50f);
        selectionGrid.AddRow(editButton, deleteButton);
        selectionGrid.AddRow(selectButton, doneButton);
        // The apply button sits alone on the last row of the two-column grid.
        selectionGrid.AddRow(applyButton);
        pointsGrid = f.CreateMultiGroupItem(null);
        pointsGrid.AddColumns(40f, 60f);
        pointsGrid.AddRow(ResourceStrings.ResourceString101(), densityInput);
        pointsGrid.AddRow(ResourceStrings.LocalizedString3292(), samplingSelector);
        pointsGrid.AddRow(ResourceStrings.ResourceString313700846(), sampleBorderToggle);
        pointsGrid.AddRow(ResourceStrings.ResourceText304(), offsetInput);
        // A group whose title OnObjectsChanged rewrites to include the number of selected point
        // regions; creaseCountLabel does the same for crease regions.
        pointsCountLabel = f.CreateGroupItem(ResourceStrings.LocalizedString3282(), null);
        pointsCountLabel.AddChild(pointsGrid);
        creaseGrid = f.CreateMultiGroupItem(null);
        creaseGrid.AddColumns(40f, 60f);
        creaseGrid.AddRow(ResourceStrings.ResourceString101(), creaseDensityInput);
        // The crease offset toggle fills the label column, with its amount input beside it.
        creaseGrid.AddRow(creaseOffsetToggle, creaseOffsetAmountInput);
        creaseCountLabel = f.CreateGroupItem(ResourceStrings.ResourceString014(), null);
        creaseCountLabel.AddChild(creaseGrid);
        settingsTitle = f.CreateGroupItem(ResourceStrings.LocalizedString2542(), null);
        settingsTitle.AddChild(settingsPanel.GeneralGroup);
        // Sections are added in this order, with the foot and structure scene last.
        source.AddItems(new INamedObject[] { layoutGrid, progressGrid, selectionGrid, pointsCountLabel, creaseCountLabel, settingsTitle, settingsScene });
    }

    protected override void OnInitialized()
    {
        // Click handling for the buttons is attached through AddNameChanged.
        deleteButton.AddNameChanged(new EventHandler(OnDeleteSupports));
        generateButton.AddNameChanged(new EventHandler(OnGenerateClicked));
        editButton.AddNameChanged(new EventHandler(OnEditSupportsClicked));
        // Starts the same region-picking tool that the constructor starts when beginSelection is
        // set.
        selectButton.AddNameChanged(new EventHandler((sender, e) =>
        {
            BeginSupportCreationFromMenu();
        }));
        doneButton.AddNameChanged(new EventHandler(OnDoneClicked));
        applyButton.AddNameChanged(new EventHandler(OnApplyToSelection));
        resetProfileButton.AddNameChanged(new EventHandler(OnResetProfile));
        settingsPanel.WireEvents();
        settingsPanel.AddDensityChanged(new EventHandler(OnDensityChanged));
        settingsPanel.AddStructureTypeChanged(new EventHandler(OnStructureTypeChanged));
        settingsPanel.AddFootTypeChanged(new EventHandler(OnFootTypeChanged));
        // Returns early while isLoaded is true, which RefreshView sets around its UpdateButtons
        // call. Otherwise it restarts the GL timers and publishes ToggleOptions.
        settingsPanel.AddAngleChanged(new EventHandler((sender, e) =>
        {
            if (isLoaded)
            {
                return;
            }
            GlHelper.RefreshTimers();
            MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions());
        }));
    }

    private void OnStructureTypeChanged(object sender, EventArgs e)
    {
        ApplyStructureSettings();
    }

    private void OnFootTypeChanged(object sender, EventArgs e)
    {
        ApplyFootSettings();
    }

    /// <summary>
    /// Foot section is rebuilt from scratch: the old renderer is disposed, and the base plate or
    /// feet connector gets its own settings; for any other foot type no renderer is created and
    /// footSettings is left null.
    /// </summary>
    protected void ApplyFootSettings()
    {
        // Clears only the objects under the foot section key, so the structure section built by
        // ApplyStructureSettings is left in place.
        settingsScene.ClearObjects(StringPool.GetString(313618286));
        if (footSettings != null)
        {
            footSettings.Dispose();
            footSettings = null;
        }
        FAttachedObjectSettings settings = PrintSession.GetCurrentSupportProfile().SupportFeetConnectorSettings;
        SupportFootType footType = settingsPanel.GetFootType();
        if (footType == SupportFootType.BasePlate)
        {
            settingsScene.AddSection(StringPool.GetString(313618286), ResourceStrings.GetText162(), IconCache.GetIcon(typeof(CirclePairIcon), null));
            settings = PrintSession.GetCurrentSupportProfile().SupportBasePlateSetting;
        }
        else if (footType == SupportFootType.FeetConnector)
        {
            settingsScene.AddSection(StringPool.GetString(313618286), ResourceStrings.ResourceString315(), IconCache.GetIcon(typeof(FrameGlyph), null));
            settings = PrintSession.GetCurrentSupportProfile().SupportFeetConnectorSettings;
        }
        else
        {
            settingsScene.AddSection(StringPool.GetString(313618286), ResourceStrings.ResourceText242(), IconCache.GetIcon(typeof(EmptyDemo), null));
            settings = null;
        }
        // A renderer is created only for base plate and feet connector; its view is added under
        // the same foot section key.
        if (settings != null)
        {
            footSettings = new SettingsRenderer(settings);
            settingsScene.AddObject(footSettings.ViewHost, StringPool.GetString(313618286), true);
        }
    }

    protected void ApplyStructureSettings()
    {
        // Clears only the structure section; the foot section stays.
        settingsScene.ClearObjects(StringPool.GetString(313618050));
        structureSettings?.Dispose();
        // Starts null, so a structure type not matched below gets no section and no new renderer.
        FAttachedObjectSettings settings = null;
        SupportStructureType structureType = settingsPanel.GetStructureType();
        // Each of the five structure types maps to its own profile settings. For example, Lattice
        // uses SupportLatticeSetting and SplitScaffolding uses SupportLatticeSplitSetting.
        if (structureType == SupportStructureType.SinglePoles)
        {
            settingsScene.AddSection(StringPool.GetString(313618050), ResourceStrings.LocalizedString0842(), IconCache.GetIcon(typeof(BorderDrawing), null));
            settings = PrintSession.GetCurrentSupportProfile().SupportSingleSetting;
        }
        else if (structureType == SupportStructureType.Lattice)
        {
            settingsScene.AddSection(StringPool.GetString(313618050), ResourceStrings.LocalizedString322(), IconCache.GetIcon(typeof(CrossBracedFrame), null));
            settings = PrintSession.GetCurrentSupportProfile().SupportLatticeSetting;
        }
        else if (structureType == SupportStructureType.CrossSupport)
        {
            settingsScene.AddSection(StringPool.GetString(313618050), ResourceStrings.ResourceString036(), IconCache.GetIcon(typeof(TrapezoidSample), null));
            settings = PrintSession.GetCurrentSupportProfile().SupportCrossSettings;
        }
        else if (structureType == SupportStructureType.SplitScaffolding)
        {
            settingsScene.AddSection(StringPool.GetString(313618050), ResourceStrings.LocalizedString1862(), IconCache.GetIcon(typeof(RectanglesScene), null));
            settings = PrintSession.GetCurrentSupportProfile().SupportLatticeSplitSetting;
        }
        else if (structureType == SupportStructureType.LargeLattice)
        {
            settingsScene.AddSection(StringPool.GetString(313618050), ResourceStrings.LocalizedString299(), IconCache.GetIcon(typeof(GridIcon2), null));
            settings = PrintSession.GetCurrentSupportProfile().SupportLargeLatticeSettings;
        }
        if (settings != null)
        {
            structureSettings = new SettingsRenderer(settings);
            settingsScene.AddObject(structureSettings.ViewHost, StringPool.GetString(313618050), true);
        }
    }

    private void OnResetProfile(object sender, EventArgs e)
    {
        // Reloads the panel from the stored current profile, discarding panel edits that
        // SaveProfile has not yet written into it.
        LoadProfile(PrintSession.GetCurrentSupportProfile());
    }

    protected override void OnLoaded()
    {
        LoadProfile(PrintSession.GetCurrentSupportProfile());
    }

    private void OnObjectsChanged(ObjectsChangedMessage message)
    {
        // Inputs start from the current profile, so with nothing selected they show the profile
        // values. Each selected region overwrites them, so with several selected the last one
        // visited wins. For example, two point regions with spacing 2 then 3 give density 3 and
        // pointCount 2.
        int pointCount = 0;
        int creaseCount = 0;
        float density = PrintSession.GetCurrentSupportProfile().CriticalSurfaceDensity;
        PointSampling sampling = PrintSession.GetCurrentSupportProfile().PointSampling;
        bool sampleBorder = PrintSession.GetCurrentSupportProfile().CriticalSurfaceSampleBorder;
        float offset = PrintSession.GetCurrentSupportProfile().CriticalSurfaceOffset;
        float creaseDensity = PrintSession.GetCurrentSupportProfile().CreaseDensity;
        foreach (StlModel model in GetTargetModels())
        {
            // Models without a support model contribute no regions.
            if (model.supportModel == null)
            {
                continue;
            }
            foreach (Part2 item in model.supportModel.GetChildren().Where(part => part.IsSelected()))
            {
                if (item is PointScatterNode scatter)
                {
                    density = scatter.GetSpacing();
                    sampling = scatter.GetSampling();
                    // The offset input shows the scatter's GetRotation value; OnApplyToSelection
                    // writes the input back with SetRotation.
                    offset = scatter.GetRotation();
                    sampleBorder = scatter.GetShowOutline();
                    pointCount++;
                }
                else if (item is CreaseElement crease)
                {
                    creaseDensity = crease.GetWidth();
                    creaseCount++;
                }
            }
        }
        // The apply and done buttons are shown only when some region is selected. For example, 2
        // point regions and 1 crease give total 3, and the apply caption shows 3.
        int total = pointCount + creaseCount;
        // Each title is the section's base text, a pooled separator, the count, another pooled
        // string and a shared suffix.
        creaseCountLabel.SetTitle(ResourceStrings.ResourceString014() + StringPool.GetString(313759784) + creaseCount.ToString() + StringPool.GetString(313759776) + ResourceStrings.ResourceString313708541());
        pointsCountLabel.SetTitle(ResourceStrings.LocalizedString3282() + StringPool.GetString(313759784) + pointCount.ToString() + StringPool.GetString(313759776) + ResourceStrings.ResourceString313708541());
        applyButton.SetFileName(ResourceStrings.ResourceString313702143() + StringPool.GetString(313762144) + total.ToString() + StringPool.GetString(313762152));
        applyButton.SetIsVisible(total > 0);
        doneButton.SetIsVisible(total > 0);
        densityInput.SetValue(density);
        samplingSelector.SetValue(sampling);
        sampleBorderToggle.SetIsSelected(sampleBorder);
        offsetInput.SetValue(offset);
        creaseDensityInput.SetValue(creaseDensity);
    }

    private void OnSceneChanged(SceneChangedMessage message)
    {
        RefreshView();
    }

    private void OnToolChanged(ToolChangedMessage message)
    {
        RefreshView();
    }

    private void OnSelectionChanged(SelectionChangedMessage message)
    {
        RefreshView();
    }

    /// <summary>
    /// The lambda assigns the captured local, so the result is settingsPanel.GetCriticalAngle as
    /// read inside InvokeOnMain; 0 is only the starting value.
    /// </summary>
    public float GetTopDiameter()
    {
        float topDiameter = 0f;
        SelectionHelper.InvokeOnMain(() => topDiameter = settingsPanel.GetCriticalAngle());
        return topDiameter;
    }

    /// <summary>
    /// Same pattern as GetTopDiameter, returning the panel's non-critical angle.
    /// </summary>
    public float GetBottomDiameter()
    {
        float bottomDiameter = 0f;
        SelectionHelper.InvokeOnMain(() => bottomDiameter = settingsPanel.GetNonCriticalAngle());
        return bottomDiameter;
    }

    private void OnProfileChanged(ProfileChangedMessage message)
    {
        // Button visibility is updated even during an import. The reload from the profile is
        // skipped only while isImportingProfile is true.
        profileButton.SetIsVisible(PrintSession.CanEditSupportProfile());
        profileOptionsButton.SetIsVisible(true);
        if (isImportingProfile)
        {
            return;
        }
        LoadProfile(PrintSession.GetCurrentSupportProfile());
        profileButton.SetIsVisible(PrintSession.CanEditSupportProfile());
    }

    public static void OnGlobalRefresh(object sender, EventArgs e)
    {
        // The flag is raised only around the import call, so profile-change messages published
        // during it do not reload this panel.
        isImportingProfile = true;
        PrintSession.OnImportSupportProfile(sender, e);
        isImportingProfile = false;
    }

    private void OnNavigationRequested(NavigationRequest request)
    {
        // Leaving the panel cancels a running build.
        CancelBuild();
    }

    private void OnDensityChanged(object sender, EventArgs e)
    {
        if (isLoaded)
        {
            return;
        }
        // Passes the current structure's top diameter, or 0.5 when there is none (see
        // GetReferenceDiameter), to the settings panel's density calculation.
        settingsPanel.ApplyDensity(GetReferenceDiameter());
    }

    private void OnGenerateClicked(object sender, EventArgs e)
    {
        GenerateSupports();
    }

    private void OnEditSupportsClicked(object sender, EventArgs e)
    {
        // An empty target list means there is nothing to edit and no tool is installed.
        List<StlModel> models = GetTargetModels();
        if (models.Count == 0)
        {
            return;
        }
        // The targets are captured now because RunBuild uses pendingModels, not the targets at
        // Enter time, while this tool is active.
        pendingModels.Clear();
        pendingModels.AddRange(models);
        // Only when some models are visible: each enabled model outside the visible list gets
        // IsVisible set to false and is added to SelectedModels.
        if (PrintSession.CountVisibleModels() > 0)
        {
            foreach (StlModel model in PrintSession.GetEnabledModels())
            {
                if (PrintSession.GetVisibleModels().Contains(model))
                {
                    continue;
                }
                model.IsVisible = false;
                PrintSession.SelectedModels.Add(model);
            }
        }
        // A non-overlay, blocking request tool whose Enter action is GenerateSupports; while it is
        // active, UpdateButtons shows the reduced button set.
        var handler = new RequestHandler(ResourceStrings.GetText270(), null, true);
        handler.SetIsOverlay(false);
        handler.SetIsBlocking(true);
        handler.SetOnEnter(new Action(GenerateSupports));
        PrintSession.SetActiveTool(handler, false);
        ToolbarCommands.Startup.SetHighlighted(true);
    }

    /// <summary>
    /// There are three cases. With no overlay and a picking tool active, it marks the preview dirty
    /// and builds points only. With no overlay and no picking tool, it runs a full build of
    /// structure, base and points. With an overlay present, a build is running, so the same press
    /// cancels it.
    /// </summary>
    public void GenerateSupports()
    {
        if (PrintSession.GetActiveOverlay() == null)
        {
            if (PrintSession.IsActiveTool(typeof(RequestHandler)) || PrintSession.IsActiveTool(typeof(SelectItemsCommand)))
            {
                PrintSession.SetIsPreviewDirty(true);
                RunBuild(false, false, true);
                return;
            }
            RunBuild(true, true, true);
            return;
        }
        CancelBuild();
    }

    private void OnDeleteSupports(object sender, EventArgs e)
    {
        // Without target models there is nothing to delete and no confirmation is shown.
        List<StlModel> models = GetTargetModels();
        if (models.Count == 0)
        {
            return;
        }
        if (AppBootstrap.GetLogger().Confirm(ResourceStrings.LocalizedString3232(), ResourceStrings.GetText119()))
        {
            // The children split off every target model are gathered into one CompositeNode, so
            // the removal runs as a single document command; nothing runs if no model yields
            // children.
            var removed = new CompositeNode();
            foreach (StlModel model in models)
            {
                CompositeNode children = model.SplitChildren(true, true);
                if (children.HasChildren())
                {
                    removed.AddRange(children.Children);
                }
            }
            if (removed.HasChildren())
            {
                PrintSession.ActiveDocument.Execute(removed, false);
            }
        }
    }

    private void OnApplyToSelection(object sender, EventArgs e)
    {
        var changes = new CompositeNode();
        List<StlModel> models = GetTargetModels();
        // Inputs are read once before the loops, so every selected region receives the same
        // values.
        float density = densityInput.GetValue();
        PointSampling sampling = samplingSelector.GetSelectedValue();
        bool sampleBorder = sampleBorderToggle.GetIsSelected();
        float offset = offsetInput.GetValue();
        float creaseDensity = creaseDensityInput.GetValue();
        bool creaseOffset = creaseOffsetToggle.GetIsSelected();
        float creaseOffsetAmount = creaseOffsetAmountInput.GetValue();
        // The crease angle in degrees becomes a cosine passed to Draw. For example, 60° gives 0.5.
        float creaseCosine = (float)Math.Cos(settingsPanel.GetCreaseAngle() * Math.PI / 180d);
        foreach (StlModel model in models)
        {
            if (model.supportModel == null)
            {
                continue;
            }
            // Vertex arrays are fetched at most once per model, from its first child, and only if
            // the model has a selected item; all its items share them.
            Vector32[] transformedVertices = null;
            Vector32[] displayVertices = null;
            foreach (Part2 item in model.supportModel.GetChildren().ToList())
            {
                if (!item.IsSelected())
                {
                    continue;
                }
                if (transformedVertices == null || displayVertices == null)
                {
                    transformedVertices = model.GetChildren().First().GetTransformedVertices();
                    displayVertices = model.GetChildren().First().GetDisplayVertices();
                }
                // Existing support points whose Id matches the item go into changes as
                // ModelTreeNode entries. Points newly drawn into newPoints go in as StlSourceItem
                // entries.
                List<SupportPoint> points = model.supportModel.GetShapes();
                foreach (SupportPoint point in points.Where(point => point.Id == item.GetId()))
                {
                    changes.Add(new ModelTreeNode(model, point));
                }
                var newPoints = new List<SupportPoint>();
                float referenceDiameter = GetReferenceDiameter();
                // Height offset for drawing: the model's base height plus the Center of the
                // slicer's item 0. For example, a base of 2 and a center of 1 give 3.
                float baseHeight = model.GetBaseHeight() + PrintSession.GetSlicer().GetItem(0).Center;
                // A crease gets the new width, and a point scatter gets spacing, outline, rotation
                // and sampling; both then Draw with identical arguments into newPoints.
                if (item is CreaseElement crease)
                {
                    crease.SetWidth(creaseDensity);
                    crease.Draw(model.GetChildren().First(), newPoints, baseHeight, creaseCosine, creaseOffset, creaseOffsetAmount, true, referenceDiameter, transformedVertices, displayVertices, null, null);
                }
                if (item is PointScatterNode scatter)
                {
                    scatter.SetSpacing(density);
                    scatter.SetShowOutline(sampleBorder);
                    scatter.SetRotation(offset);
                    scatter.SetSampling(sampling);
                    scatter.Draw(model.GetChildren().First(), newPoints, baseHeight, creaseCosine, creaseOffset, creaseOffsetAmount, true, referenceDiameter, transformedVertices, displayVertices, null, null);
                }
                foreach (SupportPoint point in newPoints)
                {
                    changes.Add(new StlSourceItem(model, point));
                }
            }
        }
        // All collected changes run as one command, and only when there are any; ToggleOptions is
        // published in either case.
        if (changes.HasChildren())
        {
            PrintSession.ActiveDocument.Execute(changes, false);
        }
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions());
    }

    private void OnDoneClicked(object sender, EventArgs e)
    {
        // Finishing region selection is signalled by raising the Startup toolbar command's change.
        ToolbarCommands.Startup.RaiseChanged();
    }

    /// <summary>
    /// Follows the same flow as OnEditSupportsClicked but installs a SelectItemsCommand with its
    /// own prompt. Both tools end in GenerateSupports, which hands pendingModels to RunBuild.
    /// </summary>
    public void BeginSupportCreationFromMenu()
    {
        List<StlModel> models = GetTargetModels();
        if (models.Count == 0)
        {
            return;
        }
        pendingModels.Clear();
        pendingModels.AddRange(models);
        if (PrintSession.CountVisibleModels() > 0)
        {
            foreach (StlModel model in PrintSession.GetEnabledModels())
            {
                if (PrintSession.GetVisibleModels().Contains(model))
                {
                    continue;
                }
                model.IsVisible = false;
                PrintSession.SelectedModels.Add(model);
            }
        }
        var command = new SelectItemsCommand(ResourceStrings.ResourceString188(), null, true);
        command.SetIsOverlay(false);
        command.SetIsBlocking(true);
        command.SetOnEnter(new Action(GenerateSupports));
        PrintSession.SetActiveTool(command, false);
        ToolbarCommands.Startup.SetHighlighted(true);
    }

    private void CancelBuild()
    {
        // The active overlay's Open2 is called only when the overlay reports itself open.
        if (PrintSession.GetActiveOverlay().IsOpen())
        {
            PrintSession.GetActiveOverlay().Open2();
        }
        // The generate button is relabelled and hidden along with edit and delete; UpdateButtons
        // restores them on the next refresh.
        generateButton.SetFileName(ResourceStrings.GetText236());
        generateButton.SetIsVisible(false);
        editButton.SetIsVisible(false);
        deleteButton.SetIsVisible(false);
    }

    private void RunBuild(bool includeStructure, bool includeBase, bool includePoints)
    {
        // Without enabled models no builder is created and the controls stay as they are.
        if (PrintSession.CountEnabledModels() == 0)
        {
            return;
        }
        List<StlModel> models = GetTargetModels();
        // While a picking tool is active, the build uses the models captured when that tool
        // started, and the tool is reset before building.
        if (PrintSession.IsActiveTool(typeof(RequestHandler)) || PrintSession.IsActiveTool(typeof(SelectItemsCommand)))
        {
            models.Clear();
            models.AddRange(pendingModels);
            pendingModels.Clear();
            PrintSession.ResetActiveTool();
        }
        // By default the build gets a clone of the current profile for the current machine, so
        // panel values saved into it leave the stored profile untouched. With save-on-run enabled
        // and an editable profile, the current profile itself receives them and the app settings
        // are saved too.
        SupportProfile profile = PrintSession.GetCurrentSupportProfile().CloneProfile(PrintSession.GetCurrentMachine().Id, false, string.Empty);
        if (PrintSession.GetAppSettings().SupportingSaveSettingsOnRun && PrintSession.CanEditSupportProfile())
        {
            profile = PrintSession.GetCurrentSupportProfile();
            SaveProfile(profile);
            SettingsManager.SaveSettings(PrintSession.GetAppSettings(), string.Empty);
        }
        else
        {
            SaveProfile(profile);
        }
        var builder = new SupportBuilder(new ProgressCallback(ReportProgress), new ExportContext(OnBuildFinished), models, profile);
        builder.GetSupportDiameter();
        builder.GetSupportDiameterTop();
        // The overlay is set before StartBuild. While it stays set, GenerateSupports cancels
        // instead of building and RefreshView does nothing.
        PrintSession.SetActiveOverlay(builder);
        builder.StartBuild(includeStructure, includeBase, includePoints);
        AppBootstrap.GetMainForm()?.SetEditingEnabled(false);
        generateButton.SetFileName(ResourceStrings.GetText234());
        // Hides the action buttons and switches the generate icon to its build-in-progress form.
        SetControlsEnabled(false);
        statusLabel.SetText(string.Empty);
        progressBar.SetValue(0);
    }

    private void OnBuildFinished(bool success, string message)
    {
        // The order inside matters: the overlay is cleared before RefreshView, because RefreshView
        // returns early while an overlay exists.
        SelectionHelper.InvokeOnMain(() =>
        {
            PrintSession.GetActiveOverlay()?.WriteLine(message);
            PrintSession.GetActiveOverlay()?.Dispose();
            PrintSession.SetActiveOverlay(null);
            PrintSession.ResetActiveTool();
            SetControlsEnabled(true);
            RefreshView();
            MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions());
        });
    }

    private void SetControlsEnabled(bool enabled)
    {
        // Progress bar and status are locked exactly when controls are disabled, that is, during a
        // build.
        progressBar.SetIsLocked(!enabled);
        statusLabel.SetIsLocked(!enabled);
        editButton.SetIsVisible(enabled);
        deleteButton.SetIsVisible(enabled);
        doneButton.SetIsVisible(enabled);
        // When enabled, the profile button shows only if the profile can be edited; it is always
        // hidden while disabled.
        profileButton.SetIsVisible(enabled ? PrintSession.CanEditSupportProfile() : false);
        applyButton.SetIsVisible(enabled);
        selectButton.SetIsVisible(enabled);
        primaryControl.SetIsVisible(enabled);
        deleteButton.SetIsVisible(enabled);
        resetProfileButton.SetIsVisible(enabled);
        profileOptionsButton.SetIsVisible(enabled);
        // The generate button shows the PolylineIconDrawer icon when idle and the
        // CrossGuidePainter icon while a build runs.
        if (enabled)
        {
            generateButton.SetPreview(IconCache.GetIcon(typeof(PolylineIconDrawer), null));
            return;
        }
        generateButton.SetPreview(IconCache.GetIcon(typeof(CrossGuidePainter), null));
    }

    private void SetSettingsVisible(bool visible)
    {
        // Hides or shows the profile settings title, the panel itself and whichever foot and
        // structure renderer views exist.
        settingsTitle.SetIsVisible(visible);
        settingsPanel.SetPanelEnabled(visible);
        if (footSettings != null)
        {
            footSettings.ViewHost.SetIsVisible(visible);
        }
        if (structureSettings != null)
        {
            structureSettings.ViewHost.SetIsVisible(visible);
        }
    }

    private void ReportProgress(string status, int percent, int total, string detail)
    {
        SelectionHelper.InvokeOnMain(() =>
        {
            // Status text is padded to 100 characters, and the percent is clamped to 0–100. For
            // example, 120 shows as 100 and -5 as 0.
            statusLabel.SetText(status.PadRight(100));
            progressBar.SetValue(MathUtil.Clamp(percent, 0, 100));
        });
    }

    private void LoadProfile(SupportProfile profile)
    {
        // Profiles below version 2 are upgraded before use, so profileVersion always records the
        // version after any upgrade.
        if (profile.Version < 2)
        {
            profile.Upgrade();
        }
        profileVersion = profile.Version;
        settingsPanel.ApplyProfile(profile);
        // The renderers load from PrintSession's current profile, while the settings panel uses
        // the profile passed in.
        footSettings?.LoadFromProfile(PrintSession.GetCurrentSupportProfile());
        structureSettings?.LoadFromProfile(PrintSession.GetCurrentSupportProfile());
    }

    public float GetReferenceDiameter()
    {
        // With no structure renderer, or one whose default settings match none of the five types
        // below, the reference diameter is 0.5.
        if (structureSettings == null)
        {
            return 0.5f;
        }
        FAttachedObjectSettings settings = structureSettings.CreateDefaultSettings();
        if (settings is FSupportSingleSettings single)
        {
            return single.DiameterTop;
        }
        if (settings is FSupportLatticeSettings lattice)
        {
            return lattice.DiameterTop;
        }
        if (settings is FSupportLatticeSplitSettings latticeSplit)
        {
            return latticeSplit.DiameterTop;
        }
        if (settings is FSupportCrossSettings cross)
        {
            return cross.DiameterTop;
        }
        if (settings is FSupportLargeLatticeSettings largeLattice)
        {
            return largeLattice.DiameterTop;
        }
        return 0.5f;
    }

    public void SaveProfile(SupportProfile profile)
    {
        // Mirrors LoadProfile: version, panel values and then the foot and structure renderer
        // values are written into the given profile.
        profile.Version = profileVersion;
        settingsPanel.ReadProfile(profile);
        footSettings?.ApplyToProfile(profile);
        structureSettings?.ApplyToProfile(profile);
    }

    private List<StlModel> GetTargetModels()
    {
        // Target rules in order: no enabled models gives an empty list; any visible models give
        // the visible list; otherwise all enabled models when select-all-by-default is on, else an
        // empty list. For example, 3 enabled, 0 visible and the setting on give 3 targets.
        if (PrintSession.CountEnabledModels() == 0)
        {
            return new List<StlModel>();
        }
        if (PrintSession.CountVisibleModels() > 0)
        {
            return PrintSession.GetVisibleModels();
        }
        if (PrintSession.GetAppSettings().SupportingSelectAllByDefault)
        {
            return PrintSession.GetEnabledModels();
        }
        return new List<StlModel>();
    }

    protected override void RefreshPanel() => RefreshView();
    private void RefreshView()
    {
        // Nothing is refreshed while a build overlay exists; OnBuildFinished refreshes once it
        // clears the overlay.
        if (PrintSession.GetActiveOverlay() != null)
        {
            return;
        }
        // isLoaded guards against re-entry. While it is set, OnDensityChanged and the angle
        // handler ignore changes made during UpdateButtons.
        if (isLoaded)
        {
            return;
        }
        isLoaded = true;
        SelectionHelper.InvokeOnMain(new Action(UpdateButtons));
        isLoaded = false;
    }

    public override void Dispose()
    {
        // Renderers and the settings panel are disposed before the base class.
        pendingModels.Clear();
        footSettings?.Dispose();
        structureSettings?.Dispose();
        settingsPanel.Dispose();
        base.Dispose();
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
        // The panel's secondary action behaves exactly like the generate button.
        OnGenerateClicked(sender, e);
    }

    private void UpdateButtons()
    {
        List<StlModel> models = GetTargetModels();
        // With visible models, or with select-all-by-default off, the first caption set is used;
        // the second set applies only when targets fall back to all enabled models.
        if (PrintSession.CountVisibleModels() > 0 || !PrintSession.GetAppSettings().SupportingSelectAllByDefault)
        {
            generateButton.SetFileName(ResourceStrings.LocalizedString077());
            editButton.SetFileName(ResourceStrings.ResourceString185());
            deleteButton.SetFileName(ResourceStrings.ResourceString085());
        }
        else
        {
            generateButton.SetFileName(ResourceStrings.LocalizedString067());
            editButton.SetFileName(ResourceStrings.ResourceString186());
            deleteButton.SetFileName(ResourceStrings.ResourceString086());
        }
        selectButton.SetFileName(ResourceStrings.ResourceString189());
        // While the request tool runs, only generate is shown among the buttons, with the
        // GetText108 caption; counts and settings are hidden.
        if (PrintSession.IsActiveTool(typeof(RequestHandler)))
        {
            deleteButton.SetIsVisible(false);
            generateButton.SetIsVisible(true);
            generateButton.SetFileName(ResourceStrings.GetText108());
            doneButton.SetIsVisible(false);
            applyButton.SetIsVisible(false);
            editButton.SetIsVisible(false);
            selectButton.SetIsVisible(false);
            profileButton.SetIsVisible(false);
            profileOptionsButton.SetIsVisible(false);
            resetProfileButton.SetIsVisible(false);
            primaryControl.SetTitle(ResourceStrings.GetText234());
            primaryControl.SetNote(ResourceStrings.ResourceString240());
            creaseCountLabel.SetIsVisible(false);
            pointsCountLabel.SetIsVisible(false);
            SetSettingsVisible(false);
            return;
        }
        // While region selection runs, generate and done are shown and the point and crease count
        // groups appear; settings stay hidden.
        if (PrintSession.IsActiveTool(typeof(SelectItemsCommand)))
        {
            deleteButton.SetIsVisible(false);
            generateButton.SetIsVisible(true);
            generateButton.SetFileName(ResourceStrings.GetText108());
            doneButton.SetIsVisible(true);
            applyButton.SetIsVisible(false);
            editButton.SetIsVisible(false);
            selectButton.SetIsVisible(false);
            profileButton.SetIsVisible(false);
            profileOptionsButton.SetIsVisible(false);
            resetProfileButton.SetIsVisible(false);
            primaryControl.SetTitle(ResourceStrings.GetText234());
            primaryControl.SetNote(ResourceStrings.ResourceString240());
            SetSettingsVisible(false);
            creaseCountLabel.SetIsVisible(true);
            pointsCountLabel.SetIsVisible(true);
            return;
        }
        // Idle state: settings show, the count groups hide and the action buttons depend on the
        // targets.
        SetSettingsVisible(true);
        creaseCountLabel.SetIsVisible(false);
        pointsCountLabel.SetIsVisible(false);
        primaryControl.SetTitle(ResourceStrings.GetText280());
        primaryControl.SetNote(ResourceStrings.GetText281());
        profileButton.SetIsVisible(PrintSession.CanEditSupportProfile());
        profileOptionsButton.SetIsVisible(true);
        resetProfileButton.SetIsVisible(true);
        if (models.Count == 0)
        {
            deleteButton.SetIsVisible(false);
            editButton.SetIsVisible(false);
            generateButton.SetIsVisible(false);
            selectButton.SetIsVisible(false);
            doneButton.SetIsVisible(false);
            applyButton.SetIsVisible(false);
        }
        else
        {
            deleteButton.SetIsVisible(true);
            generateButton.SetIsVisible(true);
            // Edit and select need at least one target with a support model. For example, 3
            // targets of which one has a support model show both buttons.
            editButton.SetIsVisible(models.Count(model => model.supportModel != null) > 0);
            selectButton.SetIsVisible(models.Count(model => model.supportModel != null) > 0);
            doneButton.SetIsVisible(false);
            applyButton.SetIsVisible(false);
        }
        settingsPanel.UpdateEnabledStates();
    }
}
