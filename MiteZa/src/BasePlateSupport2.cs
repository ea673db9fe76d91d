/// <summary>
/// A support tool that adds a base plate support under each visible model and records them all as
/// one action in the active document. The constructor gives the tool a tag, description, icon type
/// and category. The tag and description are set from the same pooled string. The name and
/// description overrides both return the same resource text.
/// </summary>
[MenuItem(CommandCategory.Supports, "The base plate support generates a base plate at the bottom of your object. There are different shapes available. You can change the shape after placing the support by selecting the base plate.\r\nAdditionally there is the option to create holes with a specified diameter into your base plate. The holes will be added on a grid as long as they are within the base plate surface. ", 0)]
internal sealed class BasePlateSupport2 : ToolWindowBase
{
    public BasePlateSupport2() : base(StringPool.GetString(313601785))
    {
        SetTag(StringPool.GetString(313736910));
        SetDescription(StringPool.GetString(313736910));
        SetItemType(typeof(CirclePairIcon));
        SetCategory(ResourceStrings.GetText162());
    }

    public override string GetToolName()
    {
        return ResourceStrings.GetText017();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.GetText017();
    }

    /// <summary>
    /// Places the support profile's base plate under each selected part, as the profile's base
    /// plate foot does after automatic supports (SupportBuilder.AddFoot), in one undo step.
    /// </summary>
    protected override void OnChanged(System.EventArgs e)
    {
        base.OnChanged(e);
        // Nothing is built or recorded unless SelectOneOrWarn(true) returns true.
        if (!SelectionHelper.SelectOneOrWarn(true))
            return;
        // One composite node holds every new support, so the document gets a single RecordAction
        // call for the whole batch.
        CompositeNode root = new CompositeNode();
        // The loop runs over the visible models from PrintSession, not over a selection. Each
        // support gets its own Clone() of the current profile's base plate setting rather than the
        // profile's object itself.
        foreach (MiteZa.objects.StlModel model in PrintSession.GetVisibleModels())
            root.Add(new ElementBinding(model, new BasePlateSupport(ResourceStrings.GetText162(), model, (MiteZa.objects.FSupportBasePlateSetting)PrintSession.GetCurrentSupportProfile().SupportBasePlateSetting.Clone())));
        // This is reached even when no model is visible, in which case the recorded composite is
        // empty.
        PrintSession.ActiveDocument.RecordAction(root, false);
    }
}
