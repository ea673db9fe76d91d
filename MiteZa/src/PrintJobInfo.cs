/*
 * Holds one print job's metadata: creation time, id, version string and printer profile. It also
 * holds lists of slice states, support settings and untyped entries, each paired with an integer
 * current value. Every property only reads or replaces its backing field, with no checks. The
 * lists stay null until they are assigned.
 */
using System.Collections.Generic;

internal sealed class PrintJobInfo
{
	private string createTime;

	private string id;

	private string versionValue;

	private PrinterProfile printerInfo;

	/// <summary>
	/// Nothing in this class keeps the current values within the bounds of their matching lists.
	/// </summary>
	private int currentSupport;

	private int currentMaterial;

	private int currentMagic;

	private List<SliceState> materials;

	private List<SupportSettings> supports;

	/// <summary>
	/// Elements are untyped objects, unlike the other two lists.
	/// </summary>
	private List<object> magics;

	public string create_time
	{
		get
		{
			return createTime;
		}
		set
		{
			createTime = value;
		}
	}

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

	public string version
	{
		get
		{
			return this.versionValue;
		}
		set
		{
			this.versionValue = value;
		}
	}

	public PrinterProfile printerinfo
	{
		get
		{
			return printerInfo;
		}
		set
		{
			printerInfo = value;
		}
	}

	public int current_support
	{
		get
		{
			return currentSupport;
		}
		set
		{
			currentSupport = value;
		}
	}

	public int current_material
	{
		get
		{
			return currentMaterial;
		}
		set
		{
			currentMaterial = value;
		}
	}

	public int current_magic
	{
		get
		{
			return currentMagic;
		}
		set
		{
			currentMagic = value;
		}
	}

	public List<SliceState> material
	{
		get
		{
			return materials;
		}
		set
		{
			materials = value;
		}
	}

	public List<SupportSettings> support
	{
		get
		{
			return supports;
		}
		set
		{
			supports = value;
		}
	}

	public List<object> magic
	{
		get
		{
			return magics;
		}
		set
		{
			magics = value;
		}
	}
}
