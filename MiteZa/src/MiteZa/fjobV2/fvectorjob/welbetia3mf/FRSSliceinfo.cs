using System;

namespace MiteZa.fjobV2.fvectorjob.welbetia3mf
{
    /// <summary>
    /// Holds the slice image stacks and the Z subsampling factor of the job.
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlRootAttribute("sliceinfo")]
    public sealed class FRSSliceinfo
    {
        //slicestackinfo
        //rs_job_data_multi_material.xml
        //<slice info>
        //    <slicestackinfo>
        //        <slicestack no="0" contenttype="image/png" geometry="1.0;1.0">Slices/slice0.png;Slices/slice0a.png;Slices/slice0b.png;Slices/slice0c.png</slicestack>
        //        <slicestack no="1" contenttype="image/png" geometry="1.0;1.0">Slices/slice1.png;Slices/slice1a.png;Slices/slice1b.png;Slices/slice1c.png</slicestack>
        //        <slicestack no="2" contenttype="image/png" geometry="1.0;1.0">Slices/slice2.png;Slices/slice2a.png;Slices/slice2b.png;Slices/slice2c.png</slicestack>
        //        <slicestack no="3" contenttype="image/png" geometry="1.0;1.0">Slices/slice3.png;Slices/slice3a.png;Slices/slice3b.png;Slices/slice3c.png</slicestack>
        //    </slicestackinfo>
        //</slice info>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "slicestackinfo")]
        public FRSSlicestackinfo SliceStackInfo { get; set; }

        //< subsamplingz> 2 </ subsamplingz>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "subsamplingz")]
        public int SubSamplingZ { get; set; }
    }
}
