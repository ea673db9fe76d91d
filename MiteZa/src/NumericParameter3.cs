/// <summary>
/// Numeric parameter with its limits and display data for the user.
/// </summary>
internal sealed class NumericParameter3
{
    /// <summary>
    /// Type of the user data
    /// </summary>
    private string _type;

    /// <summary>
    /// Current value
    /// </summary>
    private double _currentvalue;

    /// <summary>
    /// Default value
    /// </summary>
    private double _defaultvalue;

    /// <summary>
    /// Maximum value
    /// </summary>
    private double _maxvalue;

    /// <summary>
    /// Minimum value
    /// </summary>
    private double _minvalue;

    /// <summary>
    /// Maximum alarm value
    /// </summary>
    private double _maxalarmvalue;

    /// <summary>
    /// Minimum alarm value
    /// </summary>
    private double _minalarmvalue;

    /// <summary>
    /// Step by which the value is raised or decreased
    /// </summary>
    private double _stepvalue;

    /// <summary>
    /// Amount of decimals that are shown
    /// </summary>
    private int _decimal;

    /// <summary>
    /// Tooltip data that holds information for the user
    /// </summary>
    private string _tooltip;

    /// <summary>
    /// Show name for the data input for the user
    /// </summary>
    private string _showname;

    /// <summary>
    /// Unit for the data that is inputted by the user
    /// </summary>
    private string _unit;

    /// <summary>
    /// Determines if the data is visble for the user or not
    /// </summary>
    private bool _visible;

    /// <summary>
    /// Determines if the data can be changed
    /// </summary>
    private bool _enable;

    /// <summary>
    /// Plain storage; no setter checks that currentvalue lies between minvalue and maxvalue or that
    /// stepvalue is positive.
    /// </summary>
    public string ParameterType
    {
        get { return this._type; }
        set { _type = value; }
    }

    /// <summary>
    /// Nothing here keeps this inside the min/max or alarm limits; callers must clamp it.
    /// </summary>
    public double currentvalue
    {
        get { return this._currentvalue; }
        set { _currentvalue = value; }
    }

    public double defaultvalue
    {
        get { return this._defaultvalue; }
        set { _defaultvalue = value; }
    }

    public double maxvalue
    {
        get { return this._maxvalue; }
        set { _maxvalue = value; }
    }

    public double minvalue
    {
        get { return this._minvalue; }
        set { _minvalue = value; }
    }

    /// <summary>
    /// Alarm limits are kept apart from the hard limits, and nothing here checks how the two pairs
    /// relate.
    /// </summary>
    public double maxalarmvalue
    {
        get { return this._maxalarmvalue; }
        set { _maxalarmvalue = value; }
    }

    public double minalarmvalue
    {
        get { return this._minalarmvalue; }
        set { _minalarmvalue = value; }
    }

    /// <summary>
    /// A step of zero would leave the value unchanged each time it is raised or lowered.
    /// </summary>
    public double stepvalue
    {
        get { return this._stepvalue; }
        set { _stepvalue = value; }
    }

    /// <summary>
    /// Escaped with @ because decimal is a C# keyword.
    /// </summary>
    public int @decimal
    {
        get { return this._decimal; }
        set { _decimal = value; }
    }

    public string tooltip
    {
        get { return this._tooltip; }
        set { _tooltip = value; }
    }

    public string showname
    {
        get { return this._showname; }
        set { _showname = value; }
    }

    public string Unit
    {
        get { return this._unit; }
        set { _unit = value; }
    }

    public bool visible
    {
        get { return this._visible; }
        set { _visible = value; }
    }

    public bool enable
    {
        get { return this._enable; }
        set { _enable = value; }
    }
}
