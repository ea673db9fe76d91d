/// <summary>
/// Sets an integer GL uniform through the device service, sending booleans as 1 or 0. A negative
/// Index makes both setters return without a GL call.
/// </summary>
internal sealed class ValueWriter : LabelledItem
{
    public ValueWriter(string name) : base(name, "int")
    {
    }

    public void SetValue(int value)
    {
        if (Index < 0)
        {
            return;
        }
        GlApi api = AppBootstrap.GetDeviceService();
        api.GlUniform1Int(Index, value);
    }

    public void SetValue(bool value)
    {
        if (Index < 0)
        {
            return;
        }
        GlApi api = AppBootstrap.GetDeviceService();
        api.GlUniform1Int(Index, value ? 1 : 0);
    }
}
