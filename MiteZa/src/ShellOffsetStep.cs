/*
 * For each layer but the last, grows the non-hole outlines of every polygon group by ruffleAmount
 * and uses Clipper to cut that grown area out of the group's hole polygons. AppendSegments edits
 * the mesh list in place. Polygons built from the difference are appended, and the original holes
 * are removed only when the difference is not empty. A ruffleAmount of zero or below skips the
 * whole step.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ClipperLib;

internal sealed class ShellOffsetStep : SliceStepBase {
    /// <summary>
    /// The 0.05 initializer is always replaced, because the only constructor assigns the argument.
    /// </summary>
    private float ruffleAmount = 0.05f;
    public ShellOffsetStep(float ruffleAmount) : base(ResourceStrings.ResourceString313696732()) {
        this.SetEnabled(true);
        this.IsSelected = false;
        this.ruffleAmount = ruffleAmount;
    }

    public override void AppendSegments(List<Polygon> mesh, int j, List<Layer> outBorder) {
        // When j is the last index of outBorder, the method returns before any grouping or timing.
        if (j == outBorder.Count - 1) {
            return;
        }
        // The float is compared as a double, so 0 and every negative amount both leave the mesh
        // untouched.
        if (this.ruffleAmount <= 0.0) {
            return;
        }
        // Both early returns above come before the timer starts, so skipped layers record no
        // timing.
        Stopwatch stopwatch = this.StartTimer();
        Dictionary<int, List<Polygon>> group = this.GroupByGuid(mesh);
        foreach (KeyValuePair<int, List<Polygon>> vvv in group) {
            // Only groups holding both IsHole polygons and a non-hole are processed; other groups
            // stay unchanged.
            if (vvv.Value.Count(a => a.IsHole) > 0) {
                if (vvv.Value.Count(b => b.IsNotHole()) > 0) {
                    Clipper clipper = new Clipper();
                    List<Polygon> flist = new List<Polygon>();
                    List<List<IntPoint>> paths = new List<List<IntPoint>>();
                    foreach (Polygon item in vvv.Value) {
                        // Holes go in as Clipper subjects and are remembered in flist for later
                        // removal. Non-hole contours are collected first so they can be offset
                        // together before becoming the clip.
                        List<IntPoint> contour = GeometryHelpers.ToClipperPath(item.Vertices);
                        if (item.IsHole) {
                            clipper.AddPath(contour, PolyType.ptSubject, true);
                            flist.Add(item);
                        } else {
                            paths.Add(contour);
                        }
                    }
                    // Only the non-IsHole contours are offset by ruffleAmount and used as the clip,
                    // then subtracted from the IsHole subjects with non-zero fill.
                    List<List<IntPoint>> offsetpath = GeometryHelpers.OffsetPaths(paths, this.ruffleAmount, true);
                    clipper.AddPaths(offsetpath, PolyType.ptClip, true);
                    List<List<IntPoint>> solution = new List<List<IntPoint>>();
                    clipper.Execute(ClipType.ctDifference, solution, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
                    // On an empty difference the original IsHole polygons are kept rather than
                    // removed.
                    if (solution.Count > 0) {
                        // The first non-hole in group order supplies elevation, walk index,
                        // priority, id, parent id and padding for every new polygon. With several
                        // non-holes in a group, the others' attributes are not carried over.
                        Polygon ii = vvv.Value.Where(a => a.IsNotHole()).First();
                        // One new polygon is added per difference path, so a hole split in two by
                        // the grown outline yields two polygons.
                        for (int l = 0; l < solution.Count; l++) {
                            Polygon ux = new Polygon(GeometryHelpers.FromClipperPath(solution[l]), ii.Elevation, ii.WalkIndex, false, ii.Priority, true, ii.Id, ii.GetParentId(), ii.GetPadding());
                            mesh.Add(ux);
                        }
                        // Only the hole polygons are removed; the non-hole outlines stay in mesh
                        // next to the new pieces.
                        foreach (Polygon item2 in flist) {
                            mesh.Remove(item2);
                        }
                    }
                }
            }
        }
        this.StopTimer(stopwatch);
    }
}
