internal sealed partial class SupportModePanel : ControlPanelBase
{
	/// <summary>
	/// Starts in open mode, so GetMode returns that until an option handler or SetMode changes it.
	/// </summary>
	private SupportModeKind mode = SupportModeKind.SelectedInOpenMode;
	
	/// <summary>
	/// These controls are created by field initializers through the shared control factory, which
	/// runs before the base constructor.
	/// </summary>
	private GridLayout gridLayout = AppBootstrap.ControlFactory.CreateGridLayout(null);
	
	private IFileEntry nowarpOption = AppBootstrap.ControlFactory.CreateEntry(null, ResourceStrings.ResourceText274(), null, null);
	
	private IFileEntry openOption = AppBootstrap.ControlFactory.CreateEntry(null, ResourceStrings.ResourceText240(), null, null);
	
	private IFileEntry supportOption = AppBootstrap.ControlFactory.CreateEntry(null, ResourceStrings.GetString225(), null, null);
	
	private IFileEntry closedOption = AppBootstrap.ControlFactory.CreateEntry(null, ResourceStrings.GetString226(), null, null);
	
	public SupportModePanel(string title, string description) : 
			base(AppBootstrap.Dialogs2.GetIcon(StringPool.GetString(313634964), true), 
			title, true, true, false)
	{
		SetDescription(description);
		// Each option gets a handler on its name-changed event. Every handler stores one mode and
		// then calls baseControl.Reset, in that order.
		openOption.AddNameChanged(new System.EventHandler(OnOpenModeSelected));
		nowarpOption.AddNameChanged(new System.EventHandler(OnNowarpModeSelected));
		closedOption.AddNameChanged(new System.EventHandler(OnClosedModeSelected));
		supportOption.AddNameChanged(delegate(object sender, System.EventArgs e)
		{
			SetMode(SupportModeKind.SelectedInSupportMode);
			baseControl.Reset();
		});
	}

	public SupportModeKind GetMode()
    {
        return mode;
    }

    /// <summary>
    /// Only stores the value. Unlike the option handlers, it does not call baseControl.Reset.
    /// </summary>
    public void SetMode(SupportModeKind value)
    {
        mode = value;
    }

	private void OnClosedModeSelected(object sender, System.EventArgs e)
	{
		SetMode(SupportModeKind.SelectedInClosedMode1);
		baseControl.Reset();
	}
	private void OnNowarpModeSelected(object sender, System.EventArgs e)
	{
		SetMode(SupportModeKind.SelectedInNowarpMode);
		baseControl.Reset();
	}
	
	private void OnOpenModeSelected(object sender, System.EventArgs e)
	{
		SetMode(SupportModeKind.SelectedInOpenMode);
		baseControl.Reset();
	}

	/// <summary>
	/// Left empty, so changes to the primary and secondary values have no effect in this panel.
	/// </summary>
	protected override void OnPrimaryChanged(object sender, System.EventArgs e)
	{
	}

	protected override void OnSecondaryChanged(object sender, System.EventArgs e)
	{
	}
}
