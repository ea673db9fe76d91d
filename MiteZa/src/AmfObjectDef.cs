global using positionType = Coordinates;

using System.Collections.Generic;
using System.Xml.Serialization;

// The AMF object tree read by AmfImporter and written by AdditiveManufacturingExporter
// (CylinderMesh.cs): <object id><mesh><vertices><vertex><coordinates><x/><y/><z/>...</vertices>
// <volume materialid><triangle><v1/><v2/><v3/></triangle></volume></mesh></object>. AMF has no
// XML namespace.

/// <summary>
/// One AMF object: an id and one mesh.
/// </summary>
[XmlRoot(ElementName = "object")]
public sealed class ObjectDef
{
    [XmlElement(ElementName = "mesh")]
    public AmfMesh Mesh { get; set; }

    [XmlAttribute(AttributeName = "id")]
    public string Id { get; set; }

    /// <summary>
    /// Triangles over all volumes of the mesh; 0 when the mesh or its volumes are missing.
    /// </summary>
    public int GetTriangleCount()
    {
        int count = 0;
        if (Mesh == null || Mesh.Volumes == null)
        {
            return 0;
        }
        foreach (VolumeDef volume in Mesh.Volumes)
        {
            if (volume.Triangles != null)
            {
                count += volume.Triangles.Count;
            }
        }
        return count;
    }
}

/// <summary>
/// The mesh of an AMF object: one shared vertex list and any number of volumes whose triangles
/// index into it.
/// </summary>
[XmlRoot(ElementName = "mesh")]
public sealed class AmfMesh
{
    [XmlElement(ElementName = "vertices")]
    public AmfVertices Vertices { get; set; }

    [XmlElement(ElementName = "volume")]
    public List<VolumeDef> Volumes { get; set; }
}

/// <summary>
/// The vertex elements repeat directly under vertices, without a wrapper.
/// </summary>
[XmlRoot(ElementName = "vertices")]
public sealed class AmfVertices
{
    [XmlElement(ElementName = "vertex")]
    public List<Vertex2> Vertex { get; set; }
}

/// <summary>
/// A volume: triangles of one material.
/// </summary>
[XmlRoot(ElementName = "volume")]
public sealed class VolumeDef
{
    [XmlAttribute(AttributeName = "materialid")]
    public string Materialid { get; set; }

    [XmlElement(ElementName = "triangle")]
    public List<TriangleDef> Triangles { get; set; }

    [XmlIgnore]
    public List<TriangleDef> TriangleList { get => Triangles; set => Triangles = value; }
}

/// <summary>
/// A triangle as three indices into the mesh's vertex list, written as child elements.
/// </summary>
[XmlRoot(ElementName = "triangle")]
public sealed class TriangleDef
{
    [XmlElement(ElementName = "v1")]
    public int V1 { get; set; }

    [XmlElement(ElementName = "v2")]
    public int V2 { get; set; }

    [XmlElement(ElementName = "v3")]
    public int V3 { get; set; }
}
