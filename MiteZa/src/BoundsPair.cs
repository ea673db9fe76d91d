/*
 * Describes a rounded solid around the segment from start to end as an implicit surface. Evaluate
 * subtracts radius from the value Intersections.DistanceToSegmentRef returns. GetMin and GetMax
 * pad the segment's end coordinates by the radius plus a margin scaled by
 * ImplicitSurface.ThresholdValue.
 */
using System;
using System.Linq;

internal sealed class BoundsPair : ImplicitSurface {
	private Vector32 start;

	private Vector32 end;

	private float radius;

	public BoundsPair(Vector32 start, Vector32 end, float radius) {
		this.start = start;
		this.end = end;
		this.radius = radius;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override Vector32 GetMin() {
		// Padding per axis is radius * (1 + 2 * ThresholdValue): with radius 2 and a threshold of
		// 0.25 it is 2 + 1 = 3.
		float x = Math.Max(start.X, end.X) + radius + radius * 2f * ImplicitSurface.ThresholdValue;
		float y = Math.Max(start.Y, end.Y) + radius + radius * 2f * ImplicitSurface.ThresholdValue;
		float z = Math.Max(start.Z, end.Z) + radius + radius * 2f * ImplicitSurface.ThresholdValue;
		return new Vector32(x, y, z);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override Vector32 GetMax() {
		float x = Math.Min(start.X, end.X) - radius - radius * 2f * ImplicitSurface.ThresholdValue;
		float y = Math.Min(start.Y, end.Y) - radius - radius * 2f * ImplicitSurface.ThresholdValue;
		float z = Math.Min(start.Z, end.Z) - radius - radius * 2f * ImplicitSurface.ThresholdValue;
		return new Vector32(x, y, z);
	}

	public override float Evaluate(ref Vector32 point) {
		return Intersections.DistanceToSegmentRef(ref point, ref start, ref end) - radius;
	}
}
