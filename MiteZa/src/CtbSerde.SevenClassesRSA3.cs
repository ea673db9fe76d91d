/*
 * Maps the 3D manufacturing core namespace's triangles and metadata elements to classes for
 * XmlSerializer.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

[XmlRoot( ElementName = "triangles", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02" )]
public sealed class CtbTriangles
{
    private List<Triangle> triangle;

    /// <summary>
    /// XmlElement on a list puts each triangle as a direct repeated child of triangles, with no
    /// extra wrapper element.
    /// </summary>
    [XmlElement( ElementName = "triangle", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02" )]
    public List<Triangle> TriangleList { get => triangle; set => triangle = value; }
}

[XmlRoot( ElementName = "metadata", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02" )]
public sealed class Metadata2
{
    private string name;
    private string value;

    [XmlAttribute( AttributeName = "name" )]
    public string Name { get => name; set => name = value; }

    /// <summary>
    /// The element's text content goes here, separate from the name attribute.
    /// </summary>
    [XmlText]
    public string Text { get => value; set => this.value = value; }
}
