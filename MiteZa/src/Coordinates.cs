/*
 * Holds a three-component float point that XmlSerializer reads and writes as a coordinates element
 * with x, y and z child elements.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "coordinates")]
public sealed class Coordinates
{
	private float x;
	private float y;
	private float z;

	[XmlElement(ElementName = "x")]
	public float X
	{
		get => x;
		set => x = value;
	}
	[XmlElement(ElementName = "y")]
	public float Y
	{
		get => y;
		set => y = value;
	}
	[XmlElement(ElementName = "z")]
	public float Z
	{
		get => z;
		set => z = value;
	}
}
