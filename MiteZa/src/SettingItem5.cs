/*
 * Holds a setting type and a name, defaulting to a pooled string, exposed through properties
 * tagged with an enum-option attribute and a text-binder attribute.
 */
using MiteZa.fsettings;

internal sealed class SettingItem5 : PropertyAttributeBase
{
	private FSettingType settingType;

	private string name = StringPool.GetString(313784282);

	[EnumOption("SettingType", null, typeof(FSettingType), false)]
	public FSettingType SettingType
	{
		get
		{
			return settingType;
		}
		set
		{
			settingType = value;
		}
	}

	[PropertyTextBinder("Name", null)]
	public string Name
	{
		get
		{
			return name;
		}
		set
		{
			name = value;
		}
	}
}
