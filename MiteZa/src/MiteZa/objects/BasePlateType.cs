/*
 * Base plate shape: circle, square, outside circle, a contour marked beta, or the build plate. All
 * label keys share the prefix BasePlateShape.
 */
using System;

namespace MiteZa.objects
{
    [Serializable]
	public enum BasePlateType
	{
		[LocalizedDescriptionAttribute("BasePlateShapeCircle", null, null)]
		Circle,
		[LocalizedDescriptionAttribute("BasePlateShapeSquare", null, null)]
		Square,
		[LocalizedDescriptionAttribute("BasePlateShapeOutsideCircle", null, null)]
		OutsideCircle,
		[LocalizedDescriptionAttribute("BasePlateShapeContourBeta", null, null)]
		Contour_Beta,
		[LocalizedDescriptionAttribute("BasePlateShapeBuildPlate", null, null)]
		BuildPlate
	}
}
