/*
 * Maps an XML "object" element, with an "id" attribute and a nested "mesh" element, and counts the
 * triangles across that mesh's submeshes.
 */
using System.Xml.Serialization;

[System.Xml.Serialization.XmlRootAttribute(ElementName = "object")]
public sealed class MeshObject
{
    private MeshGeometry mesh;
    private string id;

    [System.Xml.Serialization.XmlElementAttribute(ElementName = "mesh")]
    public MeshGeometry Mesh
    {
        get
        {
            return mesh;
        }
        set { mesh = value; }
    }

    [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "id")]
    public string Id
    {
        get { return id; }
        set { id = value; }
    }

    /// <summary>
    /// Adds each submesh's triangle count, so counts of 4 and 6 give 10; Mesh must be set first.
    /// </summary>
    public int GetTotalCount()
    {
        int sum = 0;
        foreach (Submesh face in Mesh.Submeshes)
            sum += face.Triangles.Count;
        return sum;
    }
}
