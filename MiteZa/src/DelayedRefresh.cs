using System;
using System.Threading;

internal sealed class DelayedRefresh : ControlPanelBase
{
    private bool _isOpen;

    public int DelayMilliseconds;

    /// <summary>
    /// No caller builds one yet (AppBootstrap.AppHost stays null until set). A click on the view
    /// brings its window to the front and marks it dirty; from then on RunDelayed may focus it.
    /// </summary>
    public DelayedRefresh(IPanelView view, int delayMilliseconds) : base(view, string.Empty, true, true, false)
    {
        DelayMilliseconds = delayMilliseconds;
        WindowActivator activator = new WindowActivator();
        activator.window = view;
        view.AddClicked(new EventHandler(activator.OnClicked));
        _isOpen = true;
    }

    public void RunDelayed()
    {
        // Does nothing until the panel is open.
        if (!_isOpen) return;
        // The wait is skipped on cross-platform runs and when the delay is zero or negative.
        if (DelayMilliseconds > 0 && !AppBootstrap.IsCrossPlatform)
            Thread.Sleep(DelayMilliseconds);
        baseControl.Focus();
    }

    protected override void OnPrimaryChanged(object sender, EventArgs e)
    {
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
    }

    private sealed class WindowActivator
    {
        public IPanelView window;

        internal void OnClicked(object sender, EventArgs e)
        {
            window.BringToFront();
            window.SetDirty(true);
        }
    }
}
