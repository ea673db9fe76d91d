/*
 * Runs a mesh repair job over the models in view and shows its status and output. The constructor
 * makes the repair option usable only when the printer service exists and the repair tool file is
 * in the entry directory. Otherwise it hides, locks and selects the option and adds a note to the
 * status label. OnSecondaryChanged starts a job or, while one runs, cancels it. OnRepairCompleted
 * records the result and lists errors through InvokeOnMain. Selection messages refresh the panel
 * unless an overlay is active.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

internal sealed class StartupPage : ProgressDialogBase
{
    private Label2 groupLabel;

    private GridLayout layoutGrid;

    private StatusLabel statusLabel;

    private IPreviewItem repairOption;

    private TextBox2 outputBox;

    public StartupPage(Document document)
            : base(document, ResourceStrings.ResourceString313701783(), typeof(MeshRepairView))
    {
        // Initialize must run first, because the code below uses repairOption and statusLabel,
        // which are set in CreateControls.
        Initialize();
        string toolPath = AppBootstrap.GetEntryDirectory() + FileSystemUtils.GetDirectorySeparator() + MeshRepairJob.ToolFileName;
        if (AppBootstrap.GetPrinterService().Exists() && File.Exists(toolPath))
        {
            repairOption.SetIsVisible(true);
            repairOption.SetIsLocked(false);
            repairOption.SetIsSelected(false);
        }
        else
        {
            repairOption.SetIsVisible(false);
            repairOption.SetIsLocked(true);
            // When the tool can't run, the option is forced on and locked, so users can't change
            // it.
            repairOption.SetIsSelected(true);
            StatusLabel label = statusLabel;
            label.SetText(label.GetText() + ResourceStrings.ResourceText135());
        }

        // With a debugger attached, the option is locked in either branch, but it keeps the
        // selected state set above.
        if (Debugger.IsAttached)
        {
            repairOption.SetIsLocked(true);
        }

        // The subscription is keyed by this page's instance id.
        MessageBus.GetInstance().Subscribe<SelectionChangedMessage>(new Action<SelectionChangedMessage>(OnSelectionChanged), GetInstanceId());
        RefreshPanel();
    }

    protected override void CreateControls()
    {
        InitializeControls(true);
        groupLabel = AppBootstrap.ControlFactory.CreateGroup(ResourceStrings.ResourceString313701783(), null);
        layoutGrid = AppBootstrap.ControlFactory.CreateGrid(null);
        statusLabel = AppBootstrap.ControlFactory.CreateStatusLabel(ResourceStrings.ResourceString313701764());
        repairOption = AppBootstrap.ControlFactory.CreateCheckBox(StringPool.GetString(313611831), ResourceStrings.GetString120(), true, string.Empty);
        outputBox = AppBootstrap.ControlFactory.CreateTextBox(StringPool.GetString(313611819), string.Empty);
        outputBox.SetReadOnly(true);
        outputBox.SetMultiline(true);
        outputBox.SetOrder(100);
        layoutGrid.AddColumns(new float[] { 70f, 30f });
        layoutGrid.AddRow(new object[]
            { statusLabel });
        layoutGrid.AddRow(new object[]
            { repairOption });
        layoutGrid.AddRow(new object[]
            { outputBox });
        groupLabel.AddChild(layoutGrid);
        source.AddItems(new INamedObject[] { groupLabel, layout });
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
        if (!isRunning)
        {
            // If ReportItemsWithData returns false, nothing starts and the output box keeps its
            // old text.
            if (!SelectionHelper.ReportItemsWithData(PrintSession.GetModelsForView().ToList()))
            {
                return;
            }

            outputBox.SetText(string.Empty);
            showElapsedTime = true;
            // GetModelsForView is called again here, so the job gets a new list rather than the
            // one just checked.
            PrintSession.SetActiveOverlay(new MeshRepairJob(ReportProgress, OnRepairCompleted, PrintSession.GetModelsForView().ToList(),
                repairOption.GetIsSelected()));
            ShowRunningState();
            PrintSession.GetActiveOverlay().SetActive(false);
            return;
        }

        // A trigger while a job runs cancels it instead of starting another.
        CancelCurrentTask();
    }

    private void OnRepairCompleted(bool failed, object result, string message)
    {
        SelectionHelper.InvokeOnMain(() =>
        {
            // A message takes precedence: when one is present, failed and result are ignored and
            // only the message is written to the overlay.
            if (!string.IsNullOrEmpty(message))
            {
                PrintSession.GetActiveOverlay().WriteLine(message);
            }
            else if (!failed && result != null)
            {
                // A non-null result must be a ServiceState; the direct cast throws
                // InvalidCastException for any other type.
                var state = (ServiceState)result;
                if (state.GetConfig() != null)
                {
                    if (state.GetConfig().HasContent())
                    {
                        // A config is recorded only when it has content; a null or empty config is
                        // skipped.
                        PrintSession.ActiveDocument.RecordAction(state.GetConfig(), false);
                    }
                }

                if (state.GetErrors() != null)
                {
                    string text = string.Empty;
                    // Each error becomes one line, with a trailing newline; for example, errors
                    // "a" and "b" give "a", newline, "b", newline.
                    foreach (string line in state.GetErrors())
                    {
                        text += line + Environment.NewLine;
                    }
                    outputBox.SetText(text);
                }
            }
            // FinishWithMessage(null) runs on every path, including a failure with no message.
            FinishWithMessage(null);
        });
    }

    private void OnSelectionChanged(SelectionChangedMessage message)
    {
        RefreshPanel();
    }

    protected override void RefreshPanel()
    {
        // While a job's overlay is active, selection changes leave the panel as it is.
        if (PrintSession.GetActiveOverlay() != null)
        {
            return;
        }

        // isLoaded is true only while OnActiveChanged runs. The group is shown when
        // GetModelCountCategory is above zero.
        isLoaded = true;
        OnActiveChanged(PrintSession.GetModelCountCategory() > 0);
        isLoaded = false;
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    protected override void OnActiveChanged(bool active)
    {
        base.OnActiveChanged(active);
        groupLabel.SetIsVisible(active);
    }
}
