/// <summary>
/// Records one boundary point's support, distance, angle and position; HeightAboveBase stays zero
/// unless the point lies above the support's Z.
/// </summary>
public sealed class BoundaryPointInfo {
	public SupportPoint Support;
	public float Distance;
	public float Angle;
	public Vector32 Point;
	public float HeightAboveBase;

	public BoundaryPointInfo(SupportPoint support, float distance, Vector32 point, float parameter) {
		Distance = distance;
		Support = support;
		Point = point;
		Angle = parameter;
		if (point.Z > support.Position.Z) {
			HeightAboveBase = point.Z - support.Position.Z;
		}
	}
}
