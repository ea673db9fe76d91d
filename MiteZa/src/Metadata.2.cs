/*
 * Maps a metadata XML element, taking its type attribute and its text content.
 */
using System;
using System.Xml.Serialization;

[XmlRoot(ElementName = "metadata")]
public sealed class Metadata
{
    [XmlAttribute(AttributeName = "type")]
    public string Type { get; set; }

    [XmlText]
    public string Text { get; set; }
}
