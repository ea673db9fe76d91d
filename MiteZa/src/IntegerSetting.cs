/// <summary>
/// Stores one whole-number setting as plain data: current and default values, min/max limits,
/// min/max alarm limits and a step, plus a type tag, display name, tooltip, unit and
/// visible/enabled flags. It has no decimal-place count, and every property stores what it is given
/// without clamping.
/// </summary>
internal sealed class IntegerSetting
{
  private string _type;
  private int _currentValue;
  private int _defaultValue;
  private int _maxValue;
  private int _minValue;
  private int _maxAlarmValue;
  private int _minAlarmValue;
  /// <summary>
  /// The step is an int, so a fractional step such as 0.5 cannot be stored, and nothing here snaps
  /// currentvalue to a multiple of it.
  /// </summary>
  private int _stepValue;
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

  /// <summary>
  /// A value outside minvalue..maxvalue is accepted unchanged; for example, with limits 0 and 100,
  /// setting 150 stores 150.
  /// </summary>
  public int currentvalue
  {
    get      {        
      return _currentValue;
    }

    set => _currentValue = value;
  }

  public int defaultvalue
  {
    get      {        
      return _defaultValue;
    }

    set => _defaultValue = value;
  }

  public int maxvalue
  {
    get      {        
      return _maxValue;
    }

    set => _maxValue = value;
  }

  public int minvalue
  {
    get      {        
      return _minValue;
    }

    set => _minValue = value;
  }

  public int maxalarmvalue
  {
    get      {        
      return _maxAlarmValue;
    }

    set => _maxAlarmValue = value;
  }

  public int minalarmvalue
  {
    get      {        
      return _minAlarmValue;
    }

    set => _minAlarmValue = value;
  }

  public int stepvalue
  {
    get      {        
      return _stepValue;
    }

    set => _stepValue = value;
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
