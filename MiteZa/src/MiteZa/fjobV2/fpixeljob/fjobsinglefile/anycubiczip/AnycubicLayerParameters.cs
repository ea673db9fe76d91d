using System;
using System.Text.Json.Serialization;
using MiteZa.fsettings;

namespace MiteZa.fjobV2.fpixeljob.fjobsinglefile.anycubiczip;

/// <summary>
/// One entry of "paras" in layers_controller.conf: the exposure, index, bottom height, thickness
/// and lift of one layer. Times are in seconds and speeds in mm/s, the units of the format.
/// </summary>
[Serializable]
internal sealed class AnycubicLayerParameters
{
    [JsonPropertyName("exposure_time")]
    public float avui { get; set; }

    [JsonPropertyName("layer_index")]
    public uint avuj { get; set; }

    /// <summary>
    /// Z of the bottom of the layer in mm.
    /// </summary>
    [JsonPropertyName("layer_minheight")]
    public float avuk { get; set; }

    [JsonPropertyName("layer_thickness")]
    public float avul { get; set; }

    /// <summary>
    /// Lift height in mm.
    /// </summary>
    [JsonPropertyName("zup_height")]
    public float avum { get; set; }

    /// <summary>
    /// Lift speed in mm/s.
    /// </summary>
    [JsonPropertyName("zup_speed")]
    public float avun { get; set; }

    public AnycubicLayerParameters()
    {
    }

    /// <summary>
    /// Values of the layer at the zero-based index as the profile prints it: bottom layers take
    /// the bottom exposure and lift. The profile has milliseconds and mm/min.
    /// </summary>
    public AnycubicLayerParameters(Machine machine, PrintProfile profile, int index)
    {
        bool bottom = index < profile.ExposureNrOfBottomLayers;
        float thickness = profile.GetLayerThicknessMm();
        avui = (bottom ? profile.ExposureTimeBottom : profile.ExposureTime) / 1000f;
        avuj = (uint)index;
        avuk = index * thickness;
        avul = thickness;
        avum = bottom ? profile.ZLiftDistanceBottom : profile.ZLiftDistance;
        avun = (bottom ? profile.ZLiftSpeedBottom : profile.ZLiftSpeed) / 60f;
    }
}
