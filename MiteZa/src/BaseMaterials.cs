/*
 * Maps a "basematerials" element in the same namespace URI as the other model types, with its
 * "base" children collected straight into Bases and its id attribute read as an int.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Xml;

[System.Xml.Serialization.XmlRootAttribute("basematerials", Namespace="http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class BaseMaterials {
    
    private System.Collections.Generic.List<BaseMaterial> bases;
    
    private int id;
    
    [System.Xml.Serialization.XmlElementAttribute("base", Namespace="http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
    public System.Collections.Generic.List<BaseMaterial> Bases {
        get {
            return this.bases;
        }
        set {
            this.bases = value;
        }
    }
    
    /// <summary>
    /// An absent id leaves 0, and text that is not an integer makes deserialization fail.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute("id")]
    public int Id {
        get {
            return this.id;
        }
        set {
            this.id = value;
        }
    }
}
