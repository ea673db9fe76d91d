/*
 * Helpers for a machine settings object and its child collections: support and print profiles,
 * export files, custom values, nest areas, build platforms and messages. They cover creating and
 * defaulting those collections, giving a machine a new id, cloning with cross-references
 * redirected, validation, import and XML export, defaulting the permission fields, filtering
 * profile commands, and drawing thumbnails and build-platform previews with SkiaSharp. Import and
 * default toggling act on the shared machine list in PrintSession's app settings. Import runs a
 * fixed sequence: load, assign a new id, sync custom values, set rights, add the machine to the
 * list, make its name unique, then publish a change message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using MiteZa.fjobV2.machineexportfiles.gcode_zaxis;
using MiteZa.fsettings;
using MiteZa.fsettings.public_objects;
using MiteZa.fui.Configuration.Panels;
using Machine = MiteZa.fsettings.Machine;
using SkiaSharp;

/// <summary>
/// Stateless apart from the shared machine list in the app settings, which ToggleDefaultMachine and
/// ImportMachineFile read or change.
/// </summary>
internal static class MachineHelpers {
    /// <summary>
    /// Create empty lists for all machine children
    /// </summary>
    /// <param name="m"></param>
    public static void InitializeProfileLists(Machine m) {
        // Replaces all seven child collections with new empty lists, so any items m held are
        // dropped from it. CloneMachine calls this right after Clone, so the copy starts empty and
        // is then filled only with children rebuilt for the new id.
        m.supportprofiles = new List<SupportProfile>();
        m.printprofiles = new List<PrintProfile>();
        m.exportfiles = new List<MachineExportFile>();
        m.customvalues = new List<MachineCustomValues>();
        m.nestareas = new List<NestArea>();
        m.buildplatforms = new List<BuildPlatform>();
        m.messages = new List<MachineMessage>();
    }

    /* -------------------------------------------- from-base64 -------------------------------------------- */
    public static void PrepareForSave(Machine m) {
        // A null platform list is treated as empty. Each platform carrying inline STL data has it
        // decoded and written to the path from GetStlPath, and the inline field is then cleared.
        // FromBase64String throws on malformed text and nothing here catches it, so the loop stops
        // at that platform; earlier platforms are already written and cleared.
        foreach (BuildPlatform bp in m.buildplatforms ?? new List<BuildPlatform>()) {
            if (string.IsNullOrEmpty(bp.BpPlatformStlBase64)) continue;
            byte[] data = Convert.FromBase64String(bp.BpPlatformStlBase64);
            File.WriteAllBytes(BuildPlatformTools.GetStlPath(bp), data);
            bp.BpPlatformStlBase64 = null;
        }
        // The mask is moved to disk only when both fields are non-empty; with just one set,
        // nothing changes. The file path is built from the machine id and stored in
        // LightMaskCustomPath, and both inline fields are cleared afterwards.
        if (!string.IsNullOrEmpty(m.MaskImageBase64) && !string.IsNullOrEmpty(m.LightMaskServer)) {
            byte[] data = Convert.FromBase64String(m.MaskImageBase64);
            string ffp = HeatmapRenderer.BuildCacheKey(StringPool.GetString(313641441), m.Id);
            File.WriteAllBytes(ffp, data);
            m.LightMaskCustomPath = ffp;
            m.MaskImageBase64 = null;
            m.LightMaskServer = null;
        }

        // remove milliseconds
        m.LastUpdated = m.LastUpdated.AddMilliseconds(-m.LastUpdated.Millisecond);
        // Unlike buildplatforms above, printprofiles is iterated without a null fallback, so it
        // must be non-null when saving.
        foreach (PrintProfile pp in m.printprofiles) pp.SyncCustomValues(m);
    }

    /// <summary>
    /// Set a new ID for everything to avoid conflict
    /// </summary>
    /// <param name="machine"></param>
    public static void AssignMachineIds(Machine machine) {
        // Only the machine id is regenerated. Each child keeps its own id and receives just the
        // new owner id. Only customvalues tolerates null; the other six lists must exist.
        machine.Id = Guid.NewGuid();
        foreach (SupportProfile sp in machine.supportprofiles) sp.SMachineId = machine.Id;
        foreach (PrintProfile pp in machine.printprofiles) pp.PMachineId = machine.Id;
        foreach (MachineExportFile mef in machine.exportfiles) mef.FMachineId = machine.Id;
        foreach (NestArea na in machine.nestareas) na.NaMachineId = machine.Id;
        foreach (MachineMessage mm in machine.messages) mm.MmMachineId = machine.Id;
        foreach (BuildPlatform bp in machine.buildplatforms) bp.BpMachineId = machine.Id;
        foreach (MachineCustomValues item in machine.customvalues ?? new List<MachineCustomValues>()) item.VMachineId = machine.Id;
    }

    /// <summary>
    /// Idempotent: creates the lists when null and adds one default profile only when a list is
    /// empty, leaving existing profiles untouched. The support profile is built from m.Id, so call
    /// this after the id is final.
    /// </summary>
    public static void EnsureDefaultProfiles(Machine m) {
        if (m.printprofiles == null) m.printprofiles = new List<PrintProfile>();
        if (m.printprofiles.Count == 0) m.printprofiles.Add(new PrintProfile(m));
        if (m.supportprofiles == null) m.supportprofiles = new List<SupportProfile>();
        if (m.supportprofiles.Count == 0) m.supportprofiles.Add(new SupportProfile(m.Id));
    }

    /// <summary>
    /// Returns string.Empty when valid, otherwise the message for the first failed check, stopping
    /// there. It mutates printer first through EnsureDefaultProfiles, so an empty machine gains
    /// defaults and passes the support-profile loop. Enum.IsDefined rejects numeric values outside
    /// the enums, such as out-of-range numbers in a loaded file.
    /// </summary>
    public static string ValidateMachine(Machine printer) {
        EnsureDefaultProfiles(printer);
        if (!Enum.IsDefined(typeof(MachineType), printer.Type)) return ResourceStrings.ResourceString313704049();
        if (!Enum.IsDefined(typeof(SliceFormat), printer.SliceFormatId)) return ResourceStrings.ResourceString313704049();
        if (!Enum.IsDefined(typeof(GCodeEndOfLineChar), printer.GCodeLineEnding)) return ResourceStrings.ResourceString313704049();
        // A format defined in the enum but absent from UiTheme.sliceFormats gets a different
        // message from the undefined-enum case above.
        if (!UiTheme.sliceFormats.Contains(printer.SliceFormatId)) return ResourceStrings.LocalizedString1782();
        foreach (SupportProfile sp in printer.supportprofiles) {
            if (!Enum.IsDefined(typeof(PointSampling), sp.PointSampling)) return ResourceStrings.ResourceString313704049();
            if (!Enum.IsDefined(typeof(SupportStructureType), sp.SupportStructureType)) return ResourceStrings.ResourceString313704049();
        }
        // exportfiles has no null fallback here, so it must be non-null.
        foreach (var mef in printer.exportfiles) {
            if (!Enum.IsDefined(typeof(MachineExportFileType), mef.FTypeId)) return ResourceStrings.ResourceString313704049();
        }
        return string.Empty;
    }

    /// <summary>
    /// Every other machine (matched by Id) loses Default, then m's flag is flipped. Example: if m
    /// was default, afterwards no machine is default; if it was not, m becomes the only default.
    /// </summary>
    public static void ToggleDefaultMachine(Machine m) {
        foreach (Machine mOther in PrintSession.GetAppSettings().Machines2.Where(item => item.Id != m.Id)) mOther.Default = false;
        m.Default = !m.Default;
    }

    /// <summary>
    /// Builds a copy with a new id and Default false. Every child is recreated for the new id, and
    /// the print profiles' support-profile and message references are redirected to the copies.
    /// </summary>
    public static Machine CloneMachine(Machine m) {
        Machine cloned = m.Clone();
        // Discards whatever lists Clone left on the copy, so children are never shared with the
        // source machine.
        InitializeProfileLists(cloned);

        cloned.Id = Guid.NewGuid();
        cloned.Default = false;

        foreach (MachineCustomValues item in m.customvalues) cloned.customvalues.Add(item.CloneForMachine(cloned.Id));
        foreach (MachineExportFile mef in m.exportfiles) cloned.exportfiles.Add(mef.CloneWithNamePrefix(cloned.Id, string.Empty));
        // Print profiles must be cloned before support profiles and messages, because the two
        // loops below rewrite references inside these cloned profiles.
        foreach (PrintProfile pp in m.printprofiles) cloned.printprofiles.Add(pp.CloneForMachine(m, cloned, false, string.Empty));

        // we must recreate Support profiles, since the printprofile already habe a id!
        foreach (SupportProfile sp in m.supportprofiles) {
            // Each cloned print profile whose preferred id equals the source sp.SId is set to
            // clSp.SId. Profiles without a preferred id are skipped by the HasValue filter, and
            // ids matching no source support profile stay unchanged.
            SupportProfile clSp = sp.CloneForMachine(cloned.Id, false, string.Empty);

            // also update printprofiles that have the SupportProfileIdPreferred, otherwise it will point to a non existing sp!
            foreach (PrintProfile pp in cloned.printprofiles.Where(msg => msg.SupportProfileIdPreferred.HasValue)) if (pp.SupportProfileIdPreferred == sp.SId) pp.SupportProfileIdPreferred = clSp.SId;

            // The copy's support profiles keep the source order.
            cloned.supportprofiles.Add(clSp);
        }

        foreach (NestArea na in m.nestareas) cloned.nestareas.Add(na.CloneForMachine(cloned.Id));
        // Platforms are duplicated through BuildPlatformTools instead of a per-item clone method
        // like the other children.
        foreach (BuildPlatform bp in m.buildplatforms) cloned.buildplatforms.Add(BuildPlatformTools.DuplicatePlatform(bp, cloned.Id));
        foreach (MachineMessage msg in m.messages) {
            // Same pattern as the support profiles: a print profile's PMachineMessageId that
            // matched msg.MmId is moved to the cloned message's id.
            MachineMessage clMSG = MessageHelper.CloneWithNewId(msg, cloned.Id);
            // also update printprofiles that have the MachineMsg ref, otherwise it will point to a non existing machinemessage!
            foreach (PrintProfile pp in cloned.printprofiles.Where(ntt => ntt.PMachineMessageId.HasValue)) if (pp.PMachineMessageId == msg.MmId) pp.PMachineMessageId = clMSG.MmId;
            cloned.messages.Add(clMSG);
        }

        return cloned;
    }

    /// <summary>
    /// Reports its outcome only through the out parameters; exceptions are turned into isValid =
    /// false plus a message. On success the machine is added to the app settings list and a
    /// MachinesChangedMessage is published.
    /// </summary>
    public static void ImportMachineFile(string filePath, out bool isValid, out string message) {
        Machine machine = null;
        SettingsLoader f;
        isValid = true;
        message = string.Empty;

        try {
            // check by extension
            string ext = System.IO.Path.GetExtension(filePath);
            // The loader is chosen by extension using ordinal, case-sensitive string.Equals, so a
            // different letter case or any other extension (including none, which GetExtension
            // returns as empty) falls to MachineLoader.
            if (ext.Equals(StringPool.GetString(313757928))) f = new SettingsFileLoader(); else if (ext.Equals(StringPool.GetString(313757886))) f = new MachineSettingsLoader(); else f = new MachineLoader();

            // read and deserialize machine from file
            machine = f.LoadMachine(filePath, out isValid, out message);

            // fix / set some settings we must set
            if (machine != null && isValid) {
                // assign new ids
                AssignMachineIds(machine);

                // sync custom values of the print profiles
                foreach (PrintProfile pp in machine.printprofiles) pp.SyncCustomValues(machine);

                // set rights
                SaveMachinePrintProfiles(machine);

                // Now add the machine to the app settings container
                PrintSession.GetAppSettings().Machines2.Add(machine);
                // Runs after the Add, so the machine's name is made unique among the machines in
                // the list.
                PrintSession.MakeMachineNameUnique(machine);

                // The success text embeds the final name, so it is built after the uniqueness
                // step.
                message = ResourceStrings.LocalizedString170() + StringPool.GetString(313762144) + machine.Name + StringPool.GetString(313759776) + ResourceStrings.ResourceString152();
                // Only the two settings loaders append the extra lines; MachineLoader imports get
                // the base text alone.
                if ((f is SettingsFileLoader) || (f is MachineSettingsLoader)) message = message + Environment.NewLine + StringPool.GetString(313646075) + Environment.NewLine + Environment.NewLine + StringPool.GetString(313645955) + Environment.NewLine + StringPool.GetString(313644075) + Environment.NewLine + StringPool.GetString(313644257);
                // Published last, so subscribers see the machine already in the list with its
                // final id and name.
                MessageBus.GetInstance().Publish(new MachinesChangedMessage());
            }
        } catch (Exception ex) {
            // Any exception replaces the message with a prefix plus ex.Message and clears isValid,
            // even if the loader had reported success.
            message = ResourceStrings.ResourceString225() + StringPool.GetString(313760777) + ex.Message;
            isValid = false;
        }
    }

    /// <summary>
    /// Save the machine as json file
    /// </summary>
    /// <param name="f"></param>
    /// <param name="selectedPrinter"></param>
    /// <returns></returns>
    public static bool ValidateMachineField(string f, Machine selectedPrinter) { return JsonFile.SaveJson<Machine>(selectedPrinter, f, true); }

    /// <summary>
    /// Serialize ine Machine into a file
    /// </summary>
    /// <param name="f"></param>
    /// <param name="machine"></param>
    /// <returns></returns>
    public static string ExportMachineToXml(string f, Machine machine) {
        // keep only exportable print profiles
        var ser = new XmlSerializer(typeof(Machine));
        // Export works on a clone, so filtering profiles never changes the caller's machine. The
        // clone has a new id and Default false.
        Machine m = CloneMachine(machine);
        // The name is copied back explicitly, so the export carries the source name.
        m.Name = machine.Name;
        // Only profiles with PCanExport are exported. The exported objects are the cloned copies,
        // which keep the same order as the source machine's profiles.
        List<PrintProfile> rm = new List<PrintProfile>();
        // The same index i is used on the source and the clone, which works because both lists
        // have equal length and order.
        for (int i = 0; i < machine.printprofiles.Count; i++) {
            if (!machine.printprofiles[i].PCanExport) continue;
            rm.Add(m.printprofiles[i]);
        }
        m.printprofiles = rm;
        // If no profile is exportable, one new profile with a fixed name is added, so the file
        // never has an empty profile list.
        if (rm.Count == 0) {
            PrintProfile pr = new PrintProfile(m);
            pr.PName = StringPool.GetString(313644390);
            m.printprofiles.Add(pr);
        }

        // Writer settings come from TextUtilities; the file at f is created by XmlWriter.Create.
        using (XmlWriter writer = XmlWriter.Create(f, TextUtilities.CreateWriterSettings())) {
            ser.Serialize(writer, m);
            writer.Close();
        }

        // Returns the path it was given, unchanged.
        return f;
    }

    /// <summary>
    /// Order matters: machine rights are defaulted first, so that profiles still missing rights
    /// after UpdateProfilePermissions copy non-zero machine values.
    /// </summary>
    public static void SaveMachinePrintProfiles(Machine machine) {
        // If even one right is 0, all fourteen are recomputed from the section flags, including
        // any that were already set.
        if (NeedsRightsDefaults(machine)) SetRightsFromSections(machine);

        foreach (PrintProfile pp in machine.printprofiles) {
            PrintProfileRules.UpdateProfilePermissions(pp);
            if (!PrintProfileRules.HasMissingRights(pp)) continue;
            PrintProfileRules.CopyRightsFromMachine(pp, machine);
        }
    }

    /// <summary>
    /// 0 marks an unset right. These are the same fourteen fields SetRightsFromSections writes, and
    /// it never writes 0, so this returns false right after that call.
    /// </summary>
    public static bool NeedsRightsDefaults(Machine machine) => machine.MRightsGeneralProperties == 0 || machine.MRightsLayerThickness == 0 || machine.MRightsOtherPrintParameters == 0 || machine.MRightsDlp == 0 || machine.MRightsSla == 0 || machine.MRightsZBleedCorrection == 0 || machine.MRightsShrinkageCorrection == 0 || machine.MRightsAntiAliasing == 0 || machine.MRightsXYCorrection == 0 || machine.MRightsCurveReduction == 0 || machine.MRightsPixelDimming == 0 || machine.MRightsAntiAliasing3D == 0 || machine.MRightsNonLinearFilter == 0 || machine.MRightsCustomSettings == 0;

    /// <summary>
    /// GeneralProperties is always 1. Each other right is 1 when its Section or Setting flag is
    /// true, and 3 otherwise. Example: SectionLayerThickness false makes MRightsLayerThickness 3.
    /// </summary>
    public static void SetRightsFromSections(Machine m) {
        m.MRightsGeneralProperties = 1;
        m.MRightsLayerThickness = m.SectionLayerThickness ? 1 : 3;
        m.MRightsOtherPrintParameters = m.SectionOtherPrintParameters ? 1 : 3;
        m.MRightsDlp = m.SectionMovementExposureDlp ? 1 : 3;
        m.MRightsSla = m.SectionMovementExposureSla ? 1 : 3;
        m.MRightsZBleedCorrection = m.SettingZBleedCorrection ? 1 : 3;
        m.MRightsShrinkageCorrection = m.SettingShrinkageScaling ? 1 : 3;
        m.MRightsAntiAliasing = m.SettingAntiAliasing ? 1 : 3;
        m.MRightsXYCorrection = m.SettingXYCorrection ? 1 : 3;
        m.MRightsCurveReduction = m.SettingCurveReduction ? 1 : 3;
        m.MRightsPixelDimming = m.SettingPixelDimming ? 1 : 3;
        m.MRightsAntiAliasing3D = m.SettingAntiAliasing3D ? 1 : 3;
        m.MRightsNonLinearFilter = m.SettingNonLinearFilter ? 1 : 3;
        m.MRightsCustomSettings = m.SettingCustomSettings ? 1 : 3;
    }

    /// <summary>
    /// Return the display density, some printers use pixel, some DPI, cverride default density by machine if set
    /// </summary>
    /// <param name="m"></param>
    public static string GetDisplayDensity(Machine m) => (!string.IsNullOrEmpty(m.DisplayDensity) ? m.DisplayDensity : StringPool.GetString(313635649));

    /// <summary>
    /// Return currency per liter costs or ml costs
    /// </summary>
    /// <param name="m"></param>
    /// <param name="pp"></param>
    /// <returns></returns>
    public static string FormatPriceLabel(Machine m, PrintProfile pp) {
        // The profile currency replaces the machine currency whenever OverridePrice is set, even
        // if it is empty. An empty result then falls back to the pooled default below.
        string cur = m.DisplayCurrency;
        if (pp.OverridePrice) cur = pp.CostCurrency;

        string pricePer = m.DisplayPricePer;
        if (string.IsNullOrEmpty(pricePer)) pricePer = StringPool.GetString(313635634);
        if (string.IsNullOrEmpty(cur)) cur = StringPool.GetString(313641623);

        // Result shape: currency, separator, unit. Missing parts are already replaced with
        // defaults, so neither side is ever empty.
        return cur + StringPool.GetString(313761022) + pricePer;
    }

    /// <summary>
    /// Global profiles appear in both this list and the secondary one. OrderByDescending on the
    /// bool puts default profiles first, then names ascend.
    /// </summary>
    public static List<PrintProfile> GetPrimaryProfilesSorted(Machine m) => m.printprofiles.Where(item => item.PType == AlnoTorProfileType.Primary || item.PType == AlnoTorProfileType.Global).OrderByDescending(item => item.Default).ThenBy(item => item.PName).ToList();

    /// <summary>
    /// Same ordering as the primary list, selecting Secondary and Global types.
    /// </summary>
    public static List<PrintProfile> GetSecondaryProfilesSorted(Machine m) => m.printprofiles.Where(item => item.PType == AlnoTorProfileType.Secondary || item.PType == AlnoTorProfileType.Global).OrderByDescending(item => item.Default).ThenBy(item => item.PName).ToList();

    /// <summary>
    /// Copies the machine-level platform settings into a fresh platform with a new BpId, scaling to
    /// the dead zone turned off, and the owner set to m.Id as it is at call time.
    /// </summary>
    public static BuildPlatform CreateDefaultBuildPlatform(Machine m) => new BuildPlatform() {
        BpPlatformAutoCenter = m.PlatformAutoCenter,
        BpDeadzoneXmax = m.DeadzoneXmax,
        BpDeadzoneXmin = m.DeadzoneXmin,
        BpDeadzoneYmax = m.DeadzoneYmax,
        BpDeadzoneYmin = m.DeadzoneYmin,
        BpMachineId = m.Id,
        BpId = Guid.NewGuid(),
        BpPlatformDraw = m.PlatformDraw,
        BpScaleBuildBoxToDeadZone = false,
        BpName = ResourceStrings.ResourceString075(),
        BpPlatformStlColor = m.PlatformStlColor,
        BpPlatformStlFileName = m.PlatformStlFileName
    };

    /// <summary>
    /// Whn machine has more than ony build platform
    /// </summary>
    /// <param name="m"></param>
    public static bool HasMultiplePlatforms(Machine m) => m.buildplatforms == null ? false : m.buildplatforms.Count > 1;

    /// <summary>
    /// Idempotent. Adds the default platform only when the list is empty, so existing platforms are
    /// kept.
    /// </summary>
    public static void EnsureBuildPlatform(Machine m) {
        if (m.buildplatforms == null) m.buildplatforms = new List<BuildPlatform>();
        if (m.buildplatforms.Count == 0) m.buildplatforms.Add(CreateDefaultBuildPlatform(m));
    }

    /// <summary>
    /// Get list of print profile commands not removed by the machine
    /// </summary>
    /// <param name="machine"></param>
    /// <returns></returns>
    public static List<PrintProfileCommand> GetPrintProfileCommands(Machine machine) {
        // Starts from every enum value, Unknown included. The removal string holds comma-separated
        // names; entries that fail Enum.TryParse are ignored, Unknown is never removed, and
        // repeated names are harmless because Remove finds nothing the second time.
        List<PrintProfileCommand> rtnList = new List<PrintProfileCommand>();
        foreach (PrintProfileCommand item in Enum.GetValues(typeof(PrintProfileCommand))) rtnList.Add(item);
        // remove cmds
        if (!string.IsNullOrEmpty(machine.ButtonsPrintProfileRemoved)) {
            string[] items = machine.ButtonsPrintProfileRemoved.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            PrintProfileCommand uc = PrintProfileCommand.Unknown;
            foreach (string Sitem in items) if (Enum.TryParse<PrintProfileCommand>(Sitem, out uc)) if (uc != PrintProfileCommand.Unknown) rtnList.Remove(uc);
        }

        return rtnList;
    }

    public static List<SupportProfileCommand> GetSupportProfileCommands(Machine machine) {
        // Same filtering as the print-profile commands, using the support-profile removal string.
        List<SupportProfileCommand> rtnList = new List<SupportProfileCommand>();
        foreach (SupportProfileCommand item in Enum.GetValues(typeof(SupportProfileCommand))) rtnList.Add(item);
        // remove cmds
        if (!string.IsNullOrEmpty(machine.ButtonsSupportProfileRemoved)) {
            string[] items = machine.ButtonsSupportProfileRemoved.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            SupportProfileCommand uc = SupportProfileCommand.Unknown;
            foreach (string Sitem in items) if (Enum.TryParse<SupportProfileCommand>(Sitem, out uc)) if (uc != SupportProfileCommand.Unknown) rtnList.Remove(uc);
        }

        return rtnList;
    }

    /// <summary>
    /// Get bitmap for given machinetype, badge etc
    /// </summary>
    /// <param name="machine"></param>
    /// <param name="height"></param>
    /// <param name="showWrench"></param>
    /// <param name="showBadge"></param>
    /// <returns></returns>
    public static SKBitmap RenderMachineThumbnail(Machine machine, int height, bool showWrench, bool showBadge) {
        // set default image
        SKBitmap tmpImg = null;
        // Custom image bytes take precedence; otherwise the type's default icon is fetched at the
        // requested height.
        if (machine.Image != null) tmpImg = SKBitmap.Decode(machine.Image);
        else tmpImg = GetDefaultMachineImage(machine.Type, height);

        // no resizing needed.
        if (height == 150) return tmpImg;

        // basic
        SKBitmap returnBmp = null;
        SKBitmap tmpRes;
        // The source is stretched onto a height-by-height square whatever its aspect ratio. At
        // height 150 the unscaled image is returned instead, without overlays.
        returnBmp = SkiaHelpers.CreateBlankBitmap(height, height);
        using SKCanvas gfx = new SKCanvas(returnBmp);

        using SKPaint paint = new SKPaint();
        paint.FilterQuality = SKFilterQuality.High;
        paint.IsAntialias = true;

        SKRect dest = new SKRect(0, 0, height, height);
        gfx.DrawBitmap(tmpImg, dest, paint);

        // draw wrench and badge is only for listview - too small for machine edit and too big for wizard
        if (height > 48) {
            // Add wrench
            if (showWrench) {
                // Bottom-right corner, ending 3px from the edges, so the icon is squeezed by 3px.
                // Example: height 64 and a 16px icon give a rect from 48 to 61, drawn 13px wide.
                tmpRes = IconCache.GetIcon(typeof(CurveSampleView), null);
                SKRect rectW = new SKRect(height - tmpRes.Width, height - tmpRes.Height, height - 3, height - 3);
                gfx.DrawBitmap(tmpRes, rectW, paint);
            }

            // Add star/default if needed
            if (machine.Default) {
                tmpRes = IconCache.GetIcon(typeof(StarIcon), null);
                // Top-right corner. The rect runs from y 3 to y equal to the icon height, so it is
                // 3px shorter than the icon.
                SKRect rect3 = new SKRect(height - tmpRes.Width, 3, height - 3, 3 + tmpRes.Height - 3);
                gfx.DrawBitmap(tmpRes, rect3, paint);
            }

            // add badge text? Do not write the machine badge if the status badge is already set
            if (showBadge) {
                // At most one label is drawn: the outdated-machine label wins over the machine's
                // own badge.
                bool showParaBadge = false;
                if (PrintSession.IsMachineOutdated(machine)) {
                    SkiaHelpers.DrawLabelBox(gfx, ResourceStrings.GetString098(), 5, 10, 3, UiTheme.GetFont(ResourceStrings.GetString098()), SKColors.White, UiTheme.GetAccentColor());
                    showParaBadge = true;
                }
                if (!string.IsNullOrEmpty(machine.Badge) && !showParaBadge) SkiaHelpers.DrawLabelBox(gfx, machine.Badge, 5, 10, 3, UiTheme.GetFont(machine.Badge), SKColors.White, UiTheme.GetAccentColor());
            }
        }

        // clear memeory
        tmpImg.Dispose();

        // The result is the new square bitmap created above, not the source image.
        return returnBmp;
    }

    /// <summary>
    /// Get default machine image for types
    /// </summary>
    /// <param name="t"></param>
    /// <param name="height"></param>
    /// <returns></returns>
    public static SKBitmap GetDefaultMachineImage(MachineType t, int height) {
        SKBitmap returnBmp = null;

        // SLA and DLPSLA share one icon; every type not listed, including future ones, gets the
        // mesh icon.
        if (t == MachineType.Inkjet) returnBmp = IconCache.GetIcon(typeof(SupportIcon), height);
        else if (t == MachineType.SLA) returnBmp = IconCache.GetIcon(typeof(NestingPreviewIcon), height);
        else if (t == MachineType.DLPSLA) returnBmp = IconCache.GetIcon(typeof(NestingPreviewIcon), height);
        else returnBmp = IconCache.GetIcon(typeof(MeshIconDrawing), height);

        // A missing icon is replaced by a blank square of the requested size, so callers always
        // get a bitmap.
        if (returnBmp == null) return new SKBitmap(height, height, false);

        return returnBmp;
    }

    /// <summary>
    /// Get default machine image for types
    /// </summary>
    /// <param name="t"></param>
    /// <returns></returns>
    public static byte[] GetMachineImagePng(MachineType t) {
        // get highres image
        SKBitmap img = GetDefaultMachineImage(t, 150);
        // convert to bytes
        using MemoryStream memStream = new MemoryStream();
        // Renders at 150, the size RenderMachineThumbnail returns without resizing, and encodes
        // the result as PNG bytes.
        img.Encode(SKEncodedImageFormat.Png, 100).SaveTo(memStream);
        byte[] result = memStream.ToArray();

        return result;
    }

    /// <summary>
    /// Create preview bitmap of the build platform
    /// </summary>
    /// <param name="startPixels"></param>
    /// <param name="flipHorizontal"></param>
    /// <param name="flipVertical"></param>
    /// <param name="ResolutionDistance"></param>
    /// <param name="PixelSeparatingWidth"></param>
    /// <param name="pixelsX"></param>
    /// <param name="pixelsY"></param>
    /// <param name="showCutout"></param>
    /// <param name="cutoutX"></param>
    /// <param name="cutoutWidth"></param>
    /// <param name="cutoutY"></param>
    /// <param name="cutoutHeight"></param>
    /// <param name="sliceWidth"></param>
    /// <param name="sliceHeight"></param>
    /// <param name="densityMode"></param>
    /// <param name="resizePic"></param>
    /// <param name="rotate45"></param>
    /// <param name="previewPxBorderSize"></param>
    /// <returns></returns>
    public static SKBitmap RenderPlatformPreview(int startPixels, bool flipHorizontal, bool flipVertical, double ResolutionDistance, double PixelSeparatingWidth, int pixelsX, int pixelsY, bool showCutout, float cutoutX, float cutoutWidth, float cutoutY, float cutoutHeight, float sliceWidth, float sliceHeight, int densityMode, bool resizePic, bool rotate45, float previewPxBorderSize) {
        // Layout: a 10% margin on each side and the platform across the middle 80%, with height
        // set by the PixelSeparatingWidth / ResolutionDistance ratio. Example: startPixels 1000,
        // 120 by 68 gives fioff 100, fWidth 800 and fDestHeight about 453.3. ResolutionDistance
        // must be non-zero.
        float fioff = 0.1F * startPixels;   // 100 pixel right for measure stuff, we use abstract start pixels, so SLA / DLP machines will be the samne
        float fWidth = 0.8F * startPixels;
        float fDestHeight = fWidth * (float)(PixelSeparatingWidth / ResolutionDistance);

        // scale down if the image gets bigger than the border size
        int tmpHeight = (int)(fDestHeight + 2 * fioff);
        // Oversized output is scaled uniformly. Example: tmpHeight 653 with a border of 500 gives
        // a factor of about 0.766, so startPixels 1000 becomes 765 and the margin, width and
        // height shrink by the same factor.
        if (tmpHeight > previewPxBorderSize) {
            float factor = (float)((float)previewPxBorderSize / tmpHeight);

            int psp = (int)(factor * startPixels);
            int ttmpHeight = (int)(factor * tmpHeight);
            float ffioff = factor * fioff;
            float fffWidth = factor * fWidth;
            float ffDestHeight = factor * fDestHeight;

            startPixels = psp;
            tmpHeight = ttmpHeight;
            fioff = ffioff;
            fWidth = fffWidth;
            fDestHeight = ffDestHeight;
        }

        // Width is startPixels because the margins plus the platform add up to 0.1 + 0.8 + 0.1 of
        // it.
        SKBitmap returnBmp = SkiaHelpers.CreateBlankBitmap(startPixels, tmpHeight);

        // create better grid, make the grid thiner if it is to wide for zoom
        float previewPxWidth = fWidth / 30;
        // Spacing of fWidth/30 gives about 30 grid columns; resized previews use three times the
        // spacing, about 10.
        if (resizePic) previewPxWidth = 3 * previewPxWidth;

        // This canvas is not in a using block; it is disposed explicitly before the flips and
        // rotation.
        SKCanvas gfx = new SKCanvas(returnBmp);
        gfx.Clear(SKColors.White);

        // Background
        using SKPaint paint = new SKPaint();
        // The gradient spans the platform's x range, widened by 1px on each side, so both end
        // colours sit at the platform edges.
        paint.Shader = SKShader.CreateLinearGradient(new SKPoint((int)(fioff - 1), 0), new SKPoint((int)(fWidth + fioff + 1), 0), new SKColor[] { new SKColor(47, 153, 190), new SKColor(105, 186, 214) }, new float[] { 0f, 1f }, SKShaderTileMode.Repeat);
        gfx.DrawRect(fioff, fioff, fWidth, fDestHeight, paint);

        // lines, add 1 pixel, last line is incomplete
        using SKPaint paint2 = new SKPaint();
        paint2.IsAntialias = true;
        paint2.Color = new SKColor(125, 206, 234);

        for (float yy = fioff; yy < fioff + fDestHeight; yy += previewPxWidth) gfx.DrawLine(fioff, yy, fioff + fWidth, yy, paint2);
        for (float xx = fioff; xx < fioff + fWidth; xx += previewPxWidth) gfx.DrawLine(xx, fioff, xx, fioff + fDestHeight, paint2);

        // cutout paint
        if (showCutout) {
            using SKPaint paintCutout = new SKPaint();
            paintCutout.IsAntialias = true;
            paintCutout.Color = SKColors.LightGray;
            paintCutout.Style = SKPaintStyle.Fill;

            // borde left
            if (cutoutX != 0) {
                // Each cutout is a fraction of the physical size mapped onto the drawn size.
                // Example: cutoutX 10 of 120, with fWidth 800, shades about 66.7px from the left.
                // cutoutWidth shades from the right, cutoutY from the bottom and cutoutHeight from
                // the top.
                float w = (float)((cutoutX * 1.0F) / ResolutionDistance) * fWidth;
                gfx.DrawRect(fioff, fioff, w, fDestHeight, paintCutout);
            }

            // borde right
            if (cutoutWidth != 0) {
                float w = (float)((cutoutWidth * 1.0F) / ResolutionDistance) * fWidth;
                gfx.DrawRect(fioff + fWidth - w, fioff, w, fDestHeight, paintCutout);
            }

            // borde bottom
            if (cutoutY != 0) {
                // Vertical cutouts scale by PixelSeparatingWidth and fDestHeight, not by the
                // horizontal values.
                float hor = (float)((cutoutY * 1.0F) / PixelSeparatingWidth) * fDestHeight;
                gfx.DrawRect(fioff, fioff + fDestHeight - hor, fWidth, hor, paintCutout);
            }

            // border top
            if (cutoutHeight != 0) {
                float hor = (float)((cutoutHeight * 1.0F) / PixelSeparatingWidth) * fDestHeight;
                gfx.DrawRect(fioff, fioff, fWidth, hor, paintCutout);
            }
        }

        // add rect at last so all colorss are inside
        using SKPaint paint4 = new SKPaint();
        paint4.Style = SKPaintStyle.Stroke;
        paint4.Color = SKColors.Black;
        paint4.IsAntialias = true;
        // Drawn after the fill, the grid and the cutouts, so the outline stays on top.
        gfx.DrawRect(fioff, fioff, fWidth, fDestHeight, paint4);

        // Add 128 texts, raised
        using SKPaint paint3 = new SKPaint();
        paint3.Color = new SKColor(255, 255, 255, 128);
        paint3.TextSize = 64;
        if (resizePic) paint3.TextSize = 32;
        SKRect bounds = SKRect.Empty;

        paint3.MeasureText(StringPool.GetString(313722260));
        paint3.TextAlign = SKTextAlign.Center;
        paint3.IsAntialias = true;
        gfx.DrawText(StringPool.GetString(313722260), fioff + fWidth / 2 - bounds.Width / 2, fioff + fDestHeight / 2 - bounds.Height / 2 - bounds.MidY, paint3);

        // measure block
        using SKPaint paint5 = new SKPaint();
        // write measure lines, mark at fixed sliceWidth x sliceheight, so we knwo all products fit in
        float markX = (float)((sliceWidth * 1.0F) / ResolutionDistance) * fWidth + fWidth / 2 + fioff;
        // The mark is offset from the platform centre: sliceWidth to the right, and sliceHeight
        // upward (negated because canvas y grows downward). Example: sliceWidth 60 of 120 with
        // fWidth 800 and fioff 100 gives x 900, the right edge.
        float markY = (float)((sliceHeight * -1.0F) / PixelSeparatingWidth) * fDestHeight + fDestHeight / 2 + fioff;
        // Line length is the margin minus 6, but at least 30px.
        float dSize = System.Math.Max(fioff - 6, 30);
        paint5.IsAntialias = true;
        paint5.StrokeWidth = 4;

        // x
        paint5.Color = UiTheme.GetSuccessColor();
        // The success-colour line runs upward from the mark and the error-colour line runs right,
        // each dSize long.
        gfx.DrawLine(markX, markY, markX, markY - dSize, paint5);

        // y
        paint5.Color = UiTheme.GetErrorColor();
        gfx.DrawLine(markX, markY, markX + dSize, markY, paint5);

        // write abstract measures, do not show text at outline
        if (!resizePic) {
            // top
            string mm = ResolutionDistance.ToString(StringPool.GetString(313763359)) + StringPool.GetString(313765065);
            string inch = string.Empty;
            // Only density modes 0 and 2 add the pixel count and a per-pixel figure; other modes
            // show the physical size alone.
            if (densityMode == 0 || densityMode == 2) {
                mm = mm + StringPool.GetString(313760837) + pixelsX.ToString() + StringPool.GetString(313644373);
                // Per-pixel size times 1000. Example: 120 over 2560 pixels gives 46.875. With
                // pixelsX 0 the double division yields infinity instead of throwing.
                double inc = (1000 * ResolutionDistance) / pixelsX;
                inch = inc.ToString(StringPool.GetString(313765072)) + StringPool.GetString(313644362);
            }

            // The top label is centred over the platform at y = fioff; the optional second line
            // goes one font size plus 10px lower.
            SkiaHelpers.DrawLabelBoxCentered(gfx, mm, fioff + fWidth / 2, fioff, 8, UiTheme.GetFont(mm), SKColors.White, SKColors.Black, 0);
            if (!string.IsNullOrEmpty(inch)) SkiaHelpers.DrawLabelBoxCentered(gfx, inch, fioff + fWidth / 2, fioff + UiTheme.GetFontSize() + 10, 8, UiTheme.GetFont(inch), SKColors.White, SKColors.Black, 0);

            // left
            string mm2 = PixelSeparatingWidth.ToString(StringPool.GetString(313763359)) + StringPool.GetString(313765065);
            string inch2 = string.Empty;
            if (densityMode == 0 || densityMode == 2) {
                mm2 = mm2 + StringPool.GetString(313760837) + pixelsY.ToString() + StringPool.GetString(313644373);
                inch2 = (1000 * PixelSeparatingWidth / pixelsY).ToString(StringPool.GetString(313765072)) + StringPool.GetString(313644362);
            }
            // Example: fWidth 800 and fDestHeight 1200 put the label at fioff + 400 instead of
            // fioff + 600.
            float heightGab = fioff + fDestHeight / 2;   // if fDestHeight is much bigger than fWidth, move display step up by 1/3
            if (fDestHeight > fWidth) heightGab = fioff + fDestHeight / 3;

            SkiaHelpers.DrawLabelBox(gfx, mm2, fioff / 2, heightGab, 8, UiTheme.GetFont(mm2), SKColors.White, SKColors.Black);
            if (!string.IsNullOrEmpty(inch2)) SkiaHelpers.DrawLabelBox(gfx, inch2, fioff / 2, heightGab + UiTheme.GetFontSize() + 10, 8, UiTheme.GetFont(inch2), SKColors.White, SKColors.Black);
        }

        // Drawing must be finished before the flips and rotation below work on returnBmp directly.
        gfx.Dispose();

        // mirror and rotate
        if (resizePic) {
            // Mirroring and rotation happen only for resized previews; full-size previews are
            // never flipped.
            if (flipHorizontal) SkiaHelpers.FlipHorizontal(returnBmp);
            if (flipVertical) SkiaHelpers.FlipVertical(returnBmp);

            /* rotate by 45 degrees and cut bmp, so the angle of the cube in the left corner is still the same, but we rotate the printed square	*/
            if (rotate45) {
                // (w + h) / √2 is the side of the square that holds the bitmap rotated by 45°.
                // Example: 765 by 500 gives 894.
                int mw = (int)((returnBmp.Height + returnBmp.Width) / Math.Sqrt(2));
                SKBitmap tapee = SkiaHelpers.CreateBlankBitmap(mw, mw);
                SKCanvas graphics = new SKCanvas(tapee);
                try {
                    graphics.Clear(SKColors.Black);
                    // The rotation is about the canvas origin; the (h/2, -h/2) offset in rotated
                    // coordinates shifts the image back into view, and uncovered corners stay
                    // black.
                    graphics.RotateDegrees(45);
                    int heyCutX = returnBmp.Height / 2;
                    graphics.DrawBitmap(returnBmp, new SKPoint(heyCutX, -heyCutX));
                } finally {
                    graphics.Dispose();
                }

                // The output is the rotated square resized to previewPxBorderSize on both sides,
                // replacing the unrotated bitmap.
                returnBmp = SkiaHelpers.ResizeBitmap(tapee, (int)previewPxBorderSize, (int)previewPxBorderSize);
            }
        }

        return returnBmp;
    }


    /// <summary>
    /// The origin has z fixed at 0.
    /// </summary>
    public static Vector32 GetPlatformOrigin(Machine m) => new Vector32(m.OriginX, m.OriginY, 0);

    /// <summary>
    /// Resolution when printing in mm per pixel
    /// </summary>
    /// <param name="m"></param>
    /// <returns></returns>
    public static Vector2 GetPixelPitch(Machine m) {
        // A null machine falls back to the current session machine.
        if (m == null) m = PrintSession.GetCurrentMachine();
        return new Vector2(m.SizeX / m.PixelsX, m.SizeY / m.PixelsY);
    }

    /// <summary>
    /// Resolution when printing in mm per pixel, we need this as µm
    /// </summary>
    /// <param name="m"></param>
    /// <returns></returns>
    public static Vector2 GetScaledPixelPitch(Machine m) {
        float oneMillimetre = 1000;
        // Scales the per-axis pitch by 1000; for example, a pitch of 0.05 becomes 50.
        return oneMillimetre * GetPixelPitch(m);
    }
}
