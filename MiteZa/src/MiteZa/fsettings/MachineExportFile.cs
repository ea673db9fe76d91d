/*
 * Describes one file a machine's export produces: its type, name, content, line ending,
 * archived/locked/encrypt flags and, for image types, preview size, background and watermark
 * settings. The two-argument constructor creates a new text-file entry with a numbered default
 * name and a 640x480 preview, while the parameterless one leaves fields at their defaults and
 * initializers. CloneWithNamePrefix copies an entry onto another machine under a new id. The
 * static helpers classify a MachineExportFileType as a preview image, build a default file name
 * with extension, and give a German description, and GetPreviewText chooses the short summary
 * shown for an entry by its type.
 */
using System;
using MiteZa.fsettings;

namespace MiteZa.fsettings
{
    [Serializable()]
    public sealed class MachineExportFile 
    {
        private Guid fId;
        private bool fArchived;
        private bool fLocked;
        private bool fEncrypt;
        private Guid fMachineId;
        private MachineExportFileType fTypeId;
        private string fFileName;
        private string fFileContent;
        private int fPreviewWidth;
        private int fPreviewHeight;
        private bool fPreviewTransparentBg;
        /// <summary>
        /// Field initializers run for both constructors, so even an instance made with the
        /// parameterless constructor starts with a white background and the watermark on.
        /// </summary>
        private string fPreviewBgColor = "#FFFFFF";
        private bool fPreviewWatermark = true;
        private bool fPreviewUseMachineBoundingBox;
        /// <summary>
        /// Not set by either constructor, so a new entry starts at the enum's zero value.
        /// </summary>
        private FEndOfLineChar fLineEnding;
        /// CTOR 
        public MachineExportFile(Guid machineId, int count)
        {
            fId = Guid.NewGuid();
            fMachineId = machineId;
            fTypeId = MachineExportFileType.TextFile;            
            // count is treated as zero-based: with count 2 the name is the standard name, then 3,
            // then the standard extension.
            fFileName = Strings.Dateinamen_Standard + (count + 1) + Strings.Dateinamen_Standard_Ext;
            fPreviewHeight = 480;
            fPreviewWidth = 640;
            fPreviewTransparentBg = false;
            fPreviewBgColor = "#FFFFFF";
            fPreviewWatermark = true;
            fFileContent = string.Empty;
        }
        /// <summary>
        /// Leaves the ids as empty Guids, name and content null and the preview size 0x0; only the
        /// initialized background color and watermark differ from defaults.
        /// </summary>
        public MachineExportFile()
        {
        }

        /// Zugriffsfunktionen mit Properties  
        public Guid Id
        {
            get { return fId; }
            set { fId = value; }
        }
        public bool FArchived
        {
            get { return fArchived; }
            set { fArchived = value; }
        }
        public bool FLocked
        {
            get { return fLocked; }
            set { fLocked = value; }
        }
        public bool FEncrypt
        {
            get { return fEncrypt; }
            set { fEncrypt = value; }
        }
        /// Fremdschlüssel "Belichter"
        public Guid FMachineId
        {
            get { return fMachineId; }
            set { fMachineId = value; }
        }
        /// Files
        public MachineExportFileType FTypeId
        {
            get { return fTypeId; }
            set { fTypeId = value; }
        }
        public string FFileName
        {
            get { return fFileName; }
            set { fFileName = value; }
        }
        public string FFileContent
        {
            get { return fFileContent; }
            set { fFileContent = value; }
        }
        
