/*
 * Chooses the shape that array supports are placed along: polyline, circle, surface, three-point
 * arc or critical surface. Line is labelled with the PolyLine key, and each member names a drawing
 * type as its third attribute argument.
 */
namespace MiteZa.fsettings;
internal enum ArrayPlaceSupportDirection
{
	[LocalizedDescription("PolyLine", null, typeof(PathGraphic))]
	Line,
	[LocalizedDescription("Circle", null, typeof(HoleMarkerPainter))]
	Circle,
	[LocalizedDescription("Surface", null, typeof(CurveSample))]
	Surface,
	[LocalizedDescription("Arc3Point", null, typeof(ArcIconPainter))]
	Arc3Point,
	[LocalizedDescription("CriticalSurface", null, typeof(ArcAndDotDrawing))]
	CriticalSurface
}
