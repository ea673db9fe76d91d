/*
 * Builds a tree node for a print job, mirroring the job's enabled, dirty and busy flags as
 * visible, transparent and selected, with a detail child, a bitmaps group holding one node per
 * bitmap and a slices group holding one node per slice. Three tree icons each pair an image
 * callback and a text callback with an action for visibility, color or transparency. Each action
 * finds the job in PrintSession.Markers whose id equals FObjectId, changes the job and the node's
 * cached field together, and publishes ToggleOptions. LoadFrom refreshes the cached flags and
 * label without rebuilding children.
 */
using System;
using System.Linq;
using FTreeListObjects;
using SkiaSharp;

sealed class SceneObjectNode : FTreeNode
{
    bool _visible;
    public bool FVisible
    {
        get { return _visible; }
        set { _visible = value; }
    }

    SKColor _color;
    public SKColor FColor
    {
        get { return _color; }
        set { _color = value; }
    }

    bool _transparent;
    public bool FTransparent
    {
        get { return _transparent; }
        set { _transparent = value; }
    }

    /// <summary>
    /// The label joins a localized prefix, a pooled separator and the job's format name, and the
    /// job id goes to the base constructor.
    /// </summary>
    public SceneObjectNode(PrintJob job) : base(
        ResourceStrings.LocalizedString1592() + StringPool.GetString(313760777) + job.GetFormatName(), job.GetJobId())
    {
        FVisible = job.GetIsEnabled();
        // Transparency mirrors the job's dirty flag, and the color starts white whatever the job's
        // BackgroundColor is.
        FTransparent = job.GetIsDirty();
        FColor = SKColors.White;
        FSelected = job.GetIsBusy();

        ObjectDetailNode detailNode = new ObjectDetailNode(FObjectId);
        FTreeNode slicesNode = new FTreeNode(ResourceStrings.LocalizedString1592(), null);
        FTreeNode bitmapsNode = new FTreeNode(ResourceStrings.ResourceString313702612(), null);

        for (int i = 0; i < job.SliceCount; i++)
        {
            // Each slice node carries its slice index and the owning job id.
            slicesNode.Add(new LayerTreeNode(job.Slices[i].GetFilenameOrDefault(), i, FObjectId));
        }

        for (int i = 0; i < job.GetBitmaps().Count; i++)
        {
            // For bitmap index 2 the label is the localized prefix, a pooled separator, then "2".
            bitmapsNode.Add(new BitmapTreeNode(ResourceStrings.ResourceString313702632() + StringPool.GetString(313760837) + i.ToString(), i, FObjectId));
        }

        // Children are added as detail, bitmaps, slices, which is not the order they were created
        // in.
        this.FChildren.Add(detailNode);
        this.FChildren.Add(bitmapsNode);
        this.FChildren.Add(slicesNode);

        // Each icon takes an image callback, a text callback, the click action and a localized
        // string.
        FIcon1 = new FTreeIcon(VisibilityIconImage, VisibilityText, ToggleVisibility,
            ResourceStrings.GetString160(), null);
        FTreeIcons.Add(FIcon1);

        FIcon2 = new FTreeIcon(ColorSwatchIcon, ColorHexText, PickColor,
            ResourceStrings.GetText289(), null);
        FTreeIcons.Add(FIcon2);

        FIcon3 = new FTreeIcon(TransparencyIconImage, TransparencyText, ToggleTransparency,
            ResourceStrings.GetString077(), null);
        FTreeIcons.Add(FIcon3);
    }

    /// <summary>
    /// Only flags and label are refreshed; the slice and bitmap children keep the counts from
    /// construction, and the color is reset to white.
    /// </summary>
    public void LoadFrom( PrintJob job )
    {
        FVisible     = job.GetIsEnabled();
        FTransparent = job.GetIsDirty();
        FColor       = SKColors.White;
        FSelected    = job.GetIsBusy();

        base.Update( ResourceStrings.LocalizedString1592() + StringPool.GetString(313760777) + job.GetFormatName() );
    }

