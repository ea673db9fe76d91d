/*
 * Two independent types are defined here. ScatterPlot collects points while keeping their integer
 * bounding box, then draws that box, padded and scaled, as a rectangle through the wireframe
 * renderer. InternalTreeSupport is a menu command whose OnChanged installs an ItemBatchAction, and
 * the action's command, payload and event callbacks all lead to the three-argument ApplySelection.
 * That method previews a tip-beam tree joining a model's existing picks and the hovered point.
 * ActivateInternalTreeSupport, passed to the action, commits one tree per model from its picks.
 */
using System;
using System.Collections.Generic;

using SkiaSharp;
using System.Linq;
using MiteZa.objects;

public sealed class ScatterPlot
{
    private int _shapeNumber = 0;
    private List<SKPoint> _points = [];

    /// <summary>
    /// Bounds start at the opposite extremes, so the first AddPoint sets each of them to that
    /// point's coordinates.
    /// </summary>
    public int MinXValue = int.MaxValue;
    public int MaxX = int.MinValue;
    public int MinY = int.MaxValue;
    public int MaxYValue = int.MinValue;

    public SKColor DrawingColor = SKColors.Red;

    public ScatterPlot(int shapeNumber, SKColor shapeColor)
    {
        SetGridColumns(shapeNumber);
        DrawingColor = shapeColor;
    }
    
    /// <summary>
    /// Seeds the bounds from the tracker, so points added later can only widen that box.
    /// </summary>
    public ScatterPlot(int shapeNumber, SKColor shapeColor, RangeTracker rangeTracker)
    {
        SetGridColumns(shapeNumber);
        DrawingColor = shapeColor;
        MinXValue = rangeTracker.MinX;
        MaxX = rangeTracker.MaxX;
        MaxYValue = rangeTracker.MaxY;
        MinY = rangeTracker.MinY;
    }

    public int GetGridColumns()
    {
        return _shapeNumber;
    }

    public void SetGridColumns(int shapeNumber)
    {
        this._shapeNumber = shapeNumber;
    }

    public List<SKPoint> GetPoints()
    {
        return _points;
    }

    public void SetPoints(List<SKPoint> points)
    {
        _points = points;
    }

    public int GetColumnCountPlusOne()
    {
        return GetGridColumns() + 1;
    }

    public void AddPoint(int x, int y)
    {
        AddPoint(new SKPoint(x, y));
    }

    public void AddPoint(SKPoint point)
    {
        // The int cast truncates toward zero, so a point at x = 2.7 widens the bounds only to 2.
        MaxX = Math.Max(MaxX, (int)point.X );
        MinXValue = Math.Min(MinXValue, (int)point.X);
        MaxYValue = Math.Max(MaxYValue, (int)point.Y);
        MinY = Math.Min(MinY, (int)point.Y);

        // The point goes into whatever list SetPoints last stored, not into a copy.
        GetPoints().Add(point);
    }

    public void DrawGridCell(float widthOffset, float heightOffset, int entireWidthPixels, int entireHeightPixels, float radius, bool verticalFlip, bool horizontalFlip)
    {
        int rectWidthPixels = MaxX - MinXValue;
        int rectHeightPixels = MaxYValue - MinY;

        // Scale from point units to output units, computed in float because widthOffset is a
        // float.
        float originalLeft = widthOffset / entireWidthPixels;
        float originalTop = heightOffset / entireHeightPixels;

        // The box is padded one unit below the minimum and, through the +3, two units past the
        // maximum, then shifted by half the offset. Example: widthOffset 100, entireWidthPixels 50
        // gives scale 2, and with MinXValue 10 and MaxX 20, left = -50 + 9*2 = -32 and right = -32
        // + 13*2 = -6.
        float pixelLeft = -widthOffset / 2 + (MinXValue - 1) * originalLeft;
        float pixelTop = -heightOffset / 2 + (MinY - 1) * originalTop;
        float pixelRight = pixelLeft + (rectWidthPixels + 3) * originalLeft;
        float pixelBottom = pixelTop + (rectHeightPixels + 3) * originalTop;

        // Unless verticalFlip is set, the y edges are negated, which mirrors the box about the
        // horizontal axis and also negates the height passed below.
        if (!verticalFlip)
        {
            pixelTop *= -1;
            pixelBottom *= -1;
        }

        if (horizontalFlip)
        {
            pixelLeft *= -1;
            pixelRight *= -1;
        }

        // The rectangle is given by its extent and centre, with radius as the centre's third
        // component and the colour converted to HSLA.
        WireframeRenderer.DrawRectangle(new Vector2(pixelRight - pixelLeft, pixelBottom - pixelTop), new Vector32(( pixelLeft + pixelRight) / 2, ( pixelTop + pixelBottom) / 2, radius), SkiaHelpers.ToHsla(DrawingColor), 1f);
    }
}

