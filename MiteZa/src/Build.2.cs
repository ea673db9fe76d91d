/*
 * Lets XmlSerializer read and write a 3MF core build element as a list of BuildItem objects.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot(ElementName = "build",
    Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class Build
{
    private List<BuildItem> items;

    /// <summary>
    /// Each item child sits directly under build, with no wrapper element, and must use the core
    /// namespace to be read.
    /// </summary>
    [XmlElement(ElementName = "item", 
        Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
    public List<BuildItem> 
        Items { get => items; set => items = value; }
}
