/*
 * List selection control: the items are set as a list of strings, the selected index can be read
 * and set, and handlers can be added for selection change, activation, deactivation and key
 * events.
 */
using System;
using System.Collections.Generic;

internal interface IListSelector : IVisualItem, INamedObject
{
    int GetSelectedIndex();
    void SetSelectedIndex(int index);

    /// <summary>
    /// Replacing the items makes any earlier index refer to a different entry, so check the
    /// selection after calling it.
    /// </summary>
    void SetItems(List<string> items);

    void AddSelectedIndexChangedHandler(EventHandler eventHandler);
    void RemoveSelectedIndexChangedHandler(EventHandler eventHandler);

    bool GetIsActive();

    void AddActivatedHandler(EventHandler eventHandler);

    void AddDeactivatedHandler(EventHandler eventHandler);

    void AddKeyDownHandler(EventHandler eventHandler);

    void AddKeyUpHandler(EventHandler eventHandler);

    /// <summary>
    /// Frees the control; Release is separate from the handler add and remove methods.
    /// </summary>
    void Release();
}
