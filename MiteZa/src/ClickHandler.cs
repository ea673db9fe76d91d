/*
 * Routes a pick from the 3D view to whatever owns the picked id, either one click through
 * HandleClick or a set of ids through HandleSelection. Most results are not applied here but
 * published as messages on the MessageBus singleton or executed as actions on the active document.
 * The behaviour depends on shared PrintSession state: whether a custom tool is active and which
 * supports mode is on, hidden or visible. GetObjectByCode is the shared lookup. It shows the
 * object that owns an id, and in either supports mode it first has UnSelectFStlsWithOutType hide
 * stale objects of other types. Most click paths that reach the end publish ToggleOptions, and
 * early returns skip it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.fobject;
using MiteZa.objects;

internal sealed class ClickHandler : DocumentBase
{
    /// <summary>
    /// Tag, description, tool name and tool description all come from the same pooled string, and
    /// the object is marked as not draggable.
    /// </summary>
    public ClickHandler()
        : base(StringPool.GetString(313594465))
    {
        SetTag(StringPool.GetString(313594437));
        SetDescription(StringPool.GetString(313594437));
        SetCategory(ResourceStrings.ResourceString313708146());
        SetDraggable(false);
    }

    public override string GetToolName()
    {
        return StringPool.GetString(313594437);
    }

    public override string GetToolDescription()
    {
        return StringPool.GetString(313594437);
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
    }

    /// <summary>
    /// Resolves one click on pickId. location is the ray used for ray–triangle hits and for its
    /// origin's X and Y. clickTicks must be in DateTime ticks, because it is subtracted from
    /// DateTime.Now.Ticks.
    /// </summary>
    public void HandleClick(uint pickId, EntrySource source, ValueRange location, int mouseX, int mouseY, int modifiers, long clickTicks)
    {
        // A left click with neither supports mode on drops the current selection before the pick
        // is resolved. This is skipped while a custom tool runs whose active command is not
        // cached.
        if (!PrintSession.GetIsSupportsHidden())
        {
            if (!PrintSession.GetIsSupportsVisible() && source == EntrySource.Left)
            {
                if (!PrintSession.IsCustomToolActive() || PrintSession.ActiveCommand.GetIsCached())
                {
                    ToolbarCommands.DeselectAll.ClearSelection(false);
                }
            }
        }

        // Panels are tried first. A panel hit adds an ItemAddAction to the active document and
        // then falls through to the closing ToggleOptions publish.
        PickablePanel panel = AppBootstrap.GetMainForm().Scene.Panels.FindById(pickId);
        if (panel != null)
        {
            PrintSession.ActiveDocument.Execute(new ItemAddAction(panel), false);
        }
        else if (PrintSession.IsCustomToolActive())
        {
            // With a custom tool active, the tool is told of every click through PlacedItem before
            // the model lookup, even when nothing is hit.
            MessageBus.GetInstance().Publish(new PlacedItem(mouseX, mouseY, modifiers, location));

            // Only models whose mode is None, Copy, Instance or Linked are considered, and the
            // first that owns the id as a layer or as an id wins.
            StlModel objclicked = PrintSession.Models
                .Where(x => x.GetMode() == ObjectKind.None || x.GetMode() == ObjectKind.Copy ||
                            x.GetMode() == ObjectKind.Instance || x.GetMode() == ObjectKind.Linked)
                .FirstOrDefault(x => x.ContainsLayer(pickId) || x.ContainsId(pickId));

            if (objclicked != null)
            {
                // Copy, Instance and Linked models are handed over whole in TileRecord2. Only
                // None-mode models are split further by how the id matched.
                if (objclicked.GetMode() == ObjectKind.Copy || objclicked.GetMode() == ObjectKind.Instance ||
                    objclicked.GetMode() == ObjectKind.Linked)
                {
                    MessageBus.GetInstance().Publish(new TileRecord2(mouseX, mouseY, modifiers, objclicked, pickId, location));
                }
                else if (objclicked.ContainsLayer(pickId))
                {
                    // Pending bus messages are cleared before the support segment data is
                    // published.
                    MessageBus.GetInstance().GetPendingCount();
                    MessageBus.GetInstance().ClearPending();

                    // If the triangle is missing or the ray misses it, the method returns at once,
                    // so neither this message nor ToggleOptions is published.
                    Triangle2 triangle = objclicked.FindSupportTriangle(pickId, true);
                    if (triangle == null) return;

                    Vector32? hit = Intersections.RayTriangleIntersection(triangle, location);
                    if (!hit.HasValue) return;

                    Vector32 mouseoff = hit.Value;
                    Vector32 normal = triangle.GetNormal();
                    MessageBus.GetInstance().Publish(new SupportSegmentData(mouseX, mouseY, modifiers, objclicked, mouseoff, normal,
                        triangle, triangle.GetIndex(), location));
                }
                else if (objclicked.ContainsId(pickId))
                {
                    // An id matched by ContainsId is resolved to the first child that owns it as a
                    // layer. A StructureModel child is picked through TryPick, which gets location
                    // by ref. Any other child is treated as a mesh face.
                    SceneObject clickedChild = objclicked.GetChildren2()
                        .Where(x => x.ContainsLayer(pickId)).FirstOrDefault();
                    StructureModel structure = clickedChild as StructureModel;
                    if (structure != null)
                    {
                        Guid tag;
                        Vector32 pickNormal;
                        Vector32? point = structure.TryPick(ref location, pickId, out tag, out pickNormal);
                        if (point.HasValue)
                        {
                            MessageBus.GetInstance().Publish(new LinkedEditRequest(objclicked, structure, pickId, point.Value, pickNormal, tag));
                        }
                    }
                    else
                    {
                        FoldableMesh mesh = objclicked.FindPartById(pickId);
                        if (mesh != null)
                        {
                            // A negative index publishes nothing.
                            int faceIndex = mesh.ToLocalIndex(pickId);
                            if (faceIndex > -1)
                            {
                                Triangle2 face = mesh.BuildFace(faceIndex, objclicked.Id);
                                Vector32? facePoint = Intersections.RayTriangleIntersection(face, location);
                                if (facePoint.HasValue)
                                {
                                    MessageBus.GetInstance().Publish(new GroupChangedEventArgs(objclicked, clickedChild, mesh,
                                        facePoint.Value, face.GetNormal(), faceIndex));
                                }
                            }
                        }
                    }
                }
                else
                {
                    DebugDraw.LogDebugOutput(StringPool.GetString(313594414));
                }
            }
            else if (PrintSession.Models.Count(x => x.HasSupportForId(pickId)) > 0)
            {
                // A model is found here only after it was already known that some model owns the
                // id as support. Without a support model nothing further happens.
                objclicked = PrintSession.Models.FirstOrDefault(x => x.HasSupportForId(pickId));
                if (objclicked == null || objclicked.supportModel == null)
                {
                    return;
                }

                if (PrintSession.IsActiveTool(typeof(RequestHandler)))
                {
                    SupportPoint selectPoint = objclicked.supportModel.GetSupportPoints()
                        .Where(x => x.HasFlag(pickId)).FirstOrDefault();
                    if (selectPoint != null)
                    {
                        PrintSession.ActiveDocument.Execute(new ModelTreeNode(objclicked, selectPoint), false);
                    }
                }
                else if (PrintSession.IsActiveTool(typeof(SelectItemsCommand)))
                {
                    // Each segment hit by the id flips its selection, except that a selected
                    // segment is deselected only in supports-visible mode. changed counts every
                    // hit segment, even one left selected, so any hit publishes
                    // ObjectsChangedMessage.
                    int changed = 0;
                    foreach (Part2 segment in objclicked.supportModel.GetChildren())
                    {
                        if (segment.HitTest(pickId))
                        {
                            if (segment.IsSelected())
                            {
                                if (PrintSession.GetIsSupportsVisible())
                                {
                                    segment.SetSelected(false);
                                }
                            }
                            else
                            {
                                segment.SetSelected(true);
                            }

                            changed++;
                        }
                    }

                    if (changed > 0)
                    {
                        MessageBus.GetInstance().Publish(new ObjectsChangedMessage());
                    }
                }
            }
            else if (AppBootstrap.GetMainForm().Scene.HelperTips.Count > 0)
            {
                HelperTip pnl = null;
                // The loop does not stop at a match, so if several tips carry the flag the last
                // one wins. All tips are deactivated first, leaving exactly that one active.
                foreach (HelperTip tmpl in AppBootstrap.GetMainForm().Scene.HelperTips)
                {
                    if (((IPickable)tmpl).HasFlag(pickId))
                        pnl = tmpl;
                }

                if (pnl != null)
                {
                    AppBootstrap.GetMainForm().Scene.HelperTips.ForEach(tmp => tmp.SetActive(false));
                    pnl.SetActive(true);
                    PrintSession.History.RecalculateCenter();
                }
            }
            else if (AppBootstrap.GetMainForm().Scene.Measurements.GetItemCount() > 0)
            {
                // This branch is reached only when the scene has no helper tips at all, not merely
                // when none matched.
                Triangle2 lin = AppBootstrap.GetMainForm().Scene.Measurements.ResolveItem(pickId, null);
                if (lin != null)
                {
                    MessageBus.GetInstance().Publish(new SlotAssignment(lin, mouseX, mouseY, modifiers));
                }
            }
        }
        else
        {
            // Without a custom tool, the shared lookup both finds the object and shows it for this
            // id. Passing true also searches model children.
            Part fstl = GetObjectByCode(pickId, true);
            if (fstl != null)
            {
                if (source == EntrySource.Right)
                {
                    if (fstl is StlModel)
                        ToolbarCommands.DeselectAll.ClearSelection(false);
                    // The lookup runs again after the selection tool is released. In the visible
                    // mode it runs only when that deselected the object, since a second call would
                    // hide an object that is still selected.
                    if (!PrintSession.GetIsSupportsVisible() || !fstl.GetIsStale())
                        fstl = GetObjectByCode(pickId, true);
                }

                PrintSession.History.RecalculateCenter();
                // Only plain StlModels take this path. The four display types listed fall on to
                // the SceneObject test.
                if ((fstl is StlModel) && (!(fstl is ObjectListDisplay)) && (!(fstl is NamedObjectDisplay)) &&
                    (!(fstl is SvgFileDisplay)) && (!(fstl is LayerPreviewObject)))
                {
                    if (PrintSession.GetAppSettings().ContextMenuEnabled && source == EntrySource.Right)
                    {
                        DateTime tt = DateTime.Now;
                        // A tick is 100 ns, so the millisecond setting is multiplied by 10,000.
                        // With 300 ms, the right click counts as quick if fewer than 3,000,000
                        // ticks have passed since clickTicks.
                        if ((tt.Ticks - clickTicks) < PrintSession.GetAppSettings().ContextMenuRightClickSpeedMs*10000)
                        {
                            AppBootstrap.GetMainForm().SetScrollPosition(mouseX, mouseY);
                        }
                    }

                    if (source == EntrySource.Left && AppBootstrap.GetMainForm().HasNoActiveTool())
                    {
                        ToolbarCommands.PartInfo.RaiseChanged(new EventArgs());
                    }

                    StlModel cl = (StlModel) fstl;

                    // The support triangle under the id and the ray hit on it give the point and
                    // normal for SupportSegmentData. If either is missing, the method returns
                    // without ToggleOptions.
                    Triangle2 data = cl.FindSupportTriangle(pickId, true);
                    if (data == null)
                    {
                        return;
                    }

                    Vector32? tmpoff = Intersections.RayTriangleIntersection(data, location);
                    if (tmpoff == null) return;
                    Vector32 mouseoff = tmpoff.Value;

                    Vector32 normal = data.GetNormal();
                    MessageBus.GetInstance().Publish(new SupportSegmentData(mouseX, mouseY, modifiers, cl, mouseoff, normal, data,
                        data.GetIndex(),
                        location));
                }
                else if (fstl is SceneObject)
                {
                    if (PrintSession.GetAppSettings().ContextMenuEnabled && source == EntrySource.Right)
                    {
                        DateTime tt = DateTime.Now;
                        // This is the same quick right-click test as above, here moving the zoom
                        // offset.
                        if ((tt.Ticks - clickTicks) < PrintSession.GetAppSettings().ContextMenuRightClickSpeedMs*10000)
                        {
                            AppBootstrap.GetMainForm().SetZoomOffset(mouseX, mouseY);
                        }
                    }

                    if (source == EntrySource.Left && AppBootstrap.GetMainForm().HasNoActiveTool())
                    {
                        ToolbarCommands.SupportEdit.RaiseChanged(new EventArgs());
                    }
                }
            }
            else
            {
                // An id owned by no part may belong to a marker. The first PrintJob that accepts
                // the id as a valid layer takes it as its layer index.
                PrintJob clickedMarker = PrintSession.Markers
                    .FirstOrDefault(x => x.IsLayerValid(pickId));
                if (clickedMarker != null)
                {
                    clickedMarker.SetLayerIndex(pickId);

                    if (PrintSession.GetAppSettings().ContextMenuEnabled && source == EntrySource.Right)
                    {
                        DateTime tt = DateTime.Now;
                        if ((tt.Ticks - clickTicks) < PrintSession.GetAppSettings().ContextMenuRightClickSpeedMs*10000)
                        {
                            AppBootstrap.GetMainForm().SetCursorPosition(mouseX, mouseY);
                        }
                    }

                    if (source == EntrySource.Left && PrintSession.SupportMode == ViewMode2.Edit)
                    {
                        // In Edit support mode a left click sets the marker layer size from only
                        // the X and Y of the ray origin.
                        clickedMarker.SetLayerSize(pickId, location.origin.Xy());
                    }
                }
                else
                {
                    // A click on empty space ends here without ToggleOptions. A right click
                    // repeats the last command when the setting allows. A left click outside both
                    // supports modes clears the selection, passing true.
                    if ((source == EntrySource.Right) && (PrintSession.GetAppSettings().RightClickLastCommand))
                    {
                        ToolbarCommands.RaiseCommandChanged();
                        return;
                    }

                    if ((source == EntrySource.Left) && ((!PrintSession.GetIsSupportsHidden()) && (!PrintSession.GetIsSupportsVisible())))
                    {
                        ToolbarCommands.DeselectAll.ClearSelection(true);
                    }

                    return;
                }
            }
        }

        // This is reached by panel hits, by custom-tool paths that did not return early, and by
        // every found part or marker.
        MessageBus.GetInstance().Publish(new ToggleOptions(true, true, false, true, false, true));
    }

    /// <summary>
    /// Applies a pick of several ids at once, and addrs as a HashSet holds each id once. Outside
    /// both supports modes the selection is cleared first.
    /// </summary>
    public void HandleSelection(HashSet<uint> addrs, ValueRange dtPos)
    {
        if ((!PrintSession.GetIsSupportsHidden()) && (!PrintSession.GetIsSupportsVisible()))
        {
            ToolbarCommands.DeselectAll.ClearSelection(false);
        }

        if (PrintSession.IsCustomToolActive())
        {
            MessageBus.GetInstance().Publish(new FacesCollectedEvent(addrs, dtPos));
        }
        else if (PrintSession.GetIsSupportsHidden())
        {
            // In supports-hidden mode, visible children of visible None-mode models are shown for
            // each id. Each touched child is gathered through AddIfMissing into one ShapeGroup
            // message.
            List<SceneObject> updateLines = new List<SceneObject>();
            foreach (uint u in addrs)
            {
                foreach (StlModel tt in PrintSession.Models.Where(x => x.IsVisible).Where(x => x.GetMode() == ObjectKind.None))
                {
                    foreach (SceneObject tl in tt.GetChildren2().Where(x => x.IsVisible))
                    {
                        if (tl.ContainsLayer(u))
                        {
                            tl.ShowForLayer(u);
                            CoreExtensions.AddIfMissing(updateLines, tl);
                        }
                    }
                }
            }

            MessageBus.GetInstance().Publish(new ShapeGroup(updateLines));
        }
        else
        {
            // Every other case passes each id to GetObjectByCode without draw. Model children are
            // then not searched, and the returned objects are ignored.
            foreach (uint u in addrs) GetObjectByCode(u, false);
        }

        PrintSession.History.RecalculateCenter();
    }

    /// <summary>
    /// Hides with HideForLayer(0) every stale model and stale model child whose runtime type
    /// differs from objectType. IsEquivalentTo compares exact types, so a subclass of objectType is
    /// hidden too. Linked copies are not scanned.
    /// </summary>
    private void UnSelectFStlsWithOutType(Type objectType)
    {
        foreach (StlModel n in PrintSession.Models)
        {
            if (n.GetIsStale())
            {
                if (!n.GetType().IsEquivalentTo(objectType)) n.HideForLayer(0);
            }

            foreach (SceneObject mnv in n.GetChildren2())
            {
                if (mnv.GetIsStale())
                {
                    if (!mnv.GetType().IsEquivalentTo(objectType))
                        mnv.HideForLayer(0);
                }
            }
        }
    }

    /// <summary>
    /// Finds the first object that owns gggLinkLine as a layer and shows it for that id. Linked
    /// copies are searched first, then each model, followed by that model's children when draw is
    /// true.
    /// </summary>
    private Part GetObjectByCode(UInt32 gggLinkLine, bool draw = false)
    {
        foreach (FLinkedCopy tf in PrintSession.LinkedCopies)
        {
            if (tf.ContainsLayer(gggLinkLine))
            {
                // In supports-visible mode a click on an already selected object acts as a toggle.
                // The object is hidden and the search goes on, so a later owner of the same id can
                // still be returned.
                if (PrintSession.GetIsSupportsVisible() && tf.IsSelected(gggLinkLine))
                {
                    tf.HideForLayer(0);
                    PrintSession.History.RecalculateCenter();
                    continue;
                }
                
                // When either supports mode is on, stale objects of other types are hidden first,
                // so shown objects stay of one type.
                if (PrintSession.GetIsSupportsHidden() || PrintSession.GetIsSupportsVisible())
                {
                    UnSelectFStlsWithOutType(tf.GetType());
                }
                
                tf.ShowForLayer(gggLinkLine);
                return tf;
            }
        }

        foreach (StlModel fs in PrintSession.Models)
        {
            if (fs.ContainsLayer(gggLinkLine))
            {
                // Models and children queue SelectionChangedMessage through EnqueueUnique before
                // either outcome, and linked copies do not.
                MessageBus.GetInstance().EnqueueUnique(new SelectionChangedMessage());
                if (PrintSession.GetIsSupportsVisible() && fs.IsAnySelected(gggLinkLine))
                {
                    fs.HideForLayer(0);
                    PrintSession.History.RecalculateCenter();
                    // This continue also skips the children of this model.
                    continue;
                }

                if (PrintSession.GetIsSupportsHidden() || PrintSession.GetIsSupportsVisible())
                {
                    UnSelectFStlsWithOutType(fs.GetType());
                }

                fs.ShowForLayer(gggLinkLine);
                return fs;
            }

            if (!draw) continue;
            foreach (SceneObject mnv in fs.GetChildren2())
            {
                if (mnv.ContainsLayer(gggLinkLine))
                {
                    MessageBus.GetInstance().EnqueueUnique(new SelectionChangedMessage());
                    if (PrintSession.GetIsSupportsVisible() && mnv.IsAnySelected(gggLinkLine))
                    {
                        // Unlike models and linked copies, a child is hidden for the picked id
                        // rather than for layer 0.
                        mnv.HideForLayer(gggLinkLine);
                        PrintSession.History.RecalculateCenter();
                        continue;
                    }

                    if (PrintSession.GetIsSupportsHidden() || PrintSession.GetIsSupportsVisible())
                    {
                        UnSelectFStlsWithOutType(mnv.GetType());
                    }

                    mnv.ShowForLayer(gggLinkLine);
                    return mnv;
                }
            }
        }

        // Returns null when no object owns the id or when every owner was toggled off.
        return null;
    }
}
