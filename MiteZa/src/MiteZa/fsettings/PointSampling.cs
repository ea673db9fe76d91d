/*
 * Six ways to sample support points on a surface, each label given a resourceType class; Random is
 * value 0.
 */
using System;

namespace MiteZa.fsettings
{
    [Serializable]
    public enum PointSampling
	{
		[LocalizedDescriptionAttribute("SupportSurfaceSamplingRandom", null, null, resourceType = typeof(SquareAndPointsSample))]
		Random,
		[LocalizedDescriptionAttribute("SupportSurfaceSamplingGrid", null, null, resourceType = typeof(PointGridSample))]
		Grid,
		[LocalizedDescriptionAttribute("Skeleton", null, null, resourceType = typeof(PolygonDemo))]
		Skeleton,
		[LocalizedDescriptionAttribute("Hexagonal", null, null, resourceType = typeof(PolygonCircleDemo))]
		Hexagonal,
		[LocalizedDescriptionAttribute("Circle", null, null, resourceType = typeof(CirclePointsPainter))]
		Circle,
		/// <summary>
		/// ContourOffsets is labeled OffsetCurves, so its member name and label key differ.
		/// </summary>
		[LocalizedDescriptionAttribute("OffsetCurves", null, null, resourceType = typeof(TriangleDemo))]
		ContourOffsets
	}
}
