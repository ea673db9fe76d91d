/// <summary>
/// A brace between two roughly opposite neighbours of a tree branch: both anchors, their summed
/// distance (links are tried shortest first) and the height by which both anchors are lowered.
/// </summary>
public sealed class BraceLink {
	public BoundaryPointInfo First;
	public BoundaryPointInfo Second;
	public float TotalDistance;
	public float Height;

	public BraceLink(BoundaryPointInfo first, BoundaryPointInfo second, float totalDistance, float height) {
		First = first;
		Second = second;
		TotalDistance = totalDistance;
		Height = height;
	}
}
