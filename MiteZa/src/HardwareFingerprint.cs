/*
 * Builds a per-machine identifier by joining hardware readings with semicolons and hashing the
 * result, and also offers small helpers for the machine name, the OS version and an MD5 digest.
 * GetMachineFingerprint picks the readings by OS. On Windows it queries WMI through
 * System.Management. On Linux and macOS it reads a sysfs file or runs shell commands through
 * ExecuteCommand, which wraps the text for /bin/bash -c and hands it to RunProcess. The Linux disk
 * lookup parses lsblk JSON into the nested BlockDeviceList and BlockDevice classes and walks them
 * with FindOsDevice and IsOsDevice. No state is kept between calls, so each call reads the
 * hardware again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

/// <summary>
/// Eindeutige ID für Windows-, Linux- und macOS-Rechner
/// Rückgabe string
/// </summary>
internal sealed class HardwareFingerprint
{
    /// <summary>
    /// Joins the OS-specific readings with ';' and returns the Base64 form of their SHA-256 hash,
    /// which is 32 bytes and so always 44 characters; an undetected OS returns an empty string
    /// without hashing. A reading that comes back null concatenates as empty, so the separators
    /// stay in place.
    /// </summary>
    public static string GetMachineFingerprint()
    {
        string uniqueId = string.Empty;

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))

        {
            // Windows input is the volume serials, then the Win32_BaseBoard serials, then the disk
            // serial; reordering these parts would change every fingerprint already produced.
            uniqueId = GetBaseBoardId() +
                              ";" + GetProcessorId() +
                              ";" + GetSystemSerial();
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            // Linux skips GetBaseBoardId, whose Linux branch returns only an empty string.
            uniqueId = GetProcessorId() +
                          ";" + GetSystemSerial();
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            // macOS uses the IOPlatformUUID from ioreg, because GetProcessorId and GetBaseBoardId
            // return empty strings on this platform.
            uniqueId = GetPlatformUuid() +
                              ";" + GetSystemSerial();

        }
        else
        {
            return string.Empty;
        }

        var bytes = Encoding.UTF8.GetBytes(uniqueId);
        using var hasher = SHA256.Create();
        return Convert.ToBase64String(hasher.ComputeHash(bytes));
    }
    /// <summary>
    /// Hashwerte erstellen
    /// </summary>
    public static string ComputeMd5Base64(string text)
    {
        byte[] hash;
        using (var md5 = MD5.Create())
        {
            // ASCII encoding turns each non-ASCII character into '?', so texts that differ only in
            // such characters hash the same; the 16-byte digest always gives 24 Base64 characters.
            var bytes = Encoding.ASCII.GetBytes(text);
            hash = md5.ComputeHash(bytes);
        }
        return Convert.ToBase64String(hash);
    }
    /// <summary>
    /// Lokalen Rechnernamen abrufen 
    /// </summary>
    /// <returns>Rechnername </returns>
    public static string GetMachineName()
    {
        return Environment.MachineName;
    }
    /// <summary>
    /// OS-Version abrufen
    /// </summary>
    /// <returns>OS-Version </returns>
    public static string GetOsVersion()
    {
        return Environment.OSVersion.VersionString;
    }
    /// <summary>
    /// Seriennummer eines physischen Disks mit Betriebssystem abrufen. Linux, Windows und macOS
    /// </summary>
    /// <returns>Serial Number</returns>
    public static string? GetSystemSerial()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            try
            {
                // Bestimmung des physischen Ziellaufwerkes anhand des aktuellen Systemlaufwerks
                string? windir = Environment.GetFolderPath(Environment.SpecialFolder.System);

                // A missing or one-character system path gives null before any WMI query runs.
                if (string.IsNullOrEmpty(windir))
                {
                    return null;
                }
                if (windir.Length < 2)
                {
                    return null;
                }


                // The first two characters of the system folder path are the drive part, for
                // example "C:" from C:\Windows\system32.
                var windriveletter = windir.Substring(0, 2);

                var oquery = new System.Management.ObjectQuery(string.Format("SELECT {0} FROM Win32_DiskDrive", windriveletter));

                using var mosearch = new System.Management.ManagementObjectSearcher(oquery);
                // Walks each disk drive to its related objects and then to their related objects,
                // and returns the first SerialNumber that is a string; the class names for both
                // hops come from StringPool.
                foreach (var mo in mosearch.Get().OfType<System.Management.ManagementObject>())
                {
                    foreach (var mbo in mo.GetRelated(StringPool.GetString(313575822)).OfType<System.Management.ManagementObject>())
                    {
                        foreach (var mbr in mbo.GetRelated(StringPool.GetString(313576052)).OfType<System.Management.ManagementObject>())
                        {
                            var sntmp = mbr["SerialNumber"] as string;
                            if (sntmp != null)
                            {
                                return sntmp;
                            }
                        }
                    }
                }
            }
            catch { }

            // WMI errors are swallowed above, so Windows yields null both when no serial is found
            // and when a query throws.
            return null;
        }

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            // lsblk -J prints the block-device tree as JSON; case-insensitive matching lets
            // lowercase keys such as blockdevices and children bind to the PascalCase properties.
            var cmdrccl = ExecuteCommand("lsblk -J -o NAME,MOUNTPOINTS");

            var s_options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

            var cmdrclackms = JsonSerializer.Deserialize<BlockDeviceList>(cmdrccl, s_options);

            var ssd_os_target = FindOsDevice(cmdrclackms);

            if (ssd_os_target == null)
            {
                return null;
            }
            // The name goes into a shell command line, so any name with characters other than
            // letters, digits, '-' and '_' is refused with null; "nvme0n1" passes and "sda;x" does
            // not.
            if ((ssd_os_target.Name ?? string.Empty).Any(c => !char.IsLetterOrDigit(c) && c != '-' && c != '_'))
            {
                return null;
            }
            var cmdok2 = ExecuteCommand("udevadm info --query=all --name=/dev/" + ssd_os_target.Name + "|grep ID_SERIAL=");

            if (cmdok2 == null)
            {
                return null;
            }
            // grep leaves a line such as "E: ID_SERIAL=Disk_123", and splitting on '=' and taking
            // the second part gives "Disk_123"; a line without '=' gives null, and a serial that
            // itself contains '=' is cut at that character.
            var snparts = cmdok2.Split('=');

            if (snparts.Length < 2)
            {
                return null;
            }

            return snparts[1];
        }

        if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            string? serial = string.Empty;
            try
            {

                // awk splits on double quotes and prints the next-to-last field, which is the
                // quoted value on the IOPlatformSerialNumber line; if the call throws, serial
                // stays empty rather than null.
                serial = ExecuteCommand("ioreg -c IOPlatformExpertDevice -d 2 | awk -F\\\" '/IOPlatformSerialNumber/{print $(NF-1)}'");

            }
            catch { }

            return serial;
        }

        // Any other OS gets this fixed text instead of null.
        return "Unknown - TestHW-2035";

    }
    /// <summary>
    /// Serial-Number Mainboard
    /// Linux:Datei einlesen
    /// </summary>
    public static string? GetProcessorId()
    {
        // The Windows branch collects the SerialNumber of each Win32_BaseBoard object, then sorts
        // the values so the result does not depend on WMI enumeration order.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            List<string> machineGuids = new List<string>();
            const string query = "select SerialNumber from Win32_BaseBoard ";
            var search = "SerialNumber";

            try
            {
                using var searcher = new System.Management.ManagementObjectSearcher(query);
                using var queryCollection = searcher.Get();
                foreach (var mo in queryCollection)
                {
                    // Each ManagementObject is disposed as soon as its value has been read.
                    using (mo)
                    {
                        var guidtmp = mo[search] as string;
                        if (guidtmp != null)
                        {
                            machineGuids.Add(guidtmp);
                        }
                    }
                }
            }
            catch { }

            machineGuids.Sort();

            // No values, including after a swallowed WMI error, returns null; boards "B" and "A"
            // give "A;B".
            return (machineGuids.Count > 0) ? string.Join(";", machineGuids.ToArray()) : null;
        }

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            string idpath = "/sys/class/dmi/id/board_serial";
            try
            {
                // Linux reads the DMI board serial and trims whitespace; if the file cannot be
                // opened or read, the empty string below is returned instead.
                using (StreamReader sr = File.OpenText(idpath))
                {
                    return sr.ReadToEnd().Trim();
                }
            }
            catch
            {
            }

            return string.Empty;

        }

        if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            return string.Empty;
        }
        return "Unknown - TestHW-2180";
    }
    /// <summary>
    /// On Windows returns the sorted, ';'-joined VolumeSerialNumber of every Win32_LogicalDisk, or
    /// null when there are none or the query throws; Linux and macOS give an empty string and other
    /// platforms a fixed text.
    /// </summary>
    public static string? GetBaseBoardId()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            List<string> machineGuids = new List<string>();
            const string query = "SELECT VolumeSerialNumber FROM Win32_LogicalDisk";
            var search = "VolumeSerialNumber";

            try
            {
                using var searcher = new System.Management.ManagementObjectSearcher(query);
                using var queryCollection = searcher.Get();

                foreach (var mo in queryCollection)
                {
                    using (mo)
                    {
                        var guidtmp = mo[search] as string;
                        if (guidtmp != null)
                        {
                            machineGuids.Add(guidtmp);
                        }
                    }
                }
            }
            catch { }

            machineGuids.Sort();

            return (machineGuids.Count > 0) ? string.Join(";", machineGuids.ToArray()) : null;
        }
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            return string.Empty;
        }
        if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            return string.Empty;
        }
        return "Unknown - TestHW-2180";
    }

    /// <summary>
    /// Only macOS yields a value: the IOPlatformUUID line split on double quotes, whose fourth
    /// field is the UUID text.
    /// </summary>
    public static string GetPlatformUuid()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            return string.Empty;
        }

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            return string.Empty;
        }

        if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            return ExecuteCommand("ioreg -rd1 -c IOPlatformExpertDevice | awk -F'\"' '/IOPlatformUUID/{print $4}'");
        }
        return string.Empty;
    }
    /// <summary>
    /// Runs a command line through /bin/bash -c and returns its standard output with surrounding
    /// whitespace trimmed. Double quotes in cmd are escaped so the command stays one quoted
    /// argument; for example a"b becomes -c "a\"b".
    /// </summary>
    public static string ExecuteCommand(string cmd)
    {
        string bash = "/bin/bash";
        string argument = "-c \"" + cmd.Replace("\"", "\\\"")+"\"";

        return RunProcess(bash, argument).Trim('\r').Trim('\n').TrimEnd().TrimStart();
    }

    /// <summary>
    /// Starts the process with standard output redirected and no window, waits for it to exit and
    /// then reads all output; when Process.Start returns null, the result is null.
    /// </summary>
    protected static string? RunProcess(string fileName, string arguments)
    {
        var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
        {
            FileName = fileName,
            Arguments = arguments,
            RedirectStandardOutput = true,
            UseShellExecute = false,
                CreateNoWindow = true,
            });
        using (process)
        {
            if (process != null)
            {
                process.WaitForExit();
            }
            var result = process?.StandardOutput.ReadToEnd();
            

            return result;
        }
    }

    /// <summary>
    /// Returns the first top-level device whose tree contains the root mount, so a partition
    /// mounted at / leads back to its parent disk, for example sda for sda2.
    /// </summary>
    static BlockDevice? FindOsDevice(BlockDeviceList devices)
    {
        return devices.BlockDevices.FirstOrDefault(d => IsOsDevice(d));
    }

    /// <summary>
    /// Depth-first check: true if this device or any descendant is mounted at "/", false for a leaf
    /// with any other mount point; the null test covers JSON that sets children to null.
    /// </summary>
    static bool IsOsDevice(BlockDevice device)
    {
        if (device.MountPoint == "/")
            return true;

        if (device.Children is null || device.Children.Count == 0)
            return false;
        return device.Children.Any(d => IsOsDevice(d));
    }


    /// <summary>
    /// Top-level shape of the lsblk JSON; when the key is absent, the list stays empty and
    /// FindOsDevice finds nothing.
    /// </summary>
    internal sealed class BlockDeviceList
    {
        public List<BlockDevice> BlockDevices { get; set; } = new();
    }

    /// <summary>
    /// One node of the lsblk tree; Children holds partitions and other devices nested under a disk.
    /// </summary>
    internal sealed class BlockDevice
    {
        public string Name { get; set; } = string.Empty;
        public string MountPoint { get; set; } = string.Empty;
        public List<BlockDevice> Children { get; set; } = new();
    }
}
