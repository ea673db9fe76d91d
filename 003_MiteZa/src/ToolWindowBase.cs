internal abstract class ToolWindowBase : DocumentBase
{
    /// <summary>
    /// Tool windows are grouped under one category and cannot be deleted by the user.
    /// </summary>
    public ToolWindowBase(string name) : base(name)
    {
        SetCategory(ResourceStrings.GetString154());
        SetDeletable(false);
    }

    /// <summary>
    /// Switches off seven toolbar entries; their order has no effect.
    /// </summary>
    public void DisableToolbarItems()
    {
        ToolbarCommands.ToolbarItem1.SetActive(false);
        ToolbarCommands.ToolbarItem5.SetActive(false);
        ToolbarCommands.ToolbarItem3.SetActive(false);
        ToolbarCommands.ToolbarItem6.SetActive(false);
        ToolbarCommands.ToolbarItem7.SetActive(false);
        ToolbarCommands.ToolbarItem2.SetActive(false);
        ToolbarCommands.ToolbarItem4.SetActive(false);
    }
}
