/*
 * Tree node for a scene object that shows its colour and assigned print profile as clickable icons
 * and lets the user change both. The constructor records the parent model id and the profile id,
 * loads the name and colour, and wires icons three and four to bitmap, label and action callbacks.
 * Each action finds its scene object by scanning every model in PrintSession for this node's
 * object id, then publishes ToggleOptions on the message bus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using FTreeListObjects;
using MiteZa.objects;
using MiteZa.fsettings;

internal sealed class PrintProfileTreeNode : FTreeNode
{
	private Guid parentObjectId;

	private SKColor color;

	private Guid printProfileId;

	/// <summary>
	/// The base receives the object's id, and every later lookup matches against it through
	/// FObjectId.
	/// </summary>
	public PrintProfileTreeNode(SceneObject sceneObject) : base(sceneObject.Name, new Guid?(sceneObject.Id))
	{
		FParentObjectId = sceneObject.GetModel().Id;
		AlnoTorProfileId = sceneObject.PrintProfileId;
		LoadFromObject(sceneObject);
		base.FIcon3 = new FTreeIcon(GetColorBitmap, GetColorName, ApplyColorToObjects, ResourceStrings.GetText289(), null);
		base.FIcon4 = new FTreeIcon(GetProfileBitmap, GetProfileLabel, AssignPrintProfile, ResourceStrings.ResourceText105(), ResourceStrings.ResourceText103());
		// The icons are added in the order 1 to 4, which sets their order in FTreeIcons.
		base.FTreeIcons.Add(base.FIcon1);
		base.FTreeIcons.Add(base.FIcon2);
		base.FTreeIcons.Add(base.FIcon3);
		base.FTreeIcons.Add(base.FIcon4);
	}

	public Guid FParentObjectId
	{
		get
		{
			return parentObjectId;
		}
		set
		{
			parentObjectId = value;
		}
	}

	public SKColor FColor
	{
		get
		{
			return color;
		}
		set
		{
			color = value;
			// Raises a change notification so that bound views refresh. FParentObjectId raises
			// none.
			base.OnPropertyChanged("FColor");
		}
	}

	public Guid AlnoTorProfileId
	{
		get
		{
			return printProfileId;
		}
		set
		{
			printProfileId = value;
			base.OnPropertyChanged("AlnoTorProfileId");
		}
	}

	public SKBitmap GetProfileBitmap()
	{
		// With one material or fewer the empty icon is shown. An empty id, or an id not among the
		// machine's profiles, shows the calibration icon. Otherwise an 18x18 circle is drawn in
		// the profile's colour.
		if (PrintSession.GetCurrentMachine().MaterialCount <= 1) return IconCache.GetIcon(typeof(EmptyDemo), default(int?));
		if (AlnoTorProfileId.Equals(Guid.Empty)) return IconCache.GetIcon(typeof(CalibrationLayout), default(int?));
		{
			var profile = PrintSession.GetCurrentMachine().printprofiles.FirstOrDefault((PrintProfile p) => p.PId.Equals(AlnoTorProfileId));
			if (profile == null)
			{
				return IconCache.GetIcon(typeof(CalibrationLayout), default(int?));
			}
			return SkiaHelpers.CreateCircleIcon(profile.GetSkiaColor(), 18, 18, true);
		}
	}

	public string GetProfileLabel()
	{
		// The label is "0" on single-material machines and the id's GUID string otherwise.
		if (PrintSession.GetCurrentMachine().MaterialCount <= 1) return "0";
		return AlnoTorProfileId.ToString();
	}

	public SKBitmap GetColorBitmap()
	{
		return SkiaHelpers.CreateCircleIcon(FColor, 18, 18, false);
	}

	public string GetColorName()
	{
		return SkiaHelpers.ToHexString(FColor);
	}

	public void ApplyColorToObjects()
	{
		// The loops never break, so if several children share the id, the last one found is used.
		SceneObject target = null;
		foreach (StlModel model in PrintSession.Models)
		{
			foreach (SceneObject child in model.GetChildren2())
			{
				if (child.Id.Equals(base.FObjectId))
				{
					target = child;
				}
			}
		}
		if (target != null)
		{
			using (IColorMapper colorMapper = AppBootstrap.Dialogs2.CreateColorDialog())
			{
				var pickedColor = colorMapper.MapColor(FColor);
				// An Empty result leaves the meshes and FColor unchanged.
				if (pickedColor != SKColor.Empty)
				{
					foreach (FoldableMesh mesh in target.GetChildren())
					{
						mesh.SetColorClamped(pickedColor);
					}
					FColor = pickedColor;
				}
			}
			// This is published even when no colour was applied, but only when the object was
			// found.
			MessageBus.GetInstance().Publish(new ToggleOptions());
		}
	}

	public void AssignPrintProfile()
	{
		if (PrintSession.GetCurrentMachine().MaterialCount <= 1)
		{
			return;
		}
		SceneObject target = null;
		foreach (StlModel model in PrintSession.Models)
		{
			foreach (SceneObject child in model.GetChildren2())
			{
				if (child.Id.Equals(base.FObjectId))
				{
					target = child;
				}
			}
		}
		if (target == null)
		{
			return;
		}
		// The current profile comes first. The material profile is added only when its PId
		// differs, so the picker lists one or two entries.
		var profiles = new List<PrintProfile>();
		profiles.Add(PrintSession.GetCurrentPrintProfile());
		if (PrintSession.MaterialPrintProfile != null)
		{
			if (!PrintSession.GetCurrentPrintProfile().PId.Equals(PrintSession.MaterialPrintProfile.PId))
			{
				profiles.Add(PrintSession.MaterialPrintProfile);
			}
		}
		var picker = new PrintProfilePicker(AppBootstrap.Dialogs2.CreateDialogHost("Print material profiles", true), profiles, new Guid?(AlnoTorProfileId));
		picker.Update();
		// When no profile was picked, the object is left untouched, although ToggleOptions is
		// still published below.
		if (picker.SelectedProfile != null)
		{
			// The object's profile id, its print template and this node's id are all updated
			// together, so the icon matches the object.
			target.PrintProfileId = picker.SelectedProfile.PId;
			target.SetPrintTemplate(picker.SelectedProfile.PUniqueKey);
			AlnoTorProfileId = picker.SelectedProfile.PId;
		}
		MessageBus.GetInstance().Publish(new ToggleOptions());
	}

	public void LoadFromObject(SceneObject sceneObject)
	{
		AlnoTorProfileId = sceneObject.PrintProfileId;
		// Black is used when the object has no children, otherwise the first child's colour.
		FColor = SKColors.Black;
		if (sceneObject.GetChildren().Count > 0)
		{
			FColor = sceneObject.GetChildren().First().GetColor();
		}
		base.Update(sceneObject.Name);
	}

	public void Reset()
	{
	}

	public override void Click()
	{
		TogglePrintEnabled();
		base.Click();
	}

	public void TogglePrintEnabled()
	{
		// When supports are neither hidden nor visible, the selection is cleared before toggling.
		if (!PrintSession.GetIsSupportsHidden() && !PrintSession.GetIsSupportsVisible())
		{
			ToolbarCommands.DeselectAll.ClearSelection(false);
		}
		var model = PrintSession.Models.FirstOrDefault(IsParentModel);
		if (model == null)
		{
			return;
		}
		// A hidden parent model or a missing child returns early without publishing.
		if (!model.IsVisible)
		{
			return;
		}
		var child = model.GetChildren2().FirstOrDefault(IsThisObject);
		if (child == null)
		{
			return;
		}
		// A stale child is hidden on layer 0 and any other child is shown on layer 0.
		if (child.GetIsStale())
		{
			child.HideForLayer(0u);
		}
		else
		{
			child.ShowForLayer(0u);
		}
		MessageBus.GetInstance().Publish(new ToggleOptions(true, false, false, true, false, true));
	}

	private bool IsParentModel(StlModel model)
	{
		return model.Id.Equals(FParentObjectId);
	}

	private bool IsThisObject(SceneObject sceneObject)
	{
		return sceneObject.Id == base.FObjectId;
	}
}
