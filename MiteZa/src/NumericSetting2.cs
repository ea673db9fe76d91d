/*
 * Describes one integer setting: its current and default values, allowed range, alarm bounds and
 * step, its display texts (tooltip, name, unit), and visibility and enable flags. Every property
 * is a plain get/set over its own backing field. Nothing here clamps currentvalue to
 * minvalue..maxvalue, checks that min is not above max, or relates the alarm bounds to the range.
 * Code that fills or reads the object has to keep those rules itself.
 */
using System.Windows.Forms;

internal sealed class NumericSetting2
{
    /// <summary>
    /// Free-form string; this class accepts any value, including null.
    /// </summary>
    public string type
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
    /// Stored as given; a value outside minvalue..maxvalue is not rejected.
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
    /// The alarm bounds are separate values from maxvalue and minvalue and are not checked against
    /// them.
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

    /// <summary>
    /// Zero and negative steps are accepted unchanged.
    /// </summary>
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

    public string unit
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

    /// <summary>
    /// Independent of visible; setting one does not change the other.
    /// </summary>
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

    /// <summary>
    /// Fields start at C# defaults: zero for the integers, null for the strings and false for the
    /// flags, so an unset tooltip, showname or unit reads as null rather than empty.
    /// </summary>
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
}
