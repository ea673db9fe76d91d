/*
 * Maps an XML vertex element whose only child is a coordinates element.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "vertex")]
public sealed class Vertex
{
    private Coordinates coordinates;

    [XmlElement(ElementName = "coordinates")]
    public Coordinates Coordinates { get => coordinates; set => coordinates = value; }
}
