/*
 * Writes a print summary as text, one line per value, each a pooled label followed by the value:
 * layer height, bottom-layer count, exposure times, lift distance and speeds, five custom
 * settings, XY compensation, model count, model names and volume. Most values come from the
 * PrintProfile argument, but XY compensation, the models and the volume are read from
 * PrintSession.
 */
using System.IO;
using System.Linq;
using MiteZa;
using MiteZa.fsettings;
using MiteZa.objects;

internal sealed class SettingsWriter
{
    public void WriteSettings(Stream a, PrintProfile PrintProfile, Machine Machine)
    {
        // Disposing the StreamWriter flushes it and also closes the caller's stream a.
        using (StreamWriter streamWriter = new StreamWriter(a))
        {
            // The stored layer thickness is divided by 1000 before formatting, so 50 is written as
            // 0.05.
            double num = (double)PrintProfile.LayerThickness / 1000.0;
            streamWriter.WriteLine(StringPool.GetString(313560672) + num.ToString(StringPool.GetString(313762683)));
            streamWriter.WriteLine(StringPool.GetString(313560655) + PrintProfile.ExposureNrOfBottomLayers.ToString());
            streamWriter.WriteLine(StringPool.GetString(313560626) + PrintProfile.ExposureTimeBottom.ToString());
            streamWriter.WriteLine(StringPool.GetString(313560604) + PrintProfile.ExposureTime.ToString());
            streamWriter.WriteLine(StringPool.GetString(313560589) + PrintProfile.ZLiftDistance.ToString(StringPool.GetString(313763240)));
            streamWriter.WriteLine(StringPool.GetString(313560825) + PrintProfile.ZLiftSpeed.ToString(StringPool.GetString(313763240)));
            streamWriter.WriteLine(StringPool.GetString(313560802) + PrintProfile.ZLiftSpeedRetract.ToString(StringPool.GetString(313763240)));
            streamWriter.WriteLine(StringPool.GetString(313560778) + PrintProfile.CustomSetting1.ToString(StringPool.GetString(313763240)));
            streamWriter.WriteLine(StringPool.GetString(313560749) + PrintProfile.CustomSetting2.ToString(StringPool.GetString(313763240)));
            streamWriter.WriteLine(StringPool.GetString(313560719) + PrintProfile.CustomSetting3.ToString(StringPool.GetString(313763240)));
            streamWriter.WriteLine(StringPool.GetString(313560947) + PrintProfile.CustomSetting4.ToString(StringPool.GetString(313763240)));
            streamWriter.WriteLine(StringPool.GetString(313560922) + PrintProfile.CustomSetting5.ToString(StringPool.GetString(313763240)));
            streamWriter.WriteLine(StringPool.GetString(313560897) + PrintSession.GetCurrentPrintProfile().XYCompensation.ToString(StringPool.GetString(313762683)));
            // This count covers enabled models, while the names line below lists models in Solid
            // or Hollow mode, so the two need not agree.
            streamWriter.WriteLine(StringPool.GetString(313560868) + PrintSession.GetEnabledModels().Count.ToString());
            string text = string.Empty;
            foreach (StlModel fstl in PrintSession.Models.Where((StlModel p) => p.GetMode() == ObjectKind.Solid || p.GetMode() == ObjectKind.Hollow).ToList<StlModel>())
            {
                // Each name is followed by the separator, so models A and B give A, separator, B,
                // separator, and no matching models leave the value empty.
                text = text + fstl.Name + StringPool.GetString(313761014);
            }
            streamWriter.WriteLine(StringPool.GetString(313560846) + text);
            PrintSession.UpdateModelCounts();
            // The print volume that UpdateModelCounts has just recomputed, in millilitres (mm³ / 1000).
            streamWriter.WriteLine(StringPool.GetString(313560833) + (PrintSession.Geometry.Volume / 1000f).ToString(StringPool.GetString(313762683)));
        }
    }
}
