// het record voor een hele variabele
internal sealed class IntParameter
{
    /// <summary>
    /// Same layout as DoubleParameter, but with int values and no decimal-count field. Every
    /// property is a plain get and set with no checks.
    /// </summary>
    private string _type;
    /// <summary>
    /// Starts at 0, as every int field does. A new instance therefore has its current, default,
    /// limit and alarm values all equal to 0 until they are set.
    /// </summary>
    private int _currentvalue;
    private int _defaultvalue;
    private int _maxvalue;
    private int _minvalue;
    /// <summary>
    /// The alarm bounds and the hard limits are independent values. Nothing here checks that a min
    /// is below its max.
    /// </summary>
    private int _maxalarmvalue;
    private int _minalarmvalue;
    /// <summary>
    /// The integer step is only stored. No member rounds currentvalue to it.
    /// </summary>
    private int _stepvalue;
    private string _tooltip;
    private string _showname;
    private string _unit;
    /// <summary>
    /// visible and enable both read false until they are set.
    /// </summary>
    private bool _visible;
    private bool _enable;

    public string type {
        get { return _type; }
        set { _type = value; }
    }
    public int currentvalue {
        get { return _currentvalue; }
        set { _currentvalue = value; }
    }
    public int defaultvalue {
        get { return _defaultvalue; }
        set { _defaultvalue = value; }
    }
    public int maxvalue {
        get { return _maxvalue; }
        set { _maxvalue = value; }
    }
    public int minvalue {
        get { return _minvalue; }
        set { _minvalue = value; }
    }
    public int maxalarmvalue {
        get { return _maxalarmvalue; }
        set { _maxalarmvalue = value; }
    }
    public int minalarmvalue {
        get { return _minalarmvalue; }
        set { _minalarmvalue = value; }
    }
    public int stepvalue {
        get { return _stepvalue; }
        set { _stepvalue = value; }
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
