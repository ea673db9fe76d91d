/*
 * Holds one record describing a build platform: its id and name, an application string, the
 * machine, material and support profile ids, and a list of per-file entries. Every property is a
 * plain get/set pair over a private field, with no validation.
 */
using System;
using System.Collections.Generic;

namespace MiteZa.fcode.whitelabel_settings.axtra;

[Serializable]
internal sealed class AxtraErpJsonFile
{
	private Guid platformId;

	private string platformName;

	private string application;

	private Guid machineProfileId;

	private Guid materialProfileId;

	private Guid supportProfileId;

	private List<AxtraErpStlSlcFile> files;

	public Guid PlatformId
	{
		get
		{
			return platformId;
		}
		set
		{
			platformId = value;
		}
	}

	public string PlatformName
	{
		get
		{
			return platformName;
		}
		set
		{
			platformName = value;
		}
	}

	public string Application
	{
		get
		{
			return application;
		}
		set
		{
			application = value;
		}
	}

	public Guid MachineProfileId
	{
		get
		{
			return machineProfileId;
		}
		set
		{
			machineProfileId = value;
		}
	}

	public Guid MaterialProfileId
	{
		get
		{
			return materialProfileId;
		}
		set
		{
			materialProfileId = value;
		}
	}

	public Guid SupportProfileId
	{
		get
		{
			return supportProfileId;
		}
		set
		{
			supportProfileId = value;
		}
	}

	public List<AxtraErpStlSlcFile> Files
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

	/// <summary>
	/// Starts Files as an empty list so callers can add entries at once. The setter still accepts
	/// null, so code that replaces the list cannot assume it is non-null.
	/// </summary>
	public AxtraErpJsonFile()
	{
		Files = new List<AxtraErpStlSlcFile>();
	}
}
