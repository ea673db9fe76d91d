/*
 * Builds a settings panel for hollowing the models in view, and starts or cancels the hollowing
 * job from it. CreateControls lays out two groups. The mesh group holds wall thickness,
 * resolution, the computed cell size, a warning line and a run-after option. The reduce group
 * holds a reduce toggle and an amount. Input changes and selection-change messages both lead to
 * UpdateView, which recomputes the cell size and warning for each model, and the isLoaded flag
 * stops events raised during that refresh from re-entering it. OnSecondaryChanged packs the
 * control values into a HollowingSettings job, and OnHollowingCompleted adds the result to the
 * active document on the main thread.
 */
using System;
using System.Linq;
using MiteZa.objects;

internal sealed class AnalysisSettingsView : ProgressDialogBase {
    private Label2 meshGroup = null!;
    private GridLayout meshGrid = null!;
    private StatusLabel introLabel = null!;
    private StatusLabel wallThicknessLabel = null!;
    private NumericInput wallThicknessInput = null!;
    private StatusLabel resolutionLabel = null!;
    private IValueControl resolutionInput = null!;
    private StatusLabel cellSizeLabel = null!;
    /// <summary>
    /// Has no change handler, so toggling it never refreshes the view; it is read only when a
    /// hollowing job completes.
    /// </summary>
    private IPreviewItem runAfterCheckBox = null!;
    private Label2 reduceGroup = null!;
    private GridLayout reduceGrid = null!;
    private IPreviewItem reduceMeshCheckBox = null!;
    private StatusLabel reduceByLabel = null!;
    private IValueControl reduceByInput = null!;
    /// <summary>
    /// Shared by both checks in UpdateView, so when several models fail, the message set by the
    /// last failing model is the one that stays.
    /// </summary>
    private StatusLabel warningLabel = null!;
    
    /// <summary>
    /// Subscribes to selection changes under this instance's id and then runs UpdateView once, so
    /// the cell size and warning are filled in before any input changes.
    /// </summary>
    public AnalysisSettingsView(Document document) : base(document, ResourceStrings.LocalizedString128(), typeof(MarkerPairCanvas)) {
        Initialize();
        MessageBus.GetInstance().Subscribe<SelectionChangedMessage>(OnSelectionChanged, GetInstanceId());
        UpdateView();
    }

