/// <summary>
/// Mutable holder for one numeric setting: current and default values, hard limits, separate alarm
/// limits, step size, decimal places, and display name, tooltip, unit, visibility and enable flags.
/// Each property reads and writes its backing field directly. Nothing clamps currentvalue to the
/// limits or checks that a minimum is below its maximum, so any such rule must be kept by the code
/// that assigns them.
/// </summary>
internal sealed class NumericSetting
{
    private string _kind;
    private double _currentvalue;
    private double _defaultvalue;
    private double _maxvalue;
    private double _minvalue;
    private double _maxalarmvalue;
    private double _minalarmvalue;
    private double _stepvalue;
    private int _decimal;
    private string _tooltip;
    private string _showname;
    private string _unit;
    private bool _visible;
    private bool _enable;
    public string Kind
    {
        get { return _kind; }
        set { _kind = value; }
    }
    public double currentvalue
    {
        get { return _currentvalue; }
        set { _currentvalue = value; }
    }
    public double defaultvalue
    {
        get { return _defaultvalue; }
        set { _defaultvalue = value; }
    }
    public double maxvalue
    {
        get { return _maxvalue; }
        set { _maxvalue = value; }
    }
    public double minvalue
    {
        get { return _minvalue; }
        set { _minvalue = value; }
    }
    public double maxalarmvalue
    {
        get { return _maxalarmvalue; }
        set { _maxalarmvalue = value; }
    }
    public double minalarmvalue
    {
        get { return _minalarmvalue; }
        set { _minalarmvalue = value; }
    }
    public double stepvalue
    {
        get { return _stepvalue; }
        set { _stepvalue = value; }
    }
    /// <summary>
    /// The @ prefix lets the C# keyword decimal serve as the property name; the property holds an
    /// int, not a decimal.
    /// </summary>
    public int @decimal
    {
        get { return _decimal; }
        set { _decimal = value; }
    }
    public string tooltip
    {
        get { return _tooltip; }
        set { _tooltip = value; }
    }
    public string showname
    {
        get { return _showname; }
        set { _showname = value; }
    }
    public string Unit
    {
        get { return _unit; }
        set { _unit = value; }
    }
    public bool visible
    {
        get { return _visible; }
        set { _visible = value; }
    }
    public bool enable
    {
        get { return _enable; }
        set { _enable = value; }
    }
}
