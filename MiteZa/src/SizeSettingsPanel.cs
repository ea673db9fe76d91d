/*
 * A panel that starts a ComponentLabeler run on the first busy print job and shows its results. A
 * change in the secondary control clears the previous output, installs the labeler as the active
 * overlay and shows the running state. The labeler reports through ReportProgress and OnCompleted,
 * and OnCompleted hands the outcome to DialogRequest.ShowResult on the main thread. Selection
 * changes call RefreshPanel, which does nothing while an overlay is installed.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed partial class SizeSettingsPanel : ProgressDialogBase
{
    private Label2 groupLabel = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.ResourceString113(), null);
    private GridLayout grid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
    private TextBox2 nameBox = AppBootstrap.ViewRegistry.CreateTextItem(StringPool.GetString(313607967), string.Empty);
    private ImageView firstImage = AppBootstrap.ViewRegistry.CreateImageItem(100, 200, null, null, null);
    private ImageView secondImage = AppBootstrap.ViewRegistry.CreateImageItem(100, 200, null, null, null);
    private StatusLabel firstStatus = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
    private StatusLabel secondStatus = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);

    public SizeSettingsPanel(Document document)
    : base(document, ResourceStrings.ResourceString113(), typeof(GridPainter2))
    {
        Initialize();
        // The subscription is keyed by this instance's id, so each selection change reaches this
        // panel's RefreshPanel.
        MessageBus.GetInstance().Subscribe<SelectionChangedMessage>(new System.Action<SelectionChangedMessage>(OnSelectionChanged), GetInstanceId());
        RefreshPanel();
    }

    protected override void CreateControls()
    {
        InitializeControls(true);
        // Two equal columns. Rows are: a heading, the read-only name, two column captions, the two
        // result images and their two counts.
        grid.AddColumns(new float[] { 50f, 50f });
        grid.AddRow(new object[] { ResourceStrings.ResourceString114() });

        nameBox.MakeReadOnly();
        grid.AddRow(new object[] { ResourceStrings.LocalizedString253(), nameBox });
        grid.AddRow(new object[] { ResourceStrings.GetString067(), ResourceStrings.LocalizedString306() });
        grid.AddRow(new object[] { firstImage, secondImage });
        grid.AddRow(new object[] { firstStatus, secondStatus });
        firstImage.SetStretched(true);
        secondImage.SetStretched(true);
        firstImage.SetSelected(true);
        secondImage.SetSelected(true);
        groupLabel.AddChild(grid);
        source.AddItems(new INamedObject[] { groupLabel, layout });
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
    }

    protected override void OnSecondaryChanged(object sender, System.EventArgs e)
    {
        // A run starts only when the secondary file name differs from the resource text. When it
        // matches, the running task is cancelled instead.
        if (secondaryControl.GetFileName() != ResourceStrings.GetText234())
        {
            // Earlier results are cleared before the new run, so stale charts and counts never sit
            // beside a fresh run.
            secondStatus.SetText(string.Empty);
            firstStatus.SetText(string.Empty);
            secondImage.SetImage(null);
            firstImage.SetImage(null);
            nameBox.SetText(string.Empty);

            ProgressCallback progress = new ProgressCallback(ReportProgress);
            CompletionCallback completion = new CompletionCallback(OnCompleted);
            List<PrintJob> markers = PrintSession.Markers;

            // FirstOrDefault gives the first busy marker job, or null when none is busy.
            PrintSession.SetActiveOverlay(new ComponentLabeler(progress, completion, markers.Where(job => job.GetIsBusy()).FirstOrDefault()));

            ShowRunningState();
            // The overlay stays installed after SetActive(false), so RefreshPanel keeps returning
            // early while it is set.
            PrintSession.GetActiveOverlay().SetActive(false);
            return;
        }
        CancelCurrentTask();
    }

    private void OnNavigationRequested(NavigationRequest request)
    {
        CancelCurrentTask();
    }

    /// <summary>
    /// May be called off the main thread, so the arguments are copied into a DialogRequest and
    /// ShowResult is marshalled through InvokeOnMain.
    /// </summary>
    private void OnCompleted(bool isModal, object state, string message)
    {
        DialogRequest request = new DialogRequest();
        request.message = message;
        request.owner = this;
        request.isModal = isModal;
        request.state = state;
        SelectionHelper.InvokeOnMain(new System.Action(request.ShowResult));
    }

    private void OnSelectionChanged(SelectionChangedMessage message)
    {
        RefreshPanel();
    }

    /// <summary>
    /// isLoaded is true only for the duration of the OnActiveChanged call.
    /// </summary>
    protected override void RefreshPanel()
    {
        if (PrintSession.GetActiveOverlay() != null)
            return;
        isLoaded = true;
        List<PrintJob> markers = PrintSession.Markers;

        // Active only when exactly one job is busy. Example: 0 busy gives false, 1 gives true and
        // 2 gives false.
        base.OnActiveChanged(markers.Count(job => job.GetIsBusy()) == 1);
        isLoaded = false;
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    private sealed partial class DialogRequest
    {
        public string message;

        public SizeSettingsPanel owner;

        public bool isModal;

        public object state;

        /// <summary>
        /// Ends the run on the main thread. A finished check (ComponentLabeler passes the job as
        /// state and false as its first value) shows the islands and the largest regions per slice
        /// as bar charts, red and orange as the labeler marks them, with their counts.
        /// </summary>
        public void ShowResult()
        {
            owner.FinishWithMessage(message);
            // Only the message is shown for a modal run, for a state that is not a
            // SliceRendererBase, or for one whose settings holder is null.
            if (isModal || !(state is SliceRendererBase job) || job.settingsHolder == null)
                return;
            DisplaySettings result = job.settingsHolder;
            // Each chart is drawn at 100 by 200, the same size the two image items were created
            // with.
            owner.firstImage.SetImage(SkiaHelpers.DrawBarChart(100, 200, result.GetIslandIds(), SkiaSharp.SKColors.Red));
            owner.secondImage.SetImage(SkiaHelpers.DrawBarChart(100, 200, result.GetLargeAreaIds(), SkiaSharp.SKColors.Orange));
            owner.firstStatus.SetText(result.GetIslands().Count.ToString());
            owner.secondStatus.SetText(result.GetLargeAreas().Count.ToString());
        }
    }
}
