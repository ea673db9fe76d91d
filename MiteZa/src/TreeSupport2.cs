/*
 * Registers a supports menu tool that builds tree supports from points picked on models. When the
 * tool changes, it installs an ItemBatchAction with ShowSupport, HideSupport and ApplySegment as
 * callbacks. If that action becomes the active tool, it marks itself active and shows a settings
 * panel. ApplySegment and ShowSupport both pass anchor points and alignments as parallel lists to
 * SupportTree.BuildSupports, together with the current profile's tree setting.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;

[MenuItem(CommandCategory.Supports, "The tree support acts similar to the single support. However it has multiple branches that can support multiple parts of the model. It saves material and makes post processing quicker by reducing the amount of feet.", 0)]
sealed partial class TreeSupport2 : ToolWindowBase
{
    public TreeSupport2() : base(StringPool.GetString(313600223))
    {
        SetTag(StringPool.GetString(313736044));
        SetDescription(StringPool.GetString(313736044));
        SetItemType(typeof(LinePatternSketch));
        SetModified(true);

        SetCategory(ResourceStrings.GetText051());
    }

    public override string GetToolName()
    {
        return ResourceStrings.GetText065();//树状支撑
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.GetText065();//树状支撑
    }

    protected override void OnChanged(EventArgs a)
    {
        base.OnChanged(a);

        ItemBatchAction setting = new ItemBatchAction(ResourceStrings.GetText065(), new Action(this.ShowSupport),
                new Action(this.HideSupport), true, 0, false);
        setting.SetOnCommand(new Action<PathSegment>(this.ApplySegment));

        // Nothing else happens when SetActiveTool returns false. Otherwise the panel is opened on
        // a document named by a StringPool entry, together with the current tree setting.
        if (PrintSession.SetActiveTool(setting, false))
        {
            SetHighlighted(true);
            SetActive(true);

            Document item4 = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313748856), true);
            AttachedObjectPanel2 support = new AttachedObjectPanel2(item4, true, PrintSession.GetCurrentSupportProfile().SupportTreeSetting);
            AppBootstrap.GetMainForm().ShowPanel(support, item4, true);
        }
    }

    /// <summary>
    /// Hover preview of the tree joining the points picked on the hovered model and the hovered
    /// point.
    /// </summary>
    public void ApplySegment(PathSegment segment)
    {
        List<PickablePanel> picks = ManualSupportPlacement.PicksOn(segment.Source);
        List<Vector32> points = picks.Select(p => p.anchor).ToList();
        List<Vector32> normals = picks.Select(p => p.alignment).ToList();
        // The hovered point is appended last, with segment.End as its normal, so both lists keep
        // equal length.
        points.Add(segment.Start);
        normals.Add(segment.End);
        // The profile's setting is read when Preview invokes the lambda, not when ApplySegment
        // runs.
        ManualSupportPlacement.Preview((nodes, beams, braces) => SupportTree.BuildSupports(points, normals, PrintSession.GetCurrentSupportProfile().SupportTreeSetting, segment.Source, nodes, beams, braces, null));
    }

    /// <summary>
    /// Builds one tree from the points picked on each model and commits it.
    /// </summary>
    public void ShowSupport()
    {
        // Each group yields one Commit, and with no picks nothing runs. Each lambda captures its
        // own picks, because a foreach variable is new on each iteration.
        foreach (var picks in ManualSupportPlacement.PicksByModel())
        {
            List<Vector32> points = picks.Select(p => p.anchor).ToList();
            List<Vector32> normals = picks.Select(p => p.alignment).ToList();
            ManualSupportPlacement.Commit(picks.Key, (nodes, beams, braces) => SupportTree.BuildSupports(points, normals, PrintSession.GetCurrentSupportProfile().SupportTreeSetting, picks.Key, nodes, beams, braces, null));
        }
    }

    public void HideSupport()
    {
        SetActive(false);
    }
}
