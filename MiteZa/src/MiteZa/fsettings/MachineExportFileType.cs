/*
 * Lists the twenty-one kinds of file a machine export can produce: XML and JSON settings files,
 * images and views, part meshes and slice logs. Values are implicit, 0 to 20, so inserting a
 * member anywhere but the end renumbers every later one.
 */
using System;

namespace MiteZa.fsettings
{
    [Serializable]
    public enum MachineExportFileType
    {
        [LocalizedDescriptionAttribute("JobXmlFile", null, null)]
        JobXml,
        /// <summary>
        /// The label key here is PrintProfileXml, not the member name, so code that matches labels
        /// to names cannot assume they are equal.
        /// </summary>
        [LocalizedDescriptionAttribute("PrintProfileXml", null, null)]
        MachineAndPrintProfileXml,
        [LocalizedDescriptionAttribute("PreviewPng", null, null)]
        PreviewPng,
        [LocalizedDescriptionAttribute("TextFile", null, null)]
        TextFile,
        [LocalizedDescriptionAttribute("LightMask", null, null)]
        LightMask,
        [LocalizedDescriptionAttribute("MachineXml", null, null)]
        MachineXml,
        [LocalizedDescriptionAttribute("TopViewWithNames", null, null)]
        TopViewWithNames,
        [LocalizedDescriptionAttribute("PartStls", null, null)]
        PartStls,
        [LocalizedDescriptionAttribute("SliceLog", null, null)]
        SliceLog,
        [LocalizedDescriptionAttribute("SlicePartsLog", null, null)]
        SlicePartsLog,
        /// <summary>
        /// The six view members, FrontView through BottomView, are consecutive, with values 10 to
        /// 15.
        /// </summary>
        [LocalizedDescriptionAttribute("FrontView", null, null)]
        FrontView,
        [LocalizedDescriptionAttribute("LeftView", null, null)]
        LeftView,
        [LocalizedDescriptionAttribute("RightView", null, null)]
        RightView,
        [LocalizedDescriptionAttribute("BackView", null, null)]
        BackView,
        [LocalizedDescriptionAttribute("TopView", null, null)]
        TopView,
        [LocalizedDescriptionAttribute("BottomView", null, null)]
        BottomView,
        /// <summary>
        /// JSON members follow for print profile, machine, job and support profile; only the
        /// support profile also has an XML member after them.
        /// </summary>
        [LocalizedDescriptionAttribute("PrintProfileJson", null, null)]
        PrintProfileJson,
        [LocalizedDescriptionAttribute("MachineJson", null, null)]
        MachineJson,
        [LocalizedDescriptionAttribute("JobJson", null, null)]
        JobJson,
        [LocalizedDescriptionAttribute("SupportProfileJson", null, null)]
        SupportProfileJson,
        [LocalizedDescriptionAttribute("SupportProfileXml", null, null)]
        SupportProfileXml
    }
}
