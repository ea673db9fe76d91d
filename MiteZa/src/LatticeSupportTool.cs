/*
 * Adds a menu tool that places lattice supports under points picked on models. Changing the tool
 * wraps three callbacks in a batch action. If the session makes that action the active tool, the
 * tool is highlighted and a settings panel opens for the current support profile's lattice
 * setting. While hovering, a preview is built from the hovered model's picks plus the hovered
 * point. On commit, one lattice is built and committed per group of picks. Both builders read the
 * lattice setting inside their lambdas, so panel edits apply to the next build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;

[MenuItem(CommandCategory.Supports, "The lattice support is handy when you want to create a strong but thin support structure for large objects. Select multiple points and press enter to create the geometry. The lattice support has some special options that need a bit more explanation.\r\n\r\nAll sizes of the lattice can be edited.\r\nThe gridsize regulates the distance between joints.\r\nThe diagonals checkbox determines if shores are added in XY,X and Y direction or only in X and Y.\r\nThe alternating checkbox determines if shores in X and Y direction are alternating. This saves you a lot of material.\r\nIntersection checking and removal can be activated if you would like an intersectioncheck to run after generation of the geometry.", 0)]
internal sealed partial class LatticeSupportTool : DocumentBase
{
    public LatticeSupportTool() : base(StringPool.GetString(313601961))
    {
        // Tag and description are set from the same pool entry.
        SetTag(StringPool.GetString(313735244));
        SetDescription(StringPool.GetString(313735244));
        SetModified(true);
        SetItemType(typeof(CrossBracedFrame));
        SetCategory(ResourceStrings.GetText051());
    }
    public override string GetToolName()
    {
        return ResourceStrings.GetText033();
    }
    public override string GetToolDescription()
    {
        // Returns the same resource text as GetToolName.
        return ResourceStrings.GetText033();
    }
    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        // The batch action calls toolchanged when it starts, Deactivate when it ends, and
        // runner_Finished on each command.
        ItemBatchAction running = new ItemBatchAction(ResourceStrings.GetText033(), new Action(toolchanged), new Action(Deactivate), true, 0, false);
        running.SetOnCommand(new Action<PathSegment>(runner_Finished));
        // The tool is highlighted and its settings panel shown only when the session accepts it as
        // the active tool.
        if (PrintSession.SetActiveTool(running, false) == true)
        {
            SetHighlighted(true);
            SetActive(true);
            Document asetting = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313748856), true);
            // The panel gets the lattice setting of the profile that is current at this moment,
            // while the preview and commit lambdas fetch the current profile again each time they
            // run.
            AttachedObjectPanel2 acm = new AttachedObjectPanel2(asetting, true, PrintSession.GetCurrentSupportProfile().SupportLatticeSetting);
            AppBootstrap.GetMainForm().ShowPanel(acm, asetting, true);
        }
    }
    /// <summary>
    /// Hover preview of the lattice under the points picked on the hovered model and the hovered
    /// point.
    /// </summary>
    public void runner_Finished(PathSegment segment)
    {
        List<PickablePanel> picks = ManualSupportPlacement.PicksOn(segment.Source);
        // Points and normals are taken from the picks in the same order, so index i in both lists
        // belongs to the same pick.
        List<Vector32> points = picks.Select(p => p.anchor).ToList();
        List<Vector32> normals = picks.Select(p => p.alignment).ToList();
        // The hovered point is appended last to both lists, keeping them equal in length; with
        // three picks each list holds four entries and the hovered entry sits at index 3.
        points.Add(segment.Start);
        // segment.End stands as the normal of the hovered point.
        normals.Add(segment.End);
        ManualSupportPlacement.Preview((nodes, beams, braces) => SupportLattice.BuildSupports(points, normals, PrintSession.GetCurrentSupportProfile().SupportLatticeSetting, segment.Source, nodes, beams, braces, null));
    }
    /// <summary>
    /// Builds the lattice under the points picked on each model and commits it.
    /// </summary>
    public void toolchanged()
    {
        // Each group's key is passed both to Commit and to the builder as the model that the
        // lattice belongs to.
        foreach (var picks in ManualSupportPlacement.PicksByModel())
        {
            List<Vector32> points = picks.Select(p => p.anchor).ToList();
            List<Vector32> normals = picks.Select(p => p.alignment).ToList();
            // Since C# 5 each foreach pass has its own picks variable, and points and normals are
            // fresh locals each pass, so every lambda builds from its own group's data even if
            // Commit runs it later.
            ManualSupportPlacement.Commit(picks.Key, (nodes, beams, braces) => SupportLattice.BuildSupports(points, normals, PrintSession.GetCurrentSupportProfile().SupportLatticeSetting, picks.Key, nodes, beams, braces, null));
        }
    }
    public void Deactivate()
    {
        // Only the active flag is cleared; the highlight set when the tool became active is left
        // as it is.
        SetActive(false);
    }
}
