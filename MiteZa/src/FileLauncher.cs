using System.Diagnostics;
using System.IO;

internal sealed class FileLauncher
{
    public static void LaunchFile(string filename, string args)
    {
        // A null or empty filename does nothing and throws no exception.
        if (string.IsNullOrEmpty(filename))
            return;
        // Shell execute lets a document open in its associated program as well as an executable
        // run directly.
        ProcessStartInfo psi = new ProcessStartInfo()
        {
            UseShellExecute = true,
            FileName = filename,
        };
        if (!string.IsNullOrEmpty(args))
            psi.Arguments = args;
        try
        {
            Process.Start(psi);
        }
        // Mono's shell execute runs the file itself, so a document or a web address is refused; the
        // desktop's opener opens it in its associated program as Windows does.
        catch (System.ComponentModel.Win32Exception) when (System.Type.GetType("Mono.Runtime") != null && (File.Exists(filename) || Uri.IsWellFormedUriString(filename, UriKind.Absolute)))
        {
            Process.Start(new ProcessStartInfo("xdg-open", "\"" + filename + "\"") { UseShellExecute = false });
        }
    }
    public static void LaunchExistingFile(string filename, string args, bool waitForExit)
    {
        // Nothing is launched when the file does not exist.
        if (!System.IO.File.Exists(filename))
            return;
        ProcessStartInfo psi = new ProcessStartInfo()
        {
            FileName = filename,
            UseShellExecute = waitForExit,
        };
        if (!string.IsNullOrEmpty(args))
            psi.Arguments = args;

        Process.Start(psi);
    }
}
