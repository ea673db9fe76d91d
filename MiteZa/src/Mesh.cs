/*
 * A "mesh" element pairs one "vertices" child, which itself holds the vertex list, with repeated
 * "volume" elements that land directly in Volumes.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Xml;

[System.Xml.Serialization.XmlRootAttribute("mesh")]
public sealed class Mesh {
    
    private Vertices vertexSet;
    
    private System.Collections.Generic.List<Volume> volumes;
    
    [System.Xml.Serialization.XmlElementAttribute("vertices")]
    public Vertices VertexSet {
        get {
            return this.vertexSet;
        }
        set {
            this.vertexSet = value;
        }
    }
    
    /// <summary>
    /// The CountTriangles methods iterate this list without a null check.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("volume")]
    public System.Collections.Generic.List<Volume> Volumes {
        get {
            return this.volumes;
        }
        set {
            this.volumes = value;
        }
    }
}
