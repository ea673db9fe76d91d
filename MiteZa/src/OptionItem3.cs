/// <summary>
/// Plain mutable holder for one option: a kind string, current and default boolean values, tooltip
/// and display-name text, and visible and enabled flags. Each property only reads or writes its
/// backing field, with no validation or change notification, and the fields start at the C#
/// defaults (null strings, false flags).
/// </summary>
internal sealed class OptionItem3 {
	private string kind;

	public string Kind {
		get {
			return kind;
		}
		set {
			kind = value;
		}
	}

	private bool currentValue;

	public bool currentvalue {
		get {
			return currentValue;
		}
		set {
			currentValue = value;
		}
	}

	private bool defaultValue;

	public bool defaultvalue {
		get {
			return defaultValue;
		}
		set {
			defaultValue = value;
		}
	}

	private string toolTip;

	public string tooltip {
		get {
			return toolTip;
		}
		set {
			toolTip = value;
		}
	}

	private string showName;

	public string showname {
		get {
			return showName;
		}
		set {
			showName = value;
		}
	}

	private bool isVisible;

	public bool visible {
		get {
			return isVisible;
		}
		set {
			isVisible = value;
		}
	}

	private bool isEnabled;

	public bool enable {
		get {
			return isEnabled;
		}
		set {
			isEnabled = value;
		}
	}
}
