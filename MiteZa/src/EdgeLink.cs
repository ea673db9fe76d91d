/*
 * Holds a directed edge with two endpoints, three indices and two neighbor slots. The neighbor
 * slots start at -1. Swap reverses the edge's direction by exchanging the endpoints, the second
 * and third index, and the two neighbors, while FirstIndex stays put.
 */
#nullable disable
internal struct EdgeLink(
  Point3D start,
  Point3D end,
  int firstIndex,
  int secondIndex,
  int thirdIndex)
{
  public Point3D StartPoint = start;
  public Point3D EndPoint = end;
  public int FirstIndex = firstIndex;
  public int SecondIndex = secondIndex;
  public int ThirdIndex = thirdIndex;
  public int FirstNeighbor = -1;
  public int SecondNeighbor = -1;

  /// <summary>
  /// Sets all three indices to -1, so only the endpoints carry data.
  /// </summary>
  public EdgeLink(Point3D start, Point3D end)
    : this(start, end, -1, -1, -1)
  {
  }

  public void Swap()
  {
    Point3D point = this.StartPoint;
    this.StartPoint = this.EndPoint;
    this.EndPoint = point;
    int index = this.SecondIndex;
    this.SecondIndex = this.ThirdIndex;
    this.ThirdIndex = index;
    int neighbor = this.FirstNeighbor;
    this.FirstNeighbor = this.SecondNeighbor;
    this.SecondNeighbor = neighbor;
  }
}
