using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using MiteZa.fsettings;

namespace MiteZa.slicer.creationworkshop {
    /// <summary>
    /// The Creation Workshop slice and build profile (the .slicing file of a cws job, root element
    /// SliceBuildConfig, file version 2), filled from the print profile and the machine. Times are
    /// in milliseconds and feed rates in the G-code unit of the profile (mm/min).
    /// </summary>
    [Serializable]
    [XmlRoot("SliceBuildConfig")]
    public sealed class SliceBuildConfig {
        public enum BuildDirection {
            Top_Down,
            Bottom_Up
        }

        [XmlAttribute]
        public int FileVersion { get; set; } = 2;

        /// <summary>Pixels per millimetre, for example 1440 pixels over 68.04 mm gives 21.164.</summary>
        public float DotsPermmX { get; set; }
        public float DotsPermmY { get; set; }
        public int XResolution { get; set; }
        public int YResolution { get; set; }
        /// <summary>Dark time between two layers.</summary>
        public int BlankTime { get; set; }
        public BuildDirection Direction { get; set; } = BuildDirection.Bottom_Up;
        public float LiftDistance { get; set; }
        public bool AntiAliasing { get; set; }
        /// <summary>Samples per pixel edge when AntiAliasing is on, 1 when it is off.</summary>
        public int AntiAliasingValue { get; set; } = 1;
        public float LiftFeedRate { get; set; }
        public float BottomLiftFeedRate { get; set; }
        public float LiftRetractRate { get; set; }
        public bool RenderOutlines { get; set; }
        public float OutlineWidth_Inset { get; set; }
        public float OutlineWidth_Outset { get; set; }
        public bool FlipX { get; set; }
        public bool FlipY { get; set; }
        public string SelectedInk { get; set; } = string.Empty;
        /// <summary>The resin settings: layer height, exposure times and bottom layer count.</summary>
        public InkConfiguration InkConfig { get; set; } = new InkConfiguration();

        public SliceBuildConfig() {
        }

        internal SliceBuildConfig(PrintProfile profile, Machine machine) {
            DotsPermmX = machine.PixelsX / machine.SizeX;
            DotsPermmY = machine.PixelsY / machine.SizeY;
            XResolution = machine.PixelsX;
            YResolution = machine.PixelsY;
            BlankTime = profile.ExposureOffTimeBetweenLayers;
            LiftDistance = profile.ZLiftDistance;
            AntiAliasing = profile.AntiAliasing != MiteZa.fsettings.AntiAliasing.off;
            AntiAliasingValue = PrintProfile.GetSampleCount(profile.AntiAliasing);
            LiftFeedRate = profile.ZLiftSpeed;
            BottomLiftFeedRate = profile.ZLiftSpeedBottom;
            LiftRetractRate = profile.ZLiftSpeedRetract;
            FlipX = machine.FlipX;
            FlipY = machine.FlipY;
            SelectedInk = profile.PName ?? string.Empty;
            InkConfig = new InkConfiguration {
                Name = SelectedInk,
                SliceHeight = profile.GetLayerThicknessMm(),
                LayerTime = profile.ExposureTime,
                FirstLayerTime = profile.ExposureTimeBottom,
                NumberofBottomLayers = profile.ExposureNrOfBottomLayers,
                // The profile's cost is per litre of resin.
                ResinPriceL = profile.Cost
            };
        }

        /// <summary>
        /// Name of the profile file in a job folder: the folder's name with the .slicing extension,
        /// as the zipped job is named after the folder.
        /// </summary>
        public static string GetFileName(string folder) {
            return Path.GetFileName(folder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)) + ".slicing";
        }

        /// <summary>
        /// Writes the profile into the folder (which ends with a separator); false when it cannot
        /// be written.
        /// </summary>
        public bool Save(string folder) {
            return WriteXml(this, Path.Combine(folder, GetFileName(folder)));
        }

        /// <summary>
        /// Indented UTF-8 XML without the xsi/xsd namespace declarations; an existing file is
        /// overwritten.
        /// </summary>
        internal static bool WriteXml<T>(T value, string path) {
            try {
                XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
                namespaces.Add(string.Empty, string.Empty);
                XmlWriterSettings settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
                using (XmlWriter writer = XmlWriter.Create(path, settings)) {
                    new XmlSerializer(typeof(T)).Serialize(writer, value, namespaces);
                }
                return true;
            } catch (Exception) {
                return false;
            }
        }
    }

    /// <summary>
    /// The InkConfig element of the profile: one resin, with times in milliseconds and the price
    /// per litre.
    /// </summary>
    [Serializable]
    public sealed class InkConfiguration {
        public string Name { get; set; } = string.Empty;
        public float SliceHeight { get; set; }
        public int LayerTime { get; set; }
        public int FirstLayerTime { get; set; }
        public int NumberofBottomLayers { get; set; }
        public float ResinPriceL { get; set; }
    }
}
