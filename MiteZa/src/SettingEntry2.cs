/// <summary>
/// One setting entry, made up of an enum type, a name and a value, exposed as plain properties. The
/// attributes bind these to an enum option and to text editors.
/// </summary>
internal sealed class SettingEntry2 : PropertyAttributeBase
{
	private MiteZa.fsettings.FSettingType settingType;

	/// <summary>
	/// Name and value start from pooled strings rather than null.
	/// </summary>
	private string settingName = StringPool.GetString(313784282);

	private string settingValue = StringPool.GetString(313784252);

	[EnumOptionAttribute("SettingType", null, typeof(MiteZa.fsettings.FSettingType), false)]
	public MiteZa.fsettings.FSettingType SettingType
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
			return settingName;
		}
		set
		{
			settingName = value;
		}
	}

	[PropertyTextBinder("Value", null)]
	public string Value
	{
		get
		{
			return settingValue;
		}
		set
		{
			settingValue = value;
		}
	}
}
