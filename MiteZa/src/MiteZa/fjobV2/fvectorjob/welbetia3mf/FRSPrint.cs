/*
 * Maps the print element to a class whose only member is the additionalconfigstring text, kept
 * unparsed.
 */
using System;

namespace MiteZa.fjobV2.fvectorjob.welbetia3mf
{
    [Serializable]
    [System.Xml.Serialization.XmlRootAttribute("print")]
    public sealed class FRSPrint
    {
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "additionalconfigstring")]
        public string AdditionalConfigString { get; set; }
    }
}
