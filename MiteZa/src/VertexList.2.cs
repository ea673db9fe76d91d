/*
 * Maps a vertices element whose vertex children, in document order, fill one list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot(Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02", ElementName = "vertices")]
public sealed class VertexList
{
  private List<Vertex> vertices;

  /// <summary>
  /// There is no wrapper element: each vertex appears as a direct repeated child.
  /// </summary>
  [XmlElement(Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02", ElementName = "vertex")]
  public List<Vertex> Vertices
  {
    get { return this.vertices; }
    set
    {
      this.vertices = value;
    }
  }
}
