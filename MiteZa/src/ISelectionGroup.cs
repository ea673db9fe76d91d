using System;

/// <summary>
/// Selection over the values of an enum type.
/// </summary>
internal interface ISelectionGroup<T0> : IVisualItem, INamedObject where T0 : Enum {

    /**
    * Get currently selected item.
    */
    T0 GetSelectedEnum();

    /**
    * Set currently selected item.
    */
    void SetSelectedEnum(T0 item);

    /**
    * Set the type of the items.
    */
    void Rebuild(Type enumType);

    event EventHandler SelectionChanged;
}
