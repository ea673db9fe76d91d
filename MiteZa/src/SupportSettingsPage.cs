/*
 * Builds an editing page for a support profile: a header with a name box, an image picker and a
 * preview, then two tabs holding a general values panel and a list of the profile's support-type
 * settings with an edit button. The constructor creates every control, lays them out, copies the
 * profile into them and wires events, so the controls exist before any value is written to them.
 * Name and panel values go back into the same profile object only when the primary change fires,
 * while a picked image is written to the profile at once. A nested handler class routes list and
 * button events to the single-item edit path.
 */
using MiteZa.fsettings;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiteZa.objects;

sealed class SupportSettingsPage : ControlPanelBase
{
    public SupportProfile Profile;
    /// <summary>
    /// Set by OnPrimaryChanged once the controls have been copied back into Profile.
    /// </summary>
    public bool IsModified;

    IScene tabView;
    Label2 headerLabel;
    TextBox2 nameBox;
    IFileEntry imageEntry;
    ImageView previewImage;
    GridLayout mainLayout;
    GridLayout headerLayout;
    IRenderJob<FAttachedObjectSettings> settingsList;
    IFileEntry editEntry;
    SupportSettingsPanel3 settingsPanel;
    GridLayout settingsLayout;
    IPanelHost panelHost;

    /// <summary>
    /// Used both for the preview control's size and for the size at which the profile icon is
    /// rendered, so the two stay equal.
    /// </summary>
    static readonly int PreviewSize = 100;

