/*
 * Shows an editor for one attached-object support setting next to a chart. The primary change
 * handler writes the renderer's values into the profile and then disposes the renderer. The
 * secondary handler disposes it without writing.
 */
using System;

internal sealed class SupportPageView : ControlPanelBase
{
	private MiteZa.fsettings.SupportProfile profile;

	private MiteZa.objects.FAttachedObjectSettings settings;

	private SettingsRenderer renderer;

	public SupportPageView(IPanelView view, MiteZa.fsettings.SupportProfile profile, MiteZa.objects.FAttachedObjectSettings settings)
		: base(view, ResourceStrings.ResourceString185(), true, true, false)
	{
		// The renderer is created before InitializeLayout, which adds its ViewHost to the layout.
		renderer = new SettingsRenderer(settings);
		this.profile = profile;
		this.settings = settings;
		InitializeLayout();
		view.Caption(settings.GetLabel());
		view.SetIcon(settings.GetIcon());
	}

	private void InitializeLayout()
	{
		InitializeCharts(true);
		baseControl.SetWidth(500);
		baseControl.AddItems(new INamedObject[] { renderer.ViewHost });
		baseControl.AddItems(new INamedObject[] { chart });
	}

	public void ApplyProfile()
	{
		renderer.ApplyToProfile(profile);
	}

	public void ReleaseResources()
	{
		baseControl.Show();
	}

	protected override void OnPrimaryChanged(object sender, EventArgs e)
	{
		ApplyProfile();
		renderer.Dispose();
	}

	protected override void OnSecondaryChanged(object sender, EventArgs e)
	{
		renderer.Dispose();
	}
}
