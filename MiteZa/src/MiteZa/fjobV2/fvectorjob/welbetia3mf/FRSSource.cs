/*
 * Holds the source element, which describes the producing application: its name, version and date,
 * plus an external application with its own version and date. Every value stays as raw text except
 * extdate, which is typed object and so is not converted to a date. No date here is parsed or
 * checked.
 */
using System;

namespace MiteZa.fjobV2.fvectorjob.welbetia3mf
{
    [Serializable]
    [System.Xml.Serialization.XmlRootAttribute("source")]
    public sealed class FRSSource
    {
		//WelbeTia Factory
		//< application > WelbeTia Factory </ application >
		[System.Xml.Serialization.XmlElementAttribute(ElementName = "application")]
		public string Application { get; set; }
		//< version > 1.6.2 </ version >
		[System.Xml.Serialization.XmlElementAttribute(ElementName = "version")]
		public string Version { get; set; }
		//< date > 2019 - 12 - 08 </ date >
		[System.Xml.Serialization.XmlElementAttribute(ElementName = "date")]
		public string Date { get; set; }
		//<extapplication>Voxeldance Additive</extapplication>
		[System.Xml.Serialization.XmlElementAttribute(ElementName = "extapplication")]
		public string ExtApplication { get; set; }
		//<extversion>8.1.0b3</extversion>
		[System.Xml.Serialization.XmlElementAttribute(ElementName = "extversion")]
		public string ExtVersion { get; set; }
		//<extdate>02.10.2019 19:38:37</extdate>
		[System.Xml.Serialization.XmlElementAttribute(ElementName = "extdate")]
		public object ExtDate { get; set; }
	}
}
