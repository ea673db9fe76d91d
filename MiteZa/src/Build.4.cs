/*
 * Maps the build element of the 3D manufacturing core namespace for XmlSerializer, keeping its
 * item children as a list of BuildItem.
 */
using System.Windows.Forms;
using System.Collections.Generic;

[System.Xml.Serialization.XmlRootAttribute(Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02", ElementName = "build")]
public sealed class Build
{
	private System.Collections.Generic.List<BuildItem> items;

	/// <summary>
	/// Each item child element becomes one list entry; the backing field has no initializer, so it
	/// starts null.
	/// </summary>
	[System.Xml.Serialization.XmlElementAttribute("item", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
	public System.Collections.Generic.List<BuildItem> Items
	{
		get
		{
			return this.items;
		}
		set
		{
			this.items = value;
		}
	}
}
