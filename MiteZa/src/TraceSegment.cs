/*
 * Holds one node's ids, kind, origin, length, visibility and index list, builds a drawable shape
 * for it on construction, and persists eight fields through WriteProperties and ReadProperties. A
 * Base node gets a CylinderShape standing on the model's base height, a flagged node gets a
 * HollowCylinder, and the others get CanvasSettings. ApplyScale and Rescale resize a
 * CanvasSettings shape, update the length and pass it on to each linked NodeLinkElement.
 */
using MiteZa.objects;
using System;
using System.Collections.Generic;

[FileType(MiteZa.io.FTypes.FNode)]
public sealed class TraceSegment : IPersistable
{
    private Guid id;

    private Guid groupId;

    private NodeKind2 kind;

    private Vector32 origin;

    private float length;

    private bool visible;

    private int index;

    private List<int> indices;

    private List<NodeLinkElement> children;

    private FoldableMesh drawable;

    public TraceSegment(StlModel stl, NodeKind2 NodeType, Vector32 point, float depth,
        float thickness = 0, NodeFlag TriangleShape = NodeFlag.None,
        float width = 1)
    {
        // Each construction makes fresh id and group GUIDs, and ReadProperties overwrites both
        // when loading.
        SetId(Guid.NewGuid());
        SetGroupId(Guid.NewGuid());
        SetOrigin(point);
        SetChildren(new List<NodeLinkElement>());
        SetVisible(true);
        SetLength(depth);
        SetKind(NodeType);
        // The sprue nodes (no kind of their own here) are drawn the same way: the flag's shape when flagged, else a sphere.
        if (NodeType == NodeKind2.Joint || NodeType == NodeKind2.Branch || NodeType == NodeKind2.Tip || TriangleShape != NodeFlag.None && NodeType != NodeKind2.Base)
        {
            // This branch covers Joint, Branch and Tip, plus any non-Base kind with a flag,
            // because && binds before ||. Base always takes its own branch.
            if (TriangleShape == NodeFlag.None)
            {
                SetDrawable(new CanvasSettings(depth, point, PrintSession.GetAppSettings().NodeColor, true, true));
            }
            else
            {
                SetDrawable(new HollowCylinder(PrintSession.GetAppSettings().NodeColor, point, depth, thickness, width, true, true));
            }
        }
        else if (NodeType == NodeKind2.Contact)
        {
            SetDrawable(new CanvasSettings(depth, point, PrintSession.GetAppSettings().NodeColor, true, true));
        }
        else if (NodeType == NodeKind2.Base)
        {
            SetLength(width);
            // The cylinder runs up from the base height by twice the node's height above it: point
            // Z 5 over base height 1 gives 8, so it ends at 9.
            float BaseLegth = (float)(point.Z - stl.GetBaseHeight()) * 2;
            SetDrawable(new CylinderShape(PrintSession.GetAppSettings().NodeColor, new Vector32(point.X,
                point.Y, stl.GetBaseHeight()),
                thickness,
                new Vector32(point.X,
                point.Y,
                stl.GetBaseHeight() + BaseLegth), depth, false, true, 0f, false));
        }
        else
        {
            SetDrawable(new CanvasSettings(depth, point, PrintSession.GetAppSettings().NodeColor, true, true));
        }

        // Every branch above sets a drawable, so there is always one to configure here.
        GetDrawable().gumballFlags.ApplyPlaneMode(NodeType);
    }

    public Guid GetId()
    {
        return id;
    }

    public void SetId(Guid value)
    {
        id = value;
    }

    public Guid GetGroupId()
    {
        return groupId;
    }

    public void SetGroupId(Guid value)
    {
        groupId = value;
    }

    public NodeKind2 GetKind()
    {
        return kind;
    }

    public void SetKind(NodeKind2 value)
    {
        kind = value;
    }

    public Vector32 GetOrigin()
    {
        return origin;
    }

    public void SetOrigin(Vector32 value)
    {
        origin = value;
    }

    public float GetLength()
    {
        return length;
    }

    public void SetLength(float value)
    {
        length = value;
    }

    public bool GetVisible()
    {
        return visible;
    }

    public void SetVisible(bool value)
    {
        visible = value;
    }

    public int GetIndex()
    {
        return index;
    }

    public void SetIndex(int value)
    {
        index = value;
    }

    public List<int> GetIndices()
    {
        return indices;
    }

    public void SetIndices(List<int> value)
    {
        indices = value;
    }

    /// <summary>
    /// This count must match the values written below, and ReadProperties reads them back in the
    /// same order, so all three change together.
    /// </summary>
    public short PropertyCount => 8;

    public void WriteProperties(DataWriter writer)
    {
        TypeRegistry.ApplyDepth(writer, PropertyCount);

        // Children and drawable are not written, so a loaded node keeps the ones made by its
        // constructor.
        writer.Write(GetId());
        writer.Write(GetGroupId());
        writer.Write((int)GetKind());
        writer.Write(GetOrigin());
        writer.Write(GetLength());
        writer.Write(GetVisible());
        writer.Write(GetIndex());
        writer.Write(GetIndices());
    }

    public void ReadProperties(ISettingsReader reader)
    {
        TypeRegistry.LoadDepth(reader);

        SetId(reader.GetGuid());
        SetGroupId(reader.GetGuid());
        SetKind((NodeKind2)reader.GetInt());
        SetOrigin(reader.GetPoint());
        SetLength(reader.GetFloat());
        SetVisible(reader.GetBool());
        SetIndex(reader.GetInt());
        SetIndices(reader.GetIntList());
    }

    public List<NodeLinkElement> GetChildren()
    {
        return children;
    }

    public void SetChildren(List<NodeLinkElement> value)
    {
        children = value;
    }

    public FoldableMesh GetDrawable()
    {
        return drawable;
    }

    public void SetDrawable(FoldableMesh value)
    {
        drawable = value;
    }

    public void ApplyScale(float zFlag, bool IsScaleShape, bool isFdnaloadRecycle)
    {
        // A factor of 1 also skips notifying the children.
        if (zFlag == 1)
        {
            return;
        }

        // Only a CanvasSettings drawable is resized and has its length scaled. Other non-Base
        // nodes still notify their links with the unchanged length.
        if (GetDrawable() is CanvasSettings DotNodeData)
        {
            if (IsScaleShape)
            {
                DotNodeData.ScaleBy(zFlag, zFlag, zFlag, GetOrigin());
            }

            SetLength(GetLength() * zFlag);
        }

        if (GetKind() != NodeKind2.Base)
        {
            foreach (NodeLinkElement NodeUV in GetChildren())
            {
                NodeUV.AdjustEndpointWidth(this, GetLength(), false, isFdnaloadRecycle);
            }
        }
    }

    public void Rescale(float zFlag, bool IsScaleShape)
    {
        // Dividing the target by the current length makes a CanvasSettings node end at length
        // zFlag: length 0.4 with zFlag 0.6 gives factor 1.5 and length 0.6. The shape is always
        // scaled, and IsScaleShape is passed on as isFdnaloadRecycle.
        ApplyScale(zFlag / GetLength(), true, IsScaleShape);
    }
}
