internal sealed class TitledJob : SettingsPropertyAttribute
{
	private string title;

	public string Title
	{
		get
		{
			return title;
		}
		set
		{
			title = value;
		}
	}

	public TitledJob(string name, string description, ItemContainer container, SettingsFormat format, string title = "", bool isAdvanced = false)
		: base(name, description, container, format)
	{
		Title = title;
		IsAdvanced = isAdvanced;
	}
}
