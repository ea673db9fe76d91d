/*
 * Export option sets for PLY, SLC and STL output, each a serializable FSubSettings subclass whose
 * properties simply read and write a private backing field. Field initializers supply the values a
 * new instance starts with. Every property except STL IncludeAttachedObjects carries an
 * inspectable attribute tagged with a label key, the Standard setting level and the matching
 * FFileTypeEnum value. No setter validates or transforms its value, so ranges given in attributes
 * are not enforced by the properties themselves.
 */
using MiteZa.fsettings;
using MiteZa.fsettings.v2;
using System;
using System.Text;

namespace MiteZa.fui.io2
{
    /// <summary>
    /// PLY output has a single option, binary or ASCII, starting as binary.
    /// </summary>
    [Serializable]
    public sealed class FExportPlySettings : FSubSettings
    {
        /// <summary>
        /// True selects binary output; the toggle attribute is given two label keys, one per state.
        /// </summary>
        private bool BinaryField = true;

        [FToggleInspectable("BinaryStlDefault", "Ascii", null, FSettingTypeLevelEnum.Standard, FFileTypeEnum.Ply)]
        public bool Binary
        {
            get
            {
                return BinaryField;
            }

            set
            {
                BinaryField = value;
            }
        }
    }
    /// <summary>
    /// SLC export options cover layer thickness, horizontal size compensation, curve reduction with
    /// its allowed deviation, intersection removal, splitting parts and supports into separate
    /// files, line endings and placing the first layer at Z 0.
    /// </summary>
    [Serializable]
    public sealed class FExportSlcSettings : FSubSettings
    {
        /// <summary>
        /// Starts at 0.05 mm. The attribute's numeric arguments are float values widened to double;
        /// for example, 0.0010000000474974513 is 0.001f, so they compare exactly with the float
        /// property.
        /// </summary>
        private float LayerThicknessField = 0.05f;

        /// <summary>
        /// Starts at 0 mm; its attribute range runs from -10 to 10 mm, so negative values are
        /// allowed.
        /// </summary>
        private float HorizontalSizeCompensationField;

        private bool ReduceCurvesField = true;

        /// <summary>
        /// Paired with ReduceCurves and starting at 0.005 mm; its attribute sets Indented = true,
        /// the only indented entry in these classes.
        /// </summary>
        private float ReduceCurvesAllowedErrorField = 0.005f;

        private bool RemoveIntersectionsField = true;

        private bool SeperateFilesField;

        private bool SeperateSupportFilesField;

        /// <summary>
        /// Starts as ".slc", the same text as the default given in its FTextInspectable attribute.
        /// </summary>
        private string SeperateSupportFilesSuffixField = ".slc";

        /// <summary>
        /// No initializer, so it starts at the enum's zero value.
        /// </summary>
        private FEndOfLineChar EndOfLineCharField;

        private bool FirstLayerAtZ0Field;

        [FNumberInspectable("LayerThickness", null, FSettingTypeLevelEnum.Standard, FFileTypeEnum.Slc, 3, 0.0010000000474974513, 10.0, 0.009999999776482582, "mm")]
        public float LayerThickness
        {
            get
            {
                return LayerThicknessField;
            }

            set
            {
                LayerThicknessField = value;
            }
        }

        [FNumberInspectable("HorizontalSizeCompensation", null, FSettingTypeLevelEnum.Standard, FFileTypeEnum.Slc, 3, -10.0, 10.0, 0.009999999776482582, "mm")]
        public float HorizontalSizeCompensation
        {
            get
            {
                return HorizontalSizeCompensationField;
            }

            set
            {
                HorizontalSizeCompensationField = value;
            }
        }

        [FBoolInspectable("ReduceCurves", null, FSettingTypeLevelEnum.Standard, FFileTypeEnum.Slc, false)]
        public bool ReduceCurves
        {
            get
            {
                return ReduceCurvesField;
            }

            set
            {
                ReduceCurvesField = value;
            }
        }

        [FNumberInspectable("MaximumDeviationFromCurve", null, FSettingTypeLevelEnum.Standard, FFileTypeEnum.Slc, 3, -10.0, 10.0, 0.009999999776482582, "mm", Indented = true)]
        public float ReduceCurvesAllowedError
        {
            get
            {
                return ReduceCurvesAllowedErrorField;
            }

            set
            {
                ReduceCurvesAllowedErrorField = value;
            }
        }

        [FBoolInspectable("RemoveIntersections", null, FSettingTypeLevelEnum.Standard, FFileTypeEnum.Slc, false)]
        public bool RemoveIntersections
        {
            get
            {
                return RemoveIntersectionsField;
            }

            set
            {
                RemoveIntersectionsField = value;
            }
        }

