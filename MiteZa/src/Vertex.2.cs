/*
 * A "vertex" element wrapping one "coordinates" child; unlike Triangle, its root carries no
 * namespace.
 */
using System.Xml.Serialization;
using System.Xml;

[System.Xml.Serialization.XmlRootAttribute("vertex")]
public sealed class Vertex {
    
    private Coordinates coordinates;
    
    [System.Xml.Serialization.XmlElementAttribute("coordinates")]
    public Coordinates Coordinates {
        get {
            return this.coordinates;
        }
        set {
            this.coordinates = value;
        }
    }
}
