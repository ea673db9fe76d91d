/*
 * Holds three kinds of code: JSON-mapped parameter descriptors, a settings record that writes its
 * fields in a fixed order, and editor commands built on DocumentBase. ControlParameter,
 * DisplayParameter and ScalarParameter have the same numeric shape, and FlagParameter is their
 * boolean form. In SliceCurveJoinCommand, OnChanged installs a SelectionTool whose two callbacks
 * lead back into the command. SubmitSelection turns the picked items into one CompositeNode and
 * records it on the active document. OnSelectionCanceled only clears the active state.
 */
using System;
using System.Text.Json.Serialization;

/// <summary>
/// Plain property bag with no logic. Only "type" and "unit" have explicit JSON keys, and with
/// default System.Text.Json options the other properties keep their names as written, such as
/// currentvalue.
/// </summary>
internal sealed class ControlParameter
{
	private string parameterType;

	[JsonPropertyName("type")]
	public string ParameterType
	{
		get
		{
			return parameterType;
		}
		set
		{
			parameterType = value;
		}
	}

	/// <summary>
	/// The setters store values as given, so nothing here keeps minvalue &lt;= currentvalue &lt;=
	/// maxvalue or makes stepvalue positive.
	/// </summary>
	private double currentValue;

	private double defaultValue;

	private double maxValue;

	private double minValue;

	public double currentvalue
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

	public double defaultvalue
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

	public double maxvalue
	{
		get
		{
			return maxValue;
		}
		set
		{
			maxValue = value;
		}
	}

	public double minvalue
	{
		get
		{
			return minValue;
		}
		set
		{
			minValue = value;
		}
	}

	/// <summary>
	/// These alarm limits are stored separately from minvalue and maxvalue, and nothing here
	/// relates the two pairs.
	/// </summary>
	private double maxAlarmValue;

	private double minAlarmValue;

	private double stepValue;

	private int decimalPlaces;

	public double maxalarmvalue
	{
		get
		{
			return maxAlarmValue;
		}
		set
		{
			maxAlarmValue = value;
		}
	}

	public double minalarmvalue
	{
		get
		{
			return minAlarmValue;
		}
		set
		{
			minAlarmValue = value;
		}
	}

	public double stepvalue
	{
		get
		{
			return stepValue;
		}
		set
		{
			stepValue = value;
		}
	}

	/// <summary>
	/// The @ is needed because decimal is a C# keyword; the property's name, and its default JSON
	/// key, is plain "decimal".
	/// </summary>
	public int @decimal
	{
		get
		{
			return decimalPlaces;
		}
		set
		{
			decimalPlaces = value;
		}
	}

	private string toolTip;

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

	private string showName;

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

	private string unit;

	[JsonPropertyName("unit")]
	public string Unit
	{
		get
		{
			return unit;
		}
		set
		{
			unit = value;
		}
	}

	private bool isVisible;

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

	private bool isEnabled;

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
/// WriteProperties has no matching read here, so the order of its Write calls alone fixes the
/// layout of the written data.
/// </summary>
[FileType(MiteZa.io.FTypes.IfTestObj2)]
internal sealed class SerializableItemList : SettingsData, IPersistable
{
	private PropertyList primaryItems = new PropertyList();

	private int primaryValue = 2;

	private int secondaryValue = 22;

	private PropertyList secondaryItems = new PropertyList();

	private Vector32 offset = Vector32.Zero;

	private ColorValue color = ColorValue.Default;

	/// <summary>
	/// Read through PropertyCount and passed to TypeRegistry.ApplyDepth. It changes only through
	/// SetPropertyCount2. The default of 6 equals the number of Write calls that follow ApplyDepth.
	/// </summary>
	private short propertyCount = 6;

	private ColorValue GetColor()
	{
		return color;
	}

	public short PropertyCount
	{
		get
		{
			return propertyCount;
		}
	}

	public void SetPropertyCount2(short count)
	{
		propertyCount = count;
	}

	public void WriteProperties(DataWriter writer)
	{
		// While TypeRegistry.IsValidating is true, the base class's properties are left out, and
		// only this class's fields follow the depth call.
		if (!TypeRegistry.IsValidating)
		{
			base.WriteProperties(writer);
		}
		TypeRegistry.ApplyDepth(writer, PropertyCount);
		// The order is two lists, then two ints, then the offset, then the color; swapping any two
		// writes changes the output layout.
		writer.Write<PropertyList>(primaryItems);
		writer.Write(primaryValue);
		writer.Write(secondaryValue);
		writer.Write<PropertyList>(secondaryItems);
		writer.Write(offset);
		writer.Write(GetColor());
	}
}
/// <summary>
/// Lets the user pick slice curves and records the picks on the active document as one action.
/// </summary>
[MenuItem(CommandCategory.SliceCurves, "\r\n        This command allows you to join slice curves to one part. If you have sliced parts like SLC,CLI,SVG this can be used to manipulate the sliced curves. \r\n", 0)]
internal sealed class SliceCurveJoinCommand : DocumentBase
{
	private SelectionTool selectionTool;

