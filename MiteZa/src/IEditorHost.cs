/*
 * Contract for the window that hosts the editor. Menus and toolbars are built from lists of
 * CommandItemBase, panels are addressed by PanelSlot, and events are subscribed through paired
 * add/remove methods. It also covers cursor state, full screen, the DPI scale, and running an
 * action through InvokeOnUi.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;

public interface IEditorHost
{
    string Title { get; set; }

    IModelItem Viewport { get; }
    bool HasFocusInPanels();

    /// <summary>
    /// Each toolbar or menu is filled from a list of CommandItemBase, with an identifier string
    /// passed alongside.
    /// </summary>
    void AddToolMenu(List<CommandItemBase> panels, string note, string identifier);
    void AddTopToolStrip(List<CommandItemBase> panels, string note, string identifier);
    void AddLeftToolStrip(List<CommandItemBase> controls, string identifier);

    void SetToolbeltVisible(bool isSticky);
    nint GetWindowHandle();

    /// <summary>
    /// Each Add…Handler has a matching Remove…Handler; unsubscribe by passing the same delegate
    /// instance that was added.
    /// </summary>
    void AddLoadedHandler(EventHandler eventHandler);
    void RemoveLoadedHandler(EventHandler eventHandler);
    void AddKeyCommandHandler(EventHandler eventHandler);
    void RemoveKeyCommandHandler(EventHandler eventHandler);
    void AddFilesDroppedHandler(EventHandler eventHandler);
    void RemoveFilesDroppedHandler(EventHandler eventHandler);
    void AddResizedHandler(EventHandler eventHandler);
    void RemoveResizedHandler(EventHandler eventHandler);

    /// <summary>
    /// Build…Menu fills a menu from a list of items; the matching Show…Menu opens it at the given
    /// x, y.
    /// </summary>
    void BuildCenterMenu(List<CommandItemBase> controls);
    void BuildViewMenu(List<CommandItemBase> controls);
    void BuildEditMenu(List<CommandItemBase> panels);

    void ShowCenterMenu(int x, int y);
    void ShowViewMenu(int x, int y);
    void ShowEditMenu(int x, int y);

    void RefreshLayout();
    /// <summary>
    /// BeginPanelUpdate and EndPanelUpdate form a pair, so every Begin needs a matching End.
    /// </summary>
    void BeginPanelUpdate();
    void EndPanelUpdate();

    void SetSecondPanelWidth(int width);
    int GetSecondPanelWidth();

    void SetCursorMode(HoverState state);
    void SetCustomCursor(SKBitmap icon);

    void ShowPanel(PanelSlot slot, bool value, bool isTwoState);
    /// <summary>
    /// The four trailing bools are positional (update, reset, remove, insert), so swapping two
    /// arguments still compiles.
    /// </summary>
    void AddPanel(PanelSlot slot, Document document, Type controlType, string pagePath, bool update, bool reset, bool remove, bool insert);
    void SetPanelContent(PanelSlot slot, Document document);

    void AddToolbeltButton(CommandItemBase control);

    void SetPanelTitle(PanelSlot slot, string value);
    void SetPanelIcon(PanelSlot slot, SKBitmap bitmap);
    bool IsPanelOpen(PanelSlot slot);
    void HidePanel(PanelSlot slot);

    /// <summary>
    /// Takes the action to run on the UI thread; UI changes made from other threads go through
    /// here.
    /// </summary>
    void InvokeOnUi(Action action);

    void EnterFullScreen();
    void ResetCustomCursor();
    /// <summary>
    /// Returns the scale as a double, for converting sizes between logical and device pixels.
    /// </summary>
    double GetDpiScale();
    void ReloadPanelLayout(bool value);
    void ExitApplication();
}
