/// <summary>
/// A menu action that switches the view to perspective. The constructor sets its name, tag,
/// description, item type and key flags, then freezes it. When OnChanged fires, it runs the base
/// handler, disables toolbar items, marks itself active and calls ResetCamera with no overrides.
/// ResetCamera writes the view mode, scale and camera points into PrintSession, then publishes a
/// ToggleOptions message.
/// </summary>
[MenuItem(CommandCategory.View, "Switch the view to perspective view.", 0)]
internal sealed class PerspectiveViewAction : ToolWindowBase
{
    public PerspectiveViewAction()
        : base(StringPool.GetString(313774366))
    {
        SetTag(StringPool.GetString(313727708));
        SetDescription(StringPool.GetString(313727708));
        SetItemType(typeof(SupportDefaults));
        SetKey(MiteZa.fservices.KeyService.FKey.Escape | MiteZa.fservices.KeyService.FKey.F1 | MiteZa.fservices.KeyService.FKey.F3 | MiteZa.fservices.KeyService.FKey.F7 | MiteZa.fservices.KeyService.FKey.A | MiteZa.fservices.KeyService.FKey.Control);
        this.SetFrozen(true);
    }

    public override string GetToolName()
    {
        return ResourceStrings.ResourceString313727708();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceString313727708();
    }

    protected override void OnChanged(System.EventArgs e)
    {
        base.OnChanged(e);

        this.DisableToolbarItems();
        this.SetActive(true);
        // Both arguments default to null, so ResetCamera keeps its computed SliceTop and a zero
        // MinPoint.
        this.ResetCamera(default, default);
    }

    public void ResetCamera(System.Nullable<Vector32> top, System.Nullable<Vector32> minPoint)
    {
        // Without a current machine, nothing in PrintSession is changed and no message is
        // published.
        if (PrintSession.GetCurrentMachine() == null)
        {
            return;
        }

        PrintSession.SupportMode = ViewMode2.Perspective;
        PrintSession.ScaleX = 1f;
        PrintSession.ScaleY = 1f;

        // SliceTop backs off along the axis of the smaller horizontal size, by three times that
        // size, at height SizeZ; for SizeX 200, SizeY 120, SizeZ 250 it is (0, -360, 250), while
        // SizeX 120, SizeY 200 gives (-360, 0, 250).
        PrintSession.SliceTop = new Vector32(0f, -3f * PrintSession.GetCurrentMachine().SizeY, PrintSession.GetCurrentMachine().SizeZ);
        if (PrintSession.GetCurrentMachine().SizeY > PrintSession.GetCurrentMachine().SizeX)
        {
            PrintSession.SliceTop = new Vector32(-3f * PrintSession.GetCurrentMachine().SizeX, 0f, PrintSession.GetCurrentMachine().SizeZ);
        }

        // A given top replaces the computed point entirely.
        if (top != null)
        {
            PrintSession.SliceTop = top.Value;
        }

        PrintSession.SliceBottom = Vector32.Up;
        PrintSession.MinPoint = Vector32.Zero;

        if (minPoint != null)
        {
            PrintSession.MinPoint = minPoint.Value;
        }

        // Published last, after every PrintSession value above has been assigned.
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, false, true, true, false, true));
    }
}
