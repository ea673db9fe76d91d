/*
 * Tip style for volume supports: None (value 0), SphericalTips, or LineSupport, whose label key is
 * WallTips rather than its member name.
 */
namespace MiteZa.fsettings
{
    internal enum VolumeSupportTipType
	{
		[LocalizedDescriptionAttribute("NoTips", null, null, resourceType = typeof(BandsSample))]
		None,
		[LocalizedDescriptionAttribute("SphericalTips", null, null, resourceType = typeof(ColoredBands))]
		SphericalTips,
		[LocalizedDescriptionAttribute("WallTips", null, null, resourceType = typeof(TrapezoidSample2))]
		LineSupport
	}
}
