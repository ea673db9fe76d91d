/*
 * Lets the user pick single layer outlines of a sliced model and keeps them in SelectedItems.
 * While active, the tool listens on the message bus, and each TileRecord2 message toggles the
 * outline under that tag by recording a document action that adds or removes a ChildItem. OnShown
 * draws every selected outline as a wireframe in the selection color, and OnUnloaded hands their
 * renderers to GlHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class SelectionTool : ActionCommandBase
{
    public List<ChildItem> Items;
    public List<ChildItem> SelectedItems;
    public SelectionTool(Action toolchanged, Action showModelMenu)
           : base(ResourceStrings.ResourceString313706928(), true, true, true)
    {
        SetOnExit(toolchanged);
        SetOnEnter(showModelMenu);

        SelectedItems = new List<ChildItem>();
    }

    public override void HandleLoadMessage(SupportSegmentData unused)
    {
        base.HandleLoadMessage(unused);
    }

    private void ToggleLinecode3D(TileRecord2 a)
    {
        // Only a model whose single child is a GeometryLayer2 can be picked; anything else is
        // ignored.
        if (a.Model.GetChildren().Count != 1)
            return;

        if (!(a.Model.GetChildren().First() is GeometryLayer2))
            return;

        GeometryLayer2 layer = (GeometryLayer2)a.Model.GetChildren().First();

        float height;
        Vector2[] linemesh = layer.FindLayerAt(a.Tag, out height);
        if (linemesh == null)
            return;
        // Arrays compare by reference, so an outline counts as selected only if FindLayerAt
        // returned the same array before; a second hit removes the item instead of adding a
        // duplicate.
        if (SelectedItems.Where(item => item.Points == linemesh).Count() > 0)
        {
            ChildItem tmp = SelectedItems.First(u => u.Points == linemesh);
            PrintSession.ActiveDocument.RecordAction(new ItemRemovalAction(tmp, SelectedItems), false);
            return;
        }
        var fanimcom = new ChildItem()
        {
            Level = height,
            Points = linemesh,
            Owner = a.Model,
            Material = new WireframeRenderer("Information")
        };
        // The edge mesh is built once, using the layer's displayed transform and the selection
        // color converted to HSV.
        fanimcom.Material.BuildEdgeMesh(fanimcom, layer.GetDisplayedTransform(false), SkiaHelpers.ToHsv(PrintSession.GetAppSettings().SelectionColor));
        PrintSession.ActiveDocument.RecordAction(new ChildItemEntry(fanimcom, SelectedItems), false);
    }

    private void OnFacesCollected(FacesCollectedEvent dataView)
    {
    }

    public override void Activate()
    {
        base.Activate();

        // Both subscriptions are keyed by this tool's id.
        MessageBus.GetInstance().Subscribe<FacesCollectedEvent>(OnFacesCollected, GetId());
        MessageBus.GetInstance().Subscribe<TileRecord2>(ToggleLinecode3D, GetId());

        PrintSession.PushDocument();

    }

    public override void Deactivate(bool a)
    {
        base.Deactivate(a); GetOnExit()?.Invoke();
    }

    public override void OnShown()
    {
        base.OnShown();
        WireframeRenderer tmp;
        foreach (ChildItem i in SelectedItems)
        {
            tmp = i.Material;
            // In picking mode the renderers are reset instead of drawn; otherwise each outline is
            // drawn between ApplyTool and ResetProgram, once per item.
            if (PrintSession.PickingMode)
            {
                tmp.Reset();
            }
            else
            {
                ServiceLocator.GetLayoutManager().ApplyTool(Matrix42.Identity, SkiaHelpers.ToHsla(PrintSession.GetAppSettings().SelectionColor), 4);
                tmp.DrawWireframe();
                ServiceLocator.GetLayoutManager().ResetProgram();
            }
        }
    }

    public override void OnUnloaded()
    {
        base.OnUnloaded();
        foreach (var e in SelectedItems)
            GlHelper.Enqueue(e.Material);
    }
}
