// Stand-in for the Axtra3D Bridge SDK (namespaces Axtra3D.Bridge.SDK, .Profile, .GUI.Avalonia,
// .Services, .AXModules, Axtra3D.Tools2D, Axtra3D.Runtime.Graphics, Axtra3D.BaseNum), the host
// program's SDK that no package registry serves. Only the members MiteZa calls (AppBridge.cs). A plain
// host stand-in that lets the code run: it is not a development platform, profiles are stored in
// memory, there is no host dialog to edit a profile and no host job builder to make .3ax files.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace Axtra3D.Bridge.SDK
{
    /// <summary>Start, stop and profile store of the host.</summary>
    public static class System
    {
        public static bool IsInitialized { get; private set; }

        public static long LicenseId { get; private set; }

        public static void Initialize(global::System.Security.SecureString licenseFile, long licenseId)
        {
            LicenseId = licenseId;
            IsInitialized = true;
        }

        public static void Terminate()
        {
            IsInitialized = false;
        }

        public static bool IsDevelopmentPlatform()
        {
            return false;
        }

        /// <summary>The host's profile store, held in memory for the session.</summary>
        public static class Profiles
        {
            private static readonly object Sync = new object();
            private static readonly List<StoredProfile> MachineStore = new List<StoredProfile>();
            private static readonly List<StoredProfile> MaterialStore = new List<StoredProfile>();
            private static readonly List<StoredProfile> SupportStore = new List<StoredProfile>();

            private sealed class StoredProfile
            {
                public global::System.Guid Id;
                public global::System.Guid MachineId;
                public string Name;
                public byte[] Data;
            }

            public static IEnumerable<Profile.MachineProfileInfo> GetMachineProfiles()
            {
                lock (Sync)
                {
                    return MachineStore.Select(p => new Profile.MachineProfileInfo(p.Id, p.Name)).ToList();
                }
            }

            public static IEnumerable<Profile.MaterialProfileInfo> GetMaterialProfiles(Profile.MachineProfileInfo machine)
            {
                lock (Sync)
                {
                    return MaterialStore.Where(p => p.MachineId == machine.ID).Select(p => new Profile.MaterialProfileInfo(p.Id, p.MachineId, p.Name)).ToList();
                }
            }

            public static IEnumerable<Profile.SupportProfileInfo> GetSupportProfiles(Profile.MachineProfileInfo machine)
            {
                lock (Sync)
                {
                    return SupportStore.Where(p => p.MachineId == machine.ID).Select(p => new Profile.SupportProfileInfo(p.Id, p.MachineId, p.Name)).ToList();
                }
            }

            public static bool GetMachineProfile(Profile.MachineProfileInfo info, Stream target)
            {
                return CopyOut(MachineStore, info.ID, target);
            }

            public static bool GetMaterialProfile(Profile.MaterialProfileInfo info, Stream target)
            {
                return CopyOut(MaterialStore, info.ID, target);
            }

            public static bool GetSupportProfile(Profile.SupportProfileInfo info, Stream target)
            {
                return CopyOut(SupportStore, info.ID, target);
            }

            /// <summary>Stores a material (print) profile written as XML; its PId and PMachineId identify it.</summary>
            public static void StoreMaterialProfile(Stream source)
            {
                Store(MaterialStore, source, new[] { "PId" }, new[] { "PMachineId" }, new[] { "PName", "Name" });
            }

            /// <summary>Stores a support profile written as XML; its id and machine id identify it.</summary>
            public static void StoreSupportProfile(Stream source)
            {
                Store(SupportStore, source, new[] { "SId", "ProfileId" }, new[] { "SMachineId" }, new[] { "SName", "Name" });
            }

            public static void DeleteMaterialProfile(global::System.Guid id, global::System.Guid machineId)
            {
                lock (Sync)
                {
                    MaterialStore.RemoveAll(p => p.Id == id && p.MachineId == machineId);
                }
            }

            public static void DeleteSupportProfile(global::System.Guid id, global::System.Guid machineId)
            {
                lock (Sync)
                {
                    SupportStore.RemoveAll(p => p.Id == id && p.MachineId == machineId);
                }
            }

            /// <summary>The host has no profile editor here: the dialog counts as cancelled.</summary>
            public static bool ShowEditMaterialProfileDialog(global::System.Guid id, global::System.Guid machineId, Stream target)
            {
                return false;
            }

            private static bool CopyOut(List<StoredProfile> store, global::System.Guid id, Stream target)
            {
                byte[] data;
                lock (Sync)
                {
                    data = store.FirstOrDefault(p => p.Id == id)?.Data;
                }
                if (data == null)
                {
                    return false;
                }
                target.Write(data, 0, data.Length);
                return true;
            }

            private static void Store(List<StoredProfile> store, Stream source, string[] idNames, string[] machineIdNames, string[] nameNames)
            {
                MemoryStream copy = new MemoryStream();
                source.CopyTo(copy);
                byte[] data = copy.ToArray();
                XElement root = XDocument.Load(new MemoryStream(data)).Root;
                StoredProfile profile = new StoredProfile
                {
                    Id = ReadGuid(root, idNames),
                    MachineId = ReadGuid(root, machineIdNames),
                    Name = ReadText(root, nameNames),
                    Data = data,
                };
                lock (Sync)
                {
                    store.RemoveAll(p => p.Id == profile.Id && p.MachineId == profile.MachineId);
                    store.Add(profile);
                }
            }

            private static string ReadText(XElement root, string[] names)
            {
                foreach (string name in names)
                {
                    XElement element = root?.Elements().FirstOrDefault(e => e.Name.LocalName == name);
                    if (element != null)
                    {
                        return element.Value;
                    }
                    XAttribute attribute = root?.Attributes().FirstOrDefault(a => a.Name.LocalName == name);
                    if (attribute != null)
                    {
                        return attribute.Value;
                    }
                }
                return null;
            }

            private static global::System.Guid ReadGuid(XElement root, string[] names)
            {
                return global::System.Guid.TryParse(ReadText(root, names), out global::System.Guid id) ? id : global::System.Guid.Empty;
            }
        }
    }

    public class BuildEndedEventArgs : global::System.EventArgs
    {
        public BuildEndedEventArgs(bool completed, string message = null)
        {
            Completed = completed;
            Message = message;
        }

        public bool Completed { get; }

        public string Message { get; }
    }

    /// <summary>Receives progress (0..100) and the end of a job build.</summary>
    public class BuildFileProgressReporter
    {
        public event global::System.EventHandler<double> ProgressChanged;

        public event global::System.EventHandler<BuildEndedEventArgs> BuildEnd;

        public string CurrentAction { get; set; }

        public void Report(double progress, string action = null)
        {
            if (action != null)
            {
                CurrentAction = action;
            }
            ProgressChanged?.Invoke(this, progress);
        }

        public void End(bool completed, string message = null)
        {
            BuildEnd?.Invoke(this, new BuildEndedEventArgs(completed, message));
        }
    }

    /// <summary>A host job file (.3ax) for a platform.</summary>
    public class Ax3DJobFile
    {
        public Ax3DJobFile(string filePath, string platform)
        {
            FilePath = filePath;
            Platform = platform;
        }

        public string FilePath { get; }

        public string Platform { get; }

        /// <summary>No host job builder is present: the build ends at once, not completed.</summary>
        public void Build(BuildFileProgressReporter reporter, CancellationToken cancellationToken)
        {
            reporter?.End(false, "no host job builder");
        }
    }
}

