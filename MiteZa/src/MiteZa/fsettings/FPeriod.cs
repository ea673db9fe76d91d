/*
 * Three repeat periods, Daily, Weekly and Monthly, labeled by their own names; Daily is value 0.
 */
using System;

namespace MiteZa.fsettings
{
    [Serializable]
    public enum FPeriod
    {
        [LocalizedDescriptionAttribute("Daily", null, null)]
        Daily,
        [LocalizedDescriptionAttribute("Weekly", null, null)]
        Weekly,
        [LocalizedDescriptionAttribute("Monthly", null, null)]
        Monthly
    }
}