    protected override void CreateControls() {
        InitializeControls(true);

        meshGroup = AppBootstrap.ControlFactory.CreateGroup(ResourceStrings.LocalizedString129(), null);
        meshGrid = AppBootstrap.ControlFactory.CreateGrid(null);

        introLabel = AppBootstrap.ControlFactory.CreateLabel(ResourceStrings.LocalizedString123());

        wallThicknessLabel = AppBootstrap.ControlFactory.CreateLabel(ResourceStrings.GetString177());
        // For wall thickness the numeric arguments are 1, 0.05, 50 and 0.1; UpdateView compares
        // this value against a third of each model's smallest extent.
        wallThicknessInput = AppBootstrap.ControlFactory.CreateFloatInput(StringPool.GetString(313612945), 1f, 0.05f, 50f, 0.1f, StringPool.GetString(313765065), string.Empty);

        resolutionLabel = AppBootstrap.ControlFactory.CreateLabel(ResourceStrings.ResourceString313702382());
        // UpdateView does not pass this value straight on: it turns it into value / 3 − 33 before
        // handing it to the mesher.
        resolutionInput = AppBootstrap.ControlFactory.CreateIntInput(StringPool.GetString(313612932), 100, 100, 400, 1, StringPool.GetString(313764406), false, string.Empty);
        resolutionInput.SetDecimalPlaces(0);

        cellSizeLabel = AppBootstrap.ControlFactory.CreateLabel(ResourceStrings.ResourceText308());

        runAfterCheckBox = AppBootstrap.ControlFactory.CreateCheckBox(StringPool.GetString(313613175), ResourceStrings.GetString003(), false, string.Empty);

        warningLabel = AppBootstrap.ControlFactory.CreateLabel(ResourceStrings.GetString179());
        // Gets warning styling up front; UpdateView only swaps its text and lock state.
        warningLabel.SetAlertLevel(AlertLevel.Warning);

        // Both grids use a 40/60 column split, so two-item rows put the label in the narrow column
        // and the input in the wide one.
        meshGrid.AddColumns(new float[2] { 40, 60 });
        meshGrid.AddRow(new object[] { introLabel });
        meshGrid.AddRow(new object[] { wallThicknessLabel, wallThicknessInput });
        meshGrid.AddRow(new object[] { resolutionLabel, resolutionInput });
        meshGrid.AddRow(new object[] { cellSizeLabel });
        meshGrid.AddRow(new object[] { warningLabel });
        meshGrid.AddRow(new object[] { runAfterCheckBox });

        meshGroup.AddChild(meshGrid);

        reduceGroup = AppBootstrap.ControlFactory.CreateGroup(ResourceStrings.ResourceString313726068(), null);
        reduceGrid = AppBootstrap.ControlFactory.CreateGrid(null);

        reduceMeshCheckBox = AppBootstrap.ControlFactory.CreateCheckBox(StringPool.GetString(313613150), ResourceStrings.ResourceString313701608(), true, string.Empty);
        reduceByInput = AppBootstrap.ControlFactory.CreateIntInput(StringPool.GetString(313613139), 20, 0, 100, 1, StringPool.GetString(313764406), false, string.Empty);
        reduceByLabel = AppBootstrap.ControlFactory.CreateLabel(ResourceStrings.ResourceString313701386());

        reduceGrid.AddColumns(new float[2] { 40, 60 });
        reduceGrid.AddRow(new object[] { reduceMeshCheckBox });
        reduceGrid.AddRow(new object[] { reduceByLabel });
        reduceGrid.AddRow(new object[] { reduceByInput });
        
        reduceGroup.AddChild(reduceGrid);

        // Order here is the order on the panel: mesh settings first, then reduction, then the base
        // layout.
        source.AddItems(new INamedObject[] { meshGroup, reduceGroup, layout });
    }

    protected override void OnInitialized() {
        // Every input that affects the cell size, the warning or the reduce-amount visibility
        // routes to OnSettingChanged; the run-after box is left out on purpose.
        resolutionInput.AddValueChanged(OnSettingChanged);
        reduceMeshCheckBox.AddSelectionChanged(OnSettingChanged);
        reduceByInput.AddValueChanged(OnSettingChanged);
        wallThicknessInput.AddValueChanged(OnSettingChanged);
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e) {
        // The same action both starts and cancels: with no job running it launches one, otherwise
        // it cancels the current task.
        if(!isRunning) {
            // Stops before any job is built when ReportItemsWithData returns false for the models
            // in view.
            if(!SelectionHelper.ReportItemsWithData(PrintSession.GetModelsForView().ToList())) return;
            HollowingSettings job = new HollowingSettings();

            job.ReduceBy = reduceByInput.GetValue();
            job.ReduceMesh = reduceMeshCheckBox.GetValue();

            job.WallThickness = wallThicknessInput.GetValue();
            job.Resolution = resolutionInput.GetValue();

            // The job takes its own list of the models in view, separate from the list passed to
            // the check above.
            job.selectedObjects = PrintSession.GetModelsForView().ToList();

            ShowRunningState();

            // Any result other than BackgroundWorkStarted puts the panel back to idle straight
            // away instead of leaving it in the running state.
            if(ToolbarCommands.Hollow.RunHollow(new ProgressCallback(ReportProgress), new CompletionCallback(OnHollowingCompleted), job) != CommandResult.BackgroundWorkStarted) {
                ShowIdleState(null);
            }
        } else {
            CancelCurrentTask();
        }
    }

