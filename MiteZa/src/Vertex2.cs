/*
 * Maps a vertex element whose coordinates child deserializes into Position.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName="vertex")]
public sealed class Vertex2
{
  [XmlElement(ElementName="coordinates")]
  public Coordinates Position
  {
    set
    {
      position = value;
    }
    get
    {
      return position;
    }
  }
  private Coordinates position;
}
