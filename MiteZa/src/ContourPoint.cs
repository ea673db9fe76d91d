/// <summary>
/// A picked contour point of the eyewear support editor: the picked position and surface normal,
/// and, once sorted, its projection onto the fitted plane, its 2-D position in that plane and its
/// polar angle around the centroid.
/// </summary>
internal sealed class ContourPoint
{
    public Vector32 Position;
    public Vector32 Normal;
    public Vector32 ProjectedPosition;
    public Vector2 PlanarPosition;
    public double Angle;
}
