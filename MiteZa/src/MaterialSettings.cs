using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

/// <summary>
/// The material block (materialParameters) of the model-cache project file: its name, cost and
/// density per mm³, currency, colour as "#RRGGBB..." text and the XY shrink ratios. Unknown keys
/// are kept in ExtraValues.
/// </summary>
internal sealed class MaterialSettings
{
    public string name { get; set; }

    public float cost_mm3 { get; set; }

    public string costCurrency { get; set; }

    public float density_kg_mm3 { get; set; }

    public string color { get; set; }

    public float shrinkRatioX { get; set; }

    public float shrinkRatioY { get; set; }

    [JsonExtensionData]
    public Dictionary<string, JsonElement> ExtraValues { get; set; }
}
