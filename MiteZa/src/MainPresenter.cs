/*
 * Connects the editor host window to the print session: the constructor wires host callbacks and
 * message-bus subscriptions, and OnStartup builds shortcuts, toolbars, menus and panels from the
 * app settings. Each command placed in the UI is recorded once in uiElements, which key dispatch,
 * refresh, visibility and editing toggles then walk. One tool panel at a time is managed through
 * ActivateTool and CloseActiveTool, which keep the tool field and the host's Tool slot in step.
 * Key presses, file drops and bus messages end in PrintSession changes, followed by a recentre, a
 * canvas redraw and a part-list refresh.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiteZa;
using MiteZa.fsettings;
using MiteZa.fsettings.workflow;
using MiteZa.objects;
using SkiaSharp;
using FKey = MiteZa.fservices.KeyService.FKey;

internal sealed class MainPresenter
{
    /// <summary>
    /// Host abstraction that owns panels, menus, cursor, title and window lifetime; every UI call
    /// in this class goes through it.
    /// </summary>
    private IEditorHost guiBridge;
    /// <summary>
    /// Single scene view made in the constructor; each property below returns this same instance,
    /// so they are interchangeable.
    /// </summary>
    public SceneView Canvas;
    public SceneView Viewport => Canvas;
    public SceneView SceneView => Canvas;
    public SceneView Workspace => Canvas;
    public SceneView sceneView => Canvas;
    public SceneView Viewer => Canvas;
    public SceneView View => Canvas;
    public SceneView Scene => Canvas;
    public SceneView Sidebar => Canvas;
    public SceneView Primitives => Canvas;
    public SceneView FlatGraphicsLayer => Canvas;
    /// <summary>
    /// Set by Panels_Setup; SetEditingEnabled dereferences it and the part list without null
    /// checks, so it must run after startup.
    /// </summary>
    private ProfileSelectionPanel machinePrintProfile;
    private PartListPanel partList;
    private ModelImportPanel importPanel;
    /// <summary>
    /// Tool currently shown in the host's Tool slot, or null when that slot is closed.
    /// </summary>
    private ToolBase tool;
    /// <summary>
    /// Becomes true only at the end of OnStartup; until then RefreshHostState does nothing.
    /// </summary>
    private bool guiBridgeInited;

    /// <summary>
    /// Commands already placed in a toolbar or menu, each at most once thanks to AddIfMissing; key
    /// dispatch and state refresh walk only these.
    /// </summary>
    private List<CommandItemBase> uiElements = new List<CommandItemBase>();

    public MainPresenter(IEditorHost guiBridge)
    {
        // Assigned first because UpdateWindowTitle writes the title through it on the next line.
        this.guiBridge = guiBridge;
        UpdateWindowTitle();
        Canvas = new SceneView(guiBridge.Viewport);
        this.guiBridge.AddLoadedHandler(OnStartup);
        guiBridge.AddKeyCommandHandler(GuiBridge_Action);
        guiBridge.AddFilesDroppedHandler(GuiBridge_FilesDropped);
        guiBridge.AddResizedHandler(GuiBridge_AfterActualRenderLoop);

        // These three subscriptions are removed again in SubscribeEvents.
        MessageBus.GetInstance().Subscribe<ViewResetMessage>(SkiaSharpStlWithMouseOverEvent, default);
        MessageBus.GetInstance().Subscribe<DocumentResetMessage>(OnApplicationExiting, default);
        MessageBus.GetInstance().Subscribe<ToggleOptions>(ThreeDLayoutChange, default);
    }

    private ProfileSelectionPanel Get_MachinePrintProfile()
    {
        return machinePrintProfile;
    }

    private void Set_MachinePrintProfile(ProfileSelectionPanel value)
    {
        machinePrintProfile = value;
    }

    private PartListPanel Get_PartList()
    {
        return partList;
    }

    private void Set_PartList(PartListPanel value)
    {
        partList = value;
    }

    private ModelImportPanel Get_ImportPanel()
    {
        return importPanel;
    }

    private void Set_ImportPanel(ModelImportPanel value)
    {
        importPanel = value;
    }

    private ToolBase Get_Tool()
    {
        return tool;
    }

    private void Set_Tool(ToolBase value)
    {
        tool = value;
    }

    /// <summary>
    /// Runs on the main thread whatever thread published the message; each flag adds one step:
    /// reproject, recentre and redraw (with the slice state refreshed when asked), then refresh the
    /// part tree.
    /// </summary>
    private void ThreeDLayoutChange(ToggleOptions evArgs)
    {
        SelectionHelper.InvokeOnMain(() =>
        {
            if (evArgs.isReadOnly)
            {
                Canvas.ApplyProjection();
            }

            if (evArgs.isRequired)
            {
                PrintSession.History.RecalculateCenter();
                Canvas.Invalidate(evArgs.isLocked);
                if (evArgs.isSaved)
                {
                    PrintSession.RefreshSliceState();
                }
            }

            if (evArgs.isChecked)
            {
                Get_PartList()?.RefreshTree();
            }
        });
    }

    /// <summary>
    /// Same recentre, full redraw and tree refresh as the end of key handling, done on the calling
    /// thread.
    /// </summary>
    private void OnApplicationExiting(DocumentResetMessage evArgs)
    {
        PrintSession.History.RecalculateCenter();
        Canvas.Invalidate(true);
        Get_PartList()?.RefreshTree();
    }

    private void SkiaSharpStlWithMouseOverEvent(ViewResetMessage value)
    {
        // Max is set before the value, so the value, int.MaxValue, is applied against the new max
        // of 0.
        Canvas.SetSliceMax(0);
        Canvas.SetSliceValue(int.MaxValue);
        ToolbarCommands.DefaultView.RaiseChanged(EventArgs.Empty);
    }

    private void GuiBridge_AfterActualRenderLoop(object sender, EventArgs e) { }

    /// <summary>
    /// Despite its name, reports whether keyboard focus is inside the host's panels.
    /// </summary>
    public bool IsHostReady()
    {
        return guiBridge.HasFocusInPanels();
    }

    public void RefreshHostState(bool value)
    {
        // Before startup finishes the toolbelt is left untouched, so early calls are dropped
        // rather than queued.
        if (!guiBridgeInited)
        {
            return;
        }

        guiBridge.SetToolbeltVisible(value);
    }

    private void GuiBridge_Action(object sender, EventArgs e)
    {
        #region Pip Event Handler

        // The host passes the pressed key combination as the sender, not as the event arguments.
        FKey args = (FKey)sender;

        if (args == FKey.None)
        {
            return;
        }

        // Read once so both command loops and the move blocks below use the same focus state.
        bool guiIsInitialized = guiBridge.HasFocusInPanels();
        foreach (DocumentBase compo in uiElements)
        {
            if (!compo.Highlighted())
            {
                continue;
            }

            // A command fires only if its key equals the whole combination; it must be
            // highlighted, printable, hidden and not draggable, and focus must be in the panels.
            if (compo.Printable() &&
                compo.Draggable() == false &&
                compo.Hidden() &&
                guiIsInitialized &&
                compo.Key() == args)
            {
                compo.RaiseChanged();
            }
        }

        // Draggable commands are only dispatched on the cross-platform host.
        if (AppBootstrap.IsCrossPlatform)
        {
            foreach (DocumentBase compo in uiElements)
            {
                if (!compo.Highlighted())
                {
                    continue;
                }

                if (compo.Printable() && compo.Draggable())
                {
                    if (guiIsInitialized && compo.Key() == args)
                    {
                        compo.RaiseChanged();
                    }
                }
            }
        }

        if (guiIsInitialized)
        {
            // Two combinations move models along z: the first sets level to +1, the second to -1,
            // scaled by the history's move step.
            if (args == (FKey.Escape | FKey.F1 | FKey.F3 | FKey.OemBackslash | FKey.Shift) ||
                args == (FKey.F7 | FKey.OemBackslash | FKey.Shift))
            {
                var level = 0f;

                if (args == (FKey.Escape | FKey.F1 | FKey.F3 | FKey.OemBackslash | FKey.Shift))
                {
                    level = +1f;
                }

                if (args == (FKey.F7 | FKey.OemBackslash | FKey.Shift))
                {
                    level = -1f;
                }

                // The flag is raised only for the span of the loop and cleared before the document
                // state is applied once.
                PrintSession.IsOrthographic = true;
                foreach (var stl in PrintSession.Models)
                {
                    // Only models reporting stale are moved; others keep their position.
                    if (stl.GetIsStale())
                    {
                        stl.MoveBy(
                            0, // x
                            0, // y
                            level, // z
                            PrintSession.History.GetMoveStep()
                        );
                    }
                }

                PrintSession.IsOrthographic = false;
                PrintSession.ApplyDocumentState(false);
            }

            if (args == (FKey.Escape | FKey.F1 | FKey.F3 | FKey.OemBackslash | FKey.Control) ||
                args == (FKey.F7 | FKey.OemBackslash | FKey.Control) ||
                args == (FKey.F1 | FKey.F7 | FKey.OemBackslash | FKey.Control) ||
                args == (FKey.Escape | FKey.F7 | FKey.OemBackslash | FKey.Control))
            {
                // Starts at Zero, but the enclosing condition admits only the four combinations
                // below, so one of them always replaces it.
                Vector32 direction = Vector32.Zero;

                // Each combination maps to a signed axis: the first to -Right, then +Right, -Front
                // and +Front.
                if (args == (FKey.Escape | FKey.F1 | FKey.F3 | FKey.OemBackslash | FKey.Control))
                {
                    direction = -1f * Vector32.Right;
                }
                else if (args == (FKey.F7 | FKey.OemBackslash | FKey.Control))
                {
                    direction = 1f * Vector32.Right;
                }
                else if (args == (FKey.F1 | FKey.F7 | FKey.OemBackslash | FKey.Control))
                {
                    direction = -1f * Vector32.Front;
                }
                else if (args == (FKey.Escape | FKey.F7 | FKey.OemBackslash | FKey.Control))
                {
                    direction = 1f * Vector32.Front;
                }

                PrintSession.IsOrthographic = true;
                foreach (var stl in PrintSession.Models)
                {
                    if (stl.GetIsStale())
                    {
                        stl.ScaleChildren(direction);
                    }
                }

                PrintSession.IsOrthographic = false;
                PrintSession.ApplyDocumentState(false);
            }

            //Do arrow action
            //Keyboard arrow action
            if (args == FKey.PageUp ||
                args == FKey.PageDown ||
                args == FKey.Home ||
                args == FKey.End ||
                args == FKey.Up ||
                args == FKey.Down)
            {
                // Navigation keys reach the canvas only when focus is in the panels.
                Canvas.ForwardKey(args);
            }
        }

        // These five combinations select support profiles 0 to 4 and, unlike the blocks above,
        // work whatever the focus.
        if (args == (FKey.Escape | FKey.F1 | FKey.F15 | FKey.Control) ||
            args == (FKey.F3 | FKey.F15 | FKey.Control) ||
            args == (FKey.Escape | FKey.F3 | FKey.F15 | FKey.Control) ||
            args == (FKey.F1 | FKey.F3 | FKey.F15 | FKey.Control) ||
            args == (FKey.Escape | FKey.F1 | FKey.F3 | FKey.F15 | FKey.Control))
        {
            if (args == (FKey.Escape | FKey.F1 | FKey.F15 | FKey.Control))
            {
                PrintSession.SelectSupportProfile(0);
            }
            else if (args == (FKey.F3 | FKey.F15 | FKey.Control))
            {
                PrintSession.SelectSupportProfile(1);
            }
            else if (args == (FKey.Escape | FKey.F3 | FKey.F15 | FKey.Control))
            {
                PrintSession.SelectSupportProfile(2);
            }
            else if (args == (FKey.F1 | FKey.F3 | FKey.F15 | FKey.Control))
            {
                PrintSession.SelectSupportProfile(3);
            }
            else if (args == (FKey.Escape | FKey.F1 | FKey.F3 | FKey.F15 | FKey.Control))
            {
                PrintSession.SelectSupportProfile(4);
            }
        }
        else if (args == FKey.Enter)
        {
            // A running custom command takes Enter before the tool panel; it applies changes only
            // when it is blocking.
            if (PrintSession.IsCustomToolActive())
            {
                if (PrintSession.ActiveCommand.GetIsBlocking())
                {
                    PrintSession.ActiveCommand.ApplyChanges();
                }
            }
            else if (Get_Tool() != null && guiBridge.IsPanelOpen(PanelSlot.Tool) && Get_Tool().CanConfirm())
            {
                Get_Tool().RaiseSecondaryClick();
            }
        }
        else if (args == FKey.Escape)
        {
            HandleEscape();
        }

        // A bare Shift or Control press ends here without the redraw below; any other combination,
        // even one that matched nothing, causes a recentre and redraw.
        switch (args)
        {
            case FKey.Shift:
            case FKey.Control:
                return;
        }

        PrintSession.History.RecalculateCenter();
        Canvas.Invalidate(true);

        PartListPanel partList = Get_PartList();
        if (partList == null)
        {
            return;
        }

        partList.RefreshTree();

        #endregion
    }

    /// <summary>
    /// Escape is handled in priority order and only the first matching case runs: an active
    /// overlay, then a persistent custom command, then this class's tool.
    /// </summary>
    public void HandleEscape()
    {
        if (PrintSession.GetActiveOverlay() != null)
        {
            // The overlay is read again for each call, so both calls act on whatever it is at that
            // moment.
            PrintSession.GetActiveOverlay().Open2();
            PrintSession.GetActiveOverlay().Dispose();

            MessageBus.GetInstance().Publish(new NavigationRequest());
            return;
        }

        if (PrintSession.IsCustomToolActive() && PrintSession.ActiveCommand.GetIsPersistent())
        {
            // Replacing the command with an empty panel ends it; the tool panel, if any, stays
            // open.
            PrintSession.SetActiveTool(new EmptyPanel(), true);
            return;
        }

        if (Get_Tool() != null)
        {
            CloseActiveTool();
        }
    }


    public void OnStartup(object sender, EventArgs e)
    {
        // The platform start needs the window handle before panels are reloaded with the theme
        // setting.
        AppBootstrap.StartWithHandle(guiBridge.GetWindowHandle());
        guiBridge.ReloadPanelLayout(PrintSession.GetAppSettings().DarkTheme);
        // Toolbar and menu building below is batched between BeginPanelUpdate and EndPanelUpdate.
        guiBridge.BeginPanelUpdate();

        //Ribbon Bar - Setup 
        List<DocumentBase> uiCompos = ToolbarCommands.GetAllCommands();
        // Shortcuts are assigned first, so the keys are already on the commands when toolbars and
        // menus register them.
        Toolbar_UI_Shortcut_Setup(uiCompos);
        Toolbar_UI_Create_ToolBar_On_Left(uiCompos);
        Toolbar_UI_Create_ToolBar_On_Ribbon(uiCompos);
        Special_UI_Element_Setup(uiCompos);

        guiBridge.EndPanelUpdate();
        // Machine and profile load after the toolbars are built and before the panels that show
        // them are created.
        AppBootstrap.LoadMachineAndProfile();

        Panels_Setup();
        PrintSession.RefreshSliceState();
        AppBootstrap.NoOp();

        Canvas.SetActiveInput(true);
        Canvas.NotifyOverlays();
        Canvas.UpdateHintVisibility();

        ToolbarCommands.DefaultView.RaiseChanged();

        ToolbarCommands.Startup.RaiseChanged();

        // Refreshes every registered command and resets view flags before the host is marked
        // ready.
        ResetEditorState();

        // Set before the workflow branch because RefreshHostState ignores calls until this is
        // true.
        guiBridgeInited = true;

        // WorkFlow <<<
        if (PrintSession.GetAppSettings().WorkFlows != null && PrintSession.GetAppSettings().WorkFlows.Count(t => t.LoadAtStartup) > 0)
        {
            // Only the first workflow marked LoadAtStartup is applied, even if several are.
            PrintSession.SetWorkflow(PrintSession.GetAppSettings().WorkFlows.FirstOrDefault(t => t.LoadAtStartup));
        }
        else
        {
            // Standard :
            RefreshHostState(true);
        }
        // WorkFlow >>>

        FileImportExport.ProcessStartupFiles();
    }

    private void Toolbar_UI_Shortcut_Setup(List<DocumentBase> uiCompos)
    {
        #region Shortcut Setup

        // The toolbar with this name key is left out here; Panels_Setup builds it as the toolbelt
        // instead.
        List<FToolbar> usedToolBars = PrintSession.GetAppSettings().ToolBars.Where(a => a.NameKey != StringPool.GetString(313783146)).ToList();
        foreach (FToolbar toolbar in usedToolBars)
        {
            // A toolbar is skipped unless both lists are present, non-empty and of equal length,
            // because commands and shortcuts are paired by index.
            if (toolbar.FShortCuts == null ||
                toolbar.CommandsIds == null ||
                toolbar.FShortCuts.Count == 0 ||
                toolbar.CommandsIds.Count == 0 ||
                toolbar.CommandsIds.Count != toolbar.FShortCuts.Count)
            {
                continue;
            }

            int i = 0;
            // Pairs by position: with CommandsIds ["A","B"] and FShortCuts ["x","y"], the first
            // command titled "A" gets ParseKey("x") and "B" gets ParseKey("y"); unknown ids are
            // skipped.
            while (i < toolbar.CommandsIds.Count)
            {
                DocumentBase? FoundCompo = uiCompos.Where(t => t.Title() == toolbar.CommandsIds[i]).FirstOrDefault();
                if (FoundCompo != null)
                {
                    FoundCompo.SetKey(KeyExtensions.ParseKey(toolbar.FShortCuts[i]));
                }

                i++;
            }
        }

        #endregion

        return;
    }

    private void Special_UI_Element_Setup(List<DocumentBase> uiCompos)
    {
        #region Special elements setup

        // Commands for the centre menu, registered for key dispatch before the menu is built.
        List<CommandItemBase> SpecialUis = new List<CommandItemBase>
        {
            ToolbarCommands.ResetObjects,
            ToolbarCommands.ClickHandling,
            ToolbarCommands.MachineStatus,
            ToolbarCommands.ShowEditor,
            ToolbarCommands.DeviceStatus,
            ToolbarCommands.StartupExtension,
            ToolbarCommands.ProfileRefresh,
            ToolbarCommands.ExportActionItem,
            ToolbarCommands.ToolActivation,

            ToolbarCommands.SelectAll,
            ToolbarCommands.DeselectAll,
            ToolbarCommands.PartInfo,
            ToolbarCommands.Focus,
            ToolbarCommands.NamedPart,
            ToolbarCommands.DeleteSelection
        };

        foreach (CommandItemBase uiElement in SpecialUis)
        {
            // AddIfMissing keeps uiElements free of duplicates, so DeleteSelection, listed in two
            // groups here, is stored once.
            CoreExtensions.AddIfMissing(uiElements, uiElement);
        }

        guiBridge.BuildCenterMenu(SpecialUis);


        // Commands for the view menu.
        List<CommandItemBase> FWorkSpaceTabCompos = new List<CommandItemBase> { ToolbarCommands.DeleteSupport, ToolbarCommands.DeleteSelection, ToolbarCommands.DeleteDirectPart };

        foreach (CommandItemBase baseUI in FWorkSpaceTabCompos)
        {
            CoreExtensions.AddIfMissing(uiElements, baseUI);
        }

        guiBridge.BuildViewMenu(FWorkSpaceTabCompos);


        // Commands for the edit menu.
        List<CommandItemBase> MoveCompos = new List<CommandItemBase> { ToolbarCommands.ShowJobProperties, ToolbarCommands.Diagnose, ToolbarCommands.ExportJob };

        foreach (CommandItemBase moveTool in MoveCompos)
        {
            CoreExtensions.AddIfMissing(uiElements, moveTool);
        }

        guiBridge.BuildEditMenu(MoveCompos);

        #endregion

        return;
    }

    private void Toolbar_UI_Create_ToolBar_On_Left(List<DocumentBase> uiCompos)
    {
        #region Toolbar

        // With the toolbar on the left, primary toolbars go to left strips in settings order;
        // otherwise they go to top strips in reverse order.
        if (PrintSession.GetAppSettings().ToolBarOnLeft)
        {
            foreach (FToolbar toolBar in PrintSession.GetAppSettings().ToolBars.Where(a => a.IsPrimary()))
            {
                List<CommandItemBase> toolbarCompos = new List<CommandItemBase>();

                foreach (string ID in toolBar.CommandsIds)
                {
                    DocumentBase? FoundCompo = uiCompos.Where(t => t.Title() == ID).FirstOrDefault();

                    // Commands that are missing, not printable or not enabled are left out of the
                    // strip and not registered.
                    if (FoundCompo == null ||
                        FoundCompo.Printable() == false ||
                        FoundCompo.IsEnabled() == false)
                    {
                        continue;
                    }
                    toolbarCompos.Add(FoundCompo);

                    CoreExtensions.AddIfMissing(uiElements, FoundCompo);
                }
                guiBridge.AddLeftToolStrip(toolbarCompos, Localizer.Localize(toolBar.NameKey));
            }
        }
        else
        {
            foreach (FToolbar toolBar in PrintSession.GetAppSettings().ToolBars.Where(a => a.IsPrimary()).Reverse())
            {
                List<CommandItemBase> toolbarCompos = new List<CommandItemBase>();

                foreach (string ID in toolBar.CommandsIds)
                {
                    DocumentBase? FoundCompo = uiCompos.Where(t => t.Title() == ID).FirstOrDefault();

                    if (FoundCompo == null ||
                        FoundCompo.Printable() == false ||
                        FoundCompo.IsEnabled() == false)
                    {
                        continue;
                    }
                    toolbarCompos.Add(FoundCompo);

                    CoreExtensions.AddIfMissing(uiElements, FoundCompo);
                }

                guiBridge.AddTopToolStrip(toolbarCompos, toolBar.NameKey, Localizer.Localize(toolBar.NameKey));
            }
        }

        #endregion
    }

    private void Toolbar_UI_Create_ToolBar_On_Ribbon(List<DocumentBase> uiCompos)
    {
        #region Toolbar

        // Secondary toolbars become tool menus; a command is added only if printable and expanded,
        // and a toolbar with no such command still gets an empty menu.
        foreach (FToolbar toolBar in PrintSession.GetAppSettings().ToolBars.Where(a => a.IsSecondary()))
        {
            List<CommandItemBase> toolbarCompos = new List<CommandItemBase>();

            foreach (string ID in toolBar.CommandsIds)
            {
                var FoundCompo = uiCompos.Where(t => t.Title() == ID).FirstOrDefault();

                if (FoundCompo == null ||
                    FoundCompo.Printable() == false)
                {
                    continue;
                }

                if (FoundCompo.Expanded())
                {
                    toolbarCompos.Add(FoundCompo);
                    CoreExtensions.AddIfMissing(uiElements, FoundCompo);
                }
            }
            guiBridge.AddToolMenu(toolbarCompos, toolBar.NameKey, Localizer.Localize(toolBar.NameKey));
        }

        #endregion
    }

    private void Panels_Setup()
    {
        // The import panel exists only for this white label on the cross-platform host, and is
        // added only if creation returned a panel.
        if (UiTheme.GetWhiteLabel() == WhiteLabel.Axtra3d && AppBootstrap.IsCrossPlatform)
        {
            Document importDocument = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313608513), false);
            Set_ImportPanel(AppBridge.CreateAxtraControl(importDocument));
            if (Get_ImportPanel() != null)
            {
                guiBridge.AddPanel(PanelSlot.CustomControl, importDocument, typeof(ConcentricRingScene), Get_ImportPanel().GetName(), true, true, false, true);
            }
        }

        Document profileDocument = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313608475), true);
        Set_MachinePrintProfile(new ProfileSelectionPanel(profileDocument));
        // The auto-save argument of this panel comes from the theme, while the part list below
        // always passes true.
        guiBridge.AddPanel(PanelSlot.MachinePrintProfile, profileDocument, Get_MachinePrintProfile().GetTargetType(), Get_MachinePrintProfile().GetName(), true, true, false, UiTheme.GetAutoSave());

        Document partListDocument = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313608457), true);
        Set_PartList(new PartListPanel(partListDocument));
        guiBridge.AddPanel(PanelSlot.PartList, partListDocument, Get_PartList().GetTargetType(), Get_PartList().GetName(), true, true, false, true);

        // The toolbelt panel and its buttons are built only on the non-cross-platform host.
        if (!AppBootstrap.IsCrossPlatform)
        {
            guiBridge.AddPanel(PanelSlot.Toolbelt, null, typeof(PanelGlyph), ResourceStrings.GetString047(), true, true, false, true);

            FToolbar toolbeltToolBar = PrintSession.GetAppSettings().ToolBars.Where(a => a.NameKey.Equals(StringPool.GetString(313783146))).FirstOrDefault();
            List<DocumentBase> commands = ToolbarCommands.GetAllCommands();
            // Buttons follow the toolbelt toolbar's id order; ids with no printable command are
            // skipped.
            if (toolbeltToolBar != null)
            {
                foreach (string ID in toolbeltToolBar.CommandsIds)
                {
                    DocumentBase? FoundCompo = commands.Where(t => t.Title() == ID).FirstOrDefault();
                    if (FoundCompo != null && FoundCompo.Printable())
                    {
                        guiBridge.AddToolbeltButton(FoundCompo);
                    }
                }
            }
        }

        // Registers the empty Tool slot that ActivateTool later fills and CloseActiveTool hides.
        guiBridge.AddPanel(PanelSlot.Tool, null, typeof(EmptyDemo), string.Empty, true, false, true, true);

        CachedMedia media = CachedMedia.GetFirstMedia();
        // When cached media exists, startup opens an image preview tool and hides the support
        // profile panel.
        if (media != null)
        {
            Document previewDocument = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313608696), true);
            ActivateTool(new ImagePreviewDialog(previewDocument, media), previewDocument, false);
            guiBridge.ShowPanel(PanelSlot.SupportProfile, false, false);
        }
    }

    /// <summary>
    /// If a tool of the same exact type is already active and force is false, the panel is only
    /// reopened; otherwise the old tool is replaced.
    /// </summary>
    public void ActivateTool(ToolBase Tool, Document toolBar, bool force)
    {
        if (Set_GuiBridge_Tool_AddNew(Tool, force))
        {
            return;
        }

        Set_GuiBridge_Tool_AddNew_After(Tool, toolBar);
    }

    public void ShowPanel(ToolBase panel, Document document, bool focus) => ActivateTool(panel, document, focus);


    /// <summary>
    /// Returns true when the request was satisfied by showing the existing tool, telling
    /// ActivateTool to stop.
    /// </summary>
    private bool Set_GuiBridge_Tool_AddNew(ToolBase Tool, bool force)
    {
        if (Get_Tool() != null && Get_Tool().GetType().Equals(Tool.GetType()) && !force)
        {
            if (!guiBridge.IsPanelOpen(PanelSlot.Tool))
            {
                guiBridge.ShowPanel(PanelSlot.Tool, true, false);
            }

            return true;
        }

        return false;
    }

    private void Set_GuiBridge_Tool_AddNew_After(ToolBase Tool, Document toolBar)
    {
        guiBridge.BeginPanelUpdate();

        // The previous tool is disposed and cleared before the new content is placed, so two tools
        // never share the slot.
        CloseActiveTool();

        guiBridge.SetPanelContent(PanelSlot.Tool, toolBar);
        guiBridge.SetPanelIcon(PanelSlot.Tool, Tool.GetIcon());
        guiBridge.SetPanelTitle(PanelSlot.Tool, Tool.GetName());
        guiBridge.ShowPanel(PanelSlot.Tool, true, false);

        // The field is set before Refresh so that calls made during Refresh see the new tool.
        Set_Tool(Tool);

        Get_Tool().Refresh();


        // With this setting on, the profile and part-list panels are hidden when a tool opens;
        // they are not reopened on close here.
        if (PrintSession.GetAppSettings().HideMachineAndPartListWhenEnteringTool)
        {
            if (guiBridge.IsPanelOpen(PanelSlot.MachinePrintProfile))
            {
                guiBridge.ShowPanel(PanelSlot.MachinePrintProfile, false, false);
            }

            if (guiBridge.IsPanelOpen(PanelSlot.PartList))
            {
                guiBridge.ShowPanel(PanelSlot.PartList, false, false);
            }
        }

        guiBridge.EndPanelUpdate();
    }

    /// <summary>
    /// Returns false when the active tool's type is exactly T, reopening its panel if on the main
    /// thread, and true otherwise, including when there is no tool.
    /// </summary>
    public bool IsActiveToolType<T>()
    {
        if (Get_Tool() != null)
        {
            if (Get_Tool().GetType().Equals(typeof(T)))
            {
                if (SelectionHelper.IsOnMainThread())
                {
                    if (!guiBridge.IsPanelOpen(PanelSlot.Tool))
                    {
                        guiBridge.ShowPanel(PanelSlot.Tool, true, false);
                    }
                }

                return false;
            }
        }

        return true;
    }


    public bool CanOpen<T>() => IsActiveToolType<T>();

    public bool CanOpenPanel<T>() => IsActiveToolType<T>();

    public bool CanShowPanel<T>() => IsActiveToolType<T>();

    public bool NeedsPanel<T>() => IsActiveToolType<T>();

    public ToolBase GetCurrentTool()
    {
        return Get_Tool();
    }

    /// <summary>
    /// Gives the tool's load fraction only when the active tool is exactly AttachedObjectPanel2;
    /// every other case, including no tool, yields 0.5.
    /// </summary>
    public float GetToolScale()
    {
        if (IsActiveToolType<AttachedObjectPanel2>())
        {
            return .5f;
        }

        if (Get_Tool() != null)
        {
            if (Get_Tool() as AttachedObjectPanel2 is { } tooln)
            {
                return tooln.GetLoadFraction();
            }
        }

        return .5f;
    }

    public void RefreshToolPanelSettings()
    {
        if (Get_Tool() == null)
        {
            return;
        }

        guiBridge.SetPanelTitle(PanelSlot.Tool, Get_Tool().GetName());
        guiBridge.SetPanelIcon(PanelSlot.Tool, Get_Tool().GetIcon());
    }

    /// <summary>
    /// Closes only on the main thread and only when the tool's type is exactly T; otherwise nothing
    /// happens.
    /// </summary>
    public void CloseToolOfType<T>()
    {
        if (Get_Tool() == null)
        {
            return;
        }

        if (SelectionHelper.IsOnMainThread() && Get_Tool().GetType() == typeof(T))
        {
            CloseActiveTool();
        }
    }

    /// <summary>
    /// Disposes the tool, clears the field and hides the Tool slot; a call with no tool does
    /// nothing.
    /// </summary>
    public void CloseActiveTool()
    {
        if (Get_Tool() == null)
        {
            return;
        }

        Get_Tool().Dispose();
        Set_Tool(null);
        guiBridge.HidePanel(PanelSlot.Tool);
        GlHelper.RefreshTimers();
    }

    public bool HasNoActiveTool()
    {
        return Get_Tool() == null;
    }

    /// <summary>
    /// Saves profile settings for the two tool kinds that have them; a support controller saves
    /// into the current support profile.
    /// </summary>
    public void RefreshToolView()
    {
        if (Get_Tool() == null)
        {
            return;
        }

        if (Get_Tool() is AttachedObjectPanel2 attachedObjectTool)
        {
            attachedObjectTool.SaveProfile();
        }

        if (Get_Tool() as SupportController is { } tooln)
        {
            tooln.SaveProfile(PrintSession.GetCurrentSupportProfile());
        }
    }

    public FAttachedObjectSettings GetAttachedObjectSettings()
    {
        if (Get_Tool() as AttachedObjectPanel2 is { } tooln)
        {
            return tooln.GetCurrentSettings();
        }

        return null;
    }

    /// <summary>
    /// One-way: printable commands that are unsupported get hidden, and nothing here makes a
    /// command printable again.
    /// </summary>
    public void ApplyCommandVisibility()
    {
        foreach (DocumentBase FCompo in uiElements)
        {
            if (FCompo.Printable() == false)
            {
                continue;
            }
            
            if (FCompo.IsSupported() == false)
            {
                FCompo.SetPrintable(false);
            }
        }
    }

    public void ResetEditorState()
    {
        foreach (DocumentBase uiComponent in uiElements)
        {
            uiComponent.Refresh();
        }

        // Clearing these ready flags makes the shared template and unit mesh count as not built.
        CanvasSettings.TemplateReady = false;
        CylinderShape.UnitMeshReady = false;

        PrintSession.SetIsSupportsHidden(false);
        PrintSession.SetIsSupportsVisible(false);
        PrintSession.SetIsSectionVisible(false);

        // Rebuilding the workflow menu is what sets the workflow again, the step RefreshStep
        // leaves out.
        Canvas?.BuildWorkflowMenu();
        BuildOverlayRenderer.PauseRendering();

        ThreeDLayoutChange(new ToggleOptions(true, false, false, true, false, true));
    }

    public void RefreshView() => ResetEditorState();

    /// <summary>
    /// What a step change needs: the commands' states and the 3D view. Unlike ResetEditorState it
    /// does not rebuild the workflow menu, which sets the workflow again.
    /// </summary>
    public void RefreshStep()
    {
        foreach (DocumentBase uiComponent in uiElements)
        {
            uiComponent.Refresh();
        }

        ThreeDLayoutChange(new ToggleOptions(true, false, false, true, false, true));
    }

    /// <summary>
    /// Passes straight to the host's layout refresh.
    /// </summary>
    public void ResetHostLayout()
    {
        guiBridge.RefreshLayout();
    }

    /// <summary>
    /// Returns the host's second-panel width, despite the name.
    /// </summary>
    public int GetHostIndex()
    {
        return guiBridge.GetSecondPanelWidth();
    }

    public void SetZoomLevel(int width)
    {
        // Clamps to 0..1000: -5 gives 0, 1200 gives 1000, 300 stays 300.
        width = Math.Min(Math.Max(width, 0), 1000);

        guiBridge.SetSecondPanelWidth(width);
    }

    /// <summary>
    /// Both mode requests are marshalled to the main thread before touching the UI.
    /// </summary>
    public void RequestViewMode()
    {
        SelectionHelper.InvokeOnMain(On_Attach_Toggle_UI_OK);
    }

    public void RequestEditMode()
    {
        SelectionHelper.InvokeOnMain(On_Attach_Toggle_UI_Cancel);
    }

    /// <summary>
    /// View mode: cursor disabled, status panel shown, editing turned off.
    /// </summary>
    private void On_Attach_Toggle_UI_OK()
    {
        SetPanelMode(HoverState.Disabled);

        AppBootstrap.GetMainForm().Canvas.SetStatusPanelVisible(true);

        AppBootstrap.GetMainForm()?.SetEditingEnabled(false);
    }

    /// <summary>
    /// Edit mode reverses the view-mode steps in the opposite order.
    /// </summary>
    private void On_Attach_Toggle_UI_Cancel()
    {
        SetPanelMode(HoverState.Normal);


        AppBootstrap.GetMainForm()?.SetEditingEnabled(true);

        AppBootstrap.GetMainForm().Canvas.SetStatusPanelVisible(false);
    }

    public void SetPanelMode(HoverState movabilityStatus)
    {
        guiBridge.SetCursorMode(movabilityStatus);
    }


    /// <summary>
    /// The bitmap becomes the host's custom cursor.
    /// </summary>
    public void SetPreviewImage(SKBitmap drawingLayer)
    {
        guiBridge.SetCustomCursor(drawingLayer);
    }


    public void SetCursorImage(SKBitmap drawingLayer) => SetPreviewImage(drawingLayer);

    /// <summary>
    /// Builds the title from the current file name (if any) and a separator, then the preview text
    /// and app version, then a trial marker when the session is a trial.
    /// </summary>
    public void UpdateWindowTitle()
    {
        string Appendix = string.Empty;

        if (!string.IsNullOrEmpty(FileImportExport.GetCurrentFilePath()))
        {
            Appendix = Path.GetFileName(FileImportExport.GetCurrentFilePath()) + StringPool.GetString(313760837);
        }

        Appendix = Appendix + UiTheme.GetPreviewText() + StringPool.GetString(313765082) + PrintSession.AppVersion.ToString() + StringPool.GetString(313760837);

        if (AppBootstrap.GetAppSession() != null)
        {
            if (AppBootstrap.GetAppSession().IsTrial())
            {
                Appendix = Appendix + StringPool.GetString(313762144) + ResourceStrings.ResourceString235() + StringPool.GetString(313762152);
            }
        }

        guiBridge.Title = Appendix;
    }

    /// <summary>
    /// Shows the centre menu at the given position.
    /// </summary>
    public void SetScrollPosition(int x, int y)
    {
        guiBridge.ShowCenterMenu(x, y);
    }

    /// <summary>
    /// Shows the view menu at the given position.
    /// </summary>
    public void SetZoomOffset(int x, int y)
    {
        guiBridge.ShowViewMenu(x, y);
    }

    /// <summary>
    /// Shows the edit menu at the given position.
    /// </summary>
    public void SetCursorPosition(int x, int y)
    {
        guiBridge.ShowEditMenu(x, y);
    }

    public void RunOnHost(Action action)
    {
        guiBridge.InvokeOnUi(action);
    }

    /// <summary>
    /// Only deletable commands change their highlight; since key dispatch skips unhighlighted
    /// commands, turning editing off also disables their shortcuts.
    /// </summary>
    public void SetEditingEnabled(bool value)
    {
        foreach (DocumentBase uiElement in uiElements)
        {
            if (!uiElement.Deletable())
            {
                continue;
            }

            uiElement.SetHighlighted(value);
        }

        if (value)
        {
            Get_MachinePrintProfile().EnableEditing();
            Get_PartList().EnableTreeView();
        }
        else
        {
            Get_MachinePrintProfile().DisableEditing();
            Get_PartList().DisableTreeView();
        }

        Canvas.SetOverlayEnabled(value);
    }


    /// <summary>
    /// Falls back to a scale of 1 when no host is attached.
    /// </summary>
    public double GetHostScale()
    {
        if (guiBridge == null)
        {
            return 1d;
        }

        return guiBridge.GetDpiScale();
    }

    /// <summary>
    /// Calls the host's application exit.
    /// </summary>
    public void ClearHostCache()
    {
        guiBridge.ExitApplication();
    }


    private void GuiBridge_FilesDropped(object sender, EventArgs e)
    {
        // The host passes the dropped paths as the sender; each is imported in order with the same
        // fixed options.
        string[] parameterArray = (string[])sender;

        if(parameterArray.Length == 0)
        {
            return;
        }

        foreach (string passedFilePath in parameterArray)
        {
            FileImportExport.ImportFile(passedFilePath, false, false, false, false, null);
        }
    }

    /// <summary>
    /// Removes the three bus subscriptions made in the constructor and, on the non-cross-platform
    /// host, shuts the canvas down; for teardown.
    /// </summary>
    public void SubscribeEvents()
    {
        MessageBus.GetInstance().Unsubscribe<ViewResetMessage>(SkiaSharpStlWithMouseOverEvent);
        MessageBus.GetInstance().Unsubscribe<DocumentResetMessage>(OnApplicationExiting);
        MessageBus.GetInstance().Unsubscribe<ToggleOptions>(ThreeDLayoutChange);

        if (!AppBootstrap.IsCrossPlatform)
        {
            Canvas.Shutdown();
        }
    }
}
