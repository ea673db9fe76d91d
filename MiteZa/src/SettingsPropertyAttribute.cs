/*
 * Marks settings properties with a label, tooltip, target and scope, and reads or writes the
 * marked values by reflection. GetSettingsProperties scans a fixed list of settings classes. It
 * keeps attributes that match the requested target and one of the requested scopes and drops those
 * hidden in the current platform mode. It then fills in each kept attribute's property name,
 * owning type and value type. ReadValue and WriteValue depend on those filled-in values, so they
 * work on attributes returned by that scan.
 */
using MiteZa.fsettings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

internal abstract class SettingsPropertyAttribute : Attribute
{
	private string propertyName;

	private Type settingsType;

	private Type valueType;

	private string label;

	private ItemContainer target;

	private SettingsFormat scope;

	private string tooltip;

	private bool isAdvanced;

	private bool isEnabled;

	private bool hiddenWhenOffline;

	private bool hiddenWhenOnline;

	private Func<object> valueProvider;

	private int sortOrder = 30;

	public string PropertyName
	{
		get
		{
			return propertyName;
		}
		set
		{
			propertyName = value;
		}
	}

	public Type SettingsType
	{
		get
		{
			return settingsType;
		}
		set
		{
			settingsType = value;
		}
	}

	public Type ValueType
	{
		get
		{
			return valueType;
		}
		set
		{
			valueType = value;
		}
	}

	public string Label
	{
		get
		{
			return label;
		}
		set
		{
			label = value;
		}
	}

	public ItemContainer Target
	{
		get
		{
			return target;
		}
		set
		{
			target = value;
		}
	}

	public SettingsFormat Scope
	{
		get
		{
			return scope;
		}
		set
		{
			scope = value;
		}
	}

	public string Tooltip
	{
		get
		{
			return tooltip;
		}
		set
		{
			tooltip = value;
		}
	}

	public int SortOrder
	{
		get
		{
			return sortOrder;
		}
		set
		{
			sortOrder = value;
		}
	}

	public bool IsAdvanced
	{
		get
		{
			return isAdvanced;
		}
		set
		{
			isAdvanced = value;
		}
	}

	public bool IsEnabled
	{
		get
		{
			return isEnabled;
		}
		set
		{
			isEnabled = value;
		}
	}

	public bool HiddenWhenOffline
	{
		get
		{
			return hiddenWhenOffline;
		}
		set
		{
			hiddenWhenOffline = value;
		}
	}

	public bool HiddenWhenOnline
	{
		get
		{
			return hiddenWhenOnline;
		}
		set
		{
			hiddenWhenOnline = value;
		}
	}

	/// <summary>
	/// Label and tooltip come from the first two arguments; property name, types and value provider
	/// stay unset until the scan or a caller fills them.
	/// </summary>
	public SettingsPropertyAttribute(string identifier, string description, ItemContainer workingMode, SettingsFormat workingStep)
	{
		Label = identifier;
		Target = workingMode;
		Scope = workingStep;
		Tooltip = description;
	}

	public static List<SettingsPropertyAttribute> GetSettingsProperties(ItemContainer workingMode, List<SettingsFormat> appendWorkingStepList)
	{
		Type type = null;
		int i;
		PropertyInfo obj;
		List<SettingsPropertyAttribute> list = new List<SettingsPropertyAttribute>();
		// Only these classes are searched; an attribute on a property of any other class is never
		// returned.
		foreach (Type item in new List<Type>
		{
			typeof(MiteZa.code.FSettings),
			typeof(FExportStlSettings),
			typeof(FImportSupportSettings),
			typeof(FExportPlySettings),
			typeof(FImportPlySettings),
			typeof(FExportSlcSettings),
			typeof(FImportSlcSettings),
			typeof(FImportSvgSettings),
			typeof(FExportSvgSettings),
			typeof(FExportCliSettings),
			typeof(FImportCliSettings),
		})
		{
			type = item;
			PropertyInfo[] properties = type.GetProperties();
			for (i = 0; i < properties.Length; i++)
			{
				obj = properties[i];
				// Matches any subclass of this abstract attribute; GetCustomAttribute throws
				// AmbiguousMatchException if a property carries more than one.
				SettingsPropertyAttribute attribute = obj.GetCustomAttribute<SettingsPropertyAttribute>(inherit: true);
				// Skips a property when it has no attribute, a different target, a scope outside
				// the list, or a platform flag that hides it. HiddenWhenOffline applies when
				// IsCrossPlatform is true and HiddenWhenOnline when it is false. For example,
				// IsCrossPlatform true with HiddenWhenOffline set is skipped.
				if (attribute == null || !attribute.Target.Equals(workingMode) || !appendWorkingStepList.Contains(attribute.Scope) || (AppBootstrap.IsCrossPlatform && attribute.HiddenWhenOffline) || (!AppBootstrap.IsCrossPlatform && attribute.HiddenWhenOnline))
				{
					continue;
				}
				// Fills in the values that the read and write methods later look up.
				attribute.PropertyName = obj.Name;
				attribute.SettingsType = type;
				attribute.ValueType = obj.PropertyType;
				list.Add(attribute);
			}
		}
		return list;
	}

	/// <summary>
	/// Returns the object owning the property: the root settings itself when SettingsType is
	/// FSettings. Otherwise it returns the value of the first FSettings property whose declared
	/// type equals SettingsType exactly, or null if none does.
	/// </summary>
	protected object FindSettingsObject(MiteZa.code.FSettings fSettings)
	{
		if (SettingsType.Equals(typeof(MiteZa.code.FSettings)))
		{
			return fSettings;
		}
		PropertyInfo[] properties = typeof(MiteZa.code.FSettings).GetProperties();
		for (int i = 0; i < properties.Length; i++)
		{
			PropertyInfo propertyInfo = properties[i];
			if (propertyInfo.PropertyType.Equals(SettingsType))
			{
				return propertyInfo.GetValue(fSettings);
			}
		}
		return null;
	}

	public object ReadValue(MiteZa.code.FSettings fSettings)
	{
		// Looks the property up by name on the resolved owner's runtime type, then reads it from a
		// second resolution of the same owner.
		return FindSettingsObject(fSettings).GetType().GetProperty(PropertyName).GetValue(FindSettingsObject(fSettings));
	}

	public void WriteValue(MiteZa.code.FSettings fSettings, object value)
	{
		FindSettingsObject(fSettings).GetType().GetProperty(PropertyName).SetValue(FindSettingsObject(fSettings), value);
	}

	/// <summary>
	/// Writes straight to the given sub-settings object with no FSettings lookup, so only
	/// PropertyName must be set.
	/// </summary>
	public void WriteSubValue(FSubSettings subSettings, object value)
	{
		subSettings.GetType().GetProperty(PropertyName).SetValue(subSettings, value);
	}

	public Func<object> ValueProvider
	{
		get
		{
			return valueProvider;
		}
		set
		{
			valueProvider = value;
		}
	}

	public bool IsValueChanged(MiteZa.code.FSettings fSettings)
	{
		// Disabled entries never count as changed, and their ValueProvider is not called.
		if (!IsEnabled)
		{
			return false;
		}
		// Compares using the provider value's Equals, so boxed values compare by value: a boxed
		// 0.5f against a stored 0.5f reports no change.
		object obj = ValueProvider();
		object right = ReadValue(fSettings);
		return !obj.Equals(right);
	}
}
