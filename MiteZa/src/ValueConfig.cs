/*
 * Holds two plain settings descriptors and two glyph renderers that draw small icons. ValueConfig
 * describes a numeric setting with current and default values, range, alarm limits, step, decimal
 * places, labels and flags. ChoiceConfig describes an integer setting with two string lists. Every
 * property passes straight to its field, with no clamping, validation or change notice, so any
 * range rule must be kept by callers. The glyph classes override Initialize and draw with
 * coordinates mostly between 0 and 1.
 */
using SkiaSharp;
using System.Collections.Generic;

internal sealed class ValueConfig
{
    private string valueType;
    private double currentValue;
    private double defaultValue;
    private double maxValue;
    private double minValue;
    /// <summary>
    /// Alarm limits are stored apart from minValue and maxValue. Nothing here relates them to each
    /// other or to currentValue.
    /// </summary>
    private double maxAlarmValue;
    private double minAlarmValue;
    private double stepValue;
    private int decimalPlaces;
    private string toolTip;
    private string showName;
    private string unitText;
    private bool isVisible;
    private bool isEnabled;

    public string ValueType
    {
    	get
    	{
    		return valueType;
    	}
    	set
    	{
    		valueType = value;
    	}
    }
    public double currentvalue
    {
    	get
    	{
    		return currentValue;
    	}
    	set
    	{
    		currentValue = value;
    	}
    }
    public double defaultvalue
    {
    	get
    	{
    		return defaultValue;
    	}
    	set
    	{
    		defaultValue = value;
    	}
    }
    public double maxvalue
    {
    	get
    	{
    		return maxValue;
    	}
    	set
    	{
    		maxValue = value;
    	}
    }
    public double minvalue
    {
    	get
    	{
    		return minValue;
    	}
    	set
    	{
    		minValue = value;
    	}
    }
    public double maxalarmvalue
    {
    	get
    	{
    		return maxAlarmValue;
    	}
    	set
    	{
    		maxAlarmValue = value;
    	}
    }
    public double minalarmvalue
    {
    	get
    	{
    		return minAlarmValue;
    	}
    	set
    	{
    		minAlarmValue = value;
    	}
    }
    public double stepvalue
    {
    	get
    	{
    		return stepValue;
    	}
    	set
    	{
    		stepValue = value;
    	}
    }
    /// <summary>
    /// The @ prefix lets the C# keyword decimal be used as the property name. It holds an int
    /// count.
    /// </summary>
    public int @decimal
    {
    	get
    	{
    		return decimalPlaces;
    	}
    	set
    	{
    		decimalPlaces = value;
    	}
    }
    public string tooltip
    {
    	get
    	{
    		return toolTip;
    	}
    	set
    	{
    		toolTip = value;
    	}
    }
    public string showname
    {
    	get
    	{
    		return showName;
    	}
    	set
    	{
    		showName = value;
    	}
    }
    public string Unit
    {
    	get
    	{
    		return unitText;
    	}
    	set
    	{
    		unitText = value;
    	}
    }
    public bool visible
    {
    	get
    	{
    		return isVisible;
    	}
    	set
    	{
    		isVisible = value;
    	}
    }
    public bool enable
    {
    	get
    	{
    		return isEnabled;
    	}
    	set
    	{
    		isEnabled = value;
    	}
    }
}

/// <summary>
/// Draws a filled circle with an outline, then a 4 by 2 checkerboard over it.
/// </summary>
internal sealed class CheckerboardSample : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawDot(new SKPoint(0.5f, 0.5f), 0.8f, UiTheme.GetFillColor(), false);
        DrawRing(new SKPoint(0.5f, 0.5f), 0.8f, ForegroundColor(), OutlineWidth);

        int i, J;
        int M = 4;
        int MM = 2;
        float IS, s;

        SKColor O = SKColors.White;

        float X = 0.10f;
        float Y = 0.05f;

        // Cell width is 0.8 / 4 = 0.2 and cell height 0.4 / 2 = 0.2, so the board spans x 0.10 to
        // 0.90 and y 0.05 to 0.45.
        IS = 0.8f / M;
        s = 0.4f / MM;

        for (i = 0; i < M; i++)
        {
            for (J = 0; J < MM; J++)
            {
                O = SKColors.White;
                // A cell is black where column and row parity differ: (0,0) is white, (1,0) black,
                // (1,1) white.
                if (i % 2 != J % 2) O = SKColors.Black;

                DrawRectangle(X + i * IS, Y + J * s, IS, s, O, false, 1f);
            }
        }

    }
}

/// <summary>
/// Integer current and default values plus two string lists. Nothing here ties the integers to list
/// positions or the lists' lengths to each other.
/// </summary>
internal sealed class ChoiceConfig
{
    private string valueType;
    private int currentValue;
    private int defaultValue;
    private string toolTip;
    private string showName;
    private bool isVisible;
    private bool isEnabled;
    private List<string> showItems;
    private List<string> valueItems;

    public string ValueType
    {
    	get
    	{
    		return valueType;
    	}
    	set
    	{
    		valueType = value;
    	}
    }
    public int currentvalue
    {
    	get
    	{
    		return currentValue;
    	}
    	set
    	{
    		currentValue = value;
    	}
    }
    public int defaultvalue
    {
    	get
    	{
    		return defaultValue;
    	}
    	set
    	{
    		defaultValue = value;
    	}
    }
    public string tooltip
    {
    	get
    	{
    		return toolTip;
    	}
    	set
    	{
    		toolTip = value;
    	}
    }
    public string showname
    {
    	get
    	{
    		return showName;
    	}
    	set
    	{
    		showName = value;
    	}
    }
    public bool visible
    {
    	get
    	{
    		return isVisible;
    	}
    	set
    	{
    		isVisible = value;
    	}
    }
    public bool enable
    {
    	get
    	{
    		return isEnabled;
    	}
    	set
    	{
    		isEnabled = value;
    	}
    }
    public List<string> showlist
    {
    	get
    	{
    		return showItems;
    	}
    	set
    	{
    		showItems = value;
    	}
    }
    public List<string> valuelist
    {
    	get
    	{
    		return valueItems;
    	}
    	set
    	{
    		valueItems = value;
    	}
    }
}

/// <summary>
/// Draws a square, two polygons that share the same pooled string argument, and a
/// background-coloured band from x -0.1 to 1.1 and y 0.4 to 1.0. Text is placed at the band's top
/// edge.
/// </summary>
internal sealed class ShapeSample2 : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawRectangle(0.2f, 0.2f, 0.6f, 0.6f, SKColors.Gray, true, 1f);

        SKPoint[] blade = new SKPoint[4] { new SKPoint(0.9f, 0), new SKPoint(1, 0.1f), new SKPoint(0.5f, 0.6f), new SKPoint(0.4f, 0.5f) };
        DrawPolygon(blade, UiTheme.GetFillColor(), false, StringPool.GetString(313769862), 1f);

        SKPoint[] corner = new SKPoint[3] { new SKPoint(0.5f, 0f), new SKPoint(1, 0), new SKPoint(1, 0.5f) };
        DrawPolygon(corner, UiTheme.GetFillColor(), false, StringPool.GetString(313769862), 1f);

        DrawRectangle(-0.1f, 0.4f, 1.2f, 0.6f, BackgroundColor(), false, 1f);

        DrawTextAt(ForegroundColor(), StringPool.GetString(313728114), 0f, 0.4f, 1f, false);
    }
}
