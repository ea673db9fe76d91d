/// <summary>
/// Turns 2D or 3D outlines into triangle lists with MeshBuilder.Triangulate. The contour methods
/// first put all their points into one list. Each contour then becomes integer LongPoints, tagged
/// from an offset equal to the number of points before it. After triangulation, each result
/// vertex's Tag picks its original point back out. Edges with no neighbouring triangle set
/// per-vertex flags on the output, and ow reverses the winding. BuildBevelFaces builds a thickened
/// quad directly from four points, without triangulating.
/// </summary>
internal sealed class FaceBuilder
{
    /// <summary>
    /// Flattens lches into join_on, triangulates the contours and any lines, and returns one
    /// Triangle2 per result triangle, with each vertex lifted to height z. Contours and lines must
    /// be in the same order in both passes, because a vertex's Tag is used directly as an index
    /// into join_on.
    /// </summary>
    public static System.Collections.Generic.List<Triangle2> BuildLayerFaces(System.Collections.Generic.List<System.Collections.Generic.List<Vector2>> lches, float z, bool ow, float scale, System.Collections.Generic.List<Vector2> lines)
    {
        System.Collections.Generic.List<Vector2> join_on = new System.Collections.Generic.List<Vector2>();
        foreach(System.Collections.Generic.List<Vector2> p in lches)
        {
            join_on.AddRange(p);
        }

        System.Collections.Generic.List<LongPoint[]> l_polygons = new System.Collections.Generic.List<LongPoint[]>();

        // Running tag offset: with contours of 4 and 3 points, the first gets offset 0 and the
        // second 4, and any lines start at 7. These match their positions in join_on.
        int count = 0;
        foreach(System.Collections.Generic.List<Vector2> p in lches)
        {
            {
                // The int cast truncates the float scale, so 1000.9 acts as 1000.
                LongPoint[] poly = PolygonMath.FromFloatPoints(p.ToArray(), (int) scale, true, count);
                l_polygons.Add(poly);
                count += p.Count;
            }
        }

        System.Collections.Generic.List<LongPoint> istr = null;
        // When lines is null, no extra points are added and istr stays null for Triangulate.
        if(lines != null)
        {
            istr = System.Linq.Enumerable.ToList(PolygonMath.FromFloatPoints(lines.ToArray(), (int) scale, true, count));
            join_on.AddRange(lines);
        }

        System.Collections.Generic.List<Triangle3> pn = MeshBuilder.Triangulate(l_polygons, istr, false);

        System.Collections.Generic.List<Triangle2> l_tris = new System.Collections.Generic.List<Triangle2>();

        foreach(Triangle3 p in pn)
        {
            Triangle2 t = new Triangle2();
            t.VertexA = new Vector32(join_on[p.VertexA.Tag], z);
            // With ow set, B and C are swapped, which reverses the winding. The flags follow the
            // output vertices, not the edge names: Pinned marks output A, Hidden output B and
            // Marked output C. An edge with no neighbouring triangle flags both of its ends. For
            // example, a free source AB edge joins output A and output C here, so it sets Pinned
            // and Marked.
            if(ow)
            {
                t.VertexB = new Vector32(join_on[p.VertexC.Tag], z);
                t.VertexC = new Vector32(join_on[p.VertexB.Tag], z);
                if(p.NeighborAB == null)
                {
                    t.IsPinned = true;
                    t.IsMarked = true;
                }
                if(p.NeighborBC == null)
                {
                    t.IsMarked = true;
                    t.IsHidden = true;
                }
                if(p.NeighborCA == null)
                {
                    t.IsHidden = true;
                    t.IsPinned = true;
                }
            }
            else
            {
                // The same rule applies without the swap: a free AB edge flags A and B (Pinned,
                // Hidden), BC flags B and C, and CA flags C and A.
                t.VertexB = new Vector32(join_on[p.VertexB.Tag], z);
                t.VertexC = new Vector32(join_on[p.VertexC.Tag], z);
                if(p.NeighborAB == null)
                {
                    t.IsPinned = true;
                    t.IsHidden = true;
                }
                if(p.NeighborBC == null)
                {
                    t.IsHidden = true;
                    t.IsMarked = true;
                }
                if(p.NeighborCA == null)
                {
                    t.IsMarked = true;
                    t.IsPinned = true;
                }
            }
            l_tris.Add(t);
        }
        return l_tris;
    }
    /// <summary>
    /// Triangulates the ring between outer and inner. Outer points sit at outer_z and inner points
    /// at inner_z, so one triangle can span both heights. Edge flags and ow work as in
    /// BuildLayerFaces.
    /// </summary>
    public static System.Collections.Generic.List<Triangle2> BuildSheetFaces(System.Collections.Generic.List<Vector2> outer, System.Collections.Generic.List<Vector2> inner, float outer_z, float inner_z, bool ow)
    {
        // Outer is made counter-clockwise and inner clockwise. Reverse works in place, so the
        // caller's lists are reordered.
        if(!GeometryHelpers.IsCounterClockwise(outer))
        {
            outer.Reverse();
        }
        if(GeometryHelpers.IsCounterClockwise(inner))
        {
            inner.Reverse();
        }

        int scale = 5000;
        System.Collections.Generic.List<LongPoint[]> l_polygons = new System.Collections.Generic.List<LongPoint[]> { PolygonMath.FromFloatPoints(outer.ToArray(), scale, true, 0) };
        // Inner tags start at outer.Count, and to_point relies on this to tell the two lists
        // apart.
        LongPoint[] hole = PolygonMath.FromFloatPoints(inner.ToArray(), scale, true, outer.Count);
        // Orientation is checked again on the integer points, since those are what Triangulate
        // receives.
        if(PolygonMath.IsCounterClockwise(hole))
        {
            PolygonMath.ReverseVertices(hole);
        }
        l_polygons.Add(hole);

        System.Collections.Generic.List<Triangle3> pn = MeshBuilder.Triangulate(l_polygons, null, false);

        // Maps a tag back to a point: with 4 outer points, tag 3 is outer[3] at outer_z and tag 5
        // is inner[1] at inner_z.
        Vector32 to_point(int tag)
        {
            if(tag > outer.Count - 1)
            {
                return new Vector32(inner[tag - outer.Count], inner_z);
            }
            return new Vector32(outer[tag], outer_z);
        }

        System.Collections.Generic.List<Triangle2> l_tris = new System.Collections.Generic.List<Triangle2>();

        foreach(Triangle3 p in pn)
        {
            Triangle2 t = new Triangle2();
            t.VertexA = to_point(p.VertexA.Tag);
            if(ow)
            {
                t.VertexB = to_point(p.VertexC.Tag);
                t.VertexC = to_point(p.VertexB.Tag);
                if(p.NeighborAB == null)
                {
                    t.IsPinned = true;
                    t.IsMarked = true;
                }
                if(p.NeighborBC == null)
                {
                    t.IsMarked = true;
                    t.IsHidden = true;
                }
                if(p.NeighborCA == null)
                {
                    t.IsHidden = true;
                    t.IsPinned = true;
                }
            }
            else
            {
                t.VertexB = to_point(p.VertexB.Tag);
                t.VertexC = to_point(p.VertexC.Tag);
                if(p.NeighborAB == null)
                {
                    t.IsPinned = true;
                    t.IsHidden = true;
                }
                if(p.NeighborBC == null)
                {
                    t.IsHidden = true;
                    t.IsMarked = true;
                }
                if(p.NeighborCA == null)
                {
                    t.IsMarked = true;
                    t.IsPinned = true;
                }
            }
            l_tris.Add(t);
        }
        return l_tris;
    }
    /// <summary>
    /// Works like BuildLayerFaces, but the points are already 3D. Triangulation runs on their XY
    /// projection, and each output vertex keeps its own Z.
    /// </summary>
    public static System.Collections.Generic.List<Triangle2> BuildSegmentFaces(System.Collections.Generic.List<System.Collections.Generic.List<Vector32>> lches, bool ow, float scale, System.Collections.Generic.List<Vector32> lines)
    {
        System.Collections.Generic.List<Vector32> join_on = new System.Collections.Generic.List<Vector32>();
        foreach(System.Collections.Generic.List<Vector32> p in lches)
        {
            join_on.AddRange(p);
        }

        System.Collections.Generic.List<LongPoint[]> l_polygons = new System.Collections.Generic.List<LongPoint[]>();

        int count = 0;
        foreach(System.Collections.Generic.List<Vector32> p in lches)
        {
            LongPoint[] poly = PolygonMath.FromFloatPoints(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(p, v => v.ToVector2())), (int) scale, true, count);
            l_polygons.Add(poly);
            count += p.Count;
        }

