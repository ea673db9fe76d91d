/*
 * Maps an object XML element with an id attribute and a mesh, and totals the triangles in the
 * mesh's triangle sets.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "object")]
public sealed class ModelObject
{
    [XmlElement(ElementName = "mesh")]
    public Mesh2 Mesh { get; set; }

    [XmlAttribute(AttributeName = "id")]
    public string Id { get; set; }

    public int CountComponents()
    {
        int ans = 0;
        // Mesh is null when the XML has no mesh element, and then this loop throws.
        foreach (Component t in Mesh.TriangleSets)
        {
            ans += t.TriangleSet.Count;
        }
        return ans;
    }
}