namespace Axtra3D.Bridge.SDK.Profile
{
    public class MachineProfileInfo
    {
        public MachineProfileInfo(global::System.Guid id, string name)
        {
            ID = id;
            Name = name;
        }

        public global::System.Guid ID { get; }

        public string Name { get; }
    }

    public class MaterialProfileInfo
    {
        public MaterialProfileInfo(global::System.Guid id, global::System.Guid machineId, string name)
        {
            ID = id;
            MachineID = machineId;
            Name = name;
        }

        public global::System.Guid ID { get; }

        public global::System.Guid MachineID { get; }

        public string Name { get; }
    }

    public class SupportProfileInfo
    {
        public SupportProfileInfo(global::System.Guid id, global::System.Guid machineId, string name)
        {
            ID = id;
            MachineID = machineId;
            Name = name;
        }

        public global::System.Guid ID { get; }

        public global::System.Guid MachineID { get; }

        public string Name { get; }
    }
}

namespace Axtra3D.Bridge.SDK.GUI.Avalonia
{
    /// <summary>The host's embedded model view; the stand-in is an empty control.</summary>
    public class AxtraControl : global::System.Windows.Forms.UserControl
    {
    }
}

namespace Axtra3D.Bridge.SDK.Services { public static class NamespaceMarker { } }

namespace Axtra3D.Bridge.SDK.AXModules { public static class NamespaceMarker { } }

namespace Axtra3D.Tools2D { public static class NamespaceMarker { } }

namespace Axtra3D.Runtime.Graphics { public static class NamespaceMarker { } }

namespace Axtra3D.BaseNum { public static class NamespaceMarker { } }
