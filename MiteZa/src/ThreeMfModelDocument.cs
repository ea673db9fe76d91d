/*
 * Root object for a namespaced "model" XML document: the metadata entries, the resources block and
 * the build block are child elements, while unit, lang and xmlns are attributes. CountTriangles
 * reaches through Resources to its object list and asks each ResourceObject for its own count,
 * adding them up.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Xml;

[System.Xml.Serialization.XmlRootAttribute("model", Namespace="http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class ThreeMfModel {
    
    private System.Collections.Generic.List<Metadata2> metadata;
    
    private Resources resources;
    
    private Build build;
    
    private string unit;
    
    private string lang;
    
    private string xmlns;
    
    private string text;
    
    [System.Xml.Serialization.XmlElementAttribute("metadata", Namespace="http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
    public System.Collections.Generic.List<Metadata2> Metadata {
        get {
            return this.metadata;
        }
        set {
            this.metadata = value;
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("resources", Namespace="http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
    public Resources Resources {
        get {
            return this.resources;
        }
        set {
            this.resources = value;
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("build", Namespace="http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
    public Build Build {
        get {
            return this.build;
        }
        set {
            this.build = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute("unit")]
    public string Unit {
        get {
            return this.unit;
        }
        set {
            this.unit = value;
        }
    }
    
    /// <summary>
    /// Bound to the XML namespace, so this is the standard xml:lang attribute rather than a plain
    /// "lang".
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute("lang", Namespace="http://www.w3.org/XML/1998/namespace")]
    public string Lang {
        get {
            return this.lang;
        }
        set {
            this.lang = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute("xmlns")]
    public string Xmlns {
        get {
            return this.xmlns;
        }
        set {
            this.xmlns = value;
        }
    }
    
    /// <summary>
    /// Collects any loose text directly inside the model element.
    /// </summary>
    [System.Xml.Serialization.XmlTextAttribute()]
    public string Text {
        get {
            return this.text;
        }
        set {
            this.text = value;
        }
    }

    public int CountTriangles() {
        int count = 0;
        // A missing resources block or object list yields 0 instead of an exception.
        if (((this.Resources == null) 
                    || (this.Resources.Objects == null))) {
            return 0;
        }
        // With an empty list the loop would run zero times anyway, so this guard only skips
        // starting it.
        if ((this.Resources.Objects.Count 
                    > 0)) {
            foreach (ResourceObject resourceObject in this.Resources.Objects) {
                // Each object's count comes from ResourceObject.CountTriangles; three objects
                // reporting 12, 0 and 8 give 20. Entries in the list are not null-checked.
                count = (count + resourceObject.CountTriangles());
            }
        }
        return count;
    }
}
