/*
 * Base for a panel that runs a long task, showing a progress bar, a primary button that is hidden
 * while running, a secondary button and a status caption. Subclasses build the controls with
 * InitializeControls, call ShowRunningState when work starts and FinishWithMessage when it ends,
 * and call ReportProgress in between. Progress updates and cancellation act only while
 * PrintSession's active overlay exists and is open, and finishing disposes and clears it. The two
 * state methods toggle main-form editing, lock state and button visibility, and isRunning records
 * which one ran last.
 */
using System;
using FwNT;
using FwNT.utils;

abstract class ProgressDialogBase : ComponentBase
{
    public ProgressDialogBase(Document source, string name, Type targetType) : base(source, name, targetType)
    {
    }

    #region Variables

    protected ProgressBar progressIndicator;
    protected bool showElapsedTime;
    protected bool isRunning = false;
    #endregion

    #region Methods

    protected void InitializeControls(bool addToLayout)
    {
        // The state methods use layout, primaryControl, secondaryControl and caption without null
        // checks, so this must run first.
        layout = AppBootstrap.ControlFactory.CreateGridLayout(null); // multicolumn row

        primaryControl = AppBootstrap.ControlFactory.CreateButton(new EventHandler(OnPrimaryClick), ResourceStrings.GetText280(),
            IconCache.GetIcon(typeof(CrossGuidePainter), default(int?)), null);

        secondaryControl = AppBootstrap.ControlFactory.CreateButton(new EventHandler(OnSecondaryChanged), ResourceStrings.ResourceText312(),
            IconCache.GetIcon(typeof(PolylineIconDrawer), default(int?)), null);

        caption = AppBootstrap.ControlFactory.CreateStatusLabel(StringPool.GetString(313760837));
        progressIndicator = AppBootstrap.ControlFactory.CreateProgressBar();

        // With addToLayout false the controls are created but not placed. Otherwise they are
        // arranged in three columns of widths 30, 40 and 30, with the caption on its own row.
        if (addToLayout)
        {
            layout.AddColumns(new float[] { 30f, 40f, 30f });
            layout.AddRow(new object[] { primaryControl, progressIndicator, secondaryControl });
            layout.AddRow(new object[] { caption });
        }
    }

    protected virtual void OnActiveChanged(bool active)
    {
        secondaryControl.SetIsVisible(active);
    }

    protected virtual void ShowRunningState()
    {
        isRunning = true;
        // OnActiveChanged(false) hides the secondary button, and the next lines show it again with
        // another icon and label. Overrides of OnActiveChanged still run, but the button ends up
        // visible.
        OnActiveChanged(false);
        progressIndicator.SetIsLocked(true);
        caption.SetIsLocked(true);
        secondaryControl.SetIsVisible(true);
        secondaryControl.SetPreview(IconCache.GetIcon(typeof(CrossGuidePainter), default(int?)));

        secondaryControl.SetFileName(ResourceStrings.GetText234());
        progressIndicator.SetValue(0);
        caption.SetFileName(StringPool.GetString(313760837));
        primaryControl.SetIsVisible(false);
        // Editing stays disabled until ShowIdleState re-enables it. Pending events are processed
        // so the control changes are handled at once.
        AppBootstrap.GetMainForm()?.SetEditingEnabled(false);
        source.ProcessPendingEvents();
        DebugDraw.LogDebugOutput(StringPool.GetString(313615941));
    }

    /// <summary>
    /// A navigation request is treated as a cancel.
    /// </summary>
    private void OnNavigationRequested(NavigationRequest request)
    {
        CancelCurrentTask();
    }

    protected virtual void ShowIdleState(string message)
    {
        AppBootstrap.GetMainForm()?.SetEditingEnabled(true);
        progressIndicator.SetIsLocked(false);
        progressIndicator.SetValue(0);
        primaryControl.SetIsVisible(true);
        OnActiveChanged(true);
        caption.SetIsLocked(false);
        caption.SetFileName(StringPool.GetString(313760837));

        // A null or empty message restores the default secondary label.
        if (string.IsNullOrEmpty(message))
            secondaryControl.SetFileName(ResourceStrings.ResourceText312());
        else
            secondaryControl.SetFileName(message);

        secondaryControl.SetIsVisible(true);
        secondaryControl.SetPreview(IconCache.GetIcon(typeof(PolylineIconDrawer), default(int?)));
        source.ProcessPendingEvents();

        DebugDraw.LogDebugOutput(StringPool.GetString(313615923));
        isRunning = false;
    }

    /// <summary>
    /// Kill the task after user presses cancel
    /// </summary>
    protected virtual void CancelCurrentTask()
    {
        // Does nothing unless an overlay is active and open. In that case it hides the secondary
        // button, calls Open2 on the overlay and relabels the button.
        if (PrintSession.GetActiveOverlay() != null && PrintSession.GetActiveOverlay().IsOpen())
        {
            secondaryControl.SetIsVisible(false);

            PrintSession.GetActiveOverlay()?.Open2();
            secondaryControl.SetFileName(ResourceStrings.GetText236());
            caption.SetFileName(StringPool.GetString(313760837));
        }
    }

    protected virtual void FinishWithMessage(string message)
    {
        // The overlay is disposed and cleared before returning to idle, so ReportProgress and
        // CancelCurrentTask do nothing afterwards.
        PrintSession.GetActiveOverlay()?.Dispose(); PrintSession.SetActiveOverlay(null);
        ShowIdleState(message);
        RefreshPanel();
    }

    protected virtual void ReportProgress(string message, int done, int total, string detail)
    {
        if (PrintSession.GetActiveOverlay() == null)
            return;

        if (!PrintSession.GetActiveOverlay().IsOpen())
            return;

        // Control updates are queued to the main thread, so the captured values are read only when
        // the callback runs.
        SelectionHelper.InvokeOnMain(() =>
        {
            // A total of 100 means done is already a percentage, and any other positive total
            // scales it (3 of 12 gives 25). A total of zero or less leaves done unchanged.
            // Clamping keeps the bar within 0 to 100, so 150 shows as 100.
            int percent = done;

            if (total != 100)
            {
                if (total > 0)
                {
                    percent = (done * 100) / total;
                }
            }

            progressIndicator.SetValue(MathUtil.Clamp(percent, 0, 100));

            if (showElapsedTime)
            {
                // Reassigns the captured message, prefixing it with the formatted current time.
                message = DateTime.Now.ToString(StringPool.GetString(313615954)) + StringPool.GetString(313760777) + message;
            }

            if (!string.IsNullOrEmpty(detail))
            {
                caption.SetFileName(message + StringPool.GetString(313760844) + detail + StringPool.GetString(313757229));
            }
            else
            {
                caption.SetFileName(message);
            }
        });
    }

    #endregion

    #region Destroy object

    public override void Dispose()
    {
        base.Dispose();
    }

    #endregion
}
