/*
 * A panel that takes cup and island minimum sizes and runs a support analysis over the models in
 * view as the active overlay. It fills a five-row results grid with counts and status icons. The
 * secondary action either starts an analysis or cancels the running one. When the analysis
 * finishes, OnAnalysisFinished rebuilds each model's support renderer on the main thread and
 * tallies the findings. Selection changes only toggle section visibility, and only while no
 * overlay is active.
 */
using MiteZa.objects;
using System;

internal sealed class SupportSettingsPanel2 : ProgressDialogBase {
    private Label2 settingsSection;
    private Label2 resultsSection;
    private GridLayout settingsGrid;
    private GridLayout resultsGrid;
    private NumericInput islandSizeInput;
    private NumericInput cupSizeInput;
    private ImageView overhangIcon;
    private ImageView islandIcon;
    private ImageView unsupportedIcon;
    private ImageView cupIcon;
    private ImageView crossSectionIcon;
    private TextBox2 overhangText;
    private TextBox2 islandText;
    private TextBox2 unsupportedText;
    private TextBox2 cupText;
    private TextBox2 crossSectionText;
    private ImageView overhangStatus;
    private ImageView islandStatus;
    private ImageView unsupportedStatus;
    private ImageView cupStatus;
    private ImageView crossSectionStatus;

    /// <summary>
    /// Subscribes to selection changes under this instance's id, then calls RefreshPanel to set
    /// section visibility from the current models.
    /// </summary>
    public SupportSettingsPanel2(Document document) : base(document, ResourceStrings.ResourceString313727792(), typeof(AxisTickPainter)) {
        Initialize();
        MessageBus.GetInstance().Subscribe<SelectionChangedMessage>(new Action<SelectionChangedMessage>(OnSelectionChanged), GetInstanceId());
        RefreshPanel();
    }

    /// <summary>
    /// The settings grid pairs a label with an input at 70/30. The results grid rows hold an icon,
    /// a label, a count box and a status icon.
    /// </summary>
    protected override void CreateControls() {
        InitializeControls(true);
        settingsSection = AppBootstrap.ControlFactory.CreateSection(ResourceStrings.GetText298(), null);
        resultsSection = AppBootstrap.ControlFactory.CreateSection(string.Empty, null);
        settingsGrid = AppBootstrap.ControlFactory.CreateGridLayout(null);
        resultsGrid = AppBootstrap.ControlFactory.CreateGridLayout(null);
        settingsGrid.AddColumns(new float[] { 70f, 30f });
        // Both inputs are created with the same numbers and unit text; OnLoaded then replaces
        // their values with the saved app settings.
        islandSizeInput = AppBootstrap.ControlFactory.CreateNumericInput(StringPool.GetString(313607967), 1f, 0f, 100000f, 10f, StringPool.GetString(313598710), string.Empty);
        cupSizeInput = AppBootstrap.ControlFactory.CreateNumericInput(StringPool.GetString(313610627), 1f, 0f, 100000f, 10f, StringPool.GetString(313598710), string.Empty);
        settingsGrid.AddRow(new object[] { ResourceStrings.LocalizedString254(), islandSizeInput });
        settingsGrid.AddRow(new object[] { ResourceStrings.ResourceString041(), cupSizeInput });

        resultsGrid.AddColumn(4, true, 24f);
        resultsGrid.AddColumn(4, false, 70f);
        resultsGrid.AddColumn(4, false, 30f);
        resultsGrid.AddColumn(4, true, 24f);

        overhangIcon = AppBootstrap.ControlFactory.CreateImageView(16, 16, IconCache.GetIcon(typeof(TreeSample), null), null, null);
        islandIcon = AppBootstrap.ControlFactory.CreateImageView(16, 16, IconCache.GetIcon(typeof(PolygonIcon2), null), null, null);
        unsupportedIcon = AppBootstrap.ControlFactory.CreateImageView(16, 16, IconCache.GetIcon(typeof(UnsupportedIcon), null), null, null);
        cupIcon = AppBootstrap.ControlFactory.CreateImageView(16, 16, IconCache.GetIcon(typeof(PolygonSample), null), null, null);
        crossSectionIcon = AppBootstrap.ControlFactory.CreateImageView(16, 16, IconCache.GetIcon(typeof(LargeCrossSectionsSource), null), null, null);

        // Each count box gets a fresh GUID as its name, so the five never share one. They are
        // locked because only OnAnalysisFinished writes to them.
        overhangText = AppBootstrap.ControlFactory.CreateTextBox(Guid.NewGuid().ToString(), string.Empty);
        islandText = AppBootstrap.ControlFactory.CreateTextBox(Guid.NewGuid().ToString(), string.Empty);
        unsupportedText = AppBootstrap.ControlFactory.CreateTextBox(Guid.NewGuid().ToString(), string.Empty);
        cupText = AppBootstrap.ControlFactory.CreateTextBox(Guid.NewGuid().ToString(), string.Empty);
        crossSectionText = AppBootstrap.ControlFactory.CreateTextBox(Guid.NewGuid().ToString(), string.Empty);
        overhangText.Locked = true;
        islandText.Locked = true;
        unsupportedText.Locked = true;
        cupText.Locked = true;
        crossSectionText.Locked = true;

        // All five status icons start with the same glyph; OnAnalysisFinished replaces each with
        // one of two result icons.
        overhangStatus = AppBootstrap.ControlFactory.CreateImageView(16, 16, IconCache.GetIcon(typeof(SupportGlyphIcon), null), null, null);
        islandStatus = AppBootstrap.ControlFactory.CreateImageView(16, 16, IconCache.GetIcon(typeof(SupportGlyphIcon), null), null, null);
        unsupportedStatus = AppBootstrap.ControlFactory.CreateImageView(16, 16, IconCache.GetIcon(typeof(SupportGlyphIcon), null), null, null);
        cupStatus = AppBootstrap.ControlFactory.CreateImageView(16, 16, IconCache.GetIcon(typeof(SupportGlyphIcon), null), null, null);
        crossSectionStatus = AppBootstrap.ControlFactory.CreateImageView(16, 16, IconCache.GetIcon(typeof(SupportGlyphIcon), null), null, null);

        resultsGrid.AddRow(new object[] { overhangIcon, ResourceStrings.LocalizedString240(), overhangText, overhangStatus });
        resultsGrid.AddRow(new object[] { islandIcon, ResourceStrings.LocalizedString256(), islandText, islandStatus });
        resultsGrid.AddRow(new object[] { unsupportedIcon, ResourceStrings.LocalizedString018(), unsupportedText, unsupportedStatus });
        resultsGrid.AddRow(new object[] { cupIcon, ResourceStrings.ResourceString043(), cupText, cupStatus });
        resultsGrid.AddRow(new object[] { crossSectionIcon, ResourceStrings.LocalizedString293(), crossSectionText, crossSectionStatus });

        settingsSection.AddChild(settingsGrid);
        resultsSection.AddChild(resultsGrid);
        // The base layout item is added after the settings and results sections.
        source.AddItems(new INamedObject[] { settingsSection, resultsSection, layout });
    }

