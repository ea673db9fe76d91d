/*
 * Tree view contract over an observable collection of FTreeItem: it has a selected item,
 * selection-changed and double-click events, and calls to add, update, remove and move items up or
 * down.
 */
using System;
using System.Collections.ObjectModel;
using FTreeListObjects;

public interface TreeControl : INamedObject
{
    ObservableCollection<FTreeItem> Items { get; set; }
    FTreeItem SelectedItem { get; set; }
    event EventHandler SelectionChanged;
    event EventHandler DoubleClicked;
    void UpdateItem(FTreeItem control);
    /// <summary>
    /// The second argument is the parent item that the new item is placed under.
    /// </summary>
    void AddItem(FTreeItem control, FTreeItem parent);
    void RemoveItem(FTreeItem control);
    void MoveItemUp(FTreeItem control);
    void MoveItemDown(FTreeItem control);
}
