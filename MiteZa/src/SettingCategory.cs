/// <summary>
/// Pages of the machine settings help; each documented Machine property names the page it belongs
/// to.
/// </summary>
internal enum SettingCategory
{
    MachineBuildPlatform,

    MachineSliceSetup,

    MachineSupportProfiles,

    MachineCalibration,

    MachineWorkflow
}
