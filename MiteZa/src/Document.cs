/*
 * Document contract: Caption and IsCompact each use a getter/setter method pair, items can be
 * added from a list or an array, and SetParent nests one document inside another.
 */
using System.Collections.Generic;

public interface Document
{
    void DoNothing();
    bool Enabled { get; set; }
    string Caption();
    void Caption(string value);
    bool IsCompact();
    void IsCompact(bool value);
    /// <summary>
    /// Two overloads accept the same items, one as a List and one as an array.
    /// </summary>
    void AddItems(List<INamedObject> items);
    void AddItems(INamedObject[] items);
    void SetParent(Document parent);
    List<IVisualItem> GetItems();
    void Refresh();
    void ProcessPendingEvents();
    void ReleaseResources();
}
