/*
 * Runs a batch preparation job over a list of per-part settings in four passes over the enabled
 * entries: auto-orientation, support generation, splitting into child nodes, and making extra
 * copies. Each pass reads the same orientationSettings list and filters it again. The stop flag is
 * checked before each part in the orientation, support and copy passes. Split children and new
 * copies are gathered into one composite node and recorded as a single document action, after
 * which the parts can be nested on a default area built from the current machine. The result
 * callback gets true when stopped and false at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class LinkedCopyNestingTask : BackgroundJobBase, IReportSession, IDisposable
{
    private List<OrientationSettings> orientationSettings;
    private bool useLinkedCopies;
    private bool runNesting;
    private bool irregularShapeNesting;
    private float margin;
    private MiteZa.fsettings.NestOrigin origin;
    private int rotationsToTry;
    public LinkedCopyNestingTask(
            bool useLinkedCopies,
            List<OrientationSettings> settings,
            ExportContext resultCallback,
            ProgressCallback progress,
            bool runNesting,
            bool irregularShapeNesting,
            float margin,
            MiteZa.fsettings.NestOrigin origin,
            int rotationsToTry)
        : base(resultCallback, progress)
    {
        this.useLinkedCopies = useLinkedCopies;
        orientationSettings = settings;
        this.runNesting = runNesting;
        this.irregularShapeNesting = irregularShapeNesting;
        this.margin = margin;
        this.origin = origin;
        this.rotationsToTry = rotationsToTry;
    }

    protected override void ExecuteCore()
    {
        // Ids are taken before any copies exist; clones made later are appended so nesting also
        // places them, while linked copies reach nesting through their own list instead.
        List<Guid> partIds = (from a in orientationSettings
                              where a.IsEnabled
                              select a.ProfileId).ToList();
        // Stays null unless useLinkedCopies is set and some enabled part has Version above 1; the
        // nesting step checks for that.
        List<MiteZa.fobject.FLinkedCopy> linkedCopies = null;
        float criticalAngle = PrintSession.GetCriticalAngle();

        foreach (OrientationSettings item in from a in orientationSettings
                                             where a.IsEnabled && a.Optimization != MiteZa.fsettings.AutoOrientateOptimization.None
                                             select a)
        {
            // When stopped, the callback receives true, and the remaining passes, the document
            // action and nesting are all skipped.
            if (stopped)
            {
                resultCallback.Invoke(true, null);

                return;
            }
            OrientOptions options = new OrientOptions
            {
                AmountOfCalculations = 8,
                CriticalBuildAngle = criticalAngle,
                MoveToHeightAbovePlatform = 0f,
                OptimizeOrientationFor = item.Optimization,
                selectedObjects = new List<MiteZa.objects.StlModel>
                {
                    item.Part
                }
            };
            // Each part is oriented on its own; the orientator is made active inside the using
            // block and is disposed before the options toggle is published.
            using (AutoOrientator orientator = new(GetWriter(), null, PrintSession.GetCurrentMachine(), options))
            {
                ((IReportSession)orientator).SetActive(true);
            }
            MessageBus.GetInstance().Publish(new ToggleOptions());
        }

        foreach (OrientationSettings item in from a in orientationSettings
                                             where a.IsEnabled && a.SupportProfileName != ResourceStrings.ResourceText254()
                                             select a)
        {
            if (stopped)
            {
                resultCallback.Invoke(true, null);
                return;
            }
            // The profile is matched by exact name on the current machine; if none matches, the
            // part gets no supports and no toggle is published.
            MiteZa.fsettings.SupportProfile supportProfile = PrintSession.GetCurrentMachine().supportprofiles.FirstOrDefault(new Func<MiteZa.fsettings.SupportProfile, bool>(a => a.SName.Equals(item.SupportProfileName)));
            if (supportProfile != null)
            {
                using (SupportBuilder builder = new(GetWriter(), null, new List<MiteZa.objects.StlModel> { item.Part }, supportProfile))
                {
                    builder.StartBuildRefresh(true, true, true);
                }
                MessageBus.GetInstance().Publish(new ToggleOptions(true, false, true, true, true, true));
            }
        }

        // Holds every node created below so that the split and copy results become one recorded
        // action.
        CompositeNode nodes = new();
        // Parts with the "no support" name that were still auto-oriented are split into child
        // nodes. Only enabled parts are split.
        foreach (OrientationSettings item in from a in orientationSettings
                                             where a.IsEnabled && a.SupportProfileName == ResourceStrings.ResourceText254() && a.Optimization != MiteZa.fsettings.AutoOrientateOptimization.None
                                             select a)
        {
            CompositeNode children = item.Part.SplitChildren(true, true);
            if (children.HasChildren())
            {
                nodes.AddRange(children.Children);
            }
        }

        ToolbarCommands.DeselectAll.ClearSelection(false);
        foreach (OrientationSettings item2 in from a in orientationSettings
                                              where a.IsEnabled
                                              select a)
        {
            if (stopped)
            {
                resultCallback.Invoke(true, null);
                return;
            }
            // Version counts total instances, so Version 3 runs the loop for i = 0 and 1 and adds
            // two copies beside the original; a Version of 1 or less adds none.
            if (item2.Version > 1)
            {
                for (int i = 0; i < item2.Version - 1; i++)
                {
                    if (useLinkedCopies)
                    {
                        if (linkedCopies == null)
                        {
                            linkedCopies = new System.Collections.Generic.List<MiteZa.fobject.FLinkedCopy>();
                        }
                        // Linked copies start at a zero offset and are kept in linkedCopies so
                        // that nesting can place them.
                        MiteZa.fobject.FLinkedCopy linkedCopy = new MiteZa.fobject.FLinkedCopy(item2.Part, Vector32.Zero);
                        nodes.Add(new LinkedCopyItem2(linkedCopy));
                        linkedCopies.Add(linkedCopy);
                    }
                    else
                    {
                        // Without linked copies a full clone is made; its id joins partIds so the
                        // nesting lookup below finds it.
                        MiteZa.objects.StlModel fStl = item2.Part.Clone3();
                        fStl.ShowForLayer(0u);
                        nodes.Add(new SelectedStlItem(fStl));
                        fStl.HideForLayer(0u);
                        partIds.Add(fStl.Id);
                    }
                }
            }
        }

        // Recording is skipped when nothing was split or copied.
        if (nodes.HasChildren())
        {
            PrintSession.ActiveDocument.RecordAction(nodes, false);
        }
        if (runNesting)
        {
            _ = PrintSession.GetCurrentMachine().SizeX;
            _ = PrintSession.GetCurrentMachine().SizeY;
            // The nest area is built with a zero argument and registered before nesting, then
            // cleared once StartNesting returns.
            MiteZa.fsettings.public_objects.NestArea nestArea = NestAreaFactory.CreateDefaultNestArea(PrintSession.GetCurrentMachine(), 0f);
            NestAreaFactory.SetNestAreas(nestArea);
            NestingSettings nesting = new NestingSettings
            {
                UseCustomAngles = false,
                NrOfRotationsToTry = rotationsToTry,
                Origin = origin,
                Margin = margin,
                OverlapBasePlates = false
            };
            nesting.NestAreas.Add(NestAreaFactory.ToPoints(nestArea));
            nesting.IrregularShapeNesting = irregularShapeNesting;
            if (linkedCopies != null && linkedCopies.Count > 0)
            {
                nesting.linkedCopies.AddRange(linkedCopies);
            }

            foreach (Guid id in partIds)
            {
                // Ids missing from PrintSession.Models are skipped, so only models still present
                // are nested.
                MiteZa.objects.StlModel fStl2 = PrintSession.Models.FirstOrDefault(new Func<MiteZa.objects.StlModel, bool>(a => a.Id.Equals(id)));
                if (fStl2 != null)
                {
                    nesting.selectedObjects.Add(fStl2);
                }
            }

            ToolbarCommands.Nesting.StartNesting(GetWriter(), null, nesting, true);
            NestAreaFactory.ClearNestAreas();
        }
        // Success is reported once all steps finish, whether or not nesting ran.
        resultCallback?.Invoke(false, null);
    }
}
