using System.Collections.Generic;

/// <summary>
/// This class encapulates the display settings of a toolbar and its items.
/// </summary>
internal sealed class ToolbarDefinition
{
    /// <summary>
    /// Name of the tool
    /// </summary>
    private string title;

    /// <summary>
    /// Defines if this tool is active
    /// </summary>
    public bool IsActive;

    /// <summary>
    /// Items in this tool.
    /// </summary>
    private List<DocumentBase> subItems = new List<DocumentBase>();

    /// <summary>
    /// This property holds if the tool can be deleted through the UI.
    /// </summary>
    private bool deletable = true;

    /// <summary>
    /// This property controls if the tool can be shown in the menu
    /// </summary>
    private bool shownInMenu = true;

    /// <summary>
    /// Holds if you want to show the toolbar in the toolbar tab.
    /// </summary>
    private bool shownInToolbar = true;

    /// <summary>
    /// By default a toolbar is shown in the menu and the toolbar tab, can be deleted and is active.
    /// </summary>
    public ToolbarDefinition(string name, bool showInMenu = true, bool showInToolbar = true, bool canDelete = true, bool isActive = true)
    {
        // Starts with an empty item list, so GetSubItems never returns null unless SetSubItems is
        // given null.
        SetSubItems(new List<DocumentBase>());
        SetTitle(name);
        SetShownInMenu(showInMenu);
        SetShownInToolbar(showInToolbar);
        SetDeletable(canDelete);
        IsActive = isActive;
    }

    /// <summary>
    /// Name of the tool
    /// </summary>
    public string GetTitle() => title;
    /// <summary>
    /// Name of the tool
    /// </summary>
    public void SetTitle(string value) => title = value;

    /// <summary>
    /// Items in this tool.
    /// </summary>
    public List<DocumentBase> GetSubItems() => subItems;
    /// <summary>
    /// Items in this tool.
    /// </summary>
    public void SetSubItems(List<DocumentBase> value) => subItems = value;
    /// <summary>
    /// This property holds if the tool can be deleted through the UI.
    /// </summary>
    public bool IsDeletable() => deletable;
    /// <summary>
    /// This property holds if the tool can be deleted through the UI.
    /// </summary>
    public void SetDeletable(bool value) => deletable = value;
    /// <summary>
    /// This property controls if the tool can be shown in the menu
    /// </summary>
    public bool IsShownInMenu() => shownInMenu;
    /// <summary>
    /// This property controls if the tool can be shown in the menu
    /// </summary>
    public void SetShownInMenu(bool value) => shownInMenu = value;
    /// <summary>
    /// Holds if you want to show the toolbar in the toolbar tab.
    /// </summary>
    public bool IsShownInToolbar() => shownInToolbar;
    /// <summary>
    /// Holds if you want to show the toolbar in the toolbar tab.
    /// </summary>
    public void SetShownInToolbar(bool value) => shownInToolbar = value;

    /// <summary>
    /// Copies the title, items and flags into a new settings toolbar; IsActive is not copied. The
    /// item list is passed as is, so later changes to it may be seen by the toolbar.
    /// </summary>
    public MiteZa.fsettings.FToolbar BuildToolbar()
    {
        var toolbar = new MiteZa.fsettings.FToolbar(GetTitle());
        toolbar.SetCommands(GetSubItems());
        toolbar.DeleteAble = IsDeletable();
        toolbar.ShowInMenu = IsShownInMenu();
        toolbar.ShowInToolbar = IsShownInToolbar();
        return toolbar;
    }

}
