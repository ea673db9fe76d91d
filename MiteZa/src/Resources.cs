/*
 * Maps the "resources" element, which holds one "basematerials" child and any number of "object"
 * children, all in the same namespace URI as the model root.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Xml;

[System.Xml.Serialization.XmlRootAttribute("resources", Namespace="http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class Resources {
    
    private BaseMaterials baseMaterials;
    
    private System.Collections.Generic.List<ResourceObject> objects;
    
    [System.Xml.Serialization.XmlElementAttribute("basematerials", Namespace="http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
    public BaseMaterials BaseMaterials {
        get {
            return this.baseMaterials;
        }
        set {
            this.baseMaterials = value;
        }
    }
    
    /// <summary>
    /// ThreeMfModel.CountTriangles sums over this list and treats a null list as zero triangles.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("object", Namespace="http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
    public System.Collections.Generic.List<ResourceObject> Objects {
        get {
            return this.objects;
        }
        set {
            this.objects = value;
        }
    }
}
