/*
 * Lets the user pick an interface culture and, optionally, one downloaded settings package, then
 * saves both to the application settings. The constructor builds the layout, seeds the culture
 * selector, gates the primary action with ValidateSelection and starts a background download. The
 * download reports back through PostStatus and ApplyLoadResult, which queue their UI changes and
 * fill Pages. OnPrimaryChanged maps the selected list index back to a Pages entry, using
 * usingFallbackFont to know how many fixed entries come before the packages.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Panel to select the interface language and an optional settings package
/// </summary>
sealed class LanguageDialog : ControlPanelBase
{
    /// <summary>
    /// Packages from the last download; this stays null until ApplyLoadResult receives a non-null
    /// result.
    /// </summary>
    public List<EmbeddedFile> Pages;

    /// <summary>
    /// Only one default entry precedes the packages in the list
    /// </summary>
    private bool usingFallbackFont;

    private Label2 cultureGroup;
    private EnumSelector<MiteZa.fsettings.FCulture> cultureSelector;
    private GridLayout cultureLayout;
    private Label2 packageGroup;
    private ISelectableList<ImageListItem> packageList;
    private StatusLabel statusLabel;
    private GridLayout packageLayout;
    private StatusLabel packageLabel;

    /// <summary>
    /// The selector gets its value before its listener is attached, and ApplyTexts runs once after
    /// the layout is built.
    /// </summary>
    public LanguageDialog(IPanelView view) : base(view, ResourceStrings.LocalizedString0302(), true, true, false)
    {
        cultureGroup = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.LocalizedString230(), null);
        cultureSelector = AppBootstrap.ViewRegistry.CreateEnumItem<MiteZa.fsettings.FCulture>(string.Empty, string.Empty);
        cultureLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        packageGroup = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.LocalizedString064(), null);
        packageList = AppBootstrap.ViewRegistry.CreateObjectItem<ImageListItem>(string.Empty, string.Empty);
        statusLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
        packageLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        packageLabel = AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.LocalizedString0272());
        BuildLayout();
        cultureSelector.SetValue(PrintSession.GetAppSettings().fculture);
        cultureSelector.AddSelectionListener(OnCultureChanged);
        // The panel's primary action is allowed only while ValidateSelection returns true.
        view.SetCanExecute(ValidateSelection);
        ApplyTexts();
        // The package list arrives in the background; PostStatus and ApplyLoadResult report back.
        new SettingsManager().DownloadSupportList(PostStatus, ApplyLoadResult, 300);
    }

    private void ApplyTexts()
    {
        cultureGroup.SetTitle(ResourceStrings.LocalizedString230());
        packageGroup.SetTitle(ResourceStrings.LocalizedString064());
        packageLabel.SetTitle(ResourceStrings.LocalizedString0272());
        baseControl.Caption(ResourceStrings.LocalizedString0302());
        primarySeries.SetTitle(ResourceStrings.ResourceText312());
    }

    private void BuildLayout()
    {
        InitializeCharts(true);
        // The list starts with two fixed entries, at index 0 and index 1, and downloaded packages
        // are appended after them.
        List<string> options = new List<string>() { ResourceStrings.ResourceString313703934(), ResourceStrings.LocalizedString1772() };
        packageList.FObjects = ReflectionMapper.ToOptions(options);
        cultureLayout.AddColumns(new float[] { 100f });
        cultureLayout.AddRow(new object[] { cultureSelector });
        cultureGroup.AddChild(cultureLayout);
        packageLayout.AddColumns(new float[] { 100f });
        packageLayout.AddRow(new object[] { packageLabel });
        packageLayout.AddRow(new object[] { packageList });
        packageLayout.AddRow(new object[] { statusLabel });
        packageGroup.AddChild(packageLayout);
        secondarySeries.SetIsLocked(false);
        baseControl.AddItems(new INamedObject[] { cultureGroup, packageGroup, chart });
    }

    private bool ValidateSelection()
    {
        // Index 0 is the first fixed entry, so the action is refused with a warning until the user
        // picks another entry.
        if (packageList.GetSelectedIndex() != 0)
            return true;

        AppBootstrap.GetLogger().ShowWarning(ResourceStrings.LocalizedString0272() + StringPool.GetString(313762144)
            + ResourceStrings.ResourceString313703934() + StringPool.GetString(313762152));
        return false;
    }

    private void OnCultureChanged(object sender, EventArgs e)
    {
        ApplyTexts();
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
    }

    protected override void OnPrimaryChanged(object sender, EventArgs e)
    {
        // Worked indices: without the fallback font the list is [fixed0, fixed1, A, B], so index 3
        // minus offset 2 gives Pages[1] and index 1 imports nothing. With the fallback font the
        // list is [fixed0, A, B], and index 1 minus offset 1 gives Pages[0].
        if (packageList.GetSelectedIndex() != 1 || usingFallbackFont)
        {
            int offset = 2;
            if (usingFallbackFont)
                offset = 1;
            int index = packageList.GetSelectedIndex() - offset;
            if (ListExtensions.HasIndex(Pages, index))
            {
                byte[] bytes = Pages[index].GetFileBytes();
                if (Pages != null)
                {
                    PrintSession.SetAppSettings(SettingsManager.ImportSettings(bytes));
                }
            }
        }
        // This runs whether or not a package was imported, and after any import, so the culture
        // and the flag are written to the settings that are current before saving.
        SettingsHelpers.SetCulture(PrintSession.GetAppSettings(), cultureSelector.GetValue());
        PrintSession.GetAppSettings().ShownLanguageSelectionFirstTime = true;
        SettingsManager.SaveSettings(PrintSession.GetAppSettings(), string.Empty);
    }

    public void PostStatus(string text, int progress, int maximum, string detail)
    {
        // Status updates are dropped while the control is read-only; otherwise the text is applied
        // through SetCompletedAction.
        if (baseControl.IsReadOnly())
            return;
        baseControl.SetCompletedAction(new Action(() => statusLabel.SetTitle(text)));
    }

    public void ApplyLoadResult(bool failed, object result, string error)
    {
        if (baseControl.IsReadOnly())
            return;
        // Inside the queued action the status is cleared first; a failure or an error stops there,
        // and a null result leaves the list as it was.
        baseControl.SetCompletedAction(new Action(() =>
        {
            statusLabel.SetTitle(string.Empty);
            if (failed)
                return;
            if (!string.IsNullOrEmpty(error))
            {
                AppBootstrap.GetLogger().ShowError(error);
                return;
            }
            if (result != null)
            {
                Pages = (List<EmbeddedFile>)result;
                List<string> options = new List<string>() { ResourceStrings.ResourceString313703934(), ResourceStrings.LocalizedString1772() };
                // If packages arrived, the list is rebuilt and index 0 is selected, which
                // ValidateSelection rejects until the user chooses. If the list is empty, the two
                // original entries stay and index 1 is selected.
                if (Pages.Count > 0)
                {
                    if (UiTheme.GetIsUsingFallbackFont())
                    {
                        // Removing the second fixed entry shifts every package down by one, and
                        // usingFallbackFont records this for OnPrimaryChanged.
                        options.Remove(ResourceStrings.LocalizedString1772());
                        usingFallbackFont = true;
                    }
                    foreach (EmbeddedFile page in Pages)
                    {
                        options.Add(page.Name);
                    }
                    packageList.FObjects = ReflectionMapper.ToOptions(options);
                    packageList.SetSelectedIndex(0);
                    return;
                }
                packageList.SetSelectedIndex(1);
            }
        }));
    }
}
