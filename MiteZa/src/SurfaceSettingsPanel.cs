/*
 * A settings panel that starts a MeshSliceJob over the models in view, using the chosen step and
 * offset, and keeps a size estimate up to date. Value changes, selection messages and RefreshPanel
 * all lead to Notify3DUpdate, which sizes the estimate from the largest bounding box.
 * OnSecondaryChanged starts the job when none is running and cancels it otherwise. OnJobCompleted
 * adds the resulting node to the active document on the main thread.
 */
using System;
using System.Linq;
using MiteZa.objects;

internal sealed class SurfaceSettingsPanel : ProgressDialogBase
{
    Label2 groupLabel;
    GridLayout grid;
    StatusLabel headerLabel;
    StatusLabel infoLabel;
    IValueControl sizeInput;
    NumericInput stepInput;
    StatusLabel offsetLabel;
    NumericInput offsetInput;
    StatusLabel volumeLabel;
    StatusLabel warningLabel;
    /// <summary>
    /// The estimate computed in Notify3DUpdate is shown at error level once it exceeds this bound.
    /// </summary>
    float volumeLimit = 4f;

    public SurfaceSettingsPanel(Document panel) : base(panel, ResourceStrings.LocalizedString0772(), typeof(MarkerOverlay))
    {
        Initialize();
        // Registered under this instance's id so that selection changes refresh the estimate.
        MessageBus.GetInstance().Subscribe<SelectionChangedMessage>(new Action<SelectionChangedMessage>(OnSelectionChanged), GetInstanceId());
        Notify3DUpdate();
    }

    protected override void CreateControls()
    {
        InitializeControls(true);
        groupLabel = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.LocalizedString0772(), null);
        grid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        headerLabel = AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.LocalizedString0782());
        infoLabel = AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.ResourceString313702382());

        sizeInput = AppBootstrap.ViewRegistry.CreateRangeToggleItem(StringPool.GetString(313617786), 100, 100, 300, 1, StringPool.GetString(313764406), false, string.Empty);
        stepInput = AppBootstrap.ViewRegistry.CreateBoxItem(StringPool.GetString(313617777), 0.1f, 0.01f, 5, 0.01f, StringPool.GetString(313765065), string.Empty);
        offsetLabel = AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.ResourceText304());
        offsetInput = AppBootstrap.ViewRegistry.CreateBoxItem(StringPool.GetString(313610657), 0f, -5f, 5f, 0.1f, StringPool.GetString(313765065), string.Empty);
        volumeLabel = AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.LocalizedString0792());

        warningLabel = AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.GetString179());
        warningLabel.SetAlertLevel(AlertLevel.Warning);

        // Two columns with widths 60 and 40; the step and offset inputs sit in the second column.
        grid.AddColumns(new float[] { 60f, 40f });
        grid.AddRow(new object[] { headerLabel });
        grid.AddRow(new object[] { ResourceStrings.LocalizedString0792(), stepInput });
        grid.AddRow(new object[] { offsetLabel, offsetInput });
        grid.AddRow(new object[] { volumeLabel });
        grid.AddRow(new object[] { warningLabel });
        groupLabel.AddChild(grid);

        source.AddItems(new INamedObject[] { groupLabel, layout });
    }

    protected override void OnInitialized()
    {
        sizeInput.AddValueChanged(new EventHandler(OnSizeChanged));

        stepInput.AddValueChanged(new EventHandler(OnStepChanged));
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
        if (!isRunning)
        {
            // Returns without starting a job when the models in view fail the data check.
            if (!SelectionHelper.ReportItemsWithData(PrintSession.GetModelsForView().ToList()))
            {
                return;
            }
            // The job becomes the active overlay, which also makes Notify3DUpdate skip its work
            // while that overlay is present.
            PrintSession.SetActiveOverlay(new MeshSliceJob(new ProgressCallback(ReportProgress), new CompletionCallback(OnJobCompleted), PrintSession.GetModelsForView().ToList(), stepInput.GetValue(), offsetInput.GetValue()));
            ShowRunningState();
            PrintSession.GetActiveOverlay().SetActive(false);
            return;
        }
        CancelCurrentTask();
    }

    private void OnJobCompleted(bool failed, object result, string message)
    {
        SelectionHelper.InvokeOnMain(() =>
        {
            PrintSession.GetActiveOverlay().WriteLine(message);
            // A node is added only for a successful run that returned no message, while the
            // message is written to the overlay in every case.
            if (!failed && string.IsNullOrEmpty(message))
            {
                var node = (CompositeNode)result;
                PrintSession.ActiveDocument.AddNode(node, false);
            }
            base.FinishWithMessage(null);
        });
    }

    private void OnSizeChanged(object sender, EventArgs e)
    {
        // isLoaded is true while Notify3DUpdate runs, so value changes raised during a refresh do
        // not start another refresh.
        if (isLoaded)
        {
            return;
        }
        Notify3DUpdate();
    }
    private void OnStepChanged(object sender, EventArgs e)
    {
        if (isLoaded) { return; }

        Notify3DUpdate();
    }

    private void OnSelectionChanged(SelectionChangedMessage a)
    {
        Notify3DUpdate();
    }

    protected override void RefreshPanel() => Notify3DUpdate();
    private void Notify3DUpdate()
    {
        if (PrintSession.GetActiveOverlay() != null)
        {
            return;
        }
        isLoaded = true;
        // The panel contents are visible only when at least one model is counted.
        OnActiveChanged(PrintSession.GetModelCountCategory() > 0);
        warningLabel.SetIsLocked(false);
        if (PrintSession.GetModelCountCategory() > 0)
        {
            Vector32 dsize = Vector32.Zero;
            foreach (StlModel dh in PrintSession.GetModelsForView())
            {
                // Keeps the model whose bounding box has the longest diagonal; the Zero check
                // lets the first model always be taken.
                if (dh.GetBoundingBox().Size().Length() > dsize.Length() || dsize == Vector32.Zero)
                {
                    dsize = dh.GetBoundingBox().Size();
                }
            }

            if (dsize != Vector32.Zero)
            {
                // Cell counts per axis are the extent divided by the step; a 100 by 100 by 100 box
                // at step 0.1 gives 1000 on each axis.
                float mx = dsize.VectorX / stepInput.GetValue();
                float my = dsize.VectorY / stepInput.GetValue();
                float mz = dsize.Z / stepInput.GetValue();

                // The estimate is 6 times the cell count divided by 1e9. A count of 1000 cubed
                // gives 6, which is above the limit of 4 and so shown as an error. A step of 0.2
                // gives 0.75, which stays at normal level.
                float volume = 6f * (mx * my * mz) / 1e9f;
                volumeLabel.SetTitle(ResourceStrings.GetText230() + StringPool.GetString(313760837) + volume.ToString(StringPool.GetString(313763359)) + StringPool.GetString(313617756));
                if (volume > volumeLimit) { volumeLabel.SetAlertLevel(AlertLevel.Error); }
                else { volumeLabel.SetAlertLevel(AlertLevel.Normal); }
            }
        }
        else { volumeLabel.SetTitle(StringPool.GetString(313760837)); }
        isLoaded = false;
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    protected override void OnActiveChanged(bool a)
    {
        base.OnActiveChanged(a);
        // Shows or hides the whole group along with the base activation change.
        groupLabel.SetIsVisible(a);
    }
}
