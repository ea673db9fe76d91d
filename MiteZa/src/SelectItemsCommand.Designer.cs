using MiteZa;
using MiteZa.objects;
using System;
using System.Linq;

internal sealed class SelectItemsCommand : ActionCommandBase
{
    public SelectItemsCommand(string Name, Action Ff, bool FaceStl) : base(Name, FaceStl, false, true)
    {
        SetOnExit(Ff);
        SetIsInteractive(false);
        SetIsHighlighted(true);
        SetIsCached(true);
    }
    /// <inheritdoc/>
    public override void HandleLoadMessage(SupportSegmentData a) { }
    /// <inheritdoc/>
    public override void HandlePathMessage(PathSegment a) { }
    private void SetStatusBarSelF(FacesCollectedEvent a)
    {
        int under = 0;
        foreach (uint item in a.GetFaceIds())
        {
            StlModel good = PrintSession.Models.FirstOrDefault(e => e.HasSupportForId(item));
            if (good != null)
            {
                if (good.supportModel != null)
                {
                    if (good.supportModel.GetChildren().Where(e => e.HitTest(item)).FirstOrDefault() is Part2 ee)
                    {
                        ee.SetSelected(true);
                        under++;
                    }
                }
            }
        }
        if (under > 0)
        {
            MessageBus.GetInstance().Publish(new ObjectsChangedMessage());
        }
    }
    public override void Activate()
    {
        base.Activate();
        MessageBus.GetInstance().Subscribe<FacesCollectedEvent>(SetStatusBarSelF, GetId());
        PrintSession.PushDocument();
    }
    public override void Deactivate(bool fs)
    {
        if (fs) { PrintSession.ActiveDocument.UndoAll(); }
        base.Deactivate(fs);
        GetOnExit()?.Invoke();
    }
}
