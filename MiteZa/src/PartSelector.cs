/*
 * Chooses the models a command should act on. ValidateFilters first defers to the base check and
 * then picks by part id, or else falls back to the visible or enabled models. On failure it writes
 * a headless message and returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.fobject;
using MiteZa.objects;

internal class PartSelector : PropertyAttributeBase
{
    private Guid partId = Guid.Empty;

    public List<StlModel> selectedObjects = new List<StlModel>();
    public List<FLinkedCopy> linkedCopies = new List<FLinkedCopy>();

    [GuidPropertyEditor("PartId", null)]
    public Guid PartId
    {
        get
        {
            return partId;
        }

        set
        {
            partId = value;
        }
    }

    public override bool ValidateFilters(params string[] filters)
    {
        if (!base.ValidateFilters(filters))
        {
            return false;
        }

        // A set part id takes priority. The matching model is appended to selectedObjects, so
        // repeated calls add to the list instead of replacing it.
        if (PartId != Guid.Empty)
        {
            StlModel part = PrintSession.Models.FirstOrDefault(MatchesPartId);
            if (part == null)
            {
                AppBootstrap.WriteHeadlessLine(string.Format(StringPool.GetString(313782867), PartId));
                return false;
            }

            selectedObjects.Add(part);
            return true;
        }

        // With no part id, at least one enabled model is required.
        if (PrintSession.CountEnabledModels() == 0)
        {
            AppBootstrap.WriteHeadlessLine(string.Format(StringPool.GetString(313782832), PartId));
            return false;
        }

        // Visible models win over enabled ones. Example: 5 enabled and 2 visible gives the 2
        // visible models, while 5 enabled and 0 visible gives all 5. Both branches replace the
        // list.
        if (PrintSession.CountVisibleModels() > 0)
        {
            selectedObjects = PrintSession.GetVisibleModels().ToList();
            return true;
        }

        selectedObjects = PrintSession.GetEnabledModels().ToList();
        return true;
    }

    /// <summary>
    /// Compares a model's Id with PartId; FirstOrDefault returns the first match or null.
    /// </summary>
    private bool MatchesPartId(StlModel model)
    {
        return model.Id.Equals(PartId);
    }
}
