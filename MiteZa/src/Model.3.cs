/*
 * Maps an XML document in the 3D manufacturing core namespace onto objects through XmlSerializer
 * attributes. The model root holds a list of metadata entries, a resources section, a build
 * section, unit and language attributes, and any text content. Vertices carry their x, y and z
 * coordinates as float attributes. SumObjectMeasures walks the objects under Resources and totals
 * the measure each one reports.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

[XmlRoot(ElementName = "model", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class Model
{
	private List<MetadataEntry> metadata;

	private Resources resources;
	private Build build;
	private string unit;
	private string lang;
	private string xmlns;
	private string text;
	[System.Xml.Serialization.XmlElement(ElementName = "metadata", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
	public List<MetadataEntry> Metadata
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
	[XmlElement(ElementName = "resources", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
	public Resources Resources
	{
		get
		{
			return resources;
		}
		set
		{
			resources = value;
		}
	}
	[XmlElement(ElementName = "build", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
	public Build Build
	{
		get
		{
			return build;
		}
		set
		{
			build = value;
		}
	}
	[XmlAttribute(AttributeName = "unit")]
	public string Unit
	{
		get
		{
			return unit;
		}
		set
		{
			unit = value;
		}
	}
	/// <summary>
	/// Lang is written as xml:lang because its namespace is the reserved XML namespace, not the
	/// model namespace.
	/// </summary>
	[XmlAttribute(AttributeName = "lang", Namespace = "http://www.w3.org/XML/1998/namespace")]
	public string Lang
	{
		get
		{
			return lang;
		}
		set
		{
			lang = value;
		}
	}
	[XmlAttribute(AttributeName = "xmlns")]
	public string Xmlns
	{
		get
		{
			return xmlns;
		}
		set
		{
			xmlns = value;
		}
	}
	/// <summary>
	/// Any character data sitting directly inside the model element is collected here instead of
	/// being dropped.
	/// </summary>
	[XmlText]
	public string Text
	{
		get
		{
			return text;
		}
		set
		{
			text = value;
		}
	}
	/// <summary>
	/// Returns 0 when Resources is null or its object list is null or empty; otherwise adds up
	/// GetMeasure from each object, so objects measuring 3 and 5 give 8.
	/// </summary>
	public int SumObjectMeasures()
	{
		int num = 0;
		if (Resources != null)
		{
			List<ModelObject2> objects = Resources.Objects;
			if (objects != null && objects.Count > 0)
			{
				foreach (ModelObject2 item in Resources.Objects)
				{
					num += item.GetMeasure();
				}
				return num;
			}
		}
		return 0;
	}
}
[XmlRoot(ElementName = "vertex", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class Vertex
{
	/// <summary>
	/// Each coordinate comes from its own attribute on the vertex element rather than from child
	/// elements.
	/// </summary>
	private float x;

	private float y;

	private float z;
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