        [FBoolInspectable("ExportPartAsSeperateFile", null, FSettingTypeLevelEnum.Standard, FFileTypeEnum.Slc, false)]
        public bool SeperateFiles
        {
            get
            {
                return SeperateFilesField;
            }

            set
            {
                SeperateFilesField = value;
            }
        }

        [FBoolInspectable("ExportSupportsAsSeperateFile", null, FSettingTypeLevelEnum.Standard, FFileTypeEnum.Slc, true)]
        public bool SeperateSupportFiles
        {
            get
            {
                return SeperateSupportFilesField;
            }

            set
            {
                SeperateSupportFilesField = value;
            }
        }

        [FTextInspectable("Suffix", null, FSettingTypeLevelEnum.Standard, FFileTypeEnum.Slc, ".slc", true)]
        public string SeperateSupportFilesSuffix
        {
            get
            {
                return SeperateSupportFilesSuffixField;
            }

            set
            {
                SeperateSupportFilesSuffixField = value;
            }
        }

        [MFInspectable("EndOfLineChar", "EndOfLineCharDesc", FSettingTypeLevelEnum.Standard, FFileTypeEnum.Slc, typeof(FEndOfLineChar))]
        public FEndOfLineChar EndOfLineChar
        {
            get
            {
                return EndOfLineCharField;
            }

            set
            {
                EndOfLineCharField = value;
            }
        }

        /// <summary>
        /// Like EndOfLineChar, its attribute also passes a description key besides the label key.
        /// </summary>
        [FBoolInspectable("ExportFirstLayerAtZ0", "ExportFirstLayerAtZ0Desc", FSettingTypeLevelEnum.Standard, FFileTypeEnum.Slc, false)]
        public bool FirstLayerAtZ0
        {
            get
            {
                return FirstLayerAtZ0Field;
            }

            set
            {
                FirstLayerAtZ0Field = value;
            }
        }
    }
    /// <summary>
    /// STL export options cover binary or ASCII output, splitting parts and supports into separate
    /// files with a suffix, Z correction, and inclusion of attached objects.
    /// </summary>
    [Serializable]
    public sealed class FExportStlSettings : FSubSettings
    {
        private bool BinaryField = true;

        private bool SeperateFilesField;

        private bool SeperateSupportFilesField;

        private bool ZCorrectionField;

        /// <summary>
        /// Starts true, so attached objects are included unless changed.
        /// </summary>
        private bool IncludeAttachedObjectsField = true;

        private string SeperateSupportFilesSuffixField = ".stl";

        [FToggleInspectable("BinaryStlDefault", "Ascii", null, FSettingTypeLevelEnum.Standard, FFileTypeEnum.Stl)]
        public bool Binary
        {
            get
            {
                return BinaryField;
            }

            set
            {
                BinaryField = value;
            }
        }

        /// <summary>
        /// The only property in these classes with no inspectable attribute.
        /// </summary>
        public bool IncludeAttachedObjects
        {
            get
            {
                return IncludeAttachedObjectsField;
            }

            set
            {
                IncludeAttachedObjectsField = value;
            }
        }

        [FBoolInspectable("ExportStlSeperateFiles", null, FSettingTypeLevelEnum.Standard, FFileTypeEnum.Stl, false)]
        public bool SeperateFiles
        {
            get
            {
                return SeperateFilesField;
            }

            set
            {
                SeperateFilesField = value;
            }
        }

        [FBoolInspectable("ExportStlSeperateSupportFiles", null, FSettingTypeLevelEnum.Standard, FFileTypeEnum.Stl, true)]
        public bool SeperateSupportFiles
        {
            get
            {
                return SeperateSupportFilesField;
            }

            set
            {
                SeperateSupportFilesField = value;
            }
        }

        /// <summary>
        /// Starts as ".stl", matching its attribute default; the PLY class has no suffix option.
        /// </summary>
        [FTextInspectable("Suffix", null, FSettingTypeLevelEnum.Standard, FFileTypeEnum.Stl, ".stl", true)]
        public string SeperateSupportFilesSuffix
        {
            get
            {
                return SeperateSupportFilesSuffixField;
            }

            set
            {
                SeperateSupportFilesSuffixField = value;
            }
        }

        [FBoolInspectable("ExportStlZCorrectTo0", null, FSettingTypeLevelEnum.Standard, FFileTypeEnum.Stl, false)]
        public bool ZCorrection
        {
            get
            {
                return ZCorrectionField;
            }

            set
            {
                ZCorrectionField = value;
            }
        }
    }
}
