/*
 * Maps the rasterize element to nested target machine and target material objects, plus integer
 * subsampling factors for x and y. The subsampling elements are read as int, so non-numeric text
 * makes deserialization fail, while an absent element leaves the value 0.
 */
using System;

namespace MiteZa.fjobV2.fvectorjob.welbetia3mf
{
    [Serializable]
    [System.Xml.Serialization.XmlRootAttribute("rasterize")]
    public sealed class FRSRasterize
    {
        //targetmachine
        //<target machine> <identifier>rs_factory_d1p</identifier> </ target machine >
        [System.Xml.Serialization.XmlElement(ElementName = "targetmachine")]
        public FRSTargetmachine TargetMachine { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "targetmaterial")]
        public FRSTargetmaterial TargetMaterial { get; set; }
        //<subsamplingx>6</subsamplingx>
        [System.Xml.Serialization.XmlElement(ElementName = "subsamplingx")]
        public int SubSamplingX { get; set; }

        //<subsamplingy>6</subsamplingy> 
        [System.Xml.Serialization.XmlElement(ElementName = "subsamplingy")]
        public int SubSamplingY { get; set; }
    }
}
