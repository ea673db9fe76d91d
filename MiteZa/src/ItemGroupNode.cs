/*
 * Tree node for one settings group that turns the group's settings properties into editable
 * layouts and writes edits back. The constructor gathers the properties once for the given group
 * and formats. Activate builds one layout per format against the current app settings and passes
 * them to the handle. CanActivate copies each property's provided value into the app settings and
 * reports whether any had differed, and Reset only refreshes the handle.
 */
using System;
using System.Collections.Generic;

internal sealed class ItemGroupNode : TreeItemBase
{
    private ItemContainer container;
    private List<SettingsFormat> formats;
    private List<SettingsPropertyAttribute> properties;
    private List<INamedObject> items = new List<INamedObject>();

    public ItemGroupNode(string name, string menuText, ItemContainer aContainer, List<SettingsFormat> aFormats, Type slicerType = null) : base(name, menuText, slicerType, null)
    {
        this.SetContainer(aContainer);
        this.SetFormats(aFormats);
        // The property list is fixed here; each later activation reuses it.
        this.SetProperties(SettingsPropertyAttribute.GetSettingsProperties(aContainer, aFormats));
    }

    ItemContainer GetContainer()
    {
        return container;
    }

    void SetContainer(ItemContainer value)
    {
        container = value;
    }

    List<SettingsFormat> GetFormats()
    {
        return formats;
    }

    void SetFormats(List<SettingsFormat> value)
    {
        formats = value;
    }

    List<SettingsPropertyAttribute> GetProperties()
    {
        return properties;
    }

    void SetProperties(List<SettingsPropertyAttribute> value)
    {
        properties = value;
    }

    /// <summary>
    /// Rebuilds the items list, so each activation shows one layout for every format.
    /// </summary>
    public override void Activate()
    {
        // Clearing first keeps a repeated activation from appending a second set of layouts.
        items.Clear();
        foreach (SettingsFormat format in GetFormats())
        {
            Label2 layout = ReflectionMapper.BuildLayout(GetProperties(), format, PrintSession.GetAppSettings());
            items.Add((INamedObject)layout);
        }

        GetHandle().AddItems(items);
    }

    public override void Deactivate()
    {
    }

    public override bool CanActivate()
    {
        // There is no early exit: every property is written even after a change has been found.
        bool flag = false;
        foreach (SettingsPropertyAttribute property in GetProperties())
        {
            // The change check runs before this property's write, so it compares against the
            // stored value as it was.
            if (property.IsValueChanged(PrintSession.GetAppSettings()))
            {
                flag = true;
            }

            property.WriteValue(PrintSession.GetAppSettings(), property.ValueProvider());
        }

        return flag;
    }

    public override void Reset()
    {
        GetHandle().Refresh();
    }
}
