/*
 * Two XML-serializable types describe a print request. ExocadFiles maps to the XML type name
 * PrintRequest and holds a list of ExocadFile entries. Each entry maps to File and carries a path,
 * material, color and transformation matrix.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MiteZa.fio.Exocad;

[XmlType("File")]
public class ExocadFile
{
	private string path;

	private string material;

	private string materialColor;

	private ExocadTransformationMatrix transformationMatrix;

	public string Path
	{
		get
		{
			return path;
		}
		set
		{
			path = value;
		}
	}

	public string Material
	{
		get
		{
			return material;
		}
		set
		{
			material = value;
		}
	}

	public string MaterialColor
	{
		get
		{
			return materialColor;
		}
		set
		{
			materialColor = value;
		}
	}

	public ExocadTransformationMatrix TransformationMatrix
	{
		get
		{
			return transformationMatrix;
		}
		set
		{
			transformationMatrix = value;
		}
	}
}
[XmlType("PrintRequest")]
public class ExocadFiles
{
	/// <summary>
	/// Nothing initializes this field, so a newly constructed instance has a null Files until it is
	/// assigned.
	/// </summary>
	private List<ExocadFile> files;

	public List<ExocadFile> Files
	{
		get
		{
			return files;
		}
		set
		{
			files = value;
		}
	}
}
