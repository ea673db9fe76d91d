/*
 * A panel for editing a nonlinear grayscale filter, with a live preview. It holds a path field, a
 * multiline filter text box, a picker that fills both, and three preview images. Every trigger
 * ends in ApplyFilter, which parses the text through the shared GrayscaleCalibration and, on
 * success, redraws all previews from its lookup table. Two plain setting property bags follow.
 */
using System;
using System.Collections.Generic;
using MiteZa.fsettings;

internal sealed class MachineSetupPanel : ControlPanelBase
{
	private Machine machine;

	/// <summary>
	/// Shared state: ApplyFilter parses into it and reads its filterTable, and the picker uses it
	/// to turn a chosen entry into filter text.
	/// </summary>
	private GrayscaleCalibration calibration;

	private GridLayout mainGrid;

	private Label2 fileGroup;

	private GridLayout fileGrid;

	private ExportSink fileNameField;

	private Label2 filterGroup;

	private GridLayout filterGrid;

	private TextBox2 filterTextBox;

	private IFileEntry fileEntry;

	private GridLayout previewGrid;

	private Label2 previewGroup;

	private ImageView stripsView;

	private ImageView filteredView;

	private GridLayout imageGrid;

	private ChartRenderer lookupChart;

	private ImageView chartView;

	/// <summary>
	/// Becomes true after the first successful ApplyFilter. In this class it is only ever set
	/// through SetLoaded.
	/// </summary>
	private bool loaded;

