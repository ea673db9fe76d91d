/*
 * Settable property bag for one control: type name, current and default integer values, tooltip,
 * display name, visible and enabled flags, and two object lists.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using MiteZa.objects;

sealed class ControlItem
{
    public string type { get; set; }
    public int currentvalue { get; set; }
    public int defaultvalue { get; set; }
    public string tooltip { get; set; }
    public string showname { get; set; }
    public bool visible { get; set; }
    public bool enable { get; set; }
    public List<object> showlist { get; set; }
    public List<object> valuelist { get; set; }

}
