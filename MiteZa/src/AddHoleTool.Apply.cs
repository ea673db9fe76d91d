using System;
using System.Collections.Generic;
using MiteZa.objects;

/// <summary>
/// Pick handlers of the add hole tool: a click on a model face places a drainage hole object
/// through the wall at that point, a hover shows where the hole would run. The boolean hole tool
/// uses the same hover preview and hole axis.
/// </summary>
internal sealed partial class AddHoleTool
{
    /// <summary>
    /// Adds a drainage hole at the picked point as an attached object of the model (undoable). The
    /// hole is a closed cylinder from the inside end (inside diameter) to the outside end (outside
    /// diameter); it keeps its own copy of the current support profile's hole settings.
    /// </summary>
    public void AddHole(SupportSegmentData e)
    {
        StlModel model = e.model;
        if (model == null)
        {
            return;
        }
        FDrainageHoleSettings settings = (FDrainageHoleSettings)PrintSession.GetCurrentSupportProfile().DrainageHoleSettings.Clone();
        GetHoleAxis(model, e.startPoint, e.endPoint, settings.DiameterOutside, out Vector32 outside, out Vector32 inside);
        CylinderShape cylinder = new CylinderShape(PrintSession.GetAppSettings().NodeLineColor, inside, settings.DiameterInside, outside, settings.DiameterOutside, true, true);
        DrainageHoleObject hole = new DrainageHoleObject
        {
            Id = Guid.NewGuid(),
            Name = settings.GetLabel()
        };
        hole.SetChildren(new List<FoldableMesh> { cylinder });
        hole.SetParent(model);
        hole.SetAttachedSettings(settings);
        PrintSession.ActiveDocument.Execute(new ElementBinding(model, hole), false);
    }

    private void OnHolePathSelected(PathSegment segment)
    {
        PreviewHoleAxis(segment);
    }

    /// <summary>
    /// Hover preview: the axis of the hole that a click at the segment's point would make.
    /// </summary>
    public static void PreviewHoleAxis(PathSegment segment)
    {
        if (segment?.Source == null)
        {
            return;
        }
        float diameter = PrintSession.GetCurrentSupportProfile().DrainageHoleSettings.DiameterOutside;
        GetHoleAxis(segment.Source, segment.Start, segment.End, diameter, out Vector32 outside, out Vector32 inside);
        AppBootstrap.GetMainForm().Canvas.AddLabelAt(outside, inside, PrintSession.GetAppSettings().NodeColor, 2f);
    }

    /// <summary>
    /// The hole runs along the face normal through the wall: from half a diameter outside the
    /// picked point to half a diameter past the next surface of the model behind it (the inner
    /// wall of a hollowed part). With no surface behind, the hole is one diameter deep.
    /// </summary>
    public static void GetHoleAxis(StlModel model, Vector32 point, Vector32 normal, float diameter, out Vector32 outside, out Vector32 inside)
    {
        Vector32 direction = normal.Normalized();
        float radius = diameter / 2f;
        outside = point + direction * radius;
        ValueRange ray = new ValueRange(point - direction * 0.01f, direction * -1f);
        float nearest = float.MaxValue;
        foreach (FoldableMesh mesh in model.GetChildren())
        {
            Vector32? hit = mesh.RayPick(ray);
            if (hit.HasValue)
            {
                nearest = Math.Min(nearest, (hit.Value - point).Length());
            }
        }
        float depth = nearest == float.MaxValue ? diameter : nearest + radius;
        inside = point - direction * depth;
    }
}
