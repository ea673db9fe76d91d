using System.Collections.Generic;
using System.Linq;
using MiteZa.fobject;
using MiteZa.objects;

namespace MiteZa.slicer {
    /// <summary>
    /// Description of an exported slice job, written as JSON next to the layer files: job and
    /// machine names, model size and volume, software information and one entry per layer.
    /// </summary>
    public sealed class SliceJob {
        public string Description { get; set; }
        /// <summary>Names of the models and linked copies that were sliced.</summary>
        public List<string> Parts { get; set; }
        public float Volume { get; set; }
        public string VolumeUnit { get; set; }
        public string DimensionUnit { get; set; }
        public float DimensionX { get; set; }
        public float DimensionY { get; set; }
        public float DimensionZ { get; set; }
        public int AmountOfSlices { get; set; }
        public string PreviewImage { get; set; }
        public string PreviewImage2 { get; set; }
        public string SpatialFilter { get; set; }
        public string Machine { get; set; }
        public string SoftwareLicenseId { get; set; }
        public string SoftwarePlatform { get; set; }
        public string SoftwareVersion { get; set; }
        public List<Slice> Slices { get; set; }

        public SliceJob() {
            Parts = new List<string>();
            Slices = new List<Slice>();
        }

        internal SliceJob(List<StlModel> models, List<FLinkedCopy> linkedCopies) : this() {
            Parts.AddRange(models.Select(model => model.Name));
            if (linkedCopies != null) {
                Parts.AddRange(linkedCopies.Select(copy => copy.Name));
            }
        }

        /// <summary>
        /// Writes the per-layer list (the "sliced" file) as indented JSON to path.
        /// </summary>
        public bool SaveSlices(string path) {
            return JsonFile.SaveJson<List<Slice>>(Slices, path, true);
        }
    }

    /// <summary>
    /// One layer of a slice job: its image file, height, position and exposure, and the number of
    /// white (exposed) pixels where the layer knows it.
    /// </summary>
    public sealed class Slice {
        public string FileName { get; set; }
        public float LayerHeightMicron { get; set; }
        public float LayerHeightMm { get; set; }
        public float ExposureTimeMs { get; set; }
        public float ExposureTimeSeconds { get; set; }
        public int LayerNrZeroBased { get; set; }
        public int LayerNrOneBased { get; set; }
        public List<string> CustomLayerParameters { get; set; }
        public List<float> CustomLayerValues { get; set; }
        public float ZLayerPositionMidMm { get; set; }
        public float ZLayerPositionTopMm { get; set; }
        public float ZLayerPositionBotMm { get; set; }
        public int WhitePixelcount { get; set; }
    }
}
