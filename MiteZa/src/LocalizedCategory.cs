/*
 * Category attribute whose shown text is looked up by key in the resource strings for the resource
 * culture, falling back to the key itself.
 */
using System;
using System.ComponentModel;

internal sealed class LocalizedCategory : CategoryAttribute
{
    public LocalizedCategory(string category) : base(category)
    {
    }

    protected override string GetLocalizedString(string value)
    {
        try
        {
            string text = ResourceStrings.GetResourceManager().GetString(value, ResourceStrings.GetResourceCulture());
            string result;
            // An empty or null lookup result, like any exception thrown below, returns the raw
            // key, so a missing resource shows the key text.
            if (string.IsNullOrEmpty(text))
            {
                result = value;
            }
            else
            {
                result = text;
            }

            return result;
        }
        catch (Exception)
        {
            return value;
        }
    }
}
