/// <summary>
/// Settings-property attribute that passes its first four arguments to the base attribute and
/// stores the optional flag as IsAdvanced, which defaults to false.
/// </summary>
internal sealed class FlaggedItem : SettingsPropertyAttribute
{
   public FlaggedItem(string a, string d, ItemContainer o, SettingsFormat t, bool w = false) : base(a, d, o, t)
   {
       IsAdvanced = w;
   }
}
