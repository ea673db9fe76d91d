/*
 * Maps a material XML element for XmlSerializer, binding the metadata and color child elements and
 * the id attribute to properties over plain backing fields.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "material")]
public sealed class Material
{
    private Metadata metadata;

    private Color color;

    private string id;

    [XmlElement(ElementName = "metadata")]
    public Metadata Metadata
    {
        get { return this.metadata; }
        set { this.metadata = value; }
    }

    [XmlElement(ElementName = "color")]
    public Color Color
    {
        get { return this.color; }
        set { this.color = value; }
    }

    /// <summary>
    /// Id is read from an attribute on the element, not a child element.
    /// </summary>
    [XmlAttribute(AttributeName = "id")]
    public string Id
    {
        get { return this.id; }
        set { this.id = value; }
    }
}
