/*
 * A "vertices" wrapper whose repeated "vertex" children all go into Items, so Mesh.VertexSet.Items
 * is the flat vertex list.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Xml;

[System.Xml.Serialization.XmlRootAttribute("vertices")]
public sealed class Vertices {
    
    private System.Collections.Generic.List<Vertex> items;
    
    [System.Xml.Serialization.XmlElementAttribute("vertex")]
    public System.Collections.Generic.List<Vertex> Items {
        get {
            return this.items;
        }
        set {
            this.items = value;
        }
    }
}