        public int FPreviewWidth
        {
            get { return fPreviewWidth; }
            set { fPreviewWidth = value; }
        }
        public int FPreviewHeight
        {
            get { return fPreviewHeight; }
            set { fPreviewHeight = value; }
        }
        public bool FPreviewTransparentBg
        {
            get { return fPreviewTransparentBg; }
            set { fPreviewTransparentBg = value; }
        }
        public string FPreviewBgColor
        {
            get { return fPreviewBgColor; }
            set { fPreviewBgColor = value; }
        }
        public bool FPreviewWatermark
        {
            get { return fPreviewWatermark; }
            set { fPreviewWatermark = value; }
        }
        public bool FPreviewUseMachineBoundingBox
        {
            get { return fPreviewUseMachineBoundingBox; }
            set { fPreviewUseMachineBoundingBox = value; }
        }
        public FEndOfLineChar FLineEnding
        {
            get { return fLineEnding; }
            set { fLineEnding = value; }
        }
        /// Hilfsmethodenteil (Hilfsfunktionen, die die Datenstruktur verwalten)
        public MachineExportFile CloneWithNamePrefix(Guid machineId, string prefix)
        {
            // Shallow copy keeps type, content, preview settings, line ending and flags; only id,
            // machine and possibly the name change.
            MachineExportFile clone = (MachineExportFile)MemberwiseClone();
            clone.fId = Guid.NewGuid();
            clone.fMachineId = machineId;
            // prefix must not be null; an empty prefix keeps the source file name as it is.
            if (prefix.Length > 0)
            {
                // Example: prefix " Copy " and name "a.txt" become "Copy", then the duplicate
                // separator, then "a.txt".
                clone.fFileName = prefix.Trim() + Strings.Dateiname_Duplikat + fFileName;
            }
            else
            {
                clone.fFileName = fFileName;
            }
            return clone;
        }
        /// Public methods.
        public string GetTypeName()
        {
            // The enum member name is the lookup key, so renaming a member changes which localized
            // text is found.
            return Localizer.Localize(fTypeId.ToString());
        }
        public string GetLineEndingName()
        {
            return fLineEnding.ToString();
        }
        public string GetFileName()
        {
            return fFileName;
        }
        /// <summary>
        /// Checks run in order: JobXml, LightMask and MachineAndPrintProfileXml show nothing,
        /// preview image types show their size, a text file shows its line ending, and any other
        /// type, such as TopViewWithNames or PartStls, shows "?".
        /// </summary>
        public string GetPreviewText()
        {
            if (fTypeId == MachineExportFileType.JobXml)
            {
                return string.Empty;
            }
            if (fTypeId == MachineExportFileType.LightMask || 
                fTypeId == MachineExportFileType.MachineAndPrintProfileXml)
            {
                return string.Empty;
            }
            if (IsPreviewType(fTypeId))
            {
                // Example: width 640 and height 480 give "640x480 Pixel".
                return fPreviewWidth.ToString() + "x" + fPreviewHeight.ToString() + " Pixel";
            }
            if (fTypeId == MachineExportFileType.TextFile)
            {
                return this.GetLineEndingName();
            }
            return "?";
        }
        /// <summary>
        /// Exactly seven types count as preview images; TopViewWithNames is not among them, so
        /// GetPreviewText gives it "?" even though ComposeFileName still ends its name in .png.
        /// </summary>
        public static bool IsPreviewType(MachineExportFileType type)
        {
            if (type == MachineExportFileType.PreviewPng)
                return true;
            if (type == MachineExportFileType.TopView)
                return true;
            if (type == MachineExportFileType.BottomView)
                return true;
            if (type == MachineExportFileType.LeftView)
                return true;
            if (type == MachineExportFileType.RightView)
                return true;
            if (type == MachineExportFileType.FrontView)
                return true;
            if (type == MachineExportFileType.BackView)
                return true;

            return false;
        }
        /// <summary>
        /// The file name a newly chosen type starts with: the type's member name with the extension
        /// of what the job writes for it. Part STLs go into a folder of that name, and the light
        /// mask and text file keep whatever the user's file is, so those get no extension.
        /// </summary>
        public static string ComposeFileName(MachineExportFileType type)
        {
            // The member name is the base, so TopView becomes "TopView.png" and MachineXml becomes
            // "MachineXml.xml".
            string name = type.ToString();
            if (IsPreviewType(type) || type == MachineExportFileType.TopViewWithNames)
                return name + ".png";
            if (type == MachineExportFileType.JobXml || type == MachineExportFileType.MachineAndPrintProfileXml || type == MachineExportFileType.MachineXml || type == MachineExportFileType.SupportProfileXml)
                return name + ".xml";
            if (type == MachineExportFileType.JobJson || type == MachineExportFileType.MachineJson || type == MachineExportFileType.PrintProfileJson || type == MachineExportFileType.SupportProfileJson)
                return name + ".json";
            if (type == MachineExportFileType.SliceLog || type == MachineExportFileType.SlicePartsLog)
                return name + ".log";
            // Every type not matched above, such as PartStls, LightMask or TextFile, gets the bare
            // member name.
            return name;
        }
        /// <summary>
        /// Returns fixed German text for most types and localized text from Strings for the three
        /// JSON types; SupportProfileXml, SupportProfileJson and any other unlisted type fall
        /// through to "Unbekannt".
        /// </summary>
        public static string GetTypeDescription(MachineExportFileType type)
        {
            if (type == MachineExportFileType.JobXml)
            {
                return "Leer";
            }
            if (type == MachineExportFileType.MachineAndPrintProfileXml)
            {
                return "Belichter- und Belichtungsprofil als XML";
            }
            if (type == MachineExportFileType.PreviewPng)
            {
                return "Zuschneideansicht PNG-Image";
            }
            if (type == MachineExportFileType.TextFile)
            {
                return "Textdatei";
            }
            if (type == MachineExportFileType.LightMask)
            {
                return "Binäres Belichtungsformat";
            }
            if (type == MachineExportFileType.MachineXml)
            {
                return "Belichterdaten als XML";
            }
            if (type == MachineExportFileType.TopViewWithNames)
            {
                return "3D-Ansicht Top-View mit Teilenamen";
            }
            if (type == MachineExportFileType.PartStls)
            {
                return "Einzelne STL-Dateien für alle Teile";
            }
            if (type == MachineExportFileType.SliceLog)
            {
                return "Vektordaten Slice-Log";
            }
            if (type == MachineExportFileType.SlicePartsLog)
            {
                return "Teile in Slice-Log eintragen";
            }
            if (type == MachineExportFileType.FrontView)
            {
                return "3D-Ansicht Front-View";
            }
            if (type == MachineExportFileType.LeftView)
            {
                return "3D-Ansicht Left-View";
            }    
            if (type == MachineExportFileType.RightView)
            {
                return "3D-Ansicht Right-View";
            }
            if (type == MachineExportFileType.BackView)
            {
                return "3D-Ansicht Back-View";
            }
            if (type == MachineExportFileType.TopView)
            {
                return "3D-Ansicht Top-View";
            }
            if (type == MachineExportFileType.BottomView)
            {
                return "3D-Ansicht Bottom-View";
            }
            if (type == MachineExportFileType.MachineJson)
            {
                return Strings.File_export_FileMachineJson;
            }
            if (type == MachineExportFileType.PrintProfileJson)
            {
                return Strings.File_export_FilePrintProfileJson;
            }
            if (type == MachineExportFileType.JobJson)
            {
                return Strings.File_export_FileJobJson;
            }
            return "Unbekannt";
        }
        public void NormalizeLineEndings()
        {
            if (fFileContent != null)
            {
                // Only CRLF pairs are replaced, so lone LF or CR characters stay; on Windows the
                // content is unchanged, while on Unix-like systems CRLF becomes LF. Null content
                // stays null.
                fFileContent = fFileContent.Replace("\r\n", System.Environment.NewLine);
            }
        }
    }  
}
