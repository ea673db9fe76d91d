using System;
using System.Collections.Generic;

/// <summary>
/// The names callers use for the members of the UI control interfaces. Each forwards to the
/// member the interface declares: INamedObject's IsVisible slot is the control's Enabled and its
/// IsLocked slot is Visible; a status label's text is its Caption; a check box's value is its
/// selected (checked) state.
/// </summary>
internal static class ControlExtensions
{
    public static void SetEnabled(this INamedObject item, bool enabled) => item.SetIsVisible(enabled);

    public static void SetVisible(this INamedObject item, bool visible) => item.SetIsLocked(visible);

    public static void SetEnabled(this Document view, bool enabled) => view.Enabled = enabled;

    public static string GetText(this StatusLabel label) => label.Caption;

    public static void SetText(this StatusLabel label, string text) => label.Caption = text;

    public static void SetTitle(this StatusLabel label, string text) => label.Caption = text;

    public static void SetFileName(this StatusLabel label, string text) => label.Caption = text;

    public static void SetBold(this StatusLabel label, bool bold) => label.Bold = bold;

    public static void SetAlertLevel(this StatusLabel label, AlertLevel level) => label.ApplyStyle(level);

    public static void SetTitle(this IFileEntry entry, string text) => entry.SetFileName(text);

    public static bool GetValue(this IPreviewItem item) => item.GetIsSelected();

    public static bool GetChecked(this IPreviewItem item) => item.GetIsSelected();

    public static void AddControls(this GridLayout grid, params object[] cells) => grid.AddRow(cells);

    public static void AddCells(this GridLayout grid, params object[] cells) => grid.AddRow(cells);

    public static void AddElement(this GridLayout grid, params object[] cells) => grid.AddRow(cells);

    public static int GetValue(this IValueControl control) => control.Value;

    public static string GetSelectedPath(this FileDialog dialog) => dialog.GetFileName();

    public static T GetSelectedValue<T>(this EnumSelector<T> selector) where T : Enum => selector.GetValue();

    public static T GetSelected<T>(this EnumSelector<T> selector) where T : Enum => selector.GetValue();

    public static T GetSelectedEnum<T>(this EnumSelector<T> selector) where T : Enum => selector.GetValue();

    public static void AddSelectedValueChanged<T>(this EnumSelector<T> selector, EventHandler handler) where T : Enum => selector.AddSelectionListener(handler);

    /// <summary>
    /// Cancel is the status icon clicked while the list is read-only (being picked), which the
    /// list raises as SelectionMade.
    /// </summary>
    public static void AddCanceled<T>(this IItemList<T> list, EventHandler handler) => list.AddSelectionMade(handler);

    /// <summary>
    /// Renames a tab page and gives it a new image.
    /// </summary>
    public static void ModifiyNiceName(this IScene scene, string name, string title, SkiaSharp.SKBitmap image) => scene.AddSection(name, title, image);
}
