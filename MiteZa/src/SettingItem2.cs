/*
 * Holds one setting entry: type, current and default integer values, tooltip and display name,
 * visibility and enable flags, and two string lists.
 */
using System.Collections.Generic;

internal sealed class SettingItem2
{

    public string type { get; set; }
    public int currentvalue{ get; set; }
    public int defaultvalue{ get; set; }
    public string tooltip { get; set; }
    public string showname { get; set; }
    public bool visible{ get; set; }
    public bool enable { get; set; }
    public List<string> showlist { get; set; }
    public List<string> valuelist { get; set; }
}
