using System;
using MiteZa.fsettings;

internal sealed partial class PrintProfilePicker : ControlPanelBase
{
	private GridLayout layout;

	private ISelectableList<PrintProfile> profileList;

	public PrintProfile SelectedProfile;

	protected override void OnSecondaryChanged(object sender, EventArgs e)
	{
	}

	/// <summary>
	/// Copies the list's selection so callers can read SelectedProfile once the picker has been
	/// updated.
	/// </summary>
	protected override void OnPrimaryChanged(object sender, EventArgs e)
	{
		SelectedProfile = profileList.FSelectedObject;
	}

	private sealed class ProfileIdMatcher
	{
		public Guid? profileId;

		internal bool MatchesProfileId(PrintProfile profile)
		{
			// Throws when profileId has no value.
			return profile.PId.Equals(profileId.Value);
		}
	}
}
