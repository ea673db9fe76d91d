/*
 * A settings property attribute that adds a caption and sets the inherited IsAdvanced flag.
 * Caption defaults to empty and the flag to false.
 */
using Axtra3D.Bridge.SDK;

internal sealed class LabeledItem : SettingsPropertyAttribute {
    private string caption;
    public LabeledItem(string name, string description, ItemContainer container, SettingsFormat format, string caption = "", bool isAdvanced = false) : base(name, description, container, format) {
        Caption = caption;
        IsAdvanced = isAdvanced;
    }
    public string Caption {
        get { return caption; }
        set => caption = value;
    }
}
