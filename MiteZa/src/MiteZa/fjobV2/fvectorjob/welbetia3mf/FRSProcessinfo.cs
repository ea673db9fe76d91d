/*
 * XmlSerializer model of the processinfo element, grouping the rasterize and print settings as
 * nested objects. Postprocess is typed object, so its content is not mapped to a dedicated class,
 * and any absent child element leaves its property null.
 */
using System;

namespace MiteZa.fjobV2.fvectorjob.welbetia3mf
{
    [Serializable]
    [System.Xml.Serialization.XmlRootAttribute("processinfo")]
    public sealed class FRSProcessinfo
    {
        //rasterize
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "rasterize")]
        public FRSRasterize Rasterize { get; set; }

        //print
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "print")]
        public FRSPrint Print { get; set; }
        //postprocess
        //No Sub
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "postprocess")]
        public object PostProcess { get; set; }


    }
}
