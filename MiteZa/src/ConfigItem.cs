/*
 * IconPage and ChartPage are GlyphRenderer subclasses that draw in their Initialize override:
 * IconPage draws the theme's icon bitmap, and ChartPage draws three lines and two dots in the
 * theme's accent colour. ConfigItem is a plain holder of one setting's type, current and default
 * values, labels, flags and two parallel object lists, with no logic of its own.
 */
using System.Collections.Generic;

internal sealed class IconPage : GlyphRenderer
{


    protected override void Initialize()
    {
        DrawImage(UiTheme.GetIconBitmap());
    }
}

internal sealed class ChartPage : GlyphRenderer
{
    protected override void Initialize()
    {

        // The accent colour is read once here and used for the three lines and the first dot.
        SkiaSharp.SKColor iconColor = UiTheme.GetAccentColor();

        // Lines
        DrawLine(0.4f, 0.4f, 0.9f, 0.9f, iconColor, 3f);
        DrawLine(0.6f, 0.6f, 0.4f, 0.8f, iconColor, 3f);
        DrawLine(0.8f, 0.8f, 0.65f, 0.95f, iconColor, 3f);

        // Nodes
        DrawDot(new SkiaSharp.SKPoint(0.3f, 0.3f), 0.55f, iconColor, false);
        // This dot has the same centre as the previous one and a smaller size value, and it is
        // drawn after it, so it lies on top.
        DrawDot(new SkiaSharp.SKPoint(0.3f, 0.3f), 0.25f, SkiaSharp.SKColors.Transparent, false);

    }
}



/// <summary>
/// Fields and properties map one to one, and nothing checks or links the values, so the display
/// list and value list are not kept the same length by this class.
/// </summary>
internal sealed class ConfigItem
{
    // 字段
    private string _type;
    private int _currentValue;
    private int _defaultValue;
    private string _tooltip;
    private string _showName;
    private bool _visible;
    private bool _enable;
    private List<object> _showList;
    private List<object> _valueList;

    // 属性
    public string Type { get => _type; set => _type = value; }
    public int currentvalue { get => _currentValue; set => _currentValue = value; }
    public int defaultvalue { get => _defaultValue; set => _defaultValue = value; }
    public string tooltip { get => _tooltip; set => _tooltip = value; }
    public string showname { get => _showName; set => _showName = value; }
    public bool visible { get => _visible; set => _visible = value; }
    public bool enable { get => _enable; set => _enable = value; }

    public List<object> showlist { get => _showList; set => _showList = value; }

    public List<object> valuelist { get => _valueList; set => _valueList = value; }
}
