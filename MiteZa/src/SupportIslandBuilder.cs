/*
 * Finds the outlines of pixels whose first byte equals a given value and returns them as a
 * containment tree of regions. GetIslands runs four stages in order. BuildEdges applies marching
 * squares to produce directed segments keyed by their start point, TraceContours chains those
 * segments into closed loops, SimplifyContours drops points in the middle of straight runs and
 * optionally flips Y, and BuildRegions nests the polygons by area. All coordinates are grid
 * positions multiplied by scale, so scale 2 puts grid point x 5 at 10, with cell sides at 9 and
 * 11.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed class SupportIslandBuilder
{
    int width;
    int height;
    /// <summary>
    /// Bytes per pixel; only the first byte of each pixel is compared with the value.
    /// </summary>
    int stride;
    byte[] pixels;
    bool flipY;
    /// <summary>
    /// The default of 2 is always replaced by the constructor's pixelScale. Half of it, rounded
    /// down, offsets each cell side from its grid point.
    /// </summary>
    int scale = 2;

    public SupportIslandBuilder(byte[] data, int imageWidth, int imageHeight,
    bool flipVertical = true, int bytesPerPixel = 1, int pixelScale = 2)
    {
        width = imageWidth;
        height = imageHeight;
        stride = bytesPerPixel;
        pixels = data;
        scale = pixelScale;
        flipY = flipVertical;

        // The buffer must hold exactly width × height × bytesPerPixel bytes, for example 100 × 50
        // × 1 = 5000; any other length throws.
        if (((imageWidth * imageHeight) * bytesPerPixel) != data.Length)
        {
            throw new System.Exception(StringPool.GetString(313717204));
        }
    }

    /// <summary>
    /// Byte offset of the first byte of pixel (x, y) in row-major order: with width 10 and stride
    /// 3, pixel (2, 1) starts at (1·10 + 2)·3 = 36.
    /// </summary>
    public int ComputeIndex(int x, int y)
    {
        return ((((y * width) + x) * stride));
    }

    public List<RegionNode> GetIslands(byte value)
    {
        System.Collections.Generic.Dictionary<LongPoint, LongPoint> edges = BuildEdges(value);
        System.Collections.Generic.List<System.Collections.Generic.List<LongPoint>> contours = TraceContours(edges);
        System.Collections.Generic.List<LongPoint[]> polygons = SimplifyContours(contours);
        return BuildRegions(polygons);
    }
    private System.Collections.Generic.Dictionary<LongPoint, LongPoint> BuildEdges(byte value)
    {
        int centerX;
        int centerY;
        System.Collections.Generic.Dictionary<LongPoint, LongPoint> edges = new();
        int y;
        int caseIndex;
        int left;
        int right;
        int top;
        int bottom;
        int x;
        int scanX;
        int scanY;
        int minX = int.MaxValue;
        int maxX = int.MinValue;
        int minY = int.MaxValue;
        int maxY = int.MinValue;

        // This first pass finds the bounding box of matching pixels so the second pass can skip
        // empty margins. If nothing matches, min stays at int.MaxValue and max at int.MinValue, so
        // after the margin step the second loop runs zero times and no edges are produced.
        for (scanX = 0; scanX < width; scanX++)
        {
            for (scanY = 0; scanY < height; scanY++)
            {
                int pixelIndex = ((((scanY * width) + scanX)
                      * stride));

                if ((pixels[pixelIndex] == value))
                {
                    minX = System.Math.Min(scanX, minX);
                    minY = System.Math.Min(scanY, minY);
                    maxX = System.Math.Max(scanX, maxX);
                    maxY = System.Math.Max(scanY, maxY);
                }
            }
        }

        bool previousBottomRight = false;
        bool previousBottomLeft = false;
        // The 2-pixel margin leaves the edge rows and columns of the box free of matches unless
        // clamped to the image border. The upper bounds may equal width or height because the
        // corner grid has one more point than there are pixels on each axis.
        minX = (System.Math.Max((minX - 2), 0));
        maxX = (System.Math.Min((maxX + 2), width));
        minY = (System.Math.Max((minY - 2), 0));
        maxY = (System.Math.Min((maxY + 2), height));

        // Grid point (x, y) sits between four pixels: top-left (x-1, y-1), top-right (x, y-1),
        // bottom-left (x-1, y) and bottom-right (x, y). The loop runs y innermost so the top pair
        // can be taken from the previous iteration's bottom pair instead of being read again.
        for (x = minX; (x <= maxX); x++)
        {
            for (y = minY; (y <= maxY); y++)
            {
                bool topLeft = false;
                bool bottomLeft = false;
                bool topRight = false;
                bool bottomRight = false;

                int index = (((((y * width) + x)
                      * stride)));

                int leftIndex = (index - stride);

                // At x 0 or width, and at y 0 or height, pixels outside the image are left false,
                // which closes outlines that touch the border.
                if ((x == 0))
                {
                    if ((y == 0))
                    {
                        bottomRight = (pixels[index] == value);
                    }
                    else if ((y == height))
                    {
                        topRight = previousBottomRight;
                    }
                    else
                    {
                        topRight = previousBottomRight;
                        bottomRight = (pixels[index] == value);
                    }
                }
                else if ((x == width))
                {
                    // Here index would already point into the next row, so only the left pixel is
                    // read.
                    if ((y == 0))
                    {
                        bottomLeft = (pixels[leftIndex] == value);
                    }
                    else if ((y == height))
                    {
                        topLeft = previousBottomLeft;
                    }
                    else
                    {
                        topLeft = previousBottomLeft;
                        bottomLeft = (pixels[leftIndex] == value);
                    }
                }
                else
                {
                    if ((y == 0))
                    {
                        bottomLeft = (pixels[leftIndex] == value);
                        bottomRight = (pixels[index] == value);

                    }
                    else if ((y == height))
                    {
                        topLeft = previousBottomLeft;
                        topRight = previousBottomRight;
                    }
                    else
                    {
                        topLeft = previousBottomLeft;
                        bottomLeft = (pixels[leftIndex] == value);
                        topRight = previousBottomRight;
                        bottomRight = (pixels[index] == value);
                    }
                }

                // These carry into the next y. At the start of a new column they still hold values
                // from row maxY of the previous column, and the margin makes those false. When
                // minY is 0 the first row does not read them.
                previousBottomRight = bottomRight;
                previousBottomLeft = bottomLeft;
                centerX = (x * scale);
                centerY = (y * scale);
                int half = (scale / 2);
                left = (centerX - half);
                right = (centerX + half);
                top = (centerY - half);
                bottom = (centerY + half);
                // Four-bit case: top-left 8, top-right 4, bottom-right 2, bottom-left 1. With only
                // bottom-right set the case is 2, a segment from the cell's right midpoint to its
                // bottom midpoint. Cases 0 and 15 lie wholly outside or inside and add nothing.
                caseIndex = 0;

                if (topLeft)
                {
                    caseIndex += 8;
                }
                if (topRight)
                {
                    caseIndex += 4;
                }
                if (bottomRight)
                {
                    caseIndex += 2;
                }
                if (bottomLeft)
                {
                    caseIndex += 1;
                }

                switch (caseIndex)
                {
                    case 0:
                    case 15:
                        break;
                    case 1:
                        // Each key is a segment's start point, and Dictionary.Add throws if the
                        // same start point is added twice.
                        edges.Add(new LongPoint(centerX, bottom), new LongPoint(left, centerY));
                        break;
                    case 2:
                        edges.Add(new LongPoint(right, centerY), new LongPoint(centerX, bottom));
                        break;
                    case 3:
                        edges.Add(new LongPoint(right, centerY), new LongPoint(left, centerY));
                        break;
                    case 4:
                        edges.Add(new LongPoint(centerX, top), new LongPoint(right, centerY));
                        break;
                    // Cases 5 and 10 are the diagonal saddles, so each adds two separate segments.
                    case 5:
                        edges.Add(new LongPoint(centerX, top), new LongPoint(left, centerY));
                        edges.Add(new LongPoint(centerX, bottom), new LongPoint(right, centerY));
                        break;
                    case 6:
                        edges.Add(new LongPoint(centerX, top), new LongPoint(centerX, bottom));
                        break;
                    case 7:
                        edges.Add(new LongPoint(centerX, top), new LongPoint(left, centerY));
                        break;
                    case 8:
                        edges.Add(new LongPoint(left, centerY), new LongPoint(centerX, top));
                        break;
                    case 9:
                        edges.Add(new LongPoint(centerX, bottom), new LongPoint(centerX, top));
                        break;
                    case 10:
                        edges.Add(new LongPoint(left, centerY), new LongPoint(centerX, bottom));
                        edges.Add(new LongPoint(right, centerY), new LongPoint(centerX, top));
                        break;
                    case 11:
                        edges.Add(new LongPoint(right, centerY), new LongPoint(centerX, top));
                        break;
                    case 12:
                        edges.Add(new LongPoint(left, centerY), new LongPoint(right, centerY));
                        break;
                    case 13:
                        edges.Add(new LongPoint(centerX, bottom), new LongPoint(right, centerY));
                        break;
                    case 14:
                        edges.Add(new LongPoint(left, centerY), new LongPoint(centerX, bottom));
                        break;
                }
            }
        }

        return edges;
    }

    /// <summary>
    /// Starts each loop from the first remaining segment and follows the dictionary from each end
    /// point to the segment that starts there. It removes segments as it goes, until it returns to
    /// the start.
    /// </summary>
    private System.Collections.Generic.List<System.Collections.Generic.List<LongPoint>> TraceContours(System.Collections.Generic.Dictionary<LongPoint, LongPoint> edges)
    {
        LongPoint current;
        System.Collections.Generic.List<LongPoint> contour;
        bool closed;
        System.Collections.Generic.List<System.Collections.Generic.List<LongPoint>> contours = new();

        while ((edges.Count > 0))
        {
            contour = new System.Collections.Generic.List<LongPoint>();
            closed = false;
            System.Collections.Generic.KeyValuePair<LongPoint, LongPoint> first = edges.ElementAt(0);
            contour.Add(first.Key);
            LongPoint start = first.Key;
            current = first.Value;
            edges.Remove(first.Key);
            LongPoint next = new LongPoint(0, 0);

            while ((closed == false))
            {
                if (edges.TryGetValue(current, out next))
                {
                    edges.Remove(current);
                    contour.Add(current);
                    current = next;

                    // The start point is stored once and not repeated at the end, so each contour
                    // is an implicitly closed ring. SimplifyContours relies on this when it wraps
                    // its indices with modulo.
                    if (current.IsSameAs(ref start))
                    {
                        closed = true;
                    }
                }
            }

            if (closed)
            {
                contours.Add(contour);
            }
        }

        return contours;
    }

    private System.Collections.Generic.List<LongPoint[]> SimplifyContours(System.Collections.Generic.List<System.Collections.Generic.List<LongPoint>> contours)
    {
        System.Collections.Generic.List<LongPoint> contour = default;
        int i;
        int j;
        int count;
        LongPoint[] simplified;
        System.Collections.Generic.List<LongPoint[]> result = new(contours.Count);
        int next;
        int previous;
        long dy1;
        long dx2;
        long dy2;

        foreach (System.Collections.Generic.List<LongPoint> item in contours)
        {
            contour = item;
            bool[] collinear = new bool[contour.Count];
            int collinearCount = 0;

            // A point is dropped when the step into it equals the step out of it. With scale 2, in
            // (4, 3), (2, 3), (0, 3) the middle point has both steps equal to (-2, 0) and goes; a
            // corner, where the steps differ, stays.
            for (i = 0; (i < contour.Count); i++)
            {
                next = ((i + 1)
                        % contour.Count);

                // Adding Count before taking the remainder keeps previous non-negative: for i 0 in
                // a 6-point ring it is 5.
                previous = ((i + contour.Count - 1)
                        % contour.Count);

                long dx1 = (contour[i].X - contour[previous].X);
                dy1 = (contour[i].Y - contour[previous].Y);
                dx2 = (contour[next].X - contour[i].X);
                dy2 = (contour[next].Y - contour[i].Y);

                if (((dx1 == dx2) && (dy1 == dy2)))
                {
                    collinear[i] = true;
                    collinearCount++;
                }
            }

            simplified = new LongPoint[(contour.Count - collinearCount)];
            count = 0;

            for (j = 0; (j < contour.Count); j++)
            {
                if ((collinear[j] == false))
                {
                    // The flip happens after the straightness test, which it does not affect. With
                    // height 100 and scale 2, y 10 becomes 190.
                    if (flipY)
                    {
                        simplified[count].X = contour[j].X;
                        simplified[count].Y = ((height * scale) - contour[j].Y);
                    }
                    else
                    {
                        simplified[count].X = contour[j].X;
                        simplified[count].Y = contour[j].Y;
                    }

                    count++;
                }
            }

            result.Add(simplified);
        }

        return result;
    }

    private System.Collections.Generic.List<RegionNode> BuildRegions(System.Collections.Generic.List<LongPoint[]> polygons)
    {
        LongPoint[] points = default;
        System.Collections.Generic.List<RegionNode> regions = new(polygons.Count);

        foreach (LongPoint[] polygon in polygons)
        {
            points = polygon;
            regions.Add(new RegionNode(points, scale, flipY));
        }

        // Sorting largest area first means a region is processed before any smaller region it may
        // contain. OrderByDescending keeps equal areas in their original order.
        regions = regions.OrderByDescending(node => node.Area).ToList();
        System.Collections.Generic.List<RegionNode> roots = new();
        RegionNode candidate;
        bool inserted;

        while ((regions.Count > 0))
        {
            candidate = regions[0];
            regions.RemoveAt(0);

            inserted = false;

            // A candidate goes to the first root whose ContainsNode accepts it, and becomes a new
            // root otherwise. So if an outer ring accepts its hole, the hole is inserted under it
            // rather than becoming a second root.
            foreach (RegionNode root in roots)
            {
                if (root.ContainsNode(candidate))
                {
                    root.InsertNode(candidate);
                    inserted = true;
                    break;
                }
            }

            if ((inserted == false))
            {
                roots.Add(candidate);
            }
        }

        return roots;
    }
}
