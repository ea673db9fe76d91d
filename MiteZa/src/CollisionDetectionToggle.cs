/*
 * Provides a view menu toggle that flips the stored CollisionDetection setting and keeps its icon,
 * item type and active state in step with that setting. The toggle is offered under the two Eldera
 * white labels, or otherwise only with a paid license. When it changes and is supported, it flips
 * the setting, refreshes itself and publishes a ToggleOptions message.
 */
using System;

using DAL;

using MiteZa;

using MiteZa.objects;


[MenuItemAttribute(CommandCategory.View, "Collision detection highlights models that are overlapping (by accident) ", 0)]
internal sealed class CollisionDetectionToggle : ViewBase
{
    public CollisionDetectionToggle()
        : base(StringPool.GetString(313597090))
    {
        SetTag(StringPool.GetString(313739185));
        SetDescription(StringPool.GetString(313739158));

        SetItemType(typeof(ArcIcon2));
        DefaultHeight = 1037;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolName()
    {
        // The name and description are built from a resource text with the tenant label appended.
        return ResourceStrings.GetText285() + GetTenantLabel();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolDescription()
    {
        return ResourceStrings.GetText286() + GetTenantLabelNormalized();
    }

    public override bool IsSupported()
    {
        // Either Eldera white label is supported whether or not a paid license exists.
        if (UiTheme.GetWhiteLabel() == WhiteLabel.Eldera || UiTheme.GetWhiteLabel() == WhiteLabel.ElderaLTE)
            return true;

        return HasPaidLicense();
    }


    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);

        // not visible then we dont want it to execute
        if (!IsSupported())
            return;



        // The setting is flipped first, because Refresh reads it back to choose the icon and
        // active state.
        PrintSession.GetAppSettings().CollisionDetection = !PrintSession.GetAppSettings().CollisionDetection;

        Refresh();

        MessageBus.GetInstance().Publish(new ToggleOptions(true, false, false, false, false, true));

    }

    public override void Refresh()
    {
        // ArcIcon2 is shown when detection is on and MarkerLayer when it is off; the item type
        // below follows the same choice.
        if (PrintSession.GetAppSettings().CollisionDetection)
        {
            RaiseThumbnailChanged(IconCache.GetIcon(typeof(ArcIcon2)));
        }
        else
        {
            RaiseThumbnailChanged(IconCache.GetIcon(typeof(MarkerLayer)));
        }


        SetItemType(PrintSession.GetAppSettings().CollisionDetection ? typeof(ArcIcon2) : typeof(MarkerLayer));

        SetActive(PrintSession.GetAppSettings().CollisionDetection);

    }





}
