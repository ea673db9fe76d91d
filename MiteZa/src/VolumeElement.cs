/*
 * Maps a volume element: an optional metadata child, repeated triangle children and a materialid
 * attribute kept as a string.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot(ElementName = "volume")]
public sealed class volume
{
  private MetadataEntry metadata;
  private List<Triangle> triangles;
  private string materialid;

  [XmlElement(ElementName = "metadata")]
  public MetadataEntry Metadata
  {
    get { return this.metadata; }
    set
    {
      this.metadata = value;
    }
  }

  /// <summary>
  /// Triangles are read as direct repeated triangle elements, not inside a wrapper;
  /// ModelObject.CountTriangles reads this list's count.
  /// </summary>
  [XmlElement(ElementName = "triangle")]
  public List<Triangle> Triangles
  {
    get { return this.triangles; }
    set
    {
      this.triangles = value;
    }
  }

  [XmlAttribute(AttributeName = "materialid")]
  public string Materialid
  {
    get { return this.materialid; }
    set
    {
      this.materialid = value;
    }
  }
}
