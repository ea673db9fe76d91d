/*
 * Chooses where imported parts go: centred, auto-arranged, auto-arranged from one of four corners,
 * or None. Center is 0 and the rest count up to AutoArrangeTopLeft at 6. Every member except None
 * names a resourceType for its LocalizedDescription key.
 */
using System;

namespace MiteZa.code
{
	[Serializable]
	public enum ImportPartPlacement
	{
		[LocalizedDescription("CenterImportedParts", null, null, resourceType = typeof(MarkerScene))]
		Center = 0,
		[LocalizedDescription("ImportAutoPlacePart", null, null, resourceType = typeof(ThreeDotIcon))]
		AutoArrange,
		[LocalizedDescription("None", null, null)]
		None,
		[LocalizedDescription("ImportAutoPlacePartBottomLeft", null, null, resourceType = typeof(RectangleSketch))]
		AutoArrangeBottomLeft,
		[LocalizedDescription("ImportAutoPlacePartBottomRight", null, null, resourceType = typeof(CircleMarkerCanvas))]
		AutoArrangeBottomRight,
		[LocalizedDescription("ImportAutoPlacePartTopRight", null, null, resourceType = typeof(RightDotGlyph))]
		AutoArrangeTopRight,
		[LocalizedDescription("ImportAutoPlacePartTopLeft", null, null, resourceType = typeof(LeftDotGlyph))]
		AutoArrangeTopLeft
	}
}
