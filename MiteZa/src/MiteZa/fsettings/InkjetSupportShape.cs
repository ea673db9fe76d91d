/*
 * Inkjet support shape; None is value 0, so an unset field has no shape; the other choices are
 * Honeycomb and Square.
 */
using System;

namespace MiteZa.fsettings
{
    [Serializable]
    public enum InkjetSupportShape
    {
		[LocalizedDescriptionAttribute("None", null, null)]
		None,
		[LocalizedDescriptionAttribute("Honeycomb", null, null)]
		Honeycomb,
		[LocalizedDescriptionAttribute("Square", null, null)]
		Square,
    }
}
