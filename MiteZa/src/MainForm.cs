/*
 * Hosts the editor's main window: the viewport sits on one side of a split container and a
 * scrolling stack of tool panels on the other, and the two sides can be swapped from settings.
 * Lists of CommandItemBase are turned into menus, top and left tool strips, toolbelt buttons and
 * context menus. Each created widget takes its first state from the command and registers an
 * ActionSet on it, so the command can later push checked, visible, enabled, image and sub-item
 * changes back to the widget. Tool panels are ToolbarPanel instances kept in the panels list and
 * found by the PanelSlot stored in their Tag. Window events are forwarded to subscribers through
 * private events that callers join with the Add/Remove methods; shown, resize, key and drop events
 * are among them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MiteZa.fservices.KeyService;
using SkiaSharp;

public sealed partial class MainForm : Form, IEditorHost
{
    /// <summary>
    /// The split panel that currently holds the viewport; ApplyToolPanelSide swaps it with
    /// toolPanelHost when the tool panels change sides.
    /// </summary>
    private SplitterPanel viewportHost;
    private SplitterPanel toolPanelHost;
    /// <summary>
    /// A single column at 100% width; each AddPanel call appends one ToolbarPanel as the next row.
    /// </summary>
    private TableLayoutPanel panelTable;
    private Panel panelScroller;
    private GlViewport viewport;
    private ContextMenuStrip centerMenu;
    private ContextMenuStrip viewMenu;
    private ContextMenuStrip editMenu;
    private ToolStrip leftToolStrip;
    /// <summary>
    /// Kept in registration order. GetPanel returns the first entry whose Tag matches, so a second
    /// panel added with the same slot can never be found.
    /// </summary>
    private List<ToolbarPanel> panels = new List<ToolbarPanel>();

    /// <summary>
    /// Raised by the form's own handlers: loaded by MainForm_Shown, resized by MainForm_Resize,
    /// keyCommand by ProcessCmdKey and filesDropped by MainForm_DragDrop.
    /// </summary>
    private event EventHandler loaded;
    private event EventHandler resized;
    private event EventHandler keyCommand;
    private event EventHandler filesDropped;

    public MainForm()
    {
        // Lets the form see KeyDown and KeyUp before the focused child does, so the modifier flags
        // in PrintSession follow the keyboard whichever control has focus.
        KeyPreview = true;

        InitializeComponent();

        // Layout stays suspended while the control tree is rebuilt below and resumes at the end of
        // the constructor.
        SuspendLayout();

        Icon = IconConverter.ToIcon(UiTheme.GetIconBitmap());

        // Overwrites the Name and Text assigned in InitializeComponent.
        Name = UiTheme.GetPreviewText();

        Text = UiTheme.GetPreviewText();

        // Tool panels start on the right (Panel2) at a fixed width, so only the viewport side
        // absorbs window resizing.
        this.splitContainer.FixedPanel = FixedPanel.Panel2;
        this.viewportHost = this.splitContainer.Panel1;
        this.toolPanelHost = this.splitContainer.Panel2;
        this.panelTable = new TableLayoutPanel();
        this.panelTable.Dock = DockStyle.Fill;
        this.panelTable.AutoSize = true;
        this.panelTable.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this.panelTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
        // Top docking replaces the Fill set above, so the auto-sized table keeps its content
        // height; panelScroller, docked Fill with AutoScroll, shows scrollbars once that height
        // exceeds the visible panel.
        this.panelTable.Dock = DockStyle.Top;
        this.panelTable.AutoSize = true;
        this.panelTable.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this.panelTable.AutoScroll = false;
        this.panelScroller = new Panel { Dock = DockStyle.Fill, AutoScroll = true, AutoSize = false };
        this.panelScroller.Controls.Add(this.panelTable);

        this.toolPanelHost.Controls.Add(this.panelScroller);

        // The viewport comes from the resource provider, keyed by the sample count read from the
        // app settings, and must be a GlViewport or the cast throws.
        this.viewport = (GlViewport)AppBootstrap.ResourceProvider.GetSlot(
            SettingsHelpers.GetSampleCount(PrintSession.GetAppSettings()));

        this.viewportHost.Controls.Add(this.viewport);
        // Puts the viewport on top of any other children of the viewport host.
        viewport.BringToFront();

        ResumeLayout();
    }

    // Cursors
    private static Cursor moveCursor = Cursors.SizeAll;
    private static Cursor move2DCursor = Cursors.NoMove2D;
    private static Cursor hSplitCursor = Cursors.HSplit;
    private static Cursor vSplitCursor = Cursors.VSplit;

    private static Cursor defaultCursor = Cursors.Default;
    private static Cursor handCursor = Cursors.Hand;

    public void AddLoadedHandler(EventHandler handler)
    {
        loaded += handler;
    }

    public void RemoveLoadedHandler(EventHandler handler)
    {
        loaded -= handler;
    }

    public void AddResizedHandler(EventHandler handler)
    {
        resized += handler;
    }

    public void RemoveResizedHandler(EventHandler handler)
    {
        resized -= handler;
    }

    public void AddKeyCommandHandler(EventHandler handler)
    {
        keyCommand += handler;
    }

    public void RemoveKeyCommandHandler(EventHandler handler)
    {
        keyCommand -= handler;
    }

    public void AddFilesDroppedHandler(EventHandler handler)
    {
        filesDropped += handler;
    }

    public void RemoveFilesDroppedHandler(EventHandler handler)
    {
        filesDropped -= handler;
    }

    public string Title
    {
        get { return this.Text; }
        set { this.Text = value; }
    }

    public IModelItem Viewport
    {
        get { return this.viewport; }
    }

    private void OnPanelModeChanged(object sender, System.EventArgs e)
    {
    }

    /// <summary>
    /// The state argument is not read; cursors are reloaded first, then the tool panels are moved
    /// to the side the settings ask for.
    /// </summary>
    public void ReloadPanelLayout(bool state)
    {
        LoadCursors();
        ApplyToolPanelSide(PrintSession.GetAppSettings().ToolPanelsOnLeft);
    }

    /// <summary>
    /// The argument means "tool panels on the left". A fixed Panel2 means they are currently on the
    /// right, so the swap runs only when the request disagrees with the current side; in every
    /// other case nothing changes.
    /// </summary>
    private void ApplyToolPanelSide(bool showinglayerstyle)
    {
        if (splitContainer.FixedPanel == FixedPanel.Panel2 && showinglayerstyle ||
            !showinglayerstyle && splitContainer.FixedPanel == FixedPanel.Panel1)
        {
            // The children are copied into lists before clearing, because moving controls while
            // enumerating a live Controls collection would change it during the loop.
            List<Control> list3 = splitContainer.Panel1.Controls.Cast<Control>().ToList();
            List<Control> list4 = splitContainer.Panel2.Controls.Cast<Control>().ToList();
            splitContainer.Panel1.Controls.Clear();
            splitContainer.Panel2.Controls.Clear();
            foreach (Control control in list3)
                splitContainer.Panel2.Controls.Add(control);

            foreach (Control control in list4)
                splitContainer.Panel1.Controls.Add(control);

            // Checked before reassignment: a fixed Panel1 means the tools were on the left and are
            // now moving to the right.
            if (splitContainer.FixedPanel == FixedPanel.Panel1)
            {
                splitContainer.FixedPanel = FixedPanel.Panel2;
                toolPanelHost = this.splitContainer.Panel2;
                viewportHost = this.splitContainer.Panel1;
                // The tool side gets a 300 minimum and the viewport side 50. A form 1195 wide
                // gives a distance of 605, and the right panel receives what remains after the
                // splitter.
                splitContainer.Panel1MinSize = 50;
                splitContainer.Panel2MinSize = 300;
                splitContainer.SplitterDistance = this.Width - 590;
            }
            else
            {
                splitContainer.FixedPanel = FixedPanel.Panel1;
                toolPanelHost = this.splitContainer.Panel1;
                viewportHost = this.splitContainer.Panel2;
                splitContainer.Panel1MinSize = 300;
                splitContainer.Panel2MinSize = 50;
                // With the tools on the left, the fixed Panel1 starts 590 pixels wide.
                splitContainer.SplitterDistance = 590;
            }
        }
    }

    /// <summary>
    /// On a worker thread the action runs synchronously through Invoke, and only if the handle
    /// exists and the form is not disposed; otherwise it is dropped without an error. On the UI
    /// thread it runs inline.
    /// </summary>
    public void InvokeOnUi(Action a)
    {
        if (InvokeRequired)
        {
            if (IsHandleCreated && !IsDisposed)
                Invoke(a);
        }
        else
            a();
    }

    /// <summary>
    /// Hides or shows the whole top tool strip panel, holding the menu and top toolbars, together
    /// with the Toolbelt panel if one is registered.
    /// </summary>
    public void SetToolbeltVisible(bool a)
    {
        if (toolStripContainer != null)
            this.toolStripContainer.TopToolStripPanel.Visible = a;
        ToolbarPanel toolbelt = GetPanel(PanelSlot.Toolbelt);
        if (toolbelt != null)
        {
            toolbelt.Visible = a;
        }
    }

    /// <summary>
    /// Builds one top-level menu captioned itemText. Only Expanded commands get an entry, and a
    /// Frozen command is followed by a separator.
    /// </summary>
    public void AddToolMenu(List<CommandItemBase> menuItems, string topmenuText,
        string itemText)
    {
        var toplevelItem = new ToolStripMenuItem();
        toplevelItem.Text = itemText;
        toplevelItem.Tag = itemText;

        foreach (CommandItemBase item in menuItems)
        {
            if (!item.Expanded())
                continue;

            toplevelItem.DropDownItems.Add(CreateToolMenuItem(item));

            if (item.Frozen())
            {
                toplevelItem.DropDownItems.Add(new ToolStripSeparator());
            }
        }

        // A menu with no entries is not added at all.
        if (toplevelItem.HasDropDownItems)
        {
            this.menuStrip.Items.Add(toplevelItem);
        }

        // The menu strip joins the top panel on the first call; the Contains check stops it being
        // added again on later calls.
        if (!this.toolStripContainer.TopToolStripPanel.Controls.Contains(this.menuStrip))
        {
            this.toolStripContainer.TopToolStripPanel.Controls.Add(this.menuStrip);
        }
    }

    /// <summary>
    /// The left strip is created once and shared. Each call adds one drop-down button, even when no
    /// entry qualifies. Entries need Expanded and a thumbnail, and a Locked command supplies the
    /// button's image and the tooltip panelName, with the last Locked one winning.
    /// </summary>
    public void AddLeftToolStrip(List<CommandItemBase> menuItems, string panelName)
    {
        ToolStripPanel leftPanel = this.toolStripContainer.LeftToolStripPanel;
        if (this.leftToolStrip == null)
        {
            this.leftToolStrip = new ToolStrip();
            this.leftToolStrip.GripStyle = ToolStripGripStyle.Hidden;
        }

        var toplevelItem = new ToolStripDropDownButton();

        foreach (CommandItemBase item in menuItems)
        {
            // The thumbnail is created once per command and used both to filter entries and as the
            // button image.
            var sdbild = item.CreateThumbnail(null);
            if (item.Expanded() && sdbild != null)
            {
                toplevelItem.DropDownItems.Add(CreateToolButton(item, IconCache.GetIconSize()));
            }


            if (item.Locked())
            {
                if (sdbild != null)
                    toplevelItem.Image = BitmapExtensions.SkBitmapToBitmap(sdbild);

                toplevelItem.ToolTipText = panelName;
            }
        }

        leftToolStrip.Items.Add(toplevelItem);

        if (leftToolStrip.Items.Count > 0 && !leftPanel.Controls.Contains(leftToolStrip))
            leftPanel.Controls.Add(leftToolStrip);
    }

    /// <summary>
    /// Each call makes a separate strip, which joins the top panel only if at least one Expanded
    /// command with a thumbnail produced a button.
    /// </summary>
    public void AddTopToolStrip(List<CommandItemBase> menuItems, string panelName,
        string wawatest)
    {
        ToolStripPanel topPanel = this.toolStripContainer.TopToolStripPanel;
        var ochoolbar = new ToolStrip();
        ToolTipHelper.ConfigureToolStripTip(ochoolbar);
        // Square images at the cache's icon size; buttons using SizeToFit scale to this.
        ochoolbar.ImageScalingSize = new System.Drawing.Size(IconCache.GetIconSize(), IconCache.GetIconSize());
        ochoolbar.GripStyle = ToolStripGripStyle.Hidden;
        foreach (CommandItemBase item in menuItems)
        {
            var sdbild = item.CreateThumbnail(null);

            if (item.Expanded() && sdbild != null)
            {
                ochoolbar.Items.Add(CreateToolButton(item, IconCache.GetIconSize()));
            }
        }

        if (ochoolbar.Items.Count > 0)
            topPanel.Controls.Add(ochoolbar);
    }



    /// <summary>
    /// Initial state comes from the command: Enabled from Highlighted, Checked from IsActive,
    /// Visible from Printable, and Tag from Title. A click raises the command's change event with
    /// no payload.
    /// </summary>
    public ToolStripButton CreateToolButton(CommandItemBase menuitem, int sizeModifier)
    {
        var item = new ToolStripButton();

        var sdbild = menuitem.CreateThumbnail(null);
        if (sdbild != null)
        {
            item.Image = BitmapExtensions.SkBitmapToBitmap(sdbild);
            item.DisplayStyle = ToolStripItemDisplayStyle.Image;
            item.ImageScaling = ToolStripItemImageScaling.SizeToFit;

        }

        // The tooltip is set only when a description exists.
        if (menuitem.GetToolDescription() != null)
            item.ToolTipText = menuitem.GetToolDescription();
        item.Enabled = menuitem.Highlighted();
        item.Click += (sender, eventArgs) => { menuitem.RaiseChanged(); };

        item.Checked = menuitem.IsActive();
        item.Visible = menuitem.Printable();

        item.Tag = menuitem.Title();

        // The callback names differ from the properties they drive: OnVisible sets Checked and
        // OnToggled sets Visible, so a command must call the matching callback, not the one with
        // the matching name.
        var set = new ActionSet()
        {
            OnVisible = (b =>
            {
                //set value
                item.Checked = b;
            }),

            OnToggled = (b =>
            {
                //set visible
                item.Visible = b;
            }),
            OnEnabled = (b =>
            {
                //set enabled
                item.Enabled = b;
            }),
            OnImageReady = (b =>
            {
                //set image
                item.Image = BitmapExtensions.SkBitmapToBitmap(b);
            })
        };
        // Every created widget appends its own set, so a command shown in both a menu and a
        // toolbar updates both.
        menuitem.ChildItems().Add(set);

        return item;
    }

    public ToolStripMenuItem CreateToolMenuItem(CommandItemBase menuitem)
    {
        var item = new ToolStripMenuItem(menuitem.GetToolName());
        var sdbild = menuitem.CreateThumbnail(null);
        if (sdbild != null)
        {
            item.Image = BitmapExtensions.SkBitmapToBitmap(sdbild);
        }
        // The hover hint is added only when the description exists and differs from the caption. A
        // menu item is not a Control, so the shared ToolTip is attached to its owning strip when
        // the mouse enters.
        if (menuitem.GetToolDescription() != null && !menuitem.GetToolName().Equals(menuitem.GetToolDescription()))
        {
            void EventHandler(object sender, EventArgs args)
            {
                ToolStripMenuItem tsmi = sender as ToolStripMenuItem;
                toolTip.SetToolTip(tsmi.Owner, menuitem.GetToolDescription());
            }

            item.MouseEnter += EventHandler;
        }

        item.Tag = menuitem.Title();

        item.Enabled = menuitem.Highlighted();

        item.Click += (sender, eventArgs) => { menuitem.RaiseChanged(); };

        item.Checked = menuitem.IsActive();
        // A key of 0 means no shortcut. Hidden commands show the key text without binding it.
        // Otherwise the key is bound as ShortcutKeys, and WinForms throws for a combination it
        // does not accept as a shortcut; that is logged and the item stays without a shortcut.
        if (menuitem.Key() != 0)
        {
            item.ShowShortcutKeys = true;
            if (menuitem.Hidden())
            {
                item.ShortcutKeyDisplayString = KeyExtensions.ToDisplayString(menuitem.Key());
            }
            else
            {
                try
                {
                    item.ShortcutKeys = (Keys)AppBootstrap.GetCacheService()
                        .ToKeys(menuitem.Key());
                }
                catch (Exception eq)
                {
                    DebugDraw.LogDebugOutput(StringPool.GetString(313526622) + eq.Message);
                }
            }
        }


        item.Visible = menuitem.Printable();

        // Each property entry becomes a sub-item whose click sends that entry's Description as the
        // ValueEventArgs payload, so the command can tell which sub-item was picked. The foreach
        // variable is fresh on each pass, so every lambda keeps its own entry.
        List<ImageItem> items = menuitem.GetProperties2();
        if (items.Count > 0)
        {
            foreach (ImageItem dd in items)
            {
                var newitemik = new ToolStripMenuItem(dd.Title, BitmapExtensions.SkBitmapToBitmap(dd.Image));

                newitemik.Click += (sender, eventArgs) =>
                {
                    var args = new ValueEventArgs();
                    args.SetPayload(dd.Description);
                    menuitem.RaiseChanged(args);
                };
                newitemik.ToolTipText = dd.Description;
                item.DropDownItems.Add(newitemik);
            }
        }

        var set = new ActionSet()
        {
            OnVisible = (b =>
            {
                //set value
                item.Checked = b;
            }),

            OnToggled = (b =>
            {
                //set visible
                item.Visible = b;
            }),
            OnEnabled = (b =>
            {
                //set enabled
                item.Enabled = b;
            }),
            OnImageReady = (b =>
            {
                //set image
                item.Image = BitmapExtensions.SkBitmapToBitmap(b);
            }),
            OnImagesLoaded = b =>
            {
                //set DropDowns
                item.DropDownItems.Clear();
                // OnImagesLoaded discards the current sub-items and rebuilds them from the new
                // list, with the same payload wiring as the initial build.
                foreach (var dd in b)
                {
                    var newitem = new ToolStripMenuItem(dd.Title, BitmapExtensions.SkBitmapToBitmap(dd.Image));

                    newitem.Click += (sender, eventArgs) =>
                    {
                        var args = new ValueEventArgs();
                        args.SetPayload(dd.Description);
                        menuitem.RaiseChanged(args);
                    };
                    newitem.ToolTipText = dd.Description;
                    item.DropDownItems.Add(newitem);
                }
            }
        };
        menuitem.ChildItems().Add(set);

        return item;
    }

    /// <summary>
    /// Collapses or restores whichever split panel holds the tools: Panel1 when the settings put
    /// them on the left, Panel2 otherwise.
    /// </summary>
    public void ToggleToolPanel()
    {
        if (!PrintSession.GetAppSettings().ToolPanelsOnLeft)
        {
            this.splitContainer.Panel2Collapsed = !this.splitContainer.Panel2Collapsed;
        }
        else
        {
            this.splitContainer.Panel1Collapsed = !this.splitContainer.Panel1Collapsed;
        }
    }

    /// <summary>
    /// Only ARROW and HAND are mapped; every other state falls back to defaultCursor. The result
    /// reflects any cursor set by SetCustomCursor.
    /// </summary>
    public static Cursor GetCursorFor(HoverState cs)
    {
        if (cs == HoverState.ARROW)
            return defaultCursor;
        if (cs == HoverState.HAND)
            return handCursor;

        return defaultCursor;
    }

    /// <param name="cursorImage">the image to use as a cursor</param>
    public void SetCustomCursor(SKBitmap cursorImage = null)
    {
        // The hotspot is the image centre; a 32×32 image gives (16, 16). The default and hand
        // cursors both become this one cursor.
        if (cursorImage != null)
        {
            int xsp = cursorImage.Width / 2;
            int ysp = cursorImage.Height / 2;

            defaultCursor = (Cursor)AppBootstrap.GetPrinterService().CropImage(cursorImage, xsp, ysp);
            handCursor = defaultCursor;
            return;
        }

        // A null image restores the system default and hand cursors.
        defaultCursor = Cursors.Default;
        handCursor = Cursors.Hand;
    }



    public void SetCursorMode(HoverState roquayd)
    {
        // Calls made before the window handle exists are ignored.
        if (!IsHandleCreated)
            return;
        // ARROW and any unlisted state give the system default. HAND also uses the system hand,
        // not handCursor, so the custom cursor does not apply here.
        Cursor mpasr = Cursors.Default;
        if (roquayd == HoverState.HAND)
        {
            mpasr = Cursors.Hand;
        }
        else if (roquayd == HoverState.RETICULE)
        {
            mpasr = Cursors.Cross;
        }
        else if (roquayd == HoverState.MOVE)
        {
            mpasr = moveCursor;
        }
        else if (roquayd == HoverState.MOVE2D)
        {
            mpasr = move2DCursor;
        }
        else if (roquayd == HoverState.HSPLIT)
        {
            mpasr = hSplitCursor;
        }
        else if (roquayd == HoverState.VSPLIT)
        {
            mpasr = vSplitCursor;
        }

        // The assignment is marshalled to the main thread, so this can be called from any thread.
        SelectionHelper.InvokeOnMain(() =>
        {
            this.Cursor = mpasr;
        });
    }

    private void LoadCursors()
    {
        // Resetting these first drops any cursor set by SetCustomCursor.
        defaultCursor = Cursors.Default;
        handCursor = Cursors.Hand;
        try
        {
            // Each cursor is built from a 24-pixel icon with its hotspot at the top-left corner.
            Cursor jboatl = (Cursor)AppBootstrap.GetPrinterService().CropImage(IconCache.GetIcon(typeof(CornerMarks), 24), 0, 0);
            hSplitCursor = (Cursor)AppBootstrap.GetPrinterService().CropImage(IconCache.GetIcon(typeof(SupportShapeBuilder), 24), 0, 0);
            vSplitCursor = (Cursor)AppBootstrap.GetPrinterService().CropImage(IconCache.GetIcon(typeof(CircleSample), 24), 0, 0);
            move2DCursor = (Cursor)AppBootstrap.GetPrinterService().CropImage(IconCache.GetIcon(typeof(GuideLineRenderer), 24), 0, 0);

            moveCursor = jboatl;

        }
        catch (Exception)
        {
            // If any conversion throws, all four are reset to system cursors, so a partly loaded
            // set does not remain.
            moveCursor = Cursors.SizeAll;
            move2DCursor = Cursors.NoMove2D;
            hSplitCursor = Cursors.HSplit;
            vSplitCursor = Cursors.VSplit;
        }
    }

    public void ShowPanel(PanelSlot type, bool visi, bool opensMultiplePanels = false)
    {
        // The form and every hosted panel layout are suspended, then resumed in the same order
        // after all changes, so the table reflows once.
        this.SuspendLayout();
        foreach (ToolbarPanel dockedPanel in this.panels)
        {
            dockedPanel.SuspendHostedLayout();
        }

        // When the flag is set, every panel collapses first, leaving at most the target expanded.
        if (opensMultiplePanels)
        {
            foreach (ToolbarPanel dockedPanel in this.panels)
            {
                dockedPanel.ApplyExpanded(false);
            }
        }
        ToolbarPanel dckp = GetPanel(type);
        if (dckp != null)
        {
            // Opening also makes the panel visible; closing only collapses it and leaves Visible
            // unchanged. An unknown slot leaves only the collapse-all step in effect.
            if (visi)
            {
                dckp.Visible = true;
            }
            dckp.ApplyExpanded(visi);
        }
        foreach (ToolbarPanel dockedPanel in this.panels)
        {
            dockedPanel.ResumeHostedLayout();
        }
        this.ResumeLayout();
    }

    public void SetPanelTitle(PanelSlot a, string aTitle)
    {
        ToolbarPanel dckp = GetPanel(a);
        if (dckp != null)
        {
            dckp.SetButtonText(aTitle);
        }
    }

    public void SetPanelIcon(PanelSlot a, SKBitmap skBitmap)
    {
        ToolbarPanel dckp = GetPanel(a);
        if (dckp != null)
        {
            dckp.SetButtonImage(skBitmap);
        }
    }

    public void SetPanelContent(PanelSlot a, Document panelContent)
    {
        ToolbarPanel dckp = GetPanel(a);
        if (dckp != null)
        {
            // The content must be a ToolTipLayoutPanel or the cast throws; it is docked to fill
            // the panel.
            ToolTipLayoutPanel content = (ToolTipLayoutPanel)panelContent;
            content.Dock = DockStyle.Fill;
            dckp.SetHostedControl(content);
        }
    }

    /// <summary>
    /// The icon is looked up by type and the title-bar flag goes to SetLocked. The slot stored in
    /// Tag is what GetPanel matches on. Content may be null and can be supplied later through
    /// SetPanelContent. No check is made for a slot that is already registered.
    /// </summary>
    public void AddPanel(PanelSlot Tag, Document panelContent, Type wawaIcon, string wawaTitle,
        bool wawaTitleBarVisible = true, bool wawaVisible = true, bool isChartElement = false, bool createOnRightSide = true)
    {
        this.SuspendLayout();
        ToolbarPanel newguy = new ToolbarPanel(wawaTitle, IconCache.GetIcon(wawaIcon), createOnRightSide);
        newguy.SetLocked(wawaTitleBarVisible);
        newguy.Visible = wawaVisible;
        newguy.Tag = Tag;

        newguy.AddModeChangedHandler(OnPanelModeChanged);
        if (panelContent != null)
        {
            ToolTipLayoutPanel content = (ToolTipLayoutPanel)panelContent;
            content.Dock = DockStyle.Fill;
            newguy.SetHostedControl(content);
        }
        panels.Add(newguy);
        this.panelTable.Controls.Add(newguy);
        this.ResumeLayout();
    }

    /// <summary>
    /// Requires a panel registered under PanelSlot.Toolbelt, because the lookup result is used
    /// directly.
    /// </summary>
    public void AddToolbeltButton(CommandItemBase menuitem)
    {
        ToolStripButton tsb = CreateToolButton(menuitem, IconCache.GetIconSize());
        GetPanel(PanelSlot.Toolbelt).AddAlignedButton(tsb, ToolStripItemAlignment.Left);
    }

    /// <summary>
    /// Linear search. Untagged panels are skipped, and the cast unboxes, so a tag must be a
    /// PanelSlot.
    /// </summary>
    private ToolbarPanel GetPanel(PanelSlot a)
    {
        foreach (ToolbarPanel dockedPanel in this.panels)
        {
            if (dockedPanel.Tag == null)
                continue;
            if ((PanelSlot)dockedPanel.Tag == a)
            {
                return dockedPanel;
            }
        }

        return null;
    }

    /// <summary>
    /// Reports the expanded state, not Visible; an unknown slot counts as closed.
    /// </summary>
    public bool IsPanelOpen(PanelSlot a)
    {
        ToolbarPanel dckp = this.GetPanel(a);
        if (dckp == null)
        {
            return false;
        }

        return dckp.IsExpanded;
    }

    /// <summary>
    /// Hides the panel and detaches its content, so showing it again needs SetPanelContent.
    /// </summary>
    public void HidePanel(PanelSlot a)
    {
        ToolbarPanel dckp = this.GetPanel(a);
        if (dckp != null)
        {
            dckp.Visible = false;
            dckp.RemoveHostedControl();
        }
    }

    /// <summary>
    /// The point is in viewport coordinates. The matching Build method must have run first, since
    /// each context menu is only created there.
    /// </summary>
    public void ShowCenterMenu(int i1, int i2)
    {
        this.centerMenu.Show(this.viewport, new System.Drawing.Point(i1, i2));
    }

    public void ShowViewMenu(int i1, int i2)
    {
        this.viewMenu.Show(this.viewport, new System.Drawing.Point(i1, i2));
    }

    public void ShowEditMenu(int i1, int i2)
    {
        this.editMenu.Show(this.viewport, new System.Drawing.Point(i1, i2));
    }

    /// <summary>
    /// Only focus in the viewport host or the PartList panel counts; focus in any other tool panel
    /// returns false.
    /// </summary>
    public bool HasFocusInPanels()
    {
        if (this.viewportHost.ContainsFocus)
            return true;
        var pt = GetPanel(PanelSlot.PartList);
        if (pt != null)
            if (pt.ContainsFocus)
                return true;

        return false;
    }

    public nint GetWindowHandle()
    {
        return this.Handle;
    }

    /// <summary>
    /// loaded is raised once the window is first shown, with the form as sender.
    /// </summary>
    private void MainForm_Shown(object sender, System.EventArgs e)
    {
        ToolTipHelper.ConfigureToolTip(toolTip);
        this.loaded((object)this, System.EventArgs.Empty);
    }

    private void MainForm_DragEnter(object sender, DragEventArgs e)
    {
        // Only file drops are accepted; for other data the effect stays None and the drop is
        // refused.
        if (e.Data.GetDataPresent(DataFormats.FileDrop))
        {
            e.Effect = DragDropEffects.Copy;
        }
    }

    private void MainForm_DragDrop(object sender, DragEventArgs e)
    {
        // Subscribers receive the dropped paths as the sender, cast to string[], with empty event
        // args.
        string[] draggedObjectNames = (string[])e.Data.GetData(DataFormats.FileDrop);
        this.filesDropped((object)draggedObjectNames, System.EventArgs.Empty);
    }

    private void MainForm_KeyDown(object sender, KeyEventArgs e)
    {
        // Key down and key up both copy the current modifier state: Control drives
        // SetIsSupportsVisible, Alt drives SetIsSectionVisible and Shift drives
        // SetIsSupportsHidden. After a release the flags show what is still held.
        PrintSession.SetIsSupportsVisible(e.Control);
        PrintSession.SetIsSectionVisible(e.Alt);
        PrintSession.SetIsSupportsHidden(e.Shift);
    }

    private void MainForm_KeyUp(object sender, KeyEventArgs e)
    {
        PrintSession.SetIsSectionVisible(e.Alt);
        PrintSession.SetIsSupportsVisible(e.Control);
        PrintSession.SetIsSupportsHidden(e.Shift);
    }


    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
        // The low 16 bits of keyData are the key code and the high bits (-65536 is 0xFFFF0000) are
        // modifiers. For Ctrl+S, keyData 0x20053 gives k 0x53, r 0x20000 and control true.
        FKey k = (FKey)((int)keyData & 0xFFFF);
        int r = (-65536 & (int)keyData);
        bool control = ((-65536 & (int)keyData) & (int)Keys.Control) > 0;
        bool shift = (r & (int)Keys.Shift) > 0;
        bool alt = (r & (int)Keys.Alt) > 0;

        // Every command key is converted to an FKey and raised as the sender of keyCommand before
        // base processing runs, so menu shortcuts still fire and the base result is returned.
        var echtpress = AppBootstrap.GetCacheService().ToFKey((int)k, control, alt, shift, false);
        this.keyCommand((object)echtpress, System.EventArgs.Empty);
        var redures = base.ProcessCmdKey(ref msg, keyData);

        return redures;
    }

    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
    protected override void WndProc(ref Message msg)
    {
        // Messages recognised as SpaceMouse input are decoded and passed to the main form's
        // canvas. The null-conditionals skip forwarding when either is absent, and every message
        // still reaches base.WndProc.
        if (MiteZa.fcode.ui.SiApp.IsSpaceMouseMessage(msg.Msg))
        {
            MiteZa.fcode.ui.SiApp.SiGetEventData val = new MiteZa.fcode.ui.SiApp.SiGetEventData();
            MiteZa.fcode.ui.SiApp.SiGetEventWinInit(val, msg.Msg, msg.WParam, msg.LParam);
            AppBootstrap.GetMainForm()?.Canvas?.OnSpaceMouseEvent(val);
        }

        base.WndProc(ref msg);
    }

    private void MainForm_Resize(object sender, EventArgs e)
    {
        // After subscribers are notified, a different message code is sent for each of the
        // minimized, maximized and normal window states.
        this.resized((object)this, System.EventArgs.Empty);
        if (this.WindowState == FormWindowState.Minimized)
        {
            WindowMessenger.SendMessageToTarget(1124);
        }
        else if (this.WindowState == FormWindowState.Maximized)
        {
            WindowMessenger.SendMessageToTarget(1125);
        }
        else if (this.WindowState == FormWindowState.Normal)
        {
            WindowMessenger.SendMessageToTarget(1126);
        }
    }

    public void BuildCenterMenu(List<CommandItemBase> menuItems)
    {
        // Each call replaces the menu. The key handlers are attached because an open context menu
        // receives keyboard input itself, and the modifier flags must keep updating meanwhile.
        this.centerMenu = new ContextMenuStrip();
        this.centerMenu.KeyDown += this.MainForm_KeyDown;
        this.centerMenu.KeyUp += this.MainForm_KeyUp;
        foreach (CommandItemBase item in menuItems)
        {
            this.centerMenu.Items.Add(CreateToolMenuItem(item));
        }
    }

    public void BuildViewMenu(List<CommandItemBase> menuItems)
    {
        this.viewMenu = new ContextMenuStrip();
        this.viewMenu.KeyDown += this.MainForm_KeyDown;
        this.viewMenu.KeyUp += this.MainForm_KeyUp;
        foreach (CommandItemBase item in menuItems)
        {
            this.viewMenu.Items.Add(CreateToolMenuItem(item));
        }
    }

    public void BuildEditMenu(List<CommandItemBase> menuItems)
    {
        this.editMenu = new ContextMenuStrip();
        this.editMenu.KeyDown += this.MainForm_KeyDown;
        this.editMenu.KeyUp += this.MainForm_KeyUp;
        foreach (CommandItemBase item in menuItems)
        {
            this.editMenu.Items.Add(CreateToolMenuItem(item));
        }
    }

    public void ExitApplication()
    {
        Application.Exit();
    }

    /// <summary>
    /// The width is that of the tool side. On the right the distance is the container width minus
    /// the width: container 1195 and width 400 give 795, leaving 389 after the 6-pixel splitter.
    /// </summary>
    public void SetSecondPanelWidth(int width)
    {
        if (PrintSession.GetAppSettings().ToolPanelsOnLeft)
        {
            this.splitContainer.SplitterDistance = width;
        }
        else
        {
            this.splitContainer.SplitterDistance = this.splitContainer.Width - width;
        }
    }

    public int GetSecondPanelWidth()
    {
        // The inverse of SetSecondPanelWidth; on the right the splitter is counted in the result,
        // so a set-then-get round trip returns the same value.
        if (PrintSession.GetAppSettings().ToolPanelsOnLeft)
        {
            return this.splitContainer.SplitterDistance;
        }
        else
        {
            return this.splitContainer.Width - this.splitContainer.SplitterDistance;
        }
    }

    /// <summary>
    /// Lays the tool panels out again after one of them changed its size or visibility.
    /// </summary>
    public void RefreshLayout()
    {
        this.panelTable.PerformLayout();
        this.PerformLayout();
    }

    public void EnterFullScreen()
    {
        // The border is removed before maximizing, so the maximized window covers the whole
        // screen.
        this.FormBorderStyle = FormBorderStyle.None;
        this.WindowState = FormWindowState.Maximized;
    }

    public void ResetCustomCursor()
    {
        SetCustomCursor(null);
    }

    public double GetDpiScale()
    {
        // A fixed 1, consistent with the designer's AutoScaleMode.None.
        return 1;
    }

    /// <summary>
    /// Callers must pair this with EndPanelUpdate, because it only suspends form layout.
    /// </summary>
    void IEditorHost.BeginPanelUpdate()
    {
        this.SuspendLayout();
    }

    void IEditorHost.EndPanelUpdate()
    {
        this.ResumeLayout();
    }
}
