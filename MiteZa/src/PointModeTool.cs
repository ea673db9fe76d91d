/// <summary>
/// Menu tool in the View category that switches the print session between normal and point
/// projection. Each change event picks the new ViewMode from whether the tool was already active.
/// Refresh marks the tool active again whenever the session is already in point mode.
/// </summary>
[MenuItem(CommandCategory.View, @"You can also change the viewing mode to 'point' mode. This will only show the support's contact points on the object. You can drag these freely and they will snap back to the object to stay attached.", 0)]
internal sealed class PointModeTool : SetupBase
{
    public PointModeTool() : base(StringPool.GetString(313774795))
    {
        SetTag(StringPool.GetString(313704283));
        SetDescription(StringPool.GetString(313704283));
        SetItemType(typeof(BasicGeometryFigure));
        SetKey(MiteZa.fservices.KeyService.FKey.F3 | MiteZa.fservices.KeyService.FKey.A | MiteZa.fservices.KeyService.FKey.Control);
    }

    public override string GetToolName()
    {
        return ResourceStrings.ResourceString313704283();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceString313704283();
    }

    protected override void OnChanged(System.EventArgs e)
    {
        base.OnChanged(e);
        // When already active, the mode goes back to Normal; otherwise the tool is first marked
        // active and the mode becomes Points. ToggleOptions is published in both cases.
        if (IsActive())
        {
            RegisterSettings();
            PrintSession.ProjectionMode = ViewMode.Normal;
        }
        else
        {
            RegisterSettings();
            SetActive(true);
            PrintSession.ProjectionMode = ViewMode.Points;
        }
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions());
    }

    public override void Refresh()
    {
        if (PrintSession.ProjectionMode == ViewMode.Points)
        {
            SetActive(true);
        }
    }
}