	/// <summary>
	/// The formula field and filter box start from the profile's grayscale filter; the calibration
	/// is built for the profile and machine. The picker compiles a formula over NonLinearFilter
	/// (the type ExportLookupTable evaluates). A stored table is drawn at once.
	/// </summary>
	public MachineSetupPanel(IPanelView view, PrintProfile profile, Machine machine) : base(view, ResourceStrings.ResourceText255(), true, true, false)
	{
		this.machine = machine;
		calibration = new GrayscaleCalibration(profile, machine);
		mainGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
		fileGroup = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.LocalizedString032(), null);
		fileGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
		fileNameField = AppBootstrap.ViewRegistry.CreatePathItem(string.Empty, string.Empty);
		fileNameField.SetName4(profile.NonLinearGrayScaleFilterFormula);
		filterGroup = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.ResourceText255(), null);
		filterGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
		filterTextBox = AppBootstrap.ViewRegistry.CreateTextItem(string.Empty, string.Empty);
		filterTextBox.SetText(profile.NonLinearGrayScaleFilter ?? string.Empty);
		fileEntry = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.LocalizedString032(), null, null);
		previewGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
		previewGroup = AppBootstrap.ViewRegistry.CreateGroupItem(string.Empty, null);
		stripsView = AppBootstrap.ViewRegistry.CreateImageItem(256, 64, null, null, null);
		filteredView = AppBootstrap.ViewRegistry.CreateImageItem(256, 64, null, null, null);
		imageGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
		chartView = AppBootstrap.ViewRegistry.CreateImageItem(256, 256, null, null, null);
		// One point per gray input level 0..255; ApplyFilter fills the outputs.
		lookupChart = new ChartRenderer();
		lookupChart.XValues = new float[256];
		lookupChart.YValues = new float[256];
		for (int i = 0; i < 256; i++)
		{
			lookupChart.XValues[i] = i;
		}
		BuildLayout();
		// The layout is built and the initial text is set before any handler is attached, so
		// filling the controls above does not run ApplyFilter through the change events.
		filterTextBox.AddChanged(new EventHandler(OnFilterChanged));
		fileNameField.AddChanged(new EventHandler(OnSourceChanged));
		// Images are rendered at the views' current pixel sizes, so resizing the strips view
		// re-renders everything to fit.
		stripsView.AddSizeChanged(new EventHandler(OnLayoutChanged));
		PickerContext picker = new PickerContext { owner = this, types = new List<Type> { typeof(NonLinearFilter) } };
		fileEntry.AddNameChanged(new EventHandler(picker.ShowPicker));
		// Skipped for an empty stored filter, so opening the panel without one parses nothing and
		// shows no error.
		if (!string.IsNullOrEmpty(profile.NonLinearGrayScaleFilter))
		{
			ApplyFilter();
		}
	}

	/// <summary>
	/// Stacks three groups vertically: the path field, the filter editor, and a preview. The
	/// preview splits 50/50 into strip images beside the lookup chart. The base chart is added as a
	/// separate item next to the main grid.
	/// </summary>
	private void BuildLayout()
	{
		InitializeCharts(true);
		fileGrid.AddColumns(new float[2] { 80f, 20f });
		fileGrid.AddRow(new object[1] { fileNameField });
		fileGroup.AddChild(fileGrid);
		filterGrid.AddColumns(new float[2] { 80f, 20f });
		filterTextBox.SetMultiline(true);
		filterTextBox.SetOrder(150);
		filterGrid.AddRow(new object[1] { filterTextBox });
		// The empty first cell places the picker in the narrow 20% column under the text box.
		filterGrid.AddRow(new object[2] { string.Empty, fileEntry });
		filterGroup.AddChild(filterGrid);
		imageGrid.AddColumns(new float[1] { 100f });
		imageGrid.AddRow(new object[1] { ResourceStrings.LocalizedString223() });
		imageGrid.AddRow(new object[1] { stripsView });
		imageGrid.AddRow(new object[1] { ResourceStrings.ResourceString313697813() });
		imageGrid.AddRow(new object[1] { filteredView });
		imageGrid.AddRow(new object[1] { string.Empty });
		previewGrid.AddColumns(new float[2] { 50f, 50f });
		previewGrid.AddRow(new object[2] { imageGrid, chartView });
		previewGroup.AddChild(previewGrid);
		mainGrid.AddColumns(new float[1] { 100f });
		mainGrid.AddRow(new object[1] { fileGroup });
		mainGrid.AddRow(new object[1] { filterGroup });
		mainGrid.AddRow(new object[1] { previewGroup });
		baseControl.AddItems(new INamedObject[2] { mainGrid, chart });
	}

	/// <summary>
	/// Text edits, path edits, strip-view resizes and the base primary change all run the same full
	/// parse and redraw.
	/// </summary>
	private void OnFilterChanged(object sender, EventArgs e)
	{
		ApplyFilter();
	}

	private void OnSourceChanged(object sender, EventArgs e)
	{
		ApplyFilter();
	}

	private void OnLayoutChanged(object sender, EventArgs e)
	{
		ApplyFilter();
	}

	/// <summary>
	/// On success it marks the filter active, then redraws the raw strips, the filtered bitmap and
	/// the 256-point curve, and sets loaded. On failure nothing is redrawn, so the previous images
	/// stay and only an error is shown.
	/// </summary>
	private void ApplyFilter()
	{
		if (calibration.TryParseFilter(filterTextBox.GetText()))
		{
			calibration.filterActive = true;
			stripsView.SetImage(calibration.RenderGrayscaleStrips(stripsView.GetWidth(), stripsView.GetHeight()));
			filteredView.SetImage(calibration.CreateFilteredBitmap(filteredView.GetWidth(), filteredView.GetHeight()));
			// One output per input level, so filterTable must hold at least 256 entries.
			for (int i = 0; i < 256; i++)
			{
				lookupChart.YValues[i] = calibration.filterTable[i];
			}
			chartView.SetImage(lookupChart.RenderChart(chartView.GetWidth(), chartView.GetHeight()));
			SetLoaded(true);
		}
		else
		{
			AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString069() + StringPool.GetString(313760837) + ResourceStrings.LocalizedString241());
		}
	}

	protected override void OnSecondaryChanged(object sender, EventArgs e)
	{
	}

	protected override void OnPrimaryChanged(object sender, EventArgs e)
	{
		ApplyFilter();
	}

	public bool IsLoaded()
	{
		return loaded;
	}

	public void SetLoaded(bool flag)
	{
		loaded = flag;
	}

	/// <summary>
	/// FileName returns the path field's value, while FilePath below returns the filter text box
	/// contents.
	/// </summary>
	public string FileName()
	{
		return fileNameField.GetName4();
	}

	public string FilePath()
	{
		return filterTextBox.GetText();
	}

	/// <summary>
	/// Carries the owning panel, whose fields ShowPicker updates, and the type list passed to the
	/// dialog.
	/// </summary>
	private sealed class PickerContext
	{
		public MachineSetupPanel owner;

		public List<Type> types;

		/// <summary>
		/// Opens the tree dialog seeded with the current path and the type filter. Only when
		/// PartTreeDialog.IsOpen reports true after Update does it store the chosen path, replace
		/// the filter text with the exported table, and re-run ApplyFilter; otherwise the panel is
		/// left unchanged.
		/// </summary>
		internal void ShowPicker(object sender, EventArgs e)
		{
			PartTreeDialog dialog = new PartTreeDialog(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313635669), true), ResourceStrings.ResourceText255() + StringPool.GetString(313760837) + ResourceStrings.LocalizedString032(), owner.fileNameField.GetName4(), types, null);
			dialog.Update();
			if (PartTreeDialog.IsOpen)
			{
				owner.fileNameField.SetName4(dialog.GetOutputPath());
				// ExportLookupTable reads the path back from the field, so the path must be stored
				// first.
				owner.filterTextBox.SetText(owner.calibration.ExportLookupTable(owner.fileNameField.GetName4()));
				owner.ApplyFilter();
			}
		}
	}
}