    /// <summary>
    /// The cup size is cast to int when saved, while the island size is saved as read; both are
    /// loaded back here.
    /// </summary>
    protected override void OnLoaded() {
        cupSizeInput.SetValue(PrintSession.GetAppSettings().CupMinimumSize);
        islandSizeInput.SetValue(PrintSession.GetAppSettings().IslandMinimumSize);
    }

    /// <summary>
    /// isRunning picks the action: when idle, a new analysis starts; when running, the current task
    /// is cancelled.
    /// </summary>
    protected override void OnSecondaryChanged(object sender, EventArgs e) {
        if (!isRunning) {
            // Settings are written first. Then a new SupportAnalyzer over the models in view
            // becomes the active overlay, and its completion callback is OnAnalysisFinished.
            PrintSession.GetAppSettings().CupMinimumSize = (int)cupSizeInput.GetValue();
            PrintSession.GetAppSettings().IslandMinimumSize = islandSizeInput.GetValue();
            PrintSession.SetActiveOverlay(new SupportAnalyzer(new ProgressCallback(ReportProgress), new ExportContext(OnAnalysisFinished), PrintSession.GetModelsForView(), true, true, true, true, true, true, true));
            ShowRunningState();
            PrintSession.GetActiveOverlay().SetActive(false);
            return;
        }
        CancelCurrentTask();
    }

