/*
 * A description attribute whose text and resource name are looked up as keys in the application's
 * resources for the configured culture.
 */
using System;

internal sealed class LocalizedDescriptionAttribute : System.ComponentModel.DescriptionAttribute
{
	public Type resourceType;

	public string resourceName;

	public LocalizedDescriptionAttribute(string description, string description_language = null, Type type = null)
	{
		this.resourceName = description_language;
		this.resourceType = type;
		try
		{
			if (!string.IsNullOrEmpty(description_language))
			{
				// When the key is missing, the lookup gives null and the key itself is kept.
				string text = ResourceStrings.GetResourceManager().GetString(description_language, ResourceStrings.GetResourceCulture());
				this.resourceName = (text ?? description_language);
			}
			string text2 = ResourceStrings.GetResourceManager().GetString(description, ResourceStrings.GetResourceCulture());
			this.DescriptionValue = (text2 ?? description);
		}
		catch (Exception ex)
		{
			this.DescriptionValue = description;
			this.resourceName = description_language;
		}
	}
}
