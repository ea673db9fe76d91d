/*
 * Runs as a slicing step that trims each layer's polygons to a rectangle when the clipping setting
 * asks for it. ApplyFlip picks the rectangle, which is the machine bounds or, for the dead-zone
 * option, the build box. It shrinks that rectangle in X and Y by the extra offset and passes the
 * layer's part list to SplitModelsAtBoxEdges. That method drops parts that lie wholly outside and
 * keeps parts that lie wholly inside. A part that crosses the border is replaced by its Clipper
 * intersection with the rectangle.
 */
using System.Collections.Generic;
using ClipperLib;

#nullable enable

class SliceClipper : BaseStep
{
  public SliceClipper() : base(nameof(SliceClipper))
  {
  }

  public override void ApplyFlip(Layer layer)
  {

    List<Polygon> dtosInDictionary = layer.GetParts();
    _ = layer.LayerNrZeroBased;

    // Any other clipping option leaves the layer as it is and starts no timer.
    if (PrintSession.GetAppSettings().SliceClipping != MiteZa.fsettings.SliceClippingOption.ClipPartsOnDeadZoneBorder)
    {
      if (PrintSession.GetAppSettings().SliceClipping != MiteZa.fsettings.SliceClippingOption.ClipPartsOnPlatformBorder)
      {
        return;
      }
    }

    var stopwatch = StartTimer();

    BoundingBox3 oneBox = BuildPlatformTools.GetMachineBounds();

    if (PrintSession.GetAppSettings().SliceClipping == MiteZa.fsettings.SliceClippingOption.ClipPartsOnDeadZoneBorder)
    {
      oneBox = BuildPlatformTools.GetBuildBox(null, null);
    }

    float offset = PrintSession.GetAppSettings().SliceClippingExtraOffset;

    // Z is not deflated, because only the XY footprint is used for clipping.
    oneBox.Deflate(offset, offset, 0f);

    SplitModelsAtBoxEdges(dtosInDictionary, oneBox);
    
    StopTimer(stopwatch);
  }

  void SplitModelsAtBoxEdges(List<Polygon> dtosInDictionary, BoundingBox3 strict_box)
  {

    Polygon p1;
    List<List<IntPoint>> solution = new List<List<IntPoint>>();
    List<IntPoint> edges;

    List<Polygon> remove_after_list = new();
    List<Polygon> add_after_list = new();

    foreach (var dto in dtosInDictionary)
    {
      p1 = dto;
      // A part whose extent misses the box on either axis is removed without clipping.
      if (p1.MaxBounds.VectorX < strict_box.GetMin().VectorX ||
          p1.MinBounds.VectorX > strict_box.GetMax().VectorX ||
          p1.MaxBounds.VectorY < strict_box.GetMin().VectorY ||
          p1.MinBounds.VectorY > strict_box.GetMax().VectorY)
      {
        remove_after_list.Add(p1);
        continue;
      }

      // A part that lies fully inside fails both tests and stays unchanged.
      if (p1.MinBounds.VectorX < strict_box.GetMin().VectorX ||
          p1.MinBounds.VectorY < strict_box.GetMin().VectorY ||
          p1.MaxBounds.VectorX > strict_box.GetMax().VectorX ||
          p1.MaxBounds.VectorY > strict_box.GetMax().VectorY)
      {
        solution = new List<List<IntPoint>>();
        var clipper = new Clipper();

        edges = GeometryHelpers.ToClipperPath(p1.Vertices);

        clipper.AddPath(edges, PolyType.ptSubject, true);

        List<IntPoint> edges_in_strict_box = GeometryHelpers.ToClipperPath(strict_box.ProjectedCorners());

        clipper.AddPath(edges_in_strict_box, PolyType.ptClip, true);

        clipper.Execute(ClipType.ctIntersection,
                        solution,
                        PolyFillType.pftNonZero,
                        PolyFillType.pftNonZero
                        );

        // An empty intersection means the outline lies wholly outside the box, so the part is
        // dropped.
        if (solution.Count == 0)
        {
          remove_after_list.Add(p1);
          continue;
        }

        for (int i = 0; i < solution.Count; i++)
        {
          var one_solution = new Polygon(
            GeometryHelpers.FromClipperPath(solution[i]),
            p1.Elevation,
            p1.WalkIndex,
            false,
            p1.Priority,
            p1.IsHole,
            p1.Id,
            p1.GetParentId(),
            p1.GetPadding()
          );

          // Each piece is reversed when the source polygon is clockwise. It also keeps the
          // source's elevation, ids, priority, hole flag and padding.
          if (p1.IsClockwise())
          {
            one_solution.FlipWinding();
          }

          add_after_list.Add(one_solution);
        }
        remove_after_list.Add(p1);
      }
    }

    // Removals and additions wait until the loop ends because the list cannot change while it is
    // being enumerated.
    foreach (var dto in remove_after_list)
    {
      dtosInDictionary.Remove(dto);
    }
    foreach (var dto in add_after_list)
    {
      dtosInDictionary.Add(dto);
    }
  }

}