    /// <summary>
    /// All work runs inside InvokeOnMain, so every control update happens on the main thread,
    /// whatever thread reports completion.
    /// </summary>
    private void OnAnalysisFinished(bool success, string message) {
        SelectionHelper.InvokeOnMain(() => {
            // The active overlay must still be the SupportAnalyzer set in OnSecondaryChanged, or
            // this cast throws.
            SupportAnalyzer analyzer = (SupportAnalyzer)PrintSession.GetActiveOverlay();
            PrintSession.GetActiveOverlay().WriteLine(message);
            AppBootstrap.GetConfigService().StartJob(LogLevel.Info);

            // The Models counters count how many models have each finding, while the Count
            // counters sum the findings across models.
            int islandModels = 0;
            int islandCount = 0;
            int overhangModels = 0;
            int cupModels = 0;
            int cupCount = 0;
            int unsupportedModels = 0;
            int crossSectionModels = 0;
            int crossSectionCount = 0;

            foreach (StlModel model in PrintSession.GetModelsForView()) {
                // Any old renderer is disposed before a new preview renderer is built from the
                // analyzer's result for this model.
                if (model.supportRenderer != null) {
                    model.supportRenderer.Dispose();
                }
                model.supportRenderer = new SliceLayerCache(model);
                model.supportRenderer.IsPreview = true;
                model.supportRenderer.ApplySliceResult(analyzer);
                if (model.supportRenderer.GetCupCount() > 0) {
                    cupModels++;
                    cupCount += model.supportRenderer.GetCupCount();
                }
                if (model.supportRenderer.GetIslandCount() > 0) {
                    islandModels++;
                    islandCount += model.supportRenderer.GetIslandCount();
                }
                if (model.supportRenderer.GetLargeCrossSectionCount() > 0) {
                    crossSectionModels++;
                    crossSectionCount += model.supportRenderer.GetLargeCrossSectionCount();
                }
                // Models whose ShowIslandsOverride is false are counted as unsupported.
                if (!model.supportRenderer.ShowIslandsOverride) {
                    unsupportedModels++;
                }
                // A model counts as overhanging only when the analyzer holds a non-empty parts
                // list under its Id.
                if (analyzer.OverhangParts.ContainsKey(model.Id) && analyzer.OverhangParts[model.Id].Count > 0) {
                    overhangModels++;
                }
            }

            // Each status shows the CrossGuidePainter icon when at least one model has that
            // finding, and the PolylineIconDrawer icon otherwise.
            cupStatus.SetThumbnail(cupModels > 0 ? IconCache.GetIcon(typeof(CrossGuidePainter), null) : IconCache.GetIcon(typeof(PolylineIconDrawer), null));
            islandStatus.SetThumbnail(islandModels > 0 ? IconCache.GetIcon(typeof(CrossGuidePainter), null) : IconCache.GetIcon(typeof(PolylineIconDrawer), null));
            overhangStatus.SetThumbnail(overhangModels > 0 ? IconCache.GetIcon(typeof(CrossGuidePainter), null) : IconCache.GetIcon(typeof(PolylineIconDrawer), null));
            unsupportedStatus.SetThumbnail(unsupportedModels > 0 ? IconCache.GetIcon(typeof(CrossGuidePainter), null) : IconCache.GetIcon(typeof(PolylineIconDrawer), null));
            crossSectionStatus.SetThumbnail(crossSectionModels > 0 ? IconCache.GetIcon(typeof(CrossGuidePainter), null) : IconCache.GetIcon(typeof(PolylineIconDrawer), null));

            // The unsupported and overhang boxes show model counts with a suffix from
            // ResolveSuffix. The cup, island and cross-section boxes show totals with their label.
            // Example: two models with 3 and 4 islands give islandModels 2 and islandCount 7, so
            // the island text starts with 7.
            unsupportedText.SetText(string.Concat(unsupportedModels.ToString(), TextUtils.ResolveSuffix(unsupportedModels)));
            cupText.SetText(string.Concat(cupCount.ToString(), StringPool.GetString(313760837), ResourceStrings.ResourceString043()));
            islandText.SetText(string.Concat(islandCount.ToString(), StringPool.GetString(313760837), ResourceStrings.LocalizedString256()));
            overhangText.SetText(string.Concat(overhangModels.ToString(), TextUtils.ResolveSuffix(overhangModels)));
            crossSectionText.SetText(string.Concat(crossSectionCount.ToString(), StringPool.GetString(313760837), ResourceStrings.LocalizedString293()));

            // The base finish step is called with no message, and then ToggleOptions is published
            // for other listeners.
            base.FinishWithMessage(null);
            MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions());
        });
    }

    /// <summary>
    /// Uses the same overlay check as RefreshPanel, so selection changes leave the panel untouched
    /// while an overlay is active.
    /// </summary>
    private void OnSelectionChanged(SelectionChangedMessage message) {
        if (PrintSession.GetActiveOverlay() != null) {
            return;
        }
        RefreshPanel();
    }

    protected override void RefreshPanel() {
        if (PrintSession.GetActiveOverlay() != null) {
            return;
        }
        // isLoaded is true only during this OnActiveChanged call and is reset right after it.
        isLoaded = true;
        // The sections are visible only when the model count category is above zero.
        OnActiveChanged(PrintSession.GetModelCountCategory() > 0);
        isLoaded = false;
    }

    protected override void OnActiveChanged(bool active) {
        base.OnActiveChanged(active);
        settingsSection.SetIsVisible(active);
        resultsSection.SetIsVisible(active);
    }

    /// <summary>
    /// Delegates entirely to the base Dispose.
    /// </summary>
    public override void Dispose() {
        base.Dispose();
    }
}
