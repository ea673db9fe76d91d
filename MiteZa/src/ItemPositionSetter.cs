/// <summary>
/// Named vec3 uniform that uploads a vector's three components through the device service, doing
/// nothing while Index is negative.
/// </summary>
internal sealed class ItemPositionSetter : LabelledItem
{
    public ItemPositionSetter(string name) : base(name, "vec3")
    {
    }

    public void ApplyPosition(ref Vector32 position)
    {
        if (Index < 0) return;
        AppBootstrap.GetDeviceService().GlUniform3(Index, position.VectorX, position.VectorY,
            position.Z);
    }
}
