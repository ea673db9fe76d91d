/// <summary>
/// Registers a support-menu command that, once the multiple-selection check passes, builds one
/// SupportConnector anchored on the first visible model. It then links the connector to every
/// visible model's id, applies a clone of the current support profile's base connector settings,
/// and records the result as one document action.
/// </summary>
[MenuItem(CommandCategory.Supports, "The base connector can be added to multiple parts on your build table. It can only be added when you are not inside supporting view mode. Select multiple parts and click the connector button to add this item. It will help you to easily peel all your parts from your build table. ", 0)]
internal sealed class ConnectorCommand : ToolWindowBase
{
    public ConnectorCommand() : base(StringPool.GetString(313601563))
    {
        SetTag(StringPool.GetString(313722594));
        SetDescription(StringPool.GetString(313740413));
        SetItemType(typeof(MarkerOverlay2));
        SetCategory(ResourceStrings.GetText162());
    }

    public override string GetToolName()
    {
        return ResourceStrings.GetText160();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.GetText161();
    }

    /// <summary>
    /// Joins the selected parts with base connector bars (SupportConnector) built from the support
    /// profile's base connector settings; the connector hangs under the first selected part.
    /// </summary>
    protected override void OnChanged(System.EventArgs e)
    {
        base.OnChanged(e);
        // When the check returns false, nothing is built or recorded.
        if (!SelectionHelper.SelectMultipleOrWarn(false))
            return;
        System.Collections.Generic.List<MiteZa.objects.StlModel> models = PrintSession.GetVisibleModels();
        SupportConnector connector = new SupportConnector(models[0], null, GetToolName());
        // Ids follow the order of the visible-model list, so the anchor model's id comes first.
        connector.SetPointIds(models.ConvertAll(m => m.Id));
        connector.ApplySettings(PrintSession.GetCurrentSupportProfile().SupportBaseConnectorSetting.Clone());
        // The connector is recorded bound to models[0], so it joins the document as one action.
        PrintSession.ActiveDocument.RecordAction(new ElementBinding(models[0], connector), false);
    }
}
