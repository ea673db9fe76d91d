/*
 * Holds a float point that XmlSerializer maps to a vertex element in the declared namespace,
 * carrying x, y and z as attributes rather than child elements.
 */
using System.Xml.Serialization;

[XmlRoot("vertex", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class Vertex
{
	private float x;
	private float y;
	private float z;

	[XmlAttribute("x")]
	public float X
	{
		get => x;
		set => x = value;
	}

	[XmlAttribute("y")]
	public float Y
	{
		get => y;
		set => y = value;
	}

	[XmlAttribute("z")]
	public float Z
	{
		get => z;
		set => z = value;
	}
}
