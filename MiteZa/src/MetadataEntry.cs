/*
 * Maps a metadata element in the 3D manufacturing core namespace, where the name attribute becomes
 * Name and the element's inner text becomes Text.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName="metadata", Namespace="http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class MetadataEntry
{
  [XmlAttribute(AttributeName="name")]
  public string Name
  {
    set
    {
      name = value;
    }
    get
    {
      return name;
    }
  }
  [XmlText]
  public string Text
  {
    set
    {
      text = value;
    }
    get
    {
      return text;
    }
  }
  private string name;
  private string text;
}
