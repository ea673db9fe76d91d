/*
 * Three nesting algorithms; here each attribute passes the same key twice and a resource type as
 * its third positional argument.
 */
namespace MiteZa.fsettings
{
    internal enum NestAlgoritm
    {
		[LocalizedDescriptionAttribute("IrregularShapeNesting", "IrregularShapeNesting", typeof(SupportShapeTemplate))]
		Irregular,
		[LocalizedDescriptionAttribute("ConvexShapeNesting", "ConvexShapeNesting", typeof(TriangleIconPainter))]
		Convex,
		[LocalizedDescriptionAttribute("RectangularShapeNestingFast", "RectangularShapeNestingFast", typeof(RectanglePainter2))]
		Rectangular,
	}
}
