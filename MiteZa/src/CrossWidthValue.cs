/*
 * Holds one numeric parameter: its current and default value, its bounds, alarm bounds, step and
 * decimal count, plus its display text and its visible and enabled flags. Each property only reads
 * or writes its own field. The class therefore never clamps currentvalue between minvalue and
 * maxvalue, and never checks that the alarm bounds lie inside them, so callers must keep those
 * relations.
 */
using System.Runtime.CompilerServices;
using MiteZa.fservices.KeyService;
using Axtra3D.Bridge.SDK;

internal sealed class CrossWidthValue
{
    private string _type;

    private double _currentValue;

    private double _defaultValue;

    private double _maxValue;

    private double _minValue;

    private double _maxAlarmValue;

    private double _minAlarmValue;

    private double _stepValue;

    private int _decimal;

    private string _tooltip;

    private string _showName;

    private string _unit;

    /// <summary>
    /// Both flags are bools and read false until a caller sets them.
    /// </summary>
    private bool _visible;

    private bool _enable;

    public string type
    {
        get => _type;

        set => _type = value;
    }

    public double currentvalue
    {
        get => _currentValue;

        set => _currentValue = value;
    }

    public double defaultvalue
    {
        get => _defaultValue;

        set => _defaultValue = value;
    }

    public double maxvalue
    {
        get => _maxValue;

        set => _maxValue = value;
    }

    public double minvalue
    {
        get => _minValue;

        set => _minValue = value;
    }

    public double maxalarmvalue
    {
        get => _maxAlarmValue;

        set => _maxAlarmValue = value;
    }

    public double minalarmvalue
    {
        get => _minAlarmValue;

        set => _minAlarmValue = value;
    }

    public double stepvalue
    {
        get => _stepValue;

        set => _stepValue = value;
    }

    /// <summary>
    /// The @ prefix lets the keyword decimal serve as the property name; it holds an int count, not
    /// a decimal value.
    /// </summary>
    public int @decimal
    {
        get => _decimal;

        set => _decimal = value;
    }

    public string tooltip
    {
        get => _tooltip;

        set => _tooltip = value;
    }

    public string showname
    {
        get => _showName;

        set => _showName = value;
    }

    public string unit
    {
        get => _unit;

        set => _unit = value;
    }

    public bool visible
    {
        get => _visible;

        set => _visible = value;
    }

    public bool enable
    {
        get => _enable;

        set => _enable = value;
    }
}
