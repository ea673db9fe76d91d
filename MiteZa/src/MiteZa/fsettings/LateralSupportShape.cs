/*
 * Lateral support outline: BoundingBox (labeled Box) or Extrusion, each with its own resource
 * type.
 */
namespace MiteZa.fsettings
{
    internal enum LateralSupportShape
    {
		[LocalizedDescriptionAttribute("Box", null, null, resourceType = typeof(DefaultLayout))]
		BoundingBox,
		[LocalizedDescriptionAttribute("Extrusion", null, null, resourceType = typeof(FunnelIcon))]
		Extrusion
	}
}
