/*
 * Holds the options for updating one machine: the machine's Guid and how print profiles and
 * support profiles are merged. Each property is tagged with an attribute that names it. The id
 * uses GuidPropertyEditor, and the two merge choices use EnumOption with the MergeOptions type.
 * The setters only store the value.
 */
using System;
using System.Runtime.InteropServices;

internal sealed class MachineUpdateSettings : PropertyAttributeBase
{
    /// <summary>
    /// Guid.Empty until assigned; the two merge fields start at the enum's zero value.
    /// </summary>
    Guid _MachineId = Guid.Empty;
    MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions.MergeOptions _MergePrintProfiles;
    MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions.MergeOptions _MergeSupportProfiles;

    public MachineUpdateSettings()
        : base()
    {
    }

    [GuidPropertyEditor("MachineId", null)]
    public Guid MachineId
    {
        get => _MachineId;
        set
        {
            _MachineId = value;
        }
    }

    [EnumOption("MergePrintProfiles", null, typeof(MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions.MergeOptions), false)]
    public MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions.MergeOptions MergePrintProfiles
    {
        get => _MergePrintProfiles;
        set
        {
            _MergePrintProfiles = value;
        }
    }

    [EnumOption("MergeSupportProfiles", null, typeof(MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions.MergeOptions), false)]
    public MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions.MergeOptions MergeSupportProfiles
    {
        get => _MergeSupportProfiles;
        set
        {
            _MergeSupportProfiles = value;
        }
    }
}
