/// <summary>
/// Spherical bound around a center point
/// </summary>
internal sealed class CircularBound : ImplicitSurface
{
	readonly Vector32 _point;
	readonly float _radius;

	/// <summary>
	/// Create a new instance of <see cref="CircularBound"/> with the given point and radius
	/// </summary>
	/// <param name="point"></param>
	/// <param name="radius"></param>
	public CircularBound(Vector32 point, float radius)
	{
		_point = point;
		_radius = radius;
	}

	/// <summary>
	/// The extent is padded by 2 * radius * ThresholdValue beyond the radius itself.
	/// </summary>
	public override Vector32 GetMin() => _point + new Vector32(_radius + _radius * 2f * ImplicitSurface.ThresholdValue);

	public override Vector32 GetMax() => _point - new Vector32(_radius + _radius * 2f * ImplicitSurface.ThresholdValue);

	/// <summary>
	/// Negative inside, zero on the sphere: a center at the origin with radius 2 gives 1 at
	/// (3,0,0).
	/// </summary>
	public override float Evaluate(ref Vector32 p) => (_point - p).Length() - _radius;
}
