/*
 * Maps a triangle XML element to three integer fields through XmlSerializer. The properties pass
 * values straight to and from their fields without validation, so any int, including negatives,
 * round-trips unchanged.
 */
using System.Xml.Serialization;

[XmlRoot("triangle")]
public sealed class Triangle
{
    private int v1;

    private int v2;

    private int v3;

    [XmlElement(ElementName = "v1")]
    public int V1
    {
        get
        {
            return v1;
        }
        set
        {
            v1 = value;
        }
    }

    [XmlElement(ElementName = "v2")]
    public int V2
    {
        get
        {
            return v2;
        }
        set
        {
            v2 = value;
        }
    }

    [XmlElement(ElementName = "v3")]
    public int V3
    {
        get
        {
            return v3;
        }
        set
        {
            v3 = value;
        }
    }
}
