/*
 * Maps a vertex XML element's coordinates child onto a Position through XmlSerializer, without
 * validation.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "vertex")]
public sealed class Vertex
{
	private Position coordinates;

	[XmlElement(ElementName = "coordinates")]
	public Position Coordinates
	{
		get
		{
			return coordinates;
		}
		set
		{
			coordinates = value;
		}
	}
}
