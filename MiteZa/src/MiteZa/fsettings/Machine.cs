/*
 * Holds the full configuration of one printer as a serializable profile: platform size and pixel
 * grid, dead zone and export origin, slice output naming and format, G-code templates, post-slice
 * workflow and upload options, light mask and coordinate correction data, inkjet swath, support
 * and bucket settings, and per-tab rights values. It also owns the lists of print profiles,
 * support profiles, export files, custom values, nest areas, build platforms and messages. The
 * typed constructor fills defaults by machine type and only then adds a first support profile,
 * print profile and build platform, so those see the final Id. The remaining methods derive a
 * name, an id, an icon and the distinct custom setting keys from this state.
 */
using MiteZa.fjobV2.machineexportfiles.gcode_zaxis;
using MiteZa.fsettings.public_objects;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace MiteZa.fsettings
{
    /// <summary>
    /// The class is serializable and stored under the key named in StorageKey. It is sealed, so the
    /// object that Clone gets from MemberwiseClone always has exactly the Machine type and the cast
    /// there cannot fail.
    /// </summary>
    [Serializable]
    [StorageKey("Machine")]
    public sealed class Machine:ProfileBase,IProfile,IVariableProvider
    {
        #region Properties
        /// <summary>
        /// Starts at 1. No constructor here changes it.
        /// </summary>
        public int MaterialCount{get;set;}=1;
        /// <summary>
        /// Backing field for the print profile list. The property hands out the list object itself,
        /// so callers that add or remove entries change this machine's list directly. Assigning a
        /// new list replaces it without any check, null included.
        /// </summary>
        private List<PrintProfile> _printprofiles;
        /// <summary>
        /// GetCustomSettingKeys walks this list. The typed constructor appends one PrintProfile
        /// built from this machine as its last step but one.
        /// </summary>
        public List<PrintProfile> printprofiles { get { return _printprofiles; } set { _printprofiles = value; } }
        public string UserRemarks { get; set; }
        public string VersionHistory { get; set; }
        public bool Default { get; set; }

        /// <summary>
        /// Same pattern as the other list properties: a plain field behind a property that does no
        /// copying or null checking.
        /// </summary>
        private List<MachineExportFile> _exportfiles;
        /// <summary>
        /// A SettingInfo attribute takes a title, a SettingCategory and HTML-formatted help text,
        /// followed by a trailing 0. Only the first property of a related group carries it; the
        /// properties that follow in the group have none.
        /// </summary>
        [SettingInfo("Other export files", SettingCategory.MachineSliceSetup,
                 @" 
To make this software more flexible we've added the option to add other file formats to the output. The button 'available variables' will show you a number of variables available that you can use in text based files. You can choose from:
<ul>
<li>Preview images in PNG format</li>
<li>Job xml file containing information about the print job</li>
<li>Print profile settings as xml</li>
<li>Machine settings as xml</li>
<li>Light mask applied for DLP machines as PNG</li>
<li>Text file (with any extension) with parameters</li>
<li>Top view of the build platform</li>
</ul>
", 0)]
        public List<MachineExportFile> exportfiles { get { return _exportfiles; } set { _exportfiles = value; } }
        

        /// <summary>
        /// The typed constructor adds one SupportProfile built from this machine's Id after all
        /// type-specific defaults are set. Any change that reassigns Id after that point leaves the
        /// profile holding the old value.
        /// </summary>
        private List<SupportProfile> _supportprofiles;
        [SettingInfo("Support profiles", SettingCategory.MachineSupportProfiles,
                 @" 
Each machine can have multiple support profiles. These profiles are used during auto supporting. 
You can add a new profile with the 'plus' button, copy them, move them to another machine, make them default or edit them. 
Double clicking on them will also lead you to the edit menu dialog. Below a description follows of the individual parameters of a support profile. 
You can give each profile a name and change the image by clicking on it.
For more information on the support parameters please see the section 'support menu, basic/advanced generation. 
", 0)]
        public List<SupportProfile> supportprofiles { get { return _supportprofiles; } set { _supportprofiles = value; } }

     
        /// <summary>
        /// Stored per machine and set only through the property; no method in this class reads it.
        /// </summary>
        private List<MachineCustomValues> _customvalues;
        public List<MachineCustomValues> customvalues { get { return _customvalues; } set { _customvalues = value; } }

        /// <summary>
        /// Fully qualified with public_objects, which keeps the type name unambiguous within this
        /// namespace.
        /// </summary>
        private List<public_objects.NestArea> _nestareas;
        public List<public_objects.NestArea> nestareas { get { return _nestareas; } set { _nestareas = value; } }

        /// <summary>
        /// The typed constructor ends by adding the platform returned by
        /// MachineHelpers.CreateDefaultBuildPlatform(this). At that point size, pixels and the
        /// other defaults already hold their final values.
        /// </summary>
        private List<BuildPlatform> _buildplatforms;
        public List<BuildPlatform> buildplatforms { get { return _buildplatforms; } set { _buildplatforms = value; } }

        /// <summary>
        /// No method here reads or fills this list.
        /// </summary>
        private List<MachineMessage> _messages;
        public List<MachineMessage> messages { get { return _messages; } set { _messages = value; } }
        #endregion

        #region copied from machine model

        //Machines
        public Guid Id { get; set; }
        /// <summary>
        /// The typed constructor gives this its own new Guid, separate from Id, so the two values
        /// never start out equal.
        /// </summary>
        public Guid TypeId { get; set; }
        /// <summary>
        /// Free text. Neither constructor sets it, so it stays null until assigned.
        /// </summary>
        public string Badge { get; set; }   // Badge representing a certain type of machine

        /// <summary>
        /// The only device connector field with an initializer. The type, the address and the four
        /// parameters keep their type defaults until someone sets them.
        /// </summary>
        public bool SectionDeviceConnector { get; set; } = true;
        /// <summary>
        /// No constructor in this class sets this.
        /// </summary>
        public FDeviceConnectorType DeviceConnectorType { get; set; }
        public bool DeviceConnectorStartAfterSlicing { get; set; }
        public bool DeviceConnectorShowInToolPane { get; set; }
        /// <summary>
        /// Holds the machine's network address for the device connector. It stays null until
        /// assigned; the constructor does not set it.
        /// </summary>
        public string DeviceConnectorMachineAddress { get; set; }
        /// <summary>
        /// Four untyped parameter slots. Nothing in this class reads them, so how they are
        /// interpreted depends on the selected DeviceConnectorType.
        /// </summary>
        public string DeviceConnectorParam1 { get; set; }
        public string DeviceConnectorParam2 { get; set; }
        public string DeviceConnectorParam3 { get; set; }
        public string DeviceConnectorParam4 { get; set; }


        /// <summary>
        /// The typed constructor sets this to Guid.Empty in each of its three type branches.
        /// </summary>
        public Guid UserId { get; set; }
        /// <summary>
        /// Set from DateTime.Now, which is local time, when a typed machine is built. No method in
        /// this class updates it afterwards.
        /// </summary>
        public DateTime LastUpdated{ get; set; }
        /// <summary>
        /// The Section flags switch whole groups of machine settings on or off. Those without an
        /// initializer start false, and the typed constructor assigns most of them per machine
        /// type.
        /// </summary>
        public bool SectionGCode { get; set; }
        public bool SectionSlaCoordinateCorrection { get; set; }
        public bool SectionDeadZone { get; set; }
        public bool SectionPrinterOrigin { get; set; }
        /// <summary>
        /// The typed constructor turns this on for every machine type it handles, even though Zip
        /// itself starts off.
        /// </summary>
        public bool SectionZipOutput { get;set; }
        public bool SectionOtherFilesOutput { get; set; }
        public bool SectionExternalProgram { get; set; }
        /// <summary>
        /// Set true in all three typed branches, next to the connection flag that those same
        /// branches set false.
        /// </summary>
        public bool SectionNanoDLP { get; set; }
        public bool SectionStlLinkExport { get; set; }
        public bool SectionLightMask { get; set; }
        /// <summary>
        /// Set true by the typed constructor before the type branches run, so every machine built
        /// that way shows it.
        /// </summary>
        public bool SectionBuildProperties { get; set; }
        /// <summary>
        /// The platform size, slice setup and 3D file sections default to on through their
        /// initializers, so even the parameterless constructor leaves them enabled.
        /// </summary>
        public bool SectionPlatformSize { get; set; }=true;



        public bool SectionSliceSetup{get;set;}=true;
        public bool SectionPlatform3DFile{get;set;}=true;

        /// <summary>
        /// Every typed branch sets Active true and Archived false, so a freshly built machine
        /// counts as in use.
        /// </summary>
        public bool Archived { get; set; }
        /// <summary>
        /// Starts false when built with the parameterless constructor.
        /// </summary>
        public bool Active { get; set; }
        /// <summary>
        /// ProfileSetting marks the properties that count as profile settings: the name, the type,
        /// the platform geometry, dead zones, pixels, origin, slice format, flips and the inkjet
        /// and display values further down.
        /// </summary>
        [ProfileSetting]
        public string Name { get; set; }
        /// <summary>
        /// Assigned only inside the typed branches. For a MachineType value outside those branches
        /// it keeps its default.
        /// </summary>
        [ProfileSetting]
        public MachineType Type { get; set; }
        /// <summary>
        /// PNG bytes chosen by MachineHelpers.GetMachineImagePng for the machine type. GetIcon does
        /// not read this field directly; it goes through a separate renderer.
        /// </summary>
        public byte[] Image { get; set; }

        
        /// <summary>
        /// Size in millimetres. Together with PixelsX and PixelsY it fixes the pixel pitch. For
        /// example, the DLP default of 96 mm over 1920 pixels gives 0.05 mm per pixel, and 54 mm
        /// over 1080 pixels gives the same 0.05 mm.
        /// </summary>
        [ProfileSetting]
        [SettingInfo("Build platform", SettingCategory.MachineBuildPlatform, 
            "The build platform specifies the size of your machine (XYZ) in millimeters. " +
            "If you have a pixel based machine you will also see the size in pixels in each direction. " +
            "On the right of the screen there is a preview image that shows you the exact sizes and resulting print resolution in micrometers.", 0)]
        public float SizeX { get; set; }

        [ProfileSetting]
        public float SizeY { get; set; }

        /// <summary>
        /// Build height in millimetres. It is 150 in every typed branch.
        /// </summary>
        [ProfileSetting]
        public float SizeZ { get; set; }

        /// <summary>
        /// Holds the mesh file as Base64 text, so it serializes as an ordinary string property.
        /// PlatformStlFileName stores the name separately.
        /// </summary>
        [SettingInfo("Build platform file", SettingCategory.MachineBuildPlatform,
            @"With the build platform file option you have the option of loading a file to display your virtual build platform. 
You can load .stl/.stlc/.obj files by selecting the pencil button. 
<br><br>
If you click 'generate' you are give the option to generate a platform yourself for quick experimentation. 
This generates a build platform mesh with or without holes in it. 
It could be used with the 'platform closure' command. 
", 0)]
        public string PlatformStlBase64 { get; set; }

        /// <summary>
        /// On by default, together with PlatformAutoCenter.
        /// </summary>
        public bool PlatformDraw { get; set; } = true;

        public string PlatformStlFileName { get; set; }

        /// <summary>
        /// The default comes from the string pool. It is stored as text, not as a typed colour
        /// value.
        /// </summary>
        public string PlatformStlColor { get; set; }= StringPool.GetString(313769862);

        public bool PlatformAutoCenter { get; set; } = true;

        /// <summary>
        /// Base64 text like PlatformStlBase64. Neither constructor sets it.
        /// </summary>
        public string MaskImageBase64 { get; set; }
        public string LightMaskServer { get; set; }
        /// <summary>
        /// Four separate margins in millimetres, one per platform edge, so the margins can differ
        /// per side. The typed constructor only enables SectionDeadZone and leaves all four at 0.
        /// </summary>
        [ProfileSetting]
        [SettingInfo("Dead zone", SettingCategory.MachineBuildPlatform,
            "If you would like to introduce some margin from the edges of your build platform you can introduce a dead zone. " +
            "Enter the amount in mm from each side to have a grey border shown in the build platform. " +
            "A warning will show if you move objects in the dead zone.", 0)]
        public float DeadzoneXmin { get; set; }
        [ProfileSetting]
        public float DeadzoneXmax { get; set; }
        [ProfileSetting]
        public float DeadzoneYmin { get; set; }
        [ProfileSetting]
        public float DeadzoneYmax { get; set; }
        /// <summary>
        /// Pixel counts of the slice image. The typed defaults are 1920 by 1080 for DLP and inkjet,
        /// and 1920 by 1920 for SLA.
        /// </summary>
        [ProfileSetting]
        public int PixelsX { get; set; }
        [ProfileSetting]
        public int PixelsY { get; set; }
        /// <summary>
        /// Starts at 0 in every typed branch.
        /// </summary>
        public int PixelsSwath { get; set; } // this is the width of a pixel swath in pixels

        /// <summary>
        /// Offset in millimetres. The SLA defaults set OriginX and OriginY to -65, which is minus
        /// half of the 130 mm platform size. DLP and inkjet use 0 and 0.
        /// </summary>
        [ProfileSetting]
        [SettingInfo("Export origin", SettingCategory.MachineBuildPlatform,
            "The export origin is important when you are exporting files that have coordinates. " +
            "This can be .stl files, but more probable vector based slices. " +
            "It depends on your machine's implementation how it reads these files. " +
            "You can quickly set it to each of the corners by clicking the icons with the red dots. " +
            "Both values set to 0 means centered.", 0
            )]
        public float OriginX { get; set; }
        [ProfileSetting]
        public float OriginY { get; set; }
        /// <summary>
        /// Four free-text labels, one per platform edge. The typed constructor enables
        /// SectionPlatformLabels but leaves the label strings null and PlatformUseCustomLabels
        /// false.
        /// </summary>
        [SettingInfo("Platform labels", SettingCategory.MachineBuildPlatform,
            "With the custom platform labels you can override the default labels shown on the 3d build platform.\r\n" +
            "You could use this to indicate custom sides of your machine like the front or a wiper.", 0)]
        public string PlatformLabelXmin { get; set; }
        public string PlatformLabelXmax { get; set; }
        public string PlatformLabelYmin { get; set; }
        public string PlatformLabelYmax { get; set; }
        public bool PlatformUseCustomLabels { get; set; }
        public bool SectionPlatformLabels { get; set; }

        /// <summary>
        /// DLP and inkjet machines default to SliceFormat.Png8, and SLA machines to
        /// SliceFormat.GCode_SLA.
        /// </summary>
        [ProfileSetting]
        [SettingInfo("Slice format", SettingCategory.MachineSliceSetup,
        " \r\nThe slice setup tab determines the output of the slicer. Depending on your machine type not all options describe below might be active. <br>\r\n<ul>\r\n<li>Job export format: this is the main format of your slice job. It machine dependent.</li>\r\n\r\n<li>Slice filename macro: this is the macro that is used to determine the filename for slice files." +
        "The available variables are: \r\n#slicenumber#,\r\n#slicenumber_no_zero#,\r\n#totalslices#,#sliceheight#,\r\n#xyresolution#,\r\n#firstpartname#,\r\n#date#,\r\n#whitepixelcount#,\r\n#zero_based_slicenumber#,\r\n#zero_based_slicenumber_no_zero# </li>\r\n\r\n<li>Print job folder name: the default foldername for a print job. The available variables are: \r\n#machine#,\r\n#date#,\r\n#sliceheight#,\r\n#xyresolution#,\r\n#firstpartname#</li>\r\n\r\n<li>Flip slices in X/Y direction: this flips the slices. Usually when printing bottom up you need to flip in only 1 direction, either X or Y.</li>\r\n\r\n</ul>\r\n", 0)]
        public SliceFormat SliceFormatId { get; set; }
        /// <summary>
        /// Filename macro and job folder macro. Both defaults come from the string pool and are the
        /// same for every machine type.
        /// </summary>
        public string SliceFileName { get; set; }
        public string SliceJobName { get; set; }
        
        /// <summary>
        /// Starts false for every typed machine. DeleteFolderAfterZip starts true, and ZipExtension
        /// gets the same pooled value in every branch.
        /// </summary>
        [SettingInfo("Packaging", SettingCategory.MachineSliceSetup,
            @" 
You can choose to zip your slice output and give it any extension.
", 0)]
        public bool Zip { get; set; }
        public string ZipExtension { get; set; }
        public bool DeleteFolderAfterZip { get; set; }

        /// <summary>
        /// True for DLP and inkjet defaults and false for SLA. The G-code text lives in three
        /// parts: GCodeStart, GCodeLayer and GCodeEnd.
        /// </summary>
        [SettingInfo("GCode file", SettingCategory.MachineSliceSetup,
            @" 
The GCode file is a file that is generated to steer your machine's axes. 
If you are using a DLP machine it can be used optionally depending on your machine. 
If you are using an SLA machine it can be the main required input for your machine. 
Click the edit button to edit the gcode file. 
There are 3 parts, a start, slice gcode and end. The slice GCode is what is being repeated each layer.
<br><br>
The sla parameters are more limited and are visible in the SLA default machine's gcode. 
In addition to the DLP machine you have the option to set the line format for each movement line. 
There is a help button as well with extensive information in case you need this.
<br/><br/>

----------------- GCode Variables -----------------
<br/><br/>
The following variables are parsed during slicing. <br/><br/>
Distances: <br/>
·	$LayerThickness: the thickness of the layer in [mm] <br/>
·	$ZLiftDistance:  distance over which to move (slow) [mm] <br/>
·	$ZLiftDistanceBottom:  distance over which to move during bottom layers (slow) [mm]<br/><br/>
Distances (extra) if using two stage movement:<br/>
·	$ZLiftDistanceFast: distance over which to move fast [mm] <br/>
·	$ZLiftDistanceRetractSlow: distance over which to retract slow [mm] <br/>
·	$ZLiftDistanceRetractFast: distance over which to retract fast [mm] <br/>
·	$ZLiftDistanceFastBottom: distance over which to move fast during bottom layers [mm] <br/>
·	$ZLiftDistanceRetractSlowBottom: distance over which to retract slow during bottom layers [mm] <br/>
·	$ZLiftDistanceRetractFastBottom: distance over which to retract fast during bottom layers [mm] <br/><br/>

Speeds:<br/>
·	$ZLiftSpeed: rate at which the Z axis moves [mm/min] <br/>
·	$ZLiftSpeedBottom (also $ZBottomSpeed): rate at which the Z axis moves for the bottom slices [mm/min] <br/>
·	$ZLiftSpeedRetract (also $ZRetractSpeed): how fast the z axis is retracting  [mm/min]<br/>
·	$ZLiftSpeedRetractBottom (also $ZRetractSpeedBottom): how fast the z axis is retracting during bottom layers  [mm/min] <br/><br/>

Speeds (extra) if using two stage movement: <br/>
·	$ZLiftSpeedFast: speed during the fast distance part [mm/min] <br/>
·	$ZLiftSpeedFastBottom: speed during the fast distance part [mm/min] <br/>
·	$ZLiftSpeedRetractFast: speed during the fast distance part of the bottom layers [mm/min] <br/>
·	$ZLiftSpeedRetractFastBottom: speed during the fast distance part of the bottom layers [mm/min] <br/><br/>

Exposure:<br/>
·	$ExTime: Total exposure time to display a layer. This is used in combination with the PROJECT special command. <br/>
·	$ExTimeBottom: exposure time during bottom layers <br/>
·	$BtmLyrs: number of bottom layers <br/>
·	$ZDir: The direction multiplier for the Z axis.  <br/>
·	$SliceNr: current slice number (0-$SliceCount) <br/>
·	$SliceCount: the total number of slices <br/>
·	$AutoDelay: calculates the total move time going up and down in ms. Use i.e. like "";DELAY$AutoDelay"""" <br/>
·	$RestTimeAfterRetract / $OffTimeBetweenLayers: off time between layers in milliseconds, usually after retracting to let resin settle. <br/>
·	$RestTimeAfterRetractBottom / $OffTimeBetweenLayersBottom: off time between layers in milliseconds for bottom layers. <br/>
·	$RestTimeBeforeLift: resting time before lift for normal layers <br/>
·	$RestTimeBeforeLiftBottom: resting time before lift for bottom layers <br/>
·	$RestTimeAfterLift: resting time after lift for normal layers <br/>
·	$RestTimeAfterLiftBottom: resting time after lift for bottom layers <br/>
·	$ExposureTransitionLayers: amount of transition layers in which exposure value is lineary decreased from bottom to normal layer exposure. <br/>



<br/><br/>



We also have a couple of special (non gcode) variables to help the printcontroller. 
·	;PROJECT, a line starting with ;PROJECT creates the slice projection action. Use for example like: PROJECT($SliceNr < $BtmLyrs?$ExTimeBottom:$ExTime)  <br/>
·	;DELAY1000: a line starting with ;DELAY1000 delays the process for 1000ms. You can use any time value. I.e. if you want to wait between movements.
<br/><br/>

----------------- Static Variables ------------- 
<br/> <br/>
The following variables can be used in any GCode line but can't be inside formula's. You can use them for example in comments or commands. Just not in formula's.  <br/>
·	$FirstPartName: name of the first part in your project <br/>
·	$PrintTimeEstimate: estimate of the print time in seconds. Based on exposure time + axis speed <br/>
·	$VolumeMl: volume of the print in milliliters <br/>
·	$ProfileName: print profile name <br/>
·	$Weight: weight of your print in grams <br/>
·	$Price: price of your print in user defined currency <br/>
·	$PixelsX: pixels in X direction <br/>
·	$PixelsY: pixels in Y direction <br/>
·	$MachineSizeX: machine size in X direction in millimeter <br/>
·	$MachineSizeY: machine size in Y direction in millimeter <br/>
·	$MachineSizeZ: machine size in Z direction in millimeter <br/>
·	$ExpTimeSeconds: exposure time for each layer in seconds (instead of ms) <br/>
·	$ExpTimeBottomSeconds: exposure time for bottom layers in seconds (instead of ms) <br/>
·	$AutoDelay: calculates the total move time going up and down in ms. Use i.e. like "";DELAY$AutoDelay"""" <br/>
·	$OffTimeBetweenLayersBottomSeconds: off time between layers in seconds for bottom layers. <br/>
·	$OffTimeBetweenLayersSeconds: off time between layers in seconds. <br/>
·	$WhitePixelCount: The amount of white pixels (non-black) in the current slice <br/>

<br/><br/>
----------------- GCode Printflow---------------
<br/><br/>

You can use the 3 parts to determine the print flow. 
In the GCode start section you place GCode that needs to run on print start. 1 special command here is the G28 line. This will home the printer. 
The printcontroller software will wait till the printer has homed by sending the M114 (position) command. So you don't need to add delays for this. 
<br/><br/>
----------------- GCode Export -----------------
<br/><br/>
You can test your GCode by exporting it with the export button. During the export the gcode is compiled and parsed. 
<br/><br/>
----------------- GCode Scripts-----------------
<br/><br/>
You can use advanced inline scripts to expand your GCode. The scripts are compiled once before printing. You can test the functions with the 'test gcode' button. The following operators are supported:
Script (nested)brackets: 
()
<br/><br/>
Numeric operators:
+, -, /, *, %
<br/><br/>
Equality operators:
<, >, >=, <=, !=
<br/><br/>
If else statement:
[condition]?[true statement]:[false statement]
<br/><br/>
----------------- GCode Scripts Example --------
<br/><br/>
The default script uses a line with 2 expressions that needs to be evaluated. 
<br/><br/>
G1 Z($ZLiftDistance * $ZDir) F($SliceNr < $BtmLyrs?$ZBottomSpeed:$ZLiftSpeed)
<br/><br/>
The first part moves the Z axis over an amount of $ZLiftDistance * $ZDir
The Second part sets the rate with which it moves. If checks if the current slicenumber is lower than the number of bottom layers. 
If so it uses the bottom speed. Otherwise if takes the regular lift speed. 
<br/><br/>
This might evaluate to for example: 
<br/><br/>
G1 Z5 F100
<br/><br/>
----------------- GCode Scripts NOTES --------
<br/><br/>
- scripts should always be on 1 line. Enters will break your script and it will fail to compile. 
- watch your spaces. GCode is sensitive for spaces.









", 0)]
        public bool GCodeExportForDlp { get; set; }
        /// <summary>
        /// The filename comes from the same pooled string for every machine type.
        /// </summary>
        public string GcodeFilename { get; set; }
        /// <summary>
        /// Multi-line templates. The typed constructor builds them by appending pooled lines, each
        /// followed by Environment.NewLine.
        /// </summary>
        public string GCodeStart{ get; set; }
        public string GCodeLayer { get; set; }
        public string GCodeEnd { get; set; }

       
        /// <summary>
        /// Every typed branch sets CRLF. The stored templates are still joined with
        /// Environment.NewLine, which is a separate setting from this one.
        /// </summary>
        public GCodeEndOfLineChar GCodeLineEnding { get; set; }
        /// <summary>
        /// Both DLP and SLA defaults use the same pooled format string. The inkjet branch does not
        /// set one, so it stays null.
        /// </summary>
        [SettingInfo("GCode Line format", SettingCategory.MachineSliceSetup,
        @"
With the SLA Line you are able to format the GCode that is being autogenerated. 
<br/><br/>
        The following variables / output rules apply:
<br/><br/>
        G: movement type(always printed)<br/>
        F: speed(printed if set and changed from previous linepiece)<br/>
        X, Y: coordinates / distances(printed always)<br/>
        Z: coordinate / distance(printed if set and changed from previous linepiece)<br/>
        E: extrusion length(printed if set)<br/>
<br/><br/>
        The number between brackets is the amount of decimals printed.
        i.e. 3 yields an integer part with 3 decimal places like 12.345mm
         If you would like smaller GCode files and require less precision you can use i.e. 2 leading to 12.34
        (usually 10 micron precision when printing in mm)
<br/><br/>
        Minimal example:<br/>
        G{0} X{3} Y{3}<br/>
        This only prints G, X and Y. Can be used in example if your printer has custom firmware controlling Z layers, speed and extrusion.
<br/><br/>
            Full example: <br/>
G{0} F{0} X{3} Y{3} Z{3} E{4} <br/>
        This outputs all available variables.", 0)]
        public string GCodeLineFormat { get;set; }

        /// <summary>
        /// SLA machines start with this on and with twelve-line X and Y strings. DLP and inkjet
        /// start with it off and with both strings empty.
        /// </summary>
        [SettingInfo("SLA Coordinate correction", SettingCategory.MachineCalibration,
            @" 
When you are using an SLA printer you can correct the gcode output with a lineair correction mask. The absolute values are entered here. The software interpolates lineair in a grid fashion.
", 0)]
        public bool SlaCoordinateCorrection{get;set;}
        /// <summary>
        /// Multi-line text. The SLA branch builds it one line at a time, with Environment.NewLine
        /// after each line, including the last.
        /// </summary>
        public string SlaCoordinateCorrectionX { get; set; }
        public string SlaCoordinateCorrectionY { get; set; }
        

        /// <summary>
        /// The external program is off by default, and its name and path start as empty strings.
        /// ExternalProgramArguments stays null.
        /// </summary>
        [SettingInfo("Start program after slicing", SettingCategory.MachineWorkflow,
            @" 
This allows you to start a 3rd party program after slicing. 
You can define a filepath of the executable to start. If only a filename is given it will default to the installation directory. 
<br><br>
By default the first argument passed will be the path to the slice result unless #slicepath# macro is defined as extra argument.  
There are currently 2 macro's that can be used in the field for extra arguments: 
<ul>
<li>#slicepath# will enter the full path to the slice directory or file. </li>
<li>#jobfoldername# will enter the filename or directory name of the slice output only.</li>
</ul>
The 'name of the program' is purely for display purposes.
", 0)]

        public bool ExternalProgram { get; set; }
        /// <summary>
        /// Neither constructor sets this, so it starts false.
        /// </summary>
        public bool ExternalProgramSurpressQuestionToOpen { get; set; }
        public string ExternalProgramPath { get; set; }
        public string ExternalProgramName { get; set; }
        public string ExternalProgramArguments { get; set; }

        /// <summary>
        /// The network connection flag below starts false for every typed machine. Its IP address
        /// field still gets a pooled default value.
        /// </summary>
        [SettingInfo("Nano DLP Configuration", SettingCategory.MachineWorkflow,
            @" 
The  icon leads you to an integrated NanoDLP connection. The following defaults are set in the configuration at machine level:
<br>- If to start up the NanoDLP connection after slicing
<br>- The default IP Address
", 0)]

        public bool NanoDLP { get; set; }
        public string NanoDLPIPAddress { get; set; }

        /// <summary>
        /// StlLinkPath starts empty and StlLinkFileType starts as StlLinkTyp.Stl in every typed
        /// branch.
        /// </summary>
        [SettingInfo("Stl Link", SettingCategory.MachineWorkflow,
            @" 
With the Stl Link function you can perform a 1 click export to another slicing/CAM/CAD package of your choice. A common use scenario is if your machine has a closed file format that can only be created with the machines default slicer. You can setup the path to your machines default slicer then as Stl Link. This allows you to export your geometry including supports of all models with 1 click.
", 0)]
        public string StlLinkPath { get; set; }
        public StlLinkTyp StlLinkFileType { get; set; }

        /// <summary>
        /// The local and remote port defaults come from the property initializers, so the
        /// parameterless constructor keeps them as well.
        /// </summary>
        [SettingInfo("Udp Upload", SettingCategory.MachineWorkflow,
            @" 
With this tool you can upload your slice job over the UDP Protocol to your printer. 
Supported printers are the ones that have the latest CTB (chitubox) boards that support network printing. The default communication ports are 49000 (pc) and 3000 (printer)", 0)]
        public int UdpServerPort { get; set; }=49000;
        public int UdpClientPort { get; set; }=3000;
        public bool UdpUploadStartAfterSlicing { get; set; }
        public bool SectionUdpUpload { get; set; }

        /// <summary>
        /// The typed constructor enables this section and explicitly sets
        /// HttpUploadStartAfterSlicing to false. The URL and the parameter names stay null.
        /// </summary>
        [SettingInfo("Http Upload to machine", SettingCategory.MachineWorkflow,
            @" 
The http upload allows you to send the printjob over an HTTP Post call. This requires specifying the IP Address/URI of your machine. The request is send as a multipart/form-data HTTP Post request. The file parameter name is the variable name of the filename field. The optional job title parameter name adds another variable with this name with the job title to the request.
", 0)]
        public bool SectionHttpUpload { get; set; }
        public string HttpUploadUrl { get; set; }
        public string HttpUploadParamName { get; set; }
        public string HttpUploadParamFileName { get; set; }
        public bool HttpUploadStartAfterSlicing { get; set; }

        /// <summary>
        /// LightMaskPointsX and LightMaskPointsY set the calibration grid size. DLP and inkjet
        /// start with 8 by 6 points and SLA with 8 by 8. The measured value strings start empty.
        /// </summary>
        [SettingInfo("DLP Light Mask", SettingCategory.MachineCalibration, 
            @" 
Depending on your printer type you might get a better print when applying a mask over your slices. This light mask decreases white to grey pixels in area's where your light intensity is high. The result is a more even distribution of light intensity when you print. This wizard helps you to create a basic light mask by 2 calibration prints.
<br><br>
You can also choose to upload your own mask image that will be overlayed on the slices. .png Images in 24 or 32 bits are accepted. Make sure your mask has the same pixel size as your slices otherwise an error message will appear.
<br><br>
The calibration mask wizard guides you through the process of creating your own light mask based on measurements from your actual machine.
", 0)]
        public bool LightMaskActivated { get; set; }
        public bool LightMaskCustom { get; set; }
        public string LightMaskCustomPath { get; set; }
        public int LightMaskPointsX { get; set; }
        public int LightMaskPointsY { get; set; }
        /// <summary>
        /// Text-encoded measurement values. Both strings start empty, not null, after typed
        /// construction.
        /// </summary>
        public string LightMaskValuesMm { get; set; }
        public string LightMaskValuesBytes { get; set; }

        /// <summary>
        /// The Setting flags enable individual slicing features. Only SettingNonLinearFilter
        /// defaults to on; the others start off.
        /// </summary>
        public bool SettingAntiAliasing3D { get; set; }
        public bool SettingNonLinearFilter { get; set; } = true;
        /// <summary>
        /// Four section flags that default to on through their initializers.
        /// </summary>
        public bool SectionLayerThickness { get; set; } = true;
        public bool SectionOtherPrintParameters { get; set; } = true;
        public bool SectionMovementExposureDlp { get; set; } = true;
        public bool SectionMovementExposureSla { get; set; } = true;
        public bool SettingShrinkageScaling { get; set; }
        public bool SettingZBleedCorrection { get; set; }
        public bool SettingXYCorrection { get; set; }
        public bool SettingAntiAliasing { get; set; }
        public bool SettingPixelDimming { get; set; }
        public bool SettingCurveReduction { get; set; }
        public bool SettingCustomSettings { get; set; }
        #endregion


        #region Welvotro

        /// <summary>
        /// Every typed branch assigns it the same pooled string, whatever the machine type.
        /// </summary>
        public string WhiteLabelEnum { get; set; }

        /// <summary>
        /// DLP and inkjet defaults flip Y only. SLA flips neither axis.
        /// </summary>
        [ProfileSetting]
        public bool FlipX { get; set; }
        [ProfileSetting]
        public bool FlipY { get; set; }

        public bool ForceCpuSlicing { get; set; }
        public string IntegrationGuide { get; set; }
        public bool DiamondShapePixelSlices { get; set; }

        /// <summary>
        /// Still written by the typed constructor: 30 first, and then 89 for inkjet machines.
        /// </summary>
        [Obsolete]
        public float CriticalBuildAngle { get; set; } // depricated 1.3.x
        /// <summary>
        /// The typed constructor sets Low to 5 and High to 10 for every machine type.
        /// </summary>
        public float BuildTableDistanceLow { get; set; }
        public float BuildTableDistanceHigh { get; set; }

        public int RequiredMaterialMl { get; set; } // unused, use estimate number from profile instead
        public string Password { get; set; }
        public bool PasswordAll { get; set; }
        public string PasswordProtectedTabs { get; set; }
        
        public string ButtonsPrintProfileRemoved { get; set; }
        public string ButtonsSupportProfileRemoved { get; set; }

        public string MoreInformationUrl { get; set; }

        /// <summary>
        /// Inkjet settings start with their initializer values even under the parameterless
        /// constructor. No typed branch changes them except where noted.
        /// </summary>
        [ProfileSetting]
        public InkjetType InkjetMachineType { get; set; }
        [ProfileSetting]
        public float InkjetCircularInnerRadiusMm { get; set; } = 300f;
        [ProfileSetting]
        public bool InkjetCircularOutputPng { get; set; } = true;
        /// <summary>
        /// One swath by default.
        /// </summary>
        [ProfileSetting]
        public int NrOfSwaths { get; set; } = 1;
        /// <summary>
        /// From the defaults shown, 65.024 mm divided by 2560 nozzles gives 0.0254 mm per nozzle,
        /// which is 1000 nozzles per inch. Changing SwathWidth or SwathNozzleCount on its own
        /// changes that pitch.
        /// </summary>
        [ProfileSetting]
        public float SwathWidth { get; set; } = 65.024f; // i.e. 1920 DPI is about X nozzles each 42 micrometers and in total 2560
        [ProfileSetting]
        public int SwathNozzleCount { get; set; } = 2560;

        /// <summary>
        /// Three support switches that are on by default.
        /// </summary>
        [ProfileSetting]
        public bool InkjetCalculateLiveSupportVolume { get; set; } = true;
        [ProfileSetting]
        public bool InkjetAddSupport { get; set; } = true;
        [ProfileSetting]
        public bool InkjetAddSupportInPixelPostProcessor { get; set; } = true;
        /// <summary>
        /// Default 0.05, in the same units as the hole size and wall thickness below.
        /// </summary>
        [ProfileSetting]
        public float InkjetSupportOffset { get; set; } = 0.05f;
        /// <summary>
        /// Written with the full namespace because the property has the same name as its enum type.
        /// </summary>
        [ProfileSetting]
        public InkjetSupportShape InkjetSupportShape { get; set; } = MiteZa.fsettings.InkjetSupportShape.Honeycomb;
        [ProfileSetting]
        public float InkjetSupportHoleSize { get; set; } = 0.30f;
        [ProfileSetting]
        public float InkjetSupportWallThickness { get; set; } = 0.10f;
        /// <summary>
        /// Cone layers and bottom layers both default to 20.
        /// </summary>
        [ProfileSetting]
        public int InkjetSupportConeLayers { get; set; } = 20;

        [ProfileSetting]
        public int InkjetSupportBottomLayers { get; set; } = 20;
        /// <summary>
        /// The background defaults to 0, the model to 255 and the support to 127. All three
        /// defaults lie within 0 to 255.
        /// </summary>
        [ProfileSetting]
        public int InkjetBgColor { get; set; }
        [ProfileSetting]
        public int InkjetModelColor { get; set; } = 255;
        [ProfileSetting]
        public int InkjetSupportColor { get; set; } = 127;

        /// <summary>
        /// Buckets are enabled by default: 8 buckets of 10.0 mm width, 1.0 mm walls and 1.0 mm
        /// padding in each direction, placed on the right.
        /// </summary>
        [ProfileSetting]
        public bool InkjetBucketEnabled { get; set; } = true;
        [ProfileSetting]
        public float InkjetBucketSupportWallWidthMm { get; set; } = 1.0f;
        [ProfileSetting]
        public float InkjetBucketModelWallWidthMm { get; set; } = 1.0f;
        [ProfileSetting]
        public float InkjetBucketWidthMm { get; set; } = 10.0f;
        [ProfileSetting]
        public int InkjetBucketCount { get; set; } = 8;
        [ProfileSetting]
        public float InkjetBucketPaddingXDir { get; set; } = 1.0f;
        [ProfileSetting]
        public float InkjetBucketPaddingYDir { get; set; } = 1.0f;
        [ProfileSetting]
        public bool InkjetBucketOnRight { get; set; } = true;

        [ProfileSetting]
        public string FileEncryptionKey { get; set; }

        /// <summary>
        /// Each MRights value pairs with a Display name for one tab or setting. The typed
        /// constructor sets all fourteen to 1 and then raises some of them to 3 depending on the
        /// machine type. The parameterless constructor leaves them all at 0.
        /// </summary>
        [Display(Name = "General properties (name, color etc.)")]
        public int MRightsGeneralProperties { get; set; }

        [Display(Name = "Layer thickness and mode")]
        public int MRightsLayerThickness { get; set; }

        [Display(Name = "Other print parameters (time estimate)")]
        public int MRightsOtherPrintParameters { get; set; }

        [Display(Name = "DLP Movement tab")]
        public int MRightsDlp { get; set; }

        [Display(Name = "SLA Movement tab")]
        public int MRightsSla { get; set; }

        [Display(Name = "Z Bleed correction")]
        public int MRightsZBleedCorrection { get; set; }

        [Display(Name = "Shrinkage correction")]
        public int MRightsShrinkageCorrection { get; set; }

        [Display(Name = "Anti aliasing")]
        public int MRightsAntiAliasing { get; set; }

        [Display(Name = "XY Compensation (offset)")]
        public int MRightsXYCorrection { get; set; }

        [Display(Name = "Curve reduction")]
        public int MRightsCurveReduction { get; set; }

        [Display(Name = "Pixel dimming")]
        public int MRightsPixelDimming { get; set; }

        [Display(Name = "3D Anti aliasing")]
        public int MRightsAntiAliasing3D { get; set; }

        [Display(Name = "Non linear gray scale filter")]
        public int MRightsNonLinearFilter { get; set; }

        [Display(Name = "Custom settings")]
        public int MRightsCustomSettings { get; set; }

        /// <summary>
        /// The typed constructor fills the first three display strings from the pool.
        /// DisplayPriceFormula stays null.
        /// </summary>
        [ProfileSetting]
        public string DisplayDensity { get; set; }
        [ProfileSetting]
        public string DisplayPricePer { get; set; }
        [ProfileSetting]
        public string DisplayCurrency { get; set; }
        [ProfileSetting]
        public string DisplayPriceFormula { get; set; }


        /// <summary>
        /// Overlay text and its on-off flag. Neither constructor sets them.
        /// </summary>
        public string Display3DOverlayText { get; set; }
        public bool Display3DOverlay { get; set; }

        public string SelectedPartsTemplate { get; set; }
        #endregion WELVOTRO

        #region Methods
        /// <summary>
        /// Leaves every property at its initializer or type default and sets no Id, so Id stays
        /// Guid.Empty and Name stays null until assigned. Only the typed constructor adds the
        /// starting profiles and platform.
        /// </summary>
        public Machine()
        {
            // Called first, like in the typed constructor, so the list properties are prepared
            // before anything else touches them.
            MachineHelpers.InitializeProfileLists(this);
        }
        /// <summary>
        /// The machine's template variables are its [ProfileSetting] properties, which the
        /// TemplateRenderer reads itself; the machine adds none beyond them. Its custom values are
        /// exposed by the print profile, which holds their values.
        /// </summary>
        public List<ConfigEntry> GetVariables()
        {
            // Returns a new empty list on every call, so callers can add entries without affecting
            // the machine.
            return new List<ConfigEntry>();
        }
        /// <summary>
        /// Create a new machine instance from scratch
        /// </summary>
        /// <param name="type"></param>
        /// <param name="name"></param>
        public Machine(MachineType type, string name)
        {
            // Must run before the type branches, because the constructor ends by adding to
            // supportprofiles, printprofiles and buildplatforms.
            MachineHelpers.InitializeProfileLists(this);
            // These three values are set before branching, so every machine type gets them. The
            // inkjet branch later overrides the angle with 89.
            CriticalBuildAngle = 30;
            BuildTableDistanceHigh = 10;
            BuildTableDistanceLow = 5;
            // The display units and currency come from pooled strings and are the same for every
            // machine type.
            DisplayDensity = StringPool.GetString(313635649);
            DisplayPricePer = StringPool.GetString(313635634);
            DisplayCurrency = StringPool.GetString(313729255);

            // These section flags are on for all types, even for a MachineType value that none of
            // the branches below handle.
            SectionBuildProperties = true;
            SectionHttpUpload = true;
            SectionPlatformLabels = true;
            HttpUploadStartAfterSlicing  = false;

            // A fresh Id and TypeId are created here. The SLA and inkjet branches replace Id again
            // with another new Guid, so only the DLP path keeps this first value.
            this.Id = Guid.NewGuid();
            this.TypeId = Guid.NewGuid();
            //rights
            this.MRightsGeneralProperties = 1;
            this.MRightsLayerThickness = 1;
            this.MRightsOtherPrintParameters = 1;
            this.MRightsDlp = 1;
            this.MRightsSla = 1;
            this.MRightsZBleedCorrection = 1;
            this.MRightsShrinkageCorrection = 1;
            this.MRightsXYCorrection = 1;
            this.MRightsCurveReduction = 1;
            this.MRightsAntiAliasing = 1;
            this.MRightsPixelDimming = 1;
            this.MRightsAntiAliasing3D = 1;
            this.MRightsNonLinearFilter = 1;
            this.MRightsCustomSettings = 1;


            // Rights are adjusted by machine type after all of them are set to 1. DLP raises the
            // SLA movement tab to 3. DLPSLA keeps every value at 1. SLA raises the DLP tab, anti
            // aliasing, pixel dimming, 3D anti aliasing and the non-linear filter to 3. Inkjet
            // raises both movement tabs to 3.
            if (type == MachineType.DLP)
            {
                // Only the SLA movement right changes for DLP.
                this.MRightsSla = 3;
            }
            else if (type == MachineType.DLPSLA)
            {
            }
            else if (type == MachineType.SLA)
            {
                // An SLA machine gets 3 on the DLP tab and on the four pixel-related settings.
                this.MRightsDlp = 3;
                this.MRightsAntiAliasing = 3;
                this.MRightsPixelDimming = 3;
                this.MRightsAntiAliasing3D = 3;
                this.MRightsNonLinearFilter = 3;


            }
            else if (type == MachineType.Inkjet)
            {
                // An inkjet machine gets 3 on both movement tabs, while its pixel-related rights
                // remain 1.
                this.MRightsDlp = 3;
                this.MRightsSla = 3;
            }

            // DLP and DLPSLA share one set of defaults. A MachineType value that matches none of
            // the three branches skips all of them, but still gets its rights, Ids, display
            // defaults and the three starting list entries. Its Name stays null, so GetName falls
            // back to the Id.
            if (type == MachineType.DLP || type == MachineType.DLPSLA)
            {
                this.WhiteLabelEnum = StringPool.GetString(313760863);
                this.SizeX = 96;
                this.SizeY = 54;
                this.SizeZ = 150;
                this.Active = true;
                this.Archived = false;
                this.SectionDeadZone = true;
                // The name passed in is stored only inside a branch. That is why an unhandled type
                // keeps a null Name.
                this.Name = name;
                this.UserId = Guid.Empty;

                OriginX = 0f;
                OriginY = 0f;
                this.LightMaskPointsX = 8;
                this.LightMaskPointsY = 6;
                this.LightMaskValuesBytes = string.Empty;
                this.LightMaskValuesMm = string.Empty;
                this.LightMaskCustom = false;
                this.LightMaskCustomPath = string.Empty;
                NanoDLP = false;
                NanoDLPIPAddress = StringPool.GetString(313635622);
                StlLinkFileType = StlLinkTyp.Stl;
                StlLinkPath = string.Empty;
                DeleteFolderAfterZip = true;
                ExternalProgram = false;
                ExternalProgramName = string.Empty;
                ExternalProgramPath = string.Empty;
                // The image is chosen by the type argument, so DLP and DLPSLA can get different
                // images even though they share this branch.
                this.Image = MachineHelpers.GetMachineImagePng(type);
                this.PixelsSwath = 0;
                // 1920 by 1080 pixels over 96 by 54 mm gives a square 0.05 mm pixel.
                this.PixelsX = 1920;
                this.PixelsY = 1080;
                GCodeLineEnding = GCodeEndOfLineChar.CRLF;
                // These three template assignments are replaced later in this branch by the
                // multi-line values built further down. What stays in effect are the later values.
                GCodeEnd = StringPool.GetString(313635594);
                GCodeLayer = StringPool.GetString(313635594);
                GCodeStart = StringPool.GetString(313635594);
                this.GCodeExportForDlp = true;
                this.GcodeFilename = StringPool.GetString(313635838);
                // Taken from local time when the machine is created.
                this.LastUpdated = DateTime.Now;
                this.SliceFileName = StringPool.GetString(313635818);
                this.SliceJobName = StringPool.GetString(313635770);
                SlaCoordinateCorrection = false;
                SlaCoordinateCorrectionX = string.Empty;
                SlaCoordinateCorrectionY = string.Empty;
                // Type is stored only here and in the other two branches.
                this.Type = type;

                this.SectionExternalProgram = true;
                this.SectionGCode = true;
                this.SectionLightMask = true;
                this.SectionNanoDLP = true;
                this.SectionOtherFilesOutput = true;
                this.SectionPrinterOrigin = true;
                this.SectionSlaCoordinateCorrection = false;
                this.SectionStlLinkExport = true;
                this.SectionZipOutput = true;
                this.SectionUdpUpload = true;
                // Zipping starts off, but the extension is still preset, so enabling Zip works
                // without entering one.
                this.Zip = false;                 
                this.ZipExtension = StringPool.GetString(313754079);
                this.SliceFormatId = SliceFormat.Png8;
                this.FlipX = false;
                this.FlipY = true;//DLP printers usually have this on
                // The start template is three pooled lines. Each line gets Environment.NewLine, so
                // the text also ends with a newline.
                this.GCodeStart = StringPool.GetString(313642106) + Environment.NewLine;
                this.GCodeStart += StringPool.GetString(313642074) + Environment.NewLine;
                this.GCodeStart += StringPool.GetString(313642042) + Environment.NewLine;

                // The per-layer template is six pooled lines, assigned with = first so it replaces
                // the placeholder set above.
                this.GCodeLayer = StringPool.GetString(313642019) + Environment.NewLine;
                this.GCodeLayer += StringPool.GetString(313641985) + Environment.NewLine;
                this.GCodeLayer += StringPool.GetString(313642183) + Environment.NewLine;
                this.GCodeLayer += StringPool.GetString(313642348) + Environment.NewLine;
                this.GCodeLayer += StringPool.GetString(313642281) + Environment.NewLine;
                this.GCodeLayer += StringPool.GetString(313642256) + Environment.NewLine;

                // The end template is two pooled lines.
                this.GCodeEnd = StringPool.GetString(313642480) + Environment.NewLine;
                this.GCodeEnd += StringPool.GetString(313642450) + Environment.NewLine;
                // The same pooled format string as in the SLA branch.
                this.GCodeLineFormat = StringPool.GetString(313642424);
            }
            else if(type==MachineType.SLA)
            {
                this.WhiteLabelEnum = StringPool.GetString(313760863);
                this.SizeX = 130;
                this.SizeY = 130;
                this.SizeZ = 150;
                this.Active = true;
                this.Archived = false;
                this.SectionDeadZone = true;
                this.Name = name;
                this.UserId = Guid.Empty;
                // Replaces the Id set before branching. The support profile added at the end of
                // the constructor uses this newer value.
                this.Id = Guid.NewGuid();
                // Minus half of the 130 mm size in both axes.
                this.OriginX = -65f;
                this.OriginY = -65f;
                this.LightMaskPointsX = 8;
                // The SLA light mask grid is square, 8 by 8, like the platform itself.
                this.LightMaskPointsY = 8;
                this.LightMaskValuesBytes = string.Empty;
                this.LightMaskValuesMm = string.Empty;
                this.LightMaskCustom = false;
                this.LightMaskCustomPath = string.Empty;
                NanoDLP = false;
                NanoDLPIPAddress = StringPool.GetString(313635622);
                StlLinkFileType = StlLinkTyp.Stl;
                StlLinkPath = string.Empty;
                DeleteFolderAfterZip = true;
                ExternalProgram = false;
                ExternalProgramName = string.Empty;
                ExternalProgramPath = string.Empty;
                this.Image = MachineHelpers.GetMachineImagePng(type);
                this.PixelsSwath = 0;
                this.PixelsX = 1920;
                // 130 mm over 1920 pixels gives about 0.0677 mm per pixel in both axes.
                this.PixelsY = 1920;
                GCodeLineEnding = GCodeEndOfLineChar.CRLF;
                GCodeEnd = StringPool.GetString(313635594);
                GCodeLayer = StringPool.GetString(313635594);
                GCodeStart = StringPool.GetString(313635594);
                this.GCodeExportForDlp = false;
                this.GcodeFilename = StringPool.GetString(313635838);
                this.LastUpdated = DateTime.Now;
                this.SliceFileName = StringPool.GetString(313635818);
                this.SliceJobName = StringPool.GetString(313635770);
                // These three values are written again further down this branch. The later
                // assignments decide the final state.
                SlaCoordinateCorrection = true;
                SlaCoordinateCorrectionX = StringPool.GetString(313635594);
                SlaCoordinateCorrectionY = StringPool.GetString(313635594);
                this.Type = type;

                this.SectionExternalProgram = true;
                this.SectionGCode = true;
                // SLA is the only type whose light mask section starts disabled.
                this.SectionLightMask = false;
                this.SectionNanoDLP = true;
                this.SectionOtherFilesOutput = true;
                this.SectionPrinterOrigin = true;
                // SLA is the only type that enables the coordinate correction section.
                this.SectionSlaCoordinateCorrection = true;
                this.SectionStlLinkExport = true;
                this.SectionZipOutput = true;
                this.SectionUdpUpload = true;
                this.Zip = false;                 
                this.ZipExtension = StringPool.GetString(313754079);
                this.SliceFormatId = SliceFormat.GCode_SLA;
                this.FlipX = false;
                this.FlipY = false;

                // Assigned with =, so the start template replaces the placeholder above and is
                // made of nine lines.
                this.GCodeStart = StringPool.GetString(313642388) + Environment.NewLine;
                this.GCodeStart += StringPool.GetString(313642369) + Environment.NewLine;
                this.GCodeStart += StringPool.GetString(313642599) + Environment.NewLine;
                this.GCodeStart += StringPool.GetString(313642566) + Environment.NewLine;
                // One start line has the UI preview text and the application version inserted
                // between pooled pieces. The version is captured once, when the machine is
                // created.
                this.GCodeStart += StringPool.GetString(313642528) + UiTheme.GetPreviewText() + StringPool.GetString(313760837) + PrintSession.AppVersion.ToString() + Environment.NewLine;
                this.GCodeStart += StringPool.GetString(313642507) + Environment.NewLine;
                this.GCodeStart += StringPool.GetString(313642727) + Environment.NewLine;
                this.GCodeStart += StringPool.GetString(313642711) + Environment.NewLine;
                this.GCodeStart += StringPool.GetString(313642679) + Environment.NewLine;
                // The layer template uses += from its first line, so its four pooled lines are
                // appended to the placeholder assigned above, not in place of it.
                this.GCodeLayer += StringPool.GetString(313642666) + Environment.NewLine;
                this.GCodeLayer += StringPool.GetString(313642632) + Environment.NewLine;
                this.GCodeLayer += StringPool.GetString(313642854) + Environment.NewLine;
                this.GCodeLayer += StringPool.GetString(313642833) + Environment.NewLine;
                // The end template is reassigned with = and built from eight pooled lines. Its
                // first two lines reuse pieces that also appear in the layer template, in swapped
                // order.
                this.GCodeEnd = StringPool.GetString(313642632) + Environment.NewLine;
                this.GCodeEnd += StringPool.GetString(313642666) + Environment.NewLine;
                this.GCodeEnd += StringPool.GetString(313642789) + Environment.NewLine;
                this.GCodeEnd += StringPool.GetString(313642775) + Environment.NewLine;
                this.GCodeEnd += StringPool.GetString(313642761) + Environment.NewLine;
                this.GCodeEnd += StringPool.GetString(313643001) + Environment.NewLine;
                this.GCodeEnd += StringPool.GetString(313642991) + Environment.NewLine;
                this.GCodeEnd += StringPool.GetString(313642954) + Environment.NewLine;
                this.GCodeLineFormat = StringPool.GetString(313642424);
                // A second assignment to the same true value set above.
                SlaCoordinateCorrection = true;

                // Replaces the X correction placeholder with twelve lines, each ending in
                // Environment.NewLine. Any code that parses it has to cope with the trailing empty
                // line.
                this.SlaCoordinateCorrectionX = StringPool.GetString(313642934) + Environment.NewLine;
                this.SlaCoordinateCorrectionX += StringPool.GetString(313642921) + Environment.NewLine;
                this.SlaCoordinateCorrectionX += StringPool.GetString(313642905) + Environment.NewLine;
                this.SlaCoordinateCorrectionX += StringPool.GetString(313642889) + Environment.NewLine;
                this.SlaCoordinateCorrectionX += StringPool.GetString(313641081) + Environment.NewLine;
                this.SlaCoordinateCorrectionX += StringPool.GetString(313641065) + Environment.NewLine;
                this.SlaCoordinateCorrectionX += StringPool.GetString(313641049) + Environment.NewLine;
                this.SlaCoordinateCorrectionX += StringPool.GetString(313641035) + Environment.NewLine;
                this.SlaCoordinateCorrectionX += StringPool.GetString(313641021) + Environment.NewLine;
                this.SlaCoordinateCorrectionX += StringPool.GetString(313641007) + Environment.NewLine;
                this.SlaCoordinateCorrectionX += StringPool.GetString(313640993) + Environment.NewLine;
                this.SlaCoordinateCorrectionX += StringPool.GetString(313640979) + Environment.NewLine;

                // The Y correction text is built the same way: twelve lines, each with a trailing
                // newline.
                this.SlaCoordinateCorrectionY = StringPool.GetString(313640964) + Environment.NewLine;
                this.SlaCoordinateCorrectionY += StringPool.GetString(313641204) + Environment.NewLine;
                this.SlaCoordinateCorrectionY += StringPool.GetString(313641188) + Environment.NewLine;
                this.SlaCoordinateCorrectionY += StringPool.GetString(313641175) + Environment.NewLine;
                this.SlaCoordinateCorrectionY += StringPool.GetString(313641158) + Environment.NewLine;
                this.SlaCoordinateCorrectionY += StringPool.GetString(313641142) + Environment.NewLine;
                this.SlaCoordinateCorrectionY += StringPool.GetString(313641129) + Environment.NewLine;
                this.SlaCoordinateCorrectionY += StringPool.GetString(313641114) + Environment.NewLine;
                this.SlaCoordinateCorrectionY += StringPool.GetString(313641100) + Environment.NewLine;
                this.SlaCoordinateCorrectionY += StringPool.GetString(313641089) + Environment.NewLine;
                this.SlaCoordinateCorrectionY += StringPool.GetString(313641330) + Environment.NewLine;
                this.SlaCoordinateCorrectionY += StringPool.GetString(313641319) + Environment.NewLine;
            }
            else if (type == MachineType.Inkjet)
            {
                // The inkjet defaults copy the DLP platform size and pixel grid, with 96 by 54 mm
                // at 1920 by 1080 pixels, so the pixel pitch is again 0.05 mm.
                this.WhiteLabelEnum = StringPool.GetString(313760863);
                this.SizeX = 96;
                this.SizeY = 54;
                this.SizeZ = 150;
                this.Active = true;
                this.Archived = false;
                this.SectionDeadZone = true;
                this.Name = name;
                this.UserId = Guid.Empty;
                // Like the SLA path, this replaces the Id created before branching.
                this.Id = Guid.NewGuid();
                this.OriginX = 0f;
                this.OriginY = 0f;
                this.LightMaskPointsX = 8;
                this.LightMaskPointsY = 6;
                this.LightMaskValuesBytes = string.Empty;
                this.LightMaskValuesMm = string.Empty;
                this.LightMaskCustom = false;
                this.LightMaskCustomPath = string.Empty;
                NanoDLP = false;
                NanoDLPIPAddress = StringPool.GetString(313635622);
                StlLinkFileType = StlLinkTyp.Stl;
                StlLinkPath = string.Empty;
                DeleteFolderAfterZip = true;
                ExternalProgram = false;
                ExternalProgramName = string.Empty;
                ExternalProgramPath = string.Empty;
                this.Image = MachineHelpers.GetMachineImagePng(type);
                this.PixelsSwath = 0;
                this.PixelsX = 1920;
                this.PixelsY = 1080;
                GCodeLineEnding = GCodeEndOfLineChar.CRLF;
                // All three G-code parts get the same pooled string, the one WhiteLabelEnum uses.
                // None of them is rebuilt later in this branch.
                GCodeEnd = StringPool.GetString(313760863);
                GCodeLayer = StringPool.GetString(313760863);
                GCodeStart = StringPool.GetString(313760863);
                // Inkjet keeps G-code export for DLP turned on, like DLP does.
                this.GCodeExportForDlp = true;
                this.GcodeFilename = StringPool.GetString(313635838);
                this.LastUpdated = DateTime.Now;
                this.SliceFileName = StringPool.GetString(313635818);
                this.SliceJobName = StringPool.GetString(313635770);
                SlaCoordinateCorrection = false;
                SlaCoordinateCorrectionX = string.Empty;
                SlaCoordinateCorrectionY = string.Empty;
                this.Type = type;

                // This branch does not set SectionUdpUpload, so it stays false for inkjet, while
                // DLP and SLA set it true.
                this.SectionExternalProgram = true;
                this.SectionGCode = true;
                this.SectionLightMask = true;
                this.SectionNanoDLP = true;
                this.SectionOtherFilesOutput = true;
                this.SectionPrinterOrigin = true;
                this.SectionSlaCoordinateCorrection = false;
                this.SectionStlLinkExport = true;
                this.SectionZipOutput = true;
                this.Zip = false;
                this.ZipExtension = StringPool.GetString(313754079);
                this.SliceFormatId = SliceFormat.Png8;
                this.FlipX = false;
                // Only Y is flipped, as for DLP.
                this.FlipY = true;
                // Replaces the 30 set before branching. Inkjet is the only type with a different
                // value.
                this.CriticalBuildAngle = 89;
            }
            //Support profiles
            supportprofiles.Add(new SupportProfile(Id));

            //print profiles
            printprofiles.Add(new PrintProfile(this));

            //buildplatforms
            buildplatforms.Add(MachineHelpers.CreateDefaultBuildPlatform(this));
        }

        

        /// <summary>
        /// Creates a ram copy of the machine object
        /// </summary>
        /// <returns></returns>
        public Machine Clone()
        {
            // MemberwiseClone copies fields shallowly. The list properties, the Image array and
            // any other reference-typed values are shared between the copy and the original, so
            // adding a print profile to one also shows up in the other. Value fields such as sizes
            // and flags are independent.
            Machine m1 = (Machine)this.MemberwiseClone();
            return m1;
        }

        /// <summary>
        /// Returns an icon of the machine representing where you can place the jobs. A separate bitmap is used 
        /// to give every platform a unique color instead of having all black.
        /// </summary>
        /// <param name="size">Size of the icon in pixels</param>
        /// <returns></returns>
        public SKBitmap GetIcon(int size)
        {
            // Hands the whole machine and the size to MachineHelpers.RenderMachineThumbnail, with
            // both flags false. The caller gets the SKBitmap that the helper returns.
            return MachineHelpers.RenderMachineThumbnail(this, size, false, false);
        }
       
        public string GetName()
        {
            // C# string concatenation treats a null Name as empty. So a default machine with no
            // name gets just the pooled suffix, and a non-default machine with no name gets null,
            // which the check below replaces with the Id.
            string nm = Name;
            // The suffix is added before the empty test, so it counts toward making the name
            // non-empty.
            if (Default) nm+= StringPool.GetString(313641305);
            // The Id text is the fallback for null or empty names. A machine from the
            // parameterless constructor would show Guid.Empty as all zeros.
            if (string.IsNullOrEmpty(nm))
                nm = Id.ToString();
            return nm;
        }

        public string GetId()
        {
            // Guid.ToString() with no format argument uses the hyphenated 36-character form.
            return Id.ToString();
        }

        public List<string> GetCustomSettingKeys()
        {
            // Holds the current profile. It exists only to shorten the five key checks below.
            PrintProfile p=null;
            List<string> all = new List<string>();
            // Iterating printprofiles throws if the list is null. An empty list returns an empty
            // result.
            foreach (PrintProfile pf in printprofiles)
            {
                p = pf;
                // Checks the five custom key slots of each profile in order. It skips null or
                // empty keys and duplicates, so keys keep the order in which they first appear.
                // For example, one profile with keys x and y followed by one with y and z gives x,
                // y, z.
                if (!string.IsNullOrEmpty(p.CustomSetting1Key))
                    if (!all.Contains(p.CustomSetting1Key))
                        all.Add(p.CustomSetting1Key);
                if (!string.IsNullOrEmpty(p.CustomSetting2Key))
                    if (!all.Contains(p.CustomSetting2Key))
                        all.Add(p.CustomSetting2Key);
                if (!string.IsNullOrEmpty(p.CustomSetting3Key))
                    if (!all.Contains(p.CustomSetting3Key))
                        all.Add(p.CustomSetting3Key);
                if (!string.IsNullOrEmpty(p.CustomSetting4Key))
                    if (!all.Contains(p.CustomSetting4Key))
                        all.Add(p.CustomSetting4Key);
                if (!string.IsNullOrEmpty(p.CustomSetting5Key))
                    if (!all.Contains(p.CustomSetting5Key))
                        all.Add(p.CustomSetting5Key);
            }
            // A new list on each call, holding plain strings. Changing it does not affect any
            // profile.
            return all;
        }

        public List<SettingEntry> CreateDgcList()
        {
            // Returns a new empty list on every call, like its static counterpart below.
            return new List<SettingEntry>();
        }

        public static List<SettingEntry> CreateDefaultDgcList()
        {
            // Also empty and newly created, so callers can fill it freely.
            return new List<SettingEntry>();
        }

        #endregion
    }
}
