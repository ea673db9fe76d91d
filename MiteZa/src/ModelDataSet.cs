/*
 * Holds a model's support points, child parts, three integer id lists and a selection object, and
 * persists them as six properties written and read back in one fixed order. ApplyStyle attaches
 * the points and parts to an StlModel. Clone builds a copy bound to a given model, with its own id
 * lists and per-item copies. Dispose releases the child parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;

[FileType(MiteZa.io.FTypes.FSupporterObjects)]
public sealed class ModelDataSet : IPersistable, IDisposable
{
    private List<SupportPoint> _shapes;
    private List<int> _elementIds;
    private List<int> _groupIds;
    private List<Part2> _children;
    private List<int> _linkIds;
    private SurfaceSelection _metadata;

    /// <summary>
    /// Every list starts empty, so the loops below can run before anything is loaded; the metadata
    /// starts null.
    /// </summary>
    public ModelDataSet()
    {
        SetShapes(new List<SupportPoint>());
        SetChildren(new List<Part2>());
        SetElementIds(new List<int>());
        SetGroupIds(new List<int>());
        SetLinkIds(new List<int>());
    }

    public List<SupportPoint> GetShapes() => _shapes;
    public void SetShapes(List<SupportPoint> value) => _shapes = value;
    public List<int> GetElementIds() => _elementIds;
    public void SetElementIds(List<int> value) => _elementIds = value;
    public List<int> GetGroupIds() => _groupIds;
    public void SetGroupIds(List<int> value) => _groupIds = value;
    public List<Part2> GetChildren() => _children;
    public void SetChildren(List<Part2> value) => _children = value;
    public List<int> GetLinkIds() => _linkIds;
    public void SetLinkIds(List<int> value) => _linkIds = value;
    public SurfaceSelection GetMetadata() => _metadata;
    public void SetMetadata(SurfaceSelection value) => _metadata = value;
    /// <summary>
    /// Returns the same list object as GetShapes.
    /// </summary>
    public List<SupportPoint> GetSupportPoints() => _shapes;

    /// <summary>
    /// Must equal the number of values written in WriteProperties.
    /// </summary>
    public short PropertyCount => 6;

    public void WriteProperties(DataWriter writer)
    {
        // The property count is written first, and ReadProperties must read the six values in this
        // exact order, because the reader takes them by position without names.
        TypeRegistry.ApplyDepth(writer, PropertyCount);
        writer.Write<SupportPoint>(GetShapes());
        writer.Write(GetElementIds());
        writer.Write(GetGroupIds());
        writer.Write<Part2>(GetChildren());
        writer.Write(GetLinkIds());
        writer.Write<SurfaceSelection>(GetMetadata());
    }

    public void ReadProperties(ISettingsReader reader)
    {
        TypeRegistry.LoadDepth(reader);
        SetShapes(reader.GetObjectList<SupportPoint>());
        SetElementIds(reader.GetIntList());
        SetGroupIds(reader.GetIntList());
        SetChildren(reader.GetObjectList<Part2>());
        SetLinkIds(reader.GetIntList());
        SetMetadata(reader.GetObject<SurfaceSelection>());
    }

    public void ApplyStyle(StlModel model)
    {
        foreach (SupportPoint point in GetShapes())
        {
            point.Document = model;
        }
        foreach (Part2 child in GetChildren())
        {
            child.AssignStyle(model);
        }
    }

    public ModelDataSet Clone(StlModel model)
    {
        ModelDataSet collector = new ModelDataSet();
        // ToList gives the copy its own id lists, so adding or removing ids in one set does not
        // change the other.
        collector.SetElementIds(GetElementIds().ToList());
        collector.SetGroupIds(GetGroupIds().ToList());
        collector.SetLinkIds(GetLinkIds().ToList());
        foreach (SupportPoint point in GetShapes())
        {
            collector.GetShapes().Add(point.CloneFor(model));
        }
        foreach (Part2 child in GetChildren())
        {
            collector.GetChildren().Add(child.CloneWith(model));
        }

        return collector;
    }

    public void VisitShapes()
    {
        foreach (SupportPoint point in GetShapes())
        {
        }
    }

    public void Dispose()
    {
        // Loops over a ToList copy, so the loop is not broken if disposing a child changes the
        // children list.
        foreach (Part2 child in GetChildren().ToList())
        {
            child.Dispose();
        }
    }
}
