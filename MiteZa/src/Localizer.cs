/*
 * Returns the localized text for a key. A null key gives an empty string; otherwise the lookup
 * tries the resource culture, then a second culture from StringPool, then falls back to the key
 * itself. After that, every UiTheme.linkEntries key found in the text is replaced by its value.
 */
using System.Collections.Generic;
using System.Globalization;

internal sealed class Localizer {
    public static string Localize(string a)
    {
        if (a == null)
        {
            return string.Empty;
        }

        string text = ResourceStrings.GetResourceManager().GetString(a, ResourceStrings.GetResourceCulture());
        if (string.IsNullOrEmpty(text))
        {
            string fallback = ResourceStrings.GetResourceManager().GetString(a, StringPool.GetCulture(313755143));
            if (!string.IsNullOrEmpty(fallback))
            {
                text = fallback;
            }
            else
            {
                text = a;
            }
        }

        if (UiTheme.linkEntries.Count > 0)
        {
            foreach (KeyValuePair<string, string> pair in UiTheme.linkEntries)
            {
                if (text.Contains(pair.Key))
                {
                    text = text.Replace(pair.Key, pair.Value);
                }
            }
        }

        return text;
    }
}
