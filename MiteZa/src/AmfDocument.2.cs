/*
 * Maps an amf root element for XmlSerializer. Repeated metadata, object and material children fill
 * three lists, and the unit and version attributes fill strings. CountTriangles then totals the
 * triangles across every object's volumes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot(ElementName="amf")]
public sealed class AmfDocument
{
  [XmlElement(ElementName="metadata")]
  public List<AmfMetadata> Metadata
  {
    set
    {
      metadata = value;
    }
    get
    {
      return metadata;
    }
  }
  [XmlElement(ElementName="object")]
  public List<ModelObject> Objects
  {
    set
    {
      objects = value;
    }
    get
    {
      return objects;
    }
  }
  [XmlElement(ElementName="material")]
  public List<Material> Materials
  {
    set
    {
      materials = value;
    }
    get
    {
      return materials;
    }
  }
  [XmlAttribute(AttributeName="unit")]
  public string Unit
  {
    set
    {
      unit = value;
    }
    get
    {
      return unit;
    }
  }
  [XmlAttribute(AttributeName="version")]
  public string Version
  {
    set
    {
      version = value;
    }
    get
    {
      return version;
    }
  }
  /// <summary>
  /// Adds each volume's Triangles.Count across every object's mesh. For example, one object with
  /// volumes of 4 and 6 triangles plus another with 2 gives 12.
  /// </summary>
  public int CountTriangles()
  {
    var count = 0;
    // Objects, each Mesh and its Volumes must be non-null, or the loop throws
    // NullReferenceException; an empty Objects list returns 0.
    foreach (var obj in Objects)
      using (var enumerator = obj.Mesh.Volumes.GetEnumerator())
        while (enumerator.MoveNext())
        {
          var volume = enumerator.Current;
          count += volume.Triangles.Count;
        }
    return count;
  }
  private List<AmfMetadata> metadata;
  private List<ModelObject> objects;
  private List<Material> materials;
  private string unit;
  private string version;
}
