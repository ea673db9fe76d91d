/*
 * Computes the area in which a second outline can be placed relative to a first one and stores it
 * as integer polygons in Polygons. The constructor chooses between a rectangle case and a general
 * case from First's Kind, and Compute dispatches on that choice. A general Polygon gets one
 * rectangle from the bounding boxes. A Mesh, or a rectangle pair that is not fully convex, goes
 * through per-triangle edge merging and path intersection. A convex pair gets a single edge-merged
 * outline. On the merging paths ApplyOffset moves Second first, and every result is then shifted
 * by Second's first vertex, the reference point drawn by DrawOverlay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SKColors = SkiaSharp.SKColors;

internal sealed class BinPairMerger
{
    public Polygon2 First;
    public Polygon2 Second;
    public PlacementError Result;
    /// <summary>
    /// Compute sets this at its end on every branch, including branches that only record an error
    /// in Result.
    /// </summary>
    public bool IsComputed = false;
    /// <summary>
    /// True whenever First is not a Rectangle. Compute then dispatches on Polygon or Mesh instead
    /// of testing convexity.
    /// </summary>
    public bool IsGeneralCase;
    public List<LongPoint[]> Polygons = new List<LongPoint[]>();
    public BinPairMerger(Polygon2 rec, Polygon2 don)
    {
        First = rec;
        Second = don;
        if (rec.Kind != PartState.Rectangle)
        {
            IsGeneralCase = true;
        }
    }
    /// <summary>
    /// Calculates available space for binning.
    /// </summary>
    public void Compute()
    {
        if (IsGeneralCase)
        {
            if (First.Kind == PartState.Polygon)
            {
                AddRectangle();
            }
            else if (First.Kind == PartState.Mesh)
            {
                // The Mesh path shifts Second, merges every triangle pair, then drops the largest
                // resulting outline. If nothing remains, for example because the intersection
                // produced a single polygon, there is no room and an error is reported.
                ApplyOffset();
                MergeTriangles();
                KeepLargestPolygon();
                if (Polygons.Count == 0)
                {
                    Result = PlacementError.BinDimensionsToSmall;
                }
            }
            else
            {
                // A general-case kind other than Polygon or Mesh produces no polygons, only this
                // error.
                Result = PlacementError.BinTypeUnknown;
            }
        }
        else
        {
            ApplyOffset();
            // Only when both outlines are convex can one edge merge of the whole outlines be used.
            // Otherwise the outlines are handled triangle by triangle.
            if (First.IsConvex() && Second.IsConvex())
            {
                MergeConvex();
            }
            else
            {
                MergeTriangles();
            }
        }
        IsComputed = true;
    }
    /// <summary>
    /// Moves Second so that its top point lies on the bottom point of First.
    /// </summary>
    public void ApplyOffset()
    {
        // Example: a BottomPoint of (10,0) and a TopPoint of (3,5) give an offset of (7,-5), which
        // puts Second's top point on First's bottom point.
        LongPoint addThis = First.BottomPoint - Second.TopPoint;
        Second.ApplyOffset(ref addThis);
    }
    /// <summary>
    /// Adds the rectangle of free positions when First is a polygon.
    /// </summary>
    public bool AddRectangle()
    {
        LongPoint FRecSize = First.GetSize(),
            FDonSize = Second.GetSize();
        // If Second's bounding box is wider or taller than First's in either axis, it cannot fit,
        // and nothing is added.
        if (FRecSize.X < FDonSize.X ||
            FRecSize.Y < FDonSize.Y)
        {
            Result = PlacementError.BinDimensionsToSmall;
            return false;
        }
        // These are the slack in each axis. For example, a 100x50 First and a 30x20 Second give w
        // = 70 and d = 30.
        long d = FRecSize.Y - FDonSize.Y,
            w = FRecSize.X - FDonSize.X;
        // This is Second's first vertex relative to its own min corner. Adding it to
        // First.MinCorner gives the position of that vertex when the two boxes share a min corner,
        // so the w by d rectangle spans every box-fitting position of that vertex.
        LongPoint mid = Second.FirstPolyPoints[0] - Second.MinCorner;
        LongPoint[] poly = new LongPoint[4];
        poly[0] = First.MinCorner + mid;
        poly[1] = poly[0] + new LongPoint(w, 0L);
        poly[2] = poly[1] + new LongPoint(0L, d);
        poly[3] = poly[2] + new LongPoint(-w, 0L);
        Polygons.Add(poly);
        return true;
    }
    /// <summary>
    /// Removes the polygon with the greatest area and reverses the remaining ones.
    /// </summary>
    public void KeepLargestPolygon()
    {
        int i, j;
        int maxPolyIndex = -1;
        long maxLength = 0;
        // Finds the outline with the largest absolute signed area, so winding direction does not
        // affect the choice.
        for (j = 0; j < Polygons.Count; j++)
        {
            long normalLength = PolygonMath.SignedArea(Polygons[j]);
            // The comparison is strict, so on a tie the first outline wins. If every area is zero,
            // maxPolyIndex stays -1, nothing is dropped and all outlines are reversed.
            if (Math.Abs(normalLength) > maxLength)
            {
                maxLength = Math.Abs(normalLength);
                maxPolyIndex = j;
            }
        }
        List<LongPoint[]> newList = new List<LongPoint[]>();
        for (i = 0; i < Polygons.Count; i++)
        {
            // Every outline except the largest is reversed in place and kept.
            if (maxPolyIndex != i)
            {
                PolygonMath.ReverseVertices(Polygons[i]);
                newList.Add(Polygons[i]);
            }
        }
        Polygons = newList;
    }
    /// <summary>
    /// Binning case: both polygons are convex.
    /// </summary>
    private void MergeConvex()
    {
        SheetNester.BeginStage(ProtocolCommandCode.ConvexMerge);
        // The whole vertex arrays of both outlines are merged in one pass. getPolyHole restores
        // their vertex order afterwards.
        LongPoint[] polyPoints = getPolyHole(First.FirstPolyPoints, Second.FirstPolyPoints);
        // The merged outline is placed relative to Second's first vertex.
        LongPoint knownPoint = Second.FirstPolyPoints[0] - new LongPoint(0L, 0L);
        for (int i = 0; i < polyPoints.Length; i++)
        {
            polyPoints[i] += knownPoint;
        }
        Polygons.Add(polyPoints);
        SheetNester.EndStage(ProtocolCommandCode.ConvexMerge);
    }
    /// <summary>
    /// Uses triangulation to calculate the binning solution.
    /// </summary>
    private void MergeTriangles()
    {
        SheetNester.BeginStage(ProtocolCommandCode.TriangleMerge);
        LongPoint[] recP = new LongPoint[3];
        LongPoint[] donP = new LongPoint[3];
        List<LongPoint[]> posibleHoles = new List<LongPoint[]>();
        // Every triangle of First is paired with every triangle of Second, so the candidate count
        // is the product of the two Segments counts.
        foreach (IntVector3 recTri in First.Segments)
        {
            foreach (IntVector3 donTri in Second.Segments)
            {
                // recP and donP are reused for each pair. This works because getPolyHole returns a
                // new array and puts their vertex order back.
                recP[0] = First.FirstPolyPoints[recTri.X];
                recP[1] = First.FirstPolyPoints[recTri.Y];
                recP[2] = First.FirstPolyPoints[recTri.Z];
                donP[0] = Second.FirstPolyPoints[donTri.X];
                donP[1] = Second.FirstPolyPoints[donTri.Y];
                donP[2] = Second.FirstPolyPoints[donTri.Z];
                LongPoint[] polyPoints = getPolyHole(recP, donP);
                int recI = PolygonMath.FindBottomLeftIndex(recP);
                int donI = PolygonMath.FindTopRightIndex(donP);
                // Each candidate is shifted so that the first triangle's bottom-left vertex,
                // relative to the second triangle's top-right vertex, is anchored at Second's
                // first point.
                LongPoint tran = Second.FirstPolyPoints[0] + recP[recI] - donP[donI];
                for (int i = 0; i < polyPoints.Length; i++)
                {
                    polyPoints[i] += tran;
                }
                posibleHoles.Add(polyPoints);
            }
        }
        SheetNester.EndStage(ProtocolCommandCode.TriangleMerge);
        SheetNester.BeginStage(ProtocolCommandCode.PathIntersection);
        // The list of candidates from all pairs is replaced by the result of IntersectPaths.
        Polygons = PolygonMath.IntersectPaths(posibleHoles);
        SheetNester.EndStage(ProtocolCommandCode.PathIntersection);
    }
    /// <summary>
    /// Builds the polygon of the sorted edges of both polygons.
    /// </summary>
    private LongPoint[] getPolyHole(LongPoint[] recP, LongPoint[] donP)
    {
        int i, j;
        bool recH = false;
        bool donH = false;
        // First's outline is forced counter-clockwise and Second's outline clockwise before the
        // edges are collected. The flags record what to undo.
        if (PolygonMath.IsClockwise(recP))
        {
            PolygonMath.ReverseVertices(recP);
            recH = true;
        }
        if (PolygonMath.IsCounterClockwise(donP))
        {
            PolygonMath.ReverseVertices(donP);
            donH = true;
        }
        // Each outline adds one edge vector per vertex, with the modulo supplying the closing
        // edge, so the capacity is the sum of both vertex counts.
        List<LongPoint> holeSegments = new List<LongPoint>(donP.Length + recP.Length);
        for (i = 0; i < recP.Length; i++)
        {
            int next = (i + 1) % recP.Length;
            LongPoint.DifferenceTo(ref recP[next], ref recP[i], out var size);
            holeSegments.Add(size);
        }
        for (j = 0; j < donP.Length; j++)
        {
            int next = (j + 1) % donP.Length;
            LongPoint.DifferenceTo(ref donP[next], ref donP[j], out var added);
            holeSegments.Add(added);
        }
        // The edge vectors of both outlines are sorted by angle and chained into one outline.
        PolygonMath.SortByAngle(holeSegments);
        LongPoint[] returnPoly = PolygonMath.AccumulateSteps(holeSegments);
        // The inputs are reversed back so that callers passing First.FirstPolyPoints or
        // Second.FirstPolyPoints see their original order.
        if (recH) PolygonMath.ReverseVertices(recP);
        if (donH) PolygonMath.ReverseVertices(donP);
        return returnPoly;
    }
    /// <summary>
    /// Performs the visual indication of the binning solution.
    /// </summary>
    public void DrawOverlay()
    {
        // First is drawn in green and each result polygon in orange, both converted with First's
        // resolution.
        DebugDraw.AddPolygon(PolygonMath.ToFloatPoints(First.FirstPolyPoints, First.Resolution).ToList(), 0.1f, SKColors.Green, 0f, 0f);
        foreach (LongPoint[] binarea in Polygons)
        {
            List<Vector2> points_with_adds = PolygonMath.ToFloatPoints(binarea, First.Resolution).ToList();
            DebugDraw.AddPolygon(points_with_adds, 0.1f, SKColors.Orange, 0f, 0f);
        }
        // Second's first vertex is marked in black, because it is the reference point that the
        // result polygons are shifted by.
        DebugDraw.AddPoint(new Vector32(PolygonMath.ToFloatPoint(Second.FirstPolyPoints[0], (int)Second.Resolution), 0.1f), false, SKColors.Black, 13f, null);
    }
}
