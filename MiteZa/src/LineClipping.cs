/*
 * Integer helpers for clipping segments to a rectangle. GetOutcode packs a point into bits: 1 for
 * right of MaxX, 4 for left of MinX, 8 for below MinY, 2 for above MaxY. ClipSegment moves a point
 * onto the boundary using those bits. ClipLineToBounds is a parametric clipper that writes up to
 * two points into the caller's arrays and returns their count.
 */
using SkiaSharp;

internal static class LineClipping
{
    public static int GetOutcode(int x, int y, Bounds rect)
    {
        return (x > rect.MaxX ? 1 : 0) | (x < rect.MinX ? 4 : 0) | (y < rect.MinY ? 8 : 0) | (y > rect.MaxY ? 2 : 0);
    }

    public static int GetSideFlags(int x, Bounds bounds)
    {
        // The value is compared with MinY and MaxY, and ClipSegment passes a y coordinate here;
        // bit 2 means above MaxY and bit 8 below MinY, as in GetOutcode.
        return ((x > bounds.MaxY ? 1 : 0) << 1) | ((x < bounds.MinY ? 1 : 0) << 3);
    }

    public static int ClipLineToBounds(int v0x, int v0y, int v1x, int v1y, Bounds viewport, int[] x, int[] y)
    {
        int i = 0, j = 0;
        int count;

        double dx = v1x - v0x, dy = v1y - v0y;

        double t1;

        // Set up a small epsilon value to prevent zero length divisions.
        const double EPSILON = 0.000000000000000000000000000001d;

        count = 0;

        // The replacement delta is signed toward MinX (or MinY) as seen from the start point, and
        // that sign picks the edge pair below.
        if (dx == 0d)
        {
            dx = v0x > viewport.MinX ? -EPSILON : EPSILON;
        }
        if (dy == 0d)
        {
            dy = v0y > viewport.MinY ? -EPSILON : EPSILON;
        }

        double x0, y0, x1, y1;
        // x0 and y0b are the edges the line enters through, and x1 and y1b the edges it leaves
        // through, chosen by direction of travel.
        if (dx > 0d)
        {
            x0 = viewport.MinX;
            x1 = viewport.MaxX;
        }
        else
        {
            x0 = viewport.MaxX;
            x1 = viewport.MinX;
        }
        double y0b, y1b;
        if (dy > 0d)
        {
            y0b = viewport.MinY;
            y1b = viewport.MaxY;
        }
        else
        {
            y0b = viewport.MaxY;
            y1b = viewport.MinY;
        }

        // Example: from (-10,5) to (10,5) in a 0..10 box, dy becomes minus epsilon, so ti is
        // hugely negative, ft = ti, and t1 = tb = 0.5. The code then writes entry point (0,5), and
        // since af = 1 it writes the end point (10,5), returning 2.
        double tb = (x0 - v0x) / dx, ti = (y0b - v0y) / dy, ft;
        if (tb < ti)
        {
            ft = tb;
            t1 = ti;
        }
        else
        {
            ft = ti;
            t1 = tb;
        }

        // If the line reaches its first entry edge only after the segment end, nothing is written
        // and 0 is returned.
        if (ft <= 1d)
        {
            if (0d < ft)
            {
                x[i++] = (int)x0;
                y[j++] = (int)y0b;
                ++count;
            }
            if (t1 <= 1d)
            {
                double ab = (x1 - v0x) / dx, ac = (y1b - v0y) / dy, af = ab < ac ? ab : ac;

                if (t1 > 0.0 || af > 0.0)
                {
                    if (t1 <= af)
                    {
                        if (t1 > 0d)
                        {
                            // The entry point replaces any corner written above, keeping at most two points.
                            i = j = count = 0;
                            if (tb > ti)
                            {
                                x[i++] = (int)x0;
                                y[j++] = (int)(v0y + tb * dy);
                            }
                            else
                            {
                                x[i++] = (int)(v0x + ti * dx);
                                y[j++] = (int)y0b;
                            }
                            ++count;
                        }
                        // An exit before the segment end is placed on the nearer exit edge;
                        // otherwise the segment end itself becomes the last point.
                        if (af < 1d)
                        {
                            if (ab < ac)
                            {
                                x[i++] = (int)x1;
                                y[j++] = (int)(v0y + ab * dy);
                            }
                            else
                            {
                                x[i++] = (int)(v0x + ac * dx);
                                y[j++] = (int)y1b;
                            }
                        }
                        else
                        {
                            x[i++] = v1x;
                            y[j++] = v1y;
                        }
                        ++count;
                    }
                    else
                    {
                        // Entry comes after exit here, so a single corner point is written.
                        if (tb > ti)
                        {
                            x[i++] = (int)x0;
                            y[j++] = (int)y1b;
                        }
                        else
                        {
                            x[i++] = (int)x1;
                            y[j++] = (int)y0b;
                        }
                        ++count;
                    }
                }
            }
        }
        return count;
    }
    
    public static bool ClipSegment(int v0x, int v0y, int v1x, int v1y, Bounds bounds, ref int x, ref int y, int o0)
    {
        // Bits 1 and 4 mean the point lies outside in X. It is slid along the line onto MaxX or
        // MinX, and a vertical segment cannot do this, so false is returned.
        if ((o0 & 5) != 0)
        {
            if (v0x == v1x) return false;

            int xx = ((o0 & 4) != 0) ? bounds.MinX : bounds.MaxX;
            y = (int)((xx - v0x) * (double)(v1y - v0y) / (v1x - v0x) + v0y);
            x = xx;
        }

        /* Recalculate outcode */
        o0 = GetSideFlags(y, bounds);
        // Only the new y is tested, against the Y range; a horizontal segment likewise returns
        // false.
        if ((o0 & 10) != 0)
        {
            if (v0y == v1y) return false;

            int yy = ((o0 & 8) != 0) ? bounds.MinY : bounds.MaxY;
            x = (int)((yy - v0y) * (double)(v1x - v0x) / (v1y - v0y) + v0x);
            y = yy;
        }

        return true;
    }
}
