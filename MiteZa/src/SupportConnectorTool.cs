/*
 * Joins supports from picked anchors held in the workspace ConnectState. Activating the tool
 * deselects everything and installs an ItemBatchAction whose pick, payload and event callbacks all
 * feed fill_nor, with JoinSupports as its completion and CancelSelection as its cancel. fill_nor
 * acts while one anchor is held and JoinSupports once two are; in each, anchors without a parent
 * id are joined by a tipped beam from the current support profile, and otherwise the part's
 * support StructureModel creates the members.
 */
using System;
using System.Linq;
using System.Text;
using MiteZa.objects; 

[MenuItem(CommandCategory.Supports, @"The support connector allows you to connect different support structures with themselves or with the part. 
Click 2 points on the part and/or the supports to complete the command. If new part connections are made the tip settings from the current support profile are taken.
If multiple supports are selected they will be joined into 1 object in the object tree under the part.", 0)]
sealed class SupportConnectorTool : ToolWindowBase
{
    public SupportConnectorTool() : base(StringPool.GetString(313601682))
    {
        this.SetTag(StringPool.GetString(313735727));
        this.SetDescription(StringPool.GetString(313735727));
        this.SetItemType(typeof(FrameLayer));
        this.SetModified(true);
        this.SetFrozen(true);
        this.SetCategory(ResourceStrings.ResourceString185());
    }

    /// <summary>
    /// Name and description share one text.
    /// </summary>
    public override string GetToolName()
    {
        return ResourceStrings.GetText055();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.GetText055();
    }

    /// <summary>
    /// The three handlers are added to the delegates already on the action, and the tool shows as
    /// highlighted and active only if PrintSession accepts it.
    /// </summary>
    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        ToolbarCommands.DeselectAll.RaiseChanged();
        ItemBatchAction nm1 = new ItemBatchAction(ResourceStrings.GetText055(), new Action(JoinSupports), new Action(CancelSelection), false, 2, true);
        nm1.SetOnCommand(nm1.GetOnCommand() + new Action<PathSegment>(OnPointPicked));
        nm1.SetOnPayload(nm1.GetOnPayload() + new Action<ConnectionArgs>(o => fill_nor(o.owner, o.startVector, o.endVector, null)));
        nm1.SetOnEvent(nm1.GetOnEvent() + new Action<ObjectRecord>(nm2_NegativeFillCommand));
        if (PrintSession.SetActiveTool(nm1, false))
        {
            this.SetHighlighted(true);
            this.SetActive(true);
        }
    }

    /// <summary>
    /// The only callback that passes an id; when it is set, fill_nor skips the part-to-part branch.
    /// </summary>
    private void nm2_NegativeFillCommand(ObjectRecord obj)
    {
        fill_nor(obj.Model, obj.PointA, obj.PointB, obj.Id);
    }

    public void OnPointPicked(PathSegment obj)
    {
        fill_nor(obj.Source, obj.Start, obj.End, null);
    }

    /// <summary>
    /// Acts only while exactly one anchor is held. With no parent id on that anchor and none passed
    /// in, ConnectPart links it to pickStart with pickEnd as the second vector; otherwise the
    /// part's support structure adds members from the anchor to pickStart into the workspace's
    /// node, beam and element lists, and a part without one is left alone.
    /// </summary>
    void fill_nor(StlModel stl, Vector32 pickStart, Vector32 pickEnd, Guid? ss = null)
    {
        if (AppBootstrap.GetMainForm().Workspace.ConnectState.GetCount() != 1)
        {
            return;
        }
        Vector32 start = AppBootstrap.GetMainForm().Workspace.ConnectState.outSetting.First().anchor;
        Guid? currConnectGuid = AppBootstrap.GetMainForm().Workspace.ConnectState.outSetting.First().ParentId;
        if (!currConnectGuid.HasValue && !ss.HasValue)
        {
            ConnectPart(stl, pickStart, pickEnd);
            return;
        }
        StructureModel sp = stl.FindAttachedByKey(AttachmentKind.Support);
        if (sp != null)
        {
            sp.CreateMembers(start, currConnectGuid, pickStart, ss, AppBootstrap.GetMainForm().Workspace.supportNodes, AppBootstrap.GetMainForm().Workspace.supportBeams, AppBootstrap.GetMainForm().Workspace.supportElements);
        }
    }

    /// <summary>
    /// Hover preview of a part-to-part connection from the first anchor to the hovered point, both
    /// ends getting tips from the current support profile.
    /// </summary>
    void ConnectPart(StlModel stl, Vector32 point, Vector32 normal)
    {
        PickablePanel first = AppBootstrap.GetMainForm().Workspace.ConnectState.outSetting.First();
        SceneView view = AppBootstrap.GetMainForm().Workspace;
        SupportTipBuilder.AddSupportTip(first.anchor, first.alignment, point, normal, PrintSession.GetCurrentSupportProfile().SupportInternalPropSettings, stl, view.supportNodes, view.supportBeams, view.supportElements);
    }

    /// <summary>
    /// Both anchors lie on the part: they are joined by a beam with tips at both ends, added to
    /// the part's support structure as one undo step.
    /// </summary>
    void ConnectLoose()
    {
        PickablePanel first = AppBootstrap.GetMainForm().Workspace.ConnectState.outSetting.First();
        PickablePanel last = AppBootstrap.GetMainForm().Workspace.ConnectState.outSetting.Last();
        ManualSupportPlacement.Commit(first.Owner, (nodes, beams, braces) => SupportTipBuilder.AddSupportTip(first.anchor, first.alignment, last.anchor, last.alignment, PrintSession.GetCurrentSupportProfile().SupportInternalPropSettings, first.Owner, nodes, beams, braces));
    }

    /// <summary>
    /// Cancel action of the batch action; it clears only the active state.
    /// </summary>
    public void CancelSelection()
    {
        this.SetActive(false);
    }

    /// <summary>
    /// Needs exactly two anchors and an owner on the first, else returns before the busy indicator
    /// shows. Two parentless anchors go to ConnectLoose; if either has a parent id,
    /// CreateMembersFromDrag joins them with both ids, one possibly null.
    /// </summary>
    public void JoinSupports()
    {
        if (AppBootstrap.GetMainForm().Workspace.ConnectState.GetCount() != 2)
        {
            return;
        }
        StlModel owner = AppBootstrap.GetMainForm().Workspace.ConnectState.outSetting.First().Owner;
        if (owner == null)
        {
            return;
        }
        SelectionHelper.ShowBusy();
        Vector32 start = AppBootstrap.GetMainForm().Workspace.ConnectState.outSetting.First().anchor;
        Guid? currConnectGuid = AppBootstrap.GetMainForm().Workspace.ConnectState.outSetting.First().ParentId;
        Vector32 end = AppBootstrap.GetMainForm().Workspace.ConnectState.outSetting.Last().anchor;
        Guid? currConnectGuid2 = AppBootstrap.GetMainForm().Workspace.ConnectState.outSetting.Last().ParentId;
        if (!currConnectGuid.HasValue && !currConnectGuid2.HasValue)
        {
            ConnectLoose();
        }
        else
        {
            StructureModel sp = owner.FindAttachedByKey(AttachmentKind.Support);
            if (sp != null)
            {
                sp.CreateMembersFromDrag(start, currConnectGuid, end, currConnectGuid2);
            }
        }
        SelectionHelper.HideBusy();
    }
}
