/*
 * Grows or shrinks the outline polygons of a layer by an XY compensation distance that can differ
 * from layer to layer. ApplyFlip is the entry point: it returns at once when HasCompensation finds
 * nothing to apply, asks GetCompensation for the distance, offsets each polygon through Clipper,
 * and edits the layer's own part list in place. GetCompensation picks the distance from a formula
 * if one is set, otherwise from a bottom value, an interpolated transition value or the normal
 * value. Clockwise polygons can take separate inside values when useInside is set.
 * RenderCompensationBitmap draws a preview ellipse with the offset outline over it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ClipperLib;
using MiteZa.fsettings;
using SkiaSharp;

internal sealed class CompensatedOffset : BaseStep
{
    private double compensation;
    private double bottomCompensation;
    private int bottomLayerCount;
    private bool skipSupports;
    private int transitionLayerCount;
    private bool useTransitionLayers;
    private string formula = string.Empty;
    private double insideCompensation;
    private double bottomInsideCompensation;
    private bool useInside;
    /// <summary>
    /// Returns true when a formula is set, when either the normal or bottom value is non-zero, or
    /// when an inside value is non-zero and useInside is on; e.g. all outer values 0 and inside
    /// 0.05 with useInside off gives false.
    /// </summary>
    public bool HasCompensation()
    {
        if (string.IsNullOrEmpty(formula))
        {
            if (compensation == 0.0)
            {
                if (bottomCompensation == 0.0)
                {
                    if (insideCompensation == 0.0 || !useInside)
                    {
                        return bottomInsideCompensation != 0.0 && useInside;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Priority is formula, then bottom layers, then transition layers, then the normal value;
    /// isBottom and isTransition are only set by the last two cases.
    /// </summary>
    private double GetCompensation(Layer layer, bool inside, out bool isBottom, out bool isTransition)
    {
        double num = compensation;
        double num2 = bottomCompensation;
        // Inside polygons swap in both inside values, so bottom and transition handling below also
        // work from the inside pair.
        if (useInside && inside)
        {
            num = insideCompensation;
            num2 = bottomInsideCompensation;
        }

        double num3 = num;
        isBottom = false;
        isTransition = false;
        int layerNr = layer.LayerNrZeroBased;
        // The formula sees the machine, print profile, layer number with its bottom Z, and the
        // item count with model extents; a non-empty result from EvaluateFormula is treated as an
        // error.
        if (!string.IsNullOrEmpty(formula))
        {
            float xsize = TickHelper.GetMaxExtent(PrintSession.GetSliceableModels(true));
            float ysize = TickHelper.GetMinExtent(PrintSession.GetSliceableModels(true));
            TemplateRenderer oafClassLocator = new TemplateRenderer(new Type[]
            {
                typeof(Machine),
                typeof(PrintProfile),
                typeof(LayerParameters),
                typeof(PrintJobOptions)
            });
            oafClassLocator.AddSource(PrintSession.GetCurrentMachine());
            oafClassLocator.AddSource(PrintSession.GetCurrentPrintProfile());
            oafClassLocator.AddSource(new LayerParameters(layerNr, layer.ZMmBottom));
            oafClassLocator.AddSource(new PrintJobOptions(PrintSession.GetSlicer().ItemCount(),
                ysize, xsize));
            float value = 0f;
            if (oafClassLocator.EvaluateFormula(formula, out value).Equals(string.Empty))
            {
                num3 = value;
            }
            else
            {
                // A failed formula yields 0, which makes ApplyFlip leave every polygon of the
                // layer unchanged.
                return 0.0;
            }
        }
        else if (layerNr < bottomLayerCount)
        {
            num3 = num2;
            isBottom = true;
        }
        else if (useTransitionLayers && transitionLayerCount > 0)
        {
            if (layerNr >= bottomLayerCount)
            {
                if (layerNr < bottomLayerCount + transitionLayerCount)
                {
                    isTransition = true;
                    // Linear steps from the bottom value toward the normal value, divided by count
                    // plus one so the last transition layer stops one step short; e.g. bottom 0.2,
                    // normal 0.1, 3 bottom layers, 4 transition layers: step -0.02, layer 3 gets
                    // 0.18, layer 6 gets 0.12, layer 7 gets 0.1.
                    int num4 = layerNr - bottomLayerCount + 1;
                    double num5 = (num - num2) / (1 + transitionLayerCount);
                    num3 = num2 + num4 * num5;
                }
            }
        }

        return num3;
    }

    /// <summary>
    /// The returned list is the layer's own part list, so the adds and removes at the end change
    /// the layer directly.
    /// </summary>
    public override void ApplyFlip(Layer layer)
    {
        List<Polygon> list = layer.GetParts();
        if (!HasCompensation())
        {
            return;
        }

        bool isBottom = false;
        bool isTransition = false;
        // Without a formula and useInside, this single outer value is used for every polygon in
        // the layer.
        double num = GetCompensation(layer, false, out isBottom, out isTransition);
        Stopwatch stopwatch = StartTimer();
        // New split pieces and polygons to delete are collected here and applied after the loop,
        // since changing the list inside foreach would throw.
        List<Polygon> list2 = new List<Polygon>();
        List<Polygon> list3 = new List<Polygon>();
        foreach (Polygon polygon in list)
        {
            // With skipSupports, polygons flagged IsHole are left untouched, except on bottom and
            // transition layers.
            if (skipSupports && polygon.IsHole)
            {
                if (!isBottom)
                {
                    if (!isTransition)
                    {
                        continue;
                    }
                }
            }

            if (string.IsNullOrEmpty(formula) && useInside)
            {
                // The clockwise test picks the inside values for this polygon only.
                num = GetCompensation(layer, polygon.IsClockwise(), out isBottom, out isTransition);
            }

            if (num == 0.0)
            {
                continue;
            }

            List<List<IntPoint>> list4;
            List<List<IntPoint>> list5 = new List<List<IntPoint>>
            {
                GeometryHelpers.ToClipperPath(polygon.Vertices)
            };
            // Clockwise polygons get the negated distance, so a positive compensation grows
            // counterclockwise outlines and shrinks clockwise ones.
            double num2 = 1.0;
            if (polygon.IsClockwise())
            {
                num2 = -1.0;
            }

            list4 = GeometryHelpers.OffsetPaths(list5, num2 * num, true);
            if (list4.Count != 1)
            {
                if (list4.Count <= 1)
                {
                    if (list4.Count != 0)
                    {
                        continue;
                    }

                    // No path back means the offset erased the polygon, so it is queued for
                    // removal.
                    list3.Add(polygon);
                }
                else
                {
                    // The original is replaced by one new polygon per piece, each built from the
                    // original; pieces from a clockwise source get their winding flipped.
                    list3.Add(polygon);
                    for (int i = 0; i < list4.Count; i++)
                    {
                        Polygon polygon2 = new Polygon(GeometryHelpers.FromClipperPath(list4[i]), polygon);
                        if (num2 < 0.0)
                        {
                            polygon2.FlipWinding();
                        }

                        list2.Add(polygon2);
                    }
                }

                continue;
            }

            // A single result replaces the vertices in place, so bounds and area must be
            // recomputed after.
            polygon.Vertices = GeometryHelpers.FromClipperPath(list4[0]);
            if (polygon.IsClockwise())
            {
                polygon.FlipWinding();
                polygon.SetCounterClockwise(false);
            }

            polygon.RecomputeBounds();
            polygon.RecomputeArea();
        }

        if (list2.Count > 0)
        {
            list.AddRange(list2);
        }

        if (list3.Count > 0)
        {
            foreach (Polygon polygon3 in list3)
            {
                list.Remove(polygon3);
            }
        }

        StopTimer(stopwatch);
    }

    public SKBitmap RenderCompensationBitmap(int width, int height, float pixelSize)
    {
        // Converts the compensation to pixels and halves it; e.g. compensation 0.1 with pixelSize
        // 0.05 adds 1 pixel to each radius.
        float num = (float)(compensation / (double)pixelSize) * 0.5f;
        SKBitmap sKBitmap_ = SkiaHelpers.CreateBlankBitmap(width, height);
        SKCanvas sKCanvas_ = new SKCanvas(sKBitmap_);
        SKPaint sKPaint_;
        try
        {
            sKCanvas_.Clear(SKColors.Black);
            sKPaint_ = new SKPaint();
            try
            {
                sKPaint_.IsAntialias = false;
                sKPaint_.Color = SKColors.White;
                sKPaint_.Style = SKPaintStyle.Fill;
                // The filled oval is inset 10 pixels horizontally and 6 vertically, and the red
                // outline widens those radii by the compensation.
                sKCanvas_.DrawOval(width / 2, height / 2, width / 2 - 10, height / 2 - 6, sKPaint_);
                sKPaint_.Style = SKPaintStyle.Stroke;
                sKPaint_.Color = SKColors.Red;
                sKPaint_.StrokeWidth = 1f;
                sKCanvas_.DrawOval(width / 2, height / 2, (width / 2 - 10 + num), height / 2 - 6 + num, sKPaint_);
            }
            finally
            {
                sKPaint_.Dispose();
            }
        }
        finally
        {
            sKCanvas_.Dispose();
        }

        // Canvas and paint are disposed here; the caller owns the returned bitmap.
        return sKBitmap_;
    }

    /// <summary>
    /// One value for both normal and bottom compensation, with no bottom layers, no formula and no
    /// inside values.
    /// </summary>
    public CompensatedOffset(double value) : base(ResourceStrings.GetString220())
    {
        compensation = value;
        bottomCompensation = value;
        bottomLayerCount = 0;
    }

    public CompensatedOffset(PrintProfile profile, Machine machine) : base(ResourceStrings.GetString220())
    {
        compensation = profile.XYCompensation;
        bottomCompensation = profile.XYCompensationBottom;
        bottomLayerCount = profile.GetBottomLayerCount(machine.Type);
        skipSupports = profile.XYCompensationSkipSupports;
        transitionLayerCount = profile.TransitionLayers;
        useTransitionLayers = profile.XYCompensationTransitionLayers;
        // Trimming means a whitespace-only formula counts as none, so the layer-based values
        // apply.
        formula = CoreExtensions.ToStringOrEmpty(profile.XYCompensationFormula).Trim();
        useInside = profile.XYCompensationUseInside;
        insideCompensation = profile.XYCompensationInside;
        bottomInsideCompensation = profile.XYCompensationBottomInside;
    }
}
