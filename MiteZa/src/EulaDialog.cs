/*
 * A dialog that shows licence text in a scrollable multiline box. Its two buttons behave according
 * to the flag passed to the constructor. When the flag is false, the secondary handler exits the
 * application and the primary handler records acceptance in the app settings and saves them. When
 * the flag is true, only the caption differs and neither handler does anything.
 */
using System;

internal sealed class EulaDialog : ControlPanelBase
{
    bool showdisclaimer;
    /// <summary>
    /// These field initializers run before the constructor body, so the controls exist when
    /// buildlayout adds them to the grid.
    /// </summary>
    TextBox2 header_eula = AppBootstrap.ViewRegistry.CreateTextItem(StringPool.GetString(313577214), string.Empty);
    StatusLabel eula_lines = AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.ResourceString313703615());
    GridLayout rowsmargin = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);

    public EulaDialog(IPanelView aneditorpanel, bool mustdisplaydialog) : base(aneditorpanel, ResourceStrings.ResourceString210(), true, true, false)
    {
        buildlayout();
        showdisclaimer = mustdisplaydialog;
        // The secondary button is locked exactly when the disclaimer flag is false.
        secondarySeries.SetIsLocked(!showdisclaimer);
        if (showdisclaimer)
        {
            primarySeries.SetFileName(ResourceStrings.GetText280());
        }
        else
        {
            primarySeries.SetFileName(ResourceStrings.LocalizedString145());
        }
        // The licence text is a resource format string with the theme's header text substituted
        // into its placeholder.
        header_eula.SetText(string.Format(ResourceStrings.ResourceString231(), UiTheme.GetHeaderText()));
        header_eula.SetMultiline(true);
        header_eula.ScrollEnabled = true;
        header_eula.SetDepth(600);
        header_eula.SetOrder(300);
    }
    private void buildlayout()
    {
        InitializeCharts(true);
        // There is a single column sized 100, so the label row and the text row stack vertically.
        rowsmargin.AddColumns(new float[] { 100 });
        rowsmargin.AddRow(new object[] { eula_lines });
        rowsmargin.AddRow(new object[] { header_eula });
        baseControl.AddItems(new INamedObject[] { rowsmargin, chart });
    }
    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
        if (showdisclaimer == false)
        {
            AppBootstrap.ExitApp();
        }
    }
    protected override void OnPrimaryChanged(object sender, EventArgs e)
    {
        if (showdisclaimer == false)
        {
            PrintSession.GetAppSettings().AcceptedEULA = true;
            // Any exception from saving is swallowed. AcceptedEULA stays true in memory even if
            // the file was not written.
            try
            {
                string docresult = SettingsManager.SaveSettings(PrintSession.GetAppSettings(), string.Empty);
            }
            catch (Exception)
            {
            }
        }
    }
}
