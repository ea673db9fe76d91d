using System;
using System.Threading;

internal sealed class DelayedRefresh : ControlPanelBase
{
    private bool _isOpen;

    public int DelayMilliseconds;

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
