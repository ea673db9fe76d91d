/*
 * A panel with a status label and a progress bar above a chart, updated by a report session. Its
 * three Schedule methods post their work through SelectionHelper.InvokeOnMain. AttachSession must
 * come before any close check, because CanClose reads the stored session.
 */
using System;
internal sealed class SessionView : ControlPanelBase
{
    private IReportSession session;

    public object pendingValue;

    private GridLayout layout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);

    private StatusLabel statusLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);

    private ProgressBar progressBar = AppBootstrap.ViewRegistry.CreateSeparatorItem();

    public SessionView(IPanelView view, string title)
        : base(view, title, false, true, false)
    {
        // The layout is built before CanClose is registered as the view's close validator.
        BuildLayout();
        view.SetValidator(CanClose);
    }

    private void BuildLayout()
    {
        // Sets up chart and primarySeries from the base class, which the lines below use.
        InitializeCharts(true);
        baseControl.SetWidth(400);
        layout.AddColumns(new float[] { 100f });
        layout.AddControls(new object[] { statusLabel });
        layout.AddControls(new object[] { progressBar });
        primarySeries.SetIsLocked(false);
        progressBar.SetIsLocked(true);
        baseControl.AddItems(new INamedObject[] { layout, chart });
    }

    protected override void OnPrimaryChanged(object sender, EventArgs e)
    {
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
    }

    public void ScheduleTrackUpdate(string label, int value, int maximum, string detail)
    {
        SelectionHelper.InvokeOnMain(delegate
        {
            statusLabel.SetText(label);
            progressBar.SetMaximum(maximum);
            progressBar.SetValue(value);
        });
    }

    public void ScheduleValueUpdate(bool flag, object value, string message)
    {
        SelectionHelper.InvokeOnMain(delegate
        {
            // Writes the message to the active overlay if one exists and then clears it, so a
            // later call finds none and writes nothing.
            PrintSession.GetActiveOverlay()?.WriteLine(message);
            PrintSession.SetActiveOverlay(null);
            progressBar.SetValue(0);
            // Kept in the public field until the next value update replaces it.
            pendingValue = value;
            baseControl.Reset();
        });
    }

    public void ScheduleRelease(bool flag, string message)
    {
        SelectionHelper.InvokeOnMain(delegate
        {
            PrintSession.GetActiveOverlay()?.WriteLine(message);
            PrintSession.SetActiveOverlay(null);
            progressBar.SetValue(0);
            baseControl.Reset();
        });
    }

    public bool CanClose()
    {
        if (session.IsOpen())
        {
            // An open session vetoes the close: Open2 is called on it and false is returned.
            session.Open2();
            return false;
        }
        return true;
    }

    public void AttachSession(IReportSession reportSession)
    {
        session = reportSession;
        // The session becomes the shared active overlay and starts inactive. The value and release
        // updates later write their message to it and clear it.
        PrintSession.SetActiveOverlay(reportSession);
        PrintSession.GetActiveOverlay().SetActive(false);
        base.Update();
    }
}
