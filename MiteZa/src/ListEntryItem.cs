/*
 * A list view row that carries an arbitrary payload, a thumbnail, a hash and detail strings. Its
 * text and sub items are built from pooled strings.
 */
using System.Windows.Forms;

public sealed class ListEntryItem : ListViewItem
{
    private object _Data;
    public System.Drawing.Image Thumbnail;
    public string[] Details;
    public string Hash;
    public ListEntryItem(object data, System.Drawing.Image image, string hash, string[] text) : base()
    {
        SetPayload(data);
        Thumbnail = image;
        Details = text;
        Hash = hash;
        base.Text = StringPool.GetString(313526171);
        SubItems.Add(StringPool.GetString(313526159));
        // An extra sub item is added only when a thumbnail is given.
        if (image != null)
            SubItems.Add(StringPool.GetString(313526147));
        // Adds one sub item per detail string. With three strings, i runs 2, 3, 4, giving the
        // pooled prefix followed by 2, 3 and 4. A null text throws here.
        for (int i = 2; i <= text.Length + 1; i++)
        {
            SubItems.Add(StringPool.GetString(313524343) + i.ToString());
        }
    }
    public object GetPayload()
    {
        return _Data;
    }
    public void SetPayload(object value)
    {
        _Data = value;
    }
}
