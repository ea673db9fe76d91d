using System;
using MiteZa.objects;

[MenuItem(CommandCategory.Supports, "The basic support is the simplest of supports. It's only a vertical column with a configurable tip and foot. It can be used in simple scenario's where a vertical support to the ground needs to be placed.", 0)]
internal sealed partial class BasicSupport2 : DocumentBase
{
    public BasicSupport2() : base(StringPool.GetString(313601755))
    {
        SetTag(StringPool.GetString(313725537));
        SetDescription(StringPool.GetString(313710556));
        SetItemType(typeof(OverlayLayout));
        SetModified(true);
        DefaultHeight = 1038;
        SetCategory(ResourceStrings.GetText051());
    }

    public override string GetToolName()
    {
        return ResourceStrings.LocalizedString2432();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString2442();
    }

    /// <summary>
    /// Runs when the tool is chosen. The batch action routes every kind of input to PreviewSupport, so placing
    /// supports shares one code path.
    /// </summary>
    protected override void OnChanged(EventArgs a)
    {
        base.OnChanged(a);
        ItemBatchAction action = new ItemBatchAction(ResourceStrings.GetText031(), new Action(ApplySupports), new Action(OnCancel), true, 1, true);
        action.SetOnCommand(new Action<PathSegment>(ApplyState));
        // A connection supplies no existing id, so PreviewSupport gets null and treats this as a new support.
        action.SetOnPayload(new Action<ConnectionArgs>(args => PreviewSupport(args.owner, args.startVector, args.endVector, null)));
        action.SetOnEvent(new Action<ObjectRecord>(ApplyRecord));
        // The highlight, active state and settings panel are set up only when the session accepts
        // this as the active tool.
        if (PrintSession.SetActiveTool(action, false))
        {
            SetHighlighted(true);
            SetActive(true);
            Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313748856), true);
            AttachedObjectPanel2 panel = new AttachedObjectPanel2(document, true, PrintSession.GetCurrentSupportProfile().SupportBasicSettings);
            AppBootstrap.GetMainForm().ActivateTool(panel, document, true);
        }
    }

    private void ApplyRecord(ObjectRecord record)
    {
        // Records carry an existing Guid, unlike segments and connections, which pass null.
        PreviewSupport(record.Model, record.PointA, record.PointB, new Guid?(record.Id));
    }

    public void ApplyState(PathSegment segment)
    {
        PreviewSupport(segment.Source, segment.Start, segment.End, null);
    }

    /// <summary>
    /// Hover preview of a basic support under the point; with an id the support hangs from that
    /// member of the existing structure instead of touching the part.
    /// </summary>
    private void PreviewSupport(StlModel model, Vector32 point, Vector32 normal, Guid? id)
    {
        ItemBuffer buffer = new ItemBuffer();
        SupportBody.BuildSupportGeometry(ref point, ref normal, id, PrintSession.GetCurrentSupportProfile().SupportBasicSettings, model, buffer, true, null);
        ManualSupportPlacement.Preview(buffer);
    }

    /// <summary>
    /// Builds a basic support at every picked point and commits them per model.
    /// </summary>
    private void ApplySupports()
    {
        foreach (var picks in ManualSupportPlacement.PicksByModel())
        {
            ItemBuffer buffer = new ItemBuffer();
            foreach (PickablePanel pick in picks)
            {
                Vector32 point = pick.anchor;
                Vector32 normal = pick.alignment;
                SupportBody.BuildSupportGeometry(ref point, ref normal, pick.ParentId, PrintSession.GetCurrentSupportProfile().SupportBasicSettings, picks.Key, buffer, false, null);
            }
            ManualSupportPlacement.Commit(picks.Key, buffer);
        }
    }

    /// <summary>
    /// Cancelling only clears the active flag; the tool stays registered with the session.
    /// </summary>
    public void OnCancel()
    {
        SetActive(false);
    }
}
