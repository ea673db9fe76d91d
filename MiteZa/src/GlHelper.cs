using System.Collections.Generic;

internal sealed class GlHelper
{
    public static float CurrentTime = 0.0f; //internal save/reload members
    public static float ElapsedTime = 0.0f; //internal save/reload members
    public static readonly object SyncLock = new object();//concurrency handler

    /// <summary>
    /// Stores the current values taken from the print session
    /// </summary>
    public static void RefreshTimers()
    {
        CurrentTime = PrintSession.GetNonCriticalCosine();
        ElapsedTime = PrintSession.GetCriticalCosine();
    }
    /// <summary>
    /// Add a pick object to the 3d Gui collection
    /// </summary>
    public static void Enqueue(IResettable a)
    {
        if (a == null) return;
        if (AppBootstrap.Headless) return;
        if (AppBootstrap.GetMainForm() == null) return;
        if (AppBootstrap.GetMainForm().Scene == null) return;
        if (AppBootstrap.GetMainForm().Scene.disposeQueue == null) return;
        // Adding under SyncLock serialises writers; readers of PickItems must take the same lock
        // to benefit from it.
        lock (SyncLock) AppBootstrap.GetMainForm().Scene.disposeQueue.Add(a);
    }

    /// <summary>
    /// Add one or more pick objects to the 3d Gui collection
    /// </summary>
    public static void EnqueueAll(IEnumerable<IResettable> a)
    {
        foreach (var d in a) Enqueue(d);
    }

    /// <summary>
    /// enable multisampling
    /// </summary>
    public static void EnableMultisample()
    {
        // Skipped on cross-platform builds, where the Multisample capability is not toggled here.
        if (AppBootstrap.IsCrossPlatform) return;
        AppBootstrap.GetDeviceService().GlEnable(EnableCap.Multisample);
    }

    /// <summary>
    /// disable multisampling
    /// </summary>
    public static void DisableMultisample()
    {
        if (AppBootstrap.IsCrossPlatform) return;
        AppBootstrap.GetDeviceService().GlDisable(EnableCap.Multisample);
    }

    /// <summary>
    /// check FBO status
    /// </summary>
    /// <param name="a"></param>
    /// <param name="d"></param>
    /// <returns>false if fbo gives Frame Buffer Complete, otherwise true with the status in d</returns>
    public static bool CheckFramebuffer(int a, out string d)
    {
        // check FBO status
        AppBootstrap.GetDeviceService().GlBindFramebuffer(FramebufferTarget.Framebuffer, a);
        FramebufferErrorCode o = AppBootstrap.GetDeviceService().GlCheckFramebufferStatus(FramebufferTarget.Framebuffer);
        if (o != FramebufferErrorCode.FramebufferComplete)
        {
            d = o.ToString();
            return true;
        }
        d = string.Empty;
        return false;
    }

    /// <summary>
    /// check the gl error state
    /// </summary>
    /// <param name="a"></param>
    /// <returns>
    /// false if there is no error, otherwise true with the error in a
    /// </returns>
    public static bool GetError(out string a)
    {
        // Reads only one error flag per call; call it in a loop to drain every queued error.
        ErrorCode ef = AppBootstrap.GetDeviceService().GlGetError();
        if (ef == ErrorCode.NoError) { a = string.Empty; return false; }
        a = ef.ToString();
        return true;
    }
}
