/*
 * Holds build volume sizes in millimetres and resolutions in micrometres for JSON serialization.
 * FillFromMachine fills any missing group from the current machine and print profile. It fills the
 * sizes first because the X and Y resolutions are computed from them.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

internal sealed class MachineProfile
{
    public float sizeX_mm { get; set; }

    public float sizeY_mm { get; set; }

    public float sizeZ_mm { get; set; }

    public float resolutionX_um { get; set; }

    public float resolutionY_um { get; set; }

    public float resolutionZ_um { get; set; }

    /// <summary>
    /// Keeps JSON keys that match no property, so they can be written back out again.
    /// </summary>
    [JsonExtensionData]
    public Dictionary<string, JsonElement> ExtraValues { get; set; }

    public void FillFromMachine()
    {
        // If any one axis is zero, all three sizes are replaced. Values that were already set are
        // overwritten too.
        if (this.sizeX_mm == 0f || this.sizeY_mm == 0f || this.sizeZ_mm == 0f)
        {
            this.sizeX_mm = PrintSession.GetCurrentMachine().SizeX;
            this.sizeY_mm = PrintSession.GetCurrentMachine().SizeY;
            this.sizeZ_mm = PrintSession.GetCurrentMachine().SizeZ;
        }
        if (this.resolutionX_um == 0f || this.resolutionY_um == 0f || this.resolutionZ_um == 0f)
        {
            // This uses the sizes settled just above. For example, 120 mm across 1920 pixels gives
            // 120 × 1000 / 1920 = 62.5 µm.
            this.resolutionX_um = this.sizeX_mm * 1000f / PrintSession.GetCurrentMachine().PixelsX;
            this.resolutionY_um = this.sizeY_mm * 1000f / PrintSession.GetCurrentMachine().PixelsY;
            this.resolutionZ_um = PrintSession.GetCurrentPrintProfile().LayerThickness;
        }
    }
}
