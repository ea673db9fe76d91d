/*
 * Maps a vertices element, with each vertex child read into the list in document order.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot(ElementName = "vertices")]
public sealed class VertexList
{
    private List<Vertex> vertices;

    [XmlElement(ElementName = "vertex")]
    public List<Vertex> Vertices { get => vertices; set => vertices = value; }
}
