/*
 * Geometry helpers over integer LongPoint coordinates: orientation tests built on one cross
 * product, segment and triangle predicates, polygon area, containment and convexity checks,
 * Douglas–Peucker simplification, a Graham-scan convex hull, conversion to and from scaled float
 * vectors, and wrappers that pass paths to the Clipper library and convert the results back. The
 * orientation predicates reduce to the sign of CrossOf or an equal inline expression, so a
 * positive value means a left, counterclockwise turn in a Y-up frame. ComputeSegmentIntersection
 * fills a ValidationFlags record that HasSelfIntersection relies on, ClassifyPointInPolygon drives
 * TryFindKernelPoint, and ConvexHull shares its sorting state with the nested AngleComparer.
 * Several methods change their array argument in place instead of returning a copy.
 */
using System.Collections.Generic;

internal static class PolygonMath
{

#region static method - CrossOf
        /*
        *Returns the cross product of the segment and the point; it is positive when the point is on the left of the segment.
        */
        public static long CrossOf(ref LongPoint start, ref LongPoint end, ref LongPoint point)
        {
            // The value is the Z component of (end − start) × (point − start), which is twice the
            // triangle's signed area; its magnitude divided by the segment length is the point's
            // distance from the line. Example: start (0,0), end (4,0), point (1,3) gives 4·3 − 1·0
            // = 12. The products are formed in long, so coordinate differences must stay small
            // enough that their products fit.
            long cross = (end.X - start.X) * (point.Y - start.Y) - (point.X - start.X) * (end.Y - start.Y); 
            return cross;         
        }
#endregion

        /// <summary>
        /// Extension method that reverses in place by swapping from both ends toward the middle; an
        /// odd-length array keeps its middle element, and an empty or single-element array is
        /// untouched because left is never less than right.
        /// </summary>
        public static void ReverseVertices(this LongPoint[] points)
        {
            for (int left = 0, right = points.Length - 1; left < right; left++, right--)
            {
                LongPoint point = points[left];
                points[left] = points[right];
                points[right] = point;
            }
        }

#region static method - IsPointNearSegment
        /*
        *Checks whether a point off the segment's line lies within the given distance of the segment, between its ends.
        */
        public static bool IsPointNearSegment(ref LongPoint start, ref LongPoint end, ref LongPoint point, ref double tolerance)
        {
            // Points exactly on the line return false here even when they lie between the ends. A
            // zero-length segment also gives a zero cross, so it returns before the division by
            // its zero length below.
            long cross = CrossOf(ref start, ref end, ref point);
            if (cross == 0)
                return false;

            double length = System.Math.Sqrt((end.X - start.X) * (end.X - start.X) + (end.Y - start.Y) * (end.Y - start.Y));

            // |cross| / length is the perpendicular distance. Example: start (0,0), end (10,0),
            // point (5,2) gives cross 20, length 10 and distance 2, which passes a tolerance of 3.
            if (System.Math.Abs(cross / length) > tolerance)
                return false;

            // A horizontal segment is checked along X, any other along Y, with strict comparisons,
            // so a point whose checked coordinate equals an end's is rejected. In the example, X =
            // 5 lies strictly between 0 and 10, so the result is true.
            if (System.Math.Abs(end.Y - start.Y) == 0)
            {
                return (point.X < start.X && point.X > end.X) || (point.X > start.X && point.X < end.X);
            }
            else
            {
                return (point.Y < start.Y && point.Y > end.Y) || (point.Y > start.Y && point.Y < end.Y);
            }
        }
#endregion

#region static method - SignedArea
        /// <summary>
        /// Shoelace sum over every edge, wrapping the last vertex to the first; the result is twice
        /// the signed area, positive for counterclockwise order. Example: square
        /// (0,0),(2,0),(2,2),(0,2) sums 0 + 4 + 4 + 0 = 8, twice its area of 4. An empty list gives
        /// 0 without evaluating the modulo.
        /// </summary>
        public static long SignedArea(List<LongPoint> points)
        {
            long area = 0;
            for (int index = 0; index < points.Count; index++)
            {
                int next = (index + 1) % points.Count;
                area += points[index].X * points[next].Y - points[next].X * points[index].Y;
            }
            return area;            
        }

        /// <summary>
        /// Array form of the same doubled shoelace sum with the same sign rule; IsCounterClockwise,
        /// IsClockwise and IsAxisAlignedRectangle call this overload.
        /// </summary>
        public static long SignedArea(LongPoint[] points)
        {
            long area = 0;
            for (int index = 0; index < points.Length; index++)
            {
                int next = (index + 1) % points.Length;
                area += points[index].X * points[next].Y - points[next].X * points[index].Y;
            }
            return area;
        }
#endregion

#region static method - IsCounterClockwise_IsClockwise
        /// <summary>
        /// Zero signed area, as with fewer than three vertices or all points on one line, makes
        /// both this test and IsClockwise return false.
        /// </summary>
        public static bool IsCounterClockwise(LongPoint[] points)
        {
            return SignedArea(points) > 0;
        }

        public static bool IsClockwise(LongPoint[] points)
        {
            return SignedArea(points) < 0;
        }
#endregion

#region static method - turns and triangles
        public static bool IsLeftTurn(ref LongPoint first, ref LongPoint second, ref LongPoint third)
        {
            return CrossOf(ref first, ref second, ref third) > 0;
        }

        /// <summary>
        /// Strict test: the point must lie left of all three directed edges, so only a
        /// counterclockwise triangle can contain anything, and a point on an edge or vertex returns
        /// false. A clockwise or degenerate triangle returns false for every point.
        /// </summary>
        public static bool IsInsideTriangle(ref LongPoint point, ref LongPoint vertex1, ref LongPoint vertex2, ref LongPoint vertex3)
        {
            if (!IsLeftTurn(ref vertex1, ref vertex2, ref point))
                return false;
            if (!IsLeftTurn(ref vertex2, ref vertex3, ref point))
                return false;
            if (!IsLeftTurn(ref vertex3, ref vertex1, ref point))
                return false;
            return true;
        }

        /// <summary>
        /// Same edge-by-edge test with zero allowed, so boundary points of a counterclockwise
        /// triangle count as inside.
        /// </summary>
        public static bool IsInsideTriangleInclusive(ref LongPoint point, ref LongPoint vertex1, ref LongPoint vertex2, ref LongPoint vertex3)
        {
            if (!IsLeftOrOn(ref vertex1, ref vertex2, ref point))
                return false;
            if (!IsLeftOrOn(ref vertex2, ref vertex3, ref point))
                return false;
            if (!IsLeftOrOn(ref vertex3, ref vertex1, ref point))
                return false;
            return true;
        }

