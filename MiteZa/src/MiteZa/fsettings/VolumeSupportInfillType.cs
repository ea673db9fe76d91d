/*
 * Four infill choices for volume supports. Solid and Hollow reuse the labels and resource types of
 * the same members in LateralSupportInfillType, but here they have values 2 and 3.
 */
namespace MiteZa.fsettings
{
    internal enum VolumeSupportInfillType
	{
		[LocalizedDescriptionAttribute("HoneyComb", null, null, resourceType = typeof(PolygonDemo2))]
		HoneyComb,
		[LocalizedDescriptionAttribute("Squares", null, null, resourceType = typeof(OutlineIcon))]
		Squares,
		[LocalizedDescriptionAttribute("Solid", null, null, resourceType = typeof(RectanglePainter))]
		Solid,
		[LocalizedDescriptionAttribute("Hollow", null, null, resourceType = typeof(SquareRenderer))]
		Hollow
	}
}
