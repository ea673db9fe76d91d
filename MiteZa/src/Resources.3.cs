/*
 * Maps the 3MF core resources XML element for XmlSerializer. It holds one base-material group and
 * the model objects, and its two public properties pass straight through to private fields.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
[
    XmlRoot(
        ElementName = "resources",
        Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02"
    )
]
public sealed class Resources
{
    BaseMaterialGroup baseMaterials;
    List<ModelObject> objects;
    [
        XmlElement(
            ElementName = "basematerials",
            Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02"
        )
    ]
    public BaseMaterialGroup BaseMaterials {
        get {
            return baseMaterials;
        }
        set {
            baseMaterials = value;
        }
    }
    /// <summary>
    /// With XmlElement on a list, each ModelObject is written as its own object element directly
    /// under resources, with no wrapping element.
    /// </summary>
    [
        XmlElement(
            ElementName = "object",
            Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02"
        )
    ]
    public List<ModelObject> Objects {
        get {
            return objects;
        }
        set {
            objects = value;
        }
    }
}
