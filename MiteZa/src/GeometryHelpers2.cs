/*
 * Vector tests on normals and points used for geometry decisions, plus a total edge length over
 * contours.
 */
using System.Collections.Generic;

internal static class GeometryHelpers2
{
  /// <summary>
  /// True when the dot product is at most the threshold; for unit normals a 0.9 threshold means an
  /// angle of at least about 25.8 degrees.
  /// </summary>
  public static bool IsWithinDistance(float threshold, ref Vector32 normalA, ref Vector32 normalB)
  {
    if (Vector32.Dot(ref normalA, ref normalB) > threshold)
      return false;
    return true;
  }

  /// <summary>
  /// True when p2 lies behind p1 relative to the normal.
  /// </summary>
  public static bool IsBehindPlane(ref Vector32 normal, ref Vector32 p1, ref Vector32 p2)
  {
    Vector32 a = p2 - p1;
    if (Vector32.Dot(ref normal, ref a) < 0f)
      return true;
    return false;
  }

  public static bool IsBelowThreshold(ref Vector32 normalA, ref Vector32 normalB)
  {
    Vector32 a = normalA + normalB;
    a.Normalize();
    return IsBelowThreshold(ref a);
  }

  public static bool IsBelowThreshold(ref Vector32 normal)
  {
    // A unit normal with Z below -0.3 points downward by more than about 17.5 degrees.
    return normal.Z < -0.3f;
  }

  /// <summary>
  /// Adds the length of every edge in every contour; no contours gives 0.
  /// </summary>
  public static float SumSegmentLengths(List<List<Edge>> contours)
  {
    float area = 0;
    foreach (List<Edge> points in contours)
      foreach (Edge connectedPointPair in points)
      {
        area += (connectedPointPair.FirstValue - connectedPointPair.SecondValue).Length();
      }

    return area;
  }
}
