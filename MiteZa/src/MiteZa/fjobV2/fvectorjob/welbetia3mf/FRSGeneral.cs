/*
 * XML-serializable model of the general element, holding only the packagemode text as a plain
 * string.
 */
using System;

namespace MiteZa.fjobV2.fvectorjob.welbetia3mf
{
    [Serializable]
    [System.Xml.Serialization.XmlRootAttribute("general")]
    public sealed class FRSGeneral
    {
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "packagemode")]
        public string PackageMode { get; set; }

    }
}
