/*
 * Model-item contract: add/remove pairs for click, change, load, drag, drop, select and hover
 * events, along with priority, order, hover state, bounds, refresh, validation, reset, release and
 * opacity.
 */
using System;

public interface IModelItem
{
    void AddClickedHandler(EventHandler handler);
    void RemoveClickedHandler(EventHandler handler);
    void AddChangedHandler(EventHandler handler);
    void RemoveChangedHandler(EventHandler handler);
    void AddLoadedHandler(EventHandler handler);
    void RemoveLoadedHandler(EventHandler handler);
    /// <summary>
    /// Drag, drop, selected and hover pass ProgressEventArgs, so their handlers must be
    /// EventHandler&lt;ProgressEventArgs&gt; rather than plain EventHandler.
    /// </summary>
    void AddDragHandler(EventHandler<ProgressEventArgs> handler);
    void RemoveDragHandler(EventHandler<ProgressEventArgs> handler);
    void AddDropHandler(EventHandler<ProgressEventArgs> handler);
    void RemoveDropHandler(EventHandler<ProgressEventArgs> handler);
    void AddSelectedHandler(EventHandler<ProgressEventArgs> handler);
    void RemoveSelectedHandler(EventHandler<ProgressEventArgs> handler);
    void AddHoverHandler(EventHandler<ProgressEventArgs> handler);
    void RemoveHoverHandler(EventHandler<ProgressEventArgs> handler);
    /// <summary>
    /// Priority and order are separate int values, each with its own getter and setter.
    /// </summary>
    int GetPriority();
    void SetPriority(int priority);
    int GetOrder();
    void SetOrder(int order);
    void SetHoverState(HoverState state);
    /// <summary>
    /// Bounds are a single GridPoint, read and replaced as a whole value.
    /// </summary>
    GridPoint GetBounds();
    void SetBounds(GridPoint bounds);
    void Refresh();
    void Validate();
    void Reset();
    void Release();
    float GetOpacity();
}
