/// <summary>
/// Stores one on/off setting as plain data: current and default flags, a type tag, display name,
/// tooltip and visible/enabled flags.
/// </summary>
internal sealed class BooleanSetting
{
  private string _type;
  private bool _currentValue;
  private bool _defaultValue;
  private string _toolTip;
  private string _showName;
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
  /// Setting this leaves defaultvalue untouched, so a reset to the default means the caller copies
  /// defaultvalue across.
  /// </summary>
  public bool currentvalue
  {
    get      {        
      return _currentValue;
    }

    set => _currentValue = value;
  }

  public bool defaultvalue
  {
    get      {        
      return _defaultValue;
    }

    set => _defaultValue = value;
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
