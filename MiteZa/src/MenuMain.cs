/*
 * Deletes the current selection, toggles the large cross-section view and paints a two-polygon
 * icon. DeleteSelectionCommand.OnChanged takes one of two paths. When the SelectItemsCommand tool
 * is active, it removes selected support parts and their matching support points, one composite
 * per enabled model. Otherwise it gathers stale models, children and linked copies into a single
 * composite that the active document executes, then disposes busy markers.
 * LargeCrossSectionToggleCommand flips a shared app setting, and its Refresh keeps the icon, item
 * type and active state in step with that setting.
 */
using MiteZa.fobject;
using MiteZa.fservices;
using MiteZa.objects;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// This menu item deletes the current selection.
/// </summary>
[MenuItem("Delete", CommandCategory.Edit, "Will delete the current selection.", 0)]
internal sealed class DeleteSelectionCommand : DocumentBase
{
	/// <summary>
	/// Constructor.
	/// </summary>
	public DeleteSelectionCommand() : base(StringPool.GetString(313774266))
	{
		SetTag(StringPool.GetString(313721323));
		SetDescription(StringPool.GetString(313744259));
		SetItemType(typeof(FrameDecoration));
		// Binds the command to the Delete key; SetHidden(true) keeps the item out of view while
		// the key still triggers it.
		SetKey(KeyService.FKey.Delete);
		SetHidden(true);
		SetCategory(ResourceStrings.ResourceString085());
		SetDraggable(false);
	}

	/// <summary>
	/// Returns the name of the tool.
	/// </summary>
	public override string GetToolName()
	{
		return ResourceStrings.ResourceString085();
	}

	/// <summary>
	/// Returns the description of the tool.
	/// </summary>
	public override string GetToolDescription()
	{
		return ResourceStrings.ResourceString096();
	}

