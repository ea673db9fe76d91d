/*
 * Holds one choice setting whose current and default values are integers, with two object lists
 * (shown entries and values), plus tooltip, display name and visibility and enabled flags.
 */
using System;
using System.Collections.Generic;

internal sealed class ChoiceSetting
{
    public string ItemType { get; set; }
    public int currentvalue { get; set; }
    public int defaultvalue { get; set; }
    public string tooltip { get; set; }
    public string showname { get; set; }
    public Boolean visible { get; set; }
    public Boolean enable { get; set; }
    public List<object> showlist { get; set; }
    public List<object> valuelist { get; set; }
}