    private void OnHollowingCompleted(bool cancelled, object result, string message) {
        // Everything below touches the document and the UI, so it runs on the main thread.
        SelectionHelper.InvokeOnMain(delegate {
            PrintSession.GetActiveOverlay().WriteLine(message);
            // The result is added only when the job was not cancelled and returned no message; any
            // message is treated as a failure and only written to the overlay.
            if(!cancelled && string.IsNullOrEmpty(message)) {
                var job = (CompositeNode) result;
                PrintSession.ActiveDocument.AddNode(job, false);
                if(runAfterCheckBox.GetValue()) {
                    ToolbarCommands.TransparentView.RaiseChanged();
                }
            }
            // Runs on every path, whether the job succeeded, failed or was cancelled, so the panel
            // always leaves the running state.
            FinishWithMessage(null);
        });
    }

    private void OnSettingChanged(object sender, EventArgs e) {
        // isLoaded is true only while UpdateView runs, so control events raised by its own changes
        // are ignored instead of calling it again.
        if(isLoaded)
            return;

        UpdateView();
    }

    private void OnSelectionChanged(SelectionChangedMessage message) {
        UpdateView();
    }

    protected override void RefreshPanel() => UpdateView();
    private void UpdateView() {
        // While an overlay is active, no refresh is done and the controls keep their last state.
        if(PrintSession.GetActiveOverlay() != null)
            return;

        isLoaded = true;

        OnActiveChanged(PrintSession.GetModelCountCategory() > 0);

        // The reduce amount is only shown while reduction is switched on.
        reduceByInput.SetIsVisible(reduceMeshCheckBox.GetValue());
        // Cleared before the loop so that a model that failed on an earlier refresh leaves no
        // stale warning.
        warningLabel.SetIsLocked(false);

        if(PrintSession.GetModelCountCategory() > 0) {
            // Starts at float.MinValue, so after the loop it holds the largest cell size over all
            // models in view.
            float max = float.MinValue;

            foreach(var item in PrintSession.GetModelsForView()) {
                // The resolution is turned into value / 3 − 33: a setting of 100 gives about 0,
                // and 400 gives about 100, before the bounding-box size and this number go to
                // ComputeCellSize.
                float aef = MarchingCubesMesher.ComputeCellSize(item.GetBoundingBox().GetSize(), resolutionInput.GetValue() / 3 - 33);
                // Despite its name, maxdim holds the smallest of the box's X, Y and Z extents.
                float maxdim = Math.Min(item.GetBoundingBox().GetSize().VectorX, Math.Min(item.GetBoundingBox().GetSize().Z, item.GetBoundingBox().GetSize().VectorY));

                max = Math.Max(aef, max);

                // Warns when fewer than four cells fit across the thinnest extent. Example: an
                // extent of 10 with a cell size of 3 gives 3.33, so the warning shows.
                if (maxdim / aef < 4) {
                    warningLabel.SetIsLocked(true);
                    warningLabel.SetTitle(ResourceStrings.LocalizedString0412());
                } else if (wallThicknessInput.GetValue() > maxdim / 3) {
                    warningLabel.SetTitle(ResourceStrings.LocalizedString127());
                    warningLabel.SetIsLocked(true);
                }
            }

            // Shows the largest cell size found, formatted with the pooled format string between
            // the pooled prefix and suffix.
            cellSizeLabel.SetTitle(ResourceStrings.ResourceText308() + StringPool.GetString(313760837) + max.ToString(StringPool.GetString(313717374)) + StringPool.GetString(313639793));
        } else {
            cellSizeLabel.SetTitle(string.Empty);
        }

        isLoaded = false;
    }

    public override void Dispose() {
        base.Dispose();
    }

    protected override void OnActiveChanged(bool active) {
        base.OnActiveChanged(active);
        // Hides both setting groups while no models are in view, since UpdateView passes whether
        // the model count is above zero.
        meshGroup.SetIsVisible(active);
        reduceGroup.SetIsVisible(active);
    }
}
