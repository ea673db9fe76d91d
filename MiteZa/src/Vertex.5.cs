/*
 * Maps a vertex XML element for XmlSerializer, exposing its one coordinates child element as a
 * property.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "vertex")]
public sealed class Vertex
{
    private Coordinates coordinates;

    [XmlElement(ElementName = "coordinates")]
    public Coordinates Coordinates
    {
        get { return this.coordinates; }
        set { this.coordinates = value; }
    }
}
