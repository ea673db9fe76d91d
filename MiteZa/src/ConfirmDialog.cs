/*
 * Disposable picker dialog that holds a path and shows itself through ShowPicker, which returns a
 * bool; because it is IDisposable, dispose it after use.
 */
using System;

public interface ConfirmDialog : IDisposable
{
    string GetPath();

    void SetPath(string path);

    bool ShowPicker();
}
