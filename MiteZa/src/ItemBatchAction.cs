/*
 * Records picked panels into the active document from three sources: a load message, a
 * group-change message and a linked-edit request. When a pick comes from a model other than the
 * one already on the canvas, the canvas is re-registered first. Once the canvas item count equals
 * BatchSize, the enter callback runs. Activate wires up the message handlers, keyed by this
 * command's id, and Deactivate runs the exit callback.
 */
using System;
using System.Linq;

internal sealed class ItemBatchAction : ActionCommandBase
{
    public int BatchSize;

    /// <summary>
    /// The display name joins drawtype, a separator and a formatted count, and a zero or negative
    /// addcount puts a pooled placeholder in place of the number. ondistance becomes the enter
    /// callback and onreset the exit callback. oneobject is stored as the dirty flag that Activate
    /// reads.
    /// </summary>
    public ItemBatchAction(
        string drawtype,
        Action ondistance,
        Action onreset,
        bool undoable = true,
        int addcount = 0,
        bool oneobject = false)
        : base(string.Concat(
                drawtype,
                StringPool.GetString(313757252),
                string.Format(
                    ResourceStrings.ResourceString313706801(),
                    addcount > 0 ? (object)addcount : StringPool.GetString(313769689))),
            true, undoable, true)
    {
        SetOnEnter(ondistance);
        SetOnExit(onreset);
        BatchSize = addcount;
        SetIsDirty(oneobject);
    }

    #region 重载方法

    /// <summary>
    /// All three handlers follow the same steps. If the canvas already holds items whose first
    /// Owner is a different model, RegisterScreenTypes runs first. A PickablePanel for the event's
    /// model and two points is then recorded, and CheckBatchComplete follows. This handler passes
    /// the current tool scale.
    /// </summary>
    public override void HandleLoadMessage(SupportSegmentData e)
    {
        if (AppBootstrap.GetMainForm().Canvas.items.GetCount() > 0
            && !ReferenceEquals(e.model, AppBootstrap.GetMainForm().Canvas.items.Items.First().Owner))
        {
            AppBootstrap.GetMainForm().Canvas.RegisterScreenTypes();
        }

        PrintSession.ActiveDocument.RecordAction(
            new ItemSelectionNotifier(
                new PickablePanel(
                    e.model,
                    e.startPoint,
                    e.endPoint,
                    null,
                    null,
                    AppBootstrap.GetMainForm().GetToolScale())),
            false);

        CheckBatchComplete();
    }

    private void OnGroupChanged(GroupChangedEventArgs e)
    {
        if (AppBootstrap.GetMainForm().Canvas.items.GetCount() > 0
            && !ReferenceEquals(AppBootstrap.GetMainForm().Canvas.items.Items.First().Owner, e.model))
        {
            AppBootstrap.GetMainForm().Canvas.RegisterScreenTypes();
        }

        // Group changes record the panel with an empty key, the scene id and a fixed scale of 0.5.
        PrintSession.ActiveDocument.RecordAction(
            new ItemSelectionNotifier(
                new PickablePanel(
                    e.model,
                    e.minBound,
                    e.maxBound,
                    string.Empty,
                    e.scene.Id,
                    0.5f)),
            false);

        CheckBatchComplete();
    }

    private void OnLinkedEditRequest(LinkedEditRequest e)
    {
        if (AppBootstrap.GetMainForm().Canvas.items.GetCount() > 0
            && !ReferenceEquals(AppBootstrap.GetMainForm().Canvas.items.Items.First().Owner, e.Model))
        {
            AppBootstrap.GetMainForm().Canvas.RegisterScreenTypes();
        }

        // Linked edits pass the request's Key and use the four-argument panel constructor.
        PrintSession.ActiveDocument.RecordAction(
            new ItemSelectionNotifier(
                new PickablePanel(e.Model, e.StartPoint, e.EndPoint, e.Key)),
            false);

        CheckBatchComplete();
    }

    private void CheckBatchComplete()
    {
        // A BatchSize of 0 turns off automatic completion. Example: with BatchSize 2, the second
        // recorded panel makes the count 2, so the enter callback runs and RegisterScreenTypes
        // follows.
        if (BatchSize > 0 && AppBootstrap.GetMainForm().Canvas.items.GetCount() == BatchSize)
        {
            GetOnEnter()?.Invoke();
            AppBootstrap.GetMainForm().Canvas.RegisterScreenTypes();
        }
    }

    /// <summary>
    /// Manual completion runs the same callback and RegisterScreenTypes, then also resets the
    /// scene.
    /// </summary>
    public override void ApplyChanges()
    {
        GetOnEnter()?.Invoke();
        AppBootstrap.GetMainForm().Canvas.RegisterScreenTypes();
        AppBootstrap.GetMainForm().Canvas.ResetScene();
    }

    public override void Activate()
    {
        base.Activate();

        // The group and linked-edit handlers are subscribed only when the dirty flag (the
        // oneobject argument) is set.
        if (GetIsDirty())
        {
            MessageBus.GetInstance().Subscribe<GroupChangedEventArgs>(OnGroupChanged, GetId());
            MessageBus.GetInstance().Subscribe<LinkedEditRequest>(OnLinkedEditRequest, GetId());
        }

        // On a settings change, every panel on the canvas is rescaled to the current tool scale
        // and a ToggleOptions message is published. With no items, the handler returns before
        // doing either.
        MessageBus.GetInstance().Subscribe<SettingsChangedMessage>(args =>
        {
            if (AppBootstrap.GetMainForm().Canvas.items.GetCount() == 0)
                return;

            float scale = AppBootstrap.GetMainForm().GetToolScale();
            foreach (PickablePanel panel in AppBootstrap.GetMainForm().Canvas.items.Items)
            {
                panel.SetScale(scale);
            }

            MessageBus.GetInstance().Publish(new ToggleOptions(true, false, false, true, false, true));
        }, GetId());
    }

    public override void Deactivate(bool value)
    {
        // Base deactivation runs first, then the exit callback.
        base.Deactivate(value);
        GetOnExit()?.Invoke();
    }

    #endregion 重载方法
}
