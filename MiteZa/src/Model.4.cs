/*
 * Maps XML to classes for XmlSerializer: a triangles root element in the 3D Manufacturing core
 * namespace holds its repeated triangle children as a list, and a vertex element wraps one
 * coordinates child.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Numerics;

/// <remarks/>
[System.Xml.Serialization.XmlRootAttribute(ElementName="triangles", Namespace="http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class triangles {
    
    /// <summary>
    /// Starts null; the setter stores the given list reference itself rather than a copy.
    /// </summary>
    private System.Collections.Generic.List<Triangle> triangleField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("triangle", Namespace="http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
    public System.Collections.Generic.List<Triangle> Triangles {
        get {
            return this.triangleField;
        }
        set {
            this.triangleField = value;
        }
    }
}

/// <remarks/>
[XmlRootAttribute(ElementName="vertex")]
public sealed class Vertex {
    
    /// <summary>
    /// Starts null; while it is null, the serializer writes no coordinates element.
    /// </summary>
    private coordinates coordinatesField;
    
    /// <remarks/>
    [XmlElementAttribute("coordinates")]
    public coordinates Coordinates {
        get {
            return this.coordinatesField;
        }
        set {
            this.coordinatesField = value;
        }
    }
}
