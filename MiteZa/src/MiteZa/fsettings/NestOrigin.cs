/*
 * Five anchor points for nesting, the center and four corners, each with a resource type passed
 * positionally; Center is value 0, so an unset field is Center.
 */
namespace MiteZa.fsettings
{
    internal enum NestOrigin
    {
		[LocalizedDescriptionAttribute("Center", null, typeof(MarkerScene))]
		Center,
		[LocalizedDescriptionAttribute("LeftBottom", null, typeof(RectangleSketch))]
		LeftBottom,
		[LocalizedDescriptionAttribute("BottomRight", null, typeof(CircleMarkerCanvas))]
		BottomRight,
		[LocalizedDescriptionAttribute("TopLeft", null, typeof(LeftDotGlyph))]
		TopLeft,
		[LocalizedDescriptionAttribute("RightTop", null, typeof(RightDotGlyph))]
		RightTop,
	}
}
