/*
 * Holds one numeric parameter for JSON: its current and default value, value and alarm bounds,
 * step, decimals, tooltip, display name, unit, visibility and enabled flag. Every property stores
 * and returns its field as given, so no range or ordering of the bounds is checked.
 */
using System.Text.Json.Serialization;

internal sealed class ParameterSetting4
{
  private string kind;
  private double currentValue;
  private double defaultValue;
  private double maxValue;
  private double minValue;
  private double maxAlarmValue;
  private double minAlarmValue;
  private double stepValue;
  private int decimals;
  private string toolTipText;
  private string showName;
  private string unitName;
  private bool isVisible;
  private bool isEnabled;

  /// <summary>
  /// The attribute makes "type" the JSON key for Kind.
  /// </summary>
  [JsonPropertyName("type")]
  public string Kind
  {
    get => this.kind;
    set => this.kind = value;
  }

  /// <summary>
  /// Properties without an attribute use their own lowercase names as JSON keys under default
  /// serializer options.
  /// </summary>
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
  /// The @ only lets the keyword be an identifier; the property, and so its default JSON key, is
  /// named decimal.
  /// </summary>
  public int @decimal
  {
    get => this.decimals;
    set => this.decimals = value;
  }

  public string tooltip
  {
    get => this.toolTipText;
    set => this.toolTipText = value;
  }

  public string showname
  {
    get => this.showName;
    set => this.showName = value;
  }

  /// <summary>
  /// The attribute makes "unit" the JSON key for Unit.
  /// </summary>
  [JsonPropertyName("unit")]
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
