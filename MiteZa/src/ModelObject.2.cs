/*
 * Maps an object element with a mesh child and an id attribute, and totals the triangles over the
 * mesh's volumes.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "object")]
public sealed class ModelObject
{
  private Mesh mesh;
  private string id;

  [XmlElement(ElementName = "mesh")]
  public Mesh Mesh
  {
    get { return this.mesh; }
    set
    {
      this.mesh = value;
    }
  }

  [XmlAttribute(AttributeName = "id")]
  public string Id
  {
    get { return this.id; }
    set
    {
      this.id = value;
    }
  }

  /// <summary>
  /// Adds each volume's triangle count; volumes of 2 and 3 triangles give 5.
  /// </summary>
  public int CountTriangles()
  {
    int num = 0;
    foreach (volume volume1 in this.Mesh.Volumes)
    {
      num += volume1.Triangles.Count;
    }
    return num;
  }
}