/// <summary>
/// A property bag for one setting: type name, current and default value, tooltip, display name, and
/// visible and enabled flags. Unset strings are null and the flags are false.
/// </summary>
internal sealed class SettingDefinition
{
	private string typeName;

	private string currentValue;

	private string defaultValue;

	private string toolTip;

	private string showName;

	private bool isVisible;

	private bool isEnabled;

	public string Type
	{
		get
		{
			return typeName;
		}
		set
		{
			typeName = value;
		}
	}

	public string currentvalue
	{
		get
		{
			return currentValue;
		}
		set
		{
			currentValue = value;
		}
	}

	public string defaultvalue
	{
		get
		{
			return defaultValue;
		}
		set
		{
			defaultValue = value;
		}
	}

	public string tooltip
	{
		get
		{
			return toolTip;
		}
		set
		{
			toolTip = value;
		}
	}

	public string showname
	{
		get
		{
			return showName;
		}
		set
		{
			showName = value;
		}
	}

	public bool visible
	{
		get
		{
			return isVisible;
		}
		set
		{
			isVisible = value;
		}
	}

	public bool enable
	{
		get
		{
			return isEnabled;
		}
		set
		{
			isEnabled = value;
		}
	}
}

/// <summary>
/// Has the same seven pass-through properties as SettingDefinition, backed by its own fields.
/// </summary>
internal sealed class SettingRecord
{
	private string typeName;

	private string currentValue;

	private string defaultValue;

	private string toolTip;

	private string showName;

	private bool isVisible;

	private bool isEnabled;

	public string Type
	{
		get
		{
			return typeName;
		}
		set
		{
			typeName = value;
		}
	}

	public string currentvalue
	{
		get
		{
			return currentValue;
		}
		set
		{
			currentValue = value;
		}
	}

	public string defaultvalue
	{
		get
		{
			return defaultValue;
		}
		set
		{
			defaultValue = value;
		}
	}

	public string tooltip
	{
		get
		{
			return toolTip;
		}
		set
		{
			toolTip = value;
		}
	}

	public string showname
	{
		get
		{
			return showName;
		}
		set
		{
			showName = value;
		}
	}

	public bool visible
	{
		get
		{
			return isVisible;
		}
		set
		{
			isVisible = value;
		}
	}

	public bool enable
	{
		get
		{
			return isEnabled;
		}
		set
		{
			isEnabled = value;
		}
	}
}
