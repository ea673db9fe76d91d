/*
 * Maps a material to XML for XmlSerializer: an id attribute plus metadata and color child
 * elements.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "material")]
public sealed class Material
{
	private Metadata metadata;

	private Color2 color;

	private string id;

	[XmlElement(ElementName = "metadata")]
	public Metadata Metadata
	{
		get
		{
			return metadata;
		}
		set
		{
			metadata = value;
		}
	}

	[XmlElement(ElementName = "color")]
	public Color2 BaseColor
	{
		get
		{
			return color;
		}
		set
		{
			color = value;
		}
	}

	/// <summary>
	/// Written inside the material tag itself rather than as a child element.
	/// </summary>
	[XmlAttribute(AttributeName = "id")]
	public string Id
	{
		get
		{
			return id;
		}
		set
		{
			id = value;
		}
	}
}
