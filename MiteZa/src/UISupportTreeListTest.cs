/*
 * Implements a media picker panel with a few support pieces: support-geometry enum conversions,
 * two headless commands that change or save machine settings, two toolbar glyphs and a support-tip
 * settings holder. ItemBrowser loads every cached media entry once in its constructor and keeps
 * that list in memory. The search box and tag combo trigger RefreshList, which rebuilds the
 * visible list from that list. Accepting or double-clicking fills itemsToBeAdded and starts one
 * download at a time. Each completion callback starts the next download, and the control is reset
 * once the queue is empty.
 */
using MiteZa.objects;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class ItemBrowser : ControlPanelBase
{
    private bool loaded;
    private ListState listState;
    private List<string> supportModels;
    /// <summary>
    /// Full in-memory media list loaded once; RefreshList, QueueMatchingItems and the double-click
    /// handler all look entries up here by MediaId.
    /// </summary>
    private List<CachedMedia> allSupports;
    /// <summary>
    /// Pending downloads. Items are taken out one at a time, and OnDownloadCompleted starts the
    /// next one, so only one download runs at any moment.
    /// </summary>
    private Queue<CachedMedia> itemsToBeAdded;
    /// <summary>
    /// Filled only with successful download results; cleared each time a new selection is queued.
    /// </summary>
    public List<CachedMedia> SelectedItems;
    private SettingsManager settingsManager;
    private GridLayout layout;
    private TextBox2 searchTextBox;
    private ISelectableList<ImageListItem> modelComboBox;
    private IMessageBox mediaEditorTreeListDataAccess;
    private StatusLabel infoMessage;
    private ProgressBar progressBar;
    private static readonly int SearchMinSize = 100;

    /// <summary>
    /// Lists the stored media of the given kind (the media list is fetched at start-up), with a
    /// model filter built from their tags (first entry: no filter). multiSelect decides whether
    /// several entries can be picked; a double-click takes one at once. Accepting queues the
    /// selection.
    /// </summary>
    public ItemBrowser(IPanelView view, ListState state, string title, bool multiSelect) : base(view, title, true, true, false)
    {
        listState = state;
        itemsToBeAdded = new Queue<CachedMedia>();
        SelectedItems = new List<CachedMedia>();
        allSupports = CachedMedia.LoadAll(state);
        supportModels = new List<string> { string.Empty };
        supportModels.AddRange(allSupports.Where(x => !string.IsNullOrEmpty(x.Tag)).Select(x => x.Tag).Distinct().OrderBy(x => x));
        layout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        searchTextBox = AppBootstrap.ViewRegistry.CreateTextItem(string.Empty, string.Empty);
        modelComboBox = AppBootstrap.ViewRegistry.CreateObjectItem<ImageListItem>(string.Empty, string.Empty);
        mediaEditorTreeListDataAccess = AppBootstrap.ViewRegistry.CreateMessageBox(SearchMinSize);
        mediaEditorTreeListDataAccess.SetCanExecute(multiSelect);
        infoMessage = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
        progressBar = AppBootstrap.ViewRegistry.CreateSeparatorItem();
        InitializeCharts(true);
        layout.AddColumns(new float[] { 50f, 50f });
        layout.AddRow(new object[] { searchTextBox, modelComboBox });
        layout.AddRow(new object[] { mediaEditorTreeListDataAccess });
        layout.AddRow(new object[] { infoMessage });
        layout.AddRow(new object[] { progressBar });
        baseControl.AddItems(new INamedObject[] { layout, chart });
        modelComboBox.FObjects = ReflectionMapper.ToOptions(supportModels);
        searchTextBox.AddChanged(new EventHandler(OnSearchText));
        modelComboBox.AddFinished(new EventHandler(OnSearchTextCleared));
        mediaEditorTreeListDataAccess.AddFinished(new EventHandler(OnItemSelectionChanged));
        mediaEditorTreeListDataAccess.AddProgressChanged(new EventHandler(OnTreeListItemDoubleClicked));
        view.SetCanExecute(new Func<bool>(QueueMatchingItems));
        RefreshList();
        EnableDisableUI(true);
        loaded = true;
    }

    /// <summary>
    /// Accept handler registered with the view. It does nothing while the accept control is hidden
    /// and shows an error if nothing is selected. It maps each selected Guid back to its cached
    /// entry, skips ids that are no longer in allSupports, and starts the first download. It
    /// returns false on every path; downloads continue through the completion callbacks.
    /// </summary>
    public bool QueueMatchingItems()
    {
        if (!primarySeries.GetIsVisible())
        {
            return false;
        }

        if (mediaEditorTreeListDataAccess.GetResults().Count == 0)
        {
            AppBootstrap.GetLogger().ShowMessage(ResourceStrings.ResourceString313708374(), ResourceStrings.ResourceString313706644(), AlertLevel.Error);
            return false;
        }

        // Earlier queue and results are dropped so that only this selection gets downloaded.
        itemsToBeAdded.Clear();
        SelectedItems.Clear();

        foreach (object selected in mediaEditorTreeListDataAccess.GetResults())
        {
            var item = allSupports.FirstOrDefault(x => x.MediaId == (Guid)selected);
            if (item != null)
            {
                itemsToBeAdded.Enqueue(item);
            }
        }

        if (itemsToBeAdded.Count > 0)
        {
            StartDownload(itemsToBeAdded.Dequeue());
        }

        return false;
    }

    protected override void OnPrimaryChanged(object sender, EventArgs e)
    {
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Rebuilds the visible list from allSupports, sorted by title. The search filter and the tag
    /// filter are applied one after the other, so an entry must pass both. The info label shows a
    /// singular text for one match, the count with a plural text for more, and nothing for zero.
    /// </summary>
    public void RefreshList()
    {
        var sortedSupports = allSupports.OrderBy(x => x.Title).ToList();

        // Whitespace-only text trims to empty, so it applies no search filter.
        if (!string.IsNullOrEmpty(searchTextBox.GetFileName().ToLower().Trim()))
        {
            sortedSupports = sortedSupports.Where(FTreeShouldIncludeOnSearch).ToList();
        }

        // Index 0 is the empty "no filter" entry added in the constructor.
        if (modelComboBox.GetSelectedIndex() != 0)
        {
            var model = supportModels[modelComboBox.GetSelectedIndex()];
            sortedSupports = sortedSupports.Where(x => !string.IsNullOrEmpty(x.Tag) && x.Tag.Equals(model)).ToList();
        }

        mediaEditorTreeListDataAccess.ClearItems();

        foreach (var item in sortedSupports)
        {
            // The MediaId is passed as the last argument; the Guid casts in QueueMatchingItems and
            // OnTreeListItemDoubleClicked depend on selections coming back as these ids.
            mediaEditorTreeListDataAccess.ShowMessage(item.Title, item.DecodeThumb(), item.BuildInfoText(), item.MediaId);
        }

        if (sortedSupports.Count > 0)
        {
            if (sortedSupports.Count == 1)
            {
                infoMessage.SetFileName(StringPool.GetString(313611788) + ResourceStrings.LocalizedString262());
                return;
            }

            infoMessage.SetFileName(sortedSupports.Count.ToString() + StringPool.GetString(313760837) + ResourceStrings.LocalizedString262());
            return;
        }

        infoMessage.SetFileName(string.Empty);
    }

    /// <summary>
    /// Shows or hides the accept control, tag combo and search box together, and clears the
    /// progress bar and caption. When enabling, accept stays hidden if nothing is selected, which
    /// matches OnItemSelectionChanged.
    /// </summary>
    private void EnableDisableUI(bool enabled)
    {
        primarySeries.SetIsVisible(enabled);
        modelComboBox.SetIsVisible(enabled);
        searchTextBox.SetIsVisible(enabled);
        progressBar.SetValue(0);
        captionLabel.SetFileName(string.Empty);

        if (enabled)
        {
            if (mediaEditorTreeListDataAccess.GetResults().Count == 0)
            {
                primarySeries.SetIsVisible(false);
            }
        }
    }

    /// <summary>
    /// Hides the inputs while a download runs, so the queue cannot be refilled partway through.
    /// Progress and completion come back through ReportProgress and OnDownloadCompleted.
    /// </summary>
    private void StartDownload(CachedMedia item)
    {
        EnableDisableUI(false);
        captionLabel.SetFileName(ResourceStrings.GetText301());

        PrintSession.DownloadResource(item, new ProgressCallback(ReportProgress), new CompletionCallback(OnDownloadCompleted));
    }

    /// <summary>
    /// Runs after each download. On failure it shows the error text, with one fixed substring
    /// removed, and stops, so no further queued items are started. On success it records a
    /// CachedMedia result, then starts the next queued item or, when none remain, resets the base
    /// control.
    /// </summary>
    private void OnDownloadCompleted(bool failed, object result, string errorMessage)
    {
        EnableDisableUI(true);
        if (failed)
        {
            if (!string.IsNullOrEmpty(errorMessage))
            {
                AppBootstrap.GetLogger().ShowWarning(errorMessage.Replace(StringPool.GetString(313761006), string.Empty));
            }

            return;
        }

        if (result != null)
        {
            var downloaded = result as CachedMedia;
            if (downloaded != null)
            {
                SelectedItems.Add(downloaded);
            }
        }

        if (itemsToBeAdded.Count > 0)
        {
            StartDownload(itemsToBeAdded.Dequeue());
            return;
        }

        // Reached only after the last queued download succeeded; SelectedItems then holds every
        // result.
        baseControl.Reset();
    }

    private void OnSearchText(object sender, EventArgs e)
    {
        RefreshList();
    }

    private void OnSearchTextCleared(object sender, EventArgs e)
    {
        RefreshList();
    }

    private void OnItemSelectionChanged(object sender, EventArgs e)
    {
        primarySeries.SetIsVisible(mediaEditorTreeListDataAccess.GetResults().Count > 0);
    }

    /// <summary>
    /// The sender carries the clicked entry's MediaId. A match replaces any queued selection with
    /// just that entry and downloads it at once, without going through accept.
    /// </summary>
    private void OnTreeListItemDoubleClicked(object sender, EventArgs e)
    {
        if (sender == null)
        {
            return;
        }

        Guid selectedId = (Guid)sender;
        var item = allSupports.FirstOrDefault(x => x.MediaId == selectedId);
        if (item != null)
        {
            itemsToBeAdded.Clear();
            SelectedItems.Clear();
            itemsToBeAdded.Enqueue(item);
        }

        if (itemsToBeAdded.Count > 0)
        {
            StartDownload(itemsToBeAdded.Dequeue());
        }
    }

    /// <summary>
    /// Case-insensitive substring match on the title. "bra" matches "Bracket A" because both sides
    /// are lower-cased and the search text is trimmed.
    /// </summary>
    private bool FTreeShouldIncludeOnSearch(CachedMedia x)
    {
        return x.Title.ToLower().Contains(searchTextBox.GetFileName().ToLower().Trim());
    }

    /// <summary>
    /// Download progress callback. The caption and bar updates go through
    /// SelectionHelper.InvokeOnMain so the widgets are set on the main thread.
    /// </summary>
    private void ReportProgress(string message, int progress, int total, string detail)
    {
        SelectionHelper.InvokeOnMain(() =>
        {
            captionLabel.SetFileName(message);
            progressBar.SetValue(progress);
        });
    }
}

internal sealed class DefaultLayoutCommand : GlyphRenderer
{
    protected override void Initialize()
    {
        // Draws a number badge showing 11 in the theme fill color.
        DrawNumberBadge(11, UiTheme.GetFillColor());
    }
}

/// <summary>
/// Two-way mapping between the geometry enum and ShapeKind, matched case by case. In both
/// directions, any value not listed falls back to Cylinder.
/// </summary>
internal static class SupportGeometryMapping
{
    public static ShapeKind ToSupportShape(this FSupportGeometryType type)
    {
        // The enum's default value maps to Cylinder before the named cases are checked.
        if (type == default(FSupportGeometryType))
        {
            return ShapeKind.Cylinder;
        }
        if (type == FSupportGeometryType.Flange3)
        {
            return ShapeKind.Flange3;
        }
        if (type == FSupportGeometryType.Flange4)
        {
            return ShapeKind.Flange4;
        }
        if (type == FSupportGeometryType.Flange5)
        {
            return ShapeKind.Flange5;
        }
        if (type == FSupportGeometryType.Flange6)
        {
            return ShapeKind.Flange6;
        }
        if (type == FSupportGeometryType.SquareBeam)
        {
            return ShapeKind.SquareBeam;
        }
        return ShapeKind.Cylinder;
    }

    public static FSupportGeometryType ToGeometryType(this ShapeKind kind)
    {
        if (kind == ShapeKind.Cylinder)
        {
            return FSupportGeometryType.Cylinder;
        }
        if (kind == ShapeKind.Flange3)
        {
            return FSupportGeometryType.Flange3;
        }
        if (kind == ShapeKind.Flange4)
        {
            return FSupportGeometryType.Flange4;
        }
        if (kind == ShapeKind.Flange5)
        {
            return FSupportGeometryType.Flange5;
        }
        if (kind == ShapeKind.Flange6)
        {
            return FSupportGeometryType.Flange6;
        }
        if (kind == ShapeKind.SquareBeam)
        {
            return FSupportGeometryType.SquareBeam;
        }
        return FSupportGeometryType.Cylinder;
    }
}

internal sealed class MachineSwitchCommand : DocumentBase
{
    /// <summary>
    /// The same pooled string is used for the title, tag, description and tool name and
    /// description.
    /// </summary>
    public MachineSwitchCommand() : base(StringPool.GetString(313650883))
    {
        SetTag(StringPool.GetString(313650883));
        SetDescription(StringPool.GetString(313650883));
        SetExpanded(false);
        SetVisible(true);
        SetPriority(1);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolName()
    {
        return StringPool.GetString(313650883);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolDescription()
    {
        return StringPool.GetString(313650883);
    }

    protected override void OnChanged(EventArgs a)
    {
        base.OnChanged(a);
    }

    /// <summary>
    /// Removes the machine whose id matches request.MachineId from Machines2 and logs it. The
    /// current-machine check is done before the removal. If the removed machine was current, the
    /// first remaining machine is selected and the new machine, print profile and support profile
    /// are written out. If no machine matches, it still returns Success.
    /// </summary>
    public CommandResult SwitchMachine(MachineIdSetting request)
    {
        Guid currentId = PrintSession.GetCurrentMachine().Id;
        bool wasCurrent = currentId.Equals(request.MachineId);
        var machine = PrintSession.GetAppSettings().Machines2.FirstOrDefault(m => m.Id.Equals(request.MachineId));

        if (machine != null)
        {
            PrintSession.GetAppSettings().Machines2.Remove(machine);
            AppBootstrap.WriteHeadlessLine(StringPool.GetString(313650854) + machine.Id.ToString() + StringPool.GetString(313760837) + machine.Name);
        }

        if (wasCurrent)
        {
            // Execute has already refused a settings list with a single machine, so at least one
            // machine remains here and First() has an element.
            PrintSession.SelectMachine(PrintSession.GetAppSettings().Machines2.First().Id);
            AppBootstrap.WriteHeadlessLine(StringPool.GetString(313650832) + PrintSession.GetCurrentMachine().Id.ToString() + StringPool.GetString(313760837) + PrintSession.GetCurrentMachine().Name + StringPool.GetString(313757252));
            AppBootstrap.WriteHeadlessLine(StringPool.GetString(313651067) + PrintSession.GetCurrentPrintProfile().PId.ToString() + StringPool.GetString(313760837) + PrintSession.GetCurrentPrintProfile().PName + StringPool.GetString(313757252));
            AppBootstrap.WriteHeadlessLine(StringPool.GetString(313651036) + PrintSession.GetCurrentSupportProfile().SId.ToString() + StringPool.GetString(313760837) + PrintSession.GetCurrentSupportProfile().SName + StringPool.GetString(313757252));
        }

        return CommandResult.Success;
    }

    /// <summary>
    /// Parses the arguments into a MachineIdSetting and stops if they are invalid. It then refuses
    /// an id that is not in Machines2 and refuses when only one machine exists. Only then is
    /// SwitchMachine called.
    /// </summary>
    public override CommandResult Execute(params string[] a)
    {
        var request = new MachineIdSetting();
        if (!request.ValidateFilters(a))
        {
            return CommandResult.InvalidArguments;
        }

        if (PrintSession.GetAppSettings().Machines2.Count(m => m.Id.Equals(request.MachineId)) == 0)
        {
            AppBootstrap.WriteHeadlessLine(StringPool.GetString(313651007));
            return CommandResult.Error;
        }

        if (PrintSession.GetAppSettings().Machines2.Count() == 1)
        {
            AppBootstrap.WriteHeadlessLine(StringPool.GetString(313650983));
            return CommandResult.Error;
        }

        return SwitchMachine(request);
    }

    /// <summary>
    /// Writes the command title, with one substring removed, followed by a description of a fresh
    /// MachineIdSetting's properties.
    /// </summary>
    public override void Persist()
    {
        var settings = new MachineIdSetting();
        AppBootstrap.WriteHeadlessLine(Title().Replace(StringPool.GetString(313782613), string.Empty) + StringPool.GetString(313760837) + settings.DescribeProperties());
    }
}

internal sealed class SaveLastUsedCommand : DocumentBase
{
    public SaveLastUsedCommand() : base(StringPool.GetString(313594123))
    {
        SetTag(StringPool.GetString(313594346));
        SetDescription(StringPool.GetString(313594346));
        SetExpanded(false);
        SetVisible(true);
        SetPriority(0);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolName()
    {
        return StringPool.GetString(313594346);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolDescription()
    {
        return StringPool.GetString(313594346);
    }

    protected override void OnChanged(EventArgs a)
    {
        base.OnChanged(a);
    }

    /// <summary>
    /// Saves the application settings and prints the string SaveSettings returns. Any exception
    /// along the way is reported as text and turned into Error instead of being rethrown.
    /// </summary>
    public override CommandResult Execute(params string[] a)
    {
        try
        {
            if (PrintSession.GetAppSettings() == null)
            {
                AppBootstrap.WriteHeadlessLine(StringPool.GetString(313594322));
                return CommandResult.Error;
            }

            // The last-used machine and print profile ids are written only when both a current
            // machine and a current print profile exist. Otherwise the settings are saved with
            // their previous last-used values.
            if (PrintSession.GetCurrentMachine() != null && PrintSession.GetAppSettings() != null && PrintSession.GetCurrentPrintProfile() != null)
            {
                PrintSession.GetAppSettings().LastUsedMachine = PrintSession.GetCurrentMachine().Id;
                PrintSession.GetAppSettings().LastUsedMachinePrintProfile = PrintSession.GetCurrentPrintProfile().PId;
            }

            string hash = SettingsManager.SaveSettings(PrintSession.GetAppSettings(), string.Empty);
            AppBootstrap.WriteHeadlessLine(StringPool.GetString(313594291) + hash);
        }
        catch (Exception ex)
        {
            AppBootstrap.WriteHeadlessLine(ResourceStrings.ResourceString228() + StringPool.GetString(313760777) + ResourceStrings.LocalizedString064() + Environment.NewLine + ex.Message);
            return CommandResult.Error;
        }

        return CommandResult.Success;
    }

    public override void Persist()
    {
        AppBootstrap.WriteHeadlessLine(Title().Replace(StringPool.GetString(313782613), string.Empty));
    }
}

internal sealed class SupportTipLayoutCommand : GlyphRenderer
{
    protected override void Initialize()
    {
        // The line is drawn first in the shadow color and the filled rectangle second, both with
        // width 2.
        DrawLine(0.1f, 0.6f, 0.6f, 0.1f, UiTheme.GetShadowColor(), 2f);
        DrawRectangle(0.25f, 0.25f, 0.5f, 0.5f, UiTheme.GetFillColor(), true, 2f);
    }
}

/// <summary>
/// Holds a visible flag and one setting object per support-tip parameter; there is no logic here.
/// The property names are all lower case and are used exactly as declared.
/// </summary>
internal sealed class SupportTipSettings
{
    public bool visible { get; set; }

    public SettingDescriptor4 supporttouchtipshape { get; set; }

    public NumericSetting supporttouchtipdiameter { get; set; }

    public NumericParameter supporttiptouchdepth { get; set; }

    public SettingDescriptor2 supporttipshape { get; set; }

    public ParameterSetting4 supporttipupdiameter { get; set; }

    public ParameterSettings5 supporttipdowndiameter { get; set; }

    public TipLengthSetting supporttiplength { get; set; }
}
