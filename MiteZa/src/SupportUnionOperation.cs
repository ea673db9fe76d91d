/*
 * Merges the outline parts of one layer according to the configured FUnionSupportCurveOperation,
 * using Clipper2 boolean operations on 64-bit paths. ApplyFlip splits the parts into closed
 * non-curve polygons and the rest (open paths or curves) as the mode requires. It then runs
 * ApplyClassic on each list to union overlapping members, and in Clip mode subtracts the curves
 * from the polygons through Clip. Results are written back into the list returned by GetParts, and
 * the run is timed with the base class timer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using FClipper2;
using MiteZa.fsettings;

internal sealed class SupportUnionOperation : BaseStep
{
    private FUnionSupportCurveOperation SupportCurveOperation;
    public SupportUnionOperation(FUnionSupportCurveOperation supportCurveOperation) : base(ResourceStrings.ResourceString313701690())
    {
        this.SupportCurveOperation = supportCurveOperation;
    }

    public override void ApplyFlip(Layer inputData)
    {
        List<Polygon> planeVectors = inputData.GetParts();
        int deep = inputData.LayerNrZeroBased;
        Stopwatch sw = StartTimer();

        // Union mode merges all parts in one pass; the grouping inside ApplyClassic decides which
        // parts are merged together.
        if (SupportCurveOperation == FUnionSupportCurveOperation.Union)
        {
            ApplyClassic(planeVectors, deep);
        }
        else if (this.SupportCurveOperation == FUnionSupportCurveOperation.Clip)
        {

            // The two filters are complementary, so each part lands in exactly one list. Each list
            // is unioned on its own, then the polygons lose the area covered by the curves, and
            // the layer list is rebuilt as polygons followed by curves.
            List<Polygon> curves = planeVectors.Where((imain) =>
            {
                return imain.IsClosed == false || imain.IsCurve;
            }).ToList();

            List<Polygon> polygons = planeVectors.Where((imain) =>
            {
                return imain.IsClosed && imain.IsCurve == false;
            }).ToList();

            ApplyClassic(curves, deep);
            ApplyClassic(polygons, deep);
            Clip(polygons, curves);
            planeVectors.Clear();
            planeVectors.AddRange(polygons);
            planeVectors.AddRange(curves);
        }
        else
        {
            // Any other mode unions the closed polygons with every result forced closed, unions
            // the rest normally, and does no subtraction.
            List<Polygon> real_curves = planeVectors.Where((imain) =>
            {
                return imain.IsClosed && imain.IsCurve == false;
            }).ToList();

            ApplyClassic(real_curves, deep, true);

            List<Polygon> other = planeVectors.Where((imain) =>
            {
                return imain.IsClosed == false || imain.IsCurve;
            }).ToList();

            ApplyClassic(other, deep);
            planeVectors.Clear();
            planeVectors.AddRange(real_curves);
            planeVectors.AddRange(other);
        }

        StopTimer(sw);
    }

    #region Apply [Union Classic]
    /// <summary>
    /// Edits the given list in place. Parts are grouped by Guid on Inkjet machines and by
    /// connectivity otherwise, and only groups with more than one member are unioned.
    /// </summary>
    private void ApplyClassic(List<Polygon> planeVectors, int deep, bool? sign_on_last = false)
    {
        Dictionary<int, List<Polygon>> planeDict = null;
        if (PrintSession.GetCurrentMachine().Type == MachineType.Inkjet)
        {
            planeDict = GroupByGuid(planeVectors);
        }
        else
        {
            planeDict = GroupConnected(planeVectors);
        }
        Clipper64 clipper64;

        List<Polygon> fConnPolygonsList = new List<Polygon>();

        foreach (var planeKey in planeDict)
        {
            // A lone non-curve part stays as it is. A lone curve is collected and removed at the
            // end, so it drops out of the list.
            if (planeKey.Value.Count == 1)
            {
                if (planeKey.Value[0].IsCurve)
                {
                    fConnPolygonsList.Add(planeKey.Value[0]);
                }

                continue;
            }
            if (planeKey.Value.Count > 1)
            {
                clipper64 = new Clipper64();
                clipper64.ZCallback = ZResolver.ResolveZ;

                foreach (Polygon curve in planeKey.Value)
                {
                    // Closed paths are tagged ZUnset and open ones ZSet; ResolveZ assigns Z at new
                    // intersection vertices.
                    clipper64.AddSubject(
                        GeometryHelpers.ToPath64(curve.Vertices, curve.IsClosed ?
                            ZResolver.ZUnset : ZResolver.ZSet));
                }
                Paths64 solution = new Paths64();

                clipper64.Execute(ClipType.Union, FillRule.Positive, solution);

                // The template prefers non-holes, then the larger area. Its elevation, walk index,
                // priority, ids and padding are copied to every result, with IsCurve set to false.
                var first = planeKey.Value.OrderByDescending((d) => d.IsNotHole()).
                                ThenByDescending((d) => d.GetArea()).First();

                if (solution.Count > 0)
                {
                    for (int i = 0; i < solution.Count; i++)
                    {
                        bool closed = false;
                        var ps = GeometryHelpers.FromPath64Orientation(solution[i], ref closed);
                        // Closedness comes from the orientation conversion unless sign_on_last is
                        // true.
                        if (sign_on_last == true)
                        {
                            closed = true;
                        }
                        var fConnPolygons_ = new Polygon(ps,
                            first.Elevation, first.WalkIndex, false, first.Priority, closed, first.Id, first.GetParentId(), first.GetPadding());
                        planeVectors.Add(fConnPolygons_);
                    }
                }
                // remove
                foreach (var curve in planeKey.Value)
                {
                    planeVectors.Remove(curve);
                }

            }
        }

        foreach (Polygon curve in fConnPolygonsList)
        {
            planeVectors.Remove(curve);

        }
    }

    #endregion
    #region private void Clip
    /// <summary>
    /// Subtracts the curves from the polygons. If either list is empty, both stay unchanged. The
    /// curves list is never modified, and the polygons are replaced by the results, all marked
    /// closed and given the attributes of the largest-area polygon.
    /// </summary>
    private void Clip(List<Polygon> polygons, List<Polygon> curves)
    {
        if (polygons.Count == 0 || curves.Count == 0)
        {
            return;
        }
        Clipper64 clipper64 = new Clipper64();
        clipper64.ZCallback = ZResolver.ResolveZ;
        foreach (var pol in polygons)
        {
            clipper64.AddSubject(
                        GeometryHelpers.ToPath64(pol.Vertices, pol.IsClosed ?
                            ZResolver.ZUnset : ZResolver.ZSet));
        }

        foreach (var cu in curves)
        {
            clipper64.AddClip(
                        GeometryHelpers.ToPath64(cu.Vertices, cu.IsClosed ?
                            ZResolver.ZUnset : ZResolver.ZSet));
        }
        Paths64 solution = new Paths64();

        clipper64.Execute(ClipType.Difference, FillRule.Positive, solution);

        var first = polygons.OrderByDescending((d) => d.GetArea()).First();
        polygons.Clear();

        if (solution.Count > 0)
        {
            for (int i = 0; i < solution.Count; i++)
            {
                bool closed = true;
                var ps = GeometryHelpers.FromPath64Orientation(solution[i], ref closed);
                var curve = new Polygon(ps,
                    first.Elevation, first.WalkIndex, first.IsCurve, first.Priority, true, first.Id, first.GetParentId(), first.GetPadding());
                polygons.Add(curve);
            }
        }
    }
    #endregion
}
