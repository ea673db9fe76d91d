/*
 * Selection control with a selected index that can be read and set, and add/remove methods for the
 * handler of the selected-index-changed event.
 */
using System;

public interface ComboControl : IVisualItem, INamedObject
{
    int GetSelectedIndex();
    void SetSelectedIndex(int index);

    void AddSelectedIndexChangedHandler(EventHandler eventHandler);
    void RemoveSelectedIndexChangedHandler(EventHandler eventHandler);
}
