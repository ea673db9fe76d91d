using System.Xml.Serialization;

/// <summary>
/// XmlSerializer maps this class to a "triangle" root element and builds instances through the
/// implicit parameterless constructor.
/// </summary>
[XmlRoot(ElementName = "triangle")]
public sealed class Triangle2 {
    int v1;
    int v2;
    int v3;
    /// <summary>
    /// Only these public properties are serialized, not the private fields, so each vertex becomes
    /// element v1, v2 or v3.
    /// </summary>
    [XmlElement(ElementName = "v1")] public int Vertex1 { get => v1; set => v1 = value; }
    [XmlElement(ElementName = "v2")] public int Vertex2 { get => v2; set => v2 = value; }
    [XmlElement(ElementName = "v3")] public int Vertex3 { get => v3; set => v3 = value; }
}
