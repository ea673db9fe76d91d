/// <summary>
/// A candidate brace between two roughly opposite neighbour anchors of a tree branch
/// (LatticeSplitSupport): both anchors are lowered by Height, and links are tried shortest
/// TotalDistance first.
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
