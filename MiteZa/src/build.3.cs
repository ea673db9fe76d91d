/*
 * Maps a build element whose repeated item children, all in the core namespace, become one list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot(Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02", ElementName = "build")]
public sealed class Build
{
  private List<item> items;

  /// <summary>
  /// List order follows document order.
  /// </summary>
  [XmlElement(Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02", ElementName = "item")]
  public List<item> Items
  {
    get { return this.items; }
    set
    {
      this.items = value;
    }
  }
}
