/*
 * Provides a hidden, frozen edit command that removes the selected parts of stale structure models
 * across every loaded model. Stale children that are not pinned are removed as a whole. For pinned
 * ones, the selected nodes, beams and connections are expanded to what they depend on and removed
 * as a group, and the whole part is also removed when that group covers everything. All changes go
 * into one CompositeNode that is applied once. After that the command signals a selection change,
 * publishes toggle options and closes two preview panels.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DAL;


using MiteZa.objects;


using FSimulationBasic.Simulations.SimulationAttach;

[MenuItemAttribute("Delete only direct part of the support", CommandCategory.Edit, "Deletes only the directly selected part of a support. Does not delete any affected selection.", 0)]
internal sealed class DeleteDirectPartCommand : DocumentBase
{
    public DeleteDirectPartCommand()
        : base(StringPool.GetString(313650951))
    {
        SetTag(StringPool.GetString(313721263));
        SetDescription(StringPool.GetString(313744291));

        // The shortcut is the bitwise OR of these key flags.
        SetKey(MiteZa.fservices.KeyService.FKey.F3 | MiteZa.fservices.KeyService.FKey.F7 | MiteZa.fservices.KeyService.FKey.OemBackslash | MiteZa.fservices.KeyService.FKey.Shift);
        SetHidden(true);


        SetItemType(typeof(CrossIconDrawer));
        SetCategory(ResourceStrings.ResourceString085());
        DefaultHeight = 1282; // 0x502
        SetFrozen(true);
        SetDraggable(false);

    }




    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolName()
    {
        return ResourceStrings.ResourceString094();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceString095();
    }


    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);

        CompositeNode changes = new CompositeNode();


        foreach (StlModel stl in PrintSession.Models)
        {
            // ToList takes a snapshot of the stale children before the loop adds any changes.
            foreach (SceneObject mm in stl.GetChildren2().Where(a => a.GetIsStale()).ToList())
            {

                StructureModel model = mm as StructureModel;

                // Stale children that are not a StructureModel are skipped.
                if (model is not null)
                {
                    // An unpinned model has its whole part removed.
                    if (!model.GetIsPinned())
                    {
                        changes.Add(new PartChange(stl, mm));
                    }
                    else
                    {
                        List<BeamNode> usedPlates = model.GetSelectedNodes().ToList();
                        List<Beam> usedStacks = model.GetSelectedBeams().ToList();
                        List<BeamElement> usedPGroups = model.GetSelectedConnections().ToList();

                        // Every beam touching a selected node is added, so removing a node also
                        // takes its beams.
                        foreach (BeamNode plate in usedPlates)
                        {
                            foreach (Beam beam in plate.Connections.ToList())
                            {
                                CoreExtensions.AddIfMissing(usedStacks, beam);
                            }
                        }

                        // An end node with exactly one connection is added as well, while shared
                        // nodes stay. For a beam A-B where A has 1 connection and B has 3, only A
                        // is added.
                        foreach (Beam stack in usedStacks)
                        {
                            if (stack.StartNode.Connections.Count == 1)
                            {
                                CoreExtensions.AddIfMissing(usedPlates, stack.StartNode);
                            }
                            if (stack.EndNode.Connections.Count == 1)
                            {
                                CoreExtensions.AddIfMissing(usedPlates, stack.EndNode);
                            }

                            // The connections of every affected beam are removed along with it.
                            foreach (BeamElement group in stack.Connections)
                            {
                                CoreExtensions.AddIfMissing(usedPGroups, group);
                            }
                        }

                        changes.Add(new SceneItemGroup(model, usedPlates, usedStacks, usedPGroups, true));

                        // The whole part is also removed when all three counts equal the model's
                        // totals, for example 4 of 4 nodes, 3 of 3 beams and 2 of 2 connections.
                        if (model.Connections.Count == usedPGroups.Count && usedStacks.Count == model.GetBeams().Count && model.GetNodes().Count == usedPlates.Count)
                        {
                            changes.Add(new PartChange(stl, mm));
                        }

                        // The model is hidden for layer 0.
                        mm.HideForLayer(0);
                    }


                }
            }
        }





        // All collected removals are applied in a single call, with the second argument false.
        PrintSession.ActiveDocument.ApplyChange(changes, false);

        MessageBus.GetInstance().EnqueueUnique(new SelectionChangedMessage());
        MessageBus.GetInstance().Publish(new ToggleOptions(true, true, false, true, false, true));

        // Both preview panels are closed once the removal is done.
        AppBootstrap.GetMainForm().CloseToolOfType<PartsPreviewView>();
        AppBootstrap.GetMainForm().CloseToolOfType<AttachedObjectPanel2>();
    }
}
