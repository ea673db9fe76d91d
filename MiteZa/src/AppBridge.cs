/*
 * Bridges the application to the Axtra3D Bridge SDK. It starts and stops the SDK, copies the
 * machine, material and support profiles the SDK holds into the app settings, writes edited
 * profiles back, and builds job files. InitializeSdk has to run before any other call, because it
 * initializes the SDK and then immediately loads the profiles. Loading fills
 * PrintSession.GetAppSettings().Machines2, and SaveAllProfiles later reads it back. Profiles cross
 * the SDK boundary as XML in MemoryStreams. Every stream is rewound to position 0 between writing
 * it and reading or storing it.
 */
using Axtra3D.Bridge.SDK;
using Axtra3D.Bridge.SDK.GUI.Avalonia;
using Axtra3D.Bridge.SDK.Profile;
using MiteZa;
using MiteZa.fsettings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;

/// <summary>
/// Static helpers only. SDK failures are caught here and either logged, collected into error lists,
/// or dropped, rather than thrown to the caller, except in SaveAllProfiles.
/// </summary>
internal sealed class AppBridge
{
    public static void InitializeSdk(string licenseIdText)
    {
        // The pooled string becomes the SecureString that Initialize receives as its licence file
        // argument.
        string colorOrTexturePrinting = StringPool.GetString(313786004);

        try
        {
            // A licence id that is not a valid long throws here, so Initialize is skipped and the
            // exception is logged.
            long licenseID = long.Parse(licenseIdText);

            System.Security.SecureString licenseFile = SecureStringExtensions.ToSecureString(colorOrTexturePrinting);

            Axtra3D.Bridge.SDK.System.Initialize(licenseFile, licenseID);
        }
        catch (Exception e)
        {
            AppBootstrap.GetLogger()?.ShowException(e, StringPool.GetString(313786223), string.Empty);
        }

        // Runs even when initialization failed. Any SDK errors it then meets are caught and logged
        // inside LoadMachineProfiles.
        LoadMachineProfiles();
    }

    public static bool IsRunningOnDevelopment()
    {
        try
        {

            return Axtra3D.Bridge.SDK.System.IsDevelopmentPlatform();
        }
        catch (Exception e)
        {
            AppBootstrap.GetLogger()?.ShowException(e, StringPool.GetString(313786164), string.Empty);
        }

        // Reached only after an exception, so a failing SDK query reads as "not development".
        return false;
    }

    public static ModelImportPanel CreateAxtraControl(Document osglPass)
    {
        try
        {
            return new ModelImportPanel(osglPass, typeof(AxtraControl));
        }
        catch (Exception e)
        {
            AppBootstrap.GetLogger()?.ShowException(e, StringPool.GetString(313786352), string.Empty);
        }

        // Callers get null when the panel constructor throws, after the exception has been logged.
        return null;
    }

