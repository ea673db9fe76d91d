/*
 * Maps a metadata element: its type attribute and its text content become the two string
 * properties on deserialization.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "metadata")]
public sealed class MetadataEntry
{
  private string type;
  private string text;

  [XmlAttribute(AttributeName = "type")]
  public string Type
  {
    get { return this.type; }
    set
    {
      this.type = value;
    }
  }

  [XmlText]
  public string Text
  {
    get { return this.text; }
    set
    {
      this.text = value;
    }
  }
}
