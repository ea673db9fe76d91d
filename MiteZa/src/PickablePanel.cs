/*
 * Represents a pickable marker anchored at a point of a model, with optional label, item id,
 * parent id and scale. DrawTip draws it through AppContext.Current2 in the helper tip color; Reset
 * draws it gray, tagged with its flags value.
 */
using System;
using MiteZa.objects;
using SkiaSharp;

internal sealed class PickablePanel : IPickable
{
    public Guid? ItemId = null;
    public Guid? ParentId = null;
    public Vector32 anchor = Vector32.Zero;
    public Vector32 alignment = Vector32.Zero;
    public StlModel Owner;
    private string label = string.Empty;
    private float scale;
    private uint flags = 0u;
    private uint mask = 0u;
    public PickablePanel(StlModel owner, Vector32 anchorValue, Vector32 alignmentValue, string labelText = null, Guid? itemId = null, float scaleValue = 0.5f)
    {
        Owner = owner;
        anchor = anchorValue;
        alignment = alignmentValue;
        SetLabel(labelText);
        ItemId = itemId;
        SetScale(scaleValue);
    }

    public PickablePanel(StlModel owner, Vector32 anchorValue, Vector32 alignmentValue, Guid parentId)
    {
        Owner = owner;
        anchor = anchorValue;
        alignment = alignmentValue;
        ParentId = parentId;
        // Scale still holds its default 0 here, so this constructor leaves it at 0.
        SetScale(GetScale());
    }

    public PickablePanel(Vector32 anchorValue, float scaleValue)
    {
        anchor = anchorValue;
        SetScale(scaleValue);
    }

    /// <summary>
    /// Leaves Owner and both ids null, both vectors zero and scale 0.
    /// </summary>
    public PickablePanel()
    {
    }

    public string GetLabel()
    {
        return label;
    }

    public void SetLabel(string value)
    {
        label = value;
    }

    public float GetScale()
    {
        return scale;
    }

    public void SetScale(float value)
    {
        scale = value;
    }

    public void DrawTip()
    {
        AppContext.Current2.DrawFilled(anchor, GetScale(), PrintSession.GetAppSettings().HelperTipColor);
    }

    public uint GetFlags()
    {
        return flags;
    }

    public void SetFlags(uint value)
    {
        flags = value;
    }

    public uint GetMask()
    {
        return mask;
    }

    public void SetMask(uint value)
    {
        mask = value;
    }

    /// <summary>
    /// Matches values in the range from flags up to flags plus the current face count, and only
    /// while the mask equals DragLimits.Selected; e.g. flags 100 and 12 faces match 100 through
    /// 111. The sum is computed as long, so it cannot wrap.
    /// </summary>
    public bool HasFlag(uint value)
    {
        if (value >= GetFlags() && value < GetFlags() + GetId())
        {
            return GetMask() == DragLimits.Selected;
        }

        return false;
    }

    /// <summary>
    /// Returns the face count of AppContext.Current2, not a value kept per instance.
    /// </summary>
    public int GetId()
    {
        return AppContext.Current2.GetFaceCount();
    }

    public void Reset()
    {
        ((IPickable)this).SetPick();
        AppContext.Current2.DrawFilledWithFlags(anchor, GetScale(), SKColors.Gray, GetFlags());
    }
}
