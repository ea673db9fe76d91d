/*
 * Maps a triangles XML element in the 3D Manufacturing core namespace to a list that XmlSerializer
 * reads and writes.
 */
using System.Xml.Serialization;

/**
 * <summary>Represents the list of triangles of a mesh.</summary>
 */
[XmlRoot(ElementName = "triangles", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class Triangles
{
	private System.Collections.Generic.List<Triangle> triangleItems;

	/// <summary>
	/// Each triangle child element becomes one list item; the field starts null until something
	/// assigns the list.
	/// </summary>
	[XmlElement(ElementName = "triangle", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
	public System.Collections.Generic.List<Triangle> TriangleItems
	{
		get
		{
			return triangleItems;
		}
		set
		{
			triangleItems = value;
		}
	}
}
