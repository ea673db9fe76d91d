/*
 * Maps the 3MF core "resources" element for XmlSerializer, holding one optional basematerials
 * group and any number of object entries, both bound to the core 2015/02 namespace.
 */
using System.Xml.Serialization;

[System.Xml.Serialization.XmlRootAttribute(ElementName="resources", Namespace="http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class Resources {

    private BaseMaterialGroup baseMaterials;

    private System.Collections.Generic.List<ModelObject> objects;

    [System.Xml.Serialization.XmlElementAttribute(ElementName="basematerials", Namespace="http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
    public BaseMaterialGroup BaseMaterials {
        get {
            return this.baseMaterials;
        }
        set {
            this.baseMaterials = value;
        }
    }

    /// <summary>
    /// Because XmlElement is applied to a list, each ModelObject is read and written as its own
    /// sibling "object" element directly under "resources", with no wrapping element.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute(ElementName="object", Namespace="http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
    public System.Collections.Generic.List<ModelObject> Objects {
        get {
            return this.objects;
        }
        set {
            this.objects = value;
        }
    }
}
