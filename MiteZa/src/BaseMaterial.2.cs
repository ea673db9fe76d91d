/*
 * Lets XmlSerializer map a 3MF core-namespace base element, reading and writing its name and
 * displaycolor attributes as plain strings.
 */
using System.Xml.Serialization;

[System.Xml.Serialization.XmlRootAttribute(ElementName="base",Namespace="http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class BaseMaterial {
    private string nameField;
    
    private string displaycolorField;

    [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="name")]
    public string Name {
        get => nameField;
        set => nameField = value;
    }

    /// <summary>
    /// Color text is stored exactly as read, unparsed and unvalidated.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="displaycolor")]
    public string Displaycolor {
        get => displaycolorField;
        set => displaycolorField = value;
    }
}