	/// <summary>
	/// Method that executes when the button is clicked.
	/// </summary>
	/// <param name="a">Event arguments.</param>
	protected override void OnChanged(EventArgs a)
	{
		base.OnChanged(a);
		// The branch depends on which tool is active, not on what is selected.
		if (PrintSession.IsActiveTool(typeof(SelectItemsCommand)))
		{
			DebugDraw.LogDebugOutput(StringPool.GetString(313650712));
			foreach (StlModel model in PrintSession.GetEnabledModels())
			{
				if (model.supportModel == null) continue;

				CompositeNode composite = new CompositeNode();
				// Iterates a snapshot of the support children, so the loop is unaffected by later
				// changes to the live collection.
				foreach (Part2 part in model.supportModel.GetChildren().ToList())
				{
					if (!part.IsSelected()) continue;

					List<SupportPoint> points = model.supportModel.GetSupportPoints();
					// Every support point whose Id equals the part's id is queued before the part
					// itself, so the composite lists points ahead of their part.
					foreach (SupportPoint point in points.Where(p => p.Id.Equals(part.GetId())))
					{
						composite.Add(new ModelTreeNode(model, point));
					}
					composite.Add(new ModelItem(model, part));
				}
				// An empty composite is never executed, and no ObjectsChangedMessage is published
				// for that model.
				if (composite.HasChildren())
				{
					PrintSession.ActiveDocument.Execute(composite, false);
					MessageBus.GetInstance().Publish(new ObjectsChangedMessage());
				}
			}
		}
		else
		{
			CompositeNode changes = new CompositeNode();
			foreach (StlModel model in PrintSession.Models)
			{
				if (model.GetIsStale())
				{
					// A stale model is queued for removal as a whole only when every child is
					// selected; a partial selection adds no model-level change.
					if (model.GetChildren().Where(c => c.IsSelected()).Count() != model.GetChildren().Count)
					{
						foreach (FoldableMesh child in model.GetChildren().Where(c => c.IsSelected()).ToList())
						{
							DebugDraw.LogDebugOutput(StringPool.GetString(313650912));
						}
					}
					else if (model.GetIsStale())
					{
						changes.Add(new StoreItemCommand(model));
						foreach (FLinkedCopy copy in PrintSession.LinkedCopies.Where(c => c.GetOriginalId().Equals(model.Id)))
						{
							changes.Add(new LinkedCopyItem(copy));
						}
					}
				}

				// Stale children are snapshotted with ToList before changes are built.
				foreach (SceneObject item in model.GetChildren2().Where(i => i.GetIsStale()).ToList())
				{
					StructureModel structure = item as StructureModel;
					if (structure != null)
					{
						if (!structure.GetIsPinned())
						{
							changes.Add(new PartChange(model, item));
						}
						else
						{
							// By default the derived nodes, beams and connections are removed;
							// when supports are hidden, the selected ones are used instead.
							List<BeamNode> nodes = structure.GetDerivedNodes().ToList();
							List<Beam> beams = structure.GetDerivedBeams().ToList();
							List<BeamElement> connections = structure.GetDerivedConnections().ToList();
							if (PrintSession.GetIsSupportsHidden())
							{
								nodes = structure.GetSelectedNodes().ToList();
								beams = structure.GetSelectedBeams().ToList();
								connections = structure.GetSelectedConnections().ToList();
							}
							foreach (Beam beam in beams)
							{
								// A beam end node with exactly one connection would be left
								// dangling, so it joins the removal list; AddIfMissing keeps each
								// node and connection listed once. For example, a node shared by
								// two beams has two connections and is kept.
								if (beam.StartNode.Connections.Count == 1)
								{
									CoreExtensions.AddIfMissing(nodes, beam.StartNode);
								}
								if (beam.EndNode.Connections.Count == 1)
								{
									CoreExtensions.AddIfMissing(nodes, beam.EndNode);
								}
								foreach (BeamElement connection in beam.Connections)
								{
									CoreExtensions.AddIfMissing(connections, connection);
								}
							}
							changes.Add(new SceneItemGroup(structure, nodes, beams, connections, true));
							// If the collected lists cover the whole structure, such as 4 of 4
							// nodes, 3 of 3 beams and 3 of 3 connections, the part itself is also
							// removed.
							if (structure.Connections.Count == connections.Count && beams.Count == structure.GetBeams().Count && structure.GetNodes().Count == nodes.Count)
							{
								changes.Add(new PartChange(model, item));
							}
							item.HideForLayer(0u);
						}
					}
					else
					{
						changes.Add(new PartChange(model, item));
					}
				}
			}

			foreach (FLinkedCopy copy in PrintSession.LinkedCopies.Where(c => c.GetIsStale()))
			{
				changes.Add(new LinkedCopyItem(copy));
			}
			// All collected changes run as one composite, not one command per item.
			PrintSession.ActiveDocument.Execute(changes, false);
			MessageBus.GetInstance().EnqueueUnique(new SelectionChangedMessage());

			int removed = 0;
			// ToList is required because markers are removed from the same collection during the
			// loop.
			foreach (PrintJob marker in PrintSession.Markers.Where(m => m.GetIsBusy()).ToList())
			{
				marker.Dispose();
				PrintSession.Markers.Remove(marker);
				removed++;
			}
			// RefreshMessage is published only when at least one marker was removed.
			if (removed > 0)
			{
				MessageBus.GetInstance().Publish(new RefreshMessage());
			}
		}

		// Both branches end here, publishing the same options and closing the two panels.
		MessageBus.GetInstance().Publish(new ToggleOptions(true, true, false, true, false, true));
		AppBootstrap.GetMainForm().CloseToolOfType<PartsPreviewView>();
		AppBootstrap.GetMainForm().CloseToolOfType<AttachedObjectPanel2>();
	}
}

