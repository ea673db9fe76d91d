/*
 * Builds triangle lists from point lists: strips that join two closed rings, fans that close a
 * ring around one point, a triangulation of a planar outline with holes, and surfaces of
 * revolution. BuildRadialSegments turns each profile point into a ring with RotatePoints and then
 * stitches consecutive rings with BuildStrip, or with BuildFan where a profile point equals the
 * start or end point. BuildMatchedTriangles projects contours onto a fitted plane and triangulates
 * them in integer coordinates. It then snaps every resulting vertex back to the nearest original
 * 3D contour point. Winding is set either by a flag or by comparing each triangle with a reference
 * normal.
 */
using System;
using System.Collections.Generic;
using System.Linq;

sealed class StripBuilder
{
    /// <summary>
    /// Emits two triangles per index: (first[i], first[i+1], second[i+1]) and (first[i],
    /// second[i+1], second[i]). The second list must have at least as many points as the first. An
    /// empty first list gives an empty result.
    /// </summary>
    public static List<Triangle2> BuildStrip(List<Vector32> _Teethfirst, List<Vector32> _Teethsecond, bool _IsCaseUpper)
    {
        List<Triangle2> _Teeth = new List<Triangle2>();
        for (int i = 0; i < _Teethfirst.Count; i++)
        {
            int first = i;
            int second = first + 1;
            // Wraps the last index back to 0 so the strip closes the ring; with three points, i =
            // 2 pairs with index 0.
            if (i == _Teethfirst.Count - 1)
            {
                second = 0;
            }

            Triangle2 first_triangle = new Triangle2() { VertexA = new Vector32(_Teethfirst[first].VectorX, _Teethfirst[first].VectorY, _Teethfirst[first].Z), VertexB = new Vector32(_Teethfirst[second].VectorX, _Teethfirst[second].VectorY, _Teethfirst[second].Z), VertexC = new Vector32(_Teethsecond[second].VectorX, _Teethsecond[second].VectorY, _Teethsecond[second].Z) };
            Triangle2 second_triangle = new Triangle2() { VertexA = new Vector32(_Teethfirst[first].VectorX, _Teethfirst[first].VectorY, _Teethfirst[first].Z), VertexB = new Vector32(_Teethsecond[second].VectorX, _Teethsecond[second].VectorY, _Teethsecond[second].Z), VertexC = new Vector32(_Teethsecond[first].VectorX, _Teethsecond[first].VectorY, _Teethsecond[first].Z) };

            // Swapping B and C reverses the winding, and so flips the facing of both triangles.
            if (_IsCaseUpper)
            {
                var a = first_triangle.VertexB;
                first_triangle.VertexB = first_triangle.VertexC;
                first_triangle.VertexC = a;

                a = second_triangle.VertexB;
                second_triangle.VertexB = second_triangle.VertexC;
                second_triangle.VertexC = a;
            }

            _Teeth.Add(first_triangle);
            _Teeth.Add(second_triangle);
        }

        return _Teeth;
    }

    /// <summary>
    /// Each triangle joins the bridge point to two neighbouring ring points; the final one joins
    /// the last point back to the first. The ring must not be empty, because Last throws on an
    /// empty list. A single point yields one degenerate triangle.
    /// </summary>
    public static List<Triangle2> BuildFan(List<Vector32> _Teeth, Vector32 _Bridge, bool _IsCaseUpper)
    {
        List<Triangle2> _TeethTriangle = new List<Triangle2>();

        for (int i = 0; i < _Teeth.Count - 1; i++)
        {
            Triangle2 rottriangle = new Triangle2() { VertexA = _Bridge, VertexB = _Teeth[i], VertexC = _Teeth[i + 1] };
            // In the upper case the order of the two ring points is reversed, which flips the
            // winding.
            if (_IsCaseUpper)
            {
                rottriangle.VertexB = _Teeth[i + 1];
                rottriangle.VertexC = _Teeth[i];
            }
            _TeethTriangle.Add(rottriangle);
        }

        Triangle2 last_triangle = new Triangle2() { VertexA = _Bridge, VertexB = _Teeth.Last(), VertexC = _Teeth[0] };
        if (_IsCaseUpper)
        {
            last_triangle.VertexB = _Teeth[0];
            last_triangle.VertexC = _Teeth.Last();
        }
        _TeethTriangle.Add(last_triangle);
        return _TeethTriangle;
    }

