/*
 * Lists nine length units, metric and imperial, each with a plain display label; Millimeters is
 * value 0 and so is what an unset field holds.
 */
using System;

namespace MiteZa.fsettings
{
    [Serializable]
    public enum FUnit
    {
		[LocalizedDescriptionAttribute("Millimeters", null, null)]
		Millimeters,
		[LocalizedDescriptionAttribute("Micrometers", null, null)]
		Micrometers,
		[LocalizedDescriptionAttribute("Nanometers", null, null)]
		Nanometers,
		[LocalizedDescriptionAttribute("Meters", null, null)]
		Meters,
		[LocalizedDescriptionAttribute("Centimeters", null, null)]
		Centimeters,
		[LocalizedDescriptionAttribute("Inches", null, null)]
		Inches,
		/// <summary>
		/// The member is spelled Micro_inches while its label key is Microinches, so parsing by
		/// name needs the underscored form.
		/// </summary>
		[LocalizedDescriptionAttribute("Microinches", null, null)]
		Micro_inches,
		[LocalizedDescriptionAttribute("Feet", null, null)]
		Feet,
		[LocalizedDescriptionAttribute("Yards", null, null)]
		Yards,
    }
}
