/*
 * Holds three float coordinates and maps them, for XmlSerializer, to a coordinates element with x,
 * y and z children.
 */
using System.Xml.Serialization;

/// <summary>
/// XmlSerializer builds instances through the implicit parameterless constructor, so a missing
/// child element leaves its field at zero.
/// </summary>
[XmlRoot("coordinates")]
public sealed class Coordinates
{
    private float x;
    [XmlElement("x")]
    public float X
    {
        get
        {
            return x;
        }
        set
        {
            x = value;
        }
    }

    private float y;
    [XmlElement("y")]
    public float Y
    {
        set
        {
            y = value;
        }
        get
        {
            return y;
        }
    }

    private float z;
    [XmlElement("z")]
    public float Z
    {
        set
        {
            z = value;
        }
        get
        {
            return z;
        }
    }
}
