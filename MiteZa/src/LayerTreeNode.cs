/*
 * Tree node for one layer of a print job, with a single icon that shows and flips the layer's
 * visibility. The icon's image, text and click action are this node's own methods. A click looks
 * up the owning job by FParentObjectId before it changes anything.
 */
using System;
using System.Linq;
using FTreeListObjects;
using SkiaSharp;

/// <summary>
/// Tree node for a single layer of a print job, with an icon that toggles its visibility.
/// </summary>
internal sealed class LayerTreeNode : FTreeNode
{
    public LayerTreeNode(string name, int zeroBasedLayerNr, Guid parentObjectId) : base(name, default(Guid?))
    {
        ZeroBasedLayerNr = zeroBasedLayerNr;
        FParentObjectId = parentObjectId;
        FIcon1 = new FTreeIcon(GetIconBitmap, GetIconText, ToggleVisibility, ResourceStrings.GetString160(), null);
        FTreeIcons.Add(FIcon1);
    }

    public int ZeroBasedLayerNr { get; set; }

    public Guid FParentObjectId { get; set; }

    public bool FVisible { get; set; }

    public SKBitmap GetIconBitmap()
    {
        if (FVisible)
        {
            return IconCache.GetIcon(typeof(RingIcon), null);
        }
        return IconCache.GetIcon(typeof(GradientSample), null);
    }

    public string GetIconText()
    {
        return StringPool.GetString(313607368) + FVisible.ToString();
    }

    public void ToggleVisibility()
    {
        // When no job matches FParentObjectId, the method returns before FVisible changes, so the
        // icon keeps its state.
        PrintJob job = PrintSession.Markers.FirstOrDefault(j => j.GetJobId() == FParentObjectId);
        if (job == null)
        {
            return;
        }
        FVisible = !FVisible;
        // The job receives the zero-based layer number, and then the scene centre, the slice state
        // and the options are refreshed in that order.
        job.SetLayerCount(ZeroBasedLayerNr);
        PrintSession.History.RecalculateCenter();
        PrintSession.RefreshSliceState();
        MessageBus.GetInstance().Publish(new ToggleOptions());
    }
}
