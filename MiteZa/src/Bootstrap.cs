using System;
using System.Windows.Forms;
using MiteZa;

public static class Bootstrap
{
    [STAThread]
    public static void Main(string[] args)
    {
        RunApplication(args);
    }

    /// <summary>
    /// Order matters. The exception mode, DPI mode and text-rendering default must be set before
    /// any window is created, or WinForms throws.
    /// </summary>
    public static void RunApplication(string[] args)
    {
        Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
        Application.ThreadException +=
            new System.Threading.ThreadExceptionEventHandler(CrashReporter.OnThreadException);
        AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CrashReporter.OnUnhandledException);
        ServiceFactory serviceFactory = new ServiceFactory();
        IServiceFactory factory = new ServiceFactoryImpl();
        // OpenTK 2.0.0 comes without its GL control, so the view has no GL context: the GL calls go to
        // the stand-in renderer (GlStandIn.cs) instead of GlWrapper.
        GlApi glApi = new GlStandIn();
        LicenseService licenseService = new GeometryBoundsBuilder();
        ActionLog actionLog = new DialogService();
        // net48 has no SetHighDpiMode; a process without a DPI manifest entry is DPI-unaware already.
        Application.EnableVisualStyles();
        // net48 has no SetDefaultFont, so the controls keep the framework default font.
        Application.SetCompatibleTextRenderingDefault(false);
        AppBootstrap.SetCrossPlatformMode(false);
        AppBootstrap.Initialize(serviceFactory, factory, new IconConverter(), new KeyMapper(), actionLog, glApi, licenseService, default(WhiteLabel?));
        // Command-line input is handled after services are initialised but before the main form
        // exists.
        // A first argument that names a console command is a console start, the same test
        // CommandConsole.EnqueueCommands uses to split the command line.
        AppBootstrap.Headless = args.Length != 0 && ToolbarCommands.FindCommandByName(args[0]) != null;
        if (AppBootstrap.Headless)
        {
            AppBootstrap.StartFromCommandLine(args);
            return;
        }
        FileImportExport.HandleCommandLine(args);
        IEditorHost editorHost = AppBootstrap.ResourceProvider.GetCache();
        AppBootstrap.SetMainForm(new MainPresenter(editorHost));
        // Throws InvalidCastException if the cached host is not a MainForm.
        Application.Run((MainForm)editorHost);
    }
}
