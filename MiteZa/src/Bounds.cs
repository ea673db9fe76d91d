/// <summary>
/// Integer rectangle given by two corners; Normalize swaps each axis so Min ≤ Max, e.g. (5,0,2,3)
/// becomes (2,0,5,3), and returns the result.
/// </summary>
internal struct Bounds(int minX, int minY, int maxX, int maxY)
{
  public int MinX = minX;
  public int MinY = minY;
  public int MaxX = maxX;
  public int MaxY = maxY;

  public Bounds Normalize()
  {
    if (this.MinX > this.MaxX)
    {
      int temp = this.MinX;
      this.MinX = this.MaxX;
      this.MaxX = temp;
    }
    if (this.MinY > this.MaxY)
    {
      int temp = this.MinY;
      this.MinY = this.MaxY;
      this.MaxY = temp;
    }
    return this;
  }
}
