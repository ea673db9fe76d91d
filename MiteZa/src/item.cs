/*
 * Maps a build item: an integer objectid attribute and a transform attribute kept as unparsed
 * text.
 */
using System.Xml.Serialization;

[XmlRoot(Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02", ElementName = "item")]
public sealed class item
{
  private int objectid;
  private string transform;

  /// <summary>
  /// A non-integer objectid makes deserialization throw.
  /// </summary>
  [XmlAttribute(AttributeName = "objectid")]
  public int Objectid
  {
    get { return this.objectid; }
    set
    {
      this.objectid = value;
    }
  }

  [XmlAttribute(AttributeName = "transform")]
  public string Transform
  {
    get { return this.transform; }
    set
    {
      this.transform = value;
    }
  }
}