        /// <summary>
        /// Returns true when the point is inside or on a counterclockwise triangle; edge is then 1
        /// for vertex1→vertex2, 2 for vertex2→vertex3, 3 for vertex3→vertex1, or stays -1 when
        /// strictly inside. On a false return edge is always -1.
        /// </summary>
        public static bool TriangleEdgeHit(ref LongPoint point, ref LongPoint vertex1, ref LongPoint vertex2, ref LongPoint vertex3, out int edge)
        {
            edge = -1;
            bool onFirst;
            if (!IsLeftOrOnAndCollinear(ref vertex1, ref vertex2, ref point, out onFirst))
                return false;
            bool onSecond;
            if (!IsLeftOrOnAndCollinear(ref vertex2, ref vertex3, ref point, out onSecond))
                return false;
            bool onThird;
            bool inside = IsLeftOrOnAndCollinear(ref vertex3, ref vertex1, ref point, out onThird);
            if (!inside)
                return false;
            // At a vertex two edges match and the later assignment wins, so vertex1 reports 3,
            // vertex2 reports 2 and vertex3 reports 3.
            if (onFirst)
                edge = 1;
            if (onSecond)
                edge = 2;
            if (onThird)
                edge = 3;
            return inside;
        }
        
        

        public static bool IsRightTurn(ref LongPoint first, ref LongPoint second, ref LongPoint third)
        {
            return CrossOf(ref first, ref second, ref third) < 0;
        }
        
        public static bool IsLeftOrOn(ref LongPoint first, ref LongPoint second, ref LongPoint third)
        {
            return CrossOf(ref first, ref second, ref third) >= 0;
        }

        public static bool IsLeftOrOnAndCollinear(ref LongPoint first, ref LongPoint second, ref LongPoint third, out bool collinear)
        {
            // Same cross product as CrossOf with the factors of the second product written in the
            // other order; one evaluation yields both the left-or-on answer and the on-line flag.
            long cross = (second.X - first.X) * (third.Y - first.Y) - (second.Y - first.Y) * (third.X - first.X);
            
            collinear = cross == 0;
            return cross >= 0;
        }

#endregion

#region static method - GetTurnDirection
        /// <summary>
        /// Maps the sign of the cross product to Orientation: positive is CounterClockwise, zero
        /// Collinear, negative Clockwise.
        /// </summary>
        public static Orientation GetTurnDirection(ref LongPoint first, ref LongPoint second, ref LongPoint third)
        {
            long cross = (second.X - first.X) * (third.Y - first.Y) - (second.Y - first.Y) * (third.X - first.X);
            if (cross > 0) return Orientation.CounterClockwise;
            if (cross == 0) return Orientation.Collinear;
            return Orientation.Clockwise;
        }
#endregion

#region static method - IsCollinear
         public static bool IsCollinear(ref LongPoint first, ref LongPoint second, ref LongPoint third)
        {
            return CrossOf(ref first, ref second, ref third) == 0;
        }
#endregion

#region static method - segment tests
        /// <summary>
        /// True only when the segments cross at one interior point of both: any endpoint on the
        /// other segment's line returns false first, so touching ends, T-junctions and collinear
        /// overlaps are all excluded.
        /// </summary>
        public static bool DoSegmentsProperlyIntersect(ref LongPoint start1, ref LongPoint end1, ref LongPoint start2, ref LongPoint end2)
        {
            if (IsCollinear(ref start1, ref end1, ref start2))
                return false;
            if (IsCollinear(ref start1, ref end1, ref end2))
                return false;
            if (IsCollinear(ref start2, ref end2, ref start1))
                return false;
            if (IsCollinear(ref start2, ref end2, ref end1))
                return false;

            // With collinear cases gone, each segment's ends must fall on opposite sides of the
            // other's line; ^ binds tighter than &&, so this reads (a ^ b) && (c ^ d).
            return IsLeftTurn(ref start1, ref end1, ref start2) ^ IsLeftTurn(ref start1, ref end1, ref end2)
                && IsLeftTurn(ref start2, ref end2, ref start1) ^ IsLeftTurn(ref start2, ref end2, ref end1);
        }

        /// <summary>
        /// Inclusive, so the ends count as on the segment. Once collinearity holds, X alone fixes
        /// the position along the line, and Y is used only when the segment is vertical.
        /// </summary>
        public static bool IsCollinearPointOnSegment(ref LongPoint start, ref LongPoint end, ref LongPoint point)
        {
            if (!IsCollinear(ref start, ref end, ref point))
                return false;

            if (start.X != end.X)
            {
                return (point.X <= start.X && point.X >= end.X) || (point.X >= start.X && point.X <= end.X);
            }
            else
            {
                return (point.Y <= start.Y && point.Y >= end.Y) || (point.Y >= start.Y && point.Y <= end.Y);
            }
        }

        /// <summary>
        /// Strict counterpart of IsCollinearPointOnSegment: the end points themselves return false.
        /// </summary>
        public static bool IsCollinearPointStrictlyBetween(ref LongPoint start, ref LongPoint end, ref LongPoint point)
        {
            if (!IsCollinear(ref start, ref end, ref point))
                return false;

            if (start.X != end.X)
            {
                return (point.X < start.X && point.X > end.X) || (point.X > start.X && point.X < end.X);
            }
            else
            {
                return (point.Y < start.Y && point.Y > end.Y) || (point.Y > start.Y && point.Y < end.Y);
            }
        }
#endregion

#region static method - IsOnSegmentInclusive_IsOnSegmentExclusive

        /// <summary>
        /// Checks only the coordinate range, along X or along Y for a vertical segment, without
        /// testing collinearity; ComputeSegmentIntersection first requires a zero cross product
        /// before calling it.
        /// </summary>
        public static bool IsOnSegmentInclusive(ref LongPoint start, ref LongPoint end, ref LongPoint point)
        {
            long startX;
            startX = start.X;

            if (startX == end.X)
            {
                return ((point.Y <= start.Y && point.Y >= end.Y) || (point.Y >= start.Y && point.Y <= end.Y));
            }
            else
            {
                return (point.X > start.X && point.X < end.X) || (point.X < start.X && point.X > end.X)
                       || (point.X <= start.X && point.X >= end.X) || (point.X >= start.X && point.X <= end.X);
            }
        }

        
        /// <summary>
        /// Strict counterpart of IsOnSegmentInclusive, likewise without a collinearity test; a
        /// point matching either end's checked coordinate returns false.
        /// </summary>
        public static bool IsOnSegmentExclusive(ref LongPoint start, ref LongPoint end, ref LongPoint point)
        {
            long startX = start.X;
            if (startX == end.X)
            {
                return ((point.Y < start.Y && point.Y > end.Y) || (point.Y > start.Y && point.Y < end.Y));
            }
            else
            {
                return (point.X < start.X && point.X > end.X) || (point.X > start.X && point.X < end.X);
            }
        }




#endregion

#region static method - SegmentsIntersect_ComputeSegmentIntersection