[MenuItem(CommandCategory.Supports, "The internal tree support is very handy for rings that are oriented vertically. With this support you can create start shaped supports inside a ring.", 0)]
internal sealed partial class InternalTreeSupport : ToolWindowBase
{
    public InternalTreeSupport() : base(StringPool.GetString(313600196))
    {
        SetTag(StringPool.GetString(313735275));
        SetDescription(StringPool.GetString(313735275));
        SetItemType(typeof(LineIcon));
        SetModified(true);
        SetCategory(ResourceStrings.GetText031());
    }
    
    public override string GetToolName() => ResourceStrings.GetText032();
    public override string GetToolDescription() => ResourceStrings.GetText032();
    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);

        // The action is built with ActivateInternalTreeSupport and DisableInternalTreeSupport as
        // its callbacks.
        ItemBatchAction supportAction = new ItemBatchAction(
            ResourceStrings.GetText032(), ActivateInternalTreeSupport, DisableInternalTreeSupport,
            true, 0, true);
        // A PathSegment command, a payload with owner and two vectors, and an ObjectRecord event
        // all feed the same three-argument ApplySelection.
        supportAction.SetOnCommand(ApplySelection);
        supportAction.SetOnPayload(args => {
            ApplySelection(args.owner, args.startVector, args.endVector);
        } );
        supportAction.SetOnEvent(ApplyObjectRecord);
        
        // The highlight, panel and tool activation happen only if the session accepts this action
        // as the active tool.
        if (PrintSession.SetActiveTool(supportAction, false))
        {
            SetHighlighted(true);
            SetActive(true);
            Document renderableObject = AppBootstrap.ResourceProvider.OpenFile(
                    StringPool.GetString(313748856),
                    true);
            // The panel is bound to the internal-tree setting of the current support profile.
            AttachedObjectPanel2 drToolAction = new AttachedObjectPanel2(renderableObject, true, PrintSession.GetCurrentSupportProfile().SupportInternalTreeSetting);
            AppBootstrap.GetMainForm().ActivateTool(drToolAction, renderableObject, true);
        }
    }

    private void ApplyObjectRecord(ObjectRecord record)
    {
        ApplySelection(record.Model, record.PointA, record.PointB);
    }

    public void ApplySelection(PathSegment segment)
    {
        ApplySelection(segment.Source, segment.Start, segment.End);
    }
    
    /// <summary>
    /// Hover preview of the star joining the points picked on this model and the hovered point.
    /// </summary>
    public void ApplySelection(StlModel model, Vector32 point, Vector32 normal)
    {
        // The hovered point and its vector are appended after the existing picks, so the preview
        // holds one more point than has been picked, and just the hovered point when there are no
        // picks.
        List<PickablePanel> picks = ManualSupportPlacement.PicksOn(model);
        List<Vector32> points = picks.Select(p => p.anchor).ToList();
        List<Vector32> normals = picks.Select(p => p.alignment).ToList();
        points.Add(point);
        normals.Add(normal);
        // The lambda reads the profile setting when Preview invokes it, not when ApplySelection is
        // called.
        ManualSupportPlacement.Preview((nodes, beams, braces) => SupportTreeNode.BuildTipBeams(points, normals, PrintSession.GetCurrentSupportProfile().SupportInternalTreeSetting, model, nodes, beams, braces));
    }

    /// <summary>
    /// Joins the points picked on each model into one star and commits it.
    /// </summary>
    public void ActivateInternalTreeSupport()
    {
        // Each group is committed separately under its key, so picks on different models never
        // join into one tree.
        foreach (var picks in ManualSupportPlacement.PicksByModel())
        {
            List<Vector32> points = picks.Select(p => p.anchor).ToList();
            List<Vector32> normals = picks.Select(p => p.alignment).ToList();
            ManualSupportPlacement.Commit(picks.Key, (nodes, beams, braces) => SupportTreeNode.BuildTipBeams(points, normals, PrintSession.GetCurrentSupportProfile().SupportInternalTreeSetting, picks.Key, nodes, beams, braces));
        }
    }

    public void DisableInternalTreeSupport()
    {
        // Only the active flag is cleared; the picks and the highlight set in OnChanged are left
        // as they are.
        SetActive(false);
    }
}
