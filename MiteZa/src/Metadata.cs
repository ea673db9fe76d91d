/*
 * One "metadata" element: its type attribute goes to Type and its text content to Text, so
 * <metadata type="name">Part</metadata> gives Type "name" and Text "Part".
 */
using System;
using System.Xml.Serialization;
using System.Xml;

[System.Xml.Serialization.XmlRootAttribute("metadata")]
public sealed class Metadata {
    
    private string type;
    
    private string text;
    
    [System.Xml.Serialization.XmlAttributeAttribute("type")]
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
