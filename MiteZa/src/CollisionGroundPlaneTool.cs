/// <summary>
/// View command that switches collision detection on the ground plane on or off. A change event
/// flips the shared app-settings flag, then Refresh rebuilds the thumbnail, item type and active
/// state from that flag, and a ToggleOptions message is published to other listeners. Labels that
/// fail IsSupported skip all three steps. TriangleSketch supplies the icon and item type while the
/// flag is on, and PreviewIconDrawer while it is off.
/// </summary>
[MenuItemAttribute(CommandCategory.View, "Collision detection on the groundplane shows distances between models when you drag the models. ", 0)]
internal sealed class CollisionGroundPlaneTool : ViewBase
{
    public CollisionGroundPlaneTool() : base(StringPool.GetString(313643750))
    {
        SetTag(StringPool.GetString(313737339));
        SetDescription(StringPool.GetString(313737303));

        // Starts with the item type for the on state. Refresh replaces it once the real flag has
        // been read.
        SetItemType(typeof(TriangleSketch));

        DefaultHeight = 1037;
    }

    public override string GetToolName()
    {
        return ResourceStrings.GetText287() + GetTenantLabel();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.GetText288() + GetTenantLabelNormalized();
    }

    /// <summary>
    /// Both Eldera white labels get the feature with no license. Every other label needs
    /// HasPaidLicense.
    /// </summary>
    public override bool IsSupported()
    {
        if (UiTheme.GetWhiteLabel() == MiteZa.WhiteLabel.Eldera || UiTheme.GetWhiteLabel() == MiteZa.WhiteLabel.ElderaLTE)
        {
            return true;
        }
        return HasPaidLicense();
    }

    protected override void OnChanged(System.EventArgs e)
    {
        base.OnChanged(e);
        // The base handler has already run at this point, but unsupported labels leave the setting
        // untouched.
        if (!IsSupported())
        {
            return;
        }

        PrintSession.GetAppSettings().CollisionDetectionGroundPlane = !PrintSession.GetAppSettings().CollisionDetectionGroundPlane;

        // Refresh has to come after the flip so the icon and active state show the new value
        // before the message goes out.
        Refresh();

        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, false, false, false, false, true));
    }

    public override void Refresh()
    {
        SkiaSharp.SKBitmap skb;

        if (!PrintSession.GetAppSettings().CollisionDetectionGroundPlane)
        {
            skb = IconCache.GetIcon(typeof(PreviewIconDrawer), null);
        }
        else
        {
            skb = IconCache.GetIcon(typeof(TriangleSketch), null);
        }

        RaiseThumbnailChanged(skb);

        if (PrintSession.GetAppSettings().CollisionDetectionGroundPlane)
        {
            SetItemType(typeof(TriangleSketch));
        }
        else
        {
            SetItemType(typeof(PreviewIconDrawer));
        }
        
        SetActive(PrintSession.GetAppSettings().CollisionDetectionGroundPlane);
    }
}
