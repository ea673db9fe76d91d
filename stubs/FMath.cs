// Stand-in for the vendor utility library behind the namespace FMath (`using FMath;` in
// MachineSettingsLoader.cs) and the helpers FMath.Clamp and FRandom.Next that vv2dto.cs (namespace
// MiteZa.fsettings.v2) calls; no package registry serves it. The helpers sit in namespace MiteZa, where
// the caller finds them (a global class FMath could not share its name with the namespace FMath).
using System;

namespace FMath
{
    public static class NamespaceMarker { }
}

namespace MiteZa
{
    public static class FMath
    {
        /// <summary>value limited to min..max.</summary>
        public static T Clamp<T>(T value, T min, T max) where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0)
            {
                return min;
            }
            if (value.CompareTo(max) > 0)
            {
                return max;
            }
            return value;
        }
    }

    /// <summary>A shared random number source.</summary>
    public static class FRandom
    {
        private static readonly Random Source = new Random();

        /// <summary>A random integer with minValue &lt;= n &lt; maxValue.</summary>
        public static int Next(int minValue, int maxValue)
        {
            lock (Source)
            {
                return Source.Next(minValue, maxValue);
            }
        }
    }
}
