/*
 * Sets a float shader uniform at Index through the device service. The call is skipped when Index
 * is negative, meaning no uniform slot.
 */
using MiteZa.code;

internal sealed class ItemWeightUpdater : LabelledItem
{
    public ItemWeightUpdater(string name) : base(name, "float")
    {
    }

    public void SetItemWeight(float weight)
    {
        if (Index < 0)
            return;

        GlApi api = AppBootstrap.GetDeviceService();
        api.GlUniform1Float(Index, weight);
    }
}
