/*
 * Produces line segments across the combined bounding box of a set of polygons, either a hexagon
 * pattern or a square grid, and passes them to a helper that clips them against the shapes. Both
 * builders take min and max corners over all shapes, lay segments across that box, and return an
 * empty list when there are no shapes.
 */
using System.Collections.Generic;
using System.Linq;

internal static class GridLayoutBuilder
{
  public static List<PointPair3> BuildHexGrid(List<PolygonNode> shapes, float cellSize)
  {
    if (shapes.Count == 0)
    {
      return new List<PointPair3>();
    }
    List<Vector2> hexagon;
    float y;
    float x;
    int pointIndex;
    int column;
    float radius = cellSize;
    float margin;
    float rowOffset;
    float rowStep;
    int nextIndex;
    // Hexagon columns are 1.5 r apart and rows sqrt(3) r apart; for r = 2 that is 3 across, about
    // 3.464 down, with a half step of about 1.732.
    float columnStep = 1.5f * radius;
    rowStep = (float)System.Math.Sqrt(3) * radius;
    // Later code indexes points 3 and 4 and wraps with modulo, so this list needs at least five
    // points.
    hexagon = GeometryHelpers.GenerateCirclePoints(Vector2.Zero, radius, 6, true);
    float halfRowStep = rowStep / 2;
    List<PointPair3> segments = new List<PointPair3>();
    float minY = shapes.Min(a => a.MinCorner.VectorY);
    float maxY = shapes.Max(a => a.MaxCorner.VectorY);
    float minX = shapes.Min(a => a.MinCorner.VectorX);
    float maxX = shapes.Max(a => a.MaxCorner.VectorX);
    column = 0;
    rowOffset = 0;
    // The box is widened by this margin on every side so cells along the edges still cover the
    // shapes.
    margin = radius + 1.17539f;
    y = minY - margin;
    while (y < maxY + margin)
    {
      column = 0;
      x = minX - margin;
      while (x < maxX + margin)
      {
        rowOffset = column % 2 == 0 ? 0 : halfRowStep;
        if (column % 2 == 0)
        {
          // Even columns add the edge from each point to the next, wrapping to point 0, but skip
          // the edge that starts at point 0, giving five of six edges.
          for (pointIndex = 0; pointIndex < hexagon.Count; ++pointIndex)
          {
            if (pointIndex != 0)
            {
              nextIndex = (pointIndex + 1) % hexagon.Count;
              PointPair3 segment = new PointPair3();
              segment.first.VectorX = hexagon[pointIndex].VectorX + x;
              segment.first.VectorY = hexagon[pointIndex].VectorY + y;
              segment.second.VectorX = hexagon[nextIndex].VectorX + x;
              segment.second.VectorY = hexagon[nextIndex].VectorY + y;
              segments.Add(segment);
            }
          }
        }
        else
        {
          // Odd columns add only the edge from point 3 to point 4, shifted down by half a row
          // step.
          PointPair3 segment = new PointPair3();
          segment.first.VectorX = hexagon[3].VectorX + x;
          segment.first.VectorY = hexagon[3].VectorY + y + rowOffset;
          segment.second.VectorX = hexagon[4].VectorX + x;
          segment.second.VectorY = hexagon[4].VectorY + y + rowOffset;
          segments.Add(segment);
        }
        ++column;
        x += columnStep;
      }
      y += rowStep;
    }
    return ClipSegments(shapes, segments);
  }

  public static List<PointPair3> BuildGridLines(List<PolygonNode> shapes, float spacing)
  {
    if (shapes.Count == 0)
    {
      return new List<PointPair3>();
    }
    float maxX;
    float y;
    float x;
    List<PointPair3> segments = new List<PointPair3>();
    float minY = shapes.Min(a => a.MinCorner.VectorY);
    float maxY = shapes.Max(a => a.MaxCorner.VectorY);
    float minX = shapes.Min(a => a.MinCorner.VectorX);
    maxX = shapes.Max(a => a.MaxCorner.VectorX);
    float centerX = 0.5f * (minX + maxX);
    float centerY = 0.5f * (minY + maxY);
    // Lines start a whole number of spacings before the centre so one line passes through it. For
    // x from 0 to 10 with spacing 3: centre 5, count (int)(5/3)+1 = 2, start -1, giving lines at
    // -1, 2, 5, 8.
    int rowCount = (int)((maxY - centerY) / spacing) + 1;
    int columnCount = (int)((maxX - centerX) / spacing) + 1;
    for (y = centerY - rowCount * spacing; y <= maxY; y += spacing)
    {
      PointPair3 segment = new PointPair3();
      // Lines overshoot the box by 0.1 at each end so they fully cross shapes touching its border.
      segment.first.VectorX = minX - 0.1f;
      segment.first.VectorY = y;
      segment.second.VectorX = maxX + 0.1f;
      segment.second.VectorY = y;
      segments.Add(segment);
    }
    for (x = centerX - columnCount * spacing; x <= maxX; x += spacing)
    {
      PointPair3 segment = new PointPair3();
      segment.first.VectorX = x;
      segment.first.VectorY = minY - 0.1f;
      segment.second.VectorX = x;
      segment.second.VectorY = maxY + 0.1f;
      segments.Add(segment);
    }
    return ClipSegments(shapes, segments);
  }

  public static List<PointPair3> ClipSegments(List<PolygonNode> shapes, List<PointPair3> segments)
  {
    return GeometryHelpers.ClipSegmentsToShapes(shapes, segments);
  }
}
