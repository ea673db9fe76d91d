/*
 * Holds a persisted link between trace segments: two ids, an owner kind, a lock flag, a line type
 * and point indices, plus a mesh built at runtime from the end segments. The constructor picks the
 * mesh type from the LineKind and sizes it from the lengths of the first and last segments; size
 * can override the length at point-type ends. AdjustEndpointWidth later resizes one end of that
 * mesh, and SetDimensionOffset resizes the middle of a capped shape. WriteProperties and
 * ReadProperties handle only the six persisted values, in the same fixed order.
 */
using MiteZa.io;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

//
// Summary:
//     工具路径
[FileType(FTypes.FNodeLine)]
public sealed class NodeLinkElement : IPersistable
{
    private Guid nodeId;

    private Guid linkId;

    private LinkKind owner;

    private bool locked;

    private int lineType;

    private List<int> pointIndices;

    /// <summary>
    /// Not persisted, and neither are graphic, highlighted or annotations; WriteProperties skips
    /// them all.
    /// </summary>
    private List<TraceSegment> nodes;

    private FoldableMesh graphic;

    private bool highlighted;

    private List<VisitableNode> annotations;

    public Guid GetNodeId()
    {
        return nodeId;
    }

    public void SetNodeId(Guid value)
    {
        nodeId = value;
    }

    public Guid GetLinkId()
    {
        return linkId;
    }

    public void SetLinkId(Guid value)
    {
        linkId = value;
    }

    public LinkKind GetOwner()
    {
        return owner;
    }

    public void SetOwner(LinkKind value)
    {
        owner = value;
    }

    public bool IsLocked()
    {
        return locked;
    }

    public void SetLocked(bool value)
    {
        locked = value;
    }

    public int GetLineType()
    {
        return lineType;
    }

    public void SetLineType(int value)
    {
        lineType = value;
    }

    public List<int> GetPointIndices()
    {
        return pointIndices;
    }

    public void SetPointIndices(List<int> value)
    {
        pointIndices = value;
    }

    //
    // Summary:
    //     属性数量
    public short PropertyCount => 6;

    public void WriteProperties(DataWriter writer)
    {
        // PropertyCount is 6, matching the six values written below, and ReadProperties reads them
        // back in this same order, so the two methods have to change together.
        TypeRegistry.ApplyDepth(writer, PropertyCount);
        writer.Write(GetNodeId());
        writer.Write(GetLinkId());
        // The owner enum is stored as its int value and cast back on read, so renumbering LinkKind
        // changes what stored data loads as.
        writer.Write((int)GetOwner());
        writer.Write(IsLocked());
        writer.Write(GetLineType());
        writer.Write(GetPointIndices());
    }

    public void ReadProperties(ISettingsReader reader)
    {
        TypeRegistry.LoadDepth(reader);
        SetNodeId(reader.GetGuid());
        SetLinkId(reader.GetGuid());
        SetOwner((LinkKind)reader.GetInt());
        SetLocked(reader.GetBool());
        SetLineType(reader.GetInt());
        SetPointIndices(reader.GetIntList());
    }

    public List<TraceSegment> GetNodes()
    {
        return nodes;
    }

    public void SetNodes(List<TraceSegment> value)
    {
        nodes = value;
    }

    public FoldableMesh GetGraphic()
    {
        return graphic;
    }

    public void SetGraphic(FoldableMesh value)
    {
        graphic = value;
    }

    public bool IsHighlighted()
    {
        return highlighted;
    }

    public void SetHighlighted(bool value)
    {
        highlighted = value;
    }

    public List<VisitableNode> GetAnnotations()
    {
        return annotations;
    }

    public void SetAnnotations(List<VisitableNode> value)
    {
        annotations = value;
    }

    /// <summary>
    /// Nodes must be non-empty for every gate kind, since First and Last throw on an empty list;
    /// only the two ends are used. For a sprue ring the nodes are not used for shape and the ring
    /// dimensions come from the app settings. If no branch matches, the graphic stays null and the
    /// last line throws.
    /// </summary>
    /// <summary>
    /// A link between two nodes.
    /// </summary>
    public NodeLinkElement(LinkKind owner, TraceSegment start, TraceSegment end, float size = -1f, LineKind lineKind = LineKind.FeedGateGeometry)
        : this(owner, new List<TraceSegment> { start, end }, size, lineKind)
    {
    }

