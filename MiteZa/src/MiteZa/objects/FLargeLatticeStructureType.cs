/*
 * Lattice structure variant: Default (value 0), Heavier or Full, each labeled with its own name.
 */
using System;

namespace MiteZa.objects
{
    [Serializable]
    public enum FLargeLatticeStructureType
	{
        [LocalizedDescriptionAttribute("Default", null, null)]
        Default,
        [LocalizedDescriptionAttribute("Heavier", null, null)]
        Heavier,
        [LocalizedDescriptionAttribute("Full", null, null)]
        Full
    }
}
