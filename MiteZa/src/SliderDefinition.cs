/// <summary>
/// Holds fourteen slider settings in private fields, each exposed by a property whose getter and
/// setter pass the value straight through, mostly under lowercase names. No setter checks anything,
/// so a minimum above the maximum, a current value outside the control or alarm limits, a negative
/// decimal count or a zero step are all stored as given, and nothing here clamps or rounds. A new
/// instance starts with zero numbers, null strings, and visible and enable both false. The decimal
/// property needs the @ prefix because decimal is a C# keyword. Its member list matches
/// SliderSetting exactly, yet each type derives only from object, so neither can stand in for the
/// other.
/// </summary>
internal sealed class SliderDefinition {
    private string valueType;
    private double currentValue;
    private double defaultValue;
    private double maxValue;
    private double minValue;
    private double maxAlarmValue;
    private double minAlarmValue;
    private double stepValue;
    private int decimalPlaces;
    private string toolTip;
    private string showName;
    private string unit;
    private bool isVisible;
    private bool isEnabled;
    /// <summary>
    ///     类
    /// </summary>
    public string ValueType { get => this.valueType;  set => this.valueType = value; }
    /// <summary>
    ///     当前值
    /// </summary>
    public double currentvalue { get => this.currentValue;  set => this.currentValue = value; }
    /// <summary>
    ///     默认值
    /// </summary>
    public double defaultvalue { get => this.defaultValue;  set => this.defaultValue = value; }
    /// <summary>
    ///     控件最大值
    /// </summary>
    public double maxvalue { get => this.maxValue;  set => this.maxValue = value; }
    /// <summary>
    ///     控件最小值
    /// </summary>
    public double minvalue { get => this.minValue;  set => this.minValue = value; }
    /// <summary>
    ///     告警最大值
    /// </summary>
    public double maxalarmvalue { get => this.maxAlarmValue;  set => this.maxAlarmValue = value; }
    /// <summary>
    ///     告警最小值
    /// </summary>
    public double minalarmvalue { get => this.minAlarmValue;  set => this.minAlarmValue = value; }
    /// <summary>
    ///     步长
    /// </summary>
    public double stepvalue { get => this.stepValue;  set => this.stepValue = value; }
    /// <summary>
    ///     小数点位数
    /// </summary>
    public int @decimal { get => this.decimalPlaces;  set => this.decimalPlaces = value; }
    /// <summary>
    ///     提示
    /// </summary>
    public string tooltip { get => this.toolTip;  set => this.toolTip = value; }
    /// <summary>
    ///     显示名
    /// </summary>
    public string showname { get => this.showName;  set => this.showName = value; }
    /// <summary>
    ///     单位
    /// </summary>
    public string Unit { get => this.unit;  set => this.unit = value; }
    /// <summary>
    ///     可视
    /// </summary>
    public bool visible { get => this.isVisible;  set => this.isVisible = value; }
    /// <summary>
    ///     可操作
    /// </summary>
    public bool enable { get => this.isEnabled;  set => this.isEnabled = value; }
}
