/*
 * Static rules for a machine's print profiles: toggling the default flag, checking and setting
 * integer rights, adjusting the four permission flags, gating export, and working out a price. A
 * right of 0 counts as missing, and InitRightsFromSettings writes only 1 or 3. Price starts from
 * Cost*Volume/1,000,000 and is replaced by a formula result only when a formula is present, a
 * calculator is given and compiling it returns an empty message. A profile formula with
 * OverridePrice wins over the machine formula, and ApplyPriceFormat compiles the same choice ahead
 * of time.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

internal static class PrintProfileRules
{
    /// <summary>
    /// Every other profile loses its default flag while the matching one flips, so toggling the
    /// same id twice leaves no default; an unknown id clears them all.
    /// </summary>
    public static void ToggleDefaultProfile(MiteZa.fsettings.Machine machine, Guid profileId)
    {
        foreach (MiteZa.fsettings.PrintProfile printprofile in machine.printprofiles)
        {
            if (printprofile.PId != profileId)
            {
                printprofile.Default = false;
            }
            else
            {
                printprofile.Default = !printprofile.Default;
            }
        }
    }

    public static bool ProfileNameMatches(string path, MiteZa.fsettings.PrintProfile prof)
    {
        // Writes the profile to path as JSON and returns the result of SaveJson.
        return JsonFile.SaveJson(prof, path, true);
    }

    /// <summary>
    /// True as soon as any of the fourteen rights equals 0.
    /// </summary>
    public static bool HasMissingRights(MiteZa.fsettings.PrintProfile prof)
    {
        if (prof.RightsGeneralProperties == 0)
        {
            return true;
        }
        if (prof.RightsLayerThickness == 0)
        {
            return true;
        }
        if (prof.RightsOtherPrintParameters == 0)
        {
            return true;
        }
        if (prof.RightsDlp == 0)
        {
            return true;
        }
        if (prof.RightsSla == 0)
        {
            return true;
        }
        if (prof.RightsZBleedCorrection == 0)
        {
            return true;
        }
        if (prof.RightsShrinkageCorrection == 0)
        {
            return true;
        }
        if (prof.RightsAntiAliasing == 0)
        {
            return true;
        }
        if (prof.RightsXYCorrection == 0)
        {
            return true;
        }
        if (prof.RightsCurveReduction == 0)
        {
            return true;
        }
        if (prof.RightsPixelDimming == 0)
        {
            return true;
        }
        if (prof.RightsAntiAliasing3D == 0)
        {
            return true;
        }
        if (prof.RightsNonLinearFilter == 0)
        {
            return true;
        }
        if (prof.RightsCustomSettings == 0)
        {
            return true;
        }
        return false;
    }

    public static void UpdateProfilePermissions(MiteZa.fsettings.PrintProfile prof)
    {
        // When all four flags are off, an unlocked profile gets all four turned on, and a locked
        // one is left as it is. Mixed flags are never changed.
        if (!prof.PCanCopy && !prof.PCanDelete && !prof.PCanEdit && !prof.PCanExport)
        {
        if (!prof.PLocked)
        {
            prof.PCanDelete = true;
            prof.PCanCopy = true;
            prof.PCanEdit = true;
            prof.PCanExport = true;
        }
        return;
        }
        // All four on while locked means all four are turned off.
        if (prof.PCanCopy && prof.PCanDelete && prof.PCanEdit && prof.PCanExport && prof.PLocked)
        {
            prof.PCanDelete = false;
            prof.PCanCopy = false;
            prof.PCanEdit = false;
            prof.PCanExport = false;
        }
    }

    public static void CopyRightsFromMachine(MiteZa.fsettings.PrintProfile ppr, MiteZa.fsettings.Machine m)
    {
        // Values are copied as they are, including 0, which HasMissingRights then reports as
        // missing.
        ppr.RightsGeneralProperties = m.MRightsGeneralProperties;
        ppr.RightsLayerThickness = m.MRightsLayerThickness;
        ppr.RightsOtherPrintParameters = m.MRightsOtherPrintParameters;
        ppr.RightsDlp = m.MRightsDlp;
        ppr.RightsSla = m.MRightsSla;
        ppr.RightsZBleedCorrection = m.MRightsZBleedCorrection;
        ppr.RightsShrinkageCorrection = m.MRightsShrinkageCorrection;
        ppr.RightsAntiAliasing = m.MRightsAntiAliasing;
        ppr.RightsXYCorrection = m.MRightsXYCorrection;
        ppr.RightsCurveReduction = m.MRightsCurveReduction;
        ppr.RightsPixelDimming = m.MRightsPixelDimming;
        ppr.RightsAntiAliasing3D = m.MRightsAntiAliasing3D;
        ppr.RightsNonLinearFilter = m.MRightsNonLinearFilter;
        ppr.RightsCustomSettings = m.MRightsCustomSettings;
    }

    public static void InitRightsFromSettings(MiteZa.fsettings.Machine m, MiteZa.fsettings.PrintProfile ppr)
    {
        // General properties always get 1; every other right is 1 when its machine flag is true
        // and 3 otherwise.
        ppr.RightsGeneralProperties = 1;
        ppr.RightsLayerThickness = ((!m.SectionLayerThickness) ? 3 : 1);
        ppr.RightsOtherPrintParameters = ((!m.SectionOtherPrintParameters) ? 3 : 1);
        ppr.RightsDlp = ((!m.SectionMovementExposureDlp) ? 3 : 1);
        ppr.RightsSla = ((!m.SectionMovementExposureSla) ? 3 : 1);
        ppr.RightsZBleedCorrection = ((!m.SettingZBleedCorrection) ? 3 : 1);
        ppr.RightsShrinkageCorrection = ((!m.SettingShrinkageScaling) ? 3 : 1);
        ppr.RightsAntiAliasing = ((!m.SettingAntiAliasing) ? 3 : 1);
        ppr.RightsXYCorrection = ((!m.SettingXYCorrection) ? 3 : 1);
        ppr.RightsCurveReduction = ((!m.SettingCurveReduction) ? 3 : 1);
        ppr.RightsPixelDimming = ((!m.SettingPixelDimming) ? 3 : 1);
        ppr.RightsAntiAliasing3D = ((!m.SettingAntiAliasing3D) ? 3 : 1);
        ppr.RightsNonLinearFilter = ((!m.SettingNonLinearFilter) ? 3 : 1);
        ppr.RightsCustomSettings = ((!m.SettingCustomSettings) ? 3 : 1);
    }

    public static bool CanExportUnlocked(MiteZa.fsettings.PrintProfile choice)
    {
        // Debug mode blocks export before the lock and permission flags are looked at.
        if (UiTheme.GetDebugMode())
        {
            return false;
        }
        if (choice.PLocked)
        {
            return false;
        }
        if (!choice.PCanExport)
        {
            return false;
        }
        return true;
    }

    public static void ApplyPriceFormat(MiteZa.fsettings.Machine m, MiteZa.fsettings.PrintProfile ppr, TemplateRenderer calc)
    {
        // With neither formula present the calculator is left as it is.
        if (ppr.OverridePrice && !string.IsNullOrEmpty(ppr.PriceFormula))
        {
            calc.CompileFormula(ppr.PriceFormula);
        }
        else if (!string.IsNullOrEmpty(m.DisplayPriceFormula))
        {
            calc.CompileFormula(m.DisplayPriceFormula);
        }
    }

    public static float CalculatePrice(MiteZa.fsettings.Machine m, MiteZa.fsettings.PrintProfile ppr, PartGeometry fr, TemplateRenderer calc)
    {
        // Example: Cost 2 and Volume 500000 give 2*500000/1000000 = 1.0.
        float num = ppr.Cost * fr.Volume / 1000000f;
        if (string.IsNullOrEmpty(m.DisplayPriceFormula) && (!ppr.OverridePrice || string.IsNullOrEmpty(ppr.PriceFormula)))
        {
            return num;
        }
        if (calc == null)
        {
            return num;
        }
        string text = m.DisplayPriceFormula;
        if (ppr.OverridePrice && !string.IsNullOrEmpty(ppr.PriceFormula))
        {
            text = ppr.PriceFormula;
        }
        // A non-empty message from CompileFormula falls back to the base price.
        if (!string.IsNullOrEmpty(calc.CompileFormula(text)))
        {
            return num;
        }
        // Profile and geometry are added as sources only after a successful compile, and then the
        // last value is read.
        calc.AddSource(ppr);
        calc.AddSource(fr);
        return calc.GetLastValue();
    }
}
