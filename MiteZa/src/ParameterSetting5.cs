/*
 * Holds the settings of one parameter as plain get/set properties over backing fields, with no
 * logic between them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

internal sealed class ParameterSetting5
{
    /// <summary>
    /// The defaults are kind "STRING", both values 0, empty texts, visible and enable true, and
    /// empty lists, so a new instance can be read without null checks.
    /// </summary>
    string _valueKind = "STRING";
    int _currentvalue = 0;
    int _defaultvalue = 0;
    string _tooltip = "";
    string _showname = "";
    bool _visible = true;
    bool _enable = true;
    List<Object> _showlist = new List<Object>();
    List<Object> _valuelist = new List<Object>();

    public string ValueKind { get => _valueKind; set => _valueKind = value; }
    public int currentvalue { get => _currentvalue; set => _currentvalue = value; }
    public int defaultvalue { get => _defaultvalue; set => _defaultvalue = value; }
    public string tooltip { get => _tooltip; set => _tooltip = value; }
    public string showname { get => _showname; set => _showname = value; }
    public bool visible { get => _visible; set => _visible = value; }
    public bool enable { get => _enable; set => _enable = value; }
    /// <summary>
    /// showlist and valuelist are separate lists; nothing here keeps their lengths or order in
    /// step.
    /// </summary>
    public List<Object> showlist { get => _showlist; set => _showlist = value; }
    public List<Object> valuelist { get => _valuelist; set => _valuelist = value; }
}
