/*
 * Holds four float color channels that XmlSerializer reads and writes as the child elements r, g,
 * b and a of a color element.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName = "color")]
public sealed class Color2
{
	/// <summary>
	/// Setters store values as given, so nothing clamps a channel to any range.
	/// </summary>
	private float r;

	private float g;

	private float b;

	private float a;

	[XmlElement(ElementName = "r")]
	public float R
	{
		get
		{
			return r;
		}
		set
		{
			r = value;
		}
	}

	[XmlElement(ElementName = "g")]
	public float G
	{
		get
		{
			return g;
		}
		set
		{
			g = value;
		}
	}

	[XmlElement(ElementName = "b")]
	public float B
	{
		get
		{
			return b;
		}
		set
		{
			b = value;
		}
	}

	[XmlElement(ElementName = "a")]
	public float A
	{
		get
		{
			return a;
		}
		set
		{
			a = value;
		}
	}
}
