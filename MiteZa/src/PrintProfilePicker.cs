/*
 * Panel that lists print profiles and records the user's choice. The constructor puts the list in
 * a one-column grid, adds that grid and the chart to the base control, fills the list and
 * preselects the profile whose id matches selectedId. OnPrimaryChanged copies the list's selection
 * into SelectedProfile, which stays null until that event fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.fsettings;

internal sealed partial class PrintProfilePicker : ControlPanelBase
{
	private GridLayout layout;

	private ISelectableList<PrintProfile> profileList;

	/// <summary>
	/// Read by callers after the panel is shown; it stays null if no primary change occurred.
	/// </summary>
	public PrintProfile SelectedProfile;

	public PrintProfilePicker(IPanelView view, List<PrintProfile> profiles, Guid? selectedId) : base(view, string.Empty, true, true, false)
	{
		layout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
		profileList = AppBootstrap.ViewRegistry.CreateObjectItem<PrintProfile>(string.Empty, string.Empty);
		InitializeCharts(true);
		layout.AddColumns(new float[] { 100f });
		layout.AddRow(new object[] { profileList });
		baseControl.AddItems(new INamedObject[] { layout, chart });
		profileList.FObjects = profiles;
		// Without an id, or with one no listed profile has, the list keeps its first entry.
		if (selectedId.HasValue)
		{
			ProfileIdMatcher matcher = new ProfileIdMatcher();
			matcher.profileId = selectedId;
			PrintProfile selected = profiles.FirstOrDefault(new Func<PrintProfile, bool>(matcher.MatchesProfileId));
			if (selected != null)
				profileList.FSelectedObject = selected;
		}
	}

	protected override void OnSecondaryChanged(object sender, EventArgs e)
	{
	}

	protected override void OnPrimaryChanged(object sender, EventArgs e)
	{
		SelectedProfile = profileList.FSelectedObject;
	}

	private sealed class ProfileIdMatcher
	{
		public Guid? profileId;

		/// <summary>
		/// This is only called after the constructor has checked selectedId.HasValue, so reading
		/// Value here does not throw.
		/// </summary>
		internal bool MatchesProfileId(PrintProfile profile)
		{
			return profile.PId.Equals(profileId.Value);
		}
	}
}
