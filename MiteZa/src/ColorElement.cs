/*
 * Holds one color as four float child elements r, g, b and a, not as attributes.
 */
using System.Xml.Serialization;
using System.Xml;

[System.Xml.Serialization.XmlRootAttribute("color")]
public sealed class ColorElement {
    
    private float red;
    
    private float green;
    
    private float blue;
    
    private float alpha;
    
    /// <summary>
    /// XmlSerializer parses each channel in XML float format, so a value reads the same under any
    /// current culture; a missing channel element leaves that channel at 0.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("r")]
    public float Red {
        get {
            return this.red;
        }
        set {
            this.red = value;
        }
    }

    [System.Xml.Serialization.XmlElementAttribute("g")]
    public float Green {
        get {
            return this.green;
        }
        set {
            this.green = value;
        }
    }

    [System.Xml.Serialization.XmlElementAttribute("b")]
    public float Blue {
        get {
            return this.blue;
        }
        set {
            this.blue = value;
        }
    }

    [System.Xml.Serialization.XmlElementAttribute("a")]
    public float Alpha {
        get {
            return this.alpha;
        }
        set {
            this.alpha = value;
        }
    }
}
