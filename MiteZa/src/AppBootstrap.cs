/*
 * Holds the application's shared services and startup state in static fields and runs the start
 * and shutdown sequence. Initialize must run first, on the thread that will count as the UI
 * thread: it records that thread, hooks assembly resolution and fills the services that later
 * steps read through the Get methods. Then either StartWithHandle, which ends by passing a native
 * handle to SiAppHost, or StartFromCommandLine, which ends in the command console loop, loads
 * settings, applies language and culture, and sets IsStarted. ExitApp and CloseAppResources run at
 * shutdown, and the Headless flag replaces dialogs with defaults or console I/O throughout.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MiteZa;
using MiteZa.fsettings;
using Microsoft.Win32;

static class AppBootstrap
{
    /// <summary>
    /// Every service field starts as null! and stays null until its setter or Initialize assigns
    /// it, so a Get call made before that returns null.
    /// </summary>
    private static MainPresenter mainForm = null!;

    /// <summary>
    /// Read only by StartWithHandle, and only when something has assigned it.
    /// </summary>
    public static DelayedRefresh AppHost = null!;

    private static SettingsDialog workspace = null!;

    private static CrashReporter dataStore = null!;

    /// <summary>
    /// Set by Initialize; its CreateEntry supplies the entry handed to each dialog and panel built
    /// in this class.
    /// </summary>
    public static IAppServices ResourceProvider = null!;

    public static IServiceFactory ViewRegistry = null!;

    // Other names callers use for the two factories above.
    public static IServiceFactory ControlFactory => ViewRegistry;

    public static IAppServices Dialogs2 => ResourceProvider;

    private static ActionLog logger = null!;

    private static IMachineConnection configService = null!;

    private static LicenseBase appSession = null!;

    private static CacheService cacheService = null!;

    private static IFileStore printerService = null!;

    private static GlApi deviceService = null!;

    private static AssetLoaderBase networkService = null!;

    private static LicenseService licenseService = null!;

    /// <summary>
    /// When true, dialogs are skipped or replaced by defaults, SiApp is not initialised, ExitApp
    /// ends the process, and the console read and write helpers become active.
    /// </summary>
    public static bool Headless;

    public static bool IsCrossPlatform;

    /// <summary>
    /// Stays Unknown until SetCrossPlatformMode runs.
    /// </summary>
    public static FPlatform Platform = FPlatform.Unknown;

    public static bool IsStarted;

    /// <summary>
    /// TypeKey lists for menus and languages; they start empty and BuildLocalizedLists fills them
    /// during Initialize.
    /// </summary>
    private static System.Collections.Generic.List<TypeKey> machineMenuItems = new System.Collections.Generic.List<TypeKey>();

    private static System.Collections.Generic.List<TypeKey> profileMenuItems = new System.Collections.Generic.List<TypeKey>();

    private static System.Collections.Generic.List<TypeKey> languageItems = new System.Collections.Generic.List<TypeKey>();

    private static System.Collections.Generic.List<TypeKey> languageItemsFallback = new System.Collections.Generic.List<TypeKey>();

    private static System.Collections.Generic.List<TypeKey> helpMenuItems = new System.Collections.Generic.List<TypeKey>();

    private static System.Collections.Generic.List<TypeKey> extraMenuItems = new System.Collections.Generic.List<TypeKey>();

    private static System.Collections.Generic.List<TypeKey> contextMenuItems = new System.Collections.Generic.List<TypeKey>();

    private static System.Collections.Generic.List<TypeKey> printerItems = new System.Collections.Generic.List<TypeKey>();

    /// <summary>
    /// Stays -1 until Initialize records the calling thread; managed thread ids are positive, so
    /// IsOnUiThread returns false before then.
    /// </summary>
    public static int UiThreadId = -1;

    public static MainPresenter GetMainForm()
    {
        return mainForm;
    }

    public static void SetMainForm(MainPresenter value)
    {
        mainForm = value;
    }

    public static SettingsDialog GetWorkspace()
    {
        return workspace;
    }

    public static void SetWorkspace(SettingsDialog value)
    {
        workspace = value;
    }

    /// <summary>
    /// ResourceProvider must already be set, because the first call creates the reporter through
    /// it.
    /// </summary>
    public static CrashReporter GetDataStore()
    {
        // The crash report panel is made on the UI thread the first time a crash asks for it.
        return dataStore ??= new CrashReporter(ResourceProvider.CreateEntry(ResourceStrings.GetText141(), true));
    }

    public static void SetDataStore(CrashReporter value)
    {
        dataStore = value;
    }

    public static ActionLog GetLogger()
    {
        return logger;
    }

    public static void SetLogger(ActionLog value)
    {
        logger = value;
    }

    public static IMachineConnection GetConfigService()
    {
        return configService;
    }

    public static void SetConfigService(IMachineConnection value)
    {
        configService = value;
    }

    public static LicenseBase GetAppSession()
    {
        return appSession;
    }

    public static void SetAppSession(LicenseBase value)
    {
        appSession = value;
    }

    public static CacheService GetCacheService()
    {
        return cacheService;
    }

    public static void SetCacheService(CacheService value)
    {
        cacheService = value;
    }

    public static IFileStore GetPrinterService()
    {
        return printerService;
    }

    public static void SetPrinterService(IFileStore value)
    {
        printerService = value;
    }

    public static GlApi GetDeviceService()
    {
        return deviceService;
    }

    public static void SetDeviceService(GlApi value)
    {
        deviceService = value;
    }

    public static AssetLoaderBase GetNetworkService()
    {
        return networkService;
    }

    public static void SetNetworkService(AssetLoaderBase value)
    {
        networkService = value;
    }

    public static LicenseService GetLicenseService()
    {
        return licenseService;
    }

    public static void SetLicenseService(LicenseService value)
    {
        licenseService = value;
    }

    public static System.Collections.Generic.List<TypeKey> GetMachineMenuItems()
    {
        return machineMenuItems;
    }

    public static void SetMachineMenuItems(System.Collections.Generic.List<TypeKey> value)
    {
        machineMenuItems = value;
    }

    public static System.Collections.Generic.List<TypeKey> GetProfileMenuItems()
    {
        return profileMenuItems;
    }

    public static void SetProfileMenuItems(System.Collections.Generic.List<TypeKey> value)
    {
        profileMenuItems = value;
    }

    public static System.Collections.Generic.List<TypeKey> GetLanguageItems()
    {
        return languageItems;
    }

    public static void SetLanguageItems(System.Collections.Generic.List<TypeKey> value)
    {
        languageItems = value;
    }

    public static System.Collections.Generic.List<TypeKey> GetLanguageItemsFallback()
    {
        return languageItemsFallback;
    }

    public static void SetLanguageItemsFallback(System.Collections.Generic.List<TypeKey> value)
    {
        languageItemsFallback = value;
    }

    public static System.Collections.Generic.List<TypeKey> GetHelpMenuItems()
    {
        return helpMenuItems;
    }

    public static void SetHelpMenuItems(System.Collections.Generic.List<TypeKey> value)
    {
        helpMenuItems = value;
    }

    public static System.Collections.Generic.List<TypeKey> GetExtraMenuItems()
    {
        return extraMenuItems;
    }

    public static void SetExtraMenuItems(System.Collections.Generic.List<TypeKey> value)
    {
        extraMenuItems = value;
    }

    public static System.Collections.Generic.List<TypeKey> GetContextMenuItems()
    {
        return contextMenuItems;
    }

    public static void SetContextMenuItems(System.Collections.Generic.List<TypeKey> value)
    {
        contextMenuItems = value;
    }

    public static System.Collections.Generic.List<TypeKey> GetPrinterItems()
    {
        return printerItems;
    }

    public static void SetPrinterItems(System.Collections.Generic.List<TypeKey> value)
    {
        printerItems = value;
    }

    /// <summary>
    /// True only on the thread that called Initialize.
    /// </summary>
    public static bool IsOnUiThread()
    {
        return UiThreadId == Thread.CurrentThread.ManagedThreadId;
    }

    /// <summary>
    /// Fills the shared services before any window exists. The brand is applied before anything
    /// reads UiTheme, the image loader is set before UiTheme.InitializeLists loads its bitmaps, and
    /// the licence session is created once the brand (its white label and folder name) is known.
    /// </summary>
    public static void Initialize(IAppServices resourceProvider, IServiceFactory viewRegistry, IFileStore printerService, CacheService cacheService, ActionLog logger, GlApi deviceService, LicenseService licenseService, WhiteLabel? whiteLabel)
    {
        // Recorded first so any IsOnUiThread check made by the calls below already sees this
        // thread.
        UiThreadId = Thread.CurrentThread.ManagedThreadId;
        // Hooked before the other steps so assemblies loaded by them can be found by
        // ResolveAssembly in the entry directory's subfolder.
        AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
        ResourceProvider = resourceProvider;
        ViewRegistry = viewRegistry;
        SetPrinterService(printerService);
        SetCacheService(cacheService);
        SetLogger(logger);
        SetDeviceService(deviceService);
        SetLicenseService(licenseService);
        BrandSetup.ApplyBrand(whiteLabel);
        // The image loader's root is the entry assembly's folder with a trailing separator;
        // GetEntryDirectory throws if that folder cannot be determined.
        SetNetworkService(new ImageLoader(GetEntryDirectory() + FileSystemUtils.GetDirectorySeparator()));
        UiTheme.InitializeLists();
        // Runs after ApplyBrand because each language list puts the entry named by
        // UiTheme.GetVendorName() first.
        BuildLocalizedLists();
        // The session reads its licence file once here; it holds a licence only when that file
        // validates (see LicenseManager2.IsActivated). The source names no product number, so 0 is
        // passed and the file's product id must match it.
        SetAppSession(new LicenseManager2((int)UiTheme.GetWhiteLabel(), 0));
        // The returned value is not kept; both start methods later read the session through
        // GetStatus.
        GetAppSession().IsActivated();
    }

    /// <summary>
    /// In cross-platform mode the OS is probed in the order Linux, macOS, Windows, and if none
    /// matches Platform keeps its previous value, Unknown on a first call; without cross-platform
    /// mode Platform is always Windows.
    /// </summary>
    public static void SetCrossPlatformMode(bool crossPlatform)
    {
        IsCrossPlatform = crossPlatform;
        if (crossPlatform)
        {
            if (PlatformCheck.IsLinux())
            {
                Platform = FPlatform.Linux;
            }
            else if (PlatformCheck.IsMacOS())
            {
                Platform = FPlatform.Mac;
            }
            else if (PlatformCheck.IsWindows())
            {
                Platform = FPlatform.WindowsAvalonia;
            }
        }
        else
        {
            Platform = FPlatform.Windows;
        }
    }

    /// <summary>
    /// Order matters: commands are gathered before settings load, the language step needs loaded
    /// settings, and ApplyCulture (inside ShowLanguageSelectionIfNeeded) sets the default thread
    /// cultures before the update thread is created, so that thread inherits them. IsStarted is set
    /// last, after the SiApp attempt, whether or not that attempt succeeded.
    /// </summary>
    public static void StartWithHandle(IntPtr handle)
    {
        if (AppHost != null)
        {
            AppHost.RunDelayed();
        }
        ToolbarCommands.GetAllCommands();
        SettingsManager.LoadOrCreateSettings();
        ShowLanguageSelectionIfNeeded();
        // A null or empty LastError is ignored; otherwise it is shown through the logger once
        // language and culture are applied.
        if (!string.IsNullOrEmpty(SettingsManager.LastError))
        {
            GetLogger().ShowError(SettingsManager.LastError);
        }
        PrintSession.ActiveDocument = new UndoHistory();
        StartUpdateCheck();
        ToolbarCommands.AddNewlyAddedCommands(PrintSession.GetAppSettings());
        UiTheme.StatusChanged?.Invoke(GetAppSession().GetStatus());
        InitializeSiApp(handle);
        IsStarted = true;
    }

    /// <summary>
    /// Unlike StartWithHandle, this path builds meshes and picks the machine and profile itself,
    /// skips the update check and SiApp, and sets IsStarted before raising the status event.
    /// Arguments are queued only when there are any, and always before RunLoop is called.
    /// </summary>
    public static void StartFromCommandLine(string[] args)
    {
        ToolbarCommands.GetAllCommands();
        SettingsManager.LoadOrCreateSettings();
        ShowLanguageSelectionIfNeeded();
        PrintSession.ActiveDocument = new UndoHistory();
        AppContext.CreateMeshes();
        LoadMachineAndProfile();
        PrintSession.RefreshSliceState();
        IsStarted = true;
        UiTheme.StatusChanged?.Invoke(GetAppSession().GetStatus());
        if (args.Length != 0)
        {
            CommandConsole.EnqueueCommands(args);
        }
        CommandConsole.RunLoop();
    }

    /// <summary>
    /// Picks the current machine, print profile, build platform and support profile. The last-used
    /// machine and profile win when SelectLastUsedMachineOnStartUp is on and an id is saved;
    /// otherwise machines flagged Default are used. If the saved id matches no machine, the first
    /// machine stays current and the Default flags are not consulted.
    /// </summary>
    public static void LoadMachineAndProfile()
    {
        // With no machines, a non-headless run offers the selection dialog; if the list is still
        // empty afterwards, always the case when headless, a DLP machine is created so the steps
        // below have at least one.
        if (PrintSession.GetAppSettings().Machines2.Count == 0)
        {
            if (!Headless)
            {
                new MachineSelectionViewModel(ResourceProvider.CreateEntry(StringPool.GetString(313755354), true)).Update();
            }
            if (PrintSession.GetAppSettings().Machines2.Count == 0)
            {
                Machine newMachine = new Machine(MachineType.DLP, StringPool.GetString(313755335));
                MachineHelpers.ValidateMachine(newMachine);
                PrintSession.GetAppSettings().Machines2.Add(newMachine);
            }
        }
        // The first machine and its first profile form the baseline that the branches below may
        // replace. EnsureDefaultProfiles runs before First, which throws on an empty profile list.
        PrintSession.SetCurrentMachine(System.Linq.Enumerable.FirstOrDefault(PrintSession.GetAppSettings().Machines2));
        MachineHelpers.EnsureDefaultProfiles(PrintSession.GetCurrentMachine());
        PrintSession.SetCurrentPrintProfile(System.Linq.Enumerable.First(PrintSession.GetCurrentMachine().printprofiles));
        if (PrintSession.GetAppSettings().SelectLastUsedMachineOnStartUp && PrintSession.GetAppSettings().LastUsedMachine.HasValue)
        {
            Machine lastMachine = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Where(PrintSession.GetAppSettings().Machines2, (Machine m) => m.Id == PrintSession.GetAppSettings().LastUsedMachine));
            if (lastMachine != null)
            {
                PrintSession.SetCurrentMachine(lastMachine);
                MachineHelpers.EnsureDefaultProfiles(PrintSession.GetCurrentMachine());
                PrintSession.SetCurrentPrintProfile(System.Linq.Enumerable.First(lastMachine.printprofiles));
                // Without a saved profile id, or when it matches none, the machine's first profile
                // stays current.
                if (PrintSession.GetAppSettings().LastUsedMachinePrintProfile.HasValue)
                {
                    PrintProfile lastProfile = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Where(PrintSession.GetCurrentMachine().printprofiles, (PrintProfile p) => p.PId == PrintSession.GetAppSettings().LastUsedMachinePrintProfile));
                    if (lastProfile != null)
                    {
                        PrintSession.SetCurrentPrintProfile(lastProfile);
                    }
                }
            }
        }
        else
        {
            // Each machine with Default set becomes current in turn, so the last flagged one wins,
            // and within it the last Default profile wins. Example: machines A (Default), B, C
            // (Default) end with C current. With no Default machine the baseline stays.
            foreach (Machine machine in PrintSession.GetAppSettings().Machines2)
            {
                if (machine.Default)
                {
                    PrintSession.SetCurrentMachine(machine);
                    MachineHelpers.EnsureDefaultProfiles(PrintSession.GetCurrentMachine());
                    bool hasDefaultProfile = false;
                    foreach (PrintProfile profile in machine.printprofiles)
                    {
                        if (profile.Default)
                        {
                            PrintSession.SetCurrentPrintProfile(profile);
                            hasDefaultProfile = true;
                        }
                    }
                    if (!hasDefaultProfile)
                    {
                        PrintSession.SetCurrentPrintProfile(System.Linq.Enumerable.First(PrintSession.GetCurrentMachine().printprofiles));
                    }
                }
            }
        }
        // The first build platform is selected after EnsureBuildPlatform runs; support profile 0
        // is selected only when the machine has at least one.
        if (PrintSession.GetCurrentMachine() != null)
        {
            MachineHelpers.EnsureBuildPlatform(PrintSession.GetCurrentMachine());
            PrintSession.SelectBuildPlatform(PrintSession.GetCurrentMachine().buildplatforms[0].BpId);
            if (PrintSession.GetCurrentMachine().supportprofiles.Count > 0)
            {
                PrintSession.SelectSupportProfile(0);
            }
        }
        // Opens after the automatic choice above has been applied, and never when headless.
        if (PrintSession.GetAppSettings().ChooseMachineOnStartup && !Headless)
        {
            new MachineSettingsPanel2(ResourceProvider.CreateEntry(StringPool.GetString(313755309), true)).Update();
        }
    }

    public static void ShowLanguageSelectionIfNeeded()
    {
        // Runs only until ShownLanguageSelectionFirstTime is set. Headless runs import the first
        // entry returned by FetchSupportList(300), if there is one, force en_GB, set the flag and
        // save, because no dialog can be shown. ApplyCulture runs on every start, including later
        // ones.
        if (!PrintSession.GetAppSettings().ShownLanguageSelectionFirstTime)
        {
            if (Headless)
            {
                SettingsManager manager = new SettingsManager();
                System.Collections.Generic.List<EmbeddedFile> list = manager.FetchSupportList(300);
                if (list.Count > 0)
                {
                    PrintSession.SetAppSettings(SettingsManager.ImportSettings(list[0].GetFileBytes()));
                }
                SettingsHelpers.SetCulture(PrintSession.GetAppSettings(), FCulture.en_GB);
                PrintSession.GetAppSettings().ShownLanguageSelectionFirstTime = true;
                SettingsManager.SaveSettings(PrintSession.GetAppSettings(), string.Empty);
            }
            else
            {
                new LanguageDialog(ResourceProvider.CreateEntry(StringPool.GetString(313755289), true)).Update();
            }
        }
        ApplyCulture();
    }

    /// <summary>
    /// Formatting culture is a fixed one from StringPool while the UI culture follows the settings,
    /// so number and date formats do not change with the chosen language. Both are set on the
    /// current thread, on the CultureInfo statics and as the defaults for new threads, and the
    /// resource lookup culture is set last.
    /// </summary>
    public static void ApplyCulture()
    {
        System.Globalization.CultureInfo uiCulture = SettingsHelpers.GetCultureInfo(PrintSession.GetAppSettings());
        Thread.CurrentThread.CurrentCulture = StringPool.GetCulture(313755143);
        Thread.CurrentThread.CurrentUICulture = uiCulture;
        System.Globalization.CultureInfo.CurrentCulture = StringPool.GetCulture(313755143);
        System.Globalization.CultureInfo.CurrentUICulture = uiCulture;
        System.Globalization.CultureInfo.DefaultThreadCurrentCulture = Thread.CurrentThread.CurrentCulture;
        System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = Thread.CurrentThread.CurrentUICulture;
        ResourceStrings.SetResourceCulture(uiCulture);
    }

    public static void StartUpdateCheck()
    {
        // The thread is marked as background, so it does not keep the process alive at exit.
        if (PrintSession.GetAppSettings().CheckForUpdates)
        {
            new Thread(new ThreadStart(PrintSession.CheckForUpdates))
            {
                Name = StringPool.GetString(313755265),
                IsBackground = true
            }.Start();
        }
    }

    public static void InitializeSiApp(IntPtr handle)
    {
        if (!Headless)
        {
            // An exception is reported through the logger with its message appended, and
            // SiAppHost.IsInitialized then keeps its previous value.
            try
            {
                SiAppHost.IsInitialized = SiAppHost.InitializeSiApp(handle);
            }
            catch (Exception ex)
            {
                GetLogger().ShowError(StringPool.GetString(313755494) + ex.Message);
            }
        }
    }

    public static void NoOp()
    {
    }

    /// <summary>
    /// Appends to the existing lists, so it is meant to run once; a second call would add every
    /// entry again. The language, fallback, machine, help and context lists are sorted by
    /// GetNormalizedName, while the printer, profile and extra lists keep insertion order.
    /// </summary>
    public static void BuildLocalizedLists()
    {
        GetPrinterItems().Add(new TypeKey(StringPool.GetString(313755644), StringPool.GetString(313755634)));
        GetLanguageItems().Add(new TypeKey(StringPool.GetString(313755617), StringPool.GetString(313755607)));
        GetLanguageItems().Add(new TypeKey(StringPool.GetString(313755577), StringPool.GetString(313755567)));
        GetLanguageItems().Add(new TypeKey(StringPool.GetString(313755537), StringPool.GetString(313755527)));
        GetLanguageItems().Add(new TypeKey(StringPool.GetString(313756955), StringPool.GetString(313753699)));
        GetLanguageItems().Add(new TypeKey(StringPool.GetString(313753673), StringPool.GetString(313753660)));
        GetLanguageItems().Add(new TypeKey(StringPool.GetString(313753632), StringPool.GetString(313753622)));
        GetLanguageItems().Add(new TypeKey(StringPool.GetString(313753853), StringPool.GetString(313753843)));
        GetLanguageItems().Add(new TypeKey(StringPool.GetString(313753822), StringPool.GetString(313753812)));
        // OrderBy builds a new list, so the setter stores it; the vendor entry is inserted at
        // index 0 only after sorting, so it stays first whatever its name.
        SetLanguageItems(System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(GetLanguageItems(), (TypeKey item) => item.GetNormalizedName())));
        GetLanguageItems().Insert(0, new TypeKey(UiTheme.GetVendorName(), StringPool.GetString(313753783)));
        // The fallback list holds the same eight entries as the main language list plus three
        // more, and is sorted and headed the same way.
        GetLanguageItemsFallback().Add(new TypeKey(StringPool.GetString(313755617), StringPool.GetString(313755607)));
        GetLanguageItemsFallback().Add(new TypeKey(StringPool.GetString(313755577), StringPool.GetString(313755567)));
        GetLanguageItemsFallback().Add(new TypeKey(StringPool.GetString(313755537), StringPool.GetString(313755527)));
        GetLanguageItemsFallback().Add(new TypeKey(StringPool.GetString(313756955), StringPool.GetString(313753699)));
        GetLanguageItemsFallback().Add(new TypeKey(StringPool.GetString(313753673), StringPool.GetString(313753660)));
        GetLanguageItemsFallback().Add(new TypeKey(StringPool.GetString(313753632), StringPool.GetString(313753622)));
        GetLanguageItemsFallback().Add(new TypeKey(StringPool.GetString(313753853), StringPool.GetString(313753843)));
        GetLanguageItemsFallback().Add(new TypeKey(StringPool.GetString(313753762), StringPool.GetString(313753752)));
        GetLanguageItemsFallback().Add(new TypeKey(StringPool.GetString(313753822), StringPool.GetString(313753812)));
        GetLanguageItemsFallback().Add(new TypeKey(StringPool.GetString(313753981), StringPool.GetString(313753969)));
        GetLanguageItemsFallback().Add(new TypeKey(StringPool.GetString(313753938), StringPool.GetString(313753921)));
        SetLanguageItemsFallback(System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(GetLanguageItemsFallback(), (TypeKey item) => item.GetNormalizedName())));
        GetLanguageItemsFallback().Insert(0, new TypeKey(UiTheme.GetVendorName(), StringPool.GetString(313753783)));
        GetMachineMenuItems().Add(new TypeKey(StringPool.GetString(313755577), StringPool.GetString(313755567)));
        GetMachineMenuItems().Add(new TypeKey(StringPool.GetString(313755537), StringPool.GetString(313753892)));
        GetMachineMenuItems().Add(new TypeKey(StringPool.GetString(313756955), StringPool.GetString(313753699)));
        GetMachineMenuItems().Add(new TypeKey(StringPool.GetString(313753673), StringPool.GetString(313753859)));
        GetMachineMenuItems().Add(new TypeKey(StringPool.GetString(313753632), StringPool.GetString(313754092)));
        SetMachineMenuItems(System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(GetMachineMenuItems(), (TypeKey item) => item.GetNormalizedName())));
        GetProfileMenuItems().Add(new TypeKey(StringPool.GetString(313754079), StringPool.GetString(313754069)));
        GetProfileMenuItems().Add(new TypeKey(StringPool.GetString(313753853), StringPool.GetString(313754052)));
        GetProfileMenuItems().Add(new TypeKey(StringPool.GetString(313754037), StringPool.GetString(313754069)));
        GetHelpMenuItems().Add(new TypeKey(StringPool.GetString(313754027), StringPool.GetString(313754017)));
        GetHelpMenuItems().Add(new TypeKey(StringPool.GetString(313754001), StringPool.GetString(313753988)));
        GetHelpMenuItems().Add(new TypeKey(StringPool.GetString(313754229), StringPool.GetString(313754219)));
        GetHelpMenuItems().Add(new TypeKey(StringPool.GetString(313754203), StringPool.GetString(313754193)));
        SetHelpMenuItems(System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(GetHelpMenuItems(), (TypeKey item) => item.GetNormalizedName())));
        GetExtraMenuItems().Add(new TypeKey(StringPool.GetString(313754174), StringPool.GetString(313754164)));
        GetContextMenuItems().Add(new TypeKey(StringPool.GetString(313755577), StringPool.GetString(313755567)));
        GetContextMenuItems().Add(new TypeKey(StringPool.GetString(313756955), StringPool.GetString(313753699)));
        GetContextMenuItems().Add(new TypeKey(StringPool.GetString(313754027), StringPool.GetString(313754017)));
        GetContextMenuItems().Add(new TypeKey(StringPool.GetString(313754001), StringPool.GetString(313753988)));
        GetContextMenuItems().Add(new TypeKey(StringPool.GetString(313754229), StringPool.GetString(313754219)));
        GetContextMenuItems().Add(new TypeKey(StringPool.GetString(313754203), StringPool.GetString(313754193)));
        GetContextMenuItems().Add(new TypeKey(StringPool.GetString(313753673), StringPool.GetString(313753859)));
        SetContextMenuItems(System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(GetContextMenuItems(), (TypeKey item) => item.GetNormalizedName())));
    }

    public static Guid GetAppGuid()
    {
        return StringPool.GetGuid(313754137);
    }

    /// <summary>
    /// On Windows the base is the roaming ApplicationData folder, elsewhere LocalApplicationData.
    /// The format receives the base folder, the upper-cased white label name and the upper-cased
    /// GUID, and the result is passed to EnsureDirectoryExists on every call, including the calls
    /// made through GetSettingsFilePath and GetLogFilePath, which append a subfolder and separator.
    /// </summary>
    public static string GetAppDataFolder()
    {
        Guid appGuid = GetAppGuid();
        string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        if (!PlatformCheck.IsWindows())
        {
            folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        }
        string folder = string.Format(StringPool.GetString(313754348) + FileSystemUtils.GetDirectorySeparator() + StringPool.GetString(313754338) + FileSystemUtils.GetDirectorySeparator(), folderPath, UiTheme.GetWhiteLabel().ToString().ToUpper(), appGuid.ToString(StringPool.GetGuidFormat(313754323)).ToUpper());
        return FileSystemUtils.EnsureDirectoryExists(folder);
    }

    public static string GetSettingsFilePath()
    {
        return GetAppDataFolder() + StringPool.GetString(313754315) + FileSystemUtils.GetDirectorySeparator();
    }

    public static string GetLogFilePath()
    {
        return GetAppDataFolder() + StringPool.GetString(313754303) + FileSystemUtils.GetDirectorySeparator();
    }

    public static string GetEntryDirectory()
    {
        // Throws when there is no entry assembly or Path.GetDirectoryName yields null for its
        // location.
        return Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location) ?? throw new Exception(StringPool.GetString(313754293));
    }

    /// <summary>
    /// The subfolder of the entry directory that ResolveAssembly searches.
    /// </summary>
    public static string CombineWithEntryDirectory()
    {
        return FileSystemUtils.JoinPaths(new string[] { GetEntryDirectory(), StringPool.GetString(313755177) });
    }

    public static void ExitApp()
    {
        // ErrorRaised and the auto-save flush run in both modes. Headless runs then end the
        // process with code 0 and nothing after Environment.Exit runs; windowed runs call
        // ClearHostCache on the main form, if one is set.
        UiTheme.ErrorRaised?.Invoke(GetAppSession().GetStatus());
        AutoSaveService.FlushSave();
        if (Headless)
        {
            WriteHeadlessLine(StringPool.GetString(313754255));
            Environment.Exit(0);
        }
        else
        {
            GetMainForm()?.ClearHostCache();
        }
    }

    public static void CloseAppResources()
    {
        // Runs in this order: main form call, SiApp close, licence session Revoke, then message
        // 1127 to the window target. GetAppSession must already be set, as Initialize does.
        GetMainForm()?.SubscribeEvents();
        SiAppHost.CloseSiApp();
        GetAppSession().Revoke();
        WindowMessenger.SendMessageToTarget(1127);
    }

    /// <summary>
    /// Writes nothing unless Headless.
    /// </summary>
    public static void WriteHeadlessLine(string text)
    {
        if (Headless)
        {
            Console.WriteLine(text);
        }
    }

    /// <summary>
    /// Returns null when not headless; when headless, Console.ReadLine also returns null at end of
    /// input.
    /// </summary>
    public static string ReadHeadlessLine()
    {
        if (Headless)
        {
            return Console.ReadLine();
        }
        return null;
    }

    /// <summary>
    /// Called by the runtime when an assembly fails to load. It looks for a file named by the
    /// simple assembly name plus a StringPool extension in the entry directory's subfolder; version
    /// and culture in the request are ignored. Returning null leaves the load failing as before.
    /// </summary>
    private static Assembly ResolveAssembly(object sender, ResolveEventArgs args)
    {
        string directory = CombineWithEntryDirectory();
        string path = Path.Combine(directory, new AssemblyName(args.Name).Name + StringPool.GetString(313754478));
        if (File.Exists(path))
        {
            return Assembly.LoadFrom(path);
        }
        return null;
    }
}
