/*
 * Sets up and tears down a SiApp library connection for a given window. InitializeSiApp
 * initializes the library, fills open data for the window with hints and opens a connection,
 * keeping the handles in public static fields. It returns false at the first failed step.
 * CloseSiApp closes the open handle and terminates the library, but only when a handle was opened.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using MiteZa.fcode.ui;

internal static class SiAppHost
{
    public static SiApp.SiReturnCode siAppState;

    public static bool InitializeSiApp(IntPtr windowHandle)
    {
        // Stored first, so the field holds the given window even if a later step fails.
        SiAppHost.windowHandle = windowHandle;

        // Initialize the library
        siAppState = SiApp.SiInitialize();
        // If initialization fails, nothing is opened and openHandle stays as it was.
        if (siAppState != SiApp.SiReturnCode.SI_RC_OK)
        {
            return false;
        }
        Prt(StringPool.GetString(313754469), siAppState.ToString());

        // Set open options for the window.
        SiApp.SiOpenWinData openData = new SiApp.SiOpenWinData();
        SiApp.SiOpenWinInitEx(openData, SiAppHost.windowHandle);
        // A zero handle in the filled open data is treated as a failure and reported.
        if (openData.WindowHandle == IntPtr.Zero)
        {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceText184() + StringPool.GetString(313754448));
            return false;
        }
        Prt(StringPool.GetString(313754427), openData.WindowHandle.ToString() + StringPool.GetString(313754405));

        // Example for adding a boolean option
        SiApp.SiOpenWinAddHintBoolEnum(openData, SiApp.SiWindowHint.SI_WHNT_ENABLE_3RD_SIDE_WIN, 1);

        // Example for adding a string option in a string hint
        SiApp.SiOpenWinAddHintStringEnum(openData, SiApp.SiWindowHint.SI_WHNT_PARENT_WIN_VERSION, StringPool.GetString(313754383));
        SiApp.SiOpenWinAddHintStringEnum(openData, SiApp.SiWindowHint.SI_WHNT_INITIAL_VISIBILITY_STATE, StringPool.GetString(313754368));

        // Open a new window
        openHandle = SiApp.SiOpenEx(UiTheme.GetWhiteLabel().ToString(), -1, IntPtr.Zero, 1, openData);
        // After an error is shown for a zero handle, the method returns false.
        if (openHandle == IntPtr.Zero)
        {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceText184() + StringPool.GetString(313754612));
            return false;
        }
        Prt(StringPool.GetString(313754573), openHandle.ToString() + StringPool.GetString(313754558));

        // openHandle is non-zero here, so this returns true.
        return openHandle != IntPtr.Zero;
    }

    public static void CloseSiApp()
    {
        // Both the close and the library termination are skipped when no handle was opened.
        if (openHandle != IntPtr.Zero)
        {
            // Close it - this might cause the dialog loop to return
            SiApp.SiReturnCode rc = SiApp.SiClose(openHandle);
            Prt(StringPool.GetString(313754536), rc.ToString());

            // Terminate the library
            int lRet = SiApp.SiTerminate();
            Prt(StringPool.GetString(313754522), lRet.ToString());
        }
    }

    public static IntPtr windowHandle = IntPtr.Zero;
    public static IntPtr openHandle = IntPtr.Zero;
    public static Boolean IsInitialized = false;

    static void Prt(String label, String value)
    {
    }
}
