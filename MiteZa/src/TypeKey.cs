/*
 * Builds key strings from a name and a category. The constructor removes a pooled substring from
 * the name and lowercases it. BuildKey concatenates that name three times with the category and
 * pooled separator texts. JoinKeys starts from a resource text and wraps each key's name in pooled
 * texts.
 */
using System.Collections.Generic;
public sealed class TypeKey
{
    private string normalizedName;
    private string category;
    public TypeKey(string name, string category)
    {
        // A null name throws here, since Replace is called on it; ToLower uses the current
        // culture.
        this.SetNormalizedName(name.Replace(StringPool.GetString(313757245), string.Empty).ToLower());
        this.SetCategory(category);
    }
    public string GetNormalizedName()
    {
        return normalizedName;
    }
    public void SetNormalizedName(string value)
    {
        normalizedName = value;
    }
    public string GetCategory()
    {
        return category;
    }
    public void SetCategory(string value)
    {
        category = value;
    }
    public string BuildKey()
    {
        string[] parts = new string[7];
        parts[0] = this.GetNormalizedName().ToLower();
        parts[1] = StringPool.GetString(313769657);
        parts[2] = this.GetCategory();
        parts[3] = StringPool.GetString(313769647);
        parts[4] = this.GetNormalizedName();
        parts[5] = StringPool.GetString(313769637);
        parts[6] = this.GetNormalizedName();
        return string.Concat(parts);
    }
    public static string JoinKeys(List<TypeKey> keys)
    {
        // An empty list returns just this prefix.
        string text = ResourceStrings.GetText076() + StringPool.GetString(313769625);
        foreach (TypeKey key in keys)
        {
            text = text + StringPool.GetString(313769611) + key.GetNormalizedName() + StringPool.GetString(313754504);
        }
        return text;
    }
}
