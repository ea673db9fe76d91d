/*
 * Face or polygon selection for volume supports, matching LateralSupportSelectionType member for
 * member, yet a separate type that does not convert implicitly.
 */
namespace MiteZa.fsettings
{
    internal enum VolumeSupportPlacement
	{
		[LocalizedDescriptionAttribute("SelectAFace", null, null, resourceType = typeof(CalibrationLayout))]
		ManualFaceSelection,
		[LocalizedDescriptionAttribute("SelectPolygon", null, null, resourceType = typeof(CurveSample))]
		ManualPolygonSelection
	}
}
