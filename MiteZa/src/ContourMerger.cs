using System.Collections.Generic;
using System.Linq;
using ClipperLib;
using MiteZa.objects;

/// <summary>
/// Merges the contours of two adjacent levels using polygon clipping operations.
/// </summary>
/// <remarks>
/// The contours of the next level are closed by an outward and inward offset.
/// The contours of the current level are then subtracted from them. The results
/// are appended to the current level.
/// </remarks>
internal sealed class ContourMerger : SliceStepBase
{
    /// <summary>
    /// Offset distance used to close the contours of the next level.
    /// </summary>
    private float offsetDistance = 0.1f;
    
    /// <summary>
    /// Secondary offset distance.
    /// </summary>
    private float islandOffsetDistance = 0.05f;

    /// <summary>
    /// Tolerance used when simplifying polylines.
    /// </summary>
    private float simplifyTolerance = 0.001f;
    
    /// <summary>
    /// A constructor for the ContourMerger object.
    /// </summary>
    public ContourMerger() : base(ResourceStrings.GetText110())
    {
        SetEnabled(false);
        IsSelected = true;
    }

    /// <summary>
    /// Processes STL data.
    /// </summary>
    /// <param name="models">A list of STL objects.</param>
    public override void PrepareModels(List<StlModel> models)
    {
        foreach (var model in models)
        {
            _ = model;
        }
    }

    /// <summary>
    /// Merges the contours at a specific level with those of the next level.
    /// </summary>
    /// <param name="segments">The contour segments at the current level.</param>
    /// <param name="levelIndex">The zero-based index of the current level.</param>
    /// <param name="layers">The collection of all levels.</param>
    public override void AppendSegments(List<Polygon> segments, int levelIndex, List<Layer> layers)
    {
        // The last level has no next level to merge, so it is left as it is.
        if (levelIndex == layers.Count - 1)
        {
            return;
        }

        var t = StartTimer();
        // Only the parts of the level directly after this one are merged; a level never reaches
        // past its neighbour.
        MergeLevels(segments, levelIndex, layers[levelIndex + 1].GetParts());
        StopTimer(t);
    }

    /// <summary>
    /// Closes the contours of the child level and subtracts the contours of the parent
    /// level from them using ClipperLib's polygon boolean operations. The resulting
    /// contours are appended to the parent level.
    /// </summary>
    /// <param name="contoursParentSegments">Contour segments at the parent level.</param>
    /// <param name="depthIndexParent">Zero-based index of the parent level.</param>
    /// <param name="contourSegments">Contour segments at the child level.</param>
    private void MergeLevels(List<Polygon> contoursParentSegments, int depthIndexParent, List<Polygon> contourSegments)
    {
        // The list is sized for both levels so the two AddRange calls never reallocate; parent
        // contours come first, child contours after.
        List<Polygon> contoursBothSegments = new List<Polygon>(contoursParentSegments.Count + contourSegments.Count);
        contoursBothSegments.AddRange(contoursParentSegments);
        contoursBothSegments.AddRange(contourSegments);
        
        // 1. Group the contours of both levels
        var groupedContours = GroupByGuid(contoursBothSegments);
        
        // Iterate over the groups
        foreach (var group in groupedContours)
        {
            // Verify that the group contains at least one contour of the child level
            if (group.Value.Count(c => c.Priority == depthIndexParent + 1) == 0)
            {
                continue;
            }

            // Parent contours inside this group decide whether a subtraction is needed; with zero
            // of them the closed child contours are used unchanged.
            var islandCount = group.Value.Count(c => c.Priority == depthIndexParent);
            
            var islandsInners = new List<List<IntPoint>>();
            
            // Simplify the contours of the child level and convert them to clipper paths
            foreach (var nextContour in group.Value.Where(c => c.Priority == depthIndexParent + 1))
            {
                // Child vertices are simplified before offsetting so near-duplicate points do not
                // add tiny edges to the offset result.
                var simplified = PolylineTools.SimplifyPolyline(nextContour.Vertices, simplifyTolerance);
                islandsInners.Add(GeometryHelpers.ToClipperPath(simplified));
            }
            
            // Growing by offsetDistance and then shrinking by the same amount closes gaps narrower
            // than about twice that distance while keeping the outline near its original size;
            // with 0.1 a 0.15 gap is bridged.
            islandsInners = GeometryHelpers.OffsetPaths(islandsInners, offsetDistance, true);
            // Paths are normalized to positive orientation before the inward offset so the shrink
            // acts on all of them the same way regardless of winding.
            var islandsOuters = GeometryHelpers.OffsetPaths(GeometryHelpers.NormalizePathsPositive(islandsInners), -offsetDistance, true);
            var unifiedPoints = islandsOuters;

            // If there are contours on the parent level, subtract them
            if (islandCount > 0)
            {
                // A fresh list receives the difference, so islandsOuters stays the unmodified
                // subject set.
                unifiedPoints = new List<List<IntPoint>>();
                var clipper = new Clipper();
                // Closed contours of the child level
                clipper.AddPaths(islandsOuters, PolyType.ptSubject, true);
                
                // Contours of the parent level
                foreach (var nextContour in group.Value.Where(c => c.Priority == depthIndexParent))
                {
                    var contourPoints = GeometryHelpers.ToClipperPath(nextContour.Vertices);
                    clipper.AddPath(contourPoints, PolyType.ptClip, true);
                }
                
                // Non-zero fill on both operands treats overlapping child or parent paths as one
                // solid area instead of cancelling each other.
                clipper.Execute(ClipType.ctDifference, unifiedPoints, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
            }

            // If the result is empty
            if (unifiedPoints.Count <= 0)
            {
                // When the parent contours cover the whole closed child area nothing is left to
                // append.
                continue;
            }
            
            // A group reaching this point always holds a child contour, so First cannot throw
            // here.
            Polygon templateContour = group.Value.First(c => c.Priority == depthIndexParent + 1);
            
            // New contours borrow fields from the first parent contour, so an empty parent list
            // leaves nothing to copy from and the group is skipped.
            if (contoursParentSegments.Count <= 0)
            {
                continue;
            }

            Polygon parentTemplate = contoursParentSegments.First();

            // Create a new contour for each resulting polygon
            for (var polyIndex = 0; polyIndex < unifiedPoints.Count; polyIndex++)
            {
                var unifiedContour = new Polygon(
                    PolylineTools.SimplifyPolyline(GeometryHelpers.FromClipperPath(unifiedPoints[polyIndex]), simplifyTolerance),
                    parentTemplate.Elevation,
                    templateContour.WalkIndex,
                    false,
                    parentTemplate.Priority,
                    true, 
                    templateContour.Id,
                    templateContour.GetParentId(),
                    parentTemplate.GetPadding());
                // New contours are added to the list passed in by the caller, so the current level
                // grows in place; they take the parent priority and are not grouped again in this
                // call because the group list was built before.
                contoursParentSegments.Add(unifiedContour);
            }
        }
    }
}
