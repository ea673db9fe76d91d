/*
 * Implicit surface bounding a set of points: the points are fitted by a plane and projected to a
 * 2D outline, and the evaluator combines distance below z=0, distance past the plane and signed
 * distance to that outline. The constructor also builds an axis-aligned box from the points,
 * widened by a margin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

internal sealed class ModelBounds : ImplicitSurface
{
	private PolygonNode outline;

	private LightBeam plane;

	private Vector32 minCorner;

	private Vector32 maxCorner;

	public ModelBounds(List<Vector32> points)
	{
		Vector32 center = default(Vector32);
		// LINQ Average, Min and Max throw on an empty list, so points must not be empty.
		center.X = points.Average((Vector32 gap) => gap.X);
		center.Y = points.Average((Vector32 gap) => gap.Y);
		center.Z = points.Average((Vector32 gap) => gap.Z);
		// If no plane can be fitted, an upward plane through the centroid is used.
		LightBeam fittedPlane = Intersections.FitPlane(points).GetValueOrDefault(new LightBeam(Vector32.Up, center));
		plane = fittedPlane;
		// Flipping keeps the plane normal's Z non-negative, so the sign of the projection means
		// the same side whatever way the fit came out.
		if (plane.GetDirection().Z < 0f)
		{
			plane.SetDirection(plane.GetDirection() * -1f);
		}
		outline = new PolygonNode(plane.ProjectAll(points.ToList()).Select((Vector32 projected) => projected.ToVector2()).ToArray());
		minCorner.X = points.Min((Vector32 gap) => gap.X);
		minCorner.Y = points.Min((Vector32 gap) => gap.Y);
		// The box's low Z is pinned at zero rather than the lowest point.
		minCorner.Z = 0f;
		maxCorner.X = points.Max((Vector32 gap) => gap.X);
		maxCorner.Y = points.Max((Vector32 gap) => gap.Y);
		maxCorner.Z = points.Max((Vector32 gap) => gap.Z);
		Vector32 size = maxCorner - minCorner;
		// Each axis grows by ThresholdValue times its extent on both sides.
		Vector32 margin = ThresholdValue * size;
		maxCorner += margin;
		minCorner -= margin;
	}

	[SpecialName]
	public override Vector32 GetMin()
	{
		return maxCorner;
	}

	[SpecialName]
	public override Vector32 GetMax()
	{
		return minCorner;
	}

	public override float Evaluate(ref Vector32 point)
	{
		float depth = 0f - point.Z;
		float shapeDistance = GeometryHelpers.ComputeSignedDistanceToShape(outline, point.ToVector2());
		float planeDistance = plane.GetProjection(point);
		// Inside the outline, a positive depth or plane distance is returned directly; otherwise
		// all three are non-positive and the largest is the value.
		if (shapeDistance <= 0f)
		{
			if (depth > 0f)
			{
				return depth;
			}
			if (planeDistance > 0f)
			{
				return planeDistance;
			}
			return MathUtil.Max3(depth, planeDistance, shapeDistance);
		}
		if (depth > 0f)
		{
			// Outside the outline and below zero the two distances combine Euclidean-style: shape
			// 3 and depth 4 give 5.
			return (float)Math.Sqrt(depth * depth + shapeDistance * shapeDistance);
		}
		if (planeDistance > 0f)
		{
			return (float)Math.Sqrt(shapeDistance * shapeDistance + planeDistance * planeDistance);
		}
		return shapeDistance;
	}
}
