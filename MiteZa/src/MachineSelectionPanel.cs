/*
 * Shows a list of machines beside a preview image and records which machine was chosen. The
 * constructor creates the widgets, lays them out, hooks the list's finished event and then fills
 * the list; each such event renders a thumbnail of the selected machine into the preview.
 * OnPrimaryChanged copies the list selection into SelectedMachine and OnSecondaryChanged clears
 * it, so callers should read SelectedMachine after one of those has run.
 */
using System;
using System.Linq;

internal sealed class MachineSelectionPanel : ControlPanelBase
{
	private GridLayout mainLayout;

	private ImageView previewImage;

	private GridLayout sideLayout;

	private StatusLabel statusLabel;

	public MiteZa.fsettings.Machine SelectedMachine;

	private ISelectableList<MiteZa.fsettings.Machine> machineList;

	/// <summary>
	/// Used both for the image control's size and for the thumbnail rendered into it.
	/// </summary>
	private static readonly int ThumbnailSize = 100;

	/// <summary>
	/// Lists every configured machine except the given one (the machine whose profiles are being
	/// copied), sorted by name; the preview shows the thumbnail of the machine picked.
	/// </summary>
	public MachineSelectionPanel(IPanelView view, MiteZa.fsettings.Machine current) : base(view, string.Empty, true, true, false)
	{
		// The widgets must exist before InitializeLayout places them.
		mainLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
		sideLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
		statusLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
		machineList = AppBootstrap.ViewRegistry.CreateObjectItem<MiteZa.fsettings.Machine>(string.Empty, string.Empty);
		previewImage = AppBootstrap.ViewRegistry.CreateImageItem(ThumbnailSize, ThumbnailSize, null, null, null);
		InitializeLayout();
		machineList.AddFinished(new EventHandler(OnMachineSelected));
		// Excludes the passed machine by != comparison and sorts the rest by Name; the list is
		// built once here, so machines added later do not appear.
		machineList.FObjects = PrintSession.GetAppSettings().Machines2.Where((MiteZa.fsettings.Machine m) => m != current).OrderBy((MiteZa.fsettings.Machine m) => m.Name).ToList();
	}

	private void OnMachineSelected(object sender, EventArgs e)
	{
		MiteZa.fsettings.Machine machine = machineList.FSelectedObject;
		// With no selection the preview is cleared instead of rendered.
		previewImage.SetImage(machine == null ? null : MachineHelpers.RenderMachineThumbnail(machine, ThumbnailSize, false, false));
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
		// The left column stacks the label above the list and the right column holds the preview;
		// the chart is then added to baseControl after the main grid.
		mainLayout.AddControls(new object[] { sideLayout, previewImage });
		baseControl.AddItems(new INamedObject[] { mainLayout, chart });
	}

	protected override void OnPrimaryChanged(object sender, EventArgs e)
	{
		// Null if the list has no selection at that moment.
		SelectedMachine = machineList.FSelectedObject;
	}

	protected override void OnSecondaryChanged(object sender, EventArgs e)
	{
		SelectedMachine = null;
	}
}
