/*
 * Maps a volume element for XmlSerializer: a metadata child, repeated triangle children and a
 * materialid attribute.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot(ElementName = "volume")]
public sealed class Volume
{
    private ObjectMetadata metadata;

    private List<Triangle2> triangles;

    private string materialid;

    [XmlElement(ElementName = "metadata")]
    public ObjectMetadata Metadata { get => metadata; set => metadata = value; }

    /// <summary>
    /// Triangle elements sit directly under volume, with no wrapper element around them.
    /// </summary>
    [XmlElement(ElementName = "triangle")]
    public List<Triangle2> Triangles { get => triangles; set => triangles = value; }

    [XmlAttribute(AttributeName = "materialid")]
    public string Materialid { get => materialid; set => materialid = value; }
}
