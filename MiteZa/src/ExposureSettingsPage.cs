/*
 * Builds a panel of mesh-reduction options and uses it to start or cancel a slice-to-mesh
 * conversion of qualifying models. The constructor builds the controls, subscribes to selection
 * changes and TileRecord2 messages, and runs UpdateState. UpdateState shows the option section
 * only when no overlay is active and GetModels finds at least one model. The secondary action,
 * pressed while idle, copies the control values into a ReductionSettings, switches to the running
 * state and starts ToolbarCommands.SliceToMesh; pressed while running, it cancels. On completion
 * the message goes to the active overlay on the main thread and the dialog finishes, while the
 * isLoaded flag keeps message handlers from re-entering UpdateState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;

internal sealed class ExposureSettingsPage : ProgressDialogBase
{
    private Label2 section;
    private GridLayout grid;
    private StatusLabel statusLabel;
    private NumericInput xyResolutionInput;
    private IPreviewItem reduceMeshOption;
    private IntEditor reducePercentInput;
    private IPreviewItem keepSliceCurvesOption;

    public ExposureSettingsPage(Document document) : base(document, ResourceStrings.LocalizedString1302(), typeof(LinesAndTriangleDrawing))
    {
        Initialize();
        MessageBus.GetInstance().Subscribe<SelectionChangedMessage>(new Action<SelectionChangedMessage>(OnSelectionChanged), GetInstanceId());
        // TileRecord2 messages refresh the panel only when isLoaded is false, so one raised while
        // UpdateState is already running does not re-enter it.
        MessageBus.GetInstance().Subscribe<TileRecord2>(new Action<TileRecord2>(record =>
        {
            if (!isLoaded)
            {
                UpdateState();
            }
        }), GetInstanceId());
        UpdateState();
    }

    protected override void CreateControls()
    {
        // Runs before any control below is created; the section built here is later added next to
        // the inherited layout member.
        InitializeControls(true);
        this.section = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.LocalizedString1302(), null);
        this.grid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        this.statusLabel = AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.LocalizedString1312());
        this.xyResolutionInput = AppBootstrap.ViewRegistry.CreateBoxItem(StringPool.GetString(313617749), 0.1f, 0.05f, 1f, 0.01f, StringPool.GetString(313765065), string.Empty);
        this.reduceMeshOption = AppBootstrap.ViewRegistry.CreatePreviewItem(StringPool.GetString(313617728), ResourceStrings.ResourceString313726068(), true, string.Empty);
        this.reducePercentInput = AppBootstrap.ViewRegistry.CreateRangeItem(StringPool.GetString(313617713), 70, 0, 95, 1, StringPool.GetString(313764406), string.Empty);
        this.keepSliceCurvesOption = AppBootstrap.ViewRegistry.CreatePreviewItem(StringPool.GetString(313617697), ResourceStrings.LocalizedString286(), false, string.Empty);
        // Two columns, 40 and 60 wide. A row with one item holds a standalone control, and a row
        // with two puts the label text in the first column and its input in the second.
        this.grid.AddColumns(new float[]
        {
            40f,
            60f
        });
        this.grid.AddRow(new object[]
        {
            this.statusLabel
        });
        this.grid.AddRow(new object[]
        {
            ResourceStrings.GetString222(),
            this.xyResolutionInput
        });
        this.grid.AddRow(new object[]
        {
            this.reduceMeshOption
        });
        this.grid.AddRow(new object[]
        {
            ResourceStrings.ResourceString313701386(),
            this.reducePercentInput
        });
        this.grid.AddRow(new object[]
        {
            this.keepSliceCurvesOption
        });
        this.section.AddChild(this.grid);
        // The section is added first, then the inherited layout.
        this.source.AddItems(new INamedObject[]
        {
            this.section,
            this.layout
        });
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
    }

    private void OnSelectionChanged(SelectionChangedMessage message)
    {
        UpdateState();
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
        if (!this.isRunning)
        {
            // Control values are read once here, when the conversion is started.
            ReductionSettings settings = new ReductionSettings();
            settings.ReducePercent = this.reducePercentInput.GetValue();
            settings.XyResolution = this.xyResolutionInput.GetValue();
            settings.KeepSliceCurves = this.keepSliceCurvesOption.GetValue();
            settings.ReduceMesh = this.reduceMeshOption.GetValue();
            // GetModels is evaluated at this moment, so the list holds the models that qualify
            // when the action is pressed.
            settings.selectedObjects = this.GetModels();
            // The running state is shown before starting; if the command does not report
            // BackgroundWorkStarted, FinishWithMessage(null) ends that state at once.
            this.ShowRunningState();
            if (ToolbarCommands.SliceToMesh.StartConversion(new ProgressCallback(ReportProgress), new CompletionCallback(OnCompleted), settings) != CommandResult.BackgroundWorkStarted)
            {
                this.FinishWithMessage(null);
                return;
            }
        }
        else
        {
            // Pressing again while a task runs cancels it instead of starting a second one.
            this.CancelCurrentTask();
        }
    }

    private void OnCompleted(bool success, object result, string message)
    {
        // The result comes from background work, so the overlay write and FinishWithMessage are
        // posted to the main thread.
        SelectionHelper.InvokeOnMain(new Action(() =>
        {
            PrintSession.GetActiveOverlay().WriteLine(message);
            base.FinishWithMessage(null);
        }));
    }

    private void OnModelsChanged(object sender, EventArgs e)
    {
        // Same re-entry guard as the TileRecord2 handler in the constructor.
        if (!isLoaded)
        {
            UpdateState();
        }
    }

    /// <summary>
    /// Only selected slice-curve parts (kinds SliceCurves, SliceContours, SliceLayers) count. The
    /// list is empty when none qualify.
    /// </summary>
    private List<StlModel> GetModels()
    {
        // A model qualifies when GetIsStale() is true and GetMode() is one of the three slice
        // kinds; the result keeps the order of PrintSession.Models.
        return PrintSession.Models
            .Where(model => model.GetIsStale())
            .Where(model => model.GetMode() == ObjectKind.SliceCurves || model.GetMode() == ObjectKind.SliceContours || model.GetMode() == ObjectKind.SliceLayers)
            .ToList();
    }

    /// <summary>
    /// Refreshes triggered by the base class go through the same overlay check and re-entry guard.
    /// </summary>
    protected override void RefreshPanel() => UpdateState();
    private void UpdateState()
    {
        // While an overlay is active, the section keeps its current visibility.
        if (PrintSession.GetActiveOverlay() != null)
        {
            return;
        }
        // isLoaded is true only around the call below, so handlers fired meanwhile skip
        // UpdateState. For example, zero qualifying models passes false and hides the section.
        isLoaded = true;
        int count = GetModels().Count;
        OnActiveChanged(count > 0);
        isLoaded = false;
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    protected override void OnActiveChanged(bool active)
    {
        base.OnActiveChanged(active);
        // Section visibility follows the active flag once the base handling is done.
        this.section.SetIsVisible(active);
    }
}
