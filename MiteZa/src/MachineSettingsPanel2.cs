/*
 * Builds a panel for choosing the current machine and its print, material and support profiles,
 * with the machine's picture beside them. The constructor creates the lists and labels and lays
 * them out. It hooks machine selection, then fills and selects the machine list. Picking a machine
 * refreshes the thumbnail, the three profile lists and a size line. OnPrimaryChanged writes the
 * choices back to PrintSession. Material and support choices are written only under the same
 * conditions that are passed to SetIsLocked for their controls.
 */
using System;
using System.Linq;
using MiteZa.fsettings;

internal sealed class MachineSettingsPanel2 : ControlPanelBase
{
	private GridLayout layoutGrid;

	private GridLayout settingsGrid;

	private ISelectableList<Machine> machineList;

	private ISelectableList<PrintProfile> printProfileList;

	private ISelectableList<PrintProfile> materialProfileList;

	private ISelectableList<SupportProfile> supportProfileList;

	private StatusLabel infoLabel;

	private StatusLabel machineLabel;

	private StatusLabel profileLabel;

	private StatusLabel materialLabel;

	private StatusLabel supportLabel;

	private ImageView machineImage;

	public MachineSettingsPanel2(IPanelView view) : base(view, ResourceStrings.ResourceText064(), true, true, false)
	{
		layoutGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
		settingsGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
		// Lists are created with empty strings; the bold labels placed above them in the grid
		// carry the headings.
		machineList = AppBootstrap.ViewRegistry.CreateObjectItem<Machine>(string.Empty, string.Empty);
		printProfileList = AppBootstrap.ViewRegistry.CreateObjectItem<PrintProfile>(string.Empty, string.Empty);
		materialProfileList = AppBootstrap.ViewRegistry.CreateObjectItem<PrintProfile>(string.Empty, string.Empty);
		supportProfileList = AppBootstrap.ViewRegistry.CreateObjectItem<SupportProfile>(string.Empty, string.Empty);
		infoLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
		machineLabel = AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.ResourceText064());
		profileLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
		materialLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
		supportLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
		// The 150 by 150 size matches the 150-pixel thumbnail rendered in OnMachineSelected.
		machineImage = AppBootstrap.ViewRegistry.CreateImageItem(150, 150, null, null, null);
		InitializeLayout();
		// Must be attached before the machine list is filled and selected, or the profile lists
		// would never be filled for the initial machine.
		machineList.AddFinished(new EventHandler(OnMachineSelected));
		// Selecting the current machine raises OnMachineSelected, which fills the profile lists
		// that the current profiles are then selected in.
		machineList.FObjects = PrintSession.GetAppSettings().Machines2.OrderBy((Machine m) => m.Name).ToList();
		machineList.FSelectedObject = PrintSession.GetCurrentMachine();
		// The profile selections come after the machine selection because their lists only hold
		// that machine's profiles once OnMachineSelected has run.
		printProfileList.FSelectedObject = PrintSession.GetCurrentPrintProfile();
		supportProfileList.FSelectedObject = PrintSession.GetCurrentSupportProfile();
		// The material profile is preselected only when the session has one, so a null is never
		// pushed into the list.
		if (PrintSession.MaterialPrintProfile != null)
			materialProfileList.FSelectedObject = PrintSession.MaterialPrintProfile;
	}

	/// <summary>
	/// Sets the label texts and styles, builds a single-column settings grid, puts it next to the
	/// machine image in layoutGrid, and adds that grid and the chart to the base control.
	/// </summary>
	private void InitializeLayout()
	{
		InitializeCharts(true);
		profileLabel.SetText(UiTheme.GetTitleOrDefault());
		materialLabel.SetText(UiTheme.GetSubtitleOrDefault());
		// All four lists share a depth of 250 so they line up in the one settings column.
		int listWidth = 250;
		machineList.SetDepth(listWidth);
		printProfileList.SetDepth(listWidth);
		materialProfileList.SetDepth(listWidth);
		supportProfileList.SetDepth(listWidth);
		machineImage.SetStretched(true);
		machineLabel.SetBold(true);
		profileLabel.SetBold(true);
		materialLabel.SetBold(true);
		supportLabel.SetBold(true);
		// Column widths are 100 and 150; the 150 matches the 150-pixel machine image that goes in
		// the second cell.
		layoutGrid.AddColumn(2, false, 100f);
		layoutGrid.AddColumn(2, true, 150f);
		settingsGrid.AddColumns(new float[1] { 100f });
		settingsGrid.AddRow(machineLabel);
		settingsGrid.AddRow(machineList);
		// This pooled-string row separates the machine group from the profile groups, and the same
		// string is repeated before the support group.
		settingsGrid.AddRow(StringPool.GetString(313760837));
		settingsGrid.AddRow(profileLabel);
		settingsGrid.AddRow(printProfileList);
		settingsGrid.AddRow(materialLabel);
		settingsGrid.AddRow(materialProfileList);
		settingsGrid.AddRow(StringPool.GetString(313760837));
		settingsGrid.AddRow(supportLabel);
		settingsGrid.AddRow(supportProfileList);
		settingsGrid.AddRow(infoLabel);
		// One row: the whole settings column in the first cell and the image in the second.
		layoutGrid.AddRow(settingsGrid, machineImage);
		baseControl.AddItems(new INamedObject[] { layoutGrid, chart });
		// Both support controls take their lock state from GetShowLegend, the same flag
		// OnPrimaryChanged checks before writing the support profile.
		supportLabel.SetIsLocked(UiTheme.GetShowLegend());
		supportProfileList.SetIsLocked(UiTheme.GetShowLegend());
	}

	/// <summary>
	/// Shows the chosen machine's thumbnail and refills the print, support and material lists from
	/// that machine. Support profiles are sorted by SName here, while the other two lists come
	/// sorted from MachineHelpers.
	/// </summary>
	private void OnMachineSelected(object a, EventArgs d)
	{
		Machine machine = machineList.FSelectedObject;
		machineImage.SetImage(MachineHelpers.RenderMachineThumbnail(machine, 150, false, false));
		printProfileList.FObjects = MachineHelpers.GetPrimaryProfilesSorted(machine);
		supportProfileList.FObjects = machine.supportprofiles.OrderBy<SupportProfile, string>((SupportProfile profile) => profile.SName).ToList();
		materialProfileList.FObjects = MachineHelpers.GetSecondaryProfilesSorted(machine);
		// The lock state follows MaterialCount > 1, so with one material the flag passed is false.
		materialLabel.SetIsLocked(machine.MaterialCount > 1);
		materialProfileList.SetIsLocked(machine.MaterialCount > 1);
		// Builds a two-line text. The first line is a resource string plus a pooled suffix. The
		// second line holds SizeX, SizeY and SizeZ, each formatted with the same pooled format
		// string, joined by one pooled separator and ended with a pooled suffix.
		infoLabel.SetText(string.Concat(ResourceStrings.ResourceString313702831(), StringPool.GetString(313761014), Environment.NewLine, ((float)machine.SizeX).ToString(StringPool.GetString(313640000)), StringPool.GetString(313570965), ((float)machine.SizeY).ToString(StringPool.GetString(313640000)), StringPool.GetString(313570965), ((float)machine.SizeZ).ToString(StringPool.GetString(313640000)), StringPool.GetString(313639793)));
	}

	/// <summary>
	/// Left empty, so secondary changes do not update the session from this panel.
	/// </summary>
	protected override void OnSecondaryChanged(object a, EventArgs d)
	{
	}

	/// <summary>
	/// Machine and print profile are always written. Support is written only when GetShowLegend is
	/// true and a profile is selected. Material is written only when the machine, read after
	/// SelectMachine, has more than one material and a profile is selected.
	/// </summary>
	protected override void OnPrimaryChanged(object a, EventArgs d)
	{
		PrintSession.SelectMachine(machineList.FSelectedObject.Id);
		PrintSession.SelectPrintProfile(printProfileList.FSelectedObject.PId);
		if (UiTheme.GetShowLegend() && supportProfileList.FSelectedObject != null)
		{
			PrintSession.SelectSupportProfile(supportProfileList.FSelectedObject.SId);
		}
		if (PrintSession.GetCurrentMachine().MaterialCount > 1 && materialProfileList.FSelectedObject != null)
		{
			PrintSession.SelectMaterialProfile(materialProfileList.FSelectedObject.PId);
		}
	}
}
