using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;

/// <summary>
/// Steps shared by the manual support tools. A hover preview goes into the viewport's hover lists,
/// which the viewport empties on every mouse move; the picked points are committed per model into
/// its support structure as one undo step, the way the array placer commits its supports.
/// </summary>
internal static class ManualSupportPlacement
{
    /// <summary>
    /// The points picked so far, grouped by the model they were picked on.
    /// </summary>
    public static List<IGrouping<StlModel, PickablePanel>> PicksByModel()
    {
        return AppBootstrap.GetMainForm().Workspace.PointSelection.Items.Where(p => p.Owner != null).GroupBy(p => p.Owner).ToList();
    }

    /// <summary>
    /// The points picked so far on one model.
    /// </summary>
    public static List<PickablePanel> PicksOn(StlModel model)
    {
        return AppBootstrap.GetMainForm().Workspace.PointSelection.Items.Where(p => p.Owner == model).ToList();
    }

    public static void Preview(ItemBuffer buffer)
    {
        AppBootstrap.GetMainForm().Viewport.AddNodes(buffer);
    }

    /// <summary>
    /// Runs a builder that writes into node, beam and brace lists against the hover lists.
    /// </summary>
    public static void Preview(Action<List<BeamNode>, List<Beam>, List<BeamElement>> build)
    {
        SceneView view = AppBootstrap.GetMainForm().Workspace;
        build(view.supportNodes, view.supportBeams, view.supportElements);
    }

    /// <summary>
    /// Commits a buffer: members it replaces (a beam split by a new support) are removed and the
    /// pending members added, both in the model's support structure.
    /// </summary>
    public static void Commit(StlModel model, ItemBuffer buffer)
    {
        CompositeNode composite = new CompositeNode();
        StructureModel structure = model.GetOrCreateAttached(composite);
        SceneItemGroup removed = new SceneItemGroup(structure, null, null, null, true);
        removed.MergeFrom(buffer);
        SceneItemGroup added = new SceneItemGroup(structure, null, null, null, false);
        added.MergeFrom(buffer);
        if (!added.HasContent())
        {
            return;
        }
        if (removed.HasContent())
        {
            composite.Add(removed);
        }
        composite.Add(added);
        PrintSession.ActiveDocument.Submit(composite, false);
    }

    /// <summary>
    /// Commits what a list builder adds to the model's support structure; nothing is submitted
    /// when the builder adds nothing.
    /// </summary>
    public static void Commit(StlModel model, Action<List<BeamNode>, List<Beam>, List<BeamElement>> build)
    {
        CompositeNode composite = new CompositeNode();
        SceneItemGroup group = new SceneItemGroup(model.GetOrCreateAttached(composite), null, null, null, false);
        build(group.Solids, group.Edges, group.Notes);
        if (!group.HasContent())
        {
            return;
        }
        composite.Add(group);
        PrintSession.ActiveDocument.Submit(composite, false);
    }
}
