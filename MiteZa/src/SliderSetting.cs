/// <summary>
/// Settings-panel slider data holder. Every property is a plain field pass-through, so nothing here
/// clamps currentvalue to minvalue..maxvalue, rounds it to the decimal places or snaps it to
/// stepvalue.
/// </summary>
internal sealed class SliderSetting {
    private string valueType;
    private double currentValue;
    private double defaultValue;
    private double maxValue;
    private double minValue;
    /// <summary>
    /// The alarm bounds are stored separately from the control bounds; this class does not check
    /// that they lie inside minvalue..maxvalue.
    /// </summary>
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
