/*
 * Maps XML to objects for XmlSerializer: a 3MF core-namespace triangle whose three integer
 * attributes index vertices, and a coordinates element holding floats.
 */
using System.Xml.Serialization;

#region 3MF

[XmlRootAttribute(Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02", ElementName = "triangle")]
public sealed class Triangle
{
    [XmlAttributeAttribute("v1")]
    public int Vertex1 { get; set; }

    [XmlAttributeAttribute("v2")]
    public int Vertex2 { get; set; }

    [XmlAttributeAttribute("v3")]
    public int Vertex3 { get; set; }
}

/// <summary>
/// Unlike Triangle, this root sets no namespace.
/// </summary>
[XmlRootAttribute(ElementName = "coordinates")]
public sealed class Coordinates
{
    /// <summary>
    /// X, Y and Z are child elements, not attributes.
    /// </summary>
    [XmlElementAttribute("x")]
    public float X { get; set; }

    [XmlElementAttribute("y")]
    public float Y { get; set; }

    [XmlElementAttribute("z")]
    public float Z { get; set; }
}
#endregion
