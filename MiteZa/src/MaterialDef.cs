/*
 * Maps XML material and mesh elements onto classes through XmlSerializer attributes, so
 * deserializing fills these properties by element and attribute name.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

[XmlRoot(ElementName = "material")]
public sealed class Material
{
    [XmlElement(ElementName = "metadata")]
    public Metadata Metadata { get; set; }

    [XmlElement(ElementName = "color")]
    public MaterialColor Color { get; set; }

    [XmlAttribute(AttributeName = "id")]
    public string Id { get; set; }
}

[XmlRoot(ElementName = "mesh")]
public sealed class Mesh
{
    [XmlElement(ElementName = "vertices")]
    public MeshVertices Vertices { get; set; }

    /// <summary>
    /// Each repeated volume element sits directly under mesh, with no wrapping list element.
    /// </summary>
    [XmlElement(ElementName = "volume")]
    public List<Volume> Volumes { get; set; }
}
