/*
 * Tool that collects points picked on models and turns them into internal sprue reservoirs. A
 * change tries to install an ItemBatchAction as the active tool, with EndUpdated and ReleaseSprue
 * as its callbacks. Only if that succeeds does the tool mark itself highlighted and active and
 * show its settings panel. EndUpdated builds one reservoir per model from the picks and submits
 * them together as one composite.
 */
using System;
using System.Linq;
using MiteZa.objects;

internal sealed partial class SprueReservoirAction : DocumentBase
{
    public SprueReservoirAction() : base(StringPool.GetString(313601472))
    {
        this.SetTag(StringPool.GetString(313711522));
        this.SetDescription(StringPool.GetString(313711522));
        this.SetItemType(typeof(CornerMarksShape));
        this.SetModified(true);
        this.SetCategory(ResourceStrings.LocalizedString2012());
    }

    public override string GetToolName()
    {
        return ResourceStrings.LocalizedString1952();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString1952();
    }


    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);

        // If the session refuses the tool, the highlight, the active flag and the panel all stay
        // unchanged.
        if (PrintSession.SetActiveTool(new ItemBatchAction(ResourceStrings.LocalizedString1952(), EndUpdated, ReleaseSprue, false, 2, false), false))
        {
            this.SetHighlighted(true);
            this.SetActive(true);

            Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313748856), true);
            AttachedObjectPanel2 panel = new AttachedObjectPanel2(document, true, PrintSession.GetAppSettings().SprueReservoirInternalSettings);

            AppBootstrap.GetMainForm().ShowPanel(panel, document, true);
        }
    }

    /// <summary>
    /// The points picked on each model become one reservoir sprue; the picked surface normals give
    /// the direction the reservoir stands off from the model.
    /// </summary>
    public void EndUpdated()
    {
        CompositeNode composite = new CompositeNode();
        foreach (var picks in ManualSupportPlacement.PicksByModel())
        {
            // Each reservoir gets its own clone of the shared settings, so later panel edits do
            // not reach reservoirs already built.
            FSprueReservoirInternal reservoir = new FSprueReservoirInternal(picks.Key, (FSprueReservoirInternalSettings)PrintSession.GetAppSettings().SprueReservoirInternalSettings.Clone());
            // Anchors and alignments come from the same group in the same order, so index i in
            // both lists belongs to one pick.
            reservoir.BuildReservoir(picks.Select(p => p.anchor).ToList(), picks.Select(p => p.alignment).ToList());
            composite.Add(new ElementBinding(picks.Key, reservoir));
        }
        // Nothing is submitted when no model had picks.
        if (composite.HasChildren())
        {
            PrintSession.ActiveDocument.Submit(composite, false);
        }
    }

    public void ReleaseSprue()
    {
        this.SetActive(false);
    }
}
