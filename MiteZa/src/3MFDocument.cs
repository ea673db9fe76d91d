/*
 * Maps an AMF-style XML document onto classes that XmlSerializer can read and write. The amf root
 * carries unit and version attributes and repeated metadata, object and material elements, and
 * each metadata entry keeps its type as an attribute and its value as the element text.
 * AmfDocument can also total the triangles across every volume of every object's mesh.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[System.Xml.Serialization.XmlRootAttribute(ElementName="metadata")]
public sealed class Metadata {
    
    private string type;
    
    private string text;

    [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="type")]
    public string Type {
        get {
            return this.type;
        }
        set {
            this.type = value;
        }
    }

    [System.Xml.Serialization.XmlTextAttribute()]
    public string Text {
        get {
            return this.text;
        }
        set {
            this.text = value;
        }
    }
}

[System.Xml.Serialization.XmlRootAttribute(ElementName="amf")]
public sealed class AmfDocument {
    
    private System.Collections.Generic.List<Metadata> metadataList;
    
    private System.Collections.Generic.List<ObjectDef> objects;
    
    private System.Collections.Generic.List<Material> materials;
    
    private string unit;
    
    private string version;

    /// <summary>
    /// XmlElement on a list maps each metadata child directly under amf to one entry, with no
    /// wrapping element; Objects and Materials below follow the same rule.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute(ElementName="metadata")]
    public System.Collections.Generic.List<Metadata> MetadataList {
        get {
            return metadataList;
        }
        set {
            this.metadataList = value;
        }
    }

    [System.Xml.Serialization.XmlElementAttribute(ElementName="object")]
    public System.Collections.Generic.List<ObjectDef> Objects {
        get {
            return objects;
        }
        set {
            this.objects = value;
        }
    }

    [System.Xml.Serialization.XmlElementAttribute(ElementName="material")]
    public System.Collections.Generic.List<Material> Materials {
        get {
            return materials;
        }
        set {
            this.materials = value;
        }
    }

    [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="unit")]
    public string Unit {
        get {
            return this.unit;
        }
        set {
            this.unit = value;
        }
    }

    [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="version")]
    public string Version {
        get {
            return this.version;
        }
        set {
            this.version = value;
        }
    }

    /// <summary>
    /// Sums TriangleList.Count over every volume of every object's Mesh; for example, one object
    /// with volumes of 10 and 5 triangles and another with one volume of 3 gives 18.
    /// </summary>
    public int CountTriangles()
    {
        var totalTriangles = 0;

        // A null Objects, Mesh, Volumes or TriangleList throws NullReferenceException here, while
        // an empty Objects list returns 0.
        foreach (var item in Objects)
        {
            foreach (var mesh in item.Mesh.Volumes)
            {
                totalTriangles += mesh.TriangleList.Count;
            }
        }
        return totalTriangles;
    }
}