        /// <summary>
        /// Accepts a proper crossing or any endpoint lying on the other segment; that also covers
        /// touching ends and collinear overlaps, since an overlap always places at least one
        /// endpoint on the other segment.
        /// </summary>
        public static bool SegmentsIntersect(ref LongPoint start1, ref LongPoint end1, ref LongPoint start2, ref LongPoint end2)
        {
            if (DoSegmentsProperlyIntersect(ref start1, ref end1, ref start2, ref end2))
                return true;
            if (IsCollinearPointOnSegment(ref start1, ref end1, ref start2))
                return true;
            if (IsCollinearPointOnSegment(ref start1, ref end1, ref end2))
                return true;
            if (IsCollinearPointOnSegment(ref start2, ref end2, ref start1))
                return true;
            if (IsCollinearPointOnSegment(ref start2, ref end2, ref end1))
                return true;
            return false;
        }

        
        /// <summary>
        /// Classifies how two segments meet and returns true when they share a point, recording
        /// details in result: IsVisible for collinear segments, IsActive with mode and state for
        /// any contact, and one flag per touching endpoint, HasNotice for start2, IsBlocked for
        /// end2, HasError for start1 and HasWarning for end1.
        /// </summary>
        public static bool ComputeSegmentIntersection(ref ValidationFlags result, ref LongPoint start1, ref LongPoint end1, ref LongPoint start2, ref LongPoint end2)
        {
            result.Clear();
            long crossStart2 = CrossOf(ref start1, ref end1, ref start2);
            long crossEnd2 = CrossOf(ref start1, ref end1, ref end2);
            // Early exit when both ends of the second segment lie strictly on the same side of the
            // first segment's line; a zero on either end keeps the pair in play.
            if (crossStart2 > 0)
            {
                if (crossEnd2 > 0)
                    return false;
            }

            if (crossStart2 < 0 && crossEnd2 < 0)
                return false;

            // Same rejection with the roles swapped, testing the first segment's ends against the
            // second segment's line.
            long crossStart1 = CrossOf(ref start2, ref end2, ref start1);
            long crossEnd1 = CrossOf(ref start2, ref end2, ref end1);
            if (crossStart1 > 0)
            {
                if (crossEnd1 > 0)
                    return false;
            }

            if (crossStart1 < 0 && crossEnd1 < 0)
                return false;

            // Both ends of the second segment on the first segment's line means the segments are
            // collinear; they may still be disjoint, as with (0,0)-(1,0) and (5,0)-(6,0).
            result.IsVisible = (crossStart2 == 0 && crossEnd2 == 0);
            if (result.IsVisible)
            {
                long deltaX1 = end1.X - start1.X;
                long deltaY1 = end1.Y - start1.Y;
                long deltaX2 = end2.X - start2.X;
                long deltaY2 = end2.Y - start2.Y;
                // For collinear segments of nonzero length the delta signs differ exactly when
                // they run in opposite directions.
                if (System.Math.Sign(deltaX1) != System.Math.Sign(deltaX2)
                   || System.Math.Sign(deltaY1) != System.Math.Sign(deltaY2))
                    result.IsDirty = true;
            }

            if (result.IsVisible)
            {
                // IsReadOnly marks a collinear overlap: an endpoint strictly inside the other
                // segment, or identical segments in either direction. The exclusive range test
                // needs no collinearity check because all four points are already on one line
                // here.
                if (IsOnSegmentExclusive(ref start1, ref end1, ref start2)) result.IsReadOnly = true;
                else
                    if (IsOnSegmentExclusive(ref start1, ref end1, ref end2)) result.IsReadOnly = true;
                else
                {
                    if (IsOnSegmentExclusive(ref start2, ref end2, ref start1)) result.IsReadOnly = true;
                    else
                        if (IsOnSegmentExclusive(ref start2, ref end2, ref end1)) result.IsReadOnly = true;
                    else
                    {
                        if (start1.Equals(end2) && end1.Equals(start2)
                        || start1.Equals(start2) && end1.Equals(end2))
                            result.IsReadOnly = true;
                    }
                }
                
                // Only an overlap sets CollinearOverlap, and the branch below keeps that mode
                // instead of replacing it.
                if(result.IsReadOnly == true)
                {
                    result.mode = ActivationMode.CollinearOverlap;
                }

            }

            // Each endpoint on the other segment sets its own flag and IsActive and stores that
            // point in state; when several match, state keeps the last in the order start2, end2,
            // start1, end1. The cross == 0 guard supplies the collinearity IsOnSegmentInclusive
            // omits.
            if (crossStart2 == 0 && IsOnSegmentInclusive(ref start1, ref end1, ref start2)) { result.HasNotice = true; result.IsActive = true; result.state = start2; }
            if (crossEnd2 == 0 && IsOnSegmentInclusive(ref start1, ref end1, ref end2)) { result.IsBlocked = true; result.IsActive = true; result.state = end2; }
            if (crossStart1 == 0 && IsOnSegmentInclusive(ref start2, ref end2, ref start1)) { result.HasError = true; result.IsActive = true; result.state = start1; }
            if (crossEnd1 == 0 && IsOnSegmentInclusive(ref start2, ref end2, ref end1)) { result.HasWarning = true; result.IsActive = true; result.state = end1; }
            
            
            // Example: (0,0)-(4,0) against (4,0)-(4,3) sets HasNotice for start2 and HasWarning
            // for end1, state (4,0), and mode EndpointTouch because the segments are not
            // collinear.
            if(result.IsActive == true)
            {
                if(result.IsVisible == true)
                {
                    if (result.mode != ActivationMode.CollinearOverlap)
                        result.mode = ActivationMode.CollinearTouch; 
                }
               else
                {
                    result.mode = ActivationMode.EndpointTouch;
                }
                return result.IsActive;
            }

            // A zero cross with no endpoint on the other segment, collinear disjoint pairs
            // included, returns false here. Past this line all four crosses are nonzero and
            // straddle, so the segments are not parallel and Duration is never zero.
            if (crossStart2 == 0 || crossEnd2 == 0 || crossStart1 == 0 || crossEnd1 == 0)
                return result.IsActive;
            
           
            // Start is twice the signed area of triangle (start1, end2, start2) and Duration
            // equals (end2 − start2) × (end1 − start1), so Start / Duration is the crossing's
            // position along the first segment, 0 at start1 and 1 at end1.
            result.Start = start1.X * (end2.Y - start2.Y) + start2.X * (start1.Y - end2.Y) + end2.X * (start2.Y - start1.Y);
            result.End = start1.X * (start2.Y - end1.Y) + end1.X * (start1.Y - start2.Y) + start2.X * (end1.Y - start1.Y);
            result.Duration = start1.X * (end2.Y - start2.Y) + end1.X * (start2.Y - end2.Y) + end2.X * (end1.Y - start1.Y) + start2.X * (start1.Y - end1.Y);

            // Example: (0,0)-(4,0) against (2,-2)-(2,2) gives Start -8 and Duration -16, a
            // fraction of 0.5 and offsets (2,0) added to start1. The long casts truncate toward
            // zero, pulling a fractional offset toward start1 on each axis.
            double denominator = result.Duration;
            long offsetX = (long)(result.Start / denominator * (end1.X - start1.X));
            long offsetY = (long)(result.Start / denominator * (end1.Y - start1.Y));
            result.state = start1 + new LongPoint(offsetX, offsetY);


            // IsEnabled marks a proper crossing; mode stays Crossing unless a snap below changes
            // it.
            result.IsActive = true;
            result.IsEnabled = true;
            result.mode = ActivationMode.Crossing;
            int snapCount = 0;
            // When IsNeighborOf reports the computed point next to an endpoint, state snaps to
            // that endpoint and the same endpoint flag as above is set together with IsSelected.
            // Each later test uses the already snapped state, and a later match overwrites it.
            if (result.state.IsNeighborOf(ref start1))
            {
                result.IsSelected = true;
                result.HasError = true;
                result.state = start1;
                snapCount++;
            }

            

            if (result.state.IsNeighborOf(ref end1))
            {
                result.HasWarning = true;
                result.IsSelected = true;
                result.state = end1;
                snapCount++;
            }

            if (result.state.IsNeighborOf(ref start2))
            {
                result.HasNotice = true;
                result.IsSelected = true;
                result.state = start2;
                snapCount++;
            }

            if (result.state.IsNeighborOf(ref end2))
            {
                result.IsSelected = true;
                result.IsBlocked = true;
                result.state = end2;
                snapCount++;
            }

            // Any snap turns the mode into VertexCrossing; every path that reaches this point
            // returns true.
            if (snapCount > 0)
            {
                result.mode = ActivationMode.VertexCrossing;
            }
            
            return result.IsActive;
        }
        #endregion