    public override void Click()
    {
        base.Click();
        SelectAndNotify();
    }

    public SKBitmap ColorSwatchIcon()
    {
        return SkiaHelpers.CreateCircleIcon( FColor, 18, 18, false );
    }

    public string ColorHexText()
    {
        return SkiaHelpers.ToHexString( FColor );
    }

    public SKBitmap TransparencyIconImage()
    {
        if (!FTransparent)
        {
            return IconCache.GetIcon(typeof(OpaqueIcon), null);
        }
        else
        {
            return IconCache.GetIcon(typeof(TransparentIcon), null);
        }
    }

    public string TransparencyText()
    {
        return FTransparent.ToString() + StringPool.GetString(313607388);
    }

    public void SelectAndNotify()
    {
        // The current selection is cleared before the matching job's layer index is set to zero.
        ToolbarCommands.DeselectAll.ClearSelection(false);

        PrintJob job = PrintSession.Markers.FirstOrDefault(JobMatch);
        // With no matching job the index reset is skipped, but ToggleOptions is still published.
        if (job != null)
        {
            job.SetLayerIndex(0u);
        }

        MessageBus.GetInstance().Publish(new ToggleOptions());
    }

    public SKBitmap VisibilityIconImage()
    {
        if (!FVisible)
        {
            return IconCache.GetIcon(typeof(GradientSample), null);
        }
        else
        {
            return IconCache.GetIcon(typeof(RingIcon), null);
        }
    }

    public string VisibilityText()
    {
        return StringPool.GetString(313607368) + FVisible.ToString();
    }

    public void ToggleVisibility()
    {
        PrintJob job = PrintSession.Markers.FirstOrDefault(JobMatchVisibility);

        // An enabled job that is busy is reset before its enabled flag is flipped off.
        if (job.GetIsEnabled())
        {
            if (job.GetIsBusy())
            {
                job.Reset();
            }
        }

        job.SetIsEnabled(!job.GetIsEnabled());
        // FVisible is flipped rather than re-read from the job, so it matches the job only if both
        // agreed before.
        FVisible = !FVisible;

        // Center and slice state are recomputed after the flag change so they see the new value.
        PrintSession.History.RecalculateCenter();
        PrintSession.RefreshSliceState();

        MessageBus.GetInstance().Publish(new ToggleOptions());
    }

    public void ToggleTransparency()
    {
        PrintJob job = PrintSession.Markers.FirstOrDefault(JobMatchTransparency);

        job.SetIsDirty(!job.GetIsDirty());
        FTransparent = !FTransparent;

        PrintSession.History.RecalculateCenter();
        PrintSession.RefreshSliceState();

        MessageBus.GetInstance().Publish(new ToggleOptions());
    }

    public void PickColor()
    {
        PrintJob job = PrintSession.Markers.FirstOrDefault(JobMatchColor);

        using (IColorMapper dialog = AppBootstrap.Dialogs2.CreateColorDialog())
        {
            SKColor result = dialog.MapColor(FColor);
            // An Empty result leaves both the job's and the node's color unchanged.
            if (result != SKColor.Empty)
            {
                job.BackgroundColor = result;
                // FColor is read back from the job so the cached value matches what the job
                // stores.
                FColor = job.BackgroundColor;
            }
        }

        MessageBus.GetInstance().Publish(new ToggleOptions());
    }

    bool JobMatch(PrintJob job)
    {
        // FirstOrDefault in the callers takes the first job whose id equals this node's id.
        return job.GetJobId().Equals(FObjectId);
    }

    bool JobMatchVisibility(PrintJob job)
    {
        return job.GetJobId() == FObjectId;
    }

    bool JobMatchTransparency(PrintJob job)
    {
        return job.GetJobId() == FObjectId;
    }

    bool JobMatchColor(PrintJob job)
    {
        return job.GetJobId() == FObjectId;
    }
}
