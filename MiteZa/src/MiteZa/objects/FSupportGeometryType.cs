/*
 * Support geometry: a cylinder, three to six flanges, or a square beam, each with a resource type.
 * The flange members have values 1 to 4, so FlangeN has value N minus 2. SquareBeam is labeled
 * Square.
 */
using System;

namespace MiteZa.objects
{
    [Serializable]
    public enum FSupportGeometryType
    {
		[LocalizedDescriptionAttribute("SupportGeometryCylinder", null, null, resourceType = typeof(PointMarkerIcon))]
		Cylinder,
		[LocalizedDescriptionAttribute("SupportGeometry3Flange", null, null, resourceType = typeof(NodeIndicator))]
		Flange3,
		[LocalizedDescriptionAttribute("SupportGeometry4Flange", null, null, resourceType = typeof(NodeDrawingSample))]
		Flange4,
		[LocalizedDescriptionAttribute("SupportGeometry5Flange", null, null, resourceType = typeof(FiveSpokeIcon))]
		Flange5,
		[LocalizedDescriptionAttribute("SupportGeometry6Flange", null, null, resourceType = typeof(HexagonNodeOverlay))]
		Flange6,
		[LocalizedDescriptionAttribute("Square", null, null, resourceType = typeof(BorderOverlay))]
		SquareBeam
	}
}
