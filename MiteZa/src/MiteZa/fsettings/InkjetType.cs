/*
 * Inkjet kind: None (value 0, the unset default), Circular or Rectangular, with labels naming each
 * inkjet form.
 */
using System;

namespace MiteZa.fsettings
{
    [Serializable]
    public enum InkjetType
    {
		[LocalizedDescriptionAttribute("None", null, null)]
		None,
		[LocalizedDescriptionAttribute("CircularInkjet", null, null)]
		Circular,
		[LocalizedDescriptionAttribute("RectangularInkjet", null, null)]
		Rectangular,
    }
}
