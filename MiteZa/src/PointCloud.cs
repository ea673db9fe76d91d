/*
 * Keeps a list of point pairs and compares two such lists by brute force, testing all four
 * endpoint combinations for every pair of pairs, so the cost grows with the product of the two
 * counts. MinDistanceTo only measures the closest endpoints. MergeClosestPair first adds a
 * bridging pair that joins the closest endpoints and then takes in all of the other cloud's pairs.
 */
using System.Collections.Generic;

#nullable disable
internal sealed class PointCloud
{
  public List<PointPair3> Points = new List<PointPair3>();

  /// <summary>
  /// The result is a squared length, not a distance: endpoints at (0,0,0) and (3,4,0) give 25, not
  /// 5. If either cloud is empty the loops never run and float.MaxValue is returned.
  /// </summary>
  public float MinDistanceTo(PointCloud other)
  {
    float minDistance = float.MaxValue;
    foreach (PointPair3 otherPair in other.Points)
    {
      foreach (PointPair3 pair in this.Points)
      {
        float distance1 = (otherPair.first - pair.first).LengthSquared();
        if (distance1 < minDistance)
          minDistance = distance1;
        float distance2 = (otherPair.first - pair.second).LengthSquared();
        if (distance2 < minDistance)
          minDistance = distance2;
        float distance3 = (otherPair.second - pair.first).LengthSquared();
        if (distance3 < minDistance)
          minDistance = distance3;
        float distance4 = (otherPair.second - pair.second).LengthSquared();
        if (distance4 < minDistance)
          minDistance = distance4;
      }
    }
    return minDistance;
  }

  public void MergeClosestPair(PointCloud other)
  {
    float minDistance = float.MaxValue;
    Vector32 otherPoint = Vector32.Zero;
    Vector32 ownPoint = Vector32.Zero;
    // When either cloud is empty no pair is found and the bridge is built from the Zero
    // placeholders.
    foreach (PointPair3 otherPair in other.Points)
    {
      foreach (PointPair3 pair in this.Points)
      {
        float distance1 = (otherPair.first - pair.first).LengthSquared();
        // The strict less-than keeps the first combination found when several are equally close,
        // so an exact tie does not replace the chosen endpoints.
        if (distance1 < minDistance)
        {
          minDistance = distance1;
          otherPoint = otherPair.first;
          ownPoint = pair.first;
        }
        float distance2 = (otherPair.first - pair.second).LengthSquared();
        if (distance2 < minDistance)
        {
          minDistance = distance2;
          otherPoint = otherPair.first;
          ownPoint = pair.second;
        }
        float distance3 = (otherPair.second - pair.first).LengthSquared();
        if (distance3 < minDistance)
        {
          minDistance = distance3;
          otherPoint = otherPair.second;
          ownPoint = pair.first;
        }
        float distance4 = (otherPair.second - pair.second).LengthSquared();
        if (distance4 < minDistance)
        {
          minDistance = distance4;
          otherPoint = otherPair.second;
          ownPoint = pair.second;
        }
      }
    }
    // In the bridging pair the other cloud's endpoint comes first and this cloud's endpoint
    // second.
    this.Points.Add(new PointPair3(otherPoint, ownPoint));
    // The other cloud's own list is not cleared, so its pairs then appear in both clouds' lists.
    this.Points.AddRange(other.Points);
  }
}
