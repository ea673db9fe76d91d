/*
 * Event handlers for the profile settings page, kept in two nested classes that reach the page's
 * private controls through an owner reference. ProfileEventHandlers holds the page and the profile
 * being edited. Most of its handlers only ask the page to redraw its previews; a few open a dialog
 * or panel and copy what comes back into controls or straight into the profile.
 * FolderEventHandlers reaches the page through a ProfileEventHandlers instance, so that instance's
 * Owner must be set before any folder handler runs. The page constructor creates both objects and
 * sets their fields before it wires any event to them.
 */
using System;
using System.Collections.Generic;

internal sealed partial class ProfileSettingsPage
{
    private sealed class ProfileEventHandlers
    {
        /// <summary>
        /// Page whose controls every handler reads and writes. The page constructor sets it once,
        /// and each handler dereferences it without a null check.
        /// </summary>
        public ProfileSettingsPage Owner;

        /// <summary>
        /// The same profile object the page edits. ApplyGrayScaleFormula writes into it directly
        /// instead of waiting for the page's name-based write-back.
        /// </summary>
        public MiteZa.fsettings.PrintProfile Profile;

        /// <summary>
        /// Serves as the view's can-execute test. It shows an error and returns false when the name
        /// box text is null or empty, and returns true otherwise, so a name made only of spaces
        /// still passes.
        /// </summary>
        internal bool ValidateProfileName()
        {
            if (string.IsNullOrEmpty(this.Owner.profileNameTextBox.GetText()))
            {
                AppBootstrap.GetLogger().
                ShowError(
                ResourceStrings.ResourceText201() + StringPool.GetString(313760837) + ResourceStrings.ResourceString313701900());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Most handlers in this class share this body: they only ask the page to recompute its
        /// previews and dependent fields, which UpdatePreviews skips while the page is still
        /// loading.
        /// </summary>
        internal void OnSettingChanged01(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OpenHelpLink(object sender, System.EventArgs e)
        {
            // Shows the part tree dialog for the custom export sink, offering the same type list
            // that the page gives to FolderEventHandlers.
            PartTreeDialog.Show(this.Owner.customExportSink, ResourceStrings.ResourceString313702585(), TemplateRenderer.poleTypyPolozekInstance, null);
        }

        internal void OnSettingChanged02(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged03(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged04(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged05(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged06(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged07(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged08(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged09(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged10(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged11(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged12(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged13(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged14(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged15(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged16(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged17(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged18(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged19(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged20(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged21(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged22(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged23(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        /// <summary>
        /// Opens an exposure calibration panel seeded with the profile and the current value of
        /// exposureTimeInput. Afterwards it copies back only results above zero; a zero or negative
        /// result leaves its control unchanged.
        /// </summary>
        internal void ApplyFilterOptions(object sender, System.EventArgs e)
        {
            var panel = new ExposureCalibrationPanel(
                    AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313599687), true), this.Profile,
                        this.Owner.exposureTimeInput.GetValue());

            // Update runs the panel, and its result properties are read only after it returns.
            panel.Update();

            if (panel.ExposureEnergy > 0.0f)
            {
                // The cast truncates toward zero, so an energy of 7.9 is stored as 7 in the
                // integer editor.
                this.Owner.exposureEnergyEditor.SetValue((int)panel.ExposureEnergy);
            }

            if (panel.ExposureDose > 0.0f)
            {
                this.Owner.exposureTimeInput.SetValue(panel.ExposureDose);
            }
        }

        internal void OnSettingChanged24(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged25(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged26(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged27(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged28(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged29(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged30(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged31(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        /// <summary>
        /// Shows a warning whenever compensationCheck is selected, whichever control raised the
        /// event, and then refreshes the previews in either case.
        /// </summary>
        internal void CheckSourceBeforeRefresh(object sender, System.EventArgs e)
        {
            if (this.Owner.compensationCheck.GetIsSelected())
            {
                AppBootstrap.GetLogger().
                        ShowWarning(ResourceStrings.GetString214());
            }

            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged32(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged33(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged34(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged35(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged36(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        /// <summary>
        /// Opens a machine setup panel for the owner's machine. When the panel reports a loaded
        /// file, its path and name are stored; when it does not, nothing changes.
        /// </summary>
        internal void ApplyGrayScaleFormula(object sender, System.EventArgs e)
        {
            var panel = new MachineSetupPanel(
                    AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313599669), true), this.Profile,
                        this.Owner.machine);

            panel.Update();

            if (panel.IsLoaded())
            {
                // The text box carries the NonLinearGrayScaleFilter name, so it is set as well;
                // the page's later name-based write-back then stores this same path and not older
                // text.
                this.Owner.grayScaleFilterTextBox.SetText(panel.FilePath());
                // The formula property receives the file name, while the filter property and the
                // text box receive the full path.
                this.Profile.NonLinearGrayScaleFilterFormula = panel.FileName();
                this.Profile.NonLinearGrayScaleFilter = panel.FilePath();
            }
        }

        internal void OnSettingChanged37(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged38(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged39(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged40(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged41(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged42(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged43(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged44(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }

        internal void OnSettingChanged45(object sender, System.EventArgs e)
        {
            this.Owner.UpdatePreviews();
        }
    }

    /// <summary>
    /// Opens the dialogs of the folder export sinks
    /// </summary>
    private sealed class FolderEventHandlers
    {
        /// <summary>
        /// Types listed in the dialogs
        /// </summary>
        public System.Collections.Generic.List<System.Type> FolderTypes;

        /// <summary>
        /// Only its Owner is used, to reach the page's three folder sinks.
        /// </summary>
        public ProfileSettingsPage.ProfileEventHandlers Handlers;

        internal void OnOpenFirstFolder(object sender, System.EventArgs e)
        {
            // The three folder handlers differ only in which sink and which caption the dialog
            // gets; all of them share FolderTypes.
            PartTreeDialog.Show(this.Handlers.Owner.firstFolderSink, ResourceStrings.ResourceText003(), this.FolderTypes, null);
        }

        internal void OnOpenSecondFolder(object sender, System.EventArgs e)
        {
            PartTreeDialog.Show(this.Handlers.Owner.secondFolderSink, ResourceStrings.ResourceString286(), this.FolderTypes, null);
        }

        internal void OnOpenThirdFolder(object sender, System.EventArgs e)
        {
            PartTreeDialog.Show(this.Handlers.Owner.thirdFolderSink, ResourceStrings.LocalizedString032(), this.FolderTypes, null);
        }
    }
}
