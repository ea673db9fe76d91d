/*
 * Display-name attribute that looks the key up in the application resources for ResourceStrings'
 * culture and uses the key itself when nothing is found.
 */
using System;
using System.ComponentModel;

internal sealed class LocalizedDisplayNameAttribute : DisplayNameAttribute
{
    public LocalizedDisplayNameAttribute(string key)
    {
        try
        {
            string @string = ResourceStrings.GetResourceManager().GetString(key, ResourceStrings.GetResourceCulture());
            base.DisplayNameValue = ((@string != null) ? @string : key);
        }
        catch (Exception)
        {
            // Any exception during the lookup also leaves the raw key as the display name.
            base.DisplayNameValue = key;
        }
    }
}
