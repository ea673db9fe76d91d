/// <summary>
/// Holds one setting's display state as strings and flags: data type, current and default value,
/// tooltip, shown name, visibility and enabled state. Each is exposed through a plain get/set
/// property with no validation.
/// </summary>
sealed class ControlSetting {
  string dataType;
  string currentValue;
  string defaultValue;
  string toolTip;
  string showName;
  bool isVisible;
  bool isEnabled;

  public string DataType { get { return dataType; } set { dataType = value; } }
  public string currentvalue { get { return currentValue; } set { currentValue = value; } }
  public string defaultvalue { get { return defaultValue; } set { defaultValue = value; } }
  public string tooltip { get { return toolTip; } set { toolTip = value; } }
  public string showname { get { return showName; } set { showName = value; } }
  public bool visible { get { return isVisible; } set { isVisible = value; } }
  public bool enable { get { return isEnabled; } set { isEnabled = value; } }
}
