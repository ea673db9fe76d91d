/*
 * Maps the targetmachine element to a class carrying just its identifier string, with no
 * validation.
 */
using System;

namespace MiteZa.fjobV2.fvectorjob.welbetia3mf
{
    [Serializable]
    [System.Xml.Serialization.XmlRootAttribute("targetmachine")]
    public sealed class FRSTargetmachine
    {
        //  rs_factory_d1p
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "identifier")]
        public string Identifier { get; set; }
    }
}
