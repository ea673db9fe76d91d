/*
 * Maps vertex and triangle XML elements for XmlSerializer. A vertex holds its coordinates as a
 * child element, and a triangle holds three integer attributes named v1, v2 and v3. The triangle
 * root element carries an XML namespace, while the vertex root element has none.
 */
using System.Xml.Serialization;

/// <summary>
/// XmlRoot applies only when Vertex2 is the document root; when it is nested, the parent's
/// attributes decide the element name.
/// </summary>
[XmlRoot(ElementName="vertex")]
public sealed class Vertex2
{
    positionType coordinatesField;

    [XmlElement(ElementName="coordinates")]
    public positionType Coordinates{ get { return this.coordinatesField; } set { this.coordinatesField = value; } }
}

[XmlRoot(ElementName = "triangle", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class MeshTriangle
{
    private int v1Field;

    private int v2Field;

    private int v3Field;

    /// <summary>
    /// If the v1 attribute is absent, XmlSerializer never calls the setter, so V1 stays 0, the same
    /// as an explicit index of 0; V2 and V3 behave the same way.
    /// </summary>
    [XmlAttribute(AttributeName = "v1")]
    public int V1
    {
        get
        {
            return this.v1Field;
        }
        set
        {
            this.v1Field = value;
        }
    }

    [XmlAttribute(AttributeName = "v2")]
    public int V2
    {
        get
        {
            return this.v2Field;
        }
        set
        {
            this.v2Field = value;
        }
    }

    [XmlAttribute(AttributeName = "v3")]
    public int V3
    {
        get
        {
            return this.v3Field;
        }
        set
        {
            this.v3Field = value;
        }
    }
}
