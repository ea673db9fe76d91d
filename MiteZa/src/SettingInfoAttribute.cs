using System;

/// <summary>
/// Help text of a machine setting: its title, the page it belongs to, the description (may hold
/// HTML) and its position on that page.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
internal sealed class SettingInfoAttribute : Attribute
{
    private string title;

    private SettingCategory category;

    private string description;

    private int order;

    public SettingInfoAttribute(string title, SettingCategory category, string description, int order)
    {
        Title = title;
        Category = category;
        Description = description;
        Order = order;
    }

    public string Title
    {
        get { return title; }
        set { title = value; }
    }

    public SettingCategory Category
    {
        get { return category; }
        set { category = value; }
    }

    public string Description
    {
        get { return description; }
        set { description = value; }
    }

    public int Order
    {
        get { return order; }
        set { order = value; }
    }
}
