/*
 * Holds the same parameter fields under the same property names as ParameterSetting5, but gives
 * them no initial values.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

internal sealed class ParameterTemplate
{
    /// <summary>
    /// Without initializers the strings and both lists start as null, the ints as 0 and visible and
    /// enable as false, so readers must handle null lists and texts until they are set.
    /// </summary>
    string _valueKind;
    int _currentvalue;
    int _defaultvalue;
    string _tooltip;
    string _showname;
    bool _visible;
    bool _enable;
    List<object> _showlist;
    List<object> _valuelist;

    public string ValueKind { get => _valueKind; set => _valueKind = value; }
    public int currentvalue { get => _currentvalue; set => _currentvalue = value; }
    public int defaultvalue { get => _defaultvalue; set => _defaultvalue = value; }
    public string tooltip { get => _tooltip; set => _tooltip = value; }
    public string showname { get => _showname; set => _showname = value; }
    public bool visible { get => _visible; set => _visible = value; }
    public bool enable { get => _enable; set => _enable = value; }
    public List<object> showlist { get => _showlist; set => _showlist = value; }
    public List<object> valuelist { get => _valuelist; set => _valuelist = value; }
}
