using System;

/// <summary>
/// Licence activation dialog for a LicenseManager2 session, opened by LicenseHelpCommand while the
/// session is not activated. The key is entered in one box; OK asks the licence server through
/// LicenseManager2.ActivateWithKey and closes only when the server's answer validates. The dialog
/// itself never marks anything licensed: LicenseHelpCommand checks IsActivated again afterwards.
/// Texts are the ones LicenseHelpCommand's console activation uses.
/// </summary>
internal sealed class ViewHost : ControlPanelBase
{
    private readonly LicenseManager2 manager;

    private readonly GridLayout layout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);

    private readonly TextBox2 keyInput = AppBootstrap.ViewRegistry.CreateTextItem(StringPool.GetString(313594978), string.Empty);

    public ViewHost(IPanelView view, LicenseManager2 manager) : base(view, ResourceStrings.ResourceString213(), true, true, false)
    {
        this.manager = manager;
        InitializeCharts(true);
        layout.AddColumns(new float[] { 100f });
        layout.AddRow(new object[] { keyInput });
        baseControl.AddItems(new INamedObject[] { layout, chart });
        view.SetCanExecute(Activate);
    }

    /// <summary>
    /// Runs when OK is pressed. An empty key asks for the key again; any status other than Success
    /// is shown with its version number and the dialog stays open, so the key can be corrected or
    /// the dialog cancelled.
    /// </summary>
    private bool Activate()
    {
        string key = keyInput.GetText();
        if (string.IsNullOrEmpty(key))
        {
            AppBootstrap.GetLogger().ShowWarning(StringPool.GetString(313594978));
            return false;
        }

        TileRecord result = manager.ActivateWithKey(key);
        if (result.GetSource() == LicenseStatus.Success)
        {
            AppBootstrap.GetLogger().ShowInfo(StringPool.GetString(313595107));
            return true;
        }

        AppBootstrap.GetLogger().ShowError(result.GetSource().ToString() + StringPool.GetString(313760837) + result.GetVersion().ToString());
        return false;
    }

    protected override void OnPrimaryChanged(object sender, EventArgs e)
    {
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
    }
}
