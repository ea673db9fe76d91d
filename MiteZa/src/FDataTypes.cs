/*
 * Plain data classes that XmlSerializer maps to and from XML for 3D Manufacturing Format metadata,
 * colors and base materials, with each property reading and writing its private field directly.
 */
using System.Xml.Serialization;

/// <summary>
/// XmlRoot's name and namespace apply only when Metadata is serialized as the document root, not
/// when it is nested inside another type.
/// </summary>
[XmlRoot("metadata",Namespace ="http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class Metadata
{
    private string name;
    [XmlAttribute("name")]
    public string Name
    {
        get => name;
        set => name = value;
    }

    private string text;
    /// <summary>
    /// The metadata value is the element's inner text, while its key is carried in the name
    /// attribute.
    /// </summary>
    [XmlText]
    public string Text
    {
        get => text;
        set => text = value;
    }
}

[XmlRoot("color")]
public sealed class Color
{
    private float red;
    /// <summary>
    /// Each channel is its own child element parsed as a float, and the setters enforce no range.
    /// </summary>
    [XmlElement("r")] public float Red
    {
        get => red;
        set => red = value;
    }

    private float green;
    [XmlElement("g")] public float Green
    {
        get => green;
        set => green = value;
    }

    private float blue;
    [XmlElement("b")] public float Blue
    {
        get => blue;
        set => blue = value;
    }

    private float alpha;
    [XmlElement("a")] public float Alpha
    {
        get => alpha;
        set => alpha = value;
    }
}

[XmlRoot("base", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class BaseMaterial
{
    private string name;
    [XmlAttribute("name")]
    public string Name
    {
        get => name;
        set => name = value;
    }

    /// <summary>
    /// The color is kept as the raw attribute string, and nothing here converts it into a Color.
    /// </summary>
    private string displayColor;
    /// <summary>
    /// Gets or sets the display color for this base material.
    /// </summary>
    [XmlAttribute("displaycolor")]
    public string Displaycolor
    {
        get => displayColor;
        set => displayColor = value;
    }
}
