/*
 * Boolean setting entry that reports itself as its key plus 1 or 0 in parallel name and value
 * lists, and prints as bool.ToString, ignoring the format and culture arguments.
 */
using System;
using System.Globalization;
using System.Collections.Generic;

internal sealed class BoolValueItem : ConfigEntry
{
    private bool flag;
    public BoolValueItem(string a, bool b) : base(a)
    {
        this.SetFlag(b);
        SetCaption(StringPool.GetString(313731361));
    }
    public bool GetFlag()
    {
        return this.flag;
    }
    public void SetFlag(bool b)
    {
        this.flag = b;
    }
    public override string FormatValue(string au, CultureInfo ab)
    {
        return this.GetFlag().ToString();
    }
    public override void CollectValues(List<string> settingnamelist, List<double> settingvaluelist)
    {
        settingnamelist.Add(this.GetKey());
        settingvaluelist.Add(this.GetFlag() ? 1 : 0);
    }
    /// <summary>
    /// Copies the other entry's flag only when both the key and the exact runtime type match; on a
    /// mismatch it returns false and leaves this flag unchanged.
    /// </summary>
    public override bool IsCompatibleWith(ConfigEntry a)
    {
        if (!a.GetKey().Equals(this.GetKey()))
        {
            return false;
        }
        if (!a.GetType().Equals(base.GetType()))
        {
            return false;
        }
        SetFlag(((BoolValueItem)a).GetFlag());
        return true;
    }
}
