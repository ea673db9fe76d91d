/*
 * Tags each platform with two strings: a System.ComponentModel Category holding a .NET runtime
 * identifier such as win-x64 or osx-arm64, and a display label. Unknown is value 0, so an unset
 * field reads as Unknown.
 */
using System;
using System.ComponentModel;

namespace MiteZa.fsettings
{
    [Serializable]
    internal enum FPlatform
    {
        [Category("unknown")]
        [LocalizedDescriptionAttribute("Unknown", null, null)]
        Unknown,

        [Category("win-x64")]
        [LocalizedDescriptionAttribute("Windows classic", null, null)]
        Windows,

        /// <summary>
        /// The two Windows members have different identifiers, win-x64 for Windows and win7-x64 for
        /// WindowsAvalonia.
        /// </summary>
        [Category("win7-x64")]
        [LocalizedDescriptionAttribute("Windows avalonia", null, null)]
        WindowsAvalonia,

        [Category("linux-x64")]
        [LocalizedDescriptionAttribute("Linux", null, null)]
        Linux,

        [Category("osx-arm64")]
        [LocalizedDescriptionAttribute("Mac", null, null)]
        Mac,

        [Category("osx-x64")]
        [LocalizedDescriptionAttribute("Mac Intel", null, null)]
        MacIntel,
    }
}