    public static List<Triangle2> BuildMatchedTriangles(List<List<Vector32>> _Contours, Vector32 _Normal)
    {
        // Used both when converting contour points to LongPoint and when converting triangulated
        // points back, so the triangulator works on integers. The two conversions must use the
        // same factor.
        int scale = 10000;
        List<Triangle2> _TeethTriangle = new List<Triangle2>();
        if (_Contours.Count < 1)
        {
            return _TeethTriangle;
        }

        // The plane is fitted to the first contour only; that contour is the outline, and every
        // later contour is a hole projected onto the same plane.
        LightBeam? fitted = Intersections.FitPlane(_Contours[0]);
        if (!fitted.HasValue)
        {
            return _TeethTriangle;
        }

        LightBeam plane = fitted.Value;
        List<Vector2> outer = plane.BuildBoundedEntries(_Contours[0]);
        // The outline is forced counter-clockwise here, and the holes below are made clockwise to
        // match it.
        if (!GeometryHelpers.IsCounterClockwise(outer))
        {
            outer.Reverse();
        }

        LongPoint[] outerPoints = PolygonMath.FromFloatPoints(outer.ToArray(), scale, false, 0);
        List<LongPoint[]> holes = new List<LongPoint[]>();
        for (int i = 1; i < _Contours.Count; i++)
        {
            List<Vector2> inner = plane.BuildBoundedEntries(_Contours[i]);
            // Each hole is forced clockwise, opposite to the outline.
            if (GeometryHelpers.IsCounterClockwise(inner))
            {
                inner.Reverse();
            }
            holes.Add(PolygonMath.FromFloatPoints(inner.ToArray(), scale, false, 0));
        }

        MatchResult result = DelaunayTriangulator.Triangulate(outerPoints, holes);
        foreach (IntVector3 index in result.Triangles)
        {
            // Each triangulated point is lifted back into 3D with OffsetByBounds and then replaced
            // by the closest input contour point, so the output uses only original vertices.
            Vector32 first = FindNearestPoint(plane.OffsetByBounds(PolygonMath.ToFloatPoint(result.Points[index.X], scale)), _Contours);
            Vector32 second = FindNearestPoint(plane.OffsetByBounds(PolygonMath.ToFloatPoint(result.Points[index.Y], scale)), _Contours);
            Vector32 third = FindNearestPoint(plane.OffsetByBounds(PolygonMath.ToFloatPoint(result.Points[index.Z], scale)), _Contours);
            Triangle2 triangle = new Triangle2(first, second, third);
            // A triangle whose normal is more than 90° from the reference normal has its second
            // and third vertices swapped so that it faces the same side.
            if (MathUtil.AngleBetween(triangle.GetNormal(), _Normal) > 90f)
            {
                _TeethTriangle.Add(new Triangle2(first, third, second));
            }
            else
            {
                _TeethTriangle.Add(triangle);
            }
        }
        return _TeethTriangle;
    }

    /// <summary>
    /// Linear search over every point of every contour; with no points at all it returns
    /// Vector32.Zero.
    /// </summary>
    private static Vector32 FindNearestPoint(Vector32 _Point, List<List<Vector32>> _Contours)
    {
        Vector32 nearest = Vector32.Zero;
        float bestDistance = float.MaxValue;
        foreach (List<Vector32> contour in _Contours)
        {
            for (int i = 0; i < contour.Count; i++)
            {
                // The strict comparison means that, on equal distances, the point found first is
                // kept.
                float distance = (_Point - contour[i]).Length();
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    nearest = contour[i];
                }
            }
        }
        return nearest;
    }

    /// <summary>
    /// A null profile gives an empty list. Each consecutive profile pair becomes a fan where it
    /// touches the start or end point, and a strip otherwise. For example, with 8 segments, a fan
    /// pair adds 8 triangles and a strip pair adds 16.
    /// </summary>
    public static List<Triangle2> BuildRadialSegments(int _Segments, Vector32 _Start, Vector32 _End, List<Vector32> _Profile, List<Vector32> _Second)
    {
        List<Triangle2> _TeethTriangle = new List<Triangle2>();
        if (_Profile != null)
        {
            for (int i = 0; i < _Profile.Count - 1; i++)
            {
                Vector32 current = _Profile[i];
                Vector32 next = _Profile[i + 1];
                // Both tests use exact Equals, so a profile point that is only close to the start
                // or end point is stitched as a strip.
                if (current.Equals(_Start))
                {
                    List<Vector32> ring = RotatePoints(_Segments, next, _End - _Start);
                    // The start fan is built with the upper flag and the end fan without it, so
                    // the two caps get opposite windings.
                    _TeethTriangle.AddRange(BuildFan(ring, current, true));
                }
                else if (next.Equals(_End))
                {
                    List<Vector32> ring = RotatePoints(_Segments, current, _End - _Start);
                    _TeethTriangle.AddRange(BuildFan(ring, next, false));
                }
                else
                {
                    List<Vector32> firstRing = RotatePoints(_Segments, current, _End - _Start);
                    List<Vector32> secondRing = RotatePoints(_Segments, next, _End - _Start);
                    _TeethTriangle.AddRange(BuildStrip(firstRing, secondRing, false));
                }
            }
        }
        return _TeethTriangle;
    }

    /// <summary>
    /// Each point is added after it is rotated, so the ring begins one step past the input. With 4
    /// segments, the points sit at 90°, 180°, 270° and 360°, and the last one returns to the input
    /// position.
    /// </summary>
    public static List<Vector32> RotatePoints(int _Segments, Vector32 _Point, Vector32 _Axis)
    {
        Matrix42 rotation = Matrix42.CreateRotation(_Axis, (float)(Math.PI * 2.0 / _Segments));
        List<Vector32> _Teeth = new List<Vector32>();
        for (int i = 0; i < _Segments; i++)
        {
            _Point = Vector32.Transform(_Point, rotation);
            _Teeth.Add(_Point);
        }
        return _Teeth;
    }

    public static List<Vector32> WithZ(List<Vector2> _Points, float _Z)
    {
        List<Vector32> _Teeth = new List<Vector32>();
        foreach (Vector2 p in _Points)
        {
            _Teeth.Add(new Vector32(p.VectorX, p.VectorY, _Z));
        }
        return _Teeth;
    }

    /// <summary>
    /// The 2D Y value goes into the Z coordinate, and the given value fills Y.
    /// </summary>
    public static List<Vector32> WithY(List<Vector2> _Points, float _Y)
    {
        List<Vector32> _Teeth = new List<Vector32>();
        foreach (Vector2 p in _Points)
        {
            _Teeth.Add(new Vector32(p.VectorX, _Y, p.VectorY));
        }
        return _Teeth;
    }
}
