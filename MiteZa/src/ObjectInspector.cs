/// <summary>
/// A PropertyGrid that shows the object given to SetTag3 and raises its data-bound event each time
/// the user changes a property value. Several interface accessors are backed by the control's own
/// properties: visibility by Enabled, lock by Visible, order and depth by Height and Width, and
/// parent and group ids by Location's Y and X. Setting them therefore moves, resizes, enables or
/// shows the grid.
/// </summary>
public sealed class ObjectInspector : System.Windows.Forms.PropertyGrid, ITagged, INamedObject
{
    private event System.EventHandler data_bound;
    private string note;
    private int state_code;
    private int kind;

    public ObjectInspector()
    {
        // Each instance gets a fresh GUID as its name and starts with state code 1.
        SetName(System.Guid.NewGuid().ToString());
        SetStateCode(1);
        AutoSize = true;
        HelpVisible = false;
        ToolbarVisible = false;
        MinimumSize = new System.Drawing.Size(100, 500);
        PropertyValueChanged += on_property_value_changed;
    }
    private void on_property_value_changed(object sender, System.Windows.Forms.PropertyValueChangedEventArgs e)
    {
        // Raised with empty args after every grid edit; with no subscribers, nothing happens.
        data_bound?.Invoke(this, System.EventArgs.Empty);
    }
    public void AddDataBound(System.EventHandler handler)
    {
        data_bound += handler;
    }
    public void RemoveDataBound(System.EventHandler handler)
    {
        data_bound -= handler;
    }
    public void SetTag3(object a)
    {
        SelectedObject = a;
    }
    public string GetName()
    {
        return Name;
    }
    public void SetName(string a)
    {
        Name = a;
    }
    public string GetNote()
    {
        return note;
    }
    public void SetNote(string a)
    {
        note = a;
    }
    public bool GetIsVisible()
    {
        return Enabled;
    }
    public void SetIsVisible(bool a)
    {
        Enabled = a;
    }
    public int GetOrder()
    {
        return Height;
    }
    public void SetOrder(int a)
    {
        Height = a;
    }
    public int GetDepth()
    {
        return Width;
    }
    public void SetDepth(int a)
    {
        Width = a;
    }
    public bool GetIsLocked()
    {
        return Visible;
    }
    public void SetIsLocked(bool a)
    {
        Visible = a;
    }
    public int GetParentId()
    {
        return Location.Y;
    }
    public void SetParentId(int a)
    {
        // Location is a struct property, so a new Point is assigned that keeps the other
        // coordinate.
        Location = new System.Drawing.Point(Location.X, a);
    }
    public int GetGroupId()
    {
        return Location.X;
    }
    public void SetGroupId(int a)
    {
        Location = new System.Drawing.Point(a, Location.Y);
    }
    public int GetStateCode()
    {
        return state_code;
    }
    public void SetStateCode(int a)
    {
        state_code = a;
    }
    public object GetTag()
    {
        return Tag;
    }
    public void SetTag(object a)
    {
        Tag = a;
    }
    public int GetKind()
    {
        return kind;
    }
    public void SetKind(int a)
    {
        kind = a;
    }
}
