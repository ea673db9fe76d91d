internal sealed partial class ProfileSettingsPage : ControlPanelBase
{
}
