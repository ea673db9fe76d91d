/*
 * One "object" element holding a mesh child and an id attribute kept as text.
 */
using System;
using System.Xml.Serialization;
using System.Xml;

[System.Xml.Serialization.XmlRootAttribute("object")]
public sealed class AmfObject {
    
    private Mesh mesh;
    
    private string id;
    
    [System.Xml.Serialization.XmlElementAttribute("mesh")]
    public Mesh Mesh {
        get {
            return this.mesh;
        }
        set {
            this.mesh = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute("id")]
    public string Id {
        get {
            return this.id;
        }
        set {
            this.id = value;
        }
    }

    public int CountVolumeTriangles() {
        int count = 0;
        // Same per-volume sum as AmfDocument.CountTriangles, limited to this object; Mesh and its
        // Volumes must be non-null.
        foreach (Volume volume in this.Mesh.Volumes) {
            count = (count + volume.Triangles.Count);
        }
        return count;
    }
}
