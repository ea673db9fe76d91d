/*
 * A page listing every command item as a selectable preview with title, tool name, thumbnail and
 * description. Confirming the page copies the chosen commands into the matching toolbars of the
 * given settings. A header entry inverts the selection of every preview. Previews are linked back
 * to command items by title, kept as each preview's tag.
 */
using MiteZa.code;
using MiteZa.fsettings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

internal sealed class ToolbarItemsPage : ControlPanelBase
{
    private FSettings settings;
    private List<CommandItemBase> items;
    private GridLayout grid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
    private StatusLabel headerLabel = AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.ResourceText234());
    private IFileEntry selectAllEntry = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.ResourceString313726380(), null, null);
    private List<IPreviewItem> previews = new List<IPreviewItem>();

    public ToolbarItemsPage(IPanelView panel, List<CommandItemBase> commandItems, FSettings toolbarSettings)
    : base(panel, ResourceStrings.ResourceText233(), true, true, false)
    {
        items = commandItems;

        // BuildControls reads only items, so it can run before settings is assigned. The panel
        // name gets pool strings and the app version added around it.
        BuildControls();
        panel.SetName(panel.GetName() + StringPool.GetString(313760844) + PrintSession.AppVersion.ToString() + StringPool.GetString(313757229));
        settings = toolbarSettings;
        selectAllEntry.AddNameChanged(new EventHandler(OnSelectAllChanged));
    }

    private void BuildControls()
    {
        InitializeCharts(true);
        grid.AddColumns(new float[] { 30f, 70f });
        grid.AddRow(new object[] { headerLabel });
        grid.AddRow(new object[] { selectAllEntry, StringPool.GetString(313760837) });

        // Each item adds one row. Its thumbnail is set only when CreateThumbnail returns one, and
        // the title tag is the key OnPrimaryChanged uses to find the item again.
        foreach (CommandItemBase item in items)
        {
            IPreviewItem preview = AppBootstrap.ViewRegistry.CreatePreviewItem(item.Title(), item.GetToolName(), false, string.Empty);
            preview.SetTag(item.Title());
            SkiaSharp.SKBitmap thumbnail = item.CreateThumbnail(null);
            if (thumbnail != null)
            {
                preview.SetThumbnail(thumbnail);
            }
            preview.SetNote(item.GetToolDescription());
            previews.Add(preview);
            grid.AddRow(new object[] { preview });
        }

        baseControl.AddItems(new INamedObject[] { grid, chart });
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// For each selected preview, the first item with the same title is looked up. Every toolbar
    /// group containing that item sends the title to each settings toolbar whose NameKey equals the
    /// group title. Example: a selected "Move" in group "Edit" goes to every toolbar whose key is
    /// "Edit", through AddIfMissing.
    /// </summary>
    protected override void OnPrimaryChanged(object sender, EventArgs e)
    {
        List<ToolbarDefinition> groups = ToolbarCommands.GetToolbarGroups();

        foreach (IPreviewItem preview in previews)
        {
            if (!preview.GetIsSelected())
                continue;

            CommandItemBase item = items.FirstOrDefault(candidate => candidate.Title().Equals(preview.GetTag().ToString()));
            foreach (ToolbarDefinition group in groups)
            {
                if (group.GetSubItems().Contains(item))
                {
                    foreach (FToolbar toolbar in settings.ToolBars)
                    {
                        if (toolbar.NameKey == group.GetTitle())
                        {
                            CoreExtensions.AddIfMissing(toolbar.CommandsIds, item.Title());
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each preview's state is inverted instead of all being set to selected. A mix such as 3
    /// selected and 2 unselected becomes 2 selected and 3 unselected.
    /// </summary>
    private void OnSelectAllChanged(object sender, EventArgs e)
    {
        foreach (IPreviewItem preview in previews)
        {
            preview.SetIsSelected(!preview.GetIsSelected());
        }
    }

    public void RefreshHost()
    {
        baseControl.Show();
    }
}
