/// <summary>
/// Base for tool documents that cannot be deleted and share one category. DisableToolbarItems
/// deactivates all seven view toolbar commands: default, top, left, bottom, front, isometric and
/// switch.
/// </summary>
internal abstract class ToolWindowBase : DocumentBase
{
    public ToolWindowBase(string name) : base(name)
    {
        SetCategory(ResourceStrings.GetString154());
        SetDeletable(false);
    }

    public void DisableToolbarItems()
    {
        ToolbarCommands.DefaultView.SetActive(false);
        ToolbarCommands.TopView.SetActive(false);
        ToolbarCommands.LeftView.SetActive(false);
        ToolbarCommands.BottomView.SetActive(false);
        ToolbarCommands.FrontView.SetActive(false);
        ToolbarCommands.IsometricView.SetActive(false);
        ToolbarCommands.SwitchView.SetActive(false);
    }
}
