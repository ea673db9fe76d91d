/// <summary>
/// Holds the same fields as the analog setting: double current and default values, hard and alarm
/// limits, a step, a decimal count, a type tag, display name, tooltip, unit and visible/enabled
/// flags. The class has no conversion step of its own; every property stores and returns its own
/// backing field, so values come back exactly as stored.
/// </summary>
internal sealed class ScaledAnalogSetting
{
  private string _type;
  private double _currentValue;
  private double _defaultValue;
  private double _maxValue;
  private double _minValue;
  private double _maxAlarmValue;
  private double _minAlarmValue;
  private double _stepValue;
  private int _decimals;
  private string _toolTip;
  private string _showName;
  private string _unit;
  private bool _visible;
  private bool _enable;

  public string Type
  {
    get    {        
      return _type;
    }

    set => _type = value;
  }

  public double currentvalue
  {
    get      {        
      return _currentValue;
    }

    set => _currentValue = value;
  }

  public double defaultvalue
  {
    get      {        
      return _defaultValue;
    }

    set => _defaultValue = value;
  }

  public double maxvalue
  {
    get      {        
      return _maxValue;
    }

    set => _maxValue = value;
  }

  public double minvalue
  {
    get      {        
      return _minValue;
    }

    set => _minValue = value;
  }

  public double maxalarmvalue
  {
    get      {        
      return _maxAlarmValue;
    }

    set => _maxAlarmValue = value;
  }

  public double minalarmvalue
  {
    get      {        
      return _minAlarmValue;
    }

    set => _minAlarmValue = value;
  }

  public double stepvalue
  {
    get      {        
      return _stepValue;
    }

    set => _stepValue = value;
  }

  /// <summary>
  /// The @ prefix is needed because decimal is a C# keyword.
  /// </summary>
  public int @decimal
  {
    get      {        
      return _decimals;
    }

    set => _decimals = value;
  }

  public string tooltip
  {
    get      {        
      return _toolTip;
    }

    set => _toolTip = value;
  }

  public string showname
  {
    get      {        
      return _showName;
    }

    set => _showName = value;
  }

  public string Unit
  {
    get      {        
      return _unit;
    }

    set => _unit = value;
  }

  public bool visible
  {
    get      {        
      return _visible;
    }

    set => _visible = value;
  }

  public bool enable
  {
    get      {        
      return _enable;
    }

    set => _enable = value;
  }
}