    /// <summary>
    /// Shows the profile's name, picture and general values, and lists its support types. The
    /// preview shows its numbering while the pointer is over it; a type is edited by double-click
    /// or the edit button, which shows only for a single selection.
    /// </summary>
    public SupportSettingsPage(IPanelView view, SupportProfile profile) : base(view, StringPool.GetString(313602568), true, true, false)
    {
        Profile = profile;
        tabView = AppBootstrap.ViewRegistry.CreateScene();
        headerLabel = AppBootstrap.ViewRegistry.CreateGroupItem(string.Empty, null);
        nameBox = AppBootstrap.ViewRegistry.CreateTextItem(string.Empty, string.Empty);
        imageEntry = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.ResourceString313708192(), null, null);
        previewImage = AppBootstrap.ViewRegistry.CreateImageItem(PreviewSize, PreviewSize, null, null, null);
        mainLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        headerLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        // The list's icon column is 30 wide (BuildLayout), so the icons are drawn at 30.
        settingsList = AppBootstrap.ViewRegistry.CreateRenderJob<FAttachedObjectSettings>(30);
        editEntry = AppBootstrap.ViewRegistry.CreateFileEntry(null, string.Empty, ToolbarCommands.Configuration.CreateThumbnail(null), ToolbarCommands.Configuration.GetToolName());
        settingsLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        // Must run before ApplyProfile below, since settingsPanel is only created inside
        // BuildLayout.
        BuildLayout();
        nameBox.SetText(profile.SName ?? string.Empty);
        settingsPanel.ApplyProfile(profile);
        // Profile here is the same object as this page's Profile, so handler edits and page edits
        // act on one instance.
        PageEventHandlers handlers = new PageEventHandlers { Owner = this, Profile = profile };
        previewImage.AddMouseEnter(new EventHandler(handlers.ShowPreview));
        previewImage.AddMouseLeave(new EventHandler(handlers.HidePreview));
        imageEntry.AddNameChanged(new EventHandler(OnLoadImageClicked));
        settingsList.AddFinished(new EventHandler(handlers.UpdateConfirmEnabled));
        settingsList.AddProgressChanged(new EventHandler(handlers.OnItemAdded));
        editEntry.AddNameChanged(new EventHandler(handlers.OnItemRemoved));
        UpdatePreview();
        RefreshSettingsList();
        // Run once by hand so the edit button's visibility matches the list's selection before any
        // list event fires.
        handlers.UpdateConfirmEnabled(this, EventArgs.Empty);
    }

    void BuildLayout()
    {
        // Creates the chart added to baseControl at the end of this method.
        InitializeCharts(true);
        tabView.SetDepth(600);
        previewImage.SetStretched(true);
        previewImage.SetBackgroundColor(SKColors.White);
        // The two tabs are registered by key here, and AddObject further down fills them using the
        // same keys.
        tabView.AddImage(StringPool.GetString(313599312), ResourceStrings.LocalizedString2542(), null);
        tabView.AddImage(StringPool.GetString(313599303), ResourceStrings.LocalizedString2352(), null);
        settingsPanel = new SupportSettingsPanel3();
        settingsPanel.BuildLayout();
        settingsPanel.WireEvents();
        settingsLayout.AddColumns(new float[] { 80, 20 });
        mainLayout.AddColumn(2, false, 100);
        // With PreviewSize 100 the preview column is 120 wide.
        mainLayout.AddColumn(2, true, PreviewSize + 20);
        headerLayout.AddColumns(new float[] { 70, 30 });
        // Header rows: caption beside the image picker, then the name box, then an empty row.
        headerLayout.AddControls(new object[] { ResourceStrings.ResourceText201(), imageEntry });
        headerLayout.AddControls(new object[] { nameBox });
        headerLayout.AddControls(new object[] { string.Empty });
        headerLabel.AddChild(headerLayout);
        mainLayout.AddControls(new object[] { headerLabel, previewImage });
        settingsList.ShowMessage(30, string.Empty, false);
        // The four text columns share the tab width minus 40 equally; a width of 600 gives (600 -
        // 40) / 4 = 140 each, beside the 30-wide icon column.
        settingsList.ShowMessage((tabView.GetWidth() - 40) / 4, ResourceStrings.ResourceText201(), false);
        settingsList.ShowMessage((tabView.GetWidth() - 40) / 4, ResourceStrings.ResourceString313698182(), false);
        settingsList.ShowMessage((tabView.GetWidth() - 40) / 4, ResourceStrings.LocalizedString3002(), false);
        settingsList.ShowMessage((tabView.GetWidth() - 40) / 4, ResourceStrings.LocalizedString2532(), false);
        settingsList.SetOrder(400);
        settingsLayout.AddControls(new object[] { StringPool.GetString(313760837), editEntry });
        settingsLayout.AddControls(new object[] { settingsList });
        tabView.AddObject(settingsPanel.GeneralGroup, StringPool.GetString(313599312), true);
        tabView.AddObject(settingsLayout, StringPool.GetString(313599303), true);
        // On the cross-platform path the tabs are wrapped in a list-box host with order 800;
        // otherwise they are added directly with order 480.
        if (AppBootstrap.IsCrossPlatform)
        {
            tabView.SetOrder(800);
            panelHost = AppBootstrap.ViewRegistry.CreateListBoxItem(400);
            panelHost.AddItem((INamedObject)tabView);
            baseControl.AddItems(new INamedObject[] { mainLayout, panelHost, chart });
        }
        else
        {
            tabView.SetOrder(480);
            baseControl.AddItems(new INamedObject[] { mainLayout, tabView, chart });
        }
    }

    void OnResetDensity(object sender, EventArgs e)
    {
        settingsPanel.ApplyDensity(0.5f);
    }

    void OnLoadImageClicked(object sender, EventArgs e)
    {
        using var dialog = AppBootstrap.ResourceProvider.GetPathProvider();
        if (dialog.Show(AppBootstrap.GetHelpMenuItems(), true, false, ResourceStrings.ResourceString313708192(), -1))
        {
            // A file that does not decode returns silently and leaves the profile's image
            // unchanged.
            var bitmap = SKBitmap.Decode(dialog.GetSelectedPath());
            if (bitmap == null)
            {
                return;
            }
            // Any size other than exactly 150 by 150 is resized, so a 150 by 100 image is scaled
            // too.
            if (bitmap.Width != 150 || bitmap.Height != 150)
            {
                bitmap = SkiaHelpers.ResizeBitmap(bitmap, 150, 150);
            }
            using var stream = new MemoryStream();
            // Stored as PNG bytes at quality 100, then re-rendered into the preview through the
            // profile.
            bitmap.Encode(SKEncodedImageFormat.Png, 100).SaveTo(stream);
            Profile.SImage = stream.ToArray();
            UpdatePreview();
        }
    }

    void UpdatePreview()
    {
        previewImage.SetImage(Profile.RenderIcon(PreviewSize, false));
    }

    void RefreshSettingsList()
    {
        // Fourteen settings in fixed display order; each must be non-null, since every one is
        // dereferenced while its row is built.
        List<FAttachedObjectSettings> settings = new()
        {
            Profile.SupportSingleSetting,
            Profile.SupportLatticeSplitSetting,
            Profile.SupportBasicSettings,
            Profile.SupportLatticeSetting,
            Profile.SupportTreeSetting,
            Profile.SupportInternalSetting,
            Profile.SupportInternalPropSettings,
            Profile.SupportInternalTreeSetting,
            Profile.SupportBasePlateSetting,
            Profile.SupportBaseConnectorSetting,
            Profile.DrainageHoleSettings,
            Profile.SupportFeetConnectorSettings,
            Profile.SupportCrossSettings,
            Profile.SupportLargeLatticeSettings
        };
        // Cleared first so that a repeated call, such as after an edit, replaces the rows instead
        // of appending them.
        settingsList.Clear();
        foreach (var setting in settings)
        {
            // The label fills the first text column and the three strings fill the other three,
            // matching the four headed columns set up in BuildLayout.
            settingsList.AddItem(setting, setting.GetIcon(), setting.GetLabel(), new string[] { setting.GetPropertyValuesString(), setting.GetHint(), setting.GetTooltip() });
        }
    }

    void EditSelectedSetting()
    {
        // Nothing happens unless exactly one row is selected; zero or several selections are
        // ignored.
        if (settingsList.GetResults().Count == 1)
        {
            FAttachedObjectSettings item = settingsList.GetResults().First();
            // The view gets the whole profile as well as the chosen setting; after its resources
            // are released the rows are rebuilt from the profile.
            SupportPageView view = new(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313599290), true), Profile, item);
            view.ReleaseResources();
            RefreshSettingsList();
        }
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
    }

    protected override void OnPrimaryChanged(object sender, EventArgs e)
    {
        // Copies the name box and the general panel back into the profile and marks the page
        // modified.
        Profile.SName = nameBox.GetText();
        settingsPanel.ReadProfile(Profile);
        IsModified = true;
    }

    /// <summary>
    /// Holds the page and its profile so control events can call back into the page's private
    /// members.
    /// </summary>
    sealed class PageEventHandlers
    {
        public SupportSettingsPage Owner;
        public SupportProfile Profile;

        internal void ShowPreview(object sender, EventArgs e)
        {
            // The true flag renders the icon with its numbering; HidePreview renders it again with
            // false.
            Owner.previewImage.SetImage(Profile.RenderIcon(PreviewSize, true));
        }

        internal void HidePreview(object sender, EventArgs e)
        {
            Owner.previewImage.SetImage(Profile.RenderIcon(PreviewSize, false));
        }

        internal void OnSaveClicked(object sender, EventArgs e)
        {
            new SaveAction(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313599342), true), Profile).Execute();
            Owner.settingsPanel.ApplyProfile(Profile);
            Owner.RefreshSettingsList();
        }

        internal void UpdateConfirmEnabled(object sender, EventArgs e)
        {
            // Keeps the edit button visible only while exactly one setting is selected, the same
            // rule EditSelectedSetting uses.
            Owner.editEntry.SetIsVisible(Owner.settingsList.GetResults().Count == 1);
        }

        internal void OnItemAdded(object sender, EventArgs e)
        {
            // Both this and the edit button's handler end in EditSelectedSetting, so each path
            // edits only a single selection.
            Owner.EditSelectedSetting();
        }

        internal void OnItemRemoved(object sender, EventArgs e)
        {
            Owner.EditSelectedSetting();
        }
    }
}
