/*
 * Builds the per-layer parameter manifest that is serialized to JSON as "count" and "paras".
 */
using System;
using System.Text.Json.Serialization;
using MiteZa.fsettings;

namespace MiteZa.fjobV2.fpixeljob.fjobsinglefile.anycubiczip;

[Serializable]
internal sealed class LayersControllerManifest
{
    /// <summary>
    /// Starts as an empty array, so a parameterless instance reports Count 0 instead of throwing.
    /// </summary>
    private AnycubicLayerParameters[] layers = Array.Empty<AnycubicLayerParameters>();

    /// <summary>
    /// Count is computed from the array length, so it always matches the layers actually present.
    /// </summary>
    [JsonPropertyName("count")]
    public int Count => Layers.Length;

    [JsonPropertyName("paras")]
    public AnycubicLayerParameters[] Layers
    {
        get
        {
            return layers;
        }
        set
        {
            layers = value;
        }
    }

    public LayersControllerManifest()
    {
    }

    public LayersControllerManifest(Machine machine, PrintProfile printProfile, int count)
    {
        Layers = new AnycubicLayerParameters[count];
        // Creates one entry per zero-based layer index; for example, a count of 3 gives indices 0,
        // 1 and 2.
        for (int index = 0; index < count; index++)
        {
            Layers[index] = new AnycubicLayerParameters(machine, printProfile, index);
        }
    }
}
