/*
 * Declares the contract for a panel view that extends Document: state flags with getters and
 * setters, position and size, show, hide and close calls, add and remove pairs for click, load and
 * close handlers, and delegates for validation and execution checks. It holds no logic, so
 * behavior comes from each implementer.
 */
using System;
using SkiaSharp;

public interface IPanelView : Document
{
    string GetName();
    void SetName(string name);
    void SetIcon(SKBitmap icon);
    bool IsAcceptEnabled();
    void SetAcceptEnabled(bool value);
    bool IsExpanded();
    void SetExpanded(bool value);
    bool IsLocked();
    void SetLocked(bool value);
    bool IsChecked();
    void SetChecked(bool value);
    bool IsReadOnly();
    void Show();
    void Hide();
    void Focus();
    void Reset();
    void Close();
    void Update();
    void Refresh();
    /// <summary>
    /// Handlers go through paired add and remove methods rather than C# events, so detaching needs
    /// the matching remove call.
    /// </summary>
    void AddClicked(EventHandler handler);
    void RemoveClicked(EventHandler handler);
    void AddLoaded(EventHandler handler);
    void RemoveLoaded(EventHandler handler);
    void AddClosed(EventHandler handler);
    void RemoveClosed(EventHandler handler);
    bool IsBusy();
    void SetBusy(bool value);
    Func<bool> GetValidator();
    void SetValidator(Func<bool> validator);
    Func<bool> GetCanExecute();
    void SetCanExecute(Func<bool> canExecute);
    void SetCompletedAction(Action action);
    bool IsDirty();
    void SetDirty(bool value);
    void SetParent(Document parent);
    void SetLayout(INamedObject layout);
    int GetWidth();
    void SetWidth(int width);
    int GetHeight();
    void SetHeight(int height);
    int GetX();
    void SetX(int x);
    int GetY();
    void SetY(int y);
    void SetImage(SKBitmap image);
    bool IsOpen();
    void SetOpen(bool value);
    void BringToFront();
}
