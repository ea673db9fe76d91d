/// <summary>
/// Menu entry for the base plate support tool; its name and description both come from the same
/// resource string.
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
}
