/*
 * Base for a tool command whose Activate disables editing on the main form, shows a notice built
 * by BuildTitle, and subscribes five handlers to the shared MessageBus under the command's own
 * Guid token. Incoming messages go to the optional callbacks stored through the setters. A null
 * callback means the message is dropped. Activation entries pass only while the loading flag is
 * set. Load messages do nothing unless a subclass overrides the handler. Deactivate undoes
 * Activate: it unsubscribes by that token, closes the active tool for overlays, restores selected
 * models and any saved document, re-enables editing, hides the notice and finally calls
 * OnUnloaded.
 */
using System;
using MiteZa.objects;

internal abstract class ActionCommandBase
{
    /// <summary>
    /// A fresh Guid per instance, set in the constructor; it is the subscription token that lets
    /// Deactivate remove exactly this command's handlers.
    /// </summary>
    private Guid id;
    private string title;
    private bool isPersistent;
    private bool isBlocking;
    private Action onEnter;
    private Action onExit;
    private Action<PathSegment> onCommand;
    private Action<ConnectionArgs> onPayload;
    private Action<ObjectRecord> onEvent;
    private Action<ScheduledEntry> onMessage;
    private bool isHighlighted;
    private bool isExpanded;
    private bool isOverlay;
    private bool isDirty;
    private bool isLoading;
    private bool isCached;
    /// <summary>
    /// The only flag that starts true; every other flag starts false until set.
    /// </summary>
    private bool isInteractive = true;

    /// <summary>
    /// With the defaults a command is persistent, blocking and an overlay; these flags drive
    /// BuildTitle, HasChanges and whether Deactivate closes the active tool.
    /// </summary>
    public ActionCommandBase(string name, bool persistent = true, bool blocking = true, bool overlay = true)
    {
        SetId(Guid.NewGuid());
        SetTitle(name);
        SetIsPersistent(persistent);
        SetIsBlocking(blocking);
        SetIsOverlay(overlay);
    }

    public Guid GetId()
    {
        return id;
    }

    public void SetId(Guid value)
    {
        id = value;
    }

    public string GetTitle()
    {
        return title;
    }

    public void SetTitle(string value)
    {
        title = value;
    }

    public bool GetIsPersistent()
    {
        return isPersistent;
    }

    public void SetIsPersistent(bool v)
    {
        isPersistent = v;
    }

    public bool GetIsBlocking()
    {
        return isBlocking;
    }

    public void SetIsBlocking(bool v)
    {
        isBlocking = v;
    }

    public Action GetOnEnter()
    {
        return onEnter;
    }

    public void SetOnEnter(Action v)
    {
        onEnter = v;
    }

    public Action GetOnExit()
    {
        return onExit;
    }

    public void SetOnExit(Action v)
    {
        onExit = v;
    }

    public Action<PathSegment> GetOnCommand()
    {
        return onCommand;
    }

    public void SetOnCommand(Action<PathSegment> v)
    {
        onCommand = v;
    }

    public Action<ConnectionArgs> GetOnPayload()
    {
        return onPayload;
    }

    public void SetOnPayload(Action<ConnectionArgs> v)
    {
        onPayload = v;
    }

    public Action<ObjectRecord> GetOnEvent()
    {
        return onEvent;
    }

    public void SetOnEvent(Action<ObjectRecord> v)
    {
        onEvent = v;
    }

    public Action<ScheduledEntry> GetOnMessage()
    {
        return onMessage;
    }

    public void SetOnMessage(Action<ScheduledEntry> v)
    {
        onMessage = v;
    }

    public bool GetIsHighlighted()
    {
        return isHighlighted;
    }

    public void SetIsHighlighted(bool v)
    {
        isHighlighted = v;
    }

    public bool GetIsExpanded()
    {
        return isExpanded;
    }

    public void SetIsExpanded(bool v)
    {
        isExpanded = v;
    }

    public bool GetIsOverlay()
    {
        return isOverlay;
    }

    public void SetIsOverlay(bool v)
    {
        isOverlay = v;
    }

    public bool GetIsInteractive()
    {
        return isInteractive;
    }

    public void SetIsInteractive(bool v)
    {
        isInteractive = v;
    }

    public bool GetIsDirty()
    {
        return isDirty;
    }

    public void SetIsDirty(bool v)
    {
        isDirty = v;
    }

    public bool GetIsLoading()
    {
        return isLoading;
    }

    public void SetIsLoading(bool v)
    {
        isLoading = v;
    }

    public bool GetIsCached()
    {
        return isCached;
    }

    public void SetIsCached(bool v)
    {
        isCached = v;
    }

    public virtual void HandlePathMessage(PathSegment evt)
    {
        if (GetOnCommand() != null)
        {
            GetOnCommand().Invoke(evt);
        }
    }

    public virtual void HandleLoadMessage(SupportSegmentData evt)
    {
    }

