/*
 * One "triangle" element in the model namespace, with its three values v1, v2 and v3 held as int
 * attributes.
 */
using System.Xml.Serialization;
using System.Xml;

[System.Xml.Serialization.XmlRootAttribute("triangle", Namespace="http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class Triangle {
    
    private int v1;
    
    private int v2;
    
    private int v3;
    
    /// <summary>
    /// An absent attribute leaves 0, and non-integer text makes deserialization fail; the same
    /// holds for V2 and V3.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute("v1")]
    public int V1 {
        get {
            return this.v1;
        }
        set {
            this.v1 = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute("v2")]
    public int V2 {
        get {
            return this.v2;
        }
        set {
            this.v2 = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute("v3")]
    public int V3 {
        get {
            return this.v3;
        }
        set {
            this.v3 = value;
        }
    }
}
