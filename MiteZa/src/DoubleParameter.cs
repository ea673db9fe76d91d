// Het record voor een hele variabele
internal sealed class DoubleParameter
{
    private string _type;
    /// <summary>
    /// The value is stored exactly as given. No setter compares it with the min, max or alarm
    /// fields, so the code that writes it must keep any range rule.
    /// </summary>
    private double _currentvalue;
    private double _defaultvalue;
    private double _maxvalue;
    private double _minvalue;
    /// <summary>
    /// The alarm bounds are kept apart from _minvalue and _maxvalue. Nothing here checks their
    /// order against each other or against the hard limits.
    /// </summary>
    private double _maxalarmvalue;
    private double _minalarmvalue;
    /// <summary>
    /// This value is only stored. No member of the class rounds currentvalue to a multiple of it.
    /// </summary>
    private double _stepvalue;
    private int _decimal;
    private string _tooltip;
    private string _showname;
    private string _unit;
    /// <summary>
    /// Both flags start as false and the string fields start as null until they are set, as C#
    /// field defaults.
    /// </summary>
    private bool _visible;
    private bool _enable;

    public string type {
        get { return _type; }
        set { _type = value; }
    }
    public double currentvalue {
        get { return _currentvalue; }
        set { _currentvalue = value; }
    }
    public double defaultvalue {
        get { return _defaultvalue; }
        set { _defaultvalue = value; }
    }
    public double maxvalue {
        get { return _maxvalue; }
        set { _maxvalue = value; }
    }
    public double minvalue {
        get { return _minvalue; }
        set { _minvalue = value; }
    }
    public double maxalarmvalue {
        get { return _maxalarmvalue; }
        set { _maxalarmvalue = value; }
    }
    public double minalarmvalue {
        get { return _minalarmvalue; }
        set { _minalarmvalue = value; }
    }
    public double stepvalue {
        get { return _stepvalue; }
        set { _stepvalue = value; }
    }
    public int @decimal {
        get { return _decimal; }
        set { _decimal = value; }
    }
    public string tooltip {
        get { return _tooltip; }
        set { _tooltip = value; }
    }
    public string showname {
        get { return _showname; }
        set { _showname = value; }
    }
    public string unit {
        get { return _unit; }
        set { _unit = value; }
    }
    public bool visible {
        get { return _visible; }
        set { _visible = value; }
    }
    public bool enable {
        get { return _enable; }
        set { _enable = value; }
    }
}
