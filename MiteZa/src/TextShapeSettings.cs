/*
 * A property bag for a text shape: the text, its height, depth and spacing, the font, placement, a
 * mirror flag, auto placement, and two point and normal pairs. Each property carries an editor
 * attribute with its label, and the float ones also carry numeric limits and a mm unit. The
 * setters only store the value and do no clamping of their own, so any range in an attribute is
 * left to whatever reads the attribute.
 */
using MiteZa.fui.ToolsUI.ScaleSimple;

internal sealed class TextShapeSettings : PartSelector
{
    /// <summary>
    /// Defaults: the text "FL", height 4, depth 1 and spacing 1, in the mm unit the attributes
    /// name.
    /// </summary>
    private string _text = "FL";
    private float _height = 4.0f;
    private float _depth = 1.0f;
    private float _spacing = 1.0f;
    private string _font = "Arial";
    private TextShape _placement;
    private bool _mirror = false;
    /// <summary>
    /// _point2 backs Point2, which is labelled "Point 1", and starts at zero. _point backs
    /// Point2Other, which is labelled "Point 2", and starts at One.
    /// </summary>
    private Vector32 _point2 = Vector32.Zero;
    private Vector32 _point = Vector32.One;
    /// <summary>
    /// Both normals start pointing up.
    /// </summary>
    private Vector32 _normal1 = Vector32.Up;
    private Vector32 _normal2 = Vector32.Up;

    private bool _autoPos = false;

    [PropertyTextBinder("Text", null)]
    public string Text
    {
        get { return _text; }
        set { _text = value; }
    }

    [FloatOption("Height", null, 0.1f, 50.0f, 0.1f, "mm")]
    public float Height
    {
        get { return _height; }
        set { _height = value; }
    }

    [FloatOption("Depth", null, 0.5f, 5.0f, 0.1f, "mm")]
    public float Depth
    {
        get { return _depth; }
        set { _depth = value; }
    }

    [FloatOption("Spacing", null, 0.0f, 5.0f, 0.1f, "mm")]
    public float Spacing
    {
        get { return _spacing; }
        set { _spacing = value; }
    }

    [PropertyTextBinder("FontFamily", null)]
    public string FontFamily
    {
        get { return _font; }
        set { _font = value; }
    }

    [EnumOption("Placement", null, typeof(TextShape), false)]
    public TextShape Placement
    {
        get { return _placement; }
        set { _placement = value; }
    }

    [BoolEditor("Mirror", null)]
    public bool Mirror
    {
        get { return _mirror; }
        set { _mirror = value; }
    }

    /// <summary>
    /// Shown as "Point 2" but backed by _point.
    /// </summary>
    [VectorPropertyEditor("Point 2", null)]
    public Vector32 Point2Other
    {
        get { return _point; }
        set { _point = value; }
    }

    [VectorPropertyEditor("Point 1", null)]
    public Vector32 Point2
    {
        get { return _point2; }
        set { _point2 = value; }
    }

    [VectorPropertyEditor("Normal 1", null)]
    public Vector32 Normal1
    {
        get { return _normal1; }
        set { _normal1 = value; }
    }

    [VectorPropertyEditor("Normal 2", null)]
    public Vector32 Normal2
    {
        get { return _normal2; }
        set { _normal2 = value; }
    }

    [BoolEditor("AutoPlace", null)]
    public bool AutoPlace
    {
        get { return _autoPos; }
        set { _autoPos = value; }
    }
}
