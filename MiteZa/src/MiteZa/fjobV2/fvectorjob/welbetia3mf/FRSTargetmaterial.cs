/*
 * Models the targetmaterial element that sits under rasterize: an identifier string plus integer
 * parameter set and curing type codes.
 */
using System;

namespace MiteZa.fjobV2.fvectorjob.welbetia3mf
{
    /// <summary>
    /// <target material><identifier>...</identifier> <parameterset>26</parameterset><curingtype>0</curingtype></ target material >
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlRootAttribute("targetmaterial")]
    public sealed class FRSTargetmaterial
    {
        /// <summary>
        /// Only identifier is text; parameterset and curingtype must hold integer text, or
        /// deserialization fails.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "identifier")]
        public string Identifier { get; set; }
        //26
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "parameterset")]
        public int ParameterSet { get; set; }
        //0
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "curingtype")]
        public int CuringType { get; set; }
    }
}
