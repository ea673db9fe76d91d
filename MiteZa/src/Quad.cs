/// <summary>
/// Four corner points of a quadrilateral, named by position and always set together by the
/// constructor.
/// </summary>
public struct Quad
{
	public Vector32 TopLeft;

	public Vector32 TopRight;

	public Vector32 BottomLeft;

	public Vector32 BottomRight;

	public Quad(Vector32 topLeft, Vector32 topRight, Vector32 bottomLeft, Vector32 bottomRight)
	{
		TopLeft = topLeft;
		TopRight = topRight;
		BottomLeft = bottomLeft;
		BottomRight = bottomRight;
	}
}
