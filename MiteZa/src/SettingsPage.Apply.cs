using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;

/// <summary>
/// Apply handler of the multi-sprue tool: one multi sprue joins all picked points of the model.
/// </summary>
internal sealed partial class SettingsPage
{
    /// <summary>
    /// Builds a multi sprue through the picked points (their face normals give the direction to
    /// the junction) with a copy of the current multi-sprue settings and attaches it to the picked
    /// model (undoable). Without picked points nothing happens.
    /// </summary>
    private void ApplyMitezaObject()
    {
        List<PickablePanel> picked = AppBootstrap.GetMainForm().SceneView.PickedPoints.Items.ToList();
        if (picked.Count == 0)
        {
            return;
        }
        StlModel model = picked.First().Owner;
        FAttachedObjectSettings settings = PrintSession.GetAppSettings().SprueMultiSettings.Clone();
        MultiSprue sprue = new MultiSprue
        {
            Id = Guid.NewGuid(),
            Name = settings.GetLabel()
        };
        sprue.SetChildren(new List<FoldableMesh>());
        sprue.SetItems(new List<TraceSegment>());
        sprue.SetLinks(new List<NodeLinkElement>());
        sprue.SetParent(model);
        sprue.SetSettings(settings);
        sprue.BuildSprue(picked.Select(p => p.anchor).ToList(), picked.Select(p => p.alignment).ToList());
        PrintSession.ActiveDocument.Execute(new ElementBinding(model, sprue), false);
    }
}
