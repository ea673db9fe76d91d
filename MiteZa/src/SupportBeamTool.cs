/*
 * Menu command for placing internal props, each a single beam joining two picked points on one
 * model. When the command changes, it registers a batch action with the print session. The
 * action's command, payload and event callbacks all route to CreateBeam for a preview, and its
 * first callback commits a prop per model through ActivateTool. If the session takes the action as
 * active, the tool highlights itself and opens a settings panel bound to the profile's internal
 * prop settings.
 */
using Axtra3D.Bridge.SDK;
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;

[MenuItem(CommandCategory.Supports, "The internal props can be used to support narrow area's between to sections of a part. They generate a single beam connecting part to part.", 0)]
internal sealed partial class SupportBeamTool : DocumentBase {
    public SupportBeamTool() : base(StringPool.GetString(313601995)) {
        SetTag(StringPool.GetString(313725933));
        SetDescription(StringPool.GetString(313709281));
        SetModified(true);
        DefaultHeight = 1038;
        SetItemType(typeof(SupportFrameSketch));
        SetCategory(ResourceStrings.GetText031());
    }
    [System.Runtime.CompilerServices.SpecialName] public override string GetToolName() => ResourceStrings.LocalizedString2712();
    [System.Runtime.CompilerServices.SpecialName] public override string GetToolDescription() => ResourceStrings.LocalizedString2722();
    protected override void OnChanged(EventArgs e) {
        base.OnChanged(e);
        // The three hooks below take different input shapes (path segment, payload arguments,
        // object record) and all feed the same preview.
        ItemBatchAction action = new(ResourceStrings.LocalizedString2712(), ActivateTool, DeactivateTool, false, 2, true);
        action.SetOnCommand(ApplySelection);
        action.SetOnPayload(args => { CreateBeam(args.owner, args.startVector, args.endVector); });
        action.SetOnEvent(ApplyRecord);
        // The tool is marked active and the panel opened only when the session accepts the action;
        // otherwise nothing visible changes.
        if (PrintSession.SetActiveTool(action, false)) {
            SetHighlighted(true);
            SetActive(true);
            Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313748856), true);
            // The panel edits the same internal prop settings that CreateBeam and ActivateTool
            // read from the current profile.
            var panel = new AttachedObjectPanel2(document, true, PrintSession.GetCurrentSupportProfile().SupportInternalPropSettings);
            AppBootstrap.GetMainForm().ActivateTool(panel, document, true);
        }
    }
    private void ApplyRecord(ObjectRecord record) => CreateBeam(record.Model, record.PointA, record.PointB);
    public void ApplySelection(PathSegment segment) => CreateBeam(segment.Source, segment.Start, segment.End);
    /// <summary>
    /// Hover preview of the prop from the point already picked on this model to the hovered point.
    /// </summary>
    private void CreateBeam(StlModel model, Vector32 point, Vector32 normal) {
        List<PickablePanel> picks = ManualSupportPlacement.PicksOn(model);
        // A preview needs exactly one existing pick as its anchor; with none, or with two or more,
        // nothing is drawn.
        if (picks.Count != 1) {
            return;
        }
        ManualSupportPlacement.Preview((nodes, beams, braces) => SupportTipBuilder.AddSupportTip(picks[0].anchor, picks[0].alignment, point, normal, PrintSession.GetCurrentSupportProfile().SupportInternalPropSettings, model, nodes, beams, braces));
    }
    /// <summary>
    /// Runs when the second point is picked: the two points of one model are joined by a prop.
    /// </summary>
    public void ActivateTool() {
        foreach (var picks in ManualSupportPlacement.PicksByModel()) {
            List<PickablePanel> pair = picks.ToList();
            // Models with one pick or more than two are skipped. The first pick in list order
            // becomes the start and the second the end.
            if (pair.Count != 2) {
                continue;
            }
            // The profile's settings are read when the lambda runs inside Commit, so edits made in
            // the panel before committing take effect.
            ManualSupportPlacement.Commit(picks.Key, (nodes, beams, braces) => SupportTipBuilder.AddSupportTip(pair[0].anchor, pair[0].alignment, pair[1].anchor, pair[1].alignment, PrintSession.GetCurrentSupportProfile().SupportInternalPropSettings, picks.Key, nodes, beams, braces));
        }
    }
    public void DeactivateTool() => SetActive(false);
}
