/*
 * Stores the settings of one whole-number parameter, each in a private field behind a public
 * property whose getter and setter pass the value straight through, so the object is only as
 * consistent as the code that fills it.
 */
using System;

/// <summary>
/// Whole-number counterpart of DoubleRangeSpec without a decimals setting. Nothing checks that min
/// is below max, that current lies between them, or that step is positive.
/// </summary>
internal sealed class IntegerRangeSpec {
	string valueType;
	/// <summary>
	/// With no constructor, every int field starts at 0 until set, so a fresh instance has min,
	/// max, step and current all 0.
	/// </summary>
	int currentValue;
	int defaultValue;
	int maxValue;
	int minValue;
	/// <summary>
	/// The alarm pair is kept apart from the hard limits; nothing here compares the two pairs.
	/// </summary>
	int maxAlarmValue;
	int minAlarmValue;
	int stepValue;
	/// <summary>
	/// The three text fields stay null until assigned, and their properties return null until then.
	/// </summary>
	string tooltipText;
	string displayName;
	string unitText;
	/// <summary>
	/// Both flags start false, so a new instance is hidden and disabled until they are set.
	/// </summary>
	bool isVisible;
	bool isEnabled;

	public string ValueType {
		get {
			return valueType;
		}
		set {
			valueType = value;
		}
	}
	public int currentvalue {
		get {
			return currentValue;
		}
		set {
			currentValue = value;
		}
	}
	public int defaultvalue {
		get {
			return defaultValue;
		}
		set {
			defaultValue = value;
		}
	}
	public int maxvalue {
		get {
			return maxValue;
		}
		set {
			maxValue = value;
		}
	}
	public int minvalue {
		get {
			return minValue;
		}
		set {
			minValue = value;
		}
	}
	public int maxalarmvalue {
		get {
			return maxAlarmValue;
		}
		set {
			maxAlarmValue = value;
		}
	}
	public int minalarmvalue {
		get {
			return minAlarmValue;
		}
		set {
			minAlarmValue = value;
		}
	}
	public int stepvalue {
		get {
			return stepValue;
		}
		set {
			stepValue = value;
		}
	}
	public string tooltip {
		get {
			return tooltipText;
		}
		set {
			tooltipText = value;
		}
	}
	public string showname {
		get {
			return displayName;
		}
		set {
			displayName = value;
		}
	}
	public string Unit {
		get {
			return unitText;
		}
		set {
			unitText = value;
		}
	}
	public bool visible {
		get {
			return isVisible;
		}
		set {
			isVisible = value;
		}
	}
	public bool enable {
		get {
			return isEnabled;
		}
		set {
			isEnabled = value;
		}
	}
}
