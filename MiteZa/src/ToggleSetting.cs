/// <summary>
/// Keeps an on/off setting's type string, current and default bools, tooltip, display name and
/// visible/enabled flags in seven private fields behind pass-through properties. It has the same
/// shape as the slider types but without limits, step, decimals or unit. Setters store values
/// unchecked. A new instance starts with both values false, null strings, and visible and enable
/// false.
/// </summary>
internal sealed class ToggleSetting {
    private string valueType;
    private bool currentValue;
    private bool defaultValue;
    private string toolTip;
    private string showName;
    private bool isVisible;
    private bool isEnabled;
    /// <summary>
    ///     类
    /// </summary>
    public string ValueType { get => this.valueType;  set => this.valueType = value; }
    /// <summary>
    ///     当前值
    /// </summary>
    public bool currentvalue { get => this.currentValue;  set => this.currentValue = value; }
    /// <summary>
    ///     默认值
    /// </summary>
    public bool defaultvalue { get => this.defaultValue;  set => this.defaultValue = value; }
    /// <summary>
    ///     提示
    /// </summary>
    public string tooltip { get => this.toolTip;  set => this.toolTip = value; }
    /// <summary>
    ///     显示名
    /// </summary>
    public string showname { get => this.showName;  set => this.showName = value; }
    /// <summary>
    ///     可视
    /// </summary>
    public bool visible { get => this.isVisible;  set => this.isVisible = value; }
    /// <summary>
    ///     可操作
    /// </summary>
    public bool enable { get => this.isEnabled;  set => this.isEnabled = value; }
}
