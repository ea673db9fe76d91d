/*
 * Two plain data holders describe UI parameter controls. ParameterSetting3 keeps a string current
 * value and a string default value. ChoiceSetting2 keeps int current and default values plus two
 * lists of shown entries and values. Both classes also hold a type name, a tooltip, a display
 * name, and visible and enabled flags. Every property only reads or writes its backing field.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 显示控件类中控件信息类
/// </summary>
sealed class ParameterSetting3
{
    //-------------------------------------------
    //属性类别
    string _type;//名称 参数类型
    /// <summary>
    /// Kept as text, so any string, including null, is stored without parsing or checks.
    /// </summary>
    string _currentvalue;//参数值
    /// <summary>
    /// Held separately from the current value; nothing in this class copies one into the other.
    /// </summary>
    string _defaultvalue;   //历史值
    string _tooltip;//信息提示
    string _showname;
    /// <summary>
    /// Both flags are false until set, since bool fields default to false.
    /// </summary>
    bool _visible;
    bool _enable;
    //----------------------------------------
    //属性

    /// <summary>
    /// 类型属性
    /// </summary>
    public string Type
    {
        get
        {
            return _type;
        }
        // Setters only assign the backing field; there is no validation and no change
        // notification.
        set
        {
            _type = value;
        }
    }
    /// <summary>
    /// 参数值属性
    /// </summary>
    public string currentvalue
    {
        get
        {
            return _currentvalue;
        }
        set
        {
            _currentvalue = value;
        }
    }
    /// <summary>
    /// 历史值属性
    /// </summary>
    public string defaultvalue
    {
        get
        {
            return _defaultvalue;
        }
        set
        {
            _defaultvalue = value;
        }
    }
    /// <summary>
    /// 信息提示属性
    /// </summary>
    public string tooltip
    {
        get
        {
            return _tooltip;
        }
        set
        {
            _tooltip = value;
        }
    }
    /// <summary>
    /// 显示信息属性
    /// </summary>
    public string showname
    {
        get
        {
            return _showname;
        }
        set
        {
            _showname = value;
        }
    }
    /// <summary>
    /// 是否可见属性
    /// </summary>
    public bool visible
    {
        get
        {
            return _visible;
        }
        set
        {
            _visible = value;
        }
    }
    /// <summary>
    /// 是否可操作属性
    /// </summary>
    public bool enable
    {
        get
        {
            return _enable;
        }
        set
        {
            _enable = value;
        }
    }
}
/// <summary>
/// UIComboBox数据类
/// </summary>
sealed class ChoiceSetting2
{
    //数据定义
    string _type;//名称 参数类型

    /// <summary>
    /// A plain int; nothing here checks it against the length of either list below.
    /// </summary>
    int _currentvalue; //当前值
    int _defaultvalue;  //历史值

    string _tooltip;//信息提示
    string _showname;   //显示信息
    bool _visible;//是否可见
    bool _enable;//是否可操作

    /// <summary>
    /// Both lists are null until assigned. The properties store and return the same list
    /// references, so changes made through a caller's list show up here.
    /// </summary>
    List<object> _showlist;//显示列表
    /// <summary>
    /// Nothing here keeps this list the same length as the display list.
    /// </summary>
    List<object> _valuelist;//值列表
    //----------------------------------
    //属性

    /// <summary>
    /// 类型属性
    /// </summary>
    public string Type
    {
        get
        {
            return _type;
        }
        set
        {
            _type = value;
        }
    }

    /// <summary>
    /// 当前值属性
    /// </summary>
    public int currentvalue
    {
        get
        {
            return _currentvalue;
        }
        // Any int is accepted, including negative values.
        set
        {
            _currentvalue = value;
        }
    }
    /// <summary>
    /// 历史值属性
    /// </summary>
    public int defaultvalue
    {
        get
        {
            return _defaultvalue;
        }
        set
        {
            _defaultvalue = value;
        }
    }
    /// <summary>
    /// 信息提示属性
    /// </summary>
    public string tooltip
    {
        get
        {
            return _tooltip;
        }
        set
        {
            _tooltip = value;
        }
    }
    /// <summary>
    /// 显示信息属性
    /// </summary>
    public string showname
    {
        get
        {
            return _showname;
        }
        set
        {
            _showname = value;
        }
    }
    /// <summary>
    /// 是否可见属性
    /// </summary>
    public bool visible
    {
        get
        {
            return _visible;
        }
        set
        {
            _visible = value;
        }
    }
    /// <summary>
    /// 是否可操作属性
    /// </summary>
    public bool enable
    {
        get
        {
            return _enable;
        }
        set
        {
            _enable = value;
        }
    }

    /// <summary>
    /// 显示列表属性
    /// </summary>
    public List<object> showlist
    {
        get
        {
            return _showlist;
        }
        set
        {
            _showlist = value;
        }
    }
    /// <summary>
    /// 值列表属性
    /// </summary>
    public List<object> valuelist
    {
        get
        {
            return _valuelist;
        }
        set
        {
            _valuelist = value;
        }
    }
}
