/*
 * Maps an XML material element for XmlSerializer: a metadata child, a color child and an id
 * attribute, each stored in a plain backing field.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "material")]
public sealed class Material
{
    private ObjectMetadata metadata;

    private RgbaColor color;

    private string id;

    [XmlElement(ElementName = "metadata")]
    public ObjectMetadata Metadata { get => metadata; set => metadata = value; }

    [XmlElement(ElementName = "color")]
    public RgbaColor Color { get => color; set => color = value; }

    [XmlAttribute(AttributeName = "id")]
    public string Id { get => id; set => id = value; }
}
