/*
 * Maps 3MF model XML onto plain classes for XmlSerializer. Most element and attribute names are
 * pinned to the 3MF core namespace. Mesh groups vertex and triangle collections, Resources holds
 * base materials and objects, and Build lists the items to produce. Coordinates, VertexList and
 * Material declare no namespace on their root or child elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Coordinates come from x, y and z attributes on one vertex element. XmlSerializer parses them as
/// xsd floats, so "1.5" is read the same in any culture.
/// </summary>
[XmlRoot(ElementName = "vertex", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class Vertex
{
    [XmlAttribute(AttributeName = "x")]
    public float X { get; set; }

    [XmlAttribute(AttributeName = "y")]
    public float Y { get; set; }

    [XmlAttribute(AttributeName = "z")]
    public float Z { get; set; }
}

[XmlRoot(ElementName = "mesh", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class Mesh
{
    /// <summary>
    /// Each child element repeats the core namespace; an element in another namespace is not bound
    /// here.
    /// </summary>
    [XmlElement(ElementName = "vertices", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
    public VertexCollection Vertices { get; set; }

    [XmlElement(ElementName = "triangles", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
    public TriangleCollection Triangles { get; set; }
}

[XmlRoot(ElementName = "coordinates")]
public sealed class Coordinates
{
    /// <summary>
    /// Unlike Vertex, these values come from child elements rather than attributes.
    /// </summary>
    [XmlElement(ElementName = "x")]
    public float X { get; set; }

    [XmlElement(ElementName = "y")]
    public float Y { get; set; }

    [XmlElement(ElementName = "z")]
    public float Z { get; set; }
}

[XmlRoot(ElementName = "vertices")]
public sealed class VertexList
{
    /// <summary>
    /// Repeated vertex elements fill the list directly, with no extra wrapping element.
    /// </summary>
    [XmlElement(ElementName = "vertex")]
    public List<VertexEntry> Vertices { get; set; }
}

[XmlRoot(ElementName = "metadata", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class Metadata
{
    [XmlAttribute(AttributeName = "name")]
    public string Name { get; set; }

    /// <summary>
    /// The element's text content becomes Text, next to its name attribute.
    /// </summary>
    [XmlText]
    public string Text { get; set; }
}

[XmlRoot(ElementName = "resources", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class Resources
{
    [XmlElement(ElementName = "basematerials", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
    public BaseMaterialCollection BaseMaterials { get; set; }

    /// <summary>
    /// Each object element directly under resources adds one entry.
    /// </summary>
    [XmlElement(ElementName = "object", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
    public List<ResourceObject> Objects { get; set; }
}

[XmlRoot(ElementName = "base", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class BaseMaterial
{
    [XmlAttribute(AttributeName = "name")]
    public string Name { get; set; }

    /// <summary>
    /// The color is kept as the raw attribute string and is not parsed.
    /// </summary>
    [XmlAttribute(AttributeName = "displaycolor")]
    public string Displaycolor { get; set; }
}

[XmlRoot(ElementName = "build", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class Build
{
    [XmlElement(ElementName = "item", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
    public List<BuildItem> Items { get; set; }
}

[XmlRoot(ElementName = "material")]
public sealed class Material
{
    [XmlElement(ElementName = "metadata")]
    public MaterialMetadata Metadata { get; set; }

    [XmlElement(ElementName = "color")]
    public MaterialColor Color { get; set; }

    /// <summary>
    /// The id is kept as a string, not a number.
    /// </summary>
    [XmlAttribute(AttributeName = "id")]
    public string Id { get; set; }
}
