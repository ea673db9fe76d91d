global using ResourceObject = BuildObject;

using System.Collections.Generic;
using System.Xml.Serialization;

// The 3MF core objects read by ThreeMfImporter.ReadModel (BaseGlTexture.cs): <resources><object id name
// pid pindex><mesh><vertices>...</vertices><triangles>...</triangles></mesh></object>. Resources
// lists them as ResourceObject, the importer as BuildObject: one class under both names.

/// <summary>
/// One resource object. PId and PIndex are -1 when the object names no base material.
/// </summary>
[XmlRoot(ElementName = "object", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class BuildObject
{
    [XmlAttribute(AttributeName = "id")]
    public int Id { get; set; }

    [XmlAttribute(AttributeName = "name")]
    public string Name { get; set; }

    [XmlAttribute(AttributeName = "pid")]
    public int PId { get; set; } = -1;

    [XmlAttribute(AttributeName = "pindex")]
    public int PIndex { get; set; } = -1;

    [XmlElement(ElementName = "mesh", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
    public List<MeshData> Meshes { get; set; } = new List<MeshData>();

    /// <summary>
    /// Triangles over all meshes; a mesh without triangles counts 0.
    /// </summary>
    public int GetTriangleCount()
    {
        int count = 0;
        foreach (MeshData mesh in Meshes)
        {
            if (mesh.Triangles != null && mesh.Triangles.Items != null)
            {
                count += mesh.Triangles.Items.Count;
            }
        }
        return count;
    }

    public int CountTriangles()
    {
        return GetTriangleCount();
    }
}

[XmlRoot(ElementName = "mesh", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class MeshData
{
    [XmlElement(ElementName = "vertices", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
    public Vertices Vertices { get; set; }

    [XmlElement(ElementName = "triangles", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
    public Triangles Triangles { get; set; }
}
