/*
 * Represents one STL model as a tree node whose five fixed category children hold nodes for its
 * meshes and scene children, kept in sync by LoadFromObject. Each of the five icon columns pairs
 * an icon getter and a text getter, which read the node's cached fields, with a click action. The
 * click actions find the matching model in PrintSession.Models by FObjectId and change it. Most of
 * them also mirror the change into the node's fields and publish a ToggleOptions message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.fobject;
using MiteZa.fsettings;
using MiteZa.objects;
using FTreeListObjects;
using SkiaSharp;

internal sealed class ObjectTreeNode : FTreeNode
{
	private bool visible;

	private ObjectKind partType;

	private SKColor color = default;

	private bool hasErrors;

	private bool creatingIndices;

	private Guid printProfileId = default;

	private FTreeNode materialsNode = new FTreeNode(ResourceStrings.ResourceText124(), null);

	private FTreeNode actionsNode = new FTreeNode(ResourceStrings.LocalizedString2862(), null);

	private FTreeNode drainageHolesNode = new FTreeNode(ResourceStrings.ResourceString166(), null);

	private FTreeNode drainagePlugsNode = new FTreeNode(ResourceStrings.ResourceString167(), null);

	private FTreeNode infillNode = new FTreeNode(ResourceStrings.LocalizedString187(), null);

	public ObjectTreeNode (StlModel a) : base(a.Name, a.Id)
	{
		// The categories are added in this order, which differs from the field order: infill comes
		// before the two drainage nodes.
		Add(this.materialsNode);
		Add(this.actionsNode);
		Add(this.infillNode);
		Add(this.drainageHolesNode);
		Add(this.drainagePlugsNode);
		this.LoadFromObject(a);
		FIcon1 = new FTreeIcon(this.GetVisibilityIcon, this.GetVisibilityLabel, this.ToggleVisibility, ResourceStrings.GetString160(), null);
		FIcon2 = new FTreeIcon(this.GetStateIcon, this.GetStateText, this.OpenObjectSettings, ResourceStrings.LocalizedString024(), null);
		FIcon3 = new FTreeIcon(this.GetColorIcon, this.GetColorText, this.PickColor, ResourceStrings.GetText289(), null);
		FIcon4 = new FTreeIcon(this.GetPrintProfileIcon, this.GetPrintProfileText, this.ChoosePrintProfile, ResourceStrings.ResourceText105(), ResourceStrings.ResourceText103());
		// The text follows the same precedence as GetErrorIcon. Non-solid parts and error-free
		// solids get the same string, and the index-building state takes precedence over the error
		// state. This column has no click action.
		FIcon5 = new FTreeIcon(this.GetErrorIcon, (System.Func<string>)delegate {
			if (this.FPartType != ObjectKind.Solid)
			{
				return StringPool.GetString(313607171);
			}
			if (this.FCreatingIndices == true)
			{
				return StringPool.GetString(313607534);
			}
			if (this.FHasErrors == true)
			{
				return StringPool.GetString(313732924);
			}
			return StringPool.GetString(313607171);
		}, null, ResourceStrings.ResourceString313698211(), ResourceStrings.ResourceString313704341());
		FTreeIcons.Add(FIcon1);
		FTreeIcons.Add(FIcon2);
		FTreeIcons.Add(FIcon3);
		FTreeIcons.Add(FIcon4);
		FTreeIcons.Add(FIcon5);
	}

	
	/// <summary>
	/// Unlike the color, error, index and profile properties, this setter and the FPartType setter
	/// raise no property-changed notification.
	/// </summary>
	public bool FVisible
	{
		get
		{
			return this.visible;
		}
		set
		{
			this.visible = value;
		}
	}

	
	public ObjectKind FPartType
	{
		get
		{
			return this.partType;
		}
		set
		{
			this.partType = value;
		}
	}

	
	public SKColor FColor
	{
		get
		{
			return this.color;
		}
		set
		{
			this.color = value;
			OnPropertyChanged(StringPool.GetString(313607204));
		}
	}

	public bool FHasErrors
	{
		get
		{
			return this.hasErrors;
		}
		set
		{
			this.hasErrors = value;
			OnPropertyChanged(StringPool.GetString(313607355));
		}
	}

	public bool FCreatingIndices
	{
		get
		{
			return this.creatingIndices;
		}
		set
		{
			this.creatingIndices = value;
			OnPropertyChanged(StringPool.GetString(313607336));
		}
	}

	public Guid AlnoTorProfileId
	{
		get
		{
			return this.printProfileId;
		}
		set
		{
			this.printProfileId = value;
			OnPropertyChanged(StringPool.GetString(313607193));
		}
	}

	public void LoadFromObject (StlModel a)
	{
		FVisible = a.IsVisible;
		FPartType = a.GetMode();
		// Black is the fallback for a model without meshes; otherwise only the first mesh's color
		// is shown.
		FColor = SKColors.Black;
		if (a.GetChildren().Count > 0)
		{
			FColor = a.GetChildren().First().GetColor();
		}
		FSelected = a.GetIsStale();
		FCreatingIndices = a.GetIsBusy();
		AlnoTorProfileId = a.PrintProfileId;
		// Mesh nodes are matched to meshes by GetId3. A match is renamed in place, and a mesh
		// without a node gets a new ObjectTreeNode2 under materials.
		foreach (FoldableMesh o in a.GetChildren())
		{
			var t = this.materialsNode.FChildren.FirstOrDefault((System.Func<FTreeNode, bool>)delegate(FTreeNode node)
			{
				return node.FObjectId == o.GetId3();
			});
			if (t != null)
			{
				((ObjectTreeNode2)t).UpdateName(o);
			}
			else
			{
				this.materialsNode.Add(new ObjectTreeNode2(o, a.Id));
			}
			if (o.openEdges != null)
			{
				// The other lists are read only after openEdges is non-null. FHasErrors is only
				// ever set here, never cleared, so a repaired mesh keeps the flag on a reused
				// node.
				if (o.openEdges.Count > 0 || o.degenerateFaces?.Count > 0 || o.invertedFaces.Count > 0)
				{
					FHasErrors = true;
				}
			}
		}

		// With maxChildrenToList or more scene children, this pass is skipped. The removal pass
		// below then also leaves PrintProfileTreeNode entries alone, so the categories keep
		// whatever they already held.
		if (a.GetChildren2().Count < maxChildrenToList)
		{
			foreach (SceneObject b in a.GetChildren2())
			{
				var bs = b;
				FTreeNode bb = null;
				// Drainage holes go to their own node, and infill items and flattened infill go to
				// infill. Structures with Rotation settings go to infill and other structures to
				// actions. Plugs go to their own node, and anything else goes to actions.
				if (bs is DrainageHoleObject)
				{
					bb = this.drainageHolesNode;
				}
				else if (bs is InfillItem || bs is FlattenedInfill)
				{
					bb = this.infillNode;
				}
				else if (bs is StructureModel structure)
				{
					bb = structure.GetSettings() == AttachmentKind.Rotation ? this.infillNode : this.actionsNode;
				}
				else if (bs is DrainagePlugElement)
				{
					bb = this.drainagePlugsNode;
				}
				else
				{
					bb = this.actionsNode;
				}
				// The lookup covers the chosen category only. An existing node is refreshed in
				// place; otherwise a new PrintProfileTreeNode is added.
				var c = bb.FChildren.FirstOrDefault((System.Func<FTreeNode, bool>)delegate(FTreeNode node)
				{
					return node.FObjectId == bs.Id;
				});
				if (c != null)
				{
					((PrintProfileTreeNode)c).LoadFromObject(bs);
				}
				else
				{
					bb.Add(new PrintProfileTreeNode(bs));
				}
			}
		}
		// The removal pass runs over every category. It drops PrintProfileTreeNode entries whose
		// Id is no longer among the scene children and ObjectTreeNode2 entries whose Id matches no
		// mesh.
		foreach (FTreeNode d in FChildren)
		{
			if (d.FChildren.Count != 0)
			{
				// ToList takes a snapshot, so entries can be removed from d.FChildren inside the
				// loop.
				foreach (FTreeNode e in d.FChildren.ToList())
				{
					if (e is PrintProfileTreeNode x && a.GetChildren2().Count < maxChildrenToList)
					{
						if (a.GetChildren2().Count(delegate(SceneObject child)
						{
							return x.FObjectId == child.Id;
						}) == 0)
						{
							d.FChildren.Remove(x);
						}
					}
					else if (e is ObjectTreeNode2 y && a.GetChildren().Count(delegate(FoldableMesh mesh)
					{
						return y.FObjectId == mesh.GetId3();
					}) == 0)
					{
						d.FChildren.Remove(y);
					}
				}
			}
		}
		Update(a.Name);
	}

	public override void Click ()
	{
		this.ToggleSelection();
		base.Click();
	}

	public SKBitmap GetColorIcon ()
	{
		if (FPartType != ObjectKind.Solid)
		{
			return IconCache.GetIcon(typeof(EmptyDemo), null);
		}
		return SkiaHelpers.CreateCircleIcon(FColor, 18, 18, false);
	}

	public string GetColorText ()
	{
		if (FPartType != ObjectKind.Solid)
		{
			return StringPool.GetString(313607171);
		}
		return SkiaHelpers.ToHexString(FColor);
	}

	public SKBitmap GetStateIcon ()
	{
		if (FPartType == ObjectKind.Solid && FVisible == true)
		{
			return IconCache.GetIcon(typeof(CircleIcon2), null);
		}
		return IconCache.GetIcon(typeof(HiddenStateIcon), null);
	}

	public string GetStateText ()
	{
		if (FPartType == ObjectKind.Solid && FVisible == true)
		{
			return StringPool.GetString(313607315);
		}
		return StringPool.GetString(313607297);
	}

	public string GetPrintProfileText ()
	{
		// With at most one material, the profile column shows no profile: GetPrintProfileIcon
		// returns the empty icon and ChoosePrintProfile does nothing.
		if (PrintSession.GetCurrentMachine().MaterialCount <= 1)
		{
			return StringPool.GetString(313607171);
		}
		return AlnoTorProfileId.ToString();
	}

	public SKBitmap GetVisibilityIcon ()
	{
		if (!FVisible)
		{
			return IconCache.GetIcon(typeof(GradientSample), null);
		}
		return IconCache.GetIcon(typeof(RingIcon), null);
	}

	public string GetVisibilityLabel ()
	{
		return StringPool.GetString(313607368) + FVisible;
	}

	public SKBitmap GetErrorIcon ()
	{
		if (FPartType != ObjectKind.Solid)
		{
			return IconCache.GetIcon(typeof(EmptyDemo), null);
		}
		if (this.FCreatingIndices)
		{
			return IconCache.GetIcon(typeof(FaceIconShape), null);
		}
		if (this.FHasErrors)
		{
			return IconCache.GetIcon(typeof(TriangleShape), null);
		}
		return IconCache.GetIcon(typeof(EmptyDemo), null);
	}

	public SKBitmap GetPrintProfileIcon ()
	{
		if (PrintSession.GetCurrentMachine().MaterialCount <= 1)
		{
			return IconCache.GetIcon(typeof(EmptyDemo), null);
		}
		// An empty id and an id missing from the machine's printprofiles both show the
		// CalibrationLayout icon. A profile that is found shows an 18x18 circle in its color.
		if (AlnoTorProfileId.Equals(Guid.Empty))
		{
			return IconCache.GetIcon(typeof(CalibrationLayout), null);
		}
		var a = PrintSession.GetCurrentMachine().printprofiles.FirstOrDefault((PrintProfile p) => p.PId.Equals(AlnoTorProfileId));
		if (a == null)
		{
			return IconCache.GetIcon(typeof(CalibrationLayout), null);
		}
		return SkiaHelpers.CreateCircleIcon(a.GetSkiaColor(), 18, 18, true);
	}

	public void ToggleSelection ()
	{
		// Hidden objects cannot be selected from the tree.
		if (!FVisible)
		{
			return;
		}
		// Unless one of the two PrintSession flags is set, the existing selection is cleared
		// before this object is toggled.
		if (!PrintSession.GetIsSupportsHidden() && !PrintSession.GetIsSupportsVisible())
		{
			ToolbarCommands.DeselectAll.ClearSelection(false);
		}
		var a = PrintSession.Models.FirstOrDefault(IsSameObject);
		if (a != null)
		{
			// The model's GetIsStale flag decides the direction. When it is set, the model is
			// hidden for layer 0 and the node is deselected; otherwise the model is shown and the
			// node is selected.
			if (a.GetIsStale())
			{
				a.HideForLayer(0u);
				FSelected = false;
			}
			else
			{
				a.ShowForLayer(0u);
				FSelected = true;
			}
		}
		// A linked copy with the same id is shown for layer 0 whichever way the model toggled.
		var b = PrintSession.LinkedCopies.FirstOrDefault((FLinkedCopy copy) => copy.Id.Equals(FObjectId));
		if (b != null)
		{
			b.ShowForLayer(0u);
		}
		MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, true, false, true, false, true));
	}

	public void ToggleVisibility ()
	{
		var a = PrintSession.Models.FirstOrDefault(IsSameObjectForVisibility);
		if (a != null)
		{
			// A visible model whose stale flag is set gets HideForLayer before it is hidden. The
			// model and node flags then flip together, and both stay unchanged if no model
			// matches.
			if (a.IsVisible && a.GetIsStale() == true)
			{
				a.HideForLayer(0u);
			}
			a.IsVisible = !a.IsVisible;
			FVisible = !FVisible;
		}
		// The scene center, model counts and slice state are recomputed even when no model was
		// found.
		PrintSession.History.RecalculateCenter();
		PrintSession.UpdateModelCounts();
		PrintSession.RefreshSliceState();
		MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, false, false, true, false, true));
	}

	public void OpenObjectSettings ()
	{
		var a = PrintSession.Models.FirstOrDefault(IsSameObjectForSettings);
		if (a != null)
		{
			ToolbarCommands.Focus.ToggleFocus(a);
		}
	}

	public void PickColor ()
	{
		var a = PrintSession.Models.FirstOrDefault(IsSameObjectForColor);
		if (a != null)
		{
			using (IColorMapper picker = AppBootstrap.ResourceProvider.GetColorMapper())
			{
				SKColor colorButton = picker.MapColor(FColor);
				// The mapper returning SKColor.Empty counts as no choice, so the meshes and FColor
				// stay unchanged, though the message below is still published.
				if (colorButton != SKColor.Empty)
				{
					foreach (FoldableMesh col in a.GetChildren())
					{
						col.SetColorClamped(colorButton);
					}
					// FColor takes the picked value, not whatever SetColorClamped stored on each
					// mesh.
					FColor = colorButton;
				}
			}
			MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions());
		}
	}

	public void ChoosePrintProfile ()
	{
		if (PrintSession.GetCurrentMachine().MaterialCount <= 1)
		{
			return;
		}
		StlModel a = PrintSession.Models.FirstOrDefault(IsSameObjectForProfile);
		if (a != null)
		{
			// The choices are the current profile plus the material profile when one exists with a
			// different PId, so the list never holds the same PId twice.
			var list = new List<PrintProfile>();
			list.Add(PrintSession.GetCurrentPrintProfile());
			if (PrintSession.MaterialPrintProfile != null)
			{
				var id = PrintSession.GetCurrentPrintProfile().PId;
				if (!id.Equals(PrintSession.MaterialPrintProfile.PId))
				{
					list.Add(PrintSession.MaterialPrintProfile);
				}
			}

			var a3 = new PrintProfilePicker(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313607415), true), list, AlnoTorProfileId);
			a3.Update();
			if (a3.SelectedProfile != null)
			{
				// The choice is written to the model as both an id and a template key. It is then
				// mirrored into AlnoTorProfileId, which raises the property-changed notification.
				a.PrintProfileId = a3.SelectedProfile.PId;
				a.SetPrintTemplate(a3.SelectedProfile.PUniqueKey);
				AlnoTorProfileId = a3.SelectedProfile.PId;
			}

			MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions());
		}
	}

	/// <summary>
	/// All five lookups compare the model Id with FObjectId; this one uses Equals and the others
	/// use ==.
	/// </summary>
	private bool IsSameObject (StlModel a) // Search if exists the tree-node
	{
		return a.Id.Equals(FObjectId);
	}

	private bool IsSameObjectForVisibility (StlModel a) // Search if exists the tree-node
	{
		return a.Id == FObjectId;
	}

	private bool IsSameObjectForSettings (StlModel a) // Search if exists the tree-node
	{
		return a.Id == FObjectId;
	}

	private bool IsSameObjectForColor (StlModel a) // Search if exists the tree-node
	{
		return a.Id == FObjectId;
	}

	private bool IsSameObjectForProfile (StlModel a) // Search if exists the tree-node
	{
		return a.Id == FObjectId;
	}
}
