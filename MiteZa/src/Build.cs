/*
 * Maps a build element in the 3D manufacturing core namespace, collecting each repeated item child
 * into the Items list as BuildItem entries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot(ElementName="build", Namespace="http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class Build
{
  [XmlElement(ElementName="item", Namespace="http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
  public List<BuildItem> Items
  {
    set
    {
      items = value;
    }
    get
    {
      return items;
    }
  }
  private List<BuildItem> items;
}
