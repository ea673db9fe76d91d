/*
 * Maps a 3MF core "base" XML element's name and displaycolor attributes for XmlSerializer.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "base", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class BaseMaterial
{
	[XmlAttribute("name")]
	public string Name { get; set; }

	/// <summary>
	/// Kept as raw attribute text, with no parsing or validation.
	/// </summary>
	[XmlAttribute("displaycolor")]
	public string Displaycolor { get; set; }
}
