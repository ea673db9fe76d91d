/*
 * Menu command for painting which model faces get supports. OnChanged opens a PaintToolController
 * in the support role and, once it becomes the active tool, outlines the faces already stored as
 * supported for each enabled model. ApplySelection turns the current outline into one
 * SurfaceSelection per visible model, runs them together as one composite on the active document,
 * and then resets the tool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;

[MenuItem(CommandCategory.SupportGenerationAdvanced, "With this command you can mark regions where you want any supports generated. Other regions will not have supported generated. \r\nA model can't have no-support and support regions at the same time.", 0)]
internal sealed class SupportRegionTool : DocumentBase
{
	public SupportRegionTool()
		: base(StringPool.GetString(313600044))
	{
		SetTag(StringPool.GetString(313695793));
		SetDescription(StringPool.GetString(313695769));
		SetItemType(typeof(BasicIcon));
		SetLocked(false);
		SetVisible(false);
		DefaultHeight = 1250;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override string GetToolName()
	{
		return ResourceStrings.ResourceText081();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override string GetToolDescription()
	{
		return ResourceStrings.ResourceText082();
	}

	protected override void OnChanged(EventArgs e)
	{
		base.OnChanged(e);
		// OnToolClosed and ApplySelection are handed to the controller as callbacks; merging and
		// interactivity are switched off before activation.
		PaintToolController controller = new PaintToolController(DeviceRole.Support, OnToolClosed, ApplySelection);
		controller.SetMergeEnabled(false);
		controller.SetIsInteractive(false);
		// If the session refuses the controller, the tool is neither highlighted nor activated and
		// no outline is drawn.
		if (PrintSession.SetActiveTool(controller, false))
		{
			SetHighlighted(true);
			SetActive(true);
			foreach (StlModel item in PrintSession.GetEnabledModels())
			{
				// Models without support data, without metadata, or whose metadata is not flagged
				// supported contribute no outline.
				if (item.supportModel == null || item.supportModel.GetMetadata() == null || !item.supportModel.GetMetadata().GetSupported())
				{
					continue;
				}
				List<Triangle2> list = new List<Triangle2>();
				foreach (int faceIndex in item.supportModel.GetMetadata().GetFaces())
				{
					// Each face is rebuilt from the model's first child and tagged with the
					// model's Id, which ApplySelection filters on; First throws if the model has
					// no children.
					Triangle2 face = item.GetChildren().First().BuildFace(faceIndex, item.Id);
					list.Add(face);
				}
				AppBootstrap.GetMainForm().View.SetSelectionOutline(list);
			}
			AppBootstrap.GetMainForm().RefreshView();
		}
	}

	public void OnToolClosed()
	{
		SetActive(false);
	}

	public void ApplySelection()
	{
		SelectionHelper.ShowBusy();
		CompositeNode composite = new CompositeNode();
		// Only visible objects of kind Model are processed here, whereas OnChanged walked the
		// enabled models.
		foreach (StlModel item in PrintSession.Models.Where((StlModel model) => model.GetMode() == ObjectKind.Model && model.IsVisible))
		{
			// Keeps only the outlined faces tagged with this model's Id.
			List<Triangle2> list = AppBootstrap.GetMainForm().View.GetSelectionOutline().Where((Triangle2 face) => face.GetGroupId() == item.Id).ToList();
			if (item.supportModel == null)
			{
				item.supportModel = new ModelDataSet();
			}
			List<int> ds = list.Select((Triangle2 face) => face.GetIndex()).ToList();
			if (item.supportModel.GetMetadata() != null)
			{
				// Existing metadata is disposed before the command is built; a model with no
				// selected faces still gets a command with an empty index list.
				item.supportModel.GetMetadata().Dispose();
			}
			SurfaceSelection cmd = new SurfaceSelection(true, StringPool.GetString(313600019), ds, item);
			composite.Add(new ControlBinding(item, cmd));
		}
		// Executes only when at least one visible Model was found, all commands running as one
		// composite.
		if (composite.HasChildren())
		{
			PrintSession.ActiveDocument.Execute(composite, false);
		}
		SelectionHelper.HideBusy();
		PrintSession.ResetActiveTool();
	}
}