        #region static method - ClassifyPointInPolygon

        /// <summary>
        /// Counts edge crossings with the point moved to the origin: upCrossings counts edges
        /// meeting the positive X axis, judged by whether their ends straddle Y &gt; 0, and
        /// downCrossings counts edges meeting the negative X axis, judged by Y &lt; 0. Differing
        /// parities mean OnEdge, otherwise odd means Inside. polygon needs at least one vertex,
        /// since polygon[0] is read first.
        /// </summary>
        public static void ClassifyPointInPolygon(ref Containment result, LongPoint[] polygon, ref LongPoint point)
        {
            result = Containment.Undefined;
            int upCrossings = 0;
            long currentY, previousY;
            int index;
            int downCrossings = 0;
            long currentX = polygon[0].X - point.X;
            currentY = polygon[0].Y - point.Y;
            for (index = 0; index < polygon.Length; index++)
            {
                int next = (index + 1) % polygon.Length;
                long previousX = currentX;
                previousY = currentY;
                currentX = polygon[next].X - point.X;
                currentY = polygon[next].Y - point.Y;

                // Only each edge's earlier vertex is tested, but as the loop visits every edge
                // once, every vertex gets tested; a match returns OnVertex at once.
                if (previousX == 0 && previousY == 0)
                {
                    result = Containment.OnVertex;
                    return;
                }
                // An end lying exactly on Y = 0 counts as neither above nor below, so each flag
                // depends on its own strict comparison.
                bool crossesUp = !(previousY > 0 == currentY > 0);
                bool crossesDown = !(previousY < 0 == currentY < 0);
                
                if (crossesDown || crossesUp)
                {
                    // The sign of the X where the edge meets Y = 0 is the sign of the numerator
                    // previousX·currentY − currentX·previousY times the sign of the denominator
                    // currentY − previousY, so no division is needed.
                    int side = System.Math.Sign(previousX * currentY - currentX * previousY) * System.Math.Sign(currentY - previousY);
                    if (crossesUp && side > 0)
                        upCrossings++;
                    if (crossesDown && side < 0)
                        downCrossings++;
                }
            }
            // Example: square (0,0),(4,0),(4,4),(0,4) with point (2,2) becomes
            // (-2,-2),(2,-2),(2,2),(-2,2); the right edge has side 1 and adds an up crossing, the
            // left edge side -1 and a down crossing, so both counts are odd and the result is
            // Inside.
            if (upCrossings % 2 != downCrossings % 2)
                result = Containment.OnEdge;
            else
                if (upCrossings % 2 == 1)
                result = Containment.Inside;
            else
                result = Containment.Outside;
        }

#endregion

#region static method - HasSelfIntersection
        /// <summary>
        /// Tests every ordered pair of edges, so each pair twice, skipping an edge against itself
        /// and against the neighbors that share a vertex with it. ComputeSegmentIntersection also
        /// reports touching and collinear contact, so any such contact between non-adjacent edges
        /// returns true. Three or fewer vertices leave only adjacent pairs and always give false.
        /// </summary>
        public static bool HasSelfIntersection(LongPoint[] points)
        {
            for (int first = 0; first < points.Length; first++)
            {
                int firstNext = (first + 1) % points.Length;
                for (int second = 0; second < points.Length; second++)
                {
                    int secondNext = (second + 1) % points.Length;
                    if (second != first && firstNext != second && secondNext != first)
                    {
                        // A new flags record per pair; only the boolean result is used.
                        ValidationFlags flags = new ValidationFlags();
                        if (ComputeSegmentIntersection(ref flags, ref points[first], ref points[firstNext], ref points[second], ref points[secondNext]))
                            return true;
                    }

                }
            }
            return false;
        }

#endregion

#region static method - SimplifyList
        /// <summary>
        /// Douglas–Peucker simplification: keeps the points lying farther than tolerance from the
        /// chord between already kept points. Fewer than four points return the same list object,
        /// not a copy; otherwise a new list is built in the original order.
        /// </summary>
        public static List<LongPoint> SimplifyList(List<LongPoint> points, float tolerance)
        {
            if (points.Count < 4)
                return points;
            bool[] keep;
            int last = points.Count - 1;
            keep = new bool[points.Count];
            keep[0] = true;
            keep[last] = true;
            int index;
            List<LongPoint> result;
            // keptCount starts at 2 for the two anchors, grows with each kept point and presizes
            // the result.
            int keptCount = 2;
            // A closed ring that repeats its first point at the end drops that duplicate and
            // anchors on the point before it; otherwise both anchors would coincide and every
            // distance in the range would divide by a zero chord length.
            if (points[0].Equals(points[points.Count - 1]))
            {
                keep[last] = false;
                last--;
                keep[last] = true;
            }
            SimplifyListRange(points, 0, last, tolerance, keep, ref keptCount);
            result = new List<LongPoint>(keptCount);
            for (index = 0; index < keep.Length; index++)
            {
                if (keep[index])
                    result.Add(points[index]);
            }
            return result;
        }

