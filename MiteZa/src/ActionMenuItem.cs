/*
 * Wraps exit and optional enter callbacks in a menu command; deactivation first runs the base
 * logic, then invokes the exit callback if one is set.
 */
using System;
using SkiaSharp;

internal sealed class ActionMenuItem : ActionCommandBase
{
    public ActionMenuItem(string name, Action onExit, Action onEnter = null) : base(name, true, true, true)
    {
        if (onEnter != null)
            SetOnEnter(onEnter);

        SetOnExit(onExit);
    }

    public override void Activate()
    {
        base.Activate();
    }

    public override void Deactivate(bool visible)
    {
        base.Deactivate(visible);

        GetOnExit()?.Invoke();
    }
}
