/*
 * Object model for an "amf" XML document that XmlSerializer reads and writes through the
 * attributed properties. Each list property maps to repeated child elements with no wrapper
 * element, while unit and version map to attributes on the root. CountTriangles walks every
 * object, then that object's mesh volumes, and totals their triangles.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Xml;

[System.Xml.Serialization.XmlRootAttribute("amf")]
public sealed class AmfDocument {
    
    private System.Collections.Generic.List<Metadata> metadata;
    
    private System.Collections.Generic.List<AmfObject> objects;
    
    private System.Collections.Generic.List<Material> materials;
    
    private string unit;
    
    private string version;
    
    [System.Xml.Serialization.XmlElementAttribute("metadata")]
    public System.Collections.Generic.List<Metadata> Metadata {
        get {
            return this.metadata;
        }
        set {
            this.metadata = value;
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("object")]
    public System.Collections.Generic.List<AmfObject> Objects {
        get {
            return this.objects;
        }
        set {
            this.objects = value;
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("material")]
    public System.Collections.Generic.List<Material> Materials {
        get {
            return this.materials;
        }
        set {
            this.materials = value;
        }
    }
    
    /// <summary>
    /// Kept as a string, so any unit text passes through unchecked.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute("unit")]
    public string Unit {
        get {
            return this.unit;
        }
        set {
            this.unit = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute("version")]
    public string Version {
        get {
            return this.version;
        }
        set {
            this.version = value;
        }
    }

    public int CountTriangles() {
        int count = 0;
        // Objects, each object's Mesh and that mesh's Volumes must all be non-null, since nothing
        // here checks them; for two objects whose volumes hold 4 and 6, then 2 triangles, count
        // ends at 12.
        foreach (AmfObject amfObject in this.Objects) {
            foreach (Volume volume in amfObject.Mesh.Volumes) {
                count = (count + volume.Triangles.Count);
            }
        }
        return count;
    }
}
