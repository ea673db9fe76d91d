/*
 * Supplies two variables for a layer: an integer quantity from the increment and a scalar from the
 * default override. Each GetVariables call returns a new list.
 */
using System.Collections.Generic;

[LocalizedText("Layer")]
internal sealed class LayerParameters : IVariableProvider
{
    int pValue; float defaultPValue;

    public LayerParameters(int increment, float overrideDefaultPValue)
    {
        pValue = increment;
        defaultPValue = overrideDefaultPValue;
    }

    public List<ConfigEntry> GetVariables()
    {
        List<ConfigEntry> programSettings = new List<ConfigEntry>();
        programSettings.Add(new QuantityItem(StringPool.GetString(313644543), pValue));

        programSettings.Add(new ScalarParameter2(StringPool.GetString(313644529), defaultPValue));
        return programSettings;
    }
}
