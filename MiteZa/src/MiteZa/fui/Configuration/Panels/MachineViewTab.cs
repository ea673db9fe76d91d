/*
 * Identifies tabs of a machine view; Unknown is value 0, so an unset field names no tab.
 */
namespace MiteZa.fui.Configuration.Panels
{
    internal enum MachineViewTab
    {
        Unknown,
        BuildPlatformTab,
        PropertiesTab,
        SupportProfilesTab,
        PrintProfilesTab,
        MachineCalibrationTab,
        InkjetTab,
        SliceSetupTab,
        WorkFlowTab,
        UserRemarksTab
    }
}