    /// <summary>
    /// Builds a fresh machine list and replaces Machines2 with it as a whole. If listing the
    /// profiles throws, or returns null or an empty list, the method returns early and Machines2
    /// keeps its previous value.
    /// </summary>
    private static void LoadMachineProfiles()
    {
        var machines = new List<Machine>();
        List<Axtra3D.Bridge.SDK.Profile.MachineProfileInfo> machineProfiles;
        try
        {
            machineProfiles = Axtra3D.Bridge.SDK.System.Profiles.GetMachineProfiles().ToList();
        }
        catch (Exception e)
        {
            AppBootstrap.GetLogger()?.ShowException(e, StringPool.GetString(313786276), string.Empty);
            return;
        }

        if (machineProfiles == null || machineProfiles.Count == 0)
            return;

        // Problems from every machine, material and support profile accumulate here so they can be
        // shown in one message at the end.
        var errors = new List<string>();

        foreach (Axtra3D.Bridge.SDK.Profile.MachineProfileInfo machineProfileInfo in machineProfiles)
        {
            Machine machine = null;
            bool success = false;
            using (var profileStream = new MemoryStream())
            {
                try
                {
                    success = Axtra3D.Bridge.SDK.System.Profiles.GetMachineProfile(machineProfileInfo, profileStream);
                }
                catch (Exception e)
                {
                    errors.Add(StringPool.GetString(313784423) + machineProfileInfo.Name + StringPool.GetString(313760837) + machineProfileInfo.ID.ToString() + StringPool.GetString(313784359) + e.Message);
                    continue;
                }

                // When the SDK reports false, machine stays null. The entry is then skipped by the
                // null check below instead of by a continue.
                if (success)
                {
                    try
                    {
                        // The SDK has just written into the stream, so it is rewound before the
                        // XmlSerializer reads from the start.
                        profileStream.Position = 0;
                        var xmlSerializer = new XmlSerializer(typeof(Machine));
                        machine = (Machine)xmlSerializer.Deserialize(profileStream);
                    }
                    catch (Exception e)
                    {
                        errors.Add(StringPool.GetString(313784349) + machineProfileInfo.Name + StringPool.GetString(313760837) + machineProfileInfo.ID.ToString() + StringPool.GetString(313760801) + e.Message);
                        continue;
                    }
                }
                else
                {
                    errors.Add(StringPool.GetString(313784542) + machineProfileInfo.ID.ToString() + StringPool.GetString(313760837) + machineProfileInfo.Name);
                }
            }

            // The && short-circuits, so support profiles are not loaded when material loading
            // fails. A machine is kept only if it deserialized and has at least one material
            // profile and at least one support profile.
            if (machine != null && LoadMaterialProfiles (machineProfileInfo, errors, machine) && LoadSupportProfiles (machineProfileInfo, errors, machine)) {
                machines.Add(machine);
            }
        }

        // Every collected error is joined with the pooled separator and shown once, while the
        // successfully loaded machines are still stored.
        if (errors.Count > 0)
        {
            string errorMsg = TextUtils.JoinWithSeparator(errors, StringPool.GetString(313760863));
            AppBootstrap.GetLogger()?.ShowError(errorMsg);
        }

        PrintSession.GetAppSettings().Machines2 = machines;
    }

    /**
     * loads the material profiles
     **/ 
    public static bool LoadMaterialProfiles (Axtra3D.Bridge.SDK.Profile.MachineProfileInfo machineProfileInfo, List<string> errors, Machine machine)
    {
        // Clearing first means that loading again replaces the existing list instead of appending
        // duplicates.
        machine.printprofiles.Clear();

        List<Axtra3D.Bridge.SDK.Profile.MaterialProfileInfo> materialProfiles;
        try
        {
            materialProfiles = Axtra3D.Bridge.SDK.System.Profiles.GetMaterialProfiles(machineProfileInfo).ToList();
        }
        catch (Exception e)
        {
            errors.Add(StringPool.GetString(313784504) + machineProfileInfo.Name + StringPool.GetString(313760837) + machineProfileInfo.ID + StringPool.GetString(313757229) + e.Message);
            // If listing fails, the machine is rejected, even if it had profiles before the call
            // cleared them.
            return false;
        }
        foreach (var materialProfileInfo in materialProfiles)
        {
            bool success = false;
            using (var profileStream = new MemoryStream())
            {
                try
                {
                    success = Axtra3D.Bridge.SDK.System.Profiles.GetMaterialProfile(materialProfileInfo, profileStream);
                }
                catch (Exception e)
                {
                    errors.Add(StringPool.GetString(313784694) + materialProfileInfo.Name + StringPool.GetString(313760837) + materialProfileInfo.ID.ToString() + StringPool.GetString(313760801) + e.Message);
                    continue;
                }
                if (success)
                {
                    try
                    {
                        profileStream.Position = 0;
                        var xmlSerializer = new XmlSerializer(typeof(PrintProfile));
                        var printProfile = (PrintProfile)xmlSerializer.Deserialize(profileStream);
                        // Each profile is added as soon as it parses, so one bad entry does not
                        // discard the others.
                        machine.printprofiles.Add(printProfile);
                    }
                    catch (Exception e)
                    {
                        errors.Add(StringPool.GetString(313784631) + materialProfileInfo.Name + StringPool.GetString(313760837) + materialProfileInfo.ID.ToString() + StringPool.GetString(313760801) + e.Message);
                        continue;
                    }
                }
                else
                {
                    errors.Add(StringPool.GetString(313784819) + materialProfileInfo.ID.ToString() + StringPool.GetString(313760837) + materialProfileInfo.Name);
                }
            }
        }
        // True when at least one profile parsed. For example, with three profiles where one fails
        // to parse, the machine keeps two and the result is true.
        return machine.printprofiles.Count > 0;
    }

