/*
 * Distinguishes three kinds of settings: Machine, PrintProfile and SupportProfile.
 */
using System;

namespace MiteZa.fsettings
{
    [Serializable]
    public enum FSettingType
    {
        Machine,
        PrintProfile,
        SupportProfile,
    }
}