	/// <summary>
	/// All names come from StringPool by number. The item type is set to GridCrossCanvas.
	/// </summary>
	public SliceCurveJoinCommand()
		: base(StringPool.GetString(313781838))
	{
		SetTag(StringPool.GetString(313701878));
		SetDescription(StringPool.GetString(313701854));
		DefaultHeight = 1186;
		SetCategory(ResourceStrings.LocalizedString1292());
		SetItemType(typeof(GridCrossCanvas));
	}

	/// <summary>
	/// Appends the tenant label to the localized tool name. GetToolDescription works the same way
	/// but uses the normalized label.
	/// </summary>
	public override string GetToolName()
	{
		string text = ResourceStrings.ResourceString313701878();
		return text + GetTenantLabel();
	}

	public override string GetToolDescription()
	{
		string text = ResourceStrings.ResourceString313701854();
		return text + GetTenantLabelNormalized();
	}

	/// <summary>
	/// Either of the two white-label values makes the command available without a license check;
	/// for any other label, HasPaidLicense decides.
	/// </summary>
	public override bool IsSupported()
	{
		if (UiTheme.GetWhiteLabel() == MiteZa.WhiteLabel.Eldera || UiTheme.GetWhiteLabel() == MiteZa.WhiteLabel.ElderaLTE)
		{
			return true;
		}
		return HasPaidLicense();
	}

	/// <summary>
	/// Every change builds a new SelectionTool and drops any earlier one. The command marks itself
	/// active only when PrintSession accepts the tool.
	/// </summary>
	protected override void OnChanged(EventArgs e)
	{
		base.OnChanged(e);
		selectionTool = new SelectionTool(new Action(OnSelectionCanceled), new Action(SubmitSelection));
		if (PrintSession.SetActiveTool(selectionTool, false))
		{
			SetActive(true);
		}
	}

	/// <summary>
	/// Needs OnChanged to have run first, because before that selectionTool is null and reading
	/// SelectedItems throws. The active tool is reset before the nodes are built.
	/// </summary>
	public void SubmitSelection()
	{
		PrintSession.ResetActiveTool();
		CompositeNode node = new CompositeNode();
		foreach (ChildItem item in selectionTool.SelectedItems)
		{
			// Each selected item becomes one ElementSelector built from its owner, level and
			// points, so three picked curves give three children.
			ElementSelector selector = new ElementSelector(item.Owner, item.Level, item.Points);
			node.Add(selector);
		}
		// With an empty selection nothing is recorded, so no empty action reaches the document's
		// history.
		if (node.HasChildren())
		{
			PrintSession.ActiveDocument.RecordAction(node, false);
		}
	}

	/// <summary>
	/// Unlike SubmitSelection, this only clears the command's active flag and leaves PrintSession's
	/// active tool as it is.
	/// </summary>
	public void OnSelectionCanceled()
	{
		SetActive(false);
	}
}
/// <summary>
/// Uses one pooled string as its base name, tag and description, and another as its tool name and
/// description. It is frozen and starts selected, and OnChanged adds nothing to the base behavior.
/// </summary>
internal sealed class PlaceholderCommand : DocumentBase
{
	public PlaceholderCommand()
		: base(StringPool.GetString(313600327))
	{
		SetTag(StringPool.GetString(313600327));
		SetDescription(StringPool.GetString(313600327));
		SetFrozen(true);
		Selected = true;
	}

	public override string GetToolName()
	{
		return StringPool.GetString(313600304);
	}

	public override string GetToolDescription()
	{
		return StringPool.GetString(313600304);
	}

	protected override void OnChanged(EventArgs e)
	{
		base.OnChanged(e);
	}
}
/// <summary>
/// Frozen command whose item type is RedRingLayer, with name and description taken from
/// ResourceStrings.
/// </summary>
[MenuItem(CommandCategory.Mesh, "\r\nIf you notice in arches of your printed models you have to much material there is a change that you experience 'z bleed'. \r\nThe light penetrates to deep into the resin thereby exposing extra material in other layers than the current projected layer. \r\nYou can try to reduce this over exposure by applying a little correction.\r\n<br /><br />\r\nThis setting or command applies a correction to prevent over exposure of downward facing surfaces. \r\nIt compresses the mesh in vertical direction depending on face angle. A full downward face gets the full correction. A partially downward face only \r\n<br /><br />\r\nMake sure when using this function as a command in the editor that it is not enabled as a setting in the print profile. This would result in double correction.\r\n", 0)]
internal sealed class ZBleedCorrectionCommand : DocumentBase
{
	public ZBleedCorrectionCommand()
		: base(StringPool.GetString(313781420))
	{
		SetTag(StringPool.GetString(313735110));
		SetDescription(StringPool.GetString(313735092));
		SetFrozen(true);
		SetItemType(typeof(RedRingLayer));
	}

