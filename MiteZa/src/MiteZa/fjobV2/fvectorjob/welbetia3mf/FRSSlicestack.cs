using System;

namespace MiteZa.fjobV2.fvectorjob.welbetia3mf
{
    /// <summary>
    /// One slice stack entry; XmlSerializer reads and writes the no, contenttype and geometry
    /// attributes, while the element's text (the semicolon-separated image paths) has no mapped
    /// member and is not kept.
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlRootAttribute("slicestack")]
    public sealed class FRSSlicestack
    {
		/// <summary>
		/// slice black =>image
		/// slice color=> imagea
		/// slice alpha=>imageb
		/// </summary>

		//no="0"
		[System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "no")]
		public int No { get; set; }
		//contenttype="image/png" 
		[System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "contenttype")]
		public string Contenttype { get; set; }
		//geometry="1.0;1.0"
		[System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "geometry")]
		public string Geometry { get; set; }
	}
}