        /// <summary>
        /// Finds the interior point of the range farthest from the chord first–last; if it exceeds
        /// tolerance it is kept and both halves are processed recursively, sharing it as an anchor.
        /// </summary>
        private static void SimplifyListRange(List<LongPoint> points, int first, int last, float tolerance, bool[] keep, ref int keptCount)
        {
            if (points.Count < 2)
                throw new System.ArgumentOutOfRangeException(StringPool.GetString(313718458));
            double i;
            
            double distance = 0;
            double maxDistance = 0;
            int index = 0;

            LongPoint p1 = points[first]; 
            LongPoint p2 = points[last];
            LongPoint p = points[0];
            double lineLength = 0;
            LongPoint v = default(LongPoint);
            for (i = first + 1; i < last; ++i)
            {
                p = points[(int)i];

                v.X = p2.X - p1.X;
                v.Y = p2.Y - p1.Y;

                // lineLength is the squared chord length and area is the absolute cross product,
                // so area² / lineLength is the squared perpendicular distance, compared with
                // tolerance² to avoid a square root. Example: chord (0,0)-(10,0) and point (5,3)
                // give area 30, lineLength 100, distance 9, kept for any tolerance below 3.
                lineLength = v.X * v.X + v.Y * v.Y;
                double area = System.Math.Abs(p1.X * p2.Y + p2.X * p.Y + p.X * p1.Y - p2.X * p1.Y - p.X * p2.Y - p1.X * p.Y);
                distance = area * area / lineLength;
                if (distance > maxDistance)
                {
                    index = (int)i;
                    maxDistance = distance;
                }
            }
            // index stays 0 when no interior point has positive distance, including a range with
            // no interior points; interior indices start at first + 1, so 0 never names a real
            // candidate.
            if (maxDistance > tolerance * tolerance && index != 0)
            {
                keep[index] = true;
                keptCount += 1;
                SimplifyListRange(points, first, index, tolerance, keep, ref keptCount);
                SimplifyListRange(points, index, last, tolerance, keep, ref keptCount);
            }
        }
        #endregion

#region static method - SimplifyArray
        /// <summary>
        /// Array form of SimplifyList with the same rules: fewer than four points return the same
        /// array instance, otherwise keptCount sizes the result exactly and kept points are copied
        /// in order.
        /// </summary>
        public static LongPoint[] SimplifyArray(LongPoint[] points, float tolerance)
        {
            if (points.Length < 4)
                return points;
            bool[] keep;
            int last = points.Length - 1;
            keep = new bool[points.Length];
            keep[0] = true;
            keep[last] = true;
            int index, target;
            LongPoint[] result;
            int keptCount = 2;
            if (points[0].Equals(points[points.Length - 1]))
            {
                keep[last] = false;
                last--;
                keep[last] = true;
            }
            SimplifyArrayRange(points, 0, last, tolerance, keep, ref keptCount);
            result = new LongPoint[keptCount];
            target = 0;
            for (index = 0; index < keep.Length; index++)
            {
                if (keep[index])
                {
                    result[target] = points[index];
                    target++;
                }
            }
            return result;
        }


        /// <summary>
        /// Same recursive farthest-point split as SimplifyListRange, applied to the array and
        /// sharing the keep flags and count with SimplifyArray.
        /// </summary>
        private static void SimplifyArrayRange(LongPoint[] points, int first, int last, float tolerance, bool[] keep, ref int keptCount)
        {
            if (points.Length < 2)
                throw new System.ArgumentOutOfRangeException(StringPool.GetString(313718458));
            double i;
            
            double distance = 0;
            double maxDistance = 0;
            int index = 0;
            LongPoint p1 = points[first];
            LongPoint p2 = points[last];
            LongPoint p = points[0];
            double lineLength = 0;
            LongPoint v = default(LongPoint);
            for (i = first + 1; i < last; ++i)
            {
                p = points[(int)i];

                v.X = p2.X - p1.X;
                v.Y = p2.Y - p1.Y;

                lineLength = v.X * v.X + v.Y * v.Y;

                double area = System.Math.Abs(p1.X * p2.Y + p2.X * p.Y + p.X * p1.Y - p2.X * p1.Y - p.X * p2.Y - p1.X * p.Y);
                distance = area * area / lineLength;
                if (distance > maxDistance)
                {
                    index = (int)i;
                    maxDistance = distance;
                }
            }
            if (maxDistance > tolerance * tolerance && index != 0)
            {
                keep[index] = true;
                keptCount += 1;
                SimplifyArrayRange(points, first, index, tolerance, keep, ref keptCount);
                SimplifyArrayRange(points, index, last, tolerance, keep, ref keptCount);
            }
        }
        #endregion

#region static method - GetBounds_GetBoundsSize
        // Gets the maximum and minimum elements of the array
        public static void GetBounds(LongPoint[] points, out LongPoint min, out LongPoint max)
        {
            // X and Y extremes are tracked independently, so min and max are bounding-box corners
            // that need not be input points. An empty array leaves min at long.MaxValue and max at
            // long.MinValue.
            min.X = long.MaxValue;
            min.Y = long.MaxValue;
            max.X = long.MinValue;
            max.Y = long.MinValue;

            // Both corners get Tag -1 whatever the input tags are.
            max.Tag = -1;
            min.Tag = -1;

            for (int index = 0; index < points.Length; index++)
            {

                min.X = System.Math.Min(min.X, points[index].X);
                min.Y = System.Math.Min(min.Y, points[index].Y);

                max.X = System.Math.Max(max.X, points[index].X);
                max.Y = System.Math.Max(max.Y, points[index].Y);


            }
        }