	public override string GetToolName()
	{
		return ResourceStrings.GetText116();
	}

	public override string GetToolDescription()
	{
		return ResourceStrings.GetText117();
	}

	protected override void OnChanged(EventArgs e)
	{
		base.OnChanged(e);
		// The extra work runs only while the main form's active tool is a StashEditor; otherwise a
		// change does nothing beyond the base call.
		if (AppBootstrap.GetMainForm().IsActiveToolType<StashEditor>())
		{
			// Opens the pooled file name, wraps the document in a new StashEditor and attaches the
			// pair to this command.
			Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313717843), false);
			StashEditor editor = new StashEditor(document);
			Attach(editor, document);
		}
	}
}
/// <summary>
/// Same fields, JSON keys and unchecked setters as ControlParameter.
/// </summary>
internal sealed class DisplayParameter
{
	private string parameterType;

	[JsonPropertyName("type")]
	public string ParameterType
	{
		get
		{
			return parameterType;
		}
		set
		{
			parameterType = value;
		}
	}

	private double currentValue;

	private double defaultValue;

	private double maxValue;

	private double minValue;

	public double currentvalue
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

	public double defaultvalue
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

	public double maxvalue
	{
		get
		{
			return maxValue;
		}
		set
		{
			maxValue = value;
		}
	}

	public double minvalue
	{
		get
		{
			return minValue;
		}
		set
		{
			minValue = value;
		}
	}

	private double maxAlarmValue;

	private double minAlarmValue;

	private double stepValue;

	private int decimalPlaces;

	public double maxalarmvalue
	{
		get
		{
			return maxAlarmValue;
		}
		set
		{
			maxAlarmValue = value;
		}
	}

	public double minalarmvalue
	{
		get
		{
			return minAlarmValue;
		}
		set
		{
			minAlarmValue = value;
		}
	}

	public double stepvalue
	{
		get
		{
			return stepValue;
		}
		set
		{
			stepValue = value;
		}
	}

	public int @decimal
	{
		get
		{
			return decimalPlaces;
		}
		set
		{
			decimalPlaces = value;
		}
	}

	private string toolTip;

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

	private string showName;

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

	private string unit;

	[JsonPropertyName("unit")]
	public string Unit
	{
		get
		{
			return unit;
		}
		set
		{
			unit = value;
		}
	}

	private bool isVisible;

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

	private bool isEnabled;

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
/// Same fields, JSON keys and unchecked setters as ControlParameter.
/// </summary>
internal sealed class ScalarParameter
{
	private string parameterType;

	[JsonPropertyName("type")]
	public string ParameterType
	{
		get
		{
			return parameterType;
		}
		set
		{
			parameterType = value;
		}
	}

	private double currentValue;

	private double defaultValue;

	private double maxValue;

	private double minValue;

	public double currentvalue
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

	public double defaultvalue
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

	public double maxvalue
	{
		get
		{
			return maxValue;
		}
		set
		{
			maxValue = value;
		}
	}

	public double minvalue
	{
		get
		{
			return minValue;
		}
		set
		{
			minValue = value;
		}
	}

	private double maxAlarmValue;

	private double minAlarmValue;

	private double stepValue;

	private int decimalPlaces;

	public double maxalarmvalue
	{
		get
		{
			return maxAlarmValue;
		}
		set
		{
			maxAlarmValue = value;
		}
	}

	public double minalarmvalue
	{
		get
		{
			return minAlarmValue;
		}
		set
		{
			minAlarmValue = value;
		}
	}

	public double stepvalue
	{
		get
		{
			return stepValue;
		}
		set
		{
			stepValue = value;
		}
	}

	public int @decimal
	{
		get
		{
			return decimalPlaces;
		}
		set
		{
			decimalPlaces = value;
		}
	}

	private string toolTip;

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

	private string showName;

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

	private string unit;

	[JsonPropertyName("unit")]
	public string Unit
	{
		get
		{
			return unit;
		}
		set
		{
			unit = value;
		}
	}

	private bool isVisible;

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

	private bool isEnabled;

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
/// Boolean form of the parameter descriptors. It keeps type, current and default value, tooltip,
/// display name, visible and enable, but has no range, alarm, step, decimal or unit fields.
/// </summary>
internal sealed class FlagParameter
{
	private string parameterType;

	[JsonPropertyName("type")]
	public string ParameterType
	{
		get
		{
			return parameterType;
		}
		set
		{
			parameterType = value;
		}
	}

	/// <summary>
	/// Boolean here, so a JSON payload with a numeric currentvalue will not bind to this type as it
	/// does to ControlParameter.
	/// </summary>
	private bool currentValue;

	public bool currentvalue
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

	private bool defaultValue;

	public bool defaultvalue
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

	private string toolTip;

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

	private string showName;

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

	private bool isVisible;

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

	private bool isEnabled;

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