/// <summary>
/// This menu item changes view state to show large cross sections.
/// </summary>
[MenuItem(CommandCategory.View, "Large cross sections can create excessive release forces in 3d printer operation. Forces are usually correlated to \r\nthe circumference of a part and/or the surface area of a part. If one or both are large then the release force will be large. For both a maximum can be set. ", 0)]
internal sealed class LargeCrossSectionToggleCommand : ViewBase
{
	/// <summary>
	/// Constructor.
	/// </summary>
	public LargeCrossSectionToggleCommand() : base(StringPool.GetString(313597429))
	{
		SetTag(StringPool.GetString(313706285));
		SetDescription(StringPool.GetString(313706285));
		SetItemType(typeof(LargeCrossSectionsSource));
		DefaultHeight = 1248;
	}

	/// <summary>
	/// Returns the name of the tool.
	/// </summary>
	public override string GetToolName()
	{
		return ResourceStrings.LocalizedString0612();
	}

	/// <summary>
	/// Returns the description of the tool.
	/// </summary>
	public override string GetToolDescription()
	{
		return ResourceStrings.LocalizedString0612();
	}

	/// <summary>
	/// Method that executes when the button is clicked.
	/// </summary>
	/// <param name="a">Event arguments.</param>
	protected override void OnChanged(EventArgs a)
	{
		base.OnChanged(a);
		// The setting is shared app state, so the Refresh call and the renderer rebuild below read
		// the new value.
		PrintSession.GetAppSettings().ShowLargeCrossSections = !PrintSession.GetAppSettings().ShowLargeCrossSections;
		Refresh();
		foreach (StlModel model in PrintSession.Models)
		{
			// Each model's support renderer is reinitialised so it picks up the flipped setting.
			model.InitializeSupportRenderer();
		}
		MessageBus.GetInstance().Publish(new ToggleOptions(true, false, false, false, false, true));
	}

	/// <summary>
	/// Method that updates the icon of the menu.
	/// </summary>
	public override void Refresh()
	{
		SkiaSharp.SKBitmap Icn;
		if (!PrintSession.GetAppSettings().ShowLargeCrossSections)
		{
			Icn = IconCache.GetIcon(typeof(DiamondMarkerPainter), null);
		}
		else
		{
			Icn = IconCache.GetIcon(typeof(LargeCrossSectionsSource), null);
		}
		RaiseThumbnailChanged(Icn);

		// The item type and active state follow the same setting as the icon chosen above.
		SetItemType(!PrintSession.GetAppSettings().ShowLargeCrossSections ? typeof(DiamondMarkerPainter) : typeof(LargeCrossSectionsSource));
		SetActive(PrintSession.GetAppSettings().ShowLargeCrossSections);
	}
}

/// <summary>
/// Paints a two-polygon icon.
/// </summary>
internal sealed class PolygonIconPainter : GlyphRenderer
{
	/// <summary>
	/// Draws the icon polygons.
	/// </summary>
	protected override void Initialize()
	{
		// Coordinates lie in the 0..1 range. The first quad spans x 0 to 0.8 and y 0.2 to 1; the
		// second shares its bottom edge from (0,1) to (0.8,1) and slants to x 0.2 to 1 at y 0.6.
		DrawPolygon(new SkiaSharp.SKPoint[] { new SkiaSharp.SKPoint(0.0f, 0.2f), new SkiaSharp.SKPoint(0.0f, 1.0f), new SkiaSharp.SKPoint(0.8f, 1.0f), new SkiaSharp.SKPoint(0.8f, 0.2f) }, HighlightColor(), false, StringPool.GetString(313769862), 1f);
		DrawPolygon(new SkiaSharp.SKPoint[] { new SkiaSharp.SKPoint(0.0f, 1.0f), new SkiaSharp.SKPoint(0.8f, 1.0f), new SkiaSharp.SKPoint(1f, 0.6f), new SkiaSharp.SKPoint(0.2f, 0.6f) }, ShadowColor(), false, StringPool.GetString(313769862), 1f);
	}
}