        /// <summary>
        /// size holds the bounding box's width and height, with Tag -1.
        /// </summary>
        public static void GetBoundsSize(LongPoint[] points, out LongPoint size)
        {
            LongPoint min, max;
            GetBounds(points, out min, out max);
            size.X = max.X - min.X;
            size.Y = max.Y - min.Y;
            size.Tag = -1;
        }
#endregion

#region static method - IsAxisAlignedRectangle
        /// <summary>
        /// Compares the polygon's doubled absolute area with its box area doubled. Example:
        /// (0,0),(3,0),(3,2),(0,2) gives |12| = 3·2·2 and passes, while triangle (0,0),(3,0),(0,2)
        /// gives 6 and fails; a rectangle with extra vertices along its sides keeps the same area
        /// and box and also passes.
        /// </summary>
        public static bool IsAxisAlignedRectangle(LongPoint[] points)
        {
            LongPoint size = default(LongPoint);
            long area = SignedArea(points);
            LongPoint[] vertices = points;
            GetBoundsSize(vertices, out size);
            return System.Math.Abs(area) == size.X * size.Y * 2;
        }
#endregion

#region  static method - IsConvex
        /// <summary>
        /// Checks every consecutive vertex triple, wrapping around, and requires all nonzero
        /// results of LongPoint.Orientation to share the sign of the first nonzero one; zero
        /// results are skipped, and empty input returns true.
        /// </summary>
        public static bool IsConvex(LongPoint[] points)
        {
            int index, count;
            long turn;
            bool isPositive;
            bool? firstPositive = null;
            for (count = points.Length, index = 0; index < count; index++)
            {
                turn = LongPoint.Orientation(ref points[index], ref points[(index + 1) % count], ref points[(index + 2) % count]);
                if (turn != 0)
                {
                    if (firstPositive == null)
                        firstPositive = (turn > 0);
                    else
                    {
                        isPositive = turn > 0;
                        if (firstPositive != isPositive)
                            return false;
                    }
                }
            }
            return true;
        }
#endregion

#region static method - RotateVertices
         /// <summary>
         /// Rotates each point in place about the origin, counterclockwise for positive degrees in
         /// a Y-up frame; zero returns at once. Example: 90° sends (1,0) to (0,1), the tiny cosine
         /// term truncating to 0.
         /// </summary>
         public static void RotateVertices(LongPoint[] points, double degrees)
        {
            if (degrees == 0)
                return;

            double cosine, sine;
            double rad = System.Math.PI * degrees / 180;
            cosine = System.Math.Cos(rad);
            sine = System.Math.Sin(rad);
            for (int index = 0; index < points.Length; index++)
            {
                long x, y;
                x = points[index].X;
                y = points[index].Y;
                // Both new coordinates are computed from the saved x and y, so Y does not read the
                // X just written; the long casts truncate toward zero instead of rounding.
                points[index].X = (long)(cosine * x - y * sine);

                points[index].Y = (long)(sine * x + y * cosine);
            }
        }
        #endregion

#region static method - OffsetAll
 /// <summary>
 /// Passes each array slot by ref to LongPoint.AddTo with the same offset, so whatever AddTo
 /// changes lands in the caller's array rather than a copy.
 /// </summary>
 public static void OffsetAll(LongPoint[] points, ref LongPoint offset)
        {
            for (int index = 0; index < points.Length; index++)
            {
                LongPoint.AddTo(ref points[index], ref offset);
            }
        }
        #endregion

#region static method - ConvexHull
         /// <summary>
         /// Graham scan: takes the lowest point, rightmost among ties, as pivot, sorts the other
         /// distinct points by angle around it with AngleComparer, drops the nearer of points at
         /// the same angle, then sweeps, popping the last hull point whenever the next candidate
         /// turns right. Three or fewer points return the same array, neither deduplicated nor
         /// reordered.
         /// </summary>
         public static LongPoint[] ConvexHull(LongPoint[] points)
        {
            List<LongPoint> hull, candidates;
            if (points.Length <= 3)
                return points;
            AngleComparer comparer = new AngleComparer();
            comparer.PointsToRemove = new List<LongPoint>();
            // Duplicates are removed before sorting, then the pivot itself is taken out of the
            // candidates so it is not sorted by angle around itself.
            candidates = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Distinct(points));
            comparer.Pivot = candidates[FindBottomRightIndex(candidates.ToArray())];
            candidates.Remove(comparer.Pivot);
            comparer.DeltaX = 0;
            comparer.DeltaY = 0;
            // Sorting fills PointsToRemove as a side effect; the removals come after the sort so
            // the list is not altered while it is being sorted.
            candidates.Sort(comparer.Compare);
            // Remove deletes the first equal element and does nothing if it is already gone, so
            // repeated entries in PointsToRemove have no further effect.
            foreach (LongPoint removed in comparer.PointsToRemove)
            {
                candidates.Remove(removed);
            }
            hull = new List<LongPoint>();
            hull.Add(comparer.Pivot);
            hull.Add(candidates[0]);
            candidates.RemoveAt(0);
            for (int index = 0; index < candidates.Count; index++)
            {
                // Cross product of (top − second) and (candidate − second) over the last two hull
                // points: negative is a right turn, so the top is popped and index drops by one to
                // retry the same candidate; a zero cross keeps collinear candidates.
                if ((hull[hull.Count - 1].X - hull[hull.Count - 2].X) * (candidates[index].Y - hull[hull.Count - 2].Y) -
                    (candidates[index].X - hull[hull.Count - 2].X) * (hull[hull.Count - 1].Y - hull[hull.Count - 2].Y) < 0)
                {
                    hull.RemoveAt(hull.Count - 1);
                    index--;
                }
                else
                {
                    hull.Add(candidates[index]);
                }
            }
            return hull.ToArray();
        }

        /// <summary>
        /// Lowest Y wins and ties go to the larger X; an empty array returns -1.
        /// </summary>
        public static int FindBottomRightIndex(LongPoint[] points)
        {
            LongPoint best = new LongPoint(long.MaxValue, long.MaxValue);
            int found = -1;
            for (int index = 0; index < points.Length; index++)
            {
                if (points[index].Y < best.Y || (points[index].Y == best.Y && points[index].X > best.X))
                {
                    found = index;
                    best = points[index];
                }
            }
            return found;
        }

        /// <summary>
        /// Lowest Y wins and ties go to the smaller X; an empty array returns -1.
        /// </summary>
        public static int FindBottomLeftIndex(LongPoint[] points)
        {
            LongPoint best = new LongPoint(long.MaxValue, long.MaxValue);
            int found = -1;
            for (int index = 0; index < points.Length; index++)
            {
                if (points[index].Y < best.Y || (points[index].Y == best.Y && points[index].X < best.X))
                {
                    found = index;
                    best = points[index];
                }
            }
            return found;
        }

        /// <summary>
        /// Highest Y wins and ties go to the larger X; an empty array returns -1.
        /// </summary>
        public static int FindTopRightIndex(LongPoint[] points)
        {
            LongPoint best = new LongPoint(long.MinValue, long.MinValue);
            int found = -1;
            for (int index = 0; index < points.Length; index++)
            {
                if (points[index].Y > best.Y || (points[index].Y == best.Y && points[index].X > best.X))
                {
                    found = index;
                    best = points[index];
                }
            }
            return found;
        }

        /// <summary>
        /// Largest X wins and ties go to the smaller Y; an empty array returns -1.
        /// </summary>
        public static int FindRightmostLowIndex(LongPoint[] points)
        {
            LongPoint best = new LongPoint(long.MinValue, long.MinValue);
            int found = -1;
            for (int index = 0; index < points.Length; index++)
            {
                if (points[index].X > best.X || (points[index].X == best.X && points[index].Y < best.Y))
                {
                    found = index;
                    best = points[index];
                }
            }
            return found;
        }

        /// <summary>
        /// Quadrants are numbered counterclockwise from 1; the origin and the positive X and Y axes
        /// go to 1, the negative X axis to 2, the negative Y axis to 4. Example: (-3,0) is 2,
        /// (0,-3) is 4, (-1,-1) is 3.
        /// </summary>
        public static int GetQuadrant(ref LongPoint point)
        {
            if (point.X < 0)
                if (point.Y < 0)
                    return 3;
            if (point.X >= 0)
            {
                if (point.Y >= 0)
                    return 1;
                return 4;
            }
            return 2;
        }

        /// <summary>
        /// Sorts in place into a counterclockwise sweep around the origin from the positive X axis:
        /// by quadrant first, then by cross product, so first precedes second when second is
        /// counterclockwise of it. The comparison never returns 0, and points at equal angles
        /// compare as greater.
        /// </summary>
        public static void SortByAngle(List<LongPoint> points)
        {
            LongPoint origin = new LongPoint(0, 0);
            points.Sort(delegate (LongPoint first, LongPoint second)
            {
                int firstQuadrant = GetQuadrant(ref first);
                int secondQuadrant = GetQuadrant(ref second);
                if (firstQuadrant < secondQuadrant)
                    return -1;
                if (firstQuadrant > secondQuadrant)
                    return 1;
                long cross = CrossOf(ref origin, ref first, ref second);
                if (cross > 0)
                    return -1;
                return 1;
            });
        }

        /// <summary>
        /// positions[0] keeps the default value and each later slot is the previous position plus
        /// the preceding step, so positions[k] sums steps 0 through k−1 and the last step is never
        /// added. The result has one entry per step; an empty list gives an empty array.
        /// </summary>
        public static LongPoint[] AccumulateSteps(List<LongPoint> steps)
        {
            LongPoint[] positions = new LongPoint[steps.Count];
            for (int index = 0; index < steps.Count - 1; index++)
            {
                positions[index + 1] =
            positions[index] + steps[index];
            }
            return positions;
        }
        #endregion

