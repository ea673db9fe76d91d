using System;
using System.Text.Json.Serialization;
using MiteZa.fsettings;

namespace MiteZa.fjobV2.fpixeljob.fjobsinglefile.anycubiczip;

/// <summary>
/// anycubic_photon_resins.pwsp of the Anycubic zip job: the printer the file is sliced for, with
/// the sizes of the three preview images.
/// </summary>
[Serializable]
internal sealed class SettingsManifest
{
    [JsonPropertyName("version")]
    public string Version { get; set; } = "3";

    [JsonPropertyName("machine_type")]
    public MachineTypeManifest awrb { get; set; } = new MachineTypeManifest();

    [JsonPropertyName("machine_extern")]
    public MachineExternManifest MachineExtern { get; set; } = new MachineExternManifest();

    public SettingsManifest()
    {
    }

    public SettingsManifest(Machine machine, PrintProfile profile)
    {
        awrb = new MachineTypeManifest(machine, profile);
        MachineExtern = new MachineExternManifest(machine);
    }
}

/// <summary>
/// "machine_type" of the settings manifest: resolution, pixel and build sizes of the printer, the
/// layer image format and the preview, second preview and cloud preview sizes (width, height).
/// </summary>
[Serializable]
internal sealed class MachineTypeManifest
{
    [JsonPropertyName("version")]
    public string Version { get; set; } = "3";

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("key_suffix")]
    public string KeySuffix { get; set; } = "pwsz";

    /// <summary>
    /// pw0Img when layers are stored as pixel runs, pwszImg when they are stored as outlines.
    /// </summary>
    [JsonPropertyName("key_image_format")]
    public string KeyImageFormat { get; set; } = "pwszImg";

    [JsonPropertyName("res_x")]
    public uint ResolutionX { get; set; }

    [JsonPropertyName("res_y")]
    public uint ResolutionY { get; set; }

    /// <summary>
    /// Pixel width in micrometres.
    /// </summary>
    [JsonPropertyName("xy_pixel")]
    public float PixelWidth { get; set; }

    [JsonPropertyName("xy_pixel_y")]
    public float PixelHeight { get; set; }

    [JsonPropertyName("max_samples")]
    public int MaxSamples { get; set; }

    [JsonPropertyName("print_xsize")]
    public float PrintSizeX { get; set; }

    [JsonPropertyName("print_ysize")]
    public float PrintSizeY { get; set; }

    [JsonPropertyName("print_zsize")]
    public float PrintSizeZ { get; set; }

    [JsonPropertyName("prev_image_size")]
    public int[] awrz { get; set; } = { 224, 168 };

    [JsonPropertyName("prev2_image_size")]
    public int[] awsc { get; set; } = { 336, 252 };

    [JsonPropertyName("cloudprev_imag_size")]
    public int[] awsg { get; set; } = { 800, 600 };

    public MachineTypeManifest()
    {
    }

    public MachineTypeManifest(Machine machine, PrintProfile profile)
    {
        Name = machine.Name ?? string.Empty;
        KeyImageFormat = machine.SliceFormatId == SliceFormat.PWSZ ? "pw0Img" : "pwszImg";
        ResolutionX = (uint)machine.PixelsX;
        ResolutionY = (uint)machine.PixelsY;
        // 68.04 mm over 1440 pixels gives 47.25 micrometres.
        PixelWidth = machine.SizeX / machine.PixelsX * 1000f;
        PixelHeight = machine.SizeY / machine.PixelsY * 1000f;
        MaxSamples = PrintProfile.GetSampleCount(profile.AntiAliasing);
        PrintSizeX = machine.SizeX;
        PrintSizeY = machine.SizeY;
        PrintSizeZ = machine.SizeZ;
    }
}

/// <summary>
/// "machine_extern" of the settings manifest: the name the printer shows for itself.
/// </summary>
[Serializable]
internal sealed class MachineExternManifest
{
    [JsonPropertyName("version")]
    public string Version { get; set; } = "3";

    [JsonPropertyName("alias")]
    public string Alias { get; set; } = string.Empty;

    public MachineExternManifest()
    {
    }

    public MachineExternManifest(Machine machine)
    {
        Alias = machine.Name ?? string.Empty;
    }
}
