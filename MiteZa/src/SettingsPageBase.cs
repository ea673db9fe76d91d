/*
 * Base for settings pages. Each page gets a fixed category from resources and cannot be deleted,
 * and ResetFeatureFlags turns off four view-mode toolbar toggles.
 */
using MiteZa.code;

internal abstract class SettingsPageBase : DocumentBase
{
    public SettingsPageBase(string name)
    : base(name)
    {
        SetCategory(ResourceStrings.ResourceString313701798());
        SetDeletable(false);
    }

    public void ResetFeatureFlags()
    {
        ToolbarCommands.WireframeView.SetActive(false);
        ToolbarCommands.AlternateViewMode.SetActive(false);
        ToolbarCommands.TransparentView.SetActive(false);
        ToolbarCommands.ShadedView.SetActive(false);
    }
}