#region static method - FromFloatPoints
        /// <summary>
        /// Scales each vector into integer coordinates and rounds through decimal with halves away
        /// from zero: 0.125 at scale 100 is 12.5 and becomes 13, and -12.5 becomes -13. With
        /// assignTags each Tag is its index plus tagOffset; otherwise Tag keeps its default.
        /// </summary>
        public static LongPoint[] FromFloatPoints(Vector2[] vectors, long scale, bool assignTags, int tagOffset)
        {
            LongPoint[] points = new LongPoint[vectors.Length];
            for (int index = 0; index < vectors.Length; index++)
            {
                points[index].X = (long)System.Math.Round((decimal)(vectors[index].VectorX * scale), System.MidpointRounding.AwayFromZero);
                points[index].Y = (long)System.Math.Round((decimal)(vectors[index].VectorY * scale), System.MidpointRounding.AwayFromZero);
                if (assignTags)
                    points[index].Tag = index + tagOffset;
            }
            return points;
        }
        #endregion

#region static method - ToFloatPoint_ToFloatPoints

        /// <summary>
        /// Each coordinate is converted to float before dividing by scale; this overload takes an
        /// int scale, ToFloatPoints a long one.
        /// </summary>
        public static Vector2 ToFloatPoint(LongPoint point, int scale)
        {
            return new Vector2((float)point.X / scale, (float)point.Y / scale);
        }

        public static Vector2[] ToFloatPoints(LongPoint[] points, long scale)
        {
            Vector2[] vectors = new Vector2[points.Length];
            for (int index = 0; index < points.Length; index++)
            {
                vectors[index].VectorX = (float)points[index].X / scale;
                vectors[index].VectorY = (float)points[index].Y / scale;
            }
            return vectors;
        }
        #endregion

#region static method - clipping
         /// <summary>
         /// Adds subjects and clips to Clipper as closed paths and runs a difference with nonzero
         /// fill for both, so the result covers the subjects' area minus the clips'; each output
         /// path comes back as a LongPoint array with default Tags.
         /// </summary>
         public static List<LongPoint[]> UnionPaths(List<LongPoint[]> subjects, List<LongPoint[]> clips)
        {
            ClipperLib.Clipper clipper = new ClipperLib.Clipper(0);
            foreach (LongPoint[] subject in subjects)
                clipper.AddPath(ToClipperPath(subject), ClipperLib.PolyType.ptSubject, true);
            foreach (LongPoint[] clip in clips)
                clipper.AddPath(ToClipperPath(clip), ClipperLib.PolyType.ptClip, true);
            List<List<ClipperLib.IntPoint>> solution = new List<List<ClipperLib.IntPoint>>();
            clipper.Execute(ClipperLib.ClipType.ctDifference, solution, ClipperLib.PolyFillType.pftNonZero, ClipperLib.PolyFillType.pftNonZero);
            List<LongPoint[]> result = new List<LongPoint[]>();
            foreach (List<ClipperLib.IntPoint> path in solution)
                result.Add(FromClipperPath(path));
            return result;
        }

        /// <summary>
        /// Adds every path as a closed subject and runs a union with nonzero fill, merging overlaps
        /// into one array per output path.
        /// </summary>
        public static List<LongPoint[]> IntersectPaths(List<LongPoint[]> paths)
        {
            ClipperLib.Clipper clipper = new ClipperLib.Clipper(0);
            foreach (LongPoint[] path in paths)
                clipper.AddPath(ToClipperPath(path), ClipperLib.PolyType.ptSubject, true);
            List<List<ClipperLib.IntPoint>> solution = new List<List<ClipperLib.IntPoint>>();
            clipper.Execute(ClipperLib.ClipType.ctUnion, solution, ClipperLib.PolyFillType.pftNonZero, ClipperLib.PolyFillType.pftNonZero);
            List<LongPoint[]> result = new List<LongPoint[]>();
            foreach (List<ClipperLib.IntPoint> path in solution)
                result.Add(FromClipperPath(path));
            return result;
        }

        /// <summary>
        /// Hands both converted paths to Clipper's MinkowskiDiff and converts each returned path
        /// back.
        /// </summary>
        public static List<LongPoint[]> MinkowskiDifference(LongPoint[] pattern, LongPoint[] path)
        {
            List<List<ClipperLib.IntPoint>> solution = ClipperLib.Clipper.MinkowskiDiff(ToClipperPath(pattern), ToClipperPath(path));
            List<LongPoint[]> result = new List<LongPoint[]>();
            foreach (List<ClipperLib.IntPoint> part in solution)
                result.Add(FromClipperPath(part));
            return result;
        }
