using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace MiteZa.slicer.creationworkshop {
    /// <summary>
    /// manifest.xml of a Creation Workshop (cws) job: the layer images in print order, the slice
    /// profile file and the G-code file of the job folder.
    /// </summary>
    [Serializable]
    [XmlRoot("manifest")]
    public sealed class manifest {
        [XmlAttribute]
        public int FileVersion { get; set; } = 1;

        [XmlArrayItem("Slice")]
        public List<ManifestEntry> Slices { get; set; } = new List<ManifestEntry>();

        public ManifestEntry SliceProfile { get; set; } = new ManifestEntry();

        public ManifestEntry GCode { get; set; } = new ManifestEntry();

        public manifest() {
        }

        /// <summary>
        /// One entry per slice of the job, by its file name. The G-code file is the one the job
        /// writes next to the slices.
        /// </summary>
        public manifest(SliceJob job) {
            Slices = job.Slices.Select(slice => new ManifestEntry(slice.FileName)).ToList();
            GCode = new ManifestEntry(StringPool.GetString(313730588));
        }

        /// <summary>
        /// Writes manifest.xml into the folder (which ends with a separator), naming the profile
        /// file SliceBuildConfig.Save writes there; false when it cannot be written.
        /// </summary>
        public bool Save(string folder) {
            SliceProfile = new ManifestEntry(SliceBuildConfig.GetFileName(folder));
            return SliceBuildConfig.WriteXml(this, Path.Combine(folder, "manifest.xml"));
        }
    }

    /// <summary>
    /// A file of the job, by name.
    /// </summary>
    [Serializable]
    public sealed class ManifestEntry {
        [XmlElement("name")]
        public string Name { get; set; }

        public ManifestEntry() {
        }

        public ManifestEntry(string name) {
            Name = name;
        }
    }
}