    /**
     * loads the support profiles
     */ 
    public static bool LoadSupportProfiles (Axtra3D.Bridge.SDK.Profile.MachineProfileInfo machineProfileInfo, List<string> errors, Machine machine)
    {
        // Same clear-then-reload pattern as LoadMaterialProfiles, applied to support profiles.
        machine.supportprofiles.Clear();

        List<Axtra3D.Bridge.SDK.Profile.SupportProfileInfo> supportProfiles;
        try
        {
            supportProfiles = Axtra3D.Bridge.SDK.System.Profiles.GetSupportProfiles(machineProfileInfo).ToList();
        }
        catch (Exception e)
        {
            errors.Add(StringPool.GetString(313784774) + e.Message);
            return false;
        }
        foreach (var supportProfileInfo in supportProfiles)
        {
            bool success = false;
            using (var profileStream = new MemoryStream())
            {
                try
                {
                    success = Axtra3D.Bridge.SDK.System.Profiles.GetSupportProfile(supportProfileInfo, profileStream);
                } 
                catch (Exception e)
                {
                    errors.Add(StringPool.GetString(313784711) + supportProfileInfo.Name + StringPool.GetString(313760837) + supportProfileInfo.ID.ToString() + StringPool.GetString(313760801) + e.Message);
                    continue;
                }
                if (success)
                {
                    try
                    {
                        profileStream.Position = 0;
                        var xmlSerializer = new XmlSerializer(typeof(SupportProfile));

                        var supportProfile = (SupportProfile)xmlSerializer.Deserialize(profileStream);
                        machine.supportprofiles.Add(supportProfile);
                    }
                    catch (Exception e)
                    {
                        errors.Add(StringPool.GetString(313784903) + supportProfileInfo.Name + StringPool.GetString(313760837) + supportProfileInfo.ID.ToString() + StringPool.GetString(313760801) + e.Message);
                        continue;
                    }
                }
                else
                {
                    errors.Add(StringPool.GetString(313784833) + supportProfileInfo.Name + StringPool.GetString(313760837) + supportProfileInfo.ID.ToString() + StringPool.GetString(313760801) + supportProfileInfo.ID.ToString() + StringPool.GetString(313760837) + supportProfileInfo.Name);
                }
            }
        }
        // The machine counts as usable only if at least one support profile parsed.
        return machine.supportprofiles.Count > 0;
    }

    /// <summary>
    /// Serializes the profile to XML and hands it to the SDK store. Any exception is caught and
    /// dropped, so the caller gets no result either way.
    /// </summary>
    public static void SaveMaterialProfile(PrintProfile profile)
    {
        DebugDraw.LogDebugOutput(StringPool.GetString(313785043));
        try
        {
            using MemoryStream profileStream = new();
            profile.WriteXml(profileStream);

            profileStream.Position = 0;
            Axtra3D.Bridge.SDK.System.Profiles.StoreMaterialProfile(profileStream);
        }
        catch (Exception)
        {
        }
    }

    public static void RemoveMaterialProfile(PrintProfile profile)
    {
        DebugDraw.LogDebugOutput(StringPool.GetString(313785010));
        try
        {
            // Profiles are deleted by the id pair PId and PMachineId. Exceptions are dropped as in
            // the save methods.
            Axtra3D.Bridge.SDK.System.Profiles.DeleteMaterialProfile(profile.PId, profile.PMachineId);
        }
        catch (Exception)
        {
        }
    }

    public static void SaveSupportProfile(SupportProfile supportProfile)
    {
        DebugDraw.LogDebugOutput(StringPool.GetString(313784987));
        try
        {
            using MemoryStream profileStream = new();
            supportProfile.WriteXml(profileStream);

            profileStream.Position = 0;
            // Rewinding is needed because WriteXml leaves the position at the end of what it
            // wrote.
            Axtra3D.Bridge.SDK.System.Profiles.StoreSupportProfile(profileStream);
        }
        catch (Exception)
        {
        }
    }

