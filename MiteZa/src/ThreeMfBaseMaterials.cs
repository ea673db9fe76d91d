/*
 * Maps a basematerials element in the 3MF core namespace to an integer id and a list of base child
 * elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot(ElementName = "basematerials", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class ThreeMfBaseMaterials
{
    /// <summary>
    /// Only base elements in this same namespace are read into Bases.
    /// </summary>
    [XmlElement(ElementName = "base", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
    public List<BaseMaterial> Bases { get; set; }

    /// <summary>
    /// Deserialization fails if the id text is not an integer.
    /// </summary>
    [XmlAttribute(AttributeName = "id")]
    public int Id { get; set; }
}
