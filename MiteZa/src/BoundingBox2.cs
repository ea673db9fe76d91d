/*
 * Holds an axis-aligned box as Min and Max corners plus a list of integer indices, with Anchor and
 * Extent kept as plain public fields; size and center are worked out from the corners when asked.
 */
using static MiteZa.io.FTypes;
using System.Collections.Generic;

public sealed class BoundingBox2
{
  public Vector32 Anchor;

  public float Extent;

  private System.Collections.Generic.List<int> indices;

  public Vector32 Min;

  public Vector32 Max;

  public BoundingBox2()
  {
    indices = new System.Collections.Generic.List<int>();
    // Min starts at the largest float and Max at the smallest, an inverted box that any real
    // coordinate lies below Max's start and above Min's start; until the corners are set, GetSize
    // and GetCenter give huge values.
    Min = new Vector32(float.MaxValue, float.MaxValue, 3.4028235E+38f);
    Max = new Vector32(float.MinValue, float.MinValue, -3.4028235E+38f);
  }

  public System.Collections.Generic.List<int> GetIndices()
  {
    BoundingBox2 box = this;
    System.Collections.Generic.List<int> result = box.indices;

    // The stored list itself is returned, so a caller that changes it changes this box's indices.
    return result;
  }

  public void SetIndices(System.Collections.Generic.List<int> value)
  {
    indices = value;
  }

  public Vector32 GetSize()
  {
    BoundingBox2 box = this;
    Vector32 result = box.Max;
    BoundingBox2 box3 = this;
    result -= box3.Min;
    return result;
  }

  public Vector32 GetCenter()
  {
    BoundingBox2 box = this;

    Vector32 result = box.Max;
    BoundingBox2 box3 = this;
    result += box3.Min;
    // Center is the corner midpoint: Min (0,0,0) and Max (4,2,6) give (2,1,3).
    Vector32 result3 = result / 2f;
    return result3;
  }
}
