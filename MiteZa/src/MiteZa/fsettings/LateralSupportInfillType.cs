/*
 * Four infill choices for lateral supports, each label given a resourceType class; Solid and
 * Hollow use the same resource types as the matching members of VolumeSupportInfillType.
 */
namespace MiteZa.fsettings
{
    internal enum LateralSupportInfillType
    {
		[LocalizedDescriptionAttribute("Solid", null, null, resourceType = typeof(RectanglePainter))]
		Solid,
		[LocalizedDescriptionAttribute("Hollow", null, null, resourceType = typeof(SquareRenderer))]
		Hollow,
		[LocalizedDescriptionAttribute("Gyroid", null, null, resourceType = typeof(WavePatternSample))]
		Gyroid,
		[LocalizedDescriptionAttribute("HollowWithGyroid", null, null, resourceType = typeof(WaveGridPattern))]
		HollowWithGyroid,
	}
}
