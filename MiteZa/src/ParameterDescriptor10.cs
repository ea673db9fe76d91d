/*
 * Holds the description of one numeric parameter: its current and default value, hard and alarm
 * limits, step, decimal count, tooltip, display name, unit, and visible and enabled flags. Each
 * property only reads or writes its own backing field.
 */
#nullable disable
internal sealed class ParameterDescriptor10
{
  private string typeName;
  private double currentValue;
  private double defaultValue;
  private double maxValue;
  /// <summary>
  /// No setter checks limits, so currentvalue can lie outside minvalue to maxvalue, and minvalue
  /// can exceed maxvalue.
  /// </summary>
  private double minValue;
  private double maxAlarmValue;
  private double minAlarmValue;
  private double stepValue;
  private int decimals;
  private string toolTip;
  private string showName;
  private string unitName;
  private bool isVisible;
  private bool isEnabled;

  public string ParameterType
  {
    get => this.typeName;
    set => this.typeName = value;
  }

  public double currentvalue
  {
    get => this.currentValue;
    set => this.currentValue = value;
  }

  public double defaultvalue
  {
    get => this.defaultValue;
    set => this.defaultValue = value;
  }

  public double maxvalue
  {
    get => this.maxValue;
    set => this.maxValue = value;
  }

  public double minvalue
  {
    get => this.minValue;
    set => this.minValue = value;
  }

  public double maxalarmvalue
  {
    get => this.maxAlarmValue;
    set => this.maxAlarmValue = value;
  }

  public double minalarmvalue
  {
    get => this.minAlarmValue;
    set => this.minAlarmValue = value;
  }

  public double stepvalue
  {
    get => this.stepValue;
    set => this.stepValue = value;
  }

  /// <summary>
  /// The @ prefix escapes the C# keyword, so callers see a property named decimal.
  /// </summary>
  public int @decimal
  {
    get => this.decimals;
    set => this.decimals = value;
  }

  public string tooltip
  {
    get => this.toolTip;
    set => this.toolTip = value;
  }

  public string showname
  {
    get => this.showName;
    set => this.showName = value;
  }

  public string Unit
  {
    get => this.unitName;
    set => this.unitName = value;
  }

  public bool visible
  {
    get => this.isVisible;
    set => this.isVisible = value;
  }

  public bool enable
  {
    get => this.isEnabled;
    set => this.isEnabled = value;
  }
}
