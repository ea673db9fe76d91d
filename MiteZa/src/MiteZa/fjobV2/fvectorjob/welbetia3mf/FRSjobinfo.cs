using System;

namespace MiteZa.fjobV2.fvectorjob.welbetia3mf
{
    /// <summary>
    /// welbetiajobinfo
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlRootAttribute("welbetiajobinfo")]
    public sealed class FRSjobinfo
    {
		//source
		[System.Xml.Serialization.XmlElementAttribute(ElementName = "source")]
		public FRSSource Source { get; set; }
		//general
		[System.Xml.Serialization.XmlElementAttribute(ElementName = "general")]
		public FRSGeneral General { get; set; }
		//sliceinfo
		[System.Xml.Serialization.XmlElementAttribute(ElementName = "sliceinfo")]
		public FRSSliceinfo SliceInfo { get; set; }
		//processinfo
		[System.Xml.Serialization.XmlElementAttribute(ElementName = "processinfo")]
		public FRSProcessinfo ProcessInfo { get; set; }
	}
}