    public NodeLinkElement(LinkKind owner, List<TraceSegment> nodes, float size = -1f, LineKind lineKind = LineKind.FeedGateGeometry, Vector32 center = default(Vector32))
    {
        SetOwner(owner);
        // Each construction gets fresh node and link ids; ReadProperties overwrites them when
        // loading.
        SetNodeId(Guid.NewGuid());
        SetLinkId(Guid.NewGuid());
        SetNodes(nodes);
        SetLocked(true);
        SetAnnotations(null);
        // Passed unchanged as the last argument to the cylinder meshes; the capped and hollow
        // shapes do not receive it.
        float num = 0.001f;
        if (lineKind == LineKind.FeedGateGeometry)
        {
            TraceSegment first = nodes.First();
            TraceSegment last = nodes.Last();
            float num2 = first.GetLength();
            float num3 = last.GetLength();
            // size overrides an end's length only when it is not the default -1 and that end is a
            // CylinderPoint or SquarePoint. Example: size 0.6, a first end that is a CylinderPoint
            // of length 1.0 and a last end of another kind with length 0.8 give 0.6 and 0.8.
            if (size != -1f && (first.GetKind() == NodeKind2.CylinderPoint || first.GetKind() == NodeKind2.SquarePoint))
            {
                num2 = size;
            }

            if (size != -1f && (last.GetKind() == NodeKind2.CylinderPoint || last.GetKind() == NodeKind2.SquarePoint))
            {
                num3 = size;
            }

            SetGraphic(new CylinderShape(PrintSession.GetAppSettings().NodeLineColor, first.GetOrigin(), num2, last.GetOrigin(), num3, false, false, num, false));
        }
        else if (lineKind == LineKind.MultiFeedGateGeometry)
        {
            TraceSegment first3 = nodes.First();
            TraceSegment last3 = nodes.Last();
            // The multi-gate kinds differ only in the integer passed to CylinderMesh: 3 here, then
            // 4, 5 and 6 for the FMC4, FMC8 and FMC3 kinds.
            SetGraphic(new CylinderMesh(PrintSession.GetAppSettings().NodeLineColor, first3.GetOrigin(), first3.GetLength(), last3.GetOrigin(), last3.GetLength(), 3, false, false, num));
        }
        else if (lineKind == LineKind.FMC4FeedGateGeometry)
        {
            TraceSegment first4 = nodes.First();
            TraceSegment last4 = nodes.Last();
            SetGraphic(new CylinderMesh(PrintSession.GetAppSettings().NodeLineColor, first4.GetOrigin(), first4.GetLength(), last4.GetOrigin(), last4.GetLength(), 4, false, false, num));
        }
        else if (lineKind == LineKind.FMC8FeedGateGeometry)
        {
            TraceSegment first5 = nodes.First();
            TraceSegment last5 = nodes.Last();
            SetGraphic(new CylinderMesh(PrintSession.GetAppSettings().NodeLineColor, first5.GetOrigin(), first5.GetLength(), last5.GetOrigin(), last5.GetLength(), 5, false, false, num));
        }
        else if (lineKind == LineKind.FMC3FeedGateGeometry)
        {
            TraceSegment first6 = nodes.First();
            TraceSegment last6 = nodes.Last();
            SetGraphic(new CylinderMesh(PrintSession.GetAppSettings().NodeLineColor, first6.GetOrigin(), first6.GetLength(), last6.GetOrigin(), last6.GetLength(), 6, false, false, num));
        }
        else if (lineKind == LineKind.FrozenGateGeometry)
        {
            TraceSegment first1 = nodes.First();
            TraceSegment last1 = nodes.Last();
            // size is passed through as is, including the default -1, and here it is not limited
            // to point-type ends.
            SetGraphic(new CappedCylinderShape(PrintSession.GetAppSettings().NodeLineColor, first1.GetOrigin(), first1.GetLength(), last1.GetOrigin(), last1.GetLength(), size, false, false));
        }
        else if (lineKind == LineKind.SprueRingGeometry)
        {
            // Ignores the segments' geometry; the ring is placed at center, which is
            // default(Vector32) when the caller omits it.
            SetGraphic(new HollowCylinder(PrintSession.GetAppSettings().NodeLineColor, center, PrintSession.GetAppSettings().SprueRingSettings.RingInnerDiameter, PrintSession.GetAppSettings().SprueRingSettings.RingOuterDiameter, PrintSession.GetAppSettings().SprueRingSettings.Height, false, false));
        }

        // Runs for every kind, so the owner's transform mode is applied to whichever mesh was
        // built.
        GetGraphic().gumballFlags.ApplyTransformMode(owner);
    }

    public void AdjustEndpointWidth(TraceSegment segment, float width, bool applyToSegment, bool force)
    {
        // Point-type ends are left alone unless the mesh is a CappedCylinderShape or force is set.
        if ((segment.GetKind() == NodeKind2.CylinderPoint || segment.GetKind() == NodeKind2.SquarePoint) && !(GetGraphic() is CappedCylinderShape) && !force)
        {
            return;
        }

        // The mesh takes half the width; for example, a width of 2 gives 1.
        float num = width / 2f;
        // Links with more than two segments are not resized, and the segment length is not updated
        // either, because this return comes before applyToSegment.
        if (GetNodes().Count > 2)
        {
            return;
        }

        TraceSegment first = GetNodes().First();
        switch (GetGraphic())
        {
            case CylinderShape:
                {
                    CylinderShape cylinderShape = (CylinderShape)GetGraphic();
                    // Matches by id: the first segment drives the bottom edge, and any other
                    // segment, even one not in this link, drives the top edge.
                    if (first.GetId().Equals(segment.GetId()))
                    {
                        cylinderShape.SetBottomEdgeLength(num);
                    }
                    else
                    {
                        cylinderShape.SetTopEdgeLength(num);
                    }

                    break;
                }
            case CappedCylinderShape:
                {
                    CappedCylinderShape cappedCylinderShape = (CappedCylinderShape)GetGraphic();
                    if (first.GetId().Equals(segment.GetId()))
                    {
                        cappedCylinderShape.ScaleBottomRadius(num);
                    }
                    else
                    {
                        cappedCylinderShape.ScaleTopRadius(num);
                    }

                    break;
                }
            case CylinderMesh:
                {
                    CylinderMesh cylinderMesh = (CylinderMesh)GetGraphic();
                    if (first.GetId().Equals(segment.GetId()))
                    {
                        cylinderMesh.StretchX(num);
                    }
                    else
                    {
                        cylinderMesh.StretchY(num);
                    }

                    break;
                }
        }

        if (applyToSegment)
        {
            // The segment gets the full width, not the halved value, and this runs even when the
            // mesh matched none of the three cases.
            segment.SetLength(width);
        }
    }

    public void SetDimensionOffset(float value)
    {
        // Only a CappedCylinderShape responds; other mesh types ignore the value.
        if (GetGraphic() is CappedCylinderShape)
        {
            ((CappedCylinderShape)GetGraphic()).ScaleMiddleRadius(value);
        }
    }
}
