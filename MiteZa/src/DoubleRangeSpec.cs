
/// <summary>
/// Describes one numeric setting: current and default values, min and max bounds, alarm bounds,
/// step, decimal count, tooltip, display name, unit, and visible and enabled flags. Each property
/// only reads or writes its backing field, with no checks or side effects.
/// </summary>
internal sealed class DoubleRangeSpec {
	/// <summary>
	/// Nothing here initializes the fields, so every string starts null and every number zero until
	/// set.
	/// </summary>
	string valueType;
	double currentValue;
	double defaultValue;
	double maxValue;
	double minValue;
	double maxAlarmValue;
	double minAlarmValue;
	double stepValue;
	int decimals;
	string tooltipText;
	string displayName;
	string unitText;
	/// <summary>
	/// Both flags default to false, so a fresh instance reads as hidden and disabled until they are
	/// set.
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
	/// <summary>
	/// Nothing ties this to the bounds: a value outside minvalue to maxvalue, or past the alarm
	/// range, is stored unchanged.
	/// </summary>
	public double currentvalue {
		get {
			return currentValue;
		}
		set {
			currentValue = value;
		}
	}
	public double defaultvalue {
		get {
			return defaultValue;
		}
		set {
			defaultValue = value;
		}
	}
	public double maxvalue {
		get {
			return maxValue;
		}
		set {
			maxValue = value;
		}
	}
	public double minvalue {
		get {
			return minValue;
		}
		set {
			minValue = value;
		}
	}
	public double maxalarmvalue {
		get {
			return maxAlarmValue;
		}
		set {
			maxAlarmValue = value;
		}
	}
	public double minalarmvalue {
		get {
			return minAlarmValue;
		}
		set {
			minAlarmValue = value;
		}
	}
	public double stepvalue {
		get {
			return stepValue;
		}
		set {
			stepValue = value;
		}
	}
	/// <summary>
	/// The @ prefix lets the keyword decimal serve as the property name, so callers also write
	/// obj.@decimal.
	/// </summary>
	public int @decimal {
		get {
			return decimals;
		}
		set {
			decimals = value;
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
/// <summary>
/// Has the same fields and pass-through properties as DoubleRangeSpec but is a separate type, so
/// its instances hold their own values.
/// </summary>
internal sealed class DoubleRangeOption {
	string valueType;
	double currentValue;
	double defaultValue;
	double maxValue;
	double minValue;
	double maxAlarmValue;
	double minAlarmValue;
	double stepValue;
	int decimals;
	string tooltipText;
	string displayName;
	string unitText;
	/// <summary>
	/// Also false by default, as in DoubleRangeSpec.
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
	public double currentvalue {
		get {
			return currentValue;
		}
		set {
			currentValue = value;
		}
	}
	public double defaultvalue {
		get {
			return defaultValue;
		}
		set {
			defaultValue = value;
		}
	}
	public double maxvalue {
		get {
			return maxValue;
		}
		set {
			maxValue = value;
		}
	}
	public double minvalue {
		get {
			return minValue;
		}
		set {
			minValue = value;
		}
	}
	public double maxalarmvalue {
		get {
			return maxAlarmValue;
		}
		set {
			maxAlarmValue = value;
		}
	}
	public double minalarmvalue {
		get {
			return minAlarmValue;
		}
		set {
			minAlarmValue = value;
		}
	}
	public double stepvalue {
		get {
			return stepValue;
		}
		set {
			stepValue = value;
		}
	}
	/// <summary>
	/// Verbatim identifier for the keyword decimal, as in DoubleRangeSpec.
	/// </summary>
	public int @decimal {
		get {
			return decimals;
		}
		set {
			decimals = value;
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
