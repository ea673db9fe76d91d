/*
 * Finds which white-label brand is installed and applies its theme to the shared static UiTheme
 * state. FindInstalledBrand looks in the directory returned by AppBootstrap.GetEntryDirectory for
 * one marker file per WhiteLabel value. It accepts the first file whose text equals the MD5 token
 * that GetBrandToken computes for that value. ApplyBrand ends the process with exit code 1 when no
 * marker matches. Otherwise it stores the brand, calls UiTheme.ApplyDefaults, and then runs
 * exactly one Configure method chosen by the stored label. Those methods override texts, colours,
 * flags and fields, and append to lists such as sliceFormats, typeKeys and extraLinks, so each
 * brand's result is the defaults plus its own changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa;
using fsettings = MiteZa.fsettings;
using SkiaSharp;

/// <summary>
/// Static and stateless: all results are written into UiTheme, so ApplyBrand must run before any
/// code reads the theme. Running it twice would append list entries a second time unless
/// ApplyDefaults resets those lists.
/// </summary>
internal static class BrandSetup
{
    /// <summary>
    /// Builds the token that a marker file must contain for the given brand. The enum member name
    /// is joined with a pooled string and hashed with CryptoHelper.Md5Hex. The result depends only
    /// on the value, so FindInstalledBrand can recompute it for each candidate. Enum ToString
    /// returns the member name, so renaming a WhiteLabel member changes both its token and its
    /// marker file name, and existing marker files would then stop matching.
    /// </summary>
    public static string GetBrandToken(WhiteLabel remove3DCoreVariable)
    {
        // The member name comes first and the pooled string second. Swapping them, or changing the
        // pooled string, yields a different hash for every brand at once.
        return CryptoHelper.Md5Hex(remove3DCoreVariable.ToString() + StringPool.GetString(313768714));
    }

    /// <summary>
    /// Returns the first brand whose marker file exists and holds exactly that brand's token, or
    /// null when none does. The result is nullable so that ApplyBrand can tell "no brand" apart
    /// from any real enum value.
    /// </summary>
    private static WhiteLabel? FindInstalledBrand()
    {
        // Enum.GetValues returns the members in ascending order of their underlying values. When
        // several valid marker files are present, the brand with the lowest value wins and the
        // rest are never checked.
        foreach (WhiteLabel value in Enum.GetValues(typeof(WhiteLabel)))
        {
            // The token is computed for every value, including those whose file turns out to be
            // missing. This costs one hash per enum member on each call.
            string text = GetBrandToken(value);
            // The path is the entry directory, the platform separator, the member name and a
            // pooled suffix. For example, the BribeTo value is looked up in a file named BribeTo
            // followed by that suffix. The name comes from ToString, so it keeps the member's
            // exact letter case.
            string filename = AppBootstrap.GetEntryDirectory() + FileSystemUtils.GetDirectorySeparator() + value.ToString() + StringPool.GetString(313768929);
            // Equals here is an ordinal, case-sensitive comparison of the whole file text. A
            // trailing newline, extra spaces or a token written in the other letter case makes the
            // file fail to match. If the file exists but cannot be read, ReadAllText throws, and
            // the exception leaves this method and ApplyBrand.
            if (System.IO.File.Exists(filename) && System.IO.File.ReadAllText(filename).Equals(text))
            {
                // Returns immediately, so later enum values are not examined.
                return value;
            }
        }

        // Reached when no enum value had a matching file, including when the directory holds no
        // marker files at all.
        return null;
    }

    /// <summary>
    /// Entry point for branding. It resolves the installed brand, stores it, applies the defaults
    /// and then hands off to the matching Configure method. The dispatch happens after
    /// ApplyDefaults so that each brand's setters overwrite the defaults rather than being
    /// overwritten by them.
    /// </summary>
    public static void ApplyBrand(WhiteLabel? _licenseID)
    {
        // The brand is taken only from the marker files; nothing else in this method chooses it.
        WhiteLabel? whiteLabel = FindInstalledBrand();
        if (!whiteLabel.HasValue)
        {
            // The error is shown through the logger before exiting, so a user sees why the program
            // stops.
            AppBootstrap.GetLogger().ShowError(StringPool.GetString(313768910));
            // Environment.Exit does not return. Because of this, the ApplyDefaults call and the
            // dispatch below run only when a brand was found.
            Environment.Exit(1);
        }
        else
        {
            // Stores the brand before ApplyDefaults. The comparisons below read it back through
            // GetWhiteLabel instead of using the local variable.
            UiTheme.SetWhiteLabel(whiteLabel.Value);
        }

        // Resets the theme to the base values. Every Configure method that calls Add or AddRange
        // on a list appends to what this call leaves there.
        UiTheme.ApplyDefaults();
        // Each branch compares the stored label, calls one Configure method and returns, so at
        // most one brand's settings are applied. There are 42 branches, one for each Configure
        // method in this class. A label with no branch keeps only the defaults.
        if (UiTheme.GetWhiteLabel() == WhiteLabel.BribeTo)
        {
            ConfigureBribeTo();
            return;
        }

        // The G3D value is handled by ConfigurePRIVEVIK, which stores G3D again as its label.
        if (UiTheme.GetWhiteLabel() == WhiteLabel.G3D)
        {
            ConfigurePRIVEVIK();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.Bratelor)
        {
            ConfigureBratelor();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.BrileLor3D)
        {
            ConfigureBrileLor3D();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.CyriBex)
        {
            ConfigureCyriBex();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.Garneria3D)
        {
            ConfigureGarneria3D();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.MiraTix)
        {
            ConfigureMiraTix();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.MicroForm)
        {
            ConfigureMicroForm();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.TalnoNex)
        {
            ConfigureTalnoNex();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.Rensalix)
        {
            ConfigureRensalix();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.MivimexDental)
        {
            ConfigureMivimexDental();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.FENVATO)
        {
            ConfigureFENVATO();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.CalveDor)
        {
            ConfigureCalveDor();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.Telvetix)
        {
            ConfigureTelvetix();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.Ixvetix)
        {
            ConfigureIxvetix();
            return;
        }

        // The Brinolia value is handled by ConfigureFormosa, which stores Brinolia as its label.
        if (UiTheme.GetWhiteLabel() == WhiteLabel.Brinolia)
        {
            ConfigureFormosa();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.Qualavik3D)
        {
            ConfigureQualavik3D();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.DordaNor)
        {
            ConfigureDordaNor();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.CytaRel)
        {
            ConfigureCytaRel();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.Intrepid)
        {
            ConfigureIntrepid();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.Eldera)
        {
            ConfigureEldera();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.ElderaLTE)
        {
            ConfigureElderaLTE();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.Sybelix)
        {
            ConfigureSybelix();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.AlbeRio)
        {
            ConfigureAlbeRio();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.CylaTec)
        {
            ConfigureCylaTec();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.TalroLia)
        {
            ConfigureTalroLia();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.Axtra3d)
        {
            ConfigureAxtra3d();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.Jaltarix)
        {
            ConfigureJaltarix();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.Cyronor3D)
        {
            ConfigureCyronor3D();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.Renvatix3D)
        {
            ConfigureRenvatix3D();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.Lorviro)
        {
            ConfigureLorviro();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.PelvaVio)
        {
            ConfigurePelvaVio();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.ValbeNoCamMC)
        {
            ConfigureValbeNoCamMC();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.ObleTo)
        {
            ConfigureObleTo();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.Melvivio)
        {
            ConfigureMelvivio();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.TorreTro)
        {
            ConfigureTorreTro();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.VelvivikCam)
        {
            ConfigureVelvivikCam();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.RenbeVik)
        {
            ConfigureRenbeVik();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.Ralsarex)
        {
            ConfigureRalsarex();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.RenneNex)
        {
            ConfigureRenneNex();
            return;
        }

        if (UiTheme.GetWhiteLabel() == WhiteLabel.TalroZo)
        {
            ConfigureTalroZo();
            return;
        }

        // This is the last branch. It has no return because nothing follows it, so a WelmeVio
        // brand ends the method here just as the returns above do.
        if (UiTheme.GetWhiteLabel() == WhiteLabel.WelmeVio)
        {
            ConfigureWelmeVio();
        }
    }

    /// <summary>
    /// Sets the eight standard texts, logoScale 0.1 and a full palette drawn from SKColors and RGB
    /// triples. The three-argument SKColor constructor gives an opaque colour, so (127,127,127) is
    /// a fully opaque mid grey. No list is touched, so slice formats, type keys and links stay as
    /// ApplyDefaults left them.
    /// </summary>
    private static void ConfigureBribeTo()
    {
        // Every Configure method stores its own brand with SetWhiteLabel. When called from
        // ApplyBrand, this value equals the one already stored there.
        UiTheme.SetWhiteLabel(WhiteLabel.BribeTo);
        UiTheme.SetPreviewText(StringPool.GetString(313767037));
        UiTheme.SetWatermarkPath(StringPool.GetString(313767023));
        UiTheme.SetFooterText(StringPool.GetString(313767012));
        UiTheme.SetVendorName(StringPool.GetString(313766989));
        UiTheme.SetProductCode(StringPool.GetString(313766976));
        UiTheme.SetDisplayLabel(StringPool.GetString(313766951));
        UiTheme.SetContactLink(StringPool.GetString(313766936));
        UiTheme.SetBrandName(StringPool.GetString(313767167));
        // logoScale is a field assigned directly. Brands that never assign it keep the value from
        // ApplyDefaults. The values used in this class range from 0.05 (Garneria3D, ObleTo,
        // TalroZo) to 0.2 (Axtra3d, Cyronor3D, Lorviro, RenneNex).
        UiTheme.logoScale = 0.1f;
        UiTheme.SetDefaultBackColor(new SKColor(127, 127, 127));
        UiTheme.SetScreenBackColor(SKColors.LightGray);
        UiTheme.SetDefaultGridColor(SKColors.White);
        UiTheme.SetErrorColor(SKColors.Red);
        UiTheme.SetSuccessColor(SKColors.Red);
        UiTheme.SetInfoColor(SKColors.Red);
        UiTheme.SetAlertColor(SKColors.Yellow);
        UiTheme.SetOkColor(new SKColor(32, 250, 32));
        UiTheme.SetSelectionColor(SKColors.Blue);
        // The accent and the empty colour are both IndianRed. Many brands below likewise pass the
        // same value to SetAccentColor and SetEmptyColor.
        UiTheme.SetAccentColor(SKColors.IndianRed);
        UiTheme.SetSecondaryShadeColor(SKColors.LightPink);
        UiTheme.SetEmptyColor(SKColors.IndianRed);
    }

    /// <summary>
    /// Handles the G3D label. It sets only the eight texts and logoScale 0.1, so every colour, flag
    /// and list keeps its default.
    /// </summary>
    private static void ConfigurePRIVEVIK()
    {
        UiTheme.SetWhiteLabel(WhiteLabel.G3D);
        UiTheme.SetPreviewText(StringPool.GetString(313767082));
        UiTheme.SetWatermarkPath(StringPool.GetString(313767067));
        UiTheme.SetFooterText(StringPool.GetString(313767056));
        UiTheme.SetVendorName(StringPool.GetString(313767278));
        UiTheme.SetProductCode(StringPool.GetString(313767269));
        UiTheme.SetDisplayLabel(StringPool.GetString(313767239));
        UiTheme.SetContactLink(StringPool.GetString(313767224));
        UiTheme.SetBrandName(StringPool.GetString(313767194));
        UiTheme.logoScale = 0.1f;
    }

    /// <summary>
    /// Besides the texts and a partial palette, this brand sets the busy flag and the licence text,
    /// appends two slice formats, one type key and two pending warnings, and sets an app
    /// identifier. Its accent and empty colour are the same orange (251,102,12).
    /// </summary>
    private static void ConfigureBratelor()
    {
        UiTheme.SetWhiteLabel(WhiteLabel.Bratelor);
        UiTheme.SetPreviewText(StringPool.GetString(313767373));
        UiTheme.SetWatermarkPath(StringPool.GetString(313767347));
        UiTheme.SetFooterText(StringPool.GetString(313767336));
        UiTheme.SetVendorName(StringPool.GetString(313767548));
        UiTheme.SetProductCode(StringPool.GetString(313767539));
        UiTheme.SetDisplayLabel(StringPool.GetString(313767498));
        UiTheme.SetContactLink(StringPool.GetString(313767487));
        UiTheme.SetBrandName(StringPool.GetString(313767455));
        // SetIsBusy(true) is also called by DordaNor and Axtra3d.
        UiTheme.SetIsBusy(true);
        // Bratelor is the only brand in this class that calls SetLicenseText.
        UiTheme.SetLicenseText(StringPool.GetString(313767623));
        UiTheme.SetDefaultBackColor(new SKColor(255, 227, 210));
        UiTheme.SetAccentColor(new SKColor(251, 102, 12));
        UiTheme.SetEmptyColor(new SKColor(251, 102, 12));
        UiTheme.SetPrimaryShadeColor(new SKColor(3, 160, 227));
        UiTheme.SetSecondaryShadeColor(new SKColor(78, 219, 255));
        // Add appends to the list left by ApplyDefaults. List.Add does not check for duplicates,
        // so a format that is already present would be listed twice.
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.CWS);
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.Png24_MonoScreenXDir);
        // The same pooled pair is added by Renvatix3D, so both brands register the same type key.
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313754037), StringPool.GetString(313767556)));
        // These two warnings are appended to the existing list. Ixvetix, by contrast, assigns a
        // new list.
        UiTheme.pendingWarnings.Add(StringPool.GetString(313767779));
        UiTheme.pendingWarnings.Add(StringPool.GetString(313767756));
        // Sets a brand-specific app identifier. Eldera and ElderaLTE instead set it to
        // string.Empty.
        UiTheme.SetAppIdentifier(StringPool.GetString(313767735));
    }

    /// <summary>
    /// Same accent, primary and secondary shades as CytaRel, but this one also sets the empty
    /// colour, which CytaRel leaves at its default.
    /// </summary>
    private static void ConfigureBrileLor3D()
    {
        UiTheme.SetWhiteLabel(WhiteLabel.BrileLor3D);
        UiTheme.SetPreviewText(StringPool.GetString(313767717));
        UiTheme.SetWatermarkPath(StringPool.GetString(313767696));
        UiTheme.SetFooterText(StringPool.GetString(313767689));
        UiTheme.SetVendorName(StringPool.GetString(313767918));
        UiTheme.SetProductCode(StringPool.GetString(313767906));
        UiTheme.SetDisplayLabel(StringPool.GetString(313767874));
        UiTheme.SetContactLink(StringPool.GetString(313767860));
        UiTheme.SetBrandName(StringPool.GetString(313767828));
        // The accent and the empty colour use the same red (237,28,36).
        UiTheme.SetAccentColor(new SKColor(237, 28, 36));
        UiTheme.SetEmptyColor(new SKColor(237, 28, 36));
        UiTheme.SetPrimaryShadeColor(new SKColor(37, 135, 32));
        UiTheme.SetSecondaryShadeColor(new SKColor(118, 200, 100));
    }

    /// <summary>
    /// Sets one of the fullest palettes in this class, including marker and tertiary shade. The
    /// status colours come in pairs: error and alert (210,105,30), success and ok (128,255,0), and
    /// info and selection (30,144,25). The info colour differs from the accent (30,144,255) only in
    /// its blue channel.
    /// </summary>
    private static void ConfigureCyriBex()
    {
        UiTheme.SetWhiteLabel(WhiteLabel.CyriBex);
        UiTheme.SetPreviewText(StringPool.GetString(313765948));
        UiTheme.SetWatermarkPath(StringPool.GetString(313765937));
        UiTheme.SetFooterText(StringPool.GetString(313765926));
        UiTheme.SetVendorName(StringPool.GetString(313766140));
        UiTheme.SetProductCode(StringPool.GetString(313766128));
        UiTheme.SetDisplayLabel(StringPool.GetString(313766102));
        UiTheme.SetContactLink(StringPool.GetString(313766089));
        UiTheme.SetBrandName(StringPool.GetString(313766063));
        UiTheme.SetDefaultBackColor(new SKColor(214, 230, 214));
        UiTheme.SetScreenBackColor(new SKColor(255, 255, 255));
        UiTheme.SetDefaultGridColor(new SKColor(205, 205, 205));
        UiTheme.SetMarkerColor(new SKColor(17, 174, 139));
        UiTheme.SetAccentColor(new SKColor(30, 144, 255));
        // The empty colour repeats the accent, (30,144,255).
        UiTheme.SetEmptyColor(new SKColor(30, 144, 255));
        UiTheme.SetPrimaryShadeColor(new SKColor(13, 136, 108));
        UiTheme.SetSecondaryShadeColor(new SKColor(128, 64, 64));
        UiTheme.SetTertiaryShadeColor(new SKColor(230, 255, 255));
        UiTheme.SetErrorColor(new SKColor(210, 105, 30));
        UiTheme.SetSuccessColor(new SKColor(128, 255, 0));
        // Info and the selection colour set at the end of the method share this value,
        // (30,144,25).
        UiTheme.SetInfoColor(new SKColor(30, 144, 25));
        UiTheme.SetAlertColor(new SKColor(210, 105, 30));
        UiTheme.SetOkColor(new SKColor(128, 255, 0));
        UiTheme.SetSelectionColor(new SKColor(30, 144, 25));
    }

    /// <summary>
    /// iconSize is set directly, like logoScale. Here it is 32, while FENVATO uses 16 and Formosa
    /// 24.
    /// </summary>
    private static void ConfigureGarneria3D()
    {
        UiTheme.SetWhiteLabel(WhiteLabel.Garneria3D);
        UiTheme.SetPreviewText(StringPool.GetString(313766237));
        UiTheme.SetWatermarkPath(StringPool.GetString(313766219));
        UiTheme.SetFooterText(StringPool.GetString(313766208));
        UiTheme.SetVendorName(StringPool.GetString(313766177));
        UiTheme.SetProductCode(StringPool.GetString(313766165));
        UiTheme.SetDisplayLabel(StringPool.GetString(313766388));
        UiTheme.SetContactLink(StringPool.GetString(313766374));
        UiTheme.SetBrandName(StringPool.GetString(313766345));
        // This is the largest iconSize set in this class.
        UiTheme.iconSize = 32;
        UiTheme.SetPrimaryShadeColor(new SKColor(94, 55, 67));
        UiTheme.SetSecondaryShadeColor(new SKColor(214, 147, 168));
        UiTheme.SetDefaultBackColor(new SKColor(243, 243, 243));
        UiTheme.SetAccentColor(new SKColor(0, 160, 175));
        // logoScale 0.05 is the smallest scale in this class and is shared with ObleTo and
        // TalroZo.
        UiTheme.logoScale = 0.05f;
        // The empty colour equals the accent (0,160,175) set above.
        UiTheme.SetEmptyColor(new SKColor(0, 160, 175));
    }

    /// <summary>
    /// Sets the texts, a support URL and three colours: a near-black grid (6,6,6) over a mid-grey
    /// default back (127,127,127) and a lighter screen back (193,193,193). All status, accent and
    /// shade colours keep their defaults.
    /// </summary>
    private static void ConfigureMiraTix()
    {
        UiTheme.SetWhiteLabel(WhiteLabel.MiraTix);
        UiTheme.SetPreviewText(StringPool.GetString(313766512));
        UiTheme.SetWatermarkPath(StringPool.GetString(313766498));
        UiTheme.SetFooterText(StringPool.GetString(313766491));
        UiTheme.SetVendorName(StringPool.GetString(313766459));
        UiTheme.SetProductCode(StringPool.GetString(313766447));
        UiTheme.SetDisplayLabel(StringPool.GetString(313766418));
        UiTheme.SetContactLink(StringPool.GetString(313766404));
        UiTheme.SetBrandName(StringPool.GetString(313766635));
        // SetSupportUrl is also called by MicroForm, Telvetix, TalroLia, Formosa and Renvatix3D.
        // Other brands keep whatever support URL ApplyDefaults sets.
        UiTheme.SetSupportUrl(StringPool.GetString(313766548));
        UiTheme.SetDefaultGridColor(new SKColor(6, 6, 6));
        UiTheme.SetDefaultBackColor(new SKColor(127, 127, 127));
        UiTheme.SetScreenBackColor(new SKColor(193, 193, 193));
    }

    /// <summary>
    /// Sets every colour from a packed 32-bit value instead of from RGB triples. It also sets
    /// logoScale 0.14 and a resource-key list split from one pooled string.
    /// </summary>
    private static void ConfigureMicroForm()
    {
        UiTheme.SetWhiteLabel(WhiteLabel.MicroForm);
        UiTheme.SetPreviewText(StringPool.GetString(313766534));
        UiTheme.SetWatermarkPath(StringPool.GetString(313766774));
        // Here the support URL is set between the watermark and the footer. Each of these setters
        // takes a separate value, so the order does not tie them together.
        UiTheme.SetSupportUrl(StringPool.GetString(313766767));
        UiTheme.SetFooterText(StringPool.GetString(313766750));
        UiTheme.SetVendorName(StringPool.GetString(313766711));
        UiTheme.SetProductCode(StringPool.GetString(313766699));
        UiTheme.SetDisplayLabel(StringPool.GetString(313766668));
        UiTheme.SetContactLink(StringPool.GetString(313766910));
        UiTheme.SetBrandName(StringPool.GetString(313766883));
        // String.Split(',') keeps empty pieces and spaces. "a,,b" gives three entries with an
        // empty middle one, and an empty pooled string gives a single empty entry.
        UiTheme.resourceKeys = StringPool.GetString(313766794).Split(',');
        // The uint SKColor constructor reads the value as 0xAARRGGBB, so the top byte is the alpha
        // channel.
        UiTheme.SetDefaultBackColor(new SKColor(4293588211u));
        // uint.MaxValue is 0xFFFFFFFF, which is opaque white. The alert colour below uses the same
        // value.
        UiTheme.SetDefaultGridColor(new SKColor(uint.MaxValue));
        UiTheme.SetScreenBackColor(new SKColor(4285690482u));
        UiTheme.SetErrorColor(new SKColor(4288039755u));
        UiTheme.SetSuccessColor(new SKColor(4283143755u));
        UiTheme.SetInfoColor(new SKColor(4283124630u));
        UiTheme.SetAlertColor(new SKColor(uint.MaxValue));
        UiTheme.SetOkColor(new SKColor(4290822336u));
        UiTheme.SetSelectionColor(new SKColor(4284243036u));
        // The accent and the empty colour below are built from the same packed value, so they
        // match.
        UiTheme.SetAccentColor(new SKColor(4294767540u));
        UiTheme.SetMarkerColor(new SKColor(4294924716u));
        UiTheme.SetPrimaryShadeColor(new SKColor(4278206592u));
        UiTheme.SetSecondaryShadeColor(new SKColor(4280063652u));
        // 4294901760 is 0xFFFF0000: alpha 255, red 255, green 0, blue 0, which is opaque pure red.
        UiTheme.SetTertiaryShadeColor(new SKColor(4294901760u));
        UiTheme.SetEmptyColor(new SKColor(4294767540u));
        UiTheme.logoScale = 0.14f;
    }

    /// <summary>
    /// Texts plus a palette built around a blue accent (54,106,162). The status colours are set in
    /// pairs: success and ok (85,253,176), info and selection (16,52,90). Error and alert are not
    /// set.
    /// </summary>
    private static void ConfigureTalnoNex()
    {
        UiTheme.SetWhiteLabel(WhiteLabel.TalnoNex);
        UiTheme.SetPreviewText(StringPool.GetString(313773060));
        UiTheme.SetWatermarkPath(StringPool.GetString(313773298));
        UiTheme.SetFooterText(StringPool.GetString(313773291));
        UiTheme.SetVendorName(StringPool.GetString(313773239));
        UiTheme.SetProductCode(StringPool.GetString(313773224));
        UiTheme.SetDisplayLabel(StringPool.GetString(313773195));
        UiTheme.SetContactLink(StringPool.GetString(313773434));
        UiTheme.SetBrandName(StringPool.GetString(313773405));
        UiTheme.SetDefaultBackColor(new SKColor(209, 216, 228));
        UiTheme.SetSuccessColor(new SKColor(85, 253, 176));
        UiTheme.SetInfoColor(new SKColor(16, 52, 90));
        UiTheme.SetOkColor(new SKColor(85, 253, 176));
        UiTheme.SetSelectionColor(new SKColor(16, 52, 90));
        UiTheme.SetAccentColor(new SKColor(54, 106, 162));
        UiTheme.SetMarkerColor(new SKColor(232, 189, 6));
        UiTheme.SetPrimaryShadeColor(new SKColor(161, 100, 28));
        UiTheme.SetSecondaryShadeColor(new SKColor(247, 182, 106));
        // The empty colour repeats the accent (54,106,162).
        UiTheme.SetEmptyColor(new SKColor(54, 106, 162));
    }

    /// <summary>
    /// Texts, logoScale 0.085, a pooled resource-key list, a palette and one extra slice format.
    /// The watermark is set before the preview text, unlike most brands, but each setter takes its
    /// own value.
    /// </summary>
    private static void ConfigureRensalix()
    {
        UiTheme.SetWhiteLabel(WhiteLabel.Rensalix);
        // This pooled watermark string is also used by PelvaVio.
        UiTheme.SetWatermarkPath(StringPool.GetString(313773314));
        UiTheme.SetPreviewText(StringPool.GetString(313773563));
        UiTheme.SetFooterText(StringPool.GetString(313773538));
        UiTheme.SetVendorName(StringPool.GetString(313773510));
        UiTheme.SetProductCode(StringPool.GetString(313773496));
        UiTheme.SetDisplayLabel(StringPool.GetString(313773465));
        UiTheme.SetContactLink(StringPool.GetString(313773451));
        UiTheme.SetBrandName(StringPool.GetString(313773672));
        UiTheme.logoScale = 0.085f;
        // Uses the same pooled key list as Ixvetix and Sybelix, so changing that pooled string
        // changes all three brands.
        UiTheme.resourceKeys = StringPool.GetString(313773589).Split(',');
        UiTheme.SetDefaultBackColor(new SKColor(234, 234, 234));
        // Success and ok share (247,133,37), and info and selection share (137,71,158). Ixvetix
        // and Qualavik3D use these same four values.
        UiTheme.SetSuccessColor(new SKColor(247, 133, 37));
        UiTheme.SetInfoColor(new SKColor(137, 71, 158));
        UiTheme.SetOkColor(new SKColor(247, 133, 37));
        UiTheme.SetSelectionColor(new SKColor(137, 71, 158));
        UiTheme.SetAccentColor(new SKColor(147, 74, 170));
        UiTheme.SetPrimaryShadeColor(new SKColor(239, 63, 48));
        UiTheme.SetSecondaryShadeColor(new SKColor(247, 157, 61));
        UiTheme.SetEmptyColor(new SKColor(147, 74, 170));
        // CTBSdk is also appended by MivimexDental, FENVATO, Qualavik3D, Lorviro, RenneNex and
        // RenbeVik.
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.CTBSdk);
    }

    /// <summary>
    /// Sets texts, logoScale 0.1 and four slice formats, but no colours at all. The whole palette
    /// therefore comes from ApplyDefaults.
    /// </summary>
    private static void ConfigureMivimexDental()
    {
        UiTheme.SetWhiteLabel(WhiteLabel.MivimexDental);
        UiTheme.SetWatermarkPath(StringPool.GetString(313773897));
        UiTheme.SetPreviewText(StringPool.GetString(313773886));
        UiTheme.SetFooterText(StringPool.GetString(313773873));
        UiTheme.SetVendorName(StringPool.GetString(313773838));
        UiTheme.SetProductCode(StringPool.GetString(313773829));
        UiTheme.SetDisplayLabel(StringPool.GetString(313774057));
        UiTheme.SetContactLink(StringPool.GetString(313774042));
        UiTheme.SetBrandName(StringPool.GetString(313774016));
        UiTheme.logoScale = 0.1f;
        // The four formats are appended in this order after the defaults.
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.Cbddlp);
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.Cbddlp_V2);
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.CTB);
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.CTBSdk);
    }

    /// <summary>
    /// Sets texts, logoScale 0.1, iconSize 16, four extra links, a dark palette, one slice format
    /// and one type key. It never calls SetEmptyColor, so the empty colour stays default.
    /// </summary>
    private static void ConfigureFENVATO()
    {
        UiTheme.SetWhiteLabel(WhiteLabel.FENVATO);
        UiTheme.SetPreviewText(StringPool.GetString(313772122));
        UiTheme.SetWatermarkPath(StringPool.GetString(313772108));
        UiTheme.SetFooterText(StringPool.GetString(313772101));
        UiTheme.SetVendorName(StringPool.GetString(313772069));
        UiTheme.SetProductCode(StringPool.GetString(313772052));
        UiTheme.SetDisplayLabel(StringPool.GetString(313772283));
        // Reuses MivimexDental's contact-link string.
        UiTheme.SetContactLink(StringPool.GetString(313774042));
        UiTheme.SetBrandName(StringPool.GetString(313772267));
        UiTheme.logoScale = 0.1f;
        UiTheme.iconSize = 16;
        // Each link is a key/value pair from the pool. A list of pairs allows repeated keys, and
        // the entries keep this order.
        UiTheme.extraLinks.Add(new KeyValuePair<string, string>(StringPool.GetString(313772218), StringPool.GetString(313772202)));
        UiTheme.extraLinks.Add(new KeyValuePair<string, string>(StringPool.GetString(313772189), StringPool.GetString(313772173)));
        UiTheme.extraLinks.Add(new KeyValuePair<string, string>(StringPool.GetString(313772160), StringPool.GetString(313772391)));
        UiTheme.extraLinks.Add(new KeyValuePair<string, string>(StringPool.GetString(313772374), StringPool.GetString(313772353)));
        // SKColors.Black gives an opaque black default back. The screen back (104,104,104) and
        // grid (200,200,200) are lighter greys on top of it.
        UiTheme.SetDefaultBackColor(SKColors.Black);
        UiTheme.SetScreenBackColor(new SKColor(104, 104, 104));
        UiTheme.SetDefaultGridColor(new SKColor(200, 200, 200));
        UiTheme.SetErrorColor(new SKColor(97, 25, 37));
        UiTheme.SetSuccessColor(new SKColor(62, 152, 78));
        UiTheme.SetInfoColor(new SKColor(11, 65, 123));
        UiTheme.SetAccentColor(new SKColor(72, 3, 82));
        // All three shades are set to Orange.
        UiTheme.SetPrimaryShadeColor(SKColors.Orange);
        UiTheme.SetSecondaryShadeColor(SKColors.Orange);
        UiTheme.SetTertiaryShadeColor(SKColors.Orange);
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.CTBSdk);
        // The same type-key pair is added by Renvatix3D, Qualavik3D, Lorviro, RenneNex and
        // RenbeVik.
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313772335), StringPool.GetString(313772325)));
    }

    /// <summary>
    /// Shares its two extra links with AlbeRio and CylaTec (and the first with Telvetix).
    /// </summary>
    private static void ConfigureCalveDor()
    {
        UiTheme.SetWhiteLabel(WhiteLabel.CalveDor);
        UiTheme.SetPreviewText(StringPool.GetString(313772299));
        UiTheme.SetWatermarkPath(StringPool.GetString(313772531));
        UiTheme.SetFooterText(StringPool.GetString(313772520));
        UiTheme.SetVendorName(StringPool.GetString(313772492));
        UiTheme.SetProductCode(StringPool.GetString(313772478));
        UiTheme.SetDisplayLabel(StringPool.GetString(313772452));
        UiTheme.SetContactLink(StringPool.GetString(313772436));
        UiTheme.SetBrandName(StringPool.GetString(313772666));
        // The remaining settings are logoScale 0.1 and a palette built from named SKColors.
        UiTheme.logoScale = 0.1f;
        UiTheme.SetDefaultGridColor(SKColors.DarkSlateGray);
        UiTheme.SetSelectionColor(SKColors.MidnightBlue);
        UiTheme.SetAccentColor(SKColors.CornflowerBlue);
        UiTheme.SetSecondaryShadeColor(SKColors.LightGray);
        UiTheme.SetPrimaryShadeColor(SKColors.DarkSlateGray);
        // These two pooled key/value pairs are also appended by AlbeRio and CylaTec in the same
        // order.
        UiTheme.extraLinks.Add(new KeyValuePair<string, string>(StringPool.GetString(313772587), StringPool.GetString(313772564)));
        UiTheme.extraLinks.Add(new KeyValuePair<string, string>(StringPool.GetString(313772796), StringPool.GetString(313772786)));
        // Appended to the defaults, as in Bratelor.
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.Png24_MonoScreenXDir);
        UiTheme.SetEmptyColor(SKColors.CornflowerBlue);
    }

    /// <summary>
    /// Texts, logoScale 0.15, a lavender default back (213,208,255), named status colours, two
    /// shared extra links and an accent of (105,93,199).
    /// </summary>
    private static void ConfigureAlbeRio()
    {
        UiTheme.SetWhiteLabel(WhiteLabel.AlbeRio);
        UiTheme.SetWatermarkPath(StringPool.GetString(313772776));
        UiTheme.SetPreviewText(StringPool.GetString(313772769));
        UiTheme.SetFooterText(StringPool.GetString(313772749));
        UiTheme.SetVendorName(StringPool.GetString(313772718));
        UiTheme.SetProductCode(StringPool.GetString(313772707));
        UiTheme.SetDisplayLabel(StringPool.GetString(313772681));
        UiTheme.SetContactLink(StringPool.GetString(313772920));
        UiTheme.SetBrandName(StringPool.GetString(313772894));
        UiTheme.logoScale = 0.15f;
        UiTheme.SetDefaultBackColor(new SKColor(213, 208, 255));
        UiTheme.SetDefaultGridColor(SKColors.LightGray);
        // Error, success and info all use DarkGoldenrod, while alert is DodgerBlue and ok is
        // (32,250,32).
        UiTheme.SetErrorColor(SKColors.DarkGoldenrod);
        UiTheme.SetSuccessColor(SKColors.DarkGoldenrod);
        UiTheme.SetInfoColor(SKColors.DarkGoldenrod);
        UiTheme.SetAlertColor(SKColors.DodgerBlue);
        UiTheme.SetOkColor(new SKColor(32, 250, 32));
        UiTheme.SetSelectionColor(SKColors.Purple);
        UiTheme.SetAccentColor(new SKColor(105, 93, 199));
        UiTheme.SetSecondaryShadeColor(SKColors.LightGray);
        UiTheme.SetPrimaryShadeColor(SKColors.DarkSlateGray);
        UiTheme.extraLinks.Add(new KeyValuePair<string, string>(StringPool.GetString(313772587), StringPool.GetString(313772564)));
        UiTheme.extraLinks.Add(new KeyValuePair<string, string>(StringPool.GetString(313772796), StringPool.GetString(313772786)));
        // The empty colour repeats the accent (105,93,199).
        UiTheme.SetEmptyColor(new SKColor(105, 93, 199));
    }

    /// <summary>
    /// Mirrors AlbeRio's structure with different colours; the two extra links are the same pooled
    /// pairs.
    /// </summary>
    private static void ConfigureCylaTec()
    {
        UiTheme.SetWhiteLabel(WhiteLabel.CylaTec);
        UiTheme.SetPreviewText(StringPool.GetString(313772816));
        UiTheme.SetWatermarkPath(StringPool.GetString(313773055));
        UiTheme.SetFooterText(StringPool.GetString(313773044));
        UiTheme.SetVendorName(StringPool.GetString(313773017));
        UiTheme.SetProductCode(StringPool.GetString(313773002));
        UiTheme.SetDisplayLabel(StringPool.GetString(313772970));
        UiTheme.SetContactLink(StringPool.GetString(313772957));
        UiTheme.SetBrandName(StringPool.GetString(313771133));
        // Like AlbeRio, this brand uses logoScale 0.15, the largest value apart from 0.2.
        UiTheme.logoScale = 0.15f;
        UiTheme.SetDefaultBackColor(new SKColor(176, 229, 244));
        UiTheme.SetDefaultGridColor(SKColors.LightGray);
        // Error, success and info are all Black here. Alert is DarkBlue.
        UiTheme.SetErrorColor(SKColors.Black);
        UiTheme.SetSuccessColor(SKColors.Black);
        UiTheme.SetInfoColor(SKColors.Black);
        UiTheme.SetAlertColor(SKColors.DarkBlue);
        UiTheme.SetOkColor(new SKColor(32, 250, 32));
        UiTheme.SetSelectionColor(SKColors.Purple);
        UiTheme.SetAccentColor(new SKColor(24, 161, 201));
        UiTheme.SetSecondaryShadeColor(new SKColor(236, 156, 118));
        UiTheme.SetPrimaryShadeColor(new SKColor(232, 101, 40));
        UiTheme.extraLinks.Add(new KeyValuePair<string, string>(StringPool.GetString(313772587), StringPool.GetString(313772564)));
        UiTheme.extraLinks.Add(new KeyValuePair<string, string>(StringPool.GetString(313772796), StringPool.GetString(313772786)));
        // The empty colour repeats the accent (24,161,201).
        UiTheme.SetEmptyColor(new SKColor(24, 161, 201));
    }

    /// <summary>
    /// Adds one extra link, which is also the first link of CalveDor, AlbeRio and CylaTec. It does
    /// not set an empty colour, so that stays default.
    /// </summary>
    private static void ConfigureTelvetix()
    {
        UiTheme.SetWhiteLabel(WhiteLabel.Telvetix);
        UiTheme.SetPreviewText(StringPool.GetString(313771040));
        UiTheme.SetWatermarkPath(StringPool.GetString(313771024));
        UiTheme.SetFooterText(StringPool.GetString(313771017));
        UiTheme.SetVendorName(StringPool.GetString(313771237));
        UiTheme.SetProductCode(StringPool.GetString(313771222));
        UiTheme.SetDisplayLabel(StringPool.GetString(313771190));
        UiTheme.SetContactLink(StringPool.GetString(313771177));
        UiTheme.SetBrandName(StringPool.GetString(313771142));
        // The palette matches CalveDor's named colours for grid, selection and both shades, with a
        // different accent (93,174,207).
        UiTheme.logoScale = 0.1f;
        UiTheme.SetDefaultGridColor(SKColors.LightGray);
        UiTheme.SetSelectionColor(SKColors.MidnightBlue);
        UiTheme.SetAccentColor(new SKColor(93, 174, 207));
        UiTheme.SetSecondaryShadeColor(SKColors.LightGray);
        UiTheme.SetPrimaryShadeColor(SKColors.DarkSlateGray);
        // A support URL is set here in addition to the one extra link below.
        UiTheme.SetSupportUrl(StringPool.GetString(313771318));
        UiTheme.extraLinks.Add(new KeyValuePair<string, string>(StringPool.GetString(313772587), StringPool.GetString(313772564)));
    }

    /// <summary>
    /// Texts, logoScale 0.1, a support URL and a partial palette. Error, success and info all get
    /// the same amber (255,193,71). Alert, ok and empty are not set.
    /// </summary>
    private static void ConfigureTalroLia()
    {
        UiTheme.SetWhiteLabel(WhiteLabel.TalroLia);
        UiTheme.SetPreviewText(StringPool.GetString(313771306));
        UiTheme.SetWatermarkPath(StringPool.GetString(313771284));
        UiTheme.SetFooterText(StringPool.GetString(313771277));
        UiTheme.SetVendorName(StringPool.GetString(313771494));
        UiTheme.SetProductCode(StringPool.GetString(313771485));
        UiTheme.SetDisplayLabel(StringPool.GetString(313771448));
        UiTheme.SetContactLink(StringPool.GetString(313771437));
        UiTheme.SetBrandName(StringPool.GetString(313771400));
        UiTheme.logoScale = 0.1f;
        UiTheme.SetDefaultGridColor(SKColors.LightGray);
        // Three status colours share one literal, so changing the value in only one place would
        // split them.
        UiTheme.SetErrorColor(new SKColor(255, 193, 71));
        UiTheme.SetSuccessColor(new SKColor(255, 193, 71));
        UiTheme.SetInfoColor(new SKColor(255, 193, 71));
        UiTheme.SetSelectionColor(SKColors.MidnightBlue);
        UiTheme.SetAccentColor(new SKColor(33, 117, 128));
        UiTheme.SetSecondaryShadeColor(SKColors.LightGray);
        UiTheme.SetPrimaryShadeColor(SKColors.DarkSlateGray);
        UiTheme.SetSupportUrl(StringPool.GetString(313771569));
    }

    /// <summary>
    /// Sets texts, header and support URL. It then rebuilds the slice-format and connector lists
    /// from all enum members minus a few exclusions, and appends 36 type keys. It sets no colours.
    /// </summary>
    private static void ConfigureRenvatix3D()
    {
        UiTheme.SetWhiteLabel(WhiteLabel.Renvatix3D);
        UiTheme.SetPreviewText(StringPool.GetString(313771548));
        UiTheme.SetWatermarkPath(StringPool.GetString(313771530));
        // SetHeaderText is also used by ValbeNoCamMC, ObleTo, TalroZo, Melvivio, TorreTro,
        // VelvivikCam, RenbeVik, Ralsarex and WelmeVio.
        UiTheme.SetHeaderText(StringPool.GetString(313771523));
        UiTheme.SetSupportUrl(StringPool.GetString(313759683));
        UiTheme.SetFooterText(StringPool.GetString(313771759));
        UiTheme.SetVendorName(StringPool.GetString(313759669));
        UiTheme.SetProductCode(StringPool.GetString(313771732));
        UiTheme.SetDisplayLabel(StringPool.GetString(313759643));
        UiTheme.SetContactLink(StringPool.GetString(313771711));
        UiTheme.SetBrandName(StringPool.GetString(313771678));
        // Assigning a new list discards the defaults entirely. Every SliceFormat member is
        // enabled, including any member added to the enum later, unless it is removed below.
        UiTheme.sliceFormats = Enum.GetValues(typeof(fsettings.SliceFormat)).Cast<fsettings.SliceFormat>().ToList();
        // List.Remove removes only the first match and returns false without throwing when the
        // item is absent. Each format here therefore disappears once.
        UiTheme.sliceFormats.Remove(fsettings.SliceFormat.Bmp1);
        UiTheme.sliceFormats.Remove(fsettings.SliceFormat.Bmp1_Reversed);
        // These formats are excluded here but added explicitly by other brands (Welbetia_3MF by
        // ValbeNoCamMC, PulseSlicer_RAV by TorreTro).
        UiTheme.sliceFormats.Remove(fsettings.SliceFormat.Welbetia_3MF);
        UiTheme.sliceFormats.Remove(fsettings.SliceFormat.PulseSlicer_RAV);
        // The connector list is rebuilt the same way as the formats: all FDeviceConnectorType
        // members, with the old contents discarded.
        UiTheme.connectorTypes = Enum.GetValues(typeof(fsettings.FDeviceConnectorType)).Cast<fsettings.FDeviceConnectorType>().ToList();
        // These connectors are removed here, while ValbeNoCamMC, ObleTo and TalroZo add them
        // explicitly.
        UiTheme.connectorTypes.Remove(fsettings.FDeviceConnectorType.EvreVia);
        UiTheme.connectorTypes.Remove(fsettings.FDeviceConnectorType.DentaMileDeskMC5_Connector);
        // typeKeys is not reassigned, so these 36 pairs are appended to the defaults. They include
        // the pairs that Bratelor and FENVATO also add.
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313771818), StringPool.GetString(313771808)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313771785), StringPool.GetString(313772026)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313771999), StringPool.GetString(313771985)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313771955), StringPool.GetString(313771945)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313771919), StringPool.GetString(313771909)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313770083), StringPool.GetString(313770070)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313770043), StringPool.GetString(313770030)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313769995), StringPool.GetString(313770238)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313770202), StringPool.GetString(313770193)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313770154), StringPool.GetString(313770145)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313770362), StringPool.GetString(313770353)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313770312), StringPool.GetString(313770302)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313770272), StringPool.GetString(313770262)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313770493), StringPool.GetString(313770480)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313770451), StringPool.GetString(313770438)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313770413), StringPool.GetString(313770400)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313770623), StringPool.GetString(313770610)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313770578), StringPool.GetString(313770567)));
        // This is the same pair that Bratelor appends.
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313754037), StringPool.GetString(313767556)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313770536), StringPool.GetString(313770526)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313770502), StringPool.GetString(313770746)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313770718), StringPool.GetString(313770708)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313770680), StringPool.GetString(313770670)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313770641), StringPool.GetString(313770628)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313770853), StringPool.GetString(313770840)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313770811), StringPool.GetString(313770798)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313770764), StringPool.GetString(313770755)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313770972), StringPool.GetString(313770962)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313770933), StringPool.GetString(313770923)));
        // This pair is also appended by FENVATO, Qualavik3D, Lorviro, RenneNex and RenbeVik.
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313772335), StringPool.GetString(313772325)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313770891), StringPool.GetString(313777277)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313777247), StringPool.GetString(313777237)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313777214), StringPool.GetString(313777205)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313777178), StringPool.GetString(313777169)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313777398), StringPool.GetString(313777389)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313777369), StringPool.GetString(313777356)));
    }

    /// <summary>
    /// The fallback font is switched on before the white label is set, unlike ValbeNoCamMC,
    /// ObleTo and others, which set it later. These setters are independent, so the order is not
    /// significant here.
    /// </summary>
    private static void ConfigureIxvetix()
    {
        UiTheme.SetIsUsingFallbackFont(true);
        UiTheme.SetWhiteLabel(WhiteLabel.Ixvetix);
        UiTheme.SetWatermarkPath(StringPool.GetString(313777330));
        UiTheme.SetPreviewText(StringPool.GetString(313777323));
        UiTheme.SetFooterText(StringPool.GetString(313777304));
        UiTheme.SetVendorName(StringPool.GetString(313777532));
        UiTheme.SetProductCode(StringPool.GetString(313777521));
        UiTheme.SetDisplayLabel(StringPool.GetString(313777491));
        UiTheme.SetContactLink(StringPool.GetString(313777474));
        UiTheme.SetBrandName(StringPool.GetString(313777439));
        // Ixvetix is the only brand that sets compactMode to false. PelvaVio, ValbeNoCamMC,
        // ObleTo, TalroZo, Melvivio, TorreTro, VelvivikCam and RenbeVik set it to true.
        UiTheme.compactMode = false;
        UiTheme.logoScale = 0.11f;
        // The same comma rules as for MicroForm apply: empty pieces and spaces are kept.
        UiTheme.resourceKeys = StringPool.GetString(313773589).Split(',');
        // Replaces the pending-warning list rather than appending, so any default warnings are
        // dropped and only these two remain. The same two pooled strings are added to
        // ElderaLTE's hidden features.
        UiTheme.pendingWarnings = new List<string> { StringPool.GetString(313777606), StringPool.GetString(313777584) };
        UiTheme.SetDefaultBackColor(new SKColor(212, 212, 212));
        UiTheme.SetSuccessColor(new SKColor(247, 133, 37));
        UiTheme.SetInfoColor(new SKColor(137, 71, 158));
        UiTheme.SetOkColor(new SKColor(247, 133, 37));
        UiTheme.SetSelectionColor(new SKColor(137, 71, 158));
        // The accent here is a neutral grey (122,122,122).
        UiTheme.SetAccentColor(new SKColor(122, 122, 122));
        UiTheme.SetMarkerColor(new SKColor(0, 254, 58));
        UiTheme.SetPrimaryShadeColor(new SKColor(239, 63, 48));
        UiTheme.SetSecondaryShadeColor(new SKColor(247, 157, 61));
        // The empty colour follows success and ok (247,133,37) rather than the grey accent, unlike
        // most brands, where empty matches the accent.
        UiTheme.SetEmptyColor(new SKColor(247, 133, 37));
    }

    /// <summary>
    /// Configures the Brinolia label. Two of its texts are built from the preview text, and it adds
    /// logoScale 0.11, iconSize 24, a support URL and a palette without an empty colour.
    /// </summary>
    private static void ConfigureFormosa()
    {
        UiTheme.SetWhiteLabel(WhiteLabel.Brinolia);
        UiTheme.SetWatermarkPath(StringPool.GetString(313777561));
        UiTheme.SetPreviewText(StringPool.GetString(313777550));
        UiTheme.SetFooterText(StringPool.GetString(313777780));
        UiTheme.SetVendorName(StringPool.GetString(313777747));
        // This reads back the preview text set two lines earlier and appends a pooled suffix. If
        // SetPreviewText were moved below this line, the product code would be built from the
        // default preview text instead.
        UiTheme.SetProductCode(UiTheme.GetPreviewText() + StringPool.GetString(313777735));
        UiTheme.SetDisplayLabel(StringPool.GetString(313777715));
        // The contact link is built the same way as the product code, from the current preview
        // text plus a different pooled suffix, so both change together when the preview text does.
        UiTheme.SetContactLink(UiTheme.GetPreviewText() + StringPool.GetString(313777701));
        UiTheme.SetBrandName(StringPool.GetString(313777672));
        UiTheme.logoScale = 0.11f;
        UiTheme.iconSize = 24;
        UiTheme.SetDefaultBackColor(new SKColor(212, 212, 212));
        // Success and ok are Gold, while info and selection are ForestGreen.
        UiTheme.SetSuccessColor(SKColors.Gold);
        UiTheme.SetInfoColor(SKColors.ForestGreen);
        UiTheme.SetOkColor(SKColors.Gold);
        UiTheme.SetSelectionColor(SKColors.ForestGreen);
        UiTheme.SetAccentColor(new SKColor(122, 122, 122));
        UiTheme.SetMarkerColor(SKColors.DeepSkyBlue);
        UiTheme.SetPrimaryShadeColor(new SKColor(239, 63, 48));
        UiTheme.SetSecondaryShadeColor(new SKColor(247, 157, 61));
        UiTheme.SetSupportUrl(StringPool.GetString(313777842));
    }

    /// <summary>
    /// Texts, logoScale 0.11, a palette, seven appended slice formats and four appended type keys.
    /// The accent and the empty colour are both parsed from one pooled string.
    /// </summary>
    private static void ConfigureQualavik3D()
    {
        UiTheme.SetWhiteLabel(WhiteLabel.Qualavik3D);
        UiTheme.SetWatermarkPath(StringPool.GetString(313777826));
        UiTheme.SetPreviewText(StringPool.GetString(313777819));
        UiTheme.SetFooterText(StringPool.GetString(313777800));
        UiTheme.SetVendorName(StringPool.GetString(313778015));
        UiTheme.SetProductCode(StringPool.GetString(313778001));
        UiTheme.SetDisplayLabel(StringPool.GetString(313777972));
        UiTheme.SetContactLink(StringPool.GetString(313777961));
        UiTheme.SetBrandName(StringPool.GetString(313777922));
        UiTheme.logoScale = 0.11f;
        UiTheme.SetDefaultBackColor(new SKColor(212, 212, 212));
        UiTheme.SetDefaultGridColor(SKColors.LightGray);
        UiTheme.SetSuccessColor(new SKColor(247, 133, 37));
        UiTheme.SetInfoColor(new SKColor(137, 71, 158));
        UiTheme.SetOkColor(new SKColor(247, 133, 37));
        UiTheme.SetSelectionColor(new SKColor(137, 71, 158));
        // The accent is parsed from a pooled string instead of being given as an RGB triple.
        UiTheme.SetAccentColor(SkiaHelpers.ParseColor(StringPool.GetString(313778092)));
        UiTheme.SetMarkerColor(SKColors.Yellow);
        UiTheme.SetPrimaryShadeColor(new SKColor(51, 89, 89));
        UiTheme.SetSecondaryShadeColor(new SKColor(135, 157, 157));
        // Seven formats are appended. Lorviro and RenneNex append the first six of them in the
        // same order, without GOO.
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.PHZ_SonicMini);
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.CTB);
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.Cbddlp);
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.Cbddlp_V2);
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.CTBSdk);
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.PRZ);
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.GOO);
        // Lorviro, RenneNex and RenbeVik append these same four pairs in the same order.
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313772335), StringPool.GetString(313772325)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313771818), StringPool.GetString(313771808)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313770578), StringPool.GetString(313770567)));
        // The second string in this pair differs from the one Renvatix3D pairs with the same first
        // string. Brands therefore register this first string with different partner values.
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313770933), StringPool.GetString(313778078)));
        // This parses the same pooled string again, so the empty colour matches the accent.
        UiTheme.SetEmptyColor(SkiaHelpers.ParseColor(StringPool.GetString(313778092)));
    }

    /// <summary>
    /// Same busy flag as Bratelor.
    /// </summary>
    private static void ConfigureDordaNor()
    {
        UiTheme.SetWhiteLabel(WhiteLabel.DordaNor);
        UiTheme.SetWatermarkPath(StringPool.GetString(313778055));
        UiTheme.SetPreviewText(StringPool.GetString(313776252));
        UiTheme.SetFooterText(StringPool.GetString(313776224));
        UiTheme.SetVendorName(StringPool.GetString(313776185));
        UiTheme.SetProductCode(StringPool.GetString(313776173));
        UiTheme.SetDisplayLabel(StringPool.GetString(313776142));
        UiTheme.SetContactLink(StringPool.GetString(313776128));
        UiTheme.SetBrandName(StringPool.GetString(313776348));
        UiTheme.SetIsBusy(true);
        // logoScale 0.06 is also used by Intrepid and Jaltarix.
        UiTheme.logoScale = 0.06f;
        UiTheme.SetDefaultBackColor(new SKColor(204, 224, 230));
        UiTheme.SetAccentColor(new SKColor(109, 209, 237));
        UiTheme.SetPrimaryShadeColor(new SKColor(125, 125, 125));
        UiTheme.SetSecondaryShadeColor(new SKColor(201, 201, 201));
        // The empty colour repeats the accent (109,209,237).
        UiTheme.SetEmptyColor(new SKColor(109, 209, 237));
    }

    /// <summary>
    /// Shares accent and shade colours with BrileLor3D but leaves the empty colour at its default.
    /// </summary>
    private static void ConfigureCytaRel()
    {
        UiTheme.SetWhiteLabel(WhiteLabel.CytaRel);
        UiTheme.SetWatermarkPath(StringPool.GetString(313776265));
        UiTheme.SetPreviewText(StringPool.GetString(313776510));
        UiTheme.SetFooterText(StringPool.GetString(313776493));
        UiTheme.SetVendorName(StringPool.GetString(313776459));
        UiTheme.SetProductCode(StringPool.GetString(313776446));
        UiTheme.SetDisplayLabel(StringPool.GetString(313776414));
        UiTheme.SetContactLink(StringPool.GetString(313776403));
        UiTheme.SetBrandName(StringPool.GetString(313776627));
        UiTheme.SetAccentColor(new SKColor(237, 28, 36));
        UiTheme.SetPrimaryShadeColor(new SKColor(37, 135, 32));
        UiTheme.SetSecondaryShadeColor(new SKColor(118, 200, 100));
        // The default back (245,245,245) is also used by Intrepid, Eldera, ElderaLTE, PelvaVio,
        // ValbeNoCamMC, ObleTo and TalroZo.
        UiTheme.SetDefaultBackColor(new SKColor(245, 245, 245));
    }

    /// <summary>
    /// Texts, logoScale 0.06, an accent, two shades and a light default back. Status and empty
    /// colours keep their defaults.
    /// </summary>
    private static void ConfigureIntrepid()
    {
        UiTheme.SetWhiteLabel(WhiteLabel.Intrepid);
        UiTheme.SetWatermarkPath(StringPool.GetString(313776541));
        UiTheme.SetPreviewText(StringPool.GetString(313776530));
        UiTheme.SetFooterText(StringPool.GetString(313776517));
        UiTheme.SetVendorName(StringPool.GetString(313776734));
        UiTheme.SetProductCode(StringPool.GetString(313776722));
        UiTheme.SetDisplayLabel(StringPool.GetString(313776694));
        UiTheme.SetContactLink(StringPool.GetString(313776680));
        UiTheme.SetBrandName(StringPool.GetString(313776652));
        UiTheme.logoScale = 0.06f;
        UiTheme.SetAccentColor(new SKColor(58, 184, 234));
        UiTheme.SetPrimaryShadeColor(new SKColor(26, 38, 46));
        UiTheme.SetSecondaryShadeColor(new SKColor(65, 81, 92));
        UiTheme.SetDefaultBackColor(new SKColor(245, 245, 245));
    }

    /// <summary>
    /// The most extensive single-brand setup. Besides texts it sets a title, cleared app
    /// identifier, custom layout, flags, a status message, parsed transparent-state colours, a
    /// muted text colour, a digit count, preview-ready and flat buttons, and a custom title and
    /// subtitle.
    /// </summary>
    private static void ConfigureEldera()
    {
        UiTheme.SetWhiteLabel(WhiteLabel.Eldera);
        // customLayout is a field set directly. Only Eldera and ElderaLTE assign it.
        UiTheme.customLayout = true;
        UiTheme.SetWatermarkPath(StringPool.GetString(313776823));
        UiTheme.SetPreviewText(StringPool.GetString(313776812));
        UiTheme.SetFooterText(StringPool.GetString(313776793));
        UiTheme.SetTitleText(StringPool.GetString(313777009));
        UiTheme.SetVendorName(StringPool.GetString(313776970));
        UiTheme.SetProductCode(StringPool.GetString(313776961));
        UiTheme.SetDisplayLabel(StringPool.GetString(313776912));
        UiTheme.SetContactLink(StringPool.GetString(313776901));
        UiTheme.SetBrandName(StringPool.GetString(313777108));
        // The app identifier is explicitly set to an empty string.
        UiTheme.SetAppIdentifier(string.Empty);
        UiTheme.logoScale = 0.1f;
        UiTheme.SetAccentColor(new SKColor(51, 180, 234));
        UiTheme.SetPrimaryShadeColor(new SKColor(30, 46, 84));
        UiTheme.SetSecondaryShadeColor(new SKColor(95, 111, 151));
        UiTheme.SetDefaultBackColor(new SKColor(245, 245, 245));
        UiTheme.SetDefaultGridColor(new SKColor(175, 188, 219));
        // Error and alert are Orange, success and ok are DeepPink, and info and selection are
        // GreenYellow.
        UiTheme.SetErrorColor(SKColors.Orange);
        UiTheme.SetSuccessColor(SKColors.DeepPink);
        UiTheme.SetInfoColor(SKColors.GreenYellow);
        UiTheme.SetAlertColor(SKColors.Orange);
        UiTheme.SetOkColor(SKColors.DeepPink);
        UiTheme.SetSelectionColor(SKColors.GreenYellow);
        UiTheme.SetIsSelected(true);
        UiTheme.SetIsLocked(true);
        // CHF is appended only here among the brands in this class.
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.CHF);
        // ElderaLTE sets the same pooled status message.
        UiTheme.SetStatusMessage(StringPool.GetString(313775153));
        // The empty colour and the transparent fill below are parsed from the same pooled string,
        // so they match.
        UiTheme.SetEmptyColor(SkiaHelpers.ParseColor(StringPool.GetString(313775839)));
        UiTheme.SetTransparentFill(SkiaHelpers.ParseColor(StringPool.GetString(313775839)));
        UiTheme.SetTransparentText(SkiaHelpers.ParseColor(StringPool.GetString(313775825)));
        UiTheme.SetTransparentStroke(SkiaHelpers.ParseColor(StringPool.GetString(313775811)));
        UiTheme.SetTransparentHover(SkiaHelpers.ParseColor(StringPool.GetString(313775797)));
        UiTheme.SetTransparentPressed(SkiaHelpers.ParseColor(StringPool.GetString(313775783)));
        // Eldera is the only brand that calls SetMutedTextColor.
        UiTheme.SetMutedTextColor(new SKColor(56, 56, 56));
        // SetDigitCount(20) is also used by ElderaLTE; Ralsarex uses 3.
        UiTheme.SetDigitCount(20);
        // SetIsPreviewReady(true) and flatButtons = true appear together in six brands: Eldera,
        // ElderaLTE, Melvivio, TorreTro, VelvivikCam and RenbeVik.
        UiTheme.SetIsPreviewReady(true);
        UiTheme.flatButtons = true;
        UiTheme.SetCustomTitle(StringPool.GetString(313775769));
        UiTheme.SetCustomSubtitle(StringPool.GetString(313775746));
    }

    /// <summary>
    /// Starts from Eldera's settings with differences: the app identifier is cleared and the
    /// enabled flag turned off before the white label is set, a different preview text is used, and
    /// a long hidden-feature list is added. It never sets a custom title or subtitle, and the
    /// pressed-state colour comes from another pooled string.
    /// </summary>
    private static void ConfigureElderaLTE()
    {
        UiTheme.SetAppIdentifier(string.Empty);
        // The enabled flag is cleared before the label is stored, so it is already false when
        // SetWhiteLabel runs.
        UiTheme.SetIsEnabled(false);
        UiTheme.SetWhiteLabel(WhiteLabel.ElderaLTE);
        UiTheme.customLayout = true;
        // Apart from the preview text, every text setter here passes the same pooled string as
        // Eldera.
        UiTheme.SetWatermarkPath(StringPool.GetString(313776823));
        UiTheme.SetPreviewText(StringPool.GetString(313775981));
        UiTheme.SetFooterText(StringPool.GetString(313776793));
        UiTheme.SetTitleText(StringPool.GetString(313777009));
        UiTheme.SetVendorName(StringPool.GetString(313776970));
        UiTheme.SetProductCode(StringPool.GetString(313776961));
        UiTheme.SetDisplayLabel(StringPool.GetString(313776912));
        UiTheme.SetContactLink(StringPool.GetString(313776901));
        UiTheme.SetBrandName(StringPool.GetString(313777108));
        UiTheme.logoScale = 0.1f;
        UiTheme.SetAccentColor(new SKColor(51, 180, 234));
        UiTheme.SetPrimaryShadeColor(new SKColor(30, 46, 84));
        UiTheme.SetSecondaryShadeColor(new SKColor(95, 111, 151));
        UiTheme.SetDefaultBackColor(new SKColor(245, 245, 245));
        UiTheme.SetDefaultGridColor(new SKColor(175, 188, 219));
        UiTheme.SetErrorColor(SKColors.Orange);
        UiTheme.SetSuccessColor(SKColors.DeepPink);
        UiTheme.SetInfoColor(SKColors.GreenYellow);
        UiTheme.SetAlertColor(SKColors.Orange);
        UiTheme.SetOkColor(SKColors.DeepPink);
        UiTheme.SetSelectionColor(SKColors.GreenYellow);
        UiTheme.SetIsLocked(true);
        UiTheme.SetIsSelected(true);
        // AddRange appends to the existing list without checking for duplicates. Across these
        // eight calls, 89 entries are added on top of the defaults: batches of 14, 10, 18, 14, 20,
        // 5 and 7, then a single Add.
        UiTheme.hiddenFeatures.AddRange(new List<string>
        {
            StringPool.GetString(313775950), StringPool.GetString(313775935), StringPool.GetString(313759245), StringPool.GetString(313775917), StringPool.GetString(313775889), StringPool.GetString(313776117), StringPool.GetString(313776085), StringPool.GetString(313776067), StringPool.GetString(313776047), StringPool.GetString(313776018),
            StringPool.GetString(313774201), StringPool.GetString(313774166), StringPool.GetString(313774135), StringPool.GetString(313774103)
        });
        UiTheme.hiddenFeatures.AddRange(new List<string>
        {
            StringPool.GetString(313774085), StringPool.GetString(313774323), StringPool.GetString(313774305), StringPool.GetString(313774287), StringPool.GetString(313774266), StringPool.GetString(313774246), StringPool.GetString(313774461), StringPool.GetString(313774436), StringPool.GetString(313774413),
            StringPool.GetString(313774387)
        });
        UiTheme.hiddenFeatures.AddRange(new List<string>
        {
            StringPool.GetString(313774366), StringPool.GetString(313774339), StringPool.GetString(313774566), StringPool.GetString(313774544), StringPool.GetString(313774523), StringPool.GetString(313774500), StringPool.GetString(313774476), StringPool.GetString(313774711), StringPool.GetString(313774679),
            StringPool.GetString(313774655), StringPool.GetString(313774626), StringPool.GetString(313774595), StringPool.GetString(313774820), StringPool.GetString(313774795), StringPool.GetString(313774770), StringPool.GetString(313774740), StringPool.GetString(313774963), StringPool.GetString(313774941)
        });
        // This batch includes the same two pooled strings that Ixvetix puts in its pending
        // warnings.
        UiTheme.hiddenFeatures.AddRange(new List<string>
        {
            StringPool.GetString(313774911), StringPool.GetString(313774887), StringPool.GetString(313774863), StringPool.GetString(313777584), StringPool.GetString(313777606), StringPool.GetString(313775094), StringPool.GetString(313759460), StringPool.GetString(313775068), StringPool.GetString(313775048),
            StringPool.GetString(313775030), StringPool.GetString(313759481), StringPool.GetString(313775010), StringPool.GetString(313759568), StringPool.GetString(313774989)
        });
        UiTheme.hiddenFeatures.AddRange(new List<string>
        {
            StringPool.GetString(313781360), StringPool.GetString(313781330), StringPool.GetString(313781301), StringPool.GetString(313781268), StringPool.GetString(313781499), StringPool.GetString(313759392), StringPool.GetString(313781472), StringPool.GetString(313781444), StringPool.GetString(313759440),
            StringPool.GetString(313759416), StringPool.GetString(313781420), StringPool.GetString(313781396), StringPool.GetString(313781625), StringPool.GetString(313781596), StringPool.GetString(313781570), StringPool.GetString(313781536), StringPool.GetString(313781512), StringPool.GetString(313781741),
            StringPool.GetString(313781706), StringPool.GetString(313781677)
        });
        UiTheme.hiddenFeatures.AddRange(new List<string>
        {
            StringPool.GetString(313781654), StringPool.GetString(313781875), StringPool.GetString(313781838), StringPool.GetString(313781809), StringPool.GetString(313781776)
        });
        UiTheme.hiddenFeatures.AddRange(new List<string>
        {
            StringPool.GetString(313782000), StringPool.GetString(313781972), StringPool.GetString(313781955), StringPool.GetString(313781926), StringPool.GetString(313781898), StringPool.GetString(313782128), StringPool.GetString(313782110)
        });
        // A single entry is added after the batches, so it ends up last in the list.
        UiTheme.hiddenFeatures.Add(StringPool.GetString(313759550));
        UiTheme.SetStatusMessage(StringPool.GetString(313775153));
        UiTheme.SetEmptyColor(SkiaHelpers.ParseColor(StringPool.GetString(313775839)));
        UiTheme.SetTransparentFill(SkiaHelpers.ParseColor(StringPool.GetString(313775839)));
        UiTheme.SetTransparentText(SkiaHelpers.ParseColor(StringPool.GetString(313775825)));
        UiTheme.SetTransparentStroke(SkiaHelpers.ParseColor(StringPool.GetString(313775811)));
        UiTheme.SetTransparentHover(SkiaHelpers.ParseColor(StringPool.GetString(313775797)));
        // The pressed-state colour is taken from a different pooled string than Eldera uses.
        UiTheme.SetTransparentPressed(SkiaHelpers.ParseColor(StringPool.GetString(313782084)));
        // This matches Eldera's digit count, and preview-ready and flat buttons follow as in
        // Eldera.
        UiTheme.SetDigitCount(20);
        UiTheme.SetIsPreviewReady(true);
        UiTheme.flatButtons = true;
    }

    /// <summary>
    /// Texts, logoScale 0.12, the pooled resource-key list and a palette in which the status
    /// colours reuse the shade and red values. No empty colour is set.
    /// </summary>
    private static void ConfigureSybelix()
    {
        UiTheme.SetWhiteLabel(WhiteLabel.Sybelix);
        UiTheme.SetPreviewText(StringPool.GetString(313782070));
        UiTheme.SetFooterText(StringPool.GetString(313782048));
        UiTheme.SetWatermarkPath(StringPool.GetString(313782270));
        UiTheme.SetVendorName(StringPool.GetString(313782263));
        UiTheme.SetProductCode(StringPool.GetString(313782248));
        UiTheme.SetDisplayLabel(StringPool.GetString(313782225));
        UiTheme.SetContactLink(StringPool.GetString(313782210));
        UiTheme.SetBrandName(StringPool.GetString(313782187));
        UiTheme.logoScale = 0.12f;
        // The same pooled resource-key list as Rensalix and Ixvetix.
        UiTheme.resourceKeys = StringPool.GetString(313773589).Split(',');
        UiTheme.SetAccentColor(new SKColor(240, 139, 139));
        UiTheme.SetPrimaryShadeColor(new SKColor(8, 40, 126));
        UiTheme.SetSecondaryShadeColor(new SKColor(86, 118, 202));
        UiTheme.SetDefaultBackColor(new SKColor(240, 240, 240));
        UiTheme.SetDefaultGridColor(new SKColor(175, 175, 175));
        // Error and alert use the primary shade value (8,40,126), success and ok use a grey
        // (100,100,100), and info and selection use Red.
        UiTheme.SetErrorColor(new SKColor(8, 40, 126));
        UiTheme.SetSuccessColor(new SKColor(100, 100, 100));
        UiTheme.SetInfoColor(SKColors.Red);
        UiTheme.SetAlertColor(new SKColor(8, 40, 126));
        UiTheme.SetOkColor(new SKColor(100, 100, 100));
        UiTheme.SetSelectionColor(SKColors.Red);
    }

    /// <summary>
    /// Installs a session and a set of callbacks before any text or colour is set. It then clears
    /// the enabled flag, sets busy, stores the label, sets texts and a palette, and finally sets
    /// the locked, hidden and debug flags.
    /// </summary>
    private static void ConfigureAxtra3d()
    {
        // The session object is installed first, before any callback or flag.
        UiTheme.SetSession(new LicensedAvailability());
        // These are plain assignments, not +=, so each one replaces any callback already stored in
        // that member.
        UiTheme.StatusChanged = AppBridge.InitializeSdk;
        UiTheme.ErrorRaised = AppBridge.ShutdownSdk;
        UiTheme.SupportProfileSaved = AppBridge.SaveSupportProfile;
        UiTheme.SupportProfileDeleted = AppBridge.SaveSupportProfile;
        UiTheme.SupportProfileSelected = AppBridge.RemoveSupportProfile;
        UiTheme.PrintProfileSaved = AppBridge.SaveMaterialProfile;
        UiTheme.PrintProfileDeleted = AppBridge.SaveMaterialProfile;
        UiTheme.PrintProfileSelected = AppBridge.RemoveMaterialProfile;
        UiTheme.PrintProfileConverter = AppBridge.EditMaterialProfile;
        // This is the one callback taken from AxtraErpLauncher instead of AppBridge.
        UiTheme.Refreshed = AxtraErpLauncher.ImportSelectedFiles;
        // Both flags are set before the label is stored.
        UiTheme.SetIsEnabled(false);
        UiTheme.SetIsBusy(true);
        UiTheme.SetWhiteLabel(WhiteLabel.Axtra3d);
        UiTheme.SetWatermarkPath(StringPool.GetString(313780339));
        UiTheme.SetPreviewText(StringPool.GetString(313780328));
        UiTheme.SetFooterText(StringPool.GetString(313780317));
        UiTheme.SetVendorName(StringPool.GetString(313780284));
        UiTheme.SetProductCode(StringPool.GetString(313780273));
        UiTheme.SetDisplayLabel(StringPool.GetString(313780241));
        // This pooled contact-link string is shared with Jaltarix, Cyronor3D, Lorviro and
        // RenneNex.
        UiTheme.SetContactLink(StringPool.GetString(313780224));
        UiTheme.SetBrandName(StringPool.GetString(313780452));
        // The status colours are set in pairs: error and alert, success and ok, and info and
        // selection.
        UiTheme.SetErrorColor(new SKColor(149, 130, 184));
        UiTheme.SetAlertColor(new SKColor(149, 130, 184));
        UiTheme.SetSuccessColor(new SKColor(236, 157, 117));
        UiTheme.SetOkColor(new SKColor(236, 157, 117));
        UiTheme.SetInfoColor(new SKColor(154, 223, 176));
        UiTheme.SetSelectionColor(new SKColor(154, 223, 176));
        UiTheme.SetMarkerColor(new SKColor(212, 201, 88));
        UiTheme.logoScale = 0.2f;
        UiTheme.SetDefaultBackColor(new SKColor(222, 226, 229));
        UiTheme.SetDefaultGridColor(SKColors.LightGray);
        UiTheme.SetScreenBackColor(SKColors.White);
        UiTheme.SetAccentColor(new SKColor(110, 182, 183));
        // The empty colour repeats the accent (110,182,183).
        UiTheme.SetEmptyColor(new SKColor(110, 182, 183));
        UiTheme.SetPrimaryShadeColor(new SKColor(144, 123, 98));
        UiTheme.SetSecondaryShadeColor(new SKColor(188, 182, 175));
        // The locked, hidden and debug flags are set last. SetIsHidden and SetDebugMode are called
        // only by this brand.
        UiTheme.SetIsLocked(true);
        UiTheme.SetIsHidden(true);
        UiTheme.SetDebugMode(true);
    }

    /// <summary>
    /// Clears the enabled flag before storing the label, then sets texts, a palette and
    /// transparent-state colours. The transparent fill and text come from a local fill colour
    /// instead of from the accent.
    /// </summary>
    private static void ConfigureJaltarix()
    {
        UiTheme.SetIsEnabled(false);
        UiTheme.SetWhiteLabel(WhiteLabel.Jaltarix);
        UiTheme.SetWatermarkPath(StringPool.GetString(313780368));
        UiTheme.SetPreviewText(StringPool.GetString(313780361));
        UiTheme.SetFooterText(StringPool.GetString(313780591));
        UiTheme.SetVendorName(StringPool.GetString(313780560));
        UiTheme.SetProductCode(StringPool.GetString(313780551));
        UiTheme.SetDisplayLabel(StringPool.GetString(313780519));
        UiTheme.SetContactLink(StringPool.GetString(313780224));
        UiTheme.SetBrandName(StringPool.GetString(313780504));
        // The error, alert and accent colours below share (211,50,71).
        UiTheme.SetErrorColor(new SKColor(211, 50, 71));
        UiTheme.SetAlertColor(new SKColor(211, 50, 71));
        UiTheme.SetSuccessColor(new SKColor(52, 152, 218));
        UiTheme.SetOkColor(new SKColor(52, 152, 218));
        UiTheme.SetInfoColor(new SKColor(52, 126, 151));
        UiTheme.SetSelectionColor(new SKColor(52, 126, 151));
        UiTheme.logoScale = 0.06f;
        UiTheme.SetDefaultBackColor(new SKColor(222, 226, 229));
        UiTheme.SetDefaultGridColor(SKColors.LightGray);
        UiTheme.SetScreenBackColor(SKColors.White);
        UiTheme.SetAccentColor(new SKColor(211, 50, 71));
        UiTheme.SetPrimaryShadeColor(new SKColor(96, 91, 92));
        UiTheme.SetSecondaryShadeColor(new SKColor(213, 212, 198));
        // The fill colour (230,49,74) is close to the accent (211,50,71) but separate from it. It
        // feeds the empty colour, the transparent fill and the transparent text.
        SKColor fillColor = new SKColor(230, 49, 74);
        // An offset of 0 is passed here, while the transparent text below uses -30 from the same
        // base.
        UiTheme.SetEmptyColor(SkiaHelpers.OffsetChannels(fillColor, 0));
        // The highlighted flag is set to false. Ralsarex and WelmeVio do the same, while Melvivio,
        // TorreTro, VelvivikCam and RenbeVik set it to true.
        UiTheme.SetIsHighlighted(false);
        UiTheme.SetTransparentFill(fillColor);
        UiTheme.SetTransparentText(SkiaHelpers.OffsetChannels(fillColor, -30));
        // The stroke, hover and pressed strings are the same pooled values used by Melvivio,
        // VelvivikCam, RenbeVik and Ralsarex.
        UiTheme.SetTransparentStroke(SkiaHelpers.ParseColor(StringPool.GetString(313775811)));
        UiTheme.SetTransparentHover(SkiaHelpers.ParseColor(StringPool.GetString(313775797)));
        UiTheme.SetTransparentPressed(SkiaHelpers.ParseColor(StringPool.GetString(313782084)));
    }

    /// <summary>
    /// Same layout as Jaltarix with red status colours, but no transparent-state or empty colour
    /// set.
    /// </summary>
    private static void ConfigureCyronor3D()
    {
        UiTheme.SetIsEnabled(false);
        UiTheme.SetWhiteLabel(WhiteLabel.Cyronor3D);
        UiTheme.SetWatermarkPath(StringPool.GetString(313780676));
        UiTheme.SetPreviewText(StringPool.GetString(313780669));
        UiTheme.SetFooterText(StringPool.GetString(313780650));
        UiTheme.SetVendorName(StringPool.GetString(313780609));
        UiTheme.SetProductCode(StringPool.GetString(313780850));
        UiTheme.SetDisplayLabel(StringPool.GetString(313780820));
        UiTheme.SetContactLink(StringPool.GetString(313780224));
        UiTheme.SetBrandName(StringPool.GetString(313780809));
        // Error, alert and the accent below all use (192,0,0).
        UiTheme.SetErrorColor(new SKColor(192, 0, 0));
        UiTheme.SetAlertColor(new SKColor(192, 0, 0));
        UiTheme.SetSuccessColor(new SKColor(52, 152, 218));
        UiTheme.SetOkColor(new SKColor(52, 152, 218));
        UiTheme.SetInfoColor(new SKColor(52, 126, 151));
        UiTheme.SetSelectionColor(new SKColor(52, 126, 151));
        // This brand uses logoScale 0.2, whereas Jaltarix uses 0.06.
        UiTheme.logoScale = 0.2f;
        UiTheme.SetDefaultBackColor(new SKColor(222, 226, 229));
        UiTheme.SetDefaultGridColor(SKColors.LightGray);
        UiTheme.SetScreenBackColor(SKColors.White);
        UiTheme.SetAccentColor(new SKColor(192, 0, 0));
        UiTheme.SetPrimaryShadeColor(new SKColor(96, 91, 92));
        UiTheme.SetSecondaryShadeColor(new SKColor(213, 212, 198));
    }

    /// <summary>
    /// Lorviro and RenneNex differ only in a few texts. Their colours, formats, type keys and
    /// connector are identical, so changes meant for both must be made in both.
    /// </summary>
    private static void ConfigureLorviro()
    {
        // This brand sets the enabled flag to true explicitly, as RenneNex and WelmeVio do. Many
        // other brands set it to false.
        UiTheme.SetIsEnabled(true);
        UiTheme.SetIsLocked(true);
        UiTheme.SetWhiteLabel(WhiteLabel.Lorviro);
        UiTheme.SetWatermarkPath(StringPool.GetString(313780979));
        UiTheme.SetPreviewText(StringPool.GetString(313780968));
        UiTheme.SetFooterText(StringPool.GetString(313780949));
        UiTheme.SetVendorName(StringPool.GetString(313780917));
        UiTheme.SetProductCode(StringPool.GetString(313780903));
        UiTheme.SetDisplayLabel(StringPool.GetString(313780869));
        UiTheme.SetContactLink(StringPool.GetString(313780224));
        UiTheme.SetBrandName(StringPool.GetString(313781110));
        // A single local supplies the error, alert, accent and empty colours, so editing this
        // literal changes all four.
        SKColor accent = new SKColor(227, 0, 15);
        UiTheme.SetErrorColor(accent);
        UiTheme.SetAlertColor(accent);
        UiTheme.logoScale = 0.2f;
        UiTheme.SetDefaultBackColor(new SKColor(240, 240, 240));
        UiTheme.SetDefaultGridColor(SKColors.LightGray);
        UiTheme.SetScreenBackColor(SKColors.White);
        UiTheme.SetAccentColor(accent);
        UiTheme.SetEmptyColor(accent);
        UiTheme.SetPrimaryShadeColor(new SKColor(96, 91, 92));
        UiTheme.SetSecondaryShadeColor(new SKColor(213, 212, 198));
        // These six formats are appended in the same order as Qualavik3D's first six.
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.PHZ_SonicMini);
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.CTB);
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.Cbddlp);
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.Cbddlp_V2);
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.CTBSdk);
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.PRZ);
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313772335), StringPool.GetString(313772325)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313771818), StringPool.GetString(313771808)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313770578), StringPool.GetString(313770567)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313770933), StringPool.GetString(313778078)));
        // Chitubox_SDCP is appended to the default connectors. RenneNex and RenbeVik do the same.
        UiTheme.connectorTypes.Add(fsettings.FDeviceConnectorType.Chitubox_SDCP);
    }

    /// <summary>
    /// Shares its footer, display label and brand name strings with Lorviro.
    /// </summary>
    private static void ConfigureRenneNex()
    {
        UiTheme.SetIsEnabled(true);
        UiTheme.SetIsLocked(true);
        UiTheme.SetWhiteLabel(WhiteLabel.RenneNex);
        UiTheme.SetWatermarkPath(StringPool.GetString(313781026));
        // Only the watermark, preview text, vendor and product code strings differ from Lorviro.
        UiTheme.SetPreviewText(StringPool.GetString(313781019));
        UiTheme.SetFooterText(StringPool.GetString(313780949));
        UiTheme.SetVendorName(StringPool.GetString(313780995));
        UiTheme.SetProductCode(StringPool.GetString(313781236));
        UiTheme.SetDisplayLabel(StringPool.GetString(313780869));
        UiTheme.SetContactLink(StringPool.GetString(313780224));
        UiTheme.SetBrandName(StringPool.GetString(313781110));
        // As in Lorviro, one local supplies four colours.
        SKColor accent = new SKColor(227, 0, 15);
        UiTheme.SetErrorColor(accent);
        UiTheme.SetAlertColor(accent);
        UiTheme.logoScale = 0.2f;
        UiTheme.SetDefaultBackColor(new SKColor(240, 240, 240));
        UiTheme.SetDefaultGridColor(SKColors.LightGray);
        UiTheme.SetScreenBackColor(SKColors.White);
        UiTheme.SetAccentColor(accent);
        UiTheme.SetEmptyColor(accent);
        UiTheme.SetPrimaryShadeColor(new SKColor(96, 91, 92));
        UiTheme.SetSecondaryShadeColor(new SKColor(213, 212, 198));
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.PHZ_SonicMini);
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.CTB);
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.Cbddlp);
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.Cbddlp_V2);
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.CTBSdk);
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.PRZ);
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313772335), StringPool.GetString(313772325)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313771818), StringPool.GetString(313771808)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313770578), StringPool.GetString(313770567)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313770933), StringPool.GetString(313778078)));
        UiTheme.connectorTypes.Add(fsettings.FDeviceConnectorType.Chitubox_SDCP);
    }

    /// <summary>
    /// Texts, compactMode, logoScale 0.11 and a palette in which several colours are copied from
    /// values set earlier in the same method. It also sets the sky and mode colours.
    /// </summary>
    private static void ConfigurePelvaVio()
    {
        UiTheme.SetWhiteLabel(WhiteLabel.PelvaVio);
        // Here the enabled flag is cleared after the label is stored, whereas Jaltarix and others
        // clear it before.
        UiTheme.SetIsEnabled(false);
        // This reuses Rensalix's pooled watermark string.
        UiTheme.SetWatermarkPath(StringPool.GetString(313773314));
        UiTheme.SetPreviewText(StringPool.GetString(313781201));
        UiTheme.SetFooterText(StringPool.GetString(313781169));
        UiTheme.SetVendorName(StringPool.GetString(313781137));
        UiTheme.SetProductCode(StringPool.GetString(313781125));
        UiTheme.SetDisplayLabel(StringPool.GetString(313779299));
        UiTheme.SetContactLink(StringPool.GetString(313779285));
        UiTheme.SetBrandName(StringPool.GetString(313779242));
        UiTheme.compactMode = true;
        UiTheme.logoScale = 0.11f;
        UiTheme.SetDefaultBackColor(new SKColor(245, 245, 245));
        UiTheme.SetDefaultGridColor(new SKColor(210, 210, 210));
        UiTheme.SetScreenBackColor(SKColors.White);
        UiTheme.SetErrorColor(new SKColor(213, 102, 42));
        UiTheme.SetSuccessColor(new SKColor(102, 42, 213));
        UiTheme.SetInfoColor(new SKColor(42, 213, 188));
        // The alert colour reads back the error colour set two lines earlier, giving (213,102,42).
        // If this line moved above SetErrorColor, alert would copy the default error colour
        // instead.
        UiTheme.SetAlertColor(UiTheme.GetErrorColor());
        // Likewise, ok becomes the success colour (102,42,213) and selection becomes the info
        // colour (42,213,188).
        UiTheme.SetOkColor(UiTheme.GetSuccessColor());
        UiTheme.SetSelectionColor(UiTheme.GetInfoColor());
        UiTheme.SetAccentColor(new SKColor(17, 128, 188));
        UiTheme.SetAccentColor(new SKColor(17, 128, 188));
        UiTheme.SetMarkerColor(new SKColor(213, 42, 153));
        UiTheme.SetPrimaryShadeColor(new SKColor(42, 153, 213));
        UiTheme.SetSecondaryShadeColor(new SKColor(92, 203, 255));
        // The sky colour equals the accent (17,128,188).
        UiTheme.SetSkyColor(new SKColor(17, 128, 188));
        // The critical mode colour is given as a literal equal to the error colour. Warm and ok
        // below read back success and info.
        UiTheme.SetModeCriticalColor(new SKColor(213, 102, 42));
        UiTheme.SetModeWarmColor(UiTheme.GetSuccessColor());
        UiTheme.SetModeOkColor(UiTheme.GetInfoColor());
        UiTheme.SetModeDefaultColor(SKColors.Gray);
    }

    /// <summary>
    /// Replaces the connector list with a single connector before the label is stored. It then sets
    /// texts, header, compactMode, the fallback font, a palette derived from two local colours,
    /// mode colours, and appends one slice format.
    /// </summary>
    private static void ConfigureValbeNoCamMC()
    {
        // Clear followed by Add leaves exactly one connector, whatever ApplyDefaults put there.
        UiTheme.connectorTypes.Clear();
        UiTheme.connectorTypes.Add(fsettings.FDeviceConnectorType.DentaMileDeskMC5_Connector);
        UiTheme.SetWhiteLabel(WhiteLabel.ValbeNoCamMC);
        UiTheme.SetIsEnabled(false);
        UiTheme.SetWatermarkPath(StringPool.GetString(313779403));
        UiTheme.SetPreviewText(StringPool.GetString(313779392));
        UiTheme.SetFooterText(StringPool.GetString(313779371));
        UiTheme.SetVendorName(StringPool.GetString(313779336));
        UiTheme.SetHeaderText(StringPool.GetString(313779581));
        UiTheme.SetProductCode(StringPool.GetString(313779549));
        UiTheme.SetDisplayLabel(StringPool.GetString(313779513));
        UiTheme.SetContactLink(StringPool.GetString(313779496));
        UiTheme.SetBrandName(StringPool.GetString(313779711));
        UiTheme.compactMode = true;
        UiTheme.logoScale = 0.11f;
        // The fallback font flag is also set by Ixvetix, ObleTo, TalroZo, Melvivio, RenbeVik and
        // WelmeVio.
        UiTheme.SetIsUsingFallbackFont(true);
        SKColor accent = new SKColor(0, 120, 203);
        SKColor highlight = new SKColor(207, 219, 1);
        UiTheme.SetDefaultBackColor(new SKColor(245, 245, 245));
        UiTheme.SetDefaultGridColor(new SKColor(210, 210, 210));
        UiTheme.SetScreenBackColor(SKColors.White);
        // Error, success and info are parsed from pooled strings. The next three lines copy them
        // into alert, ok and selection, so they must run after these.
        UiTheme.SetErrorColor(SkiaHelpers.ParseColor(StringPool.GetString(313779626)));
        UiTheme.SetSuccessColor(SkiaHelpers.ParseColor(StringPool.GetString(313779612)));
        UiTheme.SetInfoColor(SkiaHelpers.ParseColor(StringPool.GetString(313779598)));
        UiTheme.SetAlertColor(UiTheme.GetErrorColor());
        UiTheme.SetOkColor(UiTheme.GetSuccessColor());
        UiTheme.SetSelectionColor(UiTheme.GetInfoColor());
        UiTheme.SetAccentColor(accent);
        UiTheme.SetMarkerColor(highlight);
        // The primary shade is derived from the highlight with offset -40, while the secondary
        // shade is the highlight itself.
        UiTheme.SetPrimaryShadeColor(SkiaHelpers.OffsetChannels(highlight, -40));
        UiTheme.SetSecondaryShadeColor(highlight);
        UiTheme.SetSkyColor(accent);
        // Both the critical and the warm mode colours read the parsed info colour, and ok reads
        // success.
        UiTheme.SetModeCriticalColor(UiTheme.GetInfoColor());
        UiTheme.SetModeWarmColor(UiTheme.GetInfoColor());
        UiTheme.SetModeOkColor(UiTheme.GetSuccessColor());
        UiTheme.SetModeDefaultColor(SKColors.Gray);
        // The empty colour is the accent local (0,120,203).
        UiTheme.SetEmptyColor(accent);
        // Appended. Renvatix3D removes this same format from its own list.
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.Welbetia_3MF);
    }

    /// <summary>
    /// ObleTo and TalroZo share most settings and strings. The connector is appended before
    /// anything else, onto the default list.
    /// </summary>
    private static void ConfigureObleTo()
    {
        UiTheme.connectorTypes.Add(fsettings.FDeviceConnectorType.EvreVia);
        UiTheme.SetWhiteLabel(WhiteLabel.ObleTo);
        // ProductName receives the same pooled string as the preview text on the line below.
        UiTheme.ProductName = StringPool.GetString(313779584);
        UiTheme.SetIsEnabled(false);
        UiTheme.SetWatermarkPath(StringPool.GetString(313779824));
        UiTheme.SetPreviewText(StringPool.GetString(313779584));
        UiTheme.SetFooterText(StringPool.GetString(313779817));
        // The vendor and header strings are shared with TalroZo.
        UiTheme.SetVendorName(StringPool.GetString(313779772));
        UiTheme.SetHeaderText(StringPool.GetString(313779763));
        UiTheme.SetProductCode(StringPool.GetString(313779714));
        UiTheme.SetDisplayLabel(StringPool.GetString(313779943));
        UiTheme.SetContactLink(StringPool.GetString(313779928));
        UiTheme.SetBrandName(StringPool.GetString(313779892));
        UiTheme.compactMode = true;
        UiTheme.logoScale = 0.05f;
        UiTheme.SetIsUsingFallbackFont(true);
        // The accent (152,211,128) feeds the accent, sky and empty colours. The shade (2,82,77)
        // feeds both shade colours.
        SKColor accent = new SKColor(152, 211, 128);
        SKColor shade = new SKColor(2, 82, 77);
        UiTheme.SetDefaultBackColor(new SKColor(245, 245, 245));
        UiTheme.SetDefaultGridColor(new SKColor(210, 210, 210));
        UiTheme.SetScreenBackColor(SKColors.White);
        UiTheme.SetAccentColor(accent);
        UiTheme.SetMarkerColor(SKColors.Yellow);
        UiTheme.SetPrimaryShadeColor(shade);
        // The secondary shade is the primary shade with offset 60.
        UiTheme.SetSecondaryShadeColor(SkiaHelpers.OffsetChannels(shade, 60));
        UiTheme.SetSkyColor(accent);
        // Info and success are never set in this method, so these three mode colours copy whatever
        // ApplyDefaults left.
        UiTheme.SetModeCriticalColor(UiTheme.GetInfoColor());
        UiTheme.SetModeWarmColor(UiTheme.GetInfoColor());
        UiTheme.SetModeOkColor(UiTheme.GetSuccessColor());
        UiTheme.SetModeDefaultColor(SKColors.Gray);
        // The read-only flag is also set by TalroZo, TorreTro and WelmeVio.
        UiTheme.SetIsReadOnly(true);
        // The empty colour is the accent passed through OffsetChannels with offset 0.
        UiTheme.SetEmptyColor(SkiaHelpers.OffsetChannels(accent, 0));
        UiTheme.extraLinks.Add(new KeyValuePair<string, string>(StringPool.GetString(313780064), StringPool.GetString(313780046)));
        // SetAutoSave(false) appears only in ObleTo and TalroZo.
        UiTheme.SetAutoSave(false);
        // This pooled custom title is shared with TalroZo.
        UiTheme.SetCustomTitle(StringPool.GetString(313780028));
    }

    /// <summary>
    /// Same as ObleTo apart from product name, watermark, footer, product code, contact link and
    /// accent.
    /// </summary>
    private static void ConfigureTalroZo()
    {
        // As in ObleTo, the connector is appended before the label is stored.
        UiTheme.connectorTypes.Add(fsettings.FDeviceConnectorType.EvreVia);
        UiTheme.SetWhiteLabel(WhiteLabel.TalroZo);
        // ProductName again equals the preview text, through the same pooled string.
        UiTheme.ProductName = StringPool.GetString(313780009);
        UiTheme.SetIsEnabled(false);
        UiTheme.SetWatermarkPath(StringPool.GetString(313779992));
        UiTheme.SetPreviewText(StringPool.GetString(313780009));
        UiTheme.SetFooterText(StringPool.GetString(313779985));
        UiTheme.SetVendorName(StringPool.GetString(313779772));
        UiTheme.SetHeaderText(StringPool.GetString(313779763));
        UiTheme.SetProductCode(StringPool.GetString(313780214));
        UiTheme.SetDisplayLabel(StringPool.GetString(313779943));
        UiTheme.SetContactLink(StringPool.GetString(313780186));
        UiTheme.SetBrandName(StringPool.GetString(313779892));
        UiTheme.compactMode = true;
        UiTheme.logoScale = 0.05f;
        UiTheme.SetIsUsingFallbackFont(true);
        // The accent (204,153,0) is the only colour that differs from ObleTo.
        SKColor accent = new SKColor(204, 153, 0);
        SKColor shade = new SKColor(2, 82, 77);
        UiTheme.SetDefaultBackColor(new SKColor(245, 245, 245));
        UiTheme.SetDefaultGridColor(new SKColor(210, 210, 210));
        UiTheme.SetScreenBackColor(SKColors.White);
        UiTheme.SetAccentColor(accent);
        UiTheme.SetMarkerColor(SKColors.Yellow);
        UiTheme.SetPrimaryShadeColor(shade);
        UiTheme.SetSecondaryShadeColor(SkiaHelpers.OffsetChannels(shade, 60));
        UiTheme.SetSkyColor(accent);
        // As in ObleTo, info and success here are still the defaults.
        UiTheme.SetModeCriticalColor(UiTheme.GetInfoColor());
        UiTheme.SetModeWarmColor(UiTheme.GetInfoColor());
        UiTheme.SetModeOkColor(UiTheme.GetSuccessColor());
        UiTheme.SetModeDefaultColor(SKColors.Gray);
        UiTheme.SetIsReadOnly(true);
        UiTheme.SetEmptyColor(SkiaHelpers.OffsetChannels(accent, 0));
        UiTheme.extraLinks.Add(new KeyValuePair<string, string>(StringPool.GetString(313780064), StringPool.GetString(313780046)));
        UiTheme.SetAutoSave(false);
        UiTheme.SetCustomTitle(StringPool.GetString(313780028));
    }

    /// <summary>
    /// Texts, header, compactMode, logoScale 0.11, fallback font, the locked flag, a dark palette
    /// and transparent-state colours derived from the accent.
    /// </summary>
    private static void ConfigureMelvivio()
    {
        UiTheme.SetWhiteLabel(WhiteLabel.Melvivio);
        UiTheme.SetIsEnabled(false);
        UiTheme.SetWatermarkPath(StringPool.GetString(313780153));
        UiTheme.SetPreviewText(StringPool.GetString(313780143));
        UiTheme.SetFooterText(StringPool.GetString(313780116));
        UiTheme.SetVendorName(StringPool.GetString(313778285));
        UiTheme.SetHeaderText(StringPool.GetString(313778273));
        UiTheme.SetProductCode(StringPool.GetString(313778241));
        UiTheme.SetDisplayLabel(StringPool.GetString(313778203));
        UiTheme.SetContactLink(StringPool.GetString(313778189));
        UiTheme.SetBrandName(StringPool.GetString(313778398));
        UiTheme.compactMode = true;
        UiTheme.logoScale = 0.11f;
        UiTheme.SetIsUsingFallbackFont(true);
        UiTheme.SetIsLocked(true);
        SKColor accent = new SKColor(231, 68, 44);
        // This shade (100,100,100) also becomes the default back, the primary shade and the sky
        // colour.
        SKColor shade = new SKColor(100, 100, 100);
        UiTheme.SetDefaultBackColor(new SKColor(100, 100, 100));
        UiTheme.SetDefaultGridColor(new SKColor(210, 210, 210));
        UiTheme.SetScreenBackColor(new SKColor(50, 50, 50));
        UiTheme.SetAccentColor(accent);
        UiTheme.SetMarkerColor(SKColors.Yellow);
        UiTheme.SetPrimaryShadeColor(shade);
        UiTheme.SetSecondaryShadeColor(SkiaHelpers.OffsetChannels(shade, 60));
        UiTheme.SetSkyColor(shade);
        // Info and success are not set in this method, so the mode colours copy the defaults.
        UiTheme.SetModeCriticalColor(UiTheme.GetInfoColor());
        UiTheme.SetModeWarmColor(UiTheme.GetInfoColor());
        UiTheme.SetModeOkColor(UiTheme.GetSuccessColor());
        UiTheme.SetModeDefaultColor(SKColors.Gray);
        UiTheme.SetEmptyColor(SkiaHelpers.OffsetChannels(accent, 0));
        UiTheme.SetIsHighlighted(true);
        UiTheme.SetTransparentFill(accent);
        // The transparent text is the accent with offset -30, the same offset used by Jaltarix,
        // VelvivikCam and RenbeVik.
        UiTheme.SetTransparentText(SkiaHelpers.OffsetChannels(accent, -30));
        UiTheme.SetTransparentStroke(SkiaHelpers.ParseColor(StringPool.GetString(313775811)));
        UiTheme.SetTransparentHover(SkiaHelpers.ParseColor(StringPool.GetString(313775797)));
        UiTheme.SetTransparentPressed(SkiaHelpers.ParseColor(StringPool.GetString(313782084)));
        UiTheme.SetIsPreviewReady(true);
        UiTheme.flatButtons = true;
    }

    /// <summary>
    /// The footer is explicitly empty. The watermark reuses Bratelor's pooled path string.
    /// </summary>
    private static void ConfigureTorreTro()
    {
        UiTheme.SetWhiteLabel(WhiteLabel.TorreTro);
        UiTheme.SetIsEnabled(false);
        // This reuses Bratelor's pooled watermark path.
        UiTheme.SetWatermarkPath(StringPool.GetString(313767347));
        UiTheme.SetPreviewText(StringPool.GetString(313778310));
        UiTheme.SetFooterText(string.Empty);
        UiTheme.SetVendorName(StringPool.GetString(313778549));
        UiTheme.SetHeaderText(StringPool.GetString(313778537));
        UiTheme.SetProductCode(StringPool.GetString(313778505));
        UiTheme.SetDisplayLabel(StringPool.GetString(313778473));
        UiTheme.SetContactLink(StringPool.GetString(313778458));
        UiTheme.SetBrandName(StringPool.GetString(313778677));
        UiTheme.compactMode = true;
        UiTheme.logoScale = 0.11f;
        // Three locals are used. The highlight feeds success, ok and empty; the shade feeds the
        // shades; the parsed accent feeds the accent and sky colours.
        SKColor highlight = new SKColor(49, 175, 146);
        SKColor shade = new SKColor(75, 75, 75);
        SKColor accent = SkiaHelpers.ParseColor(StringPool.GetString(313778575));
        UiTheme.SetDefaultBackColor(SkiaHelpers.ParseColor(StringPool.GetString(313778561)));
        // TorreTro is the only brand that calls SetHeadingTextColor.
        UiTheme.SetHeadingTextColor(SkiaHelpers.ParseColor(StringPool.GetString(313778803)));
        UiTheme.SetDefaultGridColor(new SKColor(210, 210, 210));
        UiTheme.SetScreenBackColor(new SKColor(50, 50, 50));
        // Success is set before the mode colours are read, so SetModeOkColor below picks up the
        // highlight (49,175,146). Info is never set, so critical and warm copy the default.
        UiTheme.SetSuccessColor(highlight);
        UiTheme.SetOkColor(highlight);
        UiTheme.SetAccentColor(accent);
        UiTheme.SetMarkerColor(SKColors.Yellow);
        UiTheme.SetPrimaryShadeColor(shade);
        UiTheme.SetSecondaryShadeColor(SkiaHelpers.OffsetChannels(shade, 60));
        UiTheme.SetSkyColor(accent);
        UiTheme.SetModeCriticalColor(UiTheme.GetInfoColor());
        UiTheme.SetModeWarmColor(UiTheme.GetInfoColor());
        UiTheme.SetModeOkColor(UiTheme.GetSuccessColor());
        UiTheme.SetModeDefaultColor(SKColors.Gray);
        // The empty colour follows the highlight rather than the accent.
        UiTheme.SetEmptyColor(highlight);
        UiTheme.SetIsHighlighted(true);
        UiTheme.SetIsPreviewReady(true);
        UiTheme.flatButtons = true;
        UiTheme.SetIsReadOnly(true);
        // Appended. Renvatix3D removes this format from its own list.
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.PulseSlicer_RAV);
        UiTheme.SetCustomTitle(StringPool.GetString(313778789));
        UiTheme.SetCustomSubtitle(StringPool.GetString(313778773));
        // structureTypes is modified only here. Two support structure types are appended to the
        // defaults.
        UiTheme.structureTypes.Add(fsettings.SupportStructureType.SplitScaffolding);
        UiTheme.structureTypes.Add(fsettings.SupportStructureType.SinglePoles);
    }

    /// <summary>
    /// Same shape as Melvivio with its own accent and shade. Info and success stay default.
    /// </summary>
    private static void ConfigureVelvivikCam()
    {
        UiTheme.SetWhiteLabel(WhiteLabel.VelvivikCam);
        UiTheme.SetIsEnabled(false);
        UiTheme.SetWatermarkPath(StringPool.GetString(313778754));
        UiTheme.SetPreviewText(StringPool.GetString(313778747));
        UiTheme.SetFooterText(StringPool.GetString(313778726));
        UiTheme.SetVendorName(StringPool.GetString(313778694));
        UiTheme.SetHeaderText(StringPool.GetString(313778938));
        UiTheme.SetProductCode(StringPool.GetString(313778910));
        UiTheme.SetDisplayLabel(StringPool.GetString(313778878));
        UiTheme.SetContactLink(StringPool.GetString(313778867));
        UiTheme.SetBrandName(StringPool.GetString(313778826));
        UiTheme.compactMode = true;
        UiTheme.logoScale = 0.11f;
        // The accent is parsed from a pooled string, while the shade (40,48,78) is an RGB triple.
        SKColor accent = SkiaHelpers.ParseColor(StringPool.GetString(313778997));
        SKColor shade = new SKColor(40, 48, 78);
        UiTheme.SetDefaultBackColor(new SKColor(100, 100, 100));
        UiTheme.SetDefaultGridColor(new SKColor(210, 210, 210));
        UiTheme.SetScreenBackColor(new SKColor(50, 50, 50));
        UiTheme.SetAccentColor(accent);
        UiTheme.SetMarkerColor(SKColors.Yellow);
        UiTheme.SetPrimaryShadeColor(shade);
        UiTheme.SetSecondaryShadeColor(SkiaHelpers.OffsetChannels(shade, 60));
        // The sky colour uses the shade, as in Melvivio and RenbeVik.
        UiTheme.SetSkyColor(shade);
        UiTheme.SetModeCriticalColor(UiTheme.GetInfoColor());
        UiTheme.SetModeWarmColor(UiTheme.GetInfoColor());
        UiTheme.SetModeOkColor(UiTheme.GetSuccessColor());
        UiTheme.SetModeDefaultColor(SKColors.Gray);
        UiTheme.SetEmptyColor(accent);
        UiTheme.SetIsHighlighted(true);
        UiTheme.SetTransparentFill(accent);
        UiTheme.SetTransparentText(SkiaHelpers.OffsetChannels(accent, -30));
        UiTheme.SetTransparentStroke(SkiaHelpers.ParseColor(StringPool.GetString(313775811)));
        UiTheme.SetTransparentHover(SkiaHelpers.ParseColor(StringPool.GetString(313775797)));
        UiTheme.SetTransparentPressed(SkiaHelpers.ParseColor(StringPool.GetString(313782084)));
        UiTheme.SetIsPreviewReady(true);
        UiTheme.flatButtons = true;
    }

    /// <summary>
    /// Appends four slice formats and a connector before storing the label. It then sets texts,
    /// header, compactMode, a dark palette, transparent-state colours and the fallback font, and
    /// appends four type keys.
    /// </summary>
    private static void ConfigureRenbeVik()
    {
        // These formats are appended in this order (GOO first), which differs from Qualavik3D's
        // order.
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.GOO);
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.CTBSdk);
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.PRZ);
        UiTheme.sliceFormats.Add(fsettings.SliceFormat.PHZ_SonicMini);
        // This is the same connector that Lorviro and RenneNex append.
        UiTheme.connectorTypes.Add(fsettings.FDeviceConnectorType.Chitubox_SDCP);
        UiTheme.SetWhiteLabel(WhiteLabel.RenbeVik);
        UiTheme.SetIsEnabled(false);
        UiTheme.SetWatermarkPath(StringPool.GetString(313778983));
        UiTheme.SetPreviewText(StringPool.GetString(313778972));
        UiTheme.SetFooterText(StringPool.GetString(313778955));
        UiTheme.SetVendorName(StringPool.GetString(313779172));
        UiTheme.SetHeaderText(StringPool.GetString(313779160));
        UiTheme.SetProductCode(StringPool.GetString(313779134));
        UiTheme.SetDisplayLabel(StringPool.GetString(313779102));
        UiTheme.SetContactLink(StringPool.GetString(313779091));
        UiTheme.SetBrandName(StringPool.GetString(313785450));
        UiTheme.compactMode = true;
        UiTheme.logoScale = 0.11f;
        SKColor accent = new SKColor(195, 32, 0);
        SKColor shade = new SKColor(56, 56, 56);
        // The default back (82,82,82) is darker than the (100,100,100) used by Melvivio and
        // VelvivikCam.
        UiTheme.SetDefaultBackColor(new SKColor(82, 82, 82));
        UiTheme.SetDefaultGridColor(new SKColor(210, 210, 210));
        UiTheme.SetScreenBackColor(new SKColor(50, 50, 50));
        UiTheme.SetAccentColor(accent);
        UiTheme.SetMarkerColor(SKColors.Yellow);
        UiTheme.SetPrimaryShadeColor(shade);
        UiTheme.SetSecondaryShadeColor(SkiaHelpers.OffsetChannels(shade, 60));
        UiTheme.SetSkyColor(shade);
        UiTheme.SetModeCriticalColor(UiTheme.GetInfoColor());
        UiTheme.SetModeWarmColor(UiTheme.GetInfoColor());
        UiTheme.SetModeOkColor(UiTheme.GetSuccessColor());
        UiTheme.SetModeDefaultColor(SKColors.Gray);
        UiTheme.SetEmptyColor(accent);
        UiTheme.SetIsHighlighted(true);
        UiTheme.SetTransparentFill(accent);
        UiTheme.SetTransparentText(SkiaHelpers.OffsetChannels(accent, -30));
        UiTheme.SetTransparentStroke(SkiaHelpers.ParseColor(StringPool.GetString(313775811)));
        UiTheme.SetTransparentHover(SkiaHelpers.ParseColor(StringPool.GetString(313775797)));
        UiTheme.SetTransparentPressed(SkiaHelpers.ParseColor(StringPool.GetString(313782084)));
        UiTheme.SetIsPreviewReady(true);
        UiTheme.flatButtons = true;
        // The fallback font is switched on near the end, after the palette has been set.
        UiTheme.SetIsUsingFallbackFont(true);
        // These are the same four pairs that Qualavik3D, Lorviro and RenneNex append.
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313772335), StringPool.GetString(313772325)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313771818), StringPool.GetString(313771808)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313770578), StringPool.GetString(313770567)));
        UiTheme.typeKeys.Add(new TypeKey(StringPool.GetString(313770933), StringPool.GetString(313778078)));
    }

    /// <summary>
    /// Texts, logoScale 0.1, header, a cleared enabled flag, and a palette built from an accent and
    /// one shade. It sets explicit mode colours, transparent-state colours and a digit count of 3.
    /// </summary>
    private static void ConfigureRalsarex()
    {
        UiTheme.SetWhiteLabel(WhiteLabel.Ralsarex);
        UiTheme.SetPreviewText(StringPool.GetString(313785596));
        UiTheme.SetWatermarkPath(StringPool.GetString(313785576));
        UiTheme.SetFooterText(StringPool.GetString(313785569));
        UiTheme.SetVendorName(StringPool.GetString(313785541));
        UiTheme.SetProductCode(StringPool.GetString(313785529));
        UiTheme.SetDisplayLabel(StringPool.GetString(313785494));
        UiTheme.SetContactLink(StringPool.GetString(313785480));
        UiTheme.SetBrandName(StringPool.GetString(313785708));
        UiTheme.logoScale = 0.1f;
        UiTheme.SetHeaderText(StringPool.GetString(313785627));
        UiTheme.SetIsEnabled(false);
        // The accent (0,174,239) feeds the accent, ok-mode, empty and transparent-fill colours.
        // The shade (46,49,146) feeds both shades and the sky colour.
        SKColor accent = new SKColor(0, 174, 239);
        SKColor shade = new SKColor(46, 49, 146);
        UiTheme.SetAccentColor(accent);
        // Both shade setters receive the same colour.
        UiTheme.SetSecondaryShadeColor(shade);
        UiTheme.SetPrimaryShadeColor(shade);
        UiTheme.SetDefaultBackColor(new SKColor(232, 232, 232));
        UiTheme.SetScreenBackColor(SKColors.LightGray);
        // This pooled grid colour is shared with WelmeVio.
        UiTheme.SetDefaultGridColor(SkiaHelpers.ParseColor(StringPool.GetString(313785852)));
        UiTheme.SetSkyColor(shade);
        // The mode colours are given directly instead of being copied from the status colours, so
        // they do not depend on the defaults.
        UiTheme.SetModeCriticalColor(SKColors.Red);
        UiTheme.SetModeWarmColor(SKColors.Orange);
        UiTheme.SetModeOkColor(accent);
        UiTheme.SetModeDefaultColor(SKColors.Gray);
        UiTheme.SetEmptyColor(accent);
        UiTheme.SetIsHighlighted(false);
        UiTheme.SetTransparentFill(accent);
        // Here the transparent text is lifted by 30, where Jaltarix and others darken it by 30.
        UiTheme.SetTransparentText(SkiaHelpers.OffsetChannels(accent, 30));
        UiTheme.SetTransparentStroke(SkiaHelpers.ParseColor(StringPool.GetString(313775811)));
        UiTheme.SetTransparentHover(SkiaHelpers.ParseColor(StringPool.GetString(313775797)));
        UiTheme.SetTransparentPressed(SkiaHelpers.ParseColor(StringPool.GetString(313782084)));
        // Three digits, unlike the 20 used by Eldera.
        UiTheme.SetDigitCount(3);
    }

    /// <summary>
    /// Texts, logoScale 0.1, header, the enabled flag on, accent and shade locals, and several
    /// flags: locked, read-only, legend and splash off, fallback font, and highlighted off. A
    /// separate sky colour and mode colours are also set.
    /// </summary>
    private static void ConfigureWelmeVio()
    {
        UiTheme.SetWhiteLabel(WhiteLabel.WelmeVio);
        UiTheme.SetPreviewText(StringPool.GetString(313785838));
        UiTheme.SetWatermarkPath(StringPool.GetString(313785823));
        UiTheme.SetFooterText(StringPool.GetString(313785812));
        UiTheme.SetVendorName(StringPool.GetString(313785785));
        UiTheme.SetProductCode(StringPool.GetString(313785772));
        UiTheme.SetDisplayLabel(StringPool.GetString(313785742));
        UiTheme.SetContactLink(StringPool.GetString(313785731));
        UiTheme.SetBrandName(StringPool.GetString(313785957));
        UiTheme.logoScale = 0.1f;
        UiTheme.SetHeaderText(StringPool.GetString(313785870));
        UiTheme.SetIsEnabled(true);
        SKColor accent = new SKColor(18, 111, 183);
        // The shade (216,98,23) is used for both shades and for the warm mode colour.
        SKColor shade = new SKColor(216, 98, 23);
        // The sky colour (12,43,45) comes from its own local and is not shared with any other
        // setter.
        SKColor sky = new SKColor(12, 43, 45);
        UiTheme.SetAccentColor(accent);
        UiTheme.SetSecondaryShadeColor(shade);
        UiTheme.SetPrimaryShadeColor(shade);
        UiTheme.SetIsLocked(true);
        // SetShowLegend and SetShowSplash are called only by this brand.
        UiTheme.SetShowLegend(false);
        UiTheme.SetIsReadOnly(true);
        UiTheme.SetShowSplash(false);
        UiTheme.SetDefaultBackColor(new SKColor(228, 250, 255));
        UiTheme.SetIsUsingFallbackFont(true);
        UiTheme.SetScreenBackColor(SKColors.LightGray);
        UiTheme.SetDefaultGridColor(SkiaHelpers.ParseColor(StringPool.GetString(313785852)));
        UiTheme.SetSkyColor(sky);
        UiTheme.SetModeCriticalColor(SKColors.Red);
        UiTheme.SetModeWarmColor(shade);
        UiTheme.SetModeOkColor(accent);
        UiTheme.SetModeDefaultColor(SKColors.Gray);
        // The empty colour repeats the accent (18,111,183).
        UiTheme.SetEmptyColor(accent);
        UiTheme.SetIsHighlighted(false);
    }
}
