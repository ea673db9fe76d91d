/*
 * Adds imported part meshes to the print session in two passes. The first pass scales, renames and
 * places each part so it does not overlap existing models, gathers every importer's recorded
 * additions into one composite command, optionally adds a mesh repair job's commands for parts
 * marked hidden, and executes it. The second pass rebuilds the occupied areas and adds extra
 * copies for entries whose level is above one, as linked copies or clones, in a second composite
 * command. Checking `stopped` between parts ends the job early through `resultCallback(true,
 * null)`.
 */
using MiteZa.code;
using MiteZa.fobject;
using MiteZa.objects;
using System.Collections.Generic;
using System.Linq;

internal sealed class PartImporter : BackgroundJobBase, IReportSession, System.IDisposable
{
	private List<ModelEntry> partMeshes;

	private bool linkedCopies;

	private ImportPartPlacement placementOption;

	private bool hideBase;

	private MeshRepairJob repairJob;

	public PartImporter(List<ModelEntry> partMeshes, ExportContext context, ProgressCallback progress, bool linkedCopies, ImportPartPlacement placementOption, bool hideBase)
		: base(context, progress)
	{
		this.partMeshes = partMeshes;
		this.placementOption = placementOption;
		this.linkedCopies = linkedCopies;
		this.hideBase = hideBase;
	}

	protected override void ExecuteCore()
	{
		Vector32 corner = default(Vector32);
		CompositeNode history = new CompositeNode();
		CompositeNode copies;
		int count = 0;
		List<FStl> hidden = new List<FStl>();
		// Footprints of visible normal models, taken from the min and max corners of each clip
		// box, which `PlaceImportedPart` uses to keep new parts apart.
		List<QuadNode> list = new List<QuadNode>();
		foreach (FStl item in PrintSession.Models.Where((FStl x) => x.IsVisible && x.GetMode() == ObjectKind.Normal))
		{
			corner = item.GetClipBox().GetMin();
			Vector2 min = corner.ToVector2();
			corner = item.GetClipBox().GetMax();
			list.Add(new QuadNode(min, corner.ToVector2()));
		}
		Vector32 center;
		float scale;
		foreach (ModelEntry partMesh in partMeshes)
		{
			if (stopped)
			{
				resultCallback.Invoke(true, null);
				return;
			}
			// The opacity value acts as a uniform scale about the mesh center. For example, 0.5
			// halves the part in place. The bounding and clip boxes get the same matrix so they
			// still match the geometry.
			if (partMesh.GetOpacity() != 1f)
			{
				center = partMesh.mesh.GetBounds().GetCenter();
				scale = partMesh.GetOpacity();
				partMesh.source.GetChildren().First().ScaleBy(scale, scale, scale, center);
				partMesh.source.GetBoundingBox().Transform(Matrix42.CreateScale(scale, scale, scale, center));
				partMesh.source.GetClipBox().Transform(Matrix42.CreateScale(scale, scale, scale, center));
			}
			if (!string.IsNullOrEmpty(partMesh.GetLabel()))
			{
				partMesh.source.Name = partMesh.GetLabel();
			}
			// A null value leaves visibility untouched, and only an explicit false collects the
			// part.
			if (partMesh.GetVisible().HasValue)
			{
				if (!partMesh.GetVisible().Value)
				{
					hidden.Add(partMesh.source);
				}
			}
			QuadNode placed = ImporterBase.PlaceImportedPart(partMesh.source, placementOption, list);
			// Each placed footprint is added to the list so that later parts in this run avoid it.
			list.Add(placed);
			partMesh.importer.RecordAddition(partMesh.source);
			// An importer's history holds the additions of all its entries, so it is added once, at
			// its last entry.
			if (partMesh == partMeshes.Last((ModelEntry p) => p.importer == partMesh.importer) && partMesh.importer.commandHistory.HasChildren())
			{
				history.AddRange(partMesh.importer.commandHistory.Children);
			}
			count++;
			GetWriter()?.Invoke(ResourceStrings.ResourceText044() + StringPool.GetString(313760837) + partMesh.GetLabel(), count, partMeshes.Count, string.Empty);
		}
		// The repair job is created only when `hideBase` is set and at least one part is hidden.
		// Its commands join the same history.
		if (hideBase && hidden.Count > 0)
		{
			repairJob = new MeshRepairJob(GetWriter(), null, hidden, false);
			repairJob.SetActive(true);
			if (repairJob.Report.GetConfig().HasChildren())
			{
				history.AddRange(repairJob.Report.GetConfig().Children);
			}
		}
		// A stop here returns before anything is executed, so none of the collected history is
		// applied.
		if (stopped)
		{
			resultCallback.Invoke(true, null);
			return;
		}
		if (history.HasChildren())
		{
			PrintSession.ActiveDocument.ExecuteCommand(history, false);
		}
		copies = new CompositeNode();
		// The footprints are rebuilt from the session after the history has run, so copies are
		// placed around the parts just added.
		list.Clear();
		foreach (FStl item2 in PrintSession.Models.Where((FStl x) => x.IsVisible && x.GetMode() == ObjectKind.Normal))
		{
			corner = item2.GetClipBox().GetMin();
			Vector2 min = corner.ToVector2();
			corner = item2.GetClipBox().GetMax();
			list.Add(new QuadNode(min, corner.ToVector2()));
		}
		foreach (ModelEntry partMesh in partMeshes)
		{
			if (stopped)
			{
				resultCallback.Invoke(true, null);
				return;
			}
			// A level of n yields n-1 extra copies. For example, level 3 adds two, and level 0 or
			// 1 adds none.
			if (partMesh.GetLevel() > 1)
			{
				for (int i = 0; i < partMesh.GetLevel() - 1; i++)
				{
					if (linkedCopies)
					{
						// A linked copy refers back to the source at zero offset, while the other
						// branch makes an independent clone.
						FLinkedCopy linked = new FLinkedCopy(partMesh.source, Vector32.Zero);
						QuadNode placedLinked = ImporterBase.PlaceImportedPart(linked, placementOption, list);
						list.Add(placedLinked);
						copies.Add(new LinkedCopyItem2(linked));
					}
					else
					{
						FStl clone = partMesh.source.Clone3();
						QuadNode placedClone = ImporterBase.PlaceImportedPart(clone, placementOption, list);
						list.Add(placedClone);
						copies.Add(new SelectedStlItem(clone));
					}
				}
			}
		}
		if (copies.HasChildren())
		{
			PrintSession.ActiveDocument.ExecuteCommand(copies, false);
		}
		// Reports completion with a false flag once both passes have finished.
		resultCallback?.Invoke(false, null);
	}

	public override void Open2()
	{
		// Forwards to the repair job first, if one was created, then to the base.
		if (repairJob != null)
		{
			repairJob.Open2();
		}
		base.Open2();
	}
}