        System.Collections.Generic.List<LongPoint> istr = null;
        if(lines != null)
        {
            istr = System.Linq.Enumerable.ToList(PolygonMath.FromFloatPoints(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(lines, v => v.ToVector2())), (int) scale, true, count));
            join_on.AddRange(lines);
        }

        System.Collections.Generic.List<Triangle3> pn = MeshBuilder.Triangulate(l_polygons, istr, false);

        System.Collections.Generic.List<Triangle2> l_tris = new System.Collections.Generic.List<Triangle2>();

        foreach(Triangle3 p in pn)
        {
            Triangle2 t = new Triangle2();
            t.VertexA = join_on[p.VertexA.Tag];
            if(ow)
            {
                t.VertexB = join_on[p.VertexC.Tag];
                t.VertexC = join_on[p.VertexB.Tag];
                if(p.NeighborAB == null)
                {
                    t.IsPinned = true;
                    t.IsMarked = true;
                }
                if(p.NeighborBC == null)
                {
                    t.IsMarked = true;
                    t.IsHidden = true;
                }
                if(p.NeighborCA == null)
                {
                    t.IsHidden = true;
                    t.IsPinned = true;
                }
            }
            else
            {
                t.VertexB = join_on[p.VertexB.Tag];
                t.VertexC = join_on[p.VertexC.Tag];
                if(p.NeighborAB == null)
                {
                    t.IsPinned = true;
                    t.IsHidden = true;
                }
                if(p.NeighborBC == null)
                {
                    t.IsHidden = true;
                    t.IsMarked = true;
                }
                if(p.NeighborCA == null)
                {
                    t.IsMarked = true;
                    t.IsPinned = true;
                }
            }
            l_tris.Add(t);
        }
        return l_tris;
    }
    /// <summary>
    /// Builds a solid around the quad x1, x2, y1, y2. Each point is shifted both ways across the
    /// x1→x2 direction, by half of wx for points below mid_z and half of wy otherwise. Side walls
    /// and one cap on each offset side are then emitted.
    /// </summary>
    public static System.Collections.Generic.List<Triangle2> BuildBevelFaces(Vector32 x1, Vector32 x2, Vector32 y1, Vector32 y2, float wx, float wy)
    {
        System.Collections.Generic.List<Triangle2> l_tris = new System.Collections.Generic.List<Triangle2>();

        // This is the perpendicular in XY. For x1 (0,0,0) and x2 (10,0,0), the direction is (1,0),
        // so with wx 2 offset_x is (0,1,0).
        Vector2 l_dir = (x2.ToVector2() - x1.ToVector2()).Normalized();
        Vector32 offset_y = new Vector32(-l_dir.Y, l_dir.X, 0f) * 0.5f * wy;
        Vector32 offset_x = new Vector32(-l_dir.Y, l_dir.X, 0f) * 0.5f * wx;
        // The 0.001 lift makes a point at exactly the average Z of x1 and x2 count as low, so it
        // uses wx.
        float mid_z = 0.5f * (x1.Z + x2.Z) + 0.001f;

        System.Collections.Generic.List<Vector32> l_fpoints = new System.Collections.Generic.List<Vector32> { x1, x2, y1, y2
         };
        int count = l_fpoints.Count;
        for(int a = 0; a < count; a++)
        {
            int i2 = (a + 1) % count;
            Vector32 current_low = l_fpoints[a];
            Vector32 next_low = l_fpoints[i2];
            Vector32 current_high = l_fpoints[a];
            Vector32 next_high = l_fpoints[i2];
            if(current_low.Z < mid_z)
            {
                current_low -= offset_x;
            }
            else
            {
                current_low -= offset_y;
            }
            if(next_low.Z < mid_z)
            {
                next_low -= offset_x;
            }
            else
            {
                next_low -= offset_y;
            }
            if(next_high.Z < mid_z)
            {
                next_high += offset_x;
            }
            else
            {
                next_high += offset_y;
            }
            if(current_high.Z < mid_z)
            {
                current_high += offset_x;
            }
            else
            {
                current_high += offset_y;
            }
            // Two triangles join the minus-offset and plus-offset copies of each ring edge
            // x1→x2→y1→y2→x1.
            Triangle2 lt = new Triangle2(current_low, next_high, next_low);
            Triangle2 lt2 = new Triangle2(current_low, current_high, next_high);
            l_tris.Add(lt);
            l_tris.Add(lt2);
        }
        // The caps use wx for x1 and x2 and wy for y1 and y2, whatever their Z. The plus-side pair
        // lists its vertices in the opposite order.
        Triangle2 p_p1 = new Triangle2(x1 - offset_x, x2 - offset_x, y1 - offset_y);
        Triangle2 p_p2 = new Triangle2(x1 - offset_x, y1 - offset_y, y2 - offset_y);
        Triangle2 p_p3 = new Triangle2(x1 + offset_x, y1 + offset_y, x2 + offset_x);
        Triangle2 p_p4 = new Triangle2(x1 + offset_x, y2 + offset_y, y1 + offset_y);
        l_tris.Add(p_p1);
        l_tris.Add(p_p2);
        l_tris.Add(p_p3);
        l_tris.Add(p_p4);

        return l_tris;
    }
}
