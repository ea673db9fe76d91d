/*
 * Maps a "material" XML element for XmlSerializer, binding its metadata and color child elements
 * and its id attribute.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName="material")]
public sealed class Material { 

    [XmlElement(ElementName="metadata")] 
    public Metadata Metadata { get; set; } 

    [XmlElement(ElementName="color")] 
    public CtbColorTag Color { get; set; } 

    [XmlAttribute(AttributeName="id")] 
    public string Id { get; set; } 
} 
