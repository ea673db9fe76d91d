/*
 * Reports whether the process runs on Windows, Linux or macOS through
 * RuntimeInformation.IsOSPlatform.
 */
using System.Runtime.InteropServices;

internal static class PlatformCheck
{
    public static bool IsWindows() {
        return RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
    }
    public static bool IsLinux() {
        return RuntimeInformation.IsOSPlatform(OSPlatform.Linux);
    }
    public static bool IsMacOS() {
        return RuntimeInformation.IsOSPlatform(OSPlatform.OSX);
    }
}
