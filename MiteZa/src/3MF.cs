using System.Xml.Serialization;

/// <summary>
/// XmlRoot names the element only when this class is serialized as the document root; when nested,
/// the parent's XmlElement name applies.
/// </summary>
[XmlRoot(ElementName = "vertex")]
public sealed class Vertex2 {
    [XmlElement(ElementName = "coordinates")]
    public Coordinates Coordinates { get; set; }
}

[XmlRoot(ElementName = "material")]
public sealed class Material {
    [XmlElement(ElementName = "metadata")]
    public MetadataEntry Metadata { get; set; }
    [XmlElement(ElementName = "color")]
    public Color Color { get; set; }
    /// <summary>
    /// Kept as a string, so XmlSerializer does not parse or check the id's format.
    /// </summary>
    [XmlAttribute(AttributeName = "id")]
    public string Id { get; set; }
}
