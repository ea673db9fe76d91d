/// <summary>
/// Mutable record for one integer-valued parameter: its current and default values, an allowed
/// min/max range, alarm thresholds, a step size, and a data type string, tooltip, display name,
/// unit and visible/enabled flags. Every property reads or writes its backing field directly.
/// Nothing keeps currentvalue inside minvalue to maxvalue, or the alarm values inside that range,
/// so any checks must be done by the code that fills or reads it.
/// </summary>
internal sealed class ParameterInfo
{
    private string _type;
    private int _currentvalue;
    private int _defaultvalue;
    private int _maxvalue;
    private int _minvalue;
    private int _maxalarmvalue;
    private int _minalarmvalue;
    private int _stepvalue;
    private string _tooltip;
    private string _showname;
    private string _unit;
    private bool _visible;
    private bool _enable;

    public string DataType
    {
        get
        {
            return this._type;
        }
        set
        {
            this._type = value;
        }
    }

    /// <summary>
    /// Stored as given. It is not clamped to minvalue or maxvalue and is not rounded to stepvalue.
    /// </summary>
    public int currentvalue
    {
        get
        {
            return this._currentvalue;
        }
        set
        {
            this._currentvalue = value;
        }
    }

    public int defaultvalue
    {
        get
        {
            return this._defaultvalue;
        }
        set
        {
            this._defaultvalue = value;
        }
    }

    public int maxvalue
    {
        get
        {
            return this._maxvalue;
        }
        set
        {
            this._maxvalue = value;
        }
    }

    public int minvalue
    {
        get
        {
            return this._minvalue;
        }
        set
        {
            this._minvalue = value;
        }
    }

    /// <summary>
    /// Also unchecked: maxalarmvalue and minalarmvalue are never compared with maxvalue and
    /// minvalue here.
    /// </summary>
    public int maxalarmvalue
    {
        get
        {
            return this._maxalarmvalue;
        }
        set
        {
            this._maxalarmvalue = value;
        }
    }

    public int minalarmvalue
    {
        get
        {
            return this._minalarmvalue;
        }
        set
        {
            this._minalarmvalue = value;
        }
    }

    public int stepvalue
    {
        get
        {
            return this._stepvalue;
        }
        set
        {
            this._stepvalue = value;
        }
    }

    public string tooltip
    {
        get
        {
            return this._tooltip;
        }
        set
        {
            this._tooltip = value;
        }
    }

    public string showname
    {
        get
        {
            return this._showname;
        }
        set
        {
            this._showname = value;
        }
    }

    public string Unit
    {
        get
        {
            return this._unit;
        }
        set
        {
            this._unit = value;
        }
    }

    public bool visible
    {
        get
        {
            return this._visible;
        }
        set
        {
            this._visible = value;
        }
    }

    public bool enable
    {
        get
        {
            return this._enable;
        }
        set
        {
            this._enable = value;
        }
    }
}
