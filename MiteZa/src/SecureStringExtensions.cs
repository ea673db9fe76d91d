/*
 * Copies each character of a string into a new SecureString, then makes it read-only so nothing
 * more can be appended.
 */
using System;
using System.Linq;
using System.Security;

static class SecureStringExtensions
{
    public static SecureString ToSecureString(this string a)
    {
        SecureString secureString = new SecureString();
        Array.ForEach(a.ToArray(), secureString.AppendChar);
        secureString.MakeReadOnly();
        return secureString;
    }
}
