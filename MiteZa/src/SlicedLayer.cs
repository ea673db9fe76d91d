/*
 * Turns one slice of a part into scan output. It offsets the outer contour and holes into nested
 * wall shells, clips against neighbouring layer stacks to find skin and infill regions, fills
 * those with serpentine hatch rows at ±45 degrees, and writes everything to a StreamWriter as
 * formatted move lines. The processing methods hand their results to each other through the
 * fields, each reading what an earlier one stored: GenerateWallShells, ComputeSkinRegions,
 * ComputeInnerSkin, then ComputeInfill and ComputeSkinHatch, and finally WriteLayer. Writing
 * shares state through PrintSession: the last two positions, the current feed, the accumulated
 * time and extrusion, and a Z refresh flag. Output therefore depends on the order of WriteMove
 * calls across layers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ClipperLib;
using SkiaSharp;

internal sealed partial class SlicedLayer
{
    /// <summary>
    /// Closed outline of the slice; also the source of layerBounds and of the first path offset
    /// into wall shells.
    /// </summary>
    private List<Vector64> outerContour;
    /// <summary>
    /// Inner boundaries of the slice; the constructor starts this empty, so holes must be set
    /// through SetHoles before GenerateWallShells for them to be offset.
    /// </summary>
    private List<List<Vector64>> holes;
    private List<List<Vector64>> skinRegions;
    private List<List<Vector64>> infillRegions;
    private List<HatchSegment> infillLines;
    private List<HatchSegment> skinLines;
    /// <summary>
    /// One entry per wall offset: slot 0 holds the paths after the first offset and the last slot
    /// the innermost ones. Skin and infill are built only from that last slot.
    /// </summary>
    private List<List<Vector64>>[] wallShells;
    /// <summary>
    /// Offset amounts applied one after another, parallel to wallShells by index.
    /// </summary>
    private List<float> wallOffsets;
    /// <summary>
    /// Hatch spacing base and corner-arc radius factor; filled from the constructor argument named
    /// overhang.
    /// </summary>
    private float lineWidth;
    /// <summary>
    /// Z value written by WriteMove and used as height by the debug drawing; filled from the
    /// constructor argument named hatching.
    /// </summary>
    private float zHeight;
    /// <summary>
    /// Its parity picks the hatch angle, so consecutive layers cross. It is also passed to the
    /// bounds overlap test.
    /// </summary>
    private int layerIndex;
    private bool isMarked;
    private BoundingBox4 layerBounds;
    private Guid layerId;
    /// <summary>
    /// From no3DReference. When GCodeExporter.SkipSupports is set, a hidden layer writes only its
    /// original contour.
    /// </summary>
    private bool isHidden;

    /// <summary>
    /// Stores the inputs and creates empty region and line lists, so later steps can append or read
    /// without null checks. An empty insetWidths gives a zero-length shell array, which the later
    /// steps cannot handle, because they index the last shell.
    /// </summary>
    public SlicedLayer(List<Vector64> poly, List<float> insetWidths, float overhang, float hatching, int layer, Guid refObject, bool no3DReference)
    {
        SetLayerId(refObject);
        SetOuterContour(poly);
        SetLayerIndex(layer);
        SetHoles(new List<List<Vector64>>());
        SetSkinRegions(new List<List<Vector64>>());
        SetInfillLines(new List<HatchSegment>());
        SetSkinLines(new List<HatchSegment>());
        SetInfillRegions(new List<List<Vector64>>());
        SetIsHidden(no3DReference);
        SetWallOffsets(insetWidths);
        // Sized by the number of offsets. Each slot gets an empty list so that shells skipped when
        // offsetting stops early still read as empty rather than null.
        SetWallShells(new List<List<Vector64>>[insetWidths.Count]);
        for (var i = 0; i < GetWallShells().Length; i++)
            GetWallShells()[i] = new List<List<Vector64>>();
        SetLineWidth(overhang);
        SetZHeight(hatching);
        // Bounds of the outer contour with zero inflation; CollectObjectPaths relies on them
        // through OverlapsLayer.
        SetLayerBounds(GeometryHelpers.ComputeInflatedBounds(poly, 0d));
    } // End of the SlicedLayer constructor

    public List<Vector64> GetOuterContour() { return outerContour; }
    public void SetOuterContour(List<Vector64> value) { outerContour = value; }

    public List<List<Vector64>> GetHoles() { return holes; }
    public void SetHoles(List<List<Vector64>> value) { holes = value; }

    public List<List<Vector64>> GetSkinRegions() { return skinRegions; }
    public void SetSkinRegions(List<List<Vector64>> value) { skinRegions = value; }
    public List<List<Vector64>> GetInfillRegions() { return infillRegions; }
    public void SetInfillRegions(List<List<Vector64>> value) { infillRegions = value; }

    public List<HatchSegment> GetInfillLines() { return infillLines; }
    public void SetInfillLines(List<HatchSegment> value) { infillLines = value; }
    public List<HatchSegment> GetSkinLines() { return skinLines; }
    public void SetSkinLines(List<HatchSegment> value) { skinLines = value; }

    public List<List<Vector64>>[] GetWallShells() { return wallShells; }
    public void SetWallShells(List<List<Vector64>>[] value) { wallShells = value; }

    public List<float> GetWallOffsets() { return wallOffsets; }
    public void SetWallOffsets(List<float> value) { wallOffsets = value; }

    public float GetLineWidth() { return lineWidth; }
    public void SetLineWidth(float value) { lineWidth = value; }
    public float GetZHeight() { return zHeight; }
    public void SetZHeight(float value) { zHeight = value; }
    private int GetLayerIndex() { return layerIndex; }
    private void SetLayerIndex(int value) { layerIndex = value; }
    public bool GetIsMarked() { return isMarked; }
    public void SetIsMarked(bool value) { isMarked = value; }
    public BoundingBox4 GetLayerBounds() { return layerBounds; }
    public void SetLayerBounds(BoundingBox4 value) { layerBounds = value; }
    public Guid GetLayerId() { return layerId; }
    public void SetLayerId(Guid value) { layerId = value; }
    public bool GetIsHidden() { return isHidden; }
    public void SetIsHidden(bool value) { isHidden = value; }


    /// <summary>
    /// Offsets outline and holes together, once per entry of wallOffsets. Each offset starts from
    /// the previous result, so the amounts add up. With offsets 0.05 and 0.1, for example, shell 1
    /// lies 0.15 inside the outline.
    /// </summary>
    public void GenerateWallShells()
    {

        List<List<Vector64>> toClipperList = new List<List<Vector64>>() { GetOuterContour() };
        toClipperList.AddRange(GetHoles());
        List<List<IntPoint>> clipper = GeometryHelpers.ToClipperPaths(toClipperList);

        for (var i = 0; i < GetWallShells().Length; i++)
        {
            // Once an offset leaves no paths, the remaining shells keep their earlier contents,
            // normally the empty lists from the constructor.
            if (clipper.Count == 0)
                break;
            // Slot i is read from wallOffsets, so wallOffsets must hold at least as many entries
            // as wallShells has slots.
            var offset = GetWallOffsets()[i];
            // offset
            clipper = GeometryHelpers.OffsetPaths(clipper, offset, true);

            var temp = GeometryHelpers.FromClipperPaths(clipper);
            GetWallShells()[i] = new List<List<Vector64>>();
            foreach (var item in temp)
            {
                var add = item;
                // Only inner shells are simplified, and only when the profile epsilon is positive.
                // Shell 0 keeps the exact offset geometry.
                if (i > 0 && PrintSession.GetCurrentPrintProfile().CurveReductionEpsilon > 0)
                {
                    add = PolylineTools.SimplifyPolyline(item, PrintSession.GetCurrentPrintProfile().CurveReductionEpsilon);
                }

                GetWallShells()[i].Add(add);
            }
        }

    } // End of the GenerateWallShells function


    /// <summary>
    /// Gathers, as Clipper paths, the outline and holes of every layer in the stack that passes
    /// OverlapsLayer and has a non-empty outline. Outlines and holes go into one flat list, and
    /// their orientation is left as stored.
    /// </summary>
    private List<List<IntPoint>> CollectObjectPaths(LayerStack layer)
    {
        var sameObjectLayers = layer.GetLayers().Where(OverlapsLayer).ToList();
        List<List<IntPoint>> objectPolygons = new List<List<IntPoint>>();

        foreach (var item in sameObjectLayers.Where(stl => stl.GetOuterContour().Count > 0))
        {
            var innerpath = GeometryHelpers.ToClipperPath(item.GetOuterContour());
            objectPolygons.Add(innerpath);

            foreach (var inner in item.GetHoles())
            {
                innerpath = GeometryHelpers.ToClipperPath(inner);
                objectPolygons.Add(innerpath);
            }
        }
        return objectPolygons;
    } // End of the CollectObjectPaths function


    /// <summary>
    /// Appends to the skin regions the union of the innermost shell with the paths of each of the
    /// two stacks. A result is kept only when its summed signed area is positive, so an empty or
    /// net-negative union adds nothing. Repeated calls keep appending.
    /// </summary>
    public void ComputeSkinRegions(LayerStack layer, LayerStack other)
    {
        // No innermost paths means nothing to compare, so the skin stays as it is.
        if (GetWallShells()[GetWallShells().Length - 1].Count == 0)
            return;

        var mergePath = GeometryHelpers.ToClipperPaths(GetWallShells()[GetWallShells().Length - 1]);

        var paths_render_currentlayer = CollectObjectPaths(layer);
        var paths_render_lastlayer = CollectObjectPaths(other);
        var mergeCurrentLayerUnion = GeometryHelpers.UnionPaths(mergePath, paths_render_currentlayer);
        var mergeLastLayerUnion = GeometryHelpers.UnionPaths(mergePath, paths_render_lastlayer);


        // Optimierung: falls der Unterschied 0 ist, überspringen
        var area = GeometryHelpers.SumSignedAreas(mergeLastLayerUnion);
        if (area > 0)
        {
            var smoothOverhang = GeometryHelpers.FromClipperPaths(mergeLastLayerUnion);
            // add to the list
            GetSkinRegions().AddRange(smoothOverhang);
        }

        if (GeometryHelpers.SumSignedAreas(mergeCurrentLayerUnion) > 0)
        {
            var hatching = GeometryHelpers.FromClipperPaths(mergeCurrentLayerUnion);
            GetSkinRegions().AddRange(hatching);
        }
    } // End of the ComputeSkinRegions function


    /// <summary>
    /// Replaces both region lists using the current skin regions and the innermost shell. The
    /// infill regions become shell ∪ normalized skin. The skin regions become the shell united once
    /// more with that result.
    /// </summary>
    public void ComputeInnerSkin()
    {
        // Runs before the early return, but its result is used only when the innermost shell has
        // paths. If it is empty, the method returns and both lists stay unchanged.
        var dumOverhang = GeometryHelpers.NormalizePaths(GeometryHelpers.ToClipperPaths(GetSkinRegions()));


        if (GetWallShells()[GetWallShells().Length - 1].Count == 0)
            return;

        var mergePath = GeometryHelpers.ToClipperPaths(GetWallShells()[GetWallShells().Length - 1]);

        var mergeOverhang = GeometryHelpers.UnionPaths(mergePath, dumOverhang);

        var merge4hatch = GeometryHelpers.UnionPaths(mergePath, mergeOverhang);

        SetInfillRegions(GeometryHelpers.FromClipperPaths(mergeOverhang));
        SetSkinRegions(GeometryHelpers.FromClipperPaths(merge4hatch));

    } // End of the ComputeInnerSkin function


    /// <summary>
    /// With skin present, hatches only the infill regions that ComputeInnerSkin produced; otherwise
    /// it hatches the whole innermost shell. Either way it replaces infillLines, using the
    /// profile's infill percentage.
    /// </summary>
    public void ComputeInfill()
    {
        if (GetSkinRegions().Count > 0)
        {
            // The hatching will be constructed from the remaining non-overhanging layer area
            if (GetWallShells()[GetWallShells().Length - 1].Count == 0 || GetInfillRegions().Count == 0)
                return;
            SetInfillLines(GenerateHatchLines(GetInfillRegions(), PrintSession.GetCurrentPrintProfile().SLAInfillPct));

        }
        else
        {
            // The hatching will be constructed from the total layer area
            if (GetWallShells()[GetWallShells().Length - 1].Count == 0)
                return;
            // The empty-shell check above keeps this branch from hatching an empty area and leaves
            // infillLines unchanged.
            SetInfillLines(GenerateHatchLines(GetWallShells()[GetWallShells().Length - 1], PrintSession.GetCurrentPrintProfile().SLAInfillPct));
        }
    } // End of the ComputeInfill function


    /// <summary>
    /// Hatches the skin regions with the top/bottom percentage and replaces skinLines; nothing
    /// changes when there is no skin.
    /// </summary>
    public void ComputeSkinHatch()
    {
        // The skin will be constructed from all the information where the top/bottom skin are created
        if (GetSkinRegions().Count == 0)
            return;
        SetSkinLines(GenerateHatchLines(GetSkinRegions(), PrintSession.GetCurrentPrintProfile().SLAInfillPctTopBottomSkin));

    } // End of the ComputeSkinHatch function


    /// <summary>
    /// Builds a single chain of HatchSegments for all regions. Drawn segments cover material, and
    /// non-drawn ones are travel links. Each segment's start is the previous one's end, which lets
    /// the writers emit only end points.
    /// </summary>
    public List<HatchSegment> GenerateHatchLines(List<List<Vector64>> overhangs, float percentage)
    {
        // Zeile 1: determine inner- and outer paths
        List<HatchSegment> hatching = new List<HatchSegment>();

        List<List<Vector64>> contours = new List<List<Vector64>>();
        List<List<Vector64>> cutouts = new List<List<Vector64>>();
        foreach (var item in overhangs)
        {
            // Fewer than three points cannot enclose an area and cannot be classified by
            // orientation.
            if (item.Count < 3)
                continue;

            // Orientation decides the role: counter-clockwise paths are filled contours, and the
            // other paths are cutouts.
            if (GeometryHelpers.IsCounterClockwise(item))
                contours.Add(item);
            else
                cutouts.Add(item);
        }

        // Zeile 2: pro inner- und outer path die richtigen Schraffurlinien erzeugen
        foreach (var contour in contours)
        {
            // handle the case where we have got a cut (e.g. inside an round tube) --- so the contour
            // will be cut too
            List<List<Vector64>> temp = new List<List<Vector64>>();
            foreach (var cutout in cutouts)
            {
                // Only cutouts whose first point lies inside this contour can cut it.
                if (GeometryHelpers.ClassifyPointInPolygon(contour, cutout[0]) != 'i')
                    continue;

                // the cutout lies inside this contour; skip it if it belongs to another contour nested in this one
                bool anyInOther = false;
                foreach (var other in contours)
                {
                    // A cutout that also sits inside another contour nested within this one
                    // belongs to that inner contour and is left out here.
                    if (other != contour && GeometryHelpers.ClassifyPointInPolygon(other, cutout[1]) == 'i' && GeometryHelpers.ClassifyPointInPolygon(contour, other[0]) == 'i')
                        anyInOther = true;
                }

                if (anyInOther == false)
                    temp.Add(cutout);
            }

            // Spacing is the line width scaled by 100 / percentage; a width of 0.1 at 20 percent
            // gives 0.5. A percentage of 0 makes the spacing infinite, so steps becomes 0 and no
            // row is emitted.
            double spacing = GetLineWidth() * (100f / percentage);
            double angle = 45d;
            // Even layers use -45 degrees and odd layers +45, so hatches on neighbouring layers
            // cross.
            if (GetLayerIndex() % 2 == 0)
                angle = -45d;

            // Contour and cutouts are transformed with the hatch angle, and every output point is
            // turned back with Rotate by -angle. Rows are therefore traced in the transformed
            // frame.
            List<Vector64> rotated = GeometryHelpers.ScalePoints(contour, angle);
            // Bounds padded by half a spacing. The vector from Left to Top spans the rows, and the
            // normalized vector from Left to Bottom gives the direction used for the overlap
            // shift.
            Margins bounds = GeometryHelpers.ComputeBoundingBox(rotated, 0d, 0.5 * spacing);
            Vector64 across = (bounds.Bottom - bounds.Left).Normalized();
            Vector64 along = bounds.Top - bounds.Left;
            // With a span of 10 and spacing 0.5 this is 20. One extra row list is created below,
            // but only the first steps rows are turned into segments.
            int steps = (int)(along.Length() / spacing);
            // Shifts segment ends along the row direction by the profile's wall overlap. The sign
            // is chosen per end below.
            Vector64 overlap = across * -1d * (double)PrintSession.GetCurrentPrintProfile().SLAWallOverlap;
            // When earlier contours already produced segments, the first segment of this contour
            // is preceded by a non-drawn link from the last segment's GetEnd.
            bool connectToPrevious = hatching.Count > 0;
            double startX = bounds.Left.VectorX;

            List<List<Vector64>> rows = new List<List<Vector64>>();
            for (int i = 0; i < steps + 1; i++)
                rows.Add(new List<Vector64>());

            // Every row list collects the crossing points of the contour and of each kept cutout,
            // starting at startX and stepping by spacing.
            rows = PolylineTools.GenerateContourLines(rotated, startX, spacing, rows);
            foreach (var cutout in temp)
                rows = PolylineTools.GenerateContourLines(GeometryHelpers.ScalePoints(cutout, angle), startX, spacing, rows);

            // Rows alternate direction: even rows run by ascending Y, odd rows by descending Y,
            // which gives a serpentine path without long returns.
            for (int i = 0; i < steps; i++)
            {
                List<Vector64> row = rows[i].OrderBy(stl => stl.VectorY).ToList();

                int d = 1;

                // d flips the overlap sign on reversed rows, so shifts stay consistent with the
                // travel direction.
                if (i % 2 != 0)
                {
                    row = row.OrderByDescending(stl => stl.VectorY).ToList();
                    d = -1;
                }

                if (row.Count > 1)
                {
                    for (int j = 0; j < row.Count - 1; j++)
                    {
                        // Sorted crossings pair up inside/outside: pieces between crossing 0–1,
                        // 2–3 and so on lie in material and are drawn, and those between 1–2 and
                        // 3–4 are gaps kept as non-drawn links. The factor b mirrors the overlap
                        // sign for gaps.
                        bool draw = true;
                        int b = 1;
                        if (j % 2 != 0)
                        {
                            draw = false;
                            b = -1;
                        }
                        // The two ends are shifted in opposite senses along the row, then rotated
                        // back into the layer frame.
                        Vector64 point1 = CoreExtensions.Rotate(row[j] + d * b * overlap, -angle);
                        Vector64 point2 = CoreExtensions.Rotate(row[j + 1] + d * -b * overlap, -angle);

                        if (connectToPrevious)
                        {
                            connectToPrevious = false;
                            HatchSegment connector = new HatchSegment();
                            connector.SetDrawn(false);
                            connector.SetStart(hatching.Last().GetEnd());
                            connector.SetEnd(point1);
                            connector.SetSpacing(spacing);
                            hatching.Add(connector);
                        }

                        // Every row after the very first segment starts with a non-drawn link from
                        // the previous segment's GetEnd to this row's first point.
                        if (j == 0 && hatching.Count > 0)
                        {
                            HatchSegment rowStart = new HatchSegment();
                            rowStart.SetDrawn(false);
                            rowStart.SetStart(hatching.Last().GetEnd());
                            rowStart.SetEnd(point1);
                            rowStart.SetSpacing(spacing);
                            hatching.Add(rowStart);
                        }

                        HatchSegment add = new HatchSegment();
                        add.SetDrawn(draw);
                        add.SetStart(point1);
                        add.SetEnd(point2);
                        add.SetSpacing(spacing);
                        hatching.Add(add);
                    }
                }
            }
        }

        // Zeile 3 return list
        return hatching;
    } // End of the GenerateHatchLines function


    /// <summary>
    /// The original contour is written first. Walls, infill and skin follow unless hidden layers
    /// are being skipped.
    /// </summary>
    public void WriteLayer(StreamWriter instructions)
    {
        WriteOriginalContour(instructions);

        // A hidden layer under SkipSupports still writes its original contour (when that output is
        // on) but nothing else.
        if (GCodeExporter.SkipSupports)
            if (GetIsHidden())
                return;

        WriteWallPaths(instructions);
        WriteInfillLines(instructions);
        WriteSkinLines(instructions);
    } // End of the WriteLayer function


    private void WriteOriginalContour(StreamWriter instructions)
    {
        if (GCodeExporter.OutputOriginalContour == false)
            return;

        if (GetOuterContour() == null || GetOuterContour().Count == 0)
            return;

        // Only the outline gets a comment line; holes are written right after it without one.
        WritePath(instructions, GetOuterContour(), StringPool.GetString(313567280));

        foreach (var item in GetHoles())
        {
            WritePath(instructions, item, null);
        }
    } // End of the WriteOriginalContour function


    /// <summary>
    /// Writes every non-empty wall path once. The first rule1 paths go in list order and later ones
    /// are chosen by nearness to the last start point. Each path is rotated to begin at the chosen
    /// index, and each path is preceded by one of two label lines.
    /// </summary>
    private void WriteWallPaths(StreamWriter instructions)
    {
        List<Vector64> outer = null;
        List<List<Vector64>> perimeters = new List<List<Vector64>>();
        int rule1 = 0;
        int rule2 = 0;
        // rule1 counts the non-empty paths of shell 0 and rule2 the non-empty paths of the inner
        // shells.
        perimeters = CollectWallPaths(out rule1, out rule2);


        int counter = 0;
        Vector64 lastTangential = Vector64.Zero; // remembering the last start point from the last outline path to determine customm start based on distance for the next

        // Reversing puts inner-shell paths first, since CollectWallPaths lists shell 0 first.
        if (GCodeExporter.WallsStartFromInside)
            perimeters.Reverse();

        while (perimeters.Count > 0)
        {
            outer = perimeters.First();
            int index = 0;

            if (GCodeExporter.WallsStartFromInside)
            {
                // In inside-first order the nearest-path search is used for the first rule2 writes
                // and is given rule1; later paths are taken from the front.
                if (counter < rule2)
                    outer = PolylineTools.FindNearestPolyline(lastTangential, perimeters, out index, rule1);

            }
            else if (counter > 0 && counter >= rule1)
            {
                // after that, determine "path" after "requested path" to the nearest point of the last outline
                outer = PolylineTools.FindNearestPolyline(lastTangential, perimeters, out index, 0);
            }

            // Falls back to the first remaining path when the search returns none.
            if (outer == null)
                outer = perimeters.First();

            // Removing the path each round ends the loop after every path has been handled once.
            perimeters.Remove(outer);

            if (outer.Count == 0)
            {
                // Potential error could occur somewhere up the line and end up polygon with 0 points
                // so we skip it, since it would crash the next algorithm
                continue;
            }

            // The chosen start point becomes the reference for choosing and starting the next
            // path.
            lastTangential = outer[index];
            outer = ShiftPathStart(index, outer); //  shift to match up the correct index (so that the next closest point at the next layer is used)

            // Labels are chosen by count: the 313567233 text goes to the first rule1 writes
            // outside-first, and to those after the first rule2 writes inside-first, which matches
            // the number of shell-0 paths.
            string comment = counter < rule1 ? StringPool.GetString(313567233) : StringPool.GetString(313567254);
            if (GCodeExporter.WallsStartFromInside)
                comment = counter >= rule2 ? StringPool.GetString(313567233) : StringPool.GetString(313567254);

            WritePath(instructions, outer, comment);
            counter++;
        }
    } // End of the WriteWallPaths function


    /// <summary>
    /// Flattens all shells, shell 0 first and then inward, skipping empty paths. The count of
    /// non-empty shell-0 paths and the count of the rest come back through the out parameters.
    /// </summary>
    private List<List<Vector64>> CollectWallPaths(out int rule1, out int rule2)
    {
        List<List<Vector64>> returnValue = new List<List<Vector64>>();
        rule1 = 0;

        if (GetWallShells().Length > 0)
            rule1 = GetWallShells()[0].Count(stl => stl.Count > 0);
        for (int pg = 0; pg < GetWallShells().Length; pg++)
        {
            if (GetWallShells()[pg].Count > 0)
            {
                for (int pgpath = 0; pgpath < GetWallShells()[pg].Count; pgpath++)
                {
                    if (GetWallShells()[pg][pgpath].Count > 0)
                    {
                        returnValue.Add(GetWallShells()[pg][pgpath]);
                    } // End of the if statement
                } // End of the pgpath for statement
            } // End of the if statement
        } // End of the pg for statement

        // For two outer paths and five in total, rule2 becomes 3.
        rule2 = returnValue.Count - rule1;
        return returnValue;
    } // End of the CollectWallPaths function


    /// <summary>
    /// Rotates a closed path to begin at index: [A,B,C,D] with index 2 gives [C,D,A,B]. The single
    /// wrap only handles indexes from 0 to Count-1.
    /// </summary>
    private List<Vector64> ShiftPathStart(int index, List<Vector64> path)
    {
        List<Vector64> returnValue = new List<Vector64>(path.Count);

        for (int i = 0; i < path.Count; i++)
        {
            // Indexes past the end wrap once to the front.
            int newIndex = i + index;
            if (newIndex > path.Count - 1)
                newIndex -= path.Count;

            returnValue.Add(path[newIndex]);
        }

        return returnValue;
    } // End of the ShiftPathStart function


    /// <summary>
    /// Segments chain end to start. After one positioning move to the first segment's GetStart, each
    /// segment writes only its GetEnd.
    /// </summary>
    private void WriteInfillLines(StreamWriter instructions)
    {
        if (GCodeExporter.UseInfill == false)
            return;

        if (GetInfillLines() == null)
            return;

        if (GetInfillLines().Count == 0)
            return;

        instructions.WriteLine(StringPool.GetString(313567464));

        for (int i = 0; i < GetInfillLines().Count; i++)
        {
            HatchSegment item = GetInfillLines()[i];

            // The first segment's start is reached with a plain move, because the loop writes only
            // end points.
            if (i == 0)
                WriteMove(instructions, item.GetStart(), false, PrintSession.EstimatedMass);

            // Segments whose IsDrawn() is false are curved only when hatch smoothing is on and a
            // following segment exists. The last one is always written straight.
            if (item.IsDrawn() == true || PrintSession.GetCurrentPrintProfile().SLAHatchSmoothing == false)
                WriteMove(instructions, item.GetEnd(), item.IsDrawn(), PrintSession.EstimatedMass);
            else
            {
                // Smoothing needs the following segment to know where the turn leads.
                if (GetInfillLines().Count > i + 1)
                    WriteSmoothedSegment(instructions, item, GetInfillLines()[i + 1]);
                else
                    WriteMove(instructions, item.GetEnd(), item.IsDrawn(), PrintSession.EstimatedMass);
            }
        }
    } // End of the WriteInfillLines function


    /// <summary>
    /// Same chain walk as WriteInfillLines, over the skin segments with their own header line. It
    /// is also gated by UseInfill.
    /// </summary>
    private void WriteSkinLines(StreamWriter instructions)
    {
        if (GCodeExporter.UseInfill == false)
            return;

        if (GetSkinLines() == null)
            return;

        if (GetSkinLines().Count == 0)
            return;

        instructions.WriteLine(StringPool.GetString(313567449));

        for (int i = 0; i < GetSkinLines().Count; i++)
        {
            HatchSegment item = GetSkinLines()[i];

            if (i == 0)
                WriteMove(instructions, item.GetStart(), false, PrintSession.EstimatedMass);

            if (item.IsDrawn() == true || PrintSession.GetCurrentPrintProfile().SLAHatchSmoothing == false)
                WriteMove(instructions, item.GetEnd(), item.IsDrawn(), PrintSession.EstimatedMass);
            else
            {
                if (GetSkinLines().Count > i + 1)
                    WriteSmoothedSegment(instructions, item, GetSkinLines()[i + 1]);
                else
                    WriteMove(instructions, item.GetEnd(), item.IsDrawn(), PrintSession.EstimatedMass);
            }
        }
    } // End of the WriteSkinLines function


    /// <summary>
    /// One closed contour: the comment line (when given), a plain move to the first point, then
    /// exposed moves (WriteMove's flag set, which also counts the extrusion) along every point and
    /// back to the first. With corner smoothing each corner gets its arc through WriteCornerArc
    /// once the move reaches it.
    /// </summary>
    private void WritePath(StreamWriter instructions, List<Vector64> path, string comment)
    {
        if (path == null || path.Count == 0)
            return;
        if (comment != null)
            instructions.WriteLine(comment);
        int count = path.Count;
        WriteMove(instructions, path[0], false, PrintSession.EstimatedMass);
        // Running i up to count and taking i % count closes the loop back to path[0]. For three
        // points the moves go to p1, p2 and p0, and the corner arcs are placed at p1, p2 and then
        // p0.
        for (int i = 1; i <= count; i++)
        {
            Vector64 point = path[i % count];
            WriteMove(instructions, point, true, PrintSession.EstimatedMass);
            WriteCornerArc(instructions, path[i - 1], point, path[(i + 1) % count]);
        }
    }


    /// <summary>
    /// When corner smoothing is on, adds a loop of plain moves at corner b that leaves past b along
    /// the incoming direction and returns to b. Only corners between 1 and 120 degrees are looped,
    /// so straight or shallow turns write nothing extra.
    /// </summary>
    public void WriteCornerArc(StreamWriter instructions, Vector64 a, Vector64 b, Vector64 c)
    {
        if (PrintSession.GetCurrentPrintProfile().SLACornerSmoothing == false)
            return;

        float angle = default(float);
        Vector64 ba = (a - b).Normalized();
        Vector64 bc = (c - b).Normalized();


        angle = MathUtil.AngleBetween(ba, bc);

        // AngleBetween is in degrees, as the DegToRad conversion below shows. At 1 degree or less,
        // sin(angle/2) nears zero and h would become huge.
        if (angle < 120)
        {
            if (angle > 1)
            {
                // The side of the turn sets the rotation sign, so the loop bends toward the
                // outside of the corner.
                bool within = GeometryHelpers.IsLeftOfEdge(a, b, c);
                float ccw = 1;
                if (within == true)
                    ccw = -1;

                // h is the distance from b to the circle centre along the bisector and L the
                // distance from b to the tangent point. The radius is therefore 2.5 × line width.
                // At 90 degrees, h ≈ 3.54 and L = 2.5 line widths.
                float h = GetLineWidth() * 2.5f / (float)Math.Sin(MathUtil.DegToRad * (angle / 2));
                float L = h * (float)Math.Cos(MathUtil.DegToRad * (angle / 2));
                // Moving from b away from a puts start on the extension of the incoming edge,
                // where the circle touches it.
                Vector64 start = b - (double)L * ba;

                // The sweep is 180 degrees plus the corner angle, cut into pieces of at most 36
                // degrees. At 90 degrees this gives 270 degrees in 8 steps of 33.75.
                float sectionSize = 180f + angle;
                int sectionsCount = (int)(sectionSize / 36) + 1;
                float deltaAngle = sectionSize / sectionsCount;
                // The bisector of the two edge directions points into the corner, so subtracting
                // it places the centre outside.
                Vector64 normal = (ba + bc).Normalized();
                Vector64 center = b - normal * (double)h;

                // Set coordinate reference
                WriteMove(instructions, start, false, PrintSession.EstimatedMass);
                Vector64 normal1 = start - center;

                // Loop to print the arc around the fillet angle
                for (int i = 0; i < sectionsCount; i++)
                {
                    normal1 = CoreExtensions.Rotate(normal1, deltaAngle * ccw);
                    Vector64 point = normal1 + center;
                    WriteMove(instructions, point, false, PrintSession.EstimatedMass);
                }

                // Set angle reference
                WriteMove(instructions, b, false, PrintSession.EstimatedMass);
            }

        }
    } // End of the WriteCornerArc function


    /// <summary>
    /// Replaces a non-drawn link with a half-circle when the link turns back on the last written
    /// move, that is when more than 170 degrees lie between the previous move and the step to the
    /// next segment's end. Otherwise it writes the link straight.
    /// </summary>
    public void WriteSmoothedSegment(StreamWriter instructions, HatchSegment start, HatchSegment end)
    {
        float angle = default(float);
        // AlignmentX is the last point WriteMove wrote and AlignmentY the one before, so this is
        // the direction of the previous move.
        Vector64 edge1 = PrintSession.AlignmentX - PrintSession.AlignmentY;
        Vector64 edge2 = end.GetEnd() - start.GetEnd();

        angle = MathUtil.AngleBetween(edge1, edge2);

        if (angle > 170)
        {
            Vector64 centerToStartAngle = start.GetEnd() - start.GetStart();
            float angletoRotate = MathUtil.AngleBetween(centerToStartAngle, edge1);

            double x = 0;
            // x is the part of the link along the previous move when the link's other leg equals
            // the spacing. A link exactly one spacing long gives x = 0, and the arc then runs
            // straight from the link's start to its end.
            if (centerToStartAngle.LengthSquared() - start.GetSpacing() * start.GetSpacing() > 0.000001)
            {
                x = Math.Sqrt(centerToStartAngle.LengthSquared() - start.GetSpacing() * start.GetSpacing());
            }
            Vector64 p1 = start.GetStart();
            Vector64 p2 = start.GetEnd() + edge1.Normalized() * x;
            bool run = true;

            // Depending on the link's angle to the previous move, the extra length x is taken
            // either before the arc, with a move to p1 first, or after it. In the latter case the
            // arc ends beyond the link end and a final move goes back there.
            if (angletoRotate <= 90)
            {
                p1 = start.GetStart() + edge1.Normalized() * x;
                p2 = start.GetEnd();
                WriteMove(instructions, p1, false, PrintSession.EstimatedMass);
                run = false;
            }

            // The arc turns around the midpoint of p1 and p2 in 5 steps of 36 degrees, a half-turn
            // from p1 to p2. The side test sets the turning sense.
            Vector64 nor = (p2 + p1) / 2d;
            Vector64 newVector = p1 - nor;
            int dir = 1;
            if (GeometryHelpers.IsRightOfEdge(PrintSession.AlignmentY, PrintSession.AlignmentX, start.GetEnd()))
                dir = -1;


            for (int j = 5, i = 0; i < j; i++)
            {
                newVector = CoreExtensions.Rotate(newVector, 180 / j * dir);
                Vector64 temp = newVector + nor;
                WriteMove(instructions, temp, false, PrintSession.EstimatedMass);
            }

            if (run)
            {
                WriteMove(instructions, start.GetEnd(), false, PrintSession.EstimatedMass);
            }
        }
        else
            WriteMove(instructions, start.GetEnd(), start.IsDrawn(), PrintSession.EstimatedMass);

    } // End of the WriteSmoothedSegment function


    /// <summary>
    /// Writes one move line with X and Y relative to the machine origin and updates the shared
    /// PrintSession totals. The Z token is added only to the first move after IsRefreshNeeded is
    /// set, and only when HasZMove is true.
    /// </summary>
    public void WriteMove(StreamWriter instructions, Vector64 vec, bool moveWOLaserActivation, float scanspeed)
    {
        float half = default(float);
        string flag = string.Empty;
        // The refresh flag is cleared only when a Z token was actually written, so without
        // HasZMove it stays set.
        if (PrintSession.IsRefreshNeeded == true)
        {
            if (GCodeExporter.HasZMove == true)
            {
                string add = StringPool.GetString(313610932);

                var hatching_flow = GetZHeight();

                // convert half to string
                half = hatching_flow;
                string stringhalf = half.ToString(GCodeExporter.ZValue);
                string halfFlow = add + stringhalf;

                flag = halfFlow;
                PrintSession.IsRefreshNeeded = false;
            }
        }

        string speedAdd = String.Empty;
        // A feed token, the speed times 60, is added only when the speed changes and HasFeed is
        // true. Without HasFeed the stored speed is never updated.
        if (PrintSession.EstimatedFilament != scanspeed)
        {
            if (GCodeExporter.HasFeed)
            {
                string add = StringPool.GetString(313567430);

                // convert speed to string
                var speed = scanspeed * 60f;
                speedAdd = add + speed.ToString(GCodeExporter.FeedValue);

                PrintSession.EstimatedFilament = scanspeed;

            }
        }

        double distx, disty;
        // Travel length from the previous position; time grows by length divided by the stored
        // speed, which may have just been updated above.
        Vector64 ljq = PrintSession.AlignmentX - vec;
        distx = ljq.Length();
        PrintSession.TotalTime += distx / PrintSession.EstimatedFilament;

        // Despite their names, disty and kxGa hold the X and Y offsets from the machine origin.
        disty = vec.VectorX - PrintSession.GetCurrentMachine().OriginX;
        double kxGa = vec.VectorY - PrintSession.GetCurrentMachine().OriginY;

        // Convert.ToDecimal throws OverflowException for NaN, infinite or out-of-range
        // coordinates.
        decimal kxX = Convert.ToDecimal(disty);
        decimal kxY = Convert.ToDecimal(kxGa);

        // When the flag is true, the length is added to the running TotalWeight, and with
        // HasExtrude that cumulative total is written as the extrusion value. Otherwise the line
        // uses the other prefix and carries no extrusion.
        if (moveWOLaserActivation)
        {
            PrintSession.TotalWeight += (decimal)distx;
            instructions.Write(StringPool.GetString(313567423));
            instructions.Write(speedAdd);
            instructions.Write(StringPool.GetString(313610950));
            instructions.Write(kxX.ToString(GCodeExporter.XValue));
            instructions.Write(StringPool.GetString(313610943));
            instructions.Write(kxY.ToString(GCodeExporter.YValue));
            instructions.Write(flag);
            if (GCodeExporter.HasExtrude)
            { 
                instructions.Write(StringPool.GetString(313567412));
                instructions.Write(PrintSession.TotalWeight.ToString(GCodeExporter.DefaultValue));
            }
        }
        else
        {
            instructions.Write(StringPool.GetString(313567405));
            instructions.Write(speedAdd);
            instructions.Write(StringPool.GetString(313610950));
            instructions.Write(kxX.ToString(GCodeExporter.XValue));
            instructions.Write(StringPool.GetString(313610943));
            instructions.Write(kxY.ToString(GCodeExporter.YValue));
            instructions.Write(flag);
        }

        instructions.WriteLine();
        // Shifting the position history here is what lets WriteSmoothedSegment see the direction
        // of the previous move.
        PrintSession.AlignmentY = PrintSession.AlignmentX;
        PrintSession.AlignmentX = vec;
    } // End of the WriteMove function


    /// <summary>
    /// Adds shells, infill and skin segments as lines at the layer's Z, but only while a debugger
    /// is attached.
    /// </summary>
    public void DebugDraw()
    {
        if (!Debugger.IsAttached)
            return;

        for (var i = 0; i < GetWallShells().Length; i++)
        {
            foreach (var path in GetWallShells()[i])
            {
                int current = 0;
                int next;

                while (current < path.Count)
                {
                    next = current + 1;

                    // The last point links back to the first, so every shell is drawn closed.
                    if (current == path.Count - 1)
                        next = 0;

                    // InsetPaths are drawn at normalheight, not +eps!
                    Vector32 v1 = new Vector32((float)path[current].VectorX, (float)path[current].VectorY, GetZHeight());
                    Vector32 v2 = new Vector32((float)path[next].VectorX, (float)path[next].VectorY, GetZHeight());

                    global::DebugDraw.AddPrimitive(new DimensionLine(v1, v2, SKColors.Purple, null, 1f, false, false));
                    current++;
                }
            }
        }

        foreach (var item in GetInfillLines())
        {

            // Non-drawn infill links show red and drawn segments sky blue; skin uses medium purple
            // and pink in the same way.
            var startColor = SKColors.Red;
            if (item.IsDrawn())
                startColor = SKColors.SkyBlue;

            Vector32 v1 = new Vector32((float)item.GetStart().VectorX, (float)item.GetStart().VectorY, GetZHeight());
            Vector32 v2 = new Vector32((float)item.GetEnd().VectorX, (float)item.GetEnd().VectorY, GetZHeight());
            global::DebugDraw.AddPrimitive(new DimensionLine(v1, v2, startColor, null, 1f, true, false));
        }

        foreach (var item in GetSkinLines())
        {

            var startColor = SKColors.MediumPurple;
            if (item.IsDrawn())
                startColor = SKColors.Pink;

            Vector32 v1 = new Vector32((float)item.GetStart().VectorX, (float)item.GetStart().VectorY, GetZHeight());
            Vector32 v2 = new Vector32((float)item.GetEnd().VectorX, (float)item.GetEnd().VectorY, GetZHeight());

            global::DebugDraw.AddPrimitive(new DimensionLine(v1, v2, startColor, null, 1f, true, false));
        }
    } // End of the DebugDraw function


    /// <summary>
    /// Draws one Clipper path as a closed loop at the layer's Z with width 4. Unlike DebugDraw, it
    /// has no debugger check.
    /// </summary>
    public void DebugDrawPolygon(List<IntPoint> cl)
    {
        List<Vector64> path = GeometryHelpers.FromClipperPath(cl);

        for (int i = 0; i < path.Count; i++)
        {
            int next = i + 1;

            if (i == path.Count - 1)
                next = 0;

            Vector32 v1 = new Vector32((float)path[i].VectorX, (float)path[i].VectorY, GetZHeight());
            Vector32 v2 = new Vector32((float)path[next].VectorX, (float)path[next].VectorY, GetZHeight());

            global::DebugDraw.AddPrimitive(new DimensionLine(v1, v2, SKColors.Moccasin, null, 4f, false, false));
        }
    } // End of the DebugDrawPolygon function


    /// <summary>
    /// Filter used by CollectObjectPaths: it hands this layer's bounds and index to the other
    /// layer's BoundingBox4.Overlaps.
    /// </summary>
    private bool OverlapsLayer(SlicedLayer x)
    {
        return x.GetLayerBounds().Overlaps(GetLayerBounds(), GetLayerIndex());
    }

} // End of the SlicedLayer class
