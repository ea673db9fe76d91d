/*
 * JSON binding for one setting with integer current and default values, display text, visible and
 * enable flags, and option lists; only the type property is renamed.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

internal sealed class SettingItem7
{
    [JsonPropertyName("type")]
    public string TypeName { get; set; }
    public int currentvalue { get; set; }
    public int defaultvalue { get; set; }
    public string tooltip { get; set; }
    public string showname { get; set; }
    public bool visible { get; set; }
    public bool enable { get; set; }
    public List<object> showlist { get; set; }
    public List<object> valuelist { get; set; }
}