    public static void RemoveSupportProfile(SupportProfile profile)
    {
        DebugDraw.LogDebugOutput(StringPool.GetString(313785208));
        try
        {
            // Support profiles are deleted by SId and SMachineId.
            Axtra3D.Bridge.SDK.System.Profiles.DeleteSupportProfile(profile.SId, profile.SMachineId);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Shows the SDK edit dialog for the profile identified by PId and PMachineId. Null means the
    /// dialog returned false or an error was shown. Otherwise the method returns a newly
    /// deserialized PrintProfile, and the caller decides what to do with it, since the argument
    /// itself is not changed here.
    /// </summary>
    public static PrintProfile EditMaterialProfile(PrintProfile profile)
    {
        // The dialog writes the edited profile XML into this stream, which both try blocks share.
        using var profileStream = new MemoryStream();
        try
        {
            if (!Axtra3D.Bridge.SDK.System.Profiles.ShowEditMaterialProfileDialog(profile.PId, profile.PMachineId, profileStream))
            {
                return null;
            }
        }
        catch (Exception e)
        {
            AppBootstrap.GetLogger()?.ShowError(e.Message);
            return null;
        }

        try
        {
            profileStream.Position = 0;
            var xmlSerializer = new XmlSerializer(typeof(PrintProfile));

            var printProfile = (PrintProfile)xmlSerializer.Deserialize(profileStream);
            return printProfile;
        }
        catch (Exception e)
        {
            AppBootstrap.GetLogger()?.ShowError(e.Message);
            return null;
        }
    }

    public static void ShutdownSdk(string licenseIdText)
    {
        try
        {
            // The parse result is discarded. A text that does not parse still throws here, which
            // skips Terminate and logs the exception.
            long.Parse(licenseIdText);
            Axtra3D.Bridge.SDK.System.Terminate();
        }
        catch (Exception ex)
        {
            AppBootstrap.GetLogger()?.ShowException(ex, StringPool.GetString(313785183), string.Empty);
        }
    }

    /// <summary>
    /// Writes every material and support profile of every loaded machine back to the SDK. Nothing
    /// is caught, so the first failing store stops the remaining saves and the exception
    /// propagates.
    /// </summary>
    public static void SaveAllProfiles()
    {
        foreach (Machine machine in PrintSession.GetAppSettings().Machines2)
        {
            foreach (PrintProfile printProfile in machine.printprofiles)
            {
                using MemoryStream profileStream = new();
                printProfile.WriteXml(profileStream);

                profileStream.Position = 0;
                Axtra3D.Bridge.SDK.System.Profiles.StoreMaterialProfile(profileStream);

            }

            foreach (var supportProfile in machine.supportprofiles)
            {
                using MemoryStream profileStream = new();
                supportProfile.WriteXml(profileStream);


                profileStream.Position = 0;
                Axtra3D.Bridge.SDK.System.Profiles.StoreSupportProfile(profileStream);

            }
        }
    }

    /// <summary>
    /// Builds a job file at filePath and blocks the calling thread until the build reports that it
    /// has ended.
    /// </summary>
    public static void BuildJob(string filePath, string platform) // produce 3ax
    {
        try
        {
            string text = platform;

            // A non-empty AxtraErpLauncher.PlatformName takes precedence over the platform
            // argument.
            if (!string.IsNullOrEmpty(AxtraErpLauncher.PlatformName))
            {
                text = AxtraErpLauncher.PlatformName;
            }

            var ax3DJobFile = new Ax3DJobFile(filePath, text);
            var buildFileProgressReporter = new BuildFileProgressReporter();
            // Progress is a value out of 100. The reporter's CurrentAction, when set, replaces the
            // default pooled label.
            buildFileProgressReporter.ProgressChanged += delegate (object sender, double progress)
            {
                string @string = StringPool.GetString(313786082);
                if (!string.IsNullOrEmpty(buildFileProgressReporter.CurrentAction))
                {
                    @string = buildFileProgressReporter.CurrentAction;
                }
                Logger.Write((int)progress, 100, @string);

            };

            // This captured local is shared by the BuildEnd handler and the wait loop below. The
            // handler clears it whether or not the build completed.
            bool waitForBuild = true;
            buildFileProgressReporter.BuildEnd +=
            delegate (object sender, BuildEndedEventArgs e)
            {
                if (!e.Completed)
                {
                    PrintSession.GetActiveOverlay()?.WriteError(StringPool.GetString(313786052));
                }
                waitForBuild = false;
            };

            // Build is not assumed to block, so the loop below waits for the BuildEnd event
            // instead.
            ax3DJobFile.Build(buildFileProgressReporter, default);

            // Polls every 50 ms until BuildEnd has fired.
            while (waitForBuild)
            {
                Thread.Sleep(50);
            }
        }
        catch (Exception e)
        {
            // Exceptions thrown while setting up or starting the build go to the active overlay,
            // not the logger.
            PrintSession.GetActiveOverlay()?.WriteError(StringPool.GetString(313785137) + e.Message);
        }
    }
}
