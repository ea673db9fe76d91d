/*
 * Holds one vertex position that XmlSerializer maps to a vertex element in the namespace set on
 * XmlRoot.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "vertex", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class ModelVertex
{
	private float x;

	private float y;

	private float z;

	/// <summary>
	/// Coordinates are attributes, not child elements, and the setters store any float without
	/// checks.
	/// </summary>
	[XmlAttribute(AttributeName = "x")]
	public float X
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

	[XmlAttribute(AttributeName = "y")]
	public float Y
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

	[XmlAttribute(AttributeName = "z")]
	public float Z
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
