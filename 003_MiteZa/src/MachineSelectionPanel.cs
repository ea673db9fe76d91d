using System;

/// <summary>
/// Printer picker: a status label and machine list stacked in a side column, with a preview image
/// beside it.
/// </summary>
internal sealed class MachineSelectionPanel : ControlPanelBase
{
	private GridLayout mainLayout;

	private ImageView previewImage;

	private GridLayout sideLayout;

	private StatusLabel statusLabel;

	public MiteZa.fsettings.Machine SelectedMachine;

	private ISelectableList<MiteZa.fsettings.Machine> machineList;

	private static readonly int ThumbnailSize = 100;

	/// <summary>
	/// Lists the machines by name with the current one selected; the preview shows the selected
	/// machine's picture.
	/// </summary>
	public MachineSelectionPanel(IPanelView view) : base(view, ResourceStrings.ResourceText064(), true, true, false)
	{
		mainLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
		previewImage = AppBootstrap.ViewRegistry.CreateImageItem(ThumbnailSize, ThumbnailSize, null, null, null);
		sideLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
		statusLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
		machineList = AppBootstrap.ViewRegistry.CreateObjectItem<MiteZa.fsettings.Machine>(string.Empty, string.Empty);
		InitializeLayout();
		machineList.AddFinished(new EventHandler((sender, e) => previewImage.SetImage(machineList.FSelectedObject?.GetIcon(ThumbnailSize))));
		machineList.FObjects = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(PrintSession.GetAppSettings().Machines2, (MiteZa.fsettings.Machine m) => m.Name));
		machineList.FSelectedObject = PrintSession.GetCurrentMachine();
	}

	private void InitializeLayout()
	{
		InitializeCharts(true);
		statusLabel.AutoSize = true;
		previewImage.SetBackgroundColor(SkiaSharp.SKColors.White);
		previewImage.SetStretched(true);
		mainLayout.AddColumn(2, false, 100f);
		mainLayout.AddColumn(2, true, 110f);
		sideLayout.AddColumns(new float[1] { 100f });
		sideLayout.AddControls(new object[] { statusLabel });
		sideLayout.AddControls(new object[] { machineList });
		mainLayout.AddControls(new object[] { sideLayout, previewImage });
		((Document)baseControl).AddItems(new INamedObject[] { mainLayout, chart });
	}

	protected override void OnPrimaryChanged(object sender, EventArgs e)
	{
		// Selecting in the list copies the list's current object; clearing the secondary choice
		// resets it to null, so callers must handle a null machine.
		SelectedMachine = machineList.FSelectedObject;
	}

	protected override void OnSecondaryChanged(object sender, EventArgs e)
	{
		SelectedMachine = null;
	}
}
