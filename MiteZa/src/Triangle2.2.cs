/*
 * Stores three integer vertex values, which XmlSerializer reads from and writes to a "triangle"
 * element with "v1", "v2" and "v3" children.
 */
using System.Xml.Serialization;

#pragma warning disable
[XmlRoot(ElementName = "triangle")]
public sealed class Triangle2
{
    [XmlElement(ElementName = "v1")]
    public int Vertex1 { get { return vertex1; } set { vertex1 = value; } }
    [XmlElement(ElementName = "v2")]
    public int Vertex2 { get { return vertex2; } set { vertex2 = value; } }
    [XmlElement(ElementName = "v3")]
    public int Vertex3 { get { return vertex3; } set { vertex3 = value; } }

    /// <summary>
    /// A vertex stays 0 if its element is absent during deserialization.
    /// </summary>
    int vertex1;
    int vertex2;
    int vertex3;
}