    /// <summary>
    /// Both guards must pass: with the loading flag false the entry is ignored even when onMessage
    /// is set.
    /// </summary>
    public virtual void HandleActivationMessage(ScheduledEntry evt)
    {
        if (!GetIsLoading())
        {
            return;
        }

        Action<ScheduledEntry> action = GetOnMessage();
        if (action == null)
        {
            return;
        }

        action(evt);
    }

    public virtual void HandleItemMessage(ConnectionArgs evt)
    {
        if (GetOnPayload() != null)
        {
            GetOnPayload().Invoke(evt);
        }
    }

    public virtual void HandleSelectionMessage(ObjectRecord evt)
    {
        if (GetOnEvent() != null)
        {
            GetOnEvent().Invoke(evt);
        }
    }

    /// <summary>
    /// The title is built before editing is disabled, and the notice is shown only for a non-empty
    /// title.
    /// </summary>
    public virtual void Activate()
    {
        var text = BuildTitle();
        AppBootstrap.GetMainForm()?.SetEditingEnabled(false);
        if (!string.IsNullOrEmpty(text))
        {
            AppBootstrap.GetMainForm().Canvas.ShowNotice(text);
        }

        // All five subscriptions use the same token, so the single UnsubscribeByToken call in
        // Deactivate removes them together.
        MessageBus.GetInstance().Subscribe<SupportSegmentData>(HandleLoadMessage, GetId());
        MessageBus.GetInstance().Subscribe<PathSegment>(HandlePathMessage, GetId());
        MessageBus.GetInstance().Subscribe<ScheduledEntry>(HandleActivationMessage, GetId());
        MessageBus.GetInstance().Subscribe<ConnectionArgs>(HandleItemMessage, GetId());
        MessageBus.GetInstance().Subscribe<ObjectRecord>(HandleSelectionMessage, GetId());
    }

    /// <summary>
    /// Order matters: handlers are removed first, so the bus no longer calls this command's
    /// handlers while the form and session state are restored.
    /// </summary>
    public virtual void Deactivate(bool del)
    {
        MessageBus.GetInstance().UnsubscribeByToken(GetId());
        if (GetIsOverlay())
        {
            AppBootstrap.GetMainForm().CloseActiveTool();
        }

        // Models in the session selection are made visible again and the selection emptied, so the
        // next command starts with none selected.
        if (PrintSession.SelectedModels.Count > 0)
        {
            foreach (StlModel model in PrintSession.SelectedModels)
            {
                model.IsVisible = true;
            }

            PrintSession.SelectedModels.Clear();
        }

        if (PrintSession.SavedDocument != null)
        {
            PrintSession.PopDocument();
        }

        AppBootstrap.GetMainForm()?.SetEditingEnabled(true);
        AppBootstrap.GetMainForm().Canvas.HideNotice();
        // Runs last, after editing is re-enabled and the notice hidden, so overrides see the
        // restored form.
        OnUnloaded();
    }

    /// <summary>
    /// A blocking tool is one that Enter applies (see the main form's key handling), so the panel
    /// offers its apply button for it.
    /// </summary>
    public bool HasChanges() => GetIsBlocking();

    /// <summary>
    /// Runs the onEnter callback; with none set, applying does nothing.
    /// </summary>
    public virtual void ApplyChanges()
    {
        Action action = GetOnEnter();
        if (action == null)
        {
            return;
        }

        action();
    }

    /// <summary>
    /// Appends pieces in a fixed order depending on the two flags; with neither flag the title
    /// comes back unchanged. Persistent only gives title + pool string 313762144 +
    /// ResourceString230 + pool string 313762152. Blocking and persistent gives title + 313762144 +
    /// ResourceString215 + 313757252 + ResourceString230 + 313762152.
    /// </summary>
    public virtual string BuildTitle()
    {
        var title = GetTitle();
        if (GetIsBlocking() || GetIsPersistent())
        {
            title += StringPool.GetString(313762144);
        }

        if (GetIsBlocking())
        {
            title += ResourceStrings.ResourceString215();
        }

        if (GetIsPersistent() && GetIsBlocking())
        {
            title += StringPool.GetString(313757252);
        }

        if (GetIsPersistent())
        {
            title += ResourceStrings.ResourceString230();
        }

        if (GetIsBlocking() || GetIsPersistent())
        {
            title += StringPool.GetString(313762152);
        }

        return title;
    }

    /// <summary>
    /// Two commands are equal when they have the same runtime type, whatever their ids, titles or
    /// flags; null is never equal.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        return obj.GetType().Equals(GetType());
    }

    /// <summary>
    /// Empty hook for subclasses.
    /// </summary>
    public virtual void OnShown()
    {
    }

    /// <summary>
    /// Empty hook called at the end of Deactivate.
    /// </summary>
    public virtual void OnUnloaded()
    {
    }
}
