/*
 * Turns per-object contour builders into a per-layer list of polygons. Callers register items,
 * linked copies, preloaded layer sources, operations and passes, then call Build. Build runs the
 * builders against the layer samples and a position lookup, then appends shifted copies and
 * source-derived builders. It groups builders whose bounds touch, moves their curves into Layers,
 * applies operations and passes across the layers, and finally drops empty polygons and sorts each
 * layer by Id. Cancellation is polled through IsCancelled between phases, and the static
 * generation and revision counters are shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using MiteZa.fobject;

internal sealed class TrackBuilder
{
    #region public
    /// <summary>
    /// Build sets this before the linked-copy and source steps, and those steps return early when
    /// it is false.
    /// </summary>
    public bool IsBuilding;
    /// <summary>
    /// Copied to every builder's TrackSegments before it builds; UseCoarsePath likewise goes to
    /// ExportIndices.
    /// </summary>
    public bool UseFastPath = false;
    public bool UseCoarsePath = false;
    /// <summary>
    /// When set, FinalizeLinks runs on each builder after its build; EnableMaskPass then adds
    /// LinkNeighbors, in that order.
    /// </summary>
    public bool EnableOverlayPass = false;
    public bool EnableMaskPass = false;
    public bool EnableCachePass = false;
    #endregion

    #region settings
    private bool useParallel;
    /// <summary>
    /// Handed unchanged to every builder's Build call.
    /// </summary>
    private float buildTolerance = -1;
    /// <summary>
    /// DistributeToLayers sets this to one past the highest last index of any builder, clamped at
    /// zero; it is -1 until then.
    /// </summary>
    public int LaneCount = -1;
    /// <summary>
    /// Written into each builder's ForcedCount at the start of Build.
    /// </summary>
    public int BaseIndex = -1;
    /// <summary>
    /// When false, Build runs the builders sequentially with the second pass off, and sequential
    /// passes skip Logger output.
    /// </summary>
    public bool ReportProgress = true;
    #endregion

    #region public
    public List<BaseStep> Operations;
    public List<SliceStepBase> Passes;
    #endregion

    #region private
    /// <summary>
    /// Build appends linked-copy and source builders to this list, so the list grows during a
    /// build.
    /// </summary>
    private List<ContourBuilder> builders = new List<ContourBuilder>();
    private List<FLinkedCopy> linkedCopies = new List<FLinkedCopy>();
    private List<ObjectListDisplay> sources = new List<ObjectListDisplay>();
    #endregion

    #region public static
    /// <summary>
    /// Shared across all instances and reset to zero by every constructor; each increment takes its
    /// own lock.
    /// </summary>
    public static int GenerationCounter = 0;
    public static int RevisionCounter = 0;
    public static object GenerationLock = new object();
    public static object RevisionLock = new object();
    public static void IncrementGeneration()
    {
        lock (GenerationLock)
        {
            GenerationCounter++;
        }
    }

    public static void IncrementRevision()
    {
        lock (RevisionLock)
        {
            RevisionCounter++;
        }
    }
    #endregion

    #region public
    /// <summary>
    /// Stopwatch.Start resumes without resetting, so repeated Build calls on one instance
    /// accumulate time; TotalWatch covers only the builder loop.
    /// </summary>
    public Stopwatch TotalWatch = new Stopwatch();
    public Stopwatch GroupingWatch = new Stopwatch();
    public Stopwatch OperationsWatch = new Stopwatch();
    public Stopwatch PassesWatch = new Stopwatch();
    #endregion

    #region private
    private List<LayerInfo> layerInfos;
    private LookupEntry[] lookup;
    #endregion

    #region public
    public List<Layer> Layers;
    #endregion

    #region public
    /// <summary>
    /// Polled between phases and passed into every loop and builder; the default never cancels, so
    /// replace it to make a build stoppable.
    /// </summary>
    public Func<bool> IsCancelled = delegate ()
    {
        return false;
    };
    #endregion

    #region public
    /// <summary>
    /// Resetting the static counters here affects every other instance too.
    /// </summary>
    public TrackBuilder(List<LayerInfo> samples, bool parallel)
    {
        LoadSamples(samples);

        useParallel = parallel;

        GenerationCounter = 0;
        RevisionCounter = 0;
    }

    public void LoadSamples(List<LayerInfo> samples)
    {
        // Replaces any earlier sample list with clones in the same order; BuildLookup relies on
        // that order when it takes the first start and the last end.
        layerInfos = new List<LayerInfo>();
        foreach (LayerInfo manifoldBoundaryCycle in samples)
        {
            layerInfos.Add(manifoldBoundaryCycle.Clone());
        }
    }
    #endregion

    #region public static

    /// <summary>
    /// Returns one new layer per input layer, with the same index, Z and thickness, holding only
    /// polygons whose Id equals objectId. Setting either primaryOnly or solidOnly further keeps
    /// only polygons for which IsNotHole is true.
    /// </summary>
    public static List<Layer> BuildLanes(Guid objectId, bool primaryOnly, bool solidOnly, List<Layer> layers)
    {
        List<Layer> result = new List<Layer>(layers.Count);
        for (int index = 0; index < layers.Count; index++)
        {
            EmptyStream layer = new EmptyStream(index, layers[index].ZMm, layers[index].TMm);
            layer.SetParts(layers[index].GetParts().Where(delegate (Polygon pathSegment)
            {
                Polygon polygon = pathSegment;
                return polygon.Id.Equals(objectId);
            }).ToList<Polygon>());
            if (primaryOnly)
            {
                layer.SetParts(layer.GetParts().Where(delegate (Polygon candidate)
                {
                    Polygon polygon = candidate;
                    return polygon.IsNotHole();
                }).ToList<Polygon>());
            }
            if (solidOnly)
            {
                layer.SetParts(layer.GetParts().Where(delegate (Polygon pathSegment)
                {
                    return pathSegment.IsNotHole();
                }).ToList<Polygon>());
            }
            result.Add(layer);
        }
        return result;
    }
    #endregion
    #region public
    public void AddItem(Guid id, Guid profileId, FoldableMesh mesh)
    {
        if (builders == null)
        {
            builders = new List<ContourBuilder>();
        }
        // The final false marks an ordinary item, unlike the unlocked-child builders in
        // AddItemsFrom, which pass true.
        builders.Add(new ContourBuilder(id, profileId, mesh, false));
    }
    /// <summary>
    /// Adds three groups of builders under the source's object id: its parts with the default
    /// profile, its full part set with the print profile marked reversed, and the first mesh of
    /// each unlocked child with that child's profile. First throws if an unlocked child has no
    /// meshes.
    /// </summary>
    public void AddItemsFrom(ProfileSource source)
    {
        if (builders == null)
        {
            builders = new List<ContourBuilder>();
        }
        foreach (FoldableMesh part in source.GetParts())
        {
            builders.Add(new ContourBuilder(source.GetObjectId(), source.GetDefaultProfileId(), part, false));
        }
        foreach (FoldableMesh mesh in source.GetAllParts(false))
        {
            ContourBuilder builder = new ContourBuilder(source.GetObjectId(), source.GetPrintProfileId(), mesh, false);
            builder.SetIsReversed(true);
            builders.Add(builder);
        }
        foreach (SceneObject child in source.GetUnlockedChildren())
        {
            builders.Add(new ContourBuilder(source.GetObjectId(), child.PrintProfileId, child.GetChildren().First<FoldableMesh>(), true));
        }
    }
    /// <summary>
    /// Copies are only recorded here; AddLinkedCopyBuilders makes their builders during Build.
    /// </summary>
    public void AddLinkedCopy(FLinkedCopy copy)
    {
        TrackBuilder @this = this;
        @this.linkedCopies.Add(copy);
    }
    public void AddSource(ObjectListDisplay source)
    {
        TrackBuilder @this = this;
        @this.sources.Add(source);
    }
    /// <summary>
    /// Clears only the builders; linked copies, sources, operations and passes stay registered.
    /// </summary>
    public void ClearItems()
    {
        TrackBuilder @this = this;
        @this.builders.Clear();
    }
    #endregion

    public void AddOperation(BaseStep step)
    {
        if (Operations == null)
        {
            Operations = new List<BaseStep>();
        }
        Operations.AddIfMissing(step);
    }

    #region public
    public void Build(float scale)
    {
        if (layerInfos == null)
        {
            LoadSamples(PrintSession.GetSlicer().Items());
        }
        if (layerInfos == null || layerInfos.Count == 0)
        {
            return;
        }
        // The lookup is rebuilt before the builder loop because every builder receives it along
        // with the samples.
        BuildLookup();
        foreach (ContourBuilder item in builders)
        {
            item.ForcedCount = BaseIndex;
        }
        IsBuilding = true;
        TotalWatch.Start();

        // Above twice the degree of parallelism, builders run in parallel with both pass flags
        // off; otherwise they run sequentially with both flags on. When useParallel is false, the
        // loop is sequential with only the second pass. When ReportProgress is false, it is
        // sequential with the second pass off. Example: with degree 8, 20 builders run in
        // parallel, while 10 run sequentially with both flags on.
        bool parallel = false;
        bool firstPass = true;
        bool secondPass = true;
        if (builders.Count > ParallelHelper.GetDegreeOfParallelism() * 2)
        {
            parallel = true;
            firstPass = false;
            secondPass = false;
        }
        if (!useParallel)
        {
            parallel = false;
            firstPass = false;
            secondPass = true;
        }
        if (!ReportProgress)
        {
            parallel = false;
            secondPass = false;
        }

        // parallel fills both leading positions, where the later loops pass useParallel and
        // ReportProgress.
        ParallelHelper.ParallelForCancellable(parallel, parallel, ResourceStrings.LocalizedString1652(), IsCancelled, 0, builders.Count, delegate (int index, System.Threading.Tasks.ParallelLoopState state)
        {
            builders[index].TrackSegments = UseFastPath;
            builders[index].ExportIndices = UseCoarsePath;
            builders[index].Build(firstPass, secondPass, scale, IsCancelled, index, builders.Count, buildTolerance, layerInfos, lookup);
            if (EnableOverlayPass)
            {
                builders[index].FinalizeLinks(IsCancelled, firstPass);
            }
            if (EnableMaskPass)
            {
                builders[index].LinkNeighbors(IsCancelled, firstPass);
            }
            builders[index].ClearCaches();
        });
        TotalWatch.Stop();

        // Linked copies are taken after the main loop, so ShiftedCopy works from builders that
        // have already run Build; source builders follow and fill their curves directly from layer
        // data.
        if (!IsCancelled())
        {
            AddLinkedCopyBuilders();
        }
        if (!IsCancelled())
        {
            AddSourceBuilders();
        }
        // With no builders there is nothing to group or distribute, so Build returns before
        // operations and passes.
        if (builders == null || builders.Count == 0)
        {
            return;
        }
        // Grouping and distribution are skipped together on cancellation; the later phases check
        // IsCancelled again, so they do not touch Layers then.
        if (!IsCancelled())
        {
            GroupingWatch.Start();
            GroupOverlapping();
            DistributeToLayers();
            GroupingWatch.Stop();
        }
        OperationsWatch.Start();
        // The label gains one suffix per compensated offset step that reports compensation, so two
        // such steps append it twice.
        string operationsLabel = ResourceStrings.ResourceString313701690();
        if (Operations != null)
        {
            foreach (BaseStep item in Operations)
            {
                if (item is CompensatedOffset && ((CompensatedOffset)item).HasCompensation())
                {
                    operationsLabel = operationsLabel + StringPool.GetString(313761022) + ResourceStrings.ResourceText307();
                }
            }
        }
        if (!IsCancelled())
        {
            if (Operations != null)
            {
                // Layers run in parallel, but within a layer every operation is applied in list
                // order.
                ParallelHelper.ParallelForCancellable(useParallel, ReportProgress, operationsLabel, IsCancelled, 0, Layers.Count, delegate (int index, System.Threading.Tasks.ParallelLoopState state)
                {
                    foreach (BaseStep item2 in Operations)
                    {
                        item2.ApplyFlip(Layers[index]);
                    }
                });
            }
        }
        OperationsWatch.Stop();

        PassesWatch.Start();
        if (!IsCancelled() && Passes != null)
        {
            foreach (SliceStepBase pass in Passes)
            {
                // OnComplete receives the whole layer list before this pass adds any segments.
                pass.OnComplete(Layers);
                // Only an enabled, unselected pass runs in parallel; every other pass, disabled
                // ones included, runs the sequential loop below.
                if (pass.IsEnabled() && !pass.IsSelected)
                {
                    ParallelHelper.ParallelForCancellable(useParallel, ReportProgress, pass.GetLabel(), IsCancelled, 0, Layers.Count, delegate (int index, System.Threading.Tasks.ParallelLoopState state)
                    {
                        pass.AppendSegments(Layers[index].GetParts(), index, Layers);
                    });
                    continue;
                }
                for (int i = 0; i < Layers.Count; i++)
                {
                    // A selected pass walks the layers top-down: with 3 layers, i = 0, 1, 2 maps
                    // to 2, 1, 0. Progress is logged with i, so it counts up either way.
                    int num = i;
                    if (pass.IsSelected)
                    {
                        num = Layers.Count - i - 1;
                    }
                    pass.AppendSegments(Layers[num].GetParts(), num, Layers);
                    if (ReportProgress)
                    {
                        Logger.Write(i, Layers.Count, pass.GetLabel());
                    }
                }
            }
        }
        PassesWatch.Stop();
        // Cleanup runs even after cancellation and returns quietly when Layers is null.
        CleanupLayers();
        IsBuilding = false;
    }
    #endregion

    #region private
    /// <summary>
    /// Builds a table indexed by position times 1000, truncated. Each slot holds the sample whose
    /// center falls there, or -1, plus the nearest sample index strictly before and strictly after
    /// that slot.
    /// </summary>
    private void BuildLookup()
    {
        float num = layerInfos[0].GetStart();
        float num2 = layerInfos.Last().GetEnd();
        float maxThickness = layerInfos.Max((LayerInfo layerInfo) =>
        {
            LayerInfo info = layerInfo;
            var e1 = info.Thickness;
            return e1;
        });
        // The size covers the larger of the end and the span, plus the thickest sample. Example:
        // start 0, end 0.4 and max thickness 0.2 give 600, so there are 601 slots.
        float range = (Math.Max(num2, num2 - num) + maxThickness) * 1000f;
        lookup = new LookupEntry[(int)range + 1];
        // Every slot starts at -1 because 0 is a valid sample index.
        for (int i = 0; i < lookup.Length; i++)
        {
            lookup[i].Index = -1;
        }

        for (int i = 0; i < layerInfos.Count; i++)
        {
            // The cast truncates toward zero; if two samples land in the same slot, the later
            // index stays.
            int num3 = (int)(layerInfos[i].Center * 1000f);
            lookup[num3].Index = i;
        }
        // Previous is written before the slot's own index is read, so it never names the slot's
        // own sample. Example: centers at slots 100 and 300 give Previous -1 up to slot 100, 0
        // from 101 to 300, and 1 after that.
        int num4 = -1;
        for (int i = 0; i < lookup.Length; i++)
        {
            lookup[i].Previous = num4;
            if (lookup[i].Index != -1)
            {
                num4 = lookup[i].Index;
            }
        }
        num4 = -1;
        // This mirror scan fills Next: with the same centers, slots 0 to 99 get 0, slots 100 to
        // 299 get 1, and slot 300 onward gets -1.
        for (int num5 = lookup.Length - 1; num5 > -1; num5--)
        {
            lookup[num5].Next = num4;
            if (lookup[num5].Index != -1)
            {
                num4 = lookup[num5].Index;
            }
        }
    }

    private void AddLinkedCopyBuilders()
    {
        if (linkedCopies.Count == 0)
        {
            return;
        }
        if (!IsBuilding)
        {
            return;
        }
        Logger.Write(0, linkedCopies.Count, ResourceStrings.ResourceString313703134() + StringPool.GetString(313760837) + ResourceStrings.ResourceText038());

        int num = 0;
        // New builders are collected separately and appended after the loop, because adding to
        // builders while Where enumerates it would throw; this also means no copy is made of
        // another copy in the same call.
        List<ContourBuilder> list = new List<ContourBuilder>();
        foreach (FLinkedCopy linkedCopy in linkedCopies)
        {
            // Every builder with the original's Id is copied, so an object with several builders
            // yields several shifted ones.
            foreach (ContourBuilder item in builders.Where(delegate (ContourBuilder builder)
            {
                ContourBuilder candidate = builder;
                return candidate.Id == linkedCopy.GetOriginalId();
            }))
            {
                Vector2d offset = CoreExtensions.ToDouble(linkedCopy.GetRelativeOffset().Xy());
                // A zero XY offset would only duplicate the original, so it is skipped; Xy drops
                // the Z part of the offset.
                if (!offset.Equals(Vector2d.Zero))
                {
                    ContourBuilder item2 = item.ShiftedCopy(linkedCopy.Id, offset);
                    list.Add(item2);
                }
            }
            num++;
            Logger.Write(num, linkedCopies.Count, ResourceStrings.ResourceString313703134() + StringPool.GetString(313760837) + ResourceStrings.ResourceText038());
        }
        if (list.Count > 0)
        {
            builders.AddRange(list);
        }
    }

    private void AddSourceBuilders()
    {
        if (sources.Count == 0)
        {
            return;
        }
        if (!IsBuilding)
        {
            return;
        }
        Logger.Write(0, sources.Count, ResourceStrings.ResourceString313703134() + StringPool.GetString(313760837) + ResourceStrings.LocalizedString175());

        int num = 0;
        List<ContourBuilder> list = new List<ContourBuilder>();
        foreach (ObjectListDisplay item in sources)
        {
            // The cast throws unless the first child is a GeometryLayer2. Its layer keys are taken
            // in the dictionary's enumeration order.
            GeometryLayer2 geometry = (GeometryLayer2)item.GetChildren().First<FoldableMesh>();
            List<float> list2 = geometry.GetLayers().Keys.ToList();
            ContourBuilder builder = new ContourBuilder(item.Id, item.PrintProfileId, geometry, false);
            // Layers can still be null here because DistributeToLayers runs later in Build.
            if (Layers == null)
            {
                Layers = new List<Layer>();
            }
            if (list2.Count > Layers.Count)
            {
                int num2 = 0;
                // Pads with placeholder layers whose Z and thickness are -1 until there is one
                // layer per key; the negative thickness marks them for filling below.
                while (Layers.Count < list2.Count)
                {
                    EmptyStream emptyLayer = new EmptyStream(num2, -1f, -1f);
                    emptyLayer.SetParts(new List<Polygon>());
                    Layers.Add(emptyLayer);
                    num2++;
                }
            }
            // Curves are reallocated only when missing or too short, and the index range is then
            // set to cover every key.
            if (builder.GetCurves() == null || builder.GetCurves().Length < list2.Count)
            {
                builder.SetCurves(new List<Polygon>[list2.Count]);
                for (int i = 0; i < list2.Count; i++)
                {
                    builder.GetCurves()[i] = new List<Polygon>();
                }
                builder.SetMinCount(list2.Count);
                builder.SetFirstIndex(0);
                builder.SetLastIndex(list2.Count - 1);
            }
            int num3 = 0;
            int num4 = 0;
            // Thickness is the spacing of the first two keys, or else the profile's layer
            // thickness. Example: keys 0.2, 0.4, 0.6 give 0.2.
            float num5 = PrintSession.GetCurrentPrintProfile().GetLayerThicknessMm();
            if (list2.Count > 1)
            {
                num5 = list2[1] - list2[0];
            }
            foreach (float num6 in list2)
            {
                // Only placeholder layers take their Z and thickness from the key; layers that
                // already have a thickness keep it.
                if (Layers[num3].TMm < 0f)
                {
                    Layers[num3].ZMm = num6;
                    Layers[num3].TMm = num5;
                }
                foreach (Vector2[] item2 in geometry.GetLayers()[num6])
                {
                    List<Vector2d> list3 = new List<Vector2d>(item2.Length);
                    for (int i = 0; i < item2.Length; i++)
                    {
                        // Each 2D point is lifted to the key's height, transformed to world space,
                        // then projected back to XY.
                        list3.Add(CoreExtensions.ToDouble(geometry.TransformToWorld(new Vector32(item2[i], num6)).Xy()));
                    }
                    // Fewer than three points cannot enclose an area, so such contours are
                    // dropped.
                    if (list3.Count <= 2)
                    {
                        continue;
                    }
                    // num3 is the key's position, used both as the polygon's layer index and as
                    // the curve slot.
                    Polygon item3 = new Polygon(list3, num6, 0, false, num3, false, item.Id, builder.GetKey(), num5);
                    builder.GetCurves()[num3].Add(item3);
                    num4++;
                }
                num3++;
            }
            // A source contributes a builder only if at least one contour survived; its bounds
            // come from the source's box so that grouping can test overlap.
            if (num4 > 0)
            {
                builder.SetBounds(new BoundingBox3(item.GetBoundingBox().GetMin(), item.GetBoundingBox().GetMax()));
                list.Add(builder);
            }
            num++;
            Logger.Write(num, sources.Count, ResourceStrings.ResourceString313703134() + StringPool.GetString(313760837) + ResourceStrings.LocalizedString175());
        }
        if (list.Count > 0)
        {
            builders.AddRange(list);
        }
    }

    /// <summary>
    /// Splits builders into connected groups by breadth-first search; two builders are connected
    /// when their bounds intersect, directly or through a chain. Each builder in the nth group
    /// found gets curve level n, counting from 0. Example: A touches B, B touches C and D is apart,
    /// so A, B and C get 0 and D gets 1.
    /// </summary>
    private void GroupOverlapping()
    {
        Dictionary<int, List<ContourBuilder>> dictionary = new Dictionary<int, List<ContourBuilder>>();
        // array marks builders already in a group; queued keeps a waiting builder from being
        // enqueued twice.
        bool[] array = new bool[builders.Count];
        bool[] queued = new bool[builders.Count];
        int i = 0;
        while (i < builders.Count)
        {
            int num = -1;
            // Each group is seeded with the lowest-index builder not yet grouped.
            for (int j = 0; j < builders.Count; j++)
            {
                if (!array[j])
                {
                    num = j;
                    break;
                }
            }
            if (num == -1)
            {
                break;
            }
            Queue<int> queue = new Queue<int>();
            List<ContourBuilder> list = new List<ContourBuilder>();
            queue.Enqueue(num);
            while (queue.Count > 0)
            {
                int num2 = queue.Dequeue();
                array[num2] = true;
                // i counts grouped builders, so the outer loop ends once every builder belongs to
                // a group.
                i++;
                list.Add(builders[num2]);
                for (int k = 0; k < builders.Count; k++)
                {
                    if (!array[k] && !queued[k] && builders[k].GetBounds().Intersects(builders[num2].GetBounds()))
                    {
                        queue.Enqueue(k);
                        queued[k] = true;
                    }
                }
            }
            dictionary.Add(dictionary.Count, list);
            foreach (ContourBuilder item in list)
            {
                item.SetCurveLevel(dictionary.Count - 1);
            }
        }
    }

    private void DistributeToLayers()
    {
        // Max throws on an empty list; Build returns before reaching this when there are no
        // builders.
        int maxGroupId = builders.Max((ContourBuilder candidate) =>
        {
            ContourBuilder builder = candidate;
            var result = builder.GetLastIndex();
            return result;
        });

        // Example: a highest last index of 49 gives 50 lanes.
        this.LaneCount = maxGroupId + 1;

        if (LaneCount < 0)
        {
            LaneCount = 0;
        }
        Layers = new List<Layer>();
        for (int i = 0; i < LaneCount; i++)
        {
            // Lanes beyond the sample list get no layer, so Layers can be shorter than LaneCount.
            if (layerInfos.Count - 1 < i)
            {
                continue;
            }
            EmptyStream emptyLayer = new EmptyStream(i, layerInfos[i].Center, layerInfos[i].Thickness);
            emptyLayer.SetParts(new List<Polygon>());
            Layers.Add(emptyLayer);
        }
        foreach (ContourBuilder item in builders)
        {
            // OffsetLevel maps each slot j to a layer index, which must be below Layers.Count;
            // slots mapped negative are skipped.
            for (int j = 0; j < item.GetMinCount(); j++)
            {
                int num2 = item.OffsetLevel(j);
                if (num2 < 0)
                {
                    continue;
                }
                foreach (Polygon item2 in item.GetCurves()[j])
                {
                    Layers[num2].GetParts().Add(item2);
                }
                // Curves are moved, not shared: each slot is emptied, and the builder's whole
                // curve array is released afterwards.
                item.GetCurves()[j].Clear();
            }
            item.SetCurves(null);
        }
    }

    private void CleanupLayers()
    {
        if (Layers == null)
        {
            return;
        }
        // Removals are collected first because removing while enumerating would throw; the list is
        // cleared before the next layer.
        List<Polygon> list = new List<Polygon>();
        foreach (Layer item in Layers)
        {
            if (item.GetParts() == null)
            {
                item.SetParts(new List<Polygon>());
            }
            foreach (Polygon pathSegment in item.GetParts())
            {
                if (pathSegment.Vertices == null || pathSegment.Vertices.Count == 0)
                {
                    list.Add(pathSegment);
                }
            }
            foreach (Polygon item2 in list)
            {
                item.GetParts().Remove(item2);
            }
            list.Clear();
            // OrderBy is stable, so polygons with equal Id keep their relative order.
            item.SetParts(item.GetParts().OrderBy((Polygon pathSegment) =>
            {
                Polygon segment = pathSegment;
                return segment.Id;
            }).ToList<Polygon>());
        }
    }
    #endregion

    #region public
    /// <summary>
    /// Returns one entry per layer, in layer order, each being what GetParts returns; returns null
    /// before Layers exists.
    /// </summary>
    public List<Polygon>[] GetLaneSegments()
    {
        if (Layers == null)
        {
            return null;
        }
        List<Polygon>[] array = new List<Polygon>[Layers.Count];
        for (int i = 0; i < Layers.Count; i++)
        {
            array[i] = Layers[i].GetParts();
        }
        return array;
    }
    #endregion
}