#endregion

#region static method - OffsetPaths
         /// <summary>
         /// Offsets closed polygons with mitered corners; ClipperOffset gets a miter limit of 2 and
         /// an arc tolerance of 0.25, and delta is multiplied by scale, so it is given in the units
         /// that scale maps to integer coordinates.
         /// </summary>
         public static List<LongPoint[]> OffsetPaths(List<LongPoint[]> paths, double delta, long scale)
        {
            ClipperLib.JoinType joinType = ClipperLib.JoinType.jtMiter;
            ClipperLib.ClipperOffset offset = new ClipperLib.ClipperOffset(2, 0.25);
            foreach (LongPoint[] path in paths)
                offset.AddPath(ToClipperPath(path), joinType, ClipperLib.EndType.etClosedPolygon);
            List<List<ClipperLib.IntPoint>> solution = new List<List<ClipperLib.IntPoint>>();
            offset.Execute(ref solution, delta * scale);
            List<LongPoint[]> result = new List<LongPoint[]>();
            foreach (List<ClipperLib.IntPoint> part in solution)
                result.Add(FromClipperPath(part));
            return result;
        }
        #endregion

#region static method - ToClipperPath_FromClipperPath
        /// <summary>
        /// Copies only X and Y, so Tag never reaches Clipper; the list is presized to the point
        /// count.
        /// </summary>
        public static List<ClipperLib.IntPoint> ToClipperPath(LongPoint[] points)
        {
            List<ClipperLib.IntPoint> path = new List<ClipperLib.IntPoint>(points.Length);
            for (int index = 0; index < points.Length; index++) {
                path.Add(new ClipperLib.IntPoint(points[index].X, points[index].Y));
            }
            return path;
        }

        /// <summary>
        /// Returned points carry only X and Y; Tag and any other fields stay at their defaults.
        /// </summary>
        public static LongPoint[] FromClipperPath(List<ClipperLib.IntPoint> path)
        {
            LongPoint[] points = new LongPoint[path.Count];
            for (int index = 0; index < path.Count; index++)
            {
                points[index].X = path[index].X;
                points[index].Y = path[index].Y;
            }
            return points;
        }
#endregion

#region static method - ShiftLeft
        /// <summary>
        /// Rotates the array one slot left: each X and Y moves one position toward the front and
        /// the former first element fills the last slot. At least one element is required, since
        /// points[0] is read first.
        /// </summary>
        public static void ShiftLeft(LongPoint[] points)
        {
            LongPoint first = points[0];
            for (int index = 0; index < points.Length - 1; index++)
            {
                points[index].X = points[index + 1].X;
                points[index].Y = points[index + 1].Y;
            }
            points[points.Length - 1] = first;
        }
#endregion

#region static method - TryFindKernelPoint
        /// <summary>
        /// Looks for a point strictly inside the polygon by stepping off each edge's midpoint and
        /// stopping at the first candidate ClassifyPointInPolygon calls Inside. A polygon that is
        /// not counterclockwise, zero area included, is reversed in place and restored before
        /// returning, so the caller's array is modified during the call. If nothing is found, false
        /// is returned and, for a nonempty polygon, point holds the last candidate.
        /// </summary>
        public static bool TryFindKernelPoint(LongPoint[] polygon, out LongPoint point)
        {
            bool found = false;
            bool reversed;
            point = new LongPoint(0, 0);
            long step;
            Containment containment;
            LongPoint edge;
            LongPoint normal = new LongPoint(0, 0);

            reversed = false;
            if (!IsCounterClockwise(polygon))
            {
                reversed = true;
                ReverseVertices(polygon);
            }
            containment = Containment.Undefined;
            for (int index = 0; index < polygon.Length; index++)
            {
                int next = (index + 1) % polygon.Length;
                LongPoint.DifferenceTo(ref polygon[next], ref polygon[index], out edge);
                // Integer division truncates toward zero, so an odd coordinate sum puts the
                // midpoint half a unit toward zero.
                LongPoint midpoint = new LongPoint((polygon[next].X + polygon[index].X) / 2, (polygon[next].Y + polygon[index].Y) / 2);
                step = 2;
                // The step is (-2·sign(edge.Y), 2·sign(edge.X)), the edge direction turned a
                // quarter and reduced to signs, so it is at most 2 units per axis whatever the
                // edge length.
                normal = new LongPoint(-step * System.Math.Sign(edge.Y), step * System.Math.Sign(edge.X));
                LongPoint.SumTo(ref midpoint, ref normal, out point);
                ClassifyPointInPolygon(ref containment, polygon, ref point);
                if (containment == Containment.Inside)
                {
                    found = true;
                    break;
                }
            }
            if (reversed)
            {
                ReverseVertices(polygon);
            }
            return found;
        }
#endregion

    /// <summary>
    /// Comparison for ConvexHull's angular sort around Pivot: a positive cross product puts first
    /// before second, a negative one after. For points at the same angle it records the nearer one,
    /// judged by a smaller absolute X or Y offset from Pivot, in PointsToRemove and orders it
    /// first. Pivot and PointsToRemove must be set before sorting; DeltaX and DeltaY only hold the
    /// last tie's offsets.
    /// </summary>
    private sealed class AngleComparer
    {
        public LongPoint Pivot;
        public long DeltaX;
        public long DeltaY;
        public List<LongPoint> PointsToRemove;

        internal int Compare(LongPoint first, LongPoint second)
        {
            long cross = CrossOf(ref Pivot, ref first, ref second);
            if (cross > 0)
                return -1;
            if (cross < 0)
                return 1;
            // Example: Pivot (0,0), first (2,2), second (1,1) give cross 0, DeltaX 1 and DeltaY 1,
            // so (1,1) is recorded and 1 is returned.
            DeltaX = System.Math.Abs(first.X - Pivot.X) - System.Math.Abs(second.X - Pivot.X);
            DeltaY = System.Math.Abs(first.Y - Pivot.Y) - System.Math.Abs(second.Y - Pivot.Y);
            if (DeltaX < 0 || DeltaY < 0)
            {
                PointsToRemove.Add(first);
                return -1;
            }
            PointsToRemove.Add(second);
            return 1;
        }
    }
}
