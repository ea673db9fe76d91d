/*
 * Holds three coordinates that XmlSerializer maps to a coordinates element with no namespace.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "coordinates")]
public sealed class VertexCoordinates
{
	private float x;

	private float y;

	private float z;

	/// <summary>
	/// Each value becomes a child element x, y or z, unlike ModelVertex, which uses attributes.
	/// </summary>
	[XmlElement(ElementName = "x")]
	public float CoordinateX
	{
		get
		{
			return x;
		}
		set
		{
			x = value;
		}
	}

	[XmlElement(ElementName = "y")]
	public float CoordinateY
	{
		get
		{
			return y;
		}
		set
		{
			y = value;
		}
	}

	[XmlElement(ElementName = "z")]
	public float CoordinateZ
	{
		get
		{
			return z;
		}
		set
		{
			z = value;
		}
	}
}
