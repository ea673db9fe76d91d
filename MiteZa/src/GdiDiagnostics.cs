using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
///     Debug helper that reports how many GDI and USER objects the current process holds.
///     GDI de-allocation problems cause no run-time exceptions, so the counts are the way to spot them.
/// </summary>
public static class GdiDiagnostics
{
    #region CODE FOR CHECKING ALL GDI OBJECTS HANDLE ALLOCATION
    /// <summary>
    ///     This function retrieves the count of currently active handles of GDI (Graphics device interface) or USER objects.
    /// </summary>
    [DllImport("User32", EntryPoint = "GetGuiResources")]
    public static extern int GetGuiResources(global::System.IntPtr processHandle, int flags);

    /// <summary>
    ///     This function enumerates all the GDI objects of the given type.
    /// </summary>
    [DllImport("gdi32.dll", EntryPoint = "EnumObjects")]
    private static extern int EnumObjects(IntPtr hdc, int objectType, EnumObjectsCallback callback, IntPtr lParam);

    /// <summary>
    ///     This function retrieves a handle identifying the display device context (DC) for the client area of a specified window or for the entire screen.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "GetDC", SetLastError = true)]
    private static extern IntPtr GetDC(IntPtr windowHandle);

    /// <summary>
    /// The enumeration loop goes over every GdiObjectType value and never reads this field.
    /// </summary>
    public static GdiObjectType DefaultMode = GdiObjectType.Pen;
    /// <summary>
    /// Shared static counter that CountObjectCallback increments; it is reset before each object
    /// type is enumerated.
    /// </summary>
    public static int ObjectCount = 0;

    private delegate int EnumObjectsCallback(IntPtr p0, IntPtr p1);

    /// <summary>
    /// Keeps the delegate in a static field so the garbage collector cannot free it while native
    /// code still holds the callback pointer.
    /// </summary>
    private static class CallbackCache
    {
        public static EnumObjectsCallback CachedCallback;
    }

    public static void DumpGdiObjects(IntPtr windowHandle)
    {
        // Logging and enumeration run only under a debugger, so release runs pay nothing.
        if (!Debugger.IsAttached)
        {
            return;
        }

        IntPtr hdc;

        // Flag 0 asks for the GDI object count of the process.
        int gdiCount = GetGuiResources(Process.GetCurrentProcess().Handle,
            0); //Get the count of GDI objects currently loaded by this process
        // Flag 1 asks for the USER object count of the process.
        int userCount = GetGuiResources(Process.GetCurrentProcess().Handle,
            1); //Get the count of USER objects currently loaded by this process

        hdc = GetDC(windowHandle);

        // Built once and then reused, so every call passes native code the same rooted delegate.
        EnumObjectsCallback callback = CallbackCache.CachedCallback ??
                                       (CallbackCache.CachedCallback = new EnumObjectsCallback(CountObjectCallback));

        Logger.Log(StringLookup.Get(1511843476) + gdiCount.ToString());
        Logger.Log(StringLookup.Get(1511843460) + userCount.ToString());

        foreach (GdiObjectType objectType in Enum.GetValues(typeof(GdiObjectType)))
        {
            // Reset before each type so each count covers only that type; the value is not logged
            // after EnumObjects returns.
            ObjectCount = 0;
            //fills "ObjectCount" with the number of GDI objects currently under the selected type
            EnumObjects(hdc, (int)objectType, callback, IntPtr.Zero);
        }
    }

    /// <summary>
    /// Called once per object found; returning 1, a nonzero value, tells EnumObjects to keep
    /// enumerating.
    /// </summary>
    public static int CountObjectCallback(IntPtr objectHandle, IntPtr data)
    {
        //Count them
        ObjectCount++;
        return 1;
    }
    #endregion
}
