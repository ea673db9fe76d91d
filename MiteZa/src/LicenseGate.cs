using System;
using System.Collections.Generic;

static class LicenseGate
{
    // A successful check stays valid for 10 minutes, after that the license is checked again
    static DateTime LastClientTime = new DateTime(1900, 1, 1);
    static double timediff = 10d;

    static Dictionary<Guid, DateTime> WebRequstExpires = new Dictionary<Guid, DateTime>();

    public static string ComputeMachineKey()
    {
        TextFieldPanel _code = new TextFieldPanel(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313768725), true),
            ResourceStrings.ResourceString313696879(), ResourceStrings.ResourceString313703569());
        _code.Update();
        return _code.GetText();
    }

    /// <summary>
    /// Check if the license is still valid
    /// </summary>
    /// <returns></returns>
    public static bool IsLicenseValid()
    {
        // No check is done unless UiTheme reports collapsed.
        if (!UiTheme.GetIsCollapsed())
            return true;
        if ((DateTime.Now - LastClientTime).TotalMinutes < timediff)
            return true;

        string _clientcode = ComputeMachineKey();

        if (string.IsNullOrEmpty(_clientcode))
            return false;

        if (!_clientcode.Equals(UiTheme.GetSelectedTab()))
        {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.GetString206());
            return false;
        }
        // The time is stamped only on success, so a failed check runs again on the next call.
        LastClientTime = DateTime.Now;
        return true;
    }

    /// <summary>
    /// Checks the hash of the machine key for the given id, a valid check is cached per id
    /// </summary>
    /// <param name="hash"></param>
    /// <param name="g"></param>
    /// <returns></returns>
    public static bool IsValidForGuid(string hash, Guid g)
    {
        if (WebRequstExpires.ContainsKey(g))
        {
            if ((DateTime.Now - WebRequstExpires[g]).TotalMinutes < timediff)
                return true;
        }

        string _clientcode = ComputeMachineKey();

        if (string.IsNullOrEmpty(_clientcode))
            return false;

        // string.Equals is ordinal and case-sensitive, so the hex case must match exactly.
        if (!CryptoHelper.Md5Hex(_clientcode).Equals(hash))
        {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.GetString206());
            return false;
        }
        if (!WebRequstExpires.ContainsKey(g))
        {
            WebRequstExpires.Add(g, DateTime.Now);
        }
        else
            WebRequstExpires[g] = DateTime.Now;
        return true;
    }
}
