/*
 * Two selection modes for lateral supports, face or polygon, with the same labels and resource
 * types as VolumeSupportPlacement.
 */
namespace MiteZa.fsettings
{
    internal enum LateralSupportSelectionType
	{
		[LocalizedDescriptionAttribute("SelectAFace", null, null, resourceType = typeof(CalibrationLayout))]
		ManualFaceSelection,
		[LocalizedDescriptionAttribute("SelectPolygon", null, null, resourceType = typeof(CurveSample))]
		ManualPolygonSelection
	}
}
