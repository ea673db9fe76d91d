/*
 * Maps a coordinates element whose x, y and z child elements, not attributes, are read as floats.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "coordinates")]
public sealed class Coordinates
{
  private float x;
  private float y;
  private float z;

  /// <summary>
  /// An absent child element leaves its value at zero.
  /// </summary>
  [XmlElement(ElementName = "x")]
  public float X
  {
    get { return this.x; }
    set
    {
      this.x = value;
    }
  }

  [XmlElement(ElementName = "y")]
  public float Y
  {
    get { return this.y; }
    set
    {
      this.y = value;
    }
  }

  [XmlElement(ElementName = "z")]
  public float Z
  {
    get { return this.z; }
    set
    {
      this.z = value;
    }
  }
}
