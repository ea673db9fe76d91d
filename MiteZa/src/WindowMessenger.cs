/*
 * Sends a bare Win32 message to another window, found by the class and window names stored in the
 * app settings.
 */
using System;
using System.Runtime.InteropServices;

sealed class WindowMessenger
{
  [DllImport("user32.dll", EntryPoint = "FindWindow")]
  private static extern int FindWindow(string className, string windowName);

  [DllImport("user32.dll", EntryPoint = "SendMessage")]
  private static extern int SendMessage(nint windowHandle, int message, nint wParam, nint lParam);

  public static void SendMessageToTarget(int message)
  {
    // Returns silently unless the settings exist and both names are non-empty.
    if (PrintSession.GetAppSettings() == null)
    {
      return;
    }
    if (string.IsNullOrEmpty(PrintSession.GetAppSettings().lpWindowName))
    {
      return;
    }
    if (string.IsNullOrEmpty(PrintSession.GetAppSettings().lpClassName))
    {
      return;
    }
    try
    {
      nint windowHandle = FindWindow(PrintSession.GetAppSettings().lpClassName, PrintSession.GetAppSettings().lpWindowName);
      // FindWindow returns zero when no window matches, and then nothing is sent.
      if (windowHandle != IntPtr.Zero)
      {
        SendMessage(windowHandle, message, IntPtr.Zero, IntPtr.Zero);
      }
    }
    catch (Exception ex)
    {
      // Failures go to the debug log and are not rethrown.
      string errorMessage = ex.Message;
      DebugDraw.LogDebugOutput(errorMessage);
    }
  }
}
