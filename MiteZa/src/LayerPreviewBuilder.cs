/*
 * Holds two menu commands and a layer-height builder. The hole-fill command rebuilds the connected
 * mesh of each model from the session's view and applies all successful results to the active
 * document in one batch. The pixel-align command shows the pixel grid and snaps a chosen
 * bounding-box point of each model and linked copy to a pixel multiple. LayerPreviewBuilder fills
 * its item list with LayerInfo entries, either uniformly or by evaluating the profile's thickness
 * formula layer by layer. It also looks up per-layer exposure times from a second formula and
 * renders the layer list as a coloured bar bitmap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.fobject;
using MiteZa.fsettings;
using MiteZa.objects;
using SkiaSharp;

[MenuItem(CommandCategory.Mesh,
	"\nThe planar hole fill command fills any planar holes inside your mesh. A planar hole is a hole of which the edges are within 1 plane. \nThis allows you to repair any holes inside your mesh that are the result of plane cuts or other mesh operations. \n",
	 0)]
internal sealed class PlanarHoleFillCommand : DocumentBase
{
	public PlanarHoleFillCommand() : base(StringPool.GetString(313781570))
	{
		SetTag(StringPool.GetString(313745420));
		SetDescription(StringPool.GetString(313745654));
		SetItemType(typeof(ShapeSampleDrawing));
		SetCategory(ResourceStrings.ResourceString313701783());
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override string GetToolName()
	{
		return ResourceStrings.LocalizedString001();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override string GetToolDescription()
	{
		return ResourceStrings.LocalizedString002();
	}

	protected override void OnChanged(System.EventArgs e)
	{
		base.OnChanged(e);
		if (!SelectionHelper.SelectOneOrWarn(true))
		{
			return;
		}

		List<StlModel> FStlInvals = PrintSession.GetModelsForView();
		if (!SelectionHelper.ReportItemsWithData(FStlInvals))
		{
			return;
		}

		// The busy indicator is shown only after both checks pass, so the early returns leave it
		// untouched.
		SelectionHelper.ShowBusy();
		CompositeNode fil = new CompositeNode();
		foreach (var i in FStlInvals)
		{
			// Only a model whose first child is a ConnectedMesh is processed; other models are
			// skipped without a message.
			FoldableMesh first = i.GetChildren().First();
			if (first is ConnectedMesh pattachement)
			{
				// On failure the message and model name are logged and that model gets no binding.
				// Successes are collected into one CompositeNode, so all rebuilt meshes go into a
				// single ApplyChanges call.
				StatusHolder wars = MeshBuilder2.BuildMesh(pattachement);
				if (wars.HasError)
				{
					AppBootstrap.GetLogger().ShowMessage(wars.Message + StringPool.GetString(313760844) + i.Name + StringPool.GetString(313757229));
				}
				else
				{
					fil.Add(new ItemBinding2(i, wars.Secondary));
				}
			}
		}

		// ApplyChanges runs only when at least one mesh was rebuilt.
		if (fil.HasChildren())
		{
			PrintSession.ActiveDocument.ApplyChanges(fil, false);
		}

		SelectionHelper.HideBusy();
	}
}

[MenuItem(CommandCategory.Move,
	"With this command the selected parts will be automatically aligned to the nearest pixel. You can select a point on the boundingbox and a multiple of pixels you want to align the part to. ",
	 0)]
internal sealed class PixelAlignCommand : DocumentBase
{
	public PixelAlignCommand() : base(StringPool.GetString(313643176))
	{
		SetTag(StringPool.GetString(313722389));
		SetDescription(StringPool.GetString(313733722));
		DefaultHeight = 1118;
		SetItemType(typeof(PixelAlignView));
		SetCategory(ResourceStrings.ResourceText325());
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override string GetToolName()
	{
		return ResourceStrings.GetText138();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override string GetToolDescription()
	{
		return ResourceStrings.GetText139();
	}

	protected override void OnChanged(System.EventArgs e)
	{
		base.OnChanged(e);
		// The grid command is raised only when the setting shows the grid as off.
		if (!PrintSession.GetAppSettings().ShowPixelGrid)
		{
			ToolbarCommands.ShowPixelGrid.RaiseChanged();
		}

		if (AppBootstrap.GetMainForm().IsActiveToolType<BoundingBoxEditor>())
		{
			Document wt = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313722389), false);
			var wtf = new BoundingBoxEditor(wt);
			Attach(wtf, wt);
		}
	}

	public CommandResult ApplyAlignment(OrientationSettings2 settings)
	{
		// Orthographic mode is held on while all objects move and switched off before the document
		// state is applied; the method always reports Success.
		PrintSession.IsOrthographic = true;
		foreach (StlModel model in settings.selectedObjects)
		{
			// Each offset comes from that model's own bounding-box point, so different objects can
			// move by different amounts.
			Vector32 offset = AlignFacesToPixelGrid.GetSnapOffset(model.GetBoundingBox().PointAt(settings.BoundingBoxPoint), settings.AlignToMultipleOfPixels);
			AlignFacesToPixelGrid.MoveObject(model, offset, false);
		}

		foreach (FLinkedCopy copy in settings.linkedCopies)
		{
			// Linked copies take the point from their outline instead of a model bounding box.
			Vector32 offset = AlignFacesToPixelGrid.GetSnapOffset(copy.CreateOutline(false).PointAt(settings.BoundingBoxPoint), settings.AlignToMultipleOfPixels);
			AlignFacesToPixelGrid.MoveObject(copy, offset, false);
		}

		PrintSession.IsOrthographic = false;
		PrintSession.ApplyDocumentState(false);
		return CommandResult.Success;
	}

	public override CommandResult Execute(params string[] darfyguyadfhuiafdauia)
	{
		var fk = new OrientationSettings2();
		// Arguments are checked by ValidateFilters on a fresh settings object, which then drives
		// ApplyAlignment like the interactive path.
		if (!fk.ValidateFilters(darfyguyadfhuiafdauia))
		{
			return CommandResult.InvalidArguments;
		}

		return ApplyAlignment(fk);
	}
}

internal sealed class LayerPreviewBuilder : ItemSequence, ILayerBuilder
{
	public LayerPreviewBuilder() : base(true, false, false)
	{
	}

	public void BuildLayers(List<StlModel> a, PrintProfile d)
	{
		// Both fallback paths call GenerateItems and return before LayersChangedEvent is published
		// here; only the formula path publishes it in this method.
		float maxHeight = TickHelper.GetMaxExtent(a);
		float thickness = d.GetLayerThicknessMm();
		float minHeight = TickHelper.GetMinExtent(a);
		if (string.IsNullOrEmpty(d.LayerThicknessFormula))
		{
			GenerateItems(d, maxHeight, thickness);
			return;
		}

		string formula = d.LayerThicknessFormula;
		int layerNr = 0;
		float z = 0f;
		int maxLayers = 100000;
		// The item list is cleared before the formula is compiled, so on a compile failure
		// GenerateItems must refill it.
		GetItems().Clear();
		var renderer = new TemplateRenderer(new Type[] { typeof(Machine), typeof(PrintProfile), typeof(LayerParameters), typeof(PrintJobOptions) });
		renderer.AddSource(PrintSession.GetCurrentMachine());
		renderer.AddSource(PrintSession.GetCurrentPrintProfile());
		renderer.AddSource(new LayerParameters(layerNr, 0f));
		renderer.AddSource(new PrintJobOptions(PrintSession.GetSlicer().ItemCount(), minHeight, maxHeight));
		// A non-empty string from CompileFormula is treated as an error and falls back to uniform
		// layers of the profile thickness.
		if (!renderer.CompileFormula(formula).Equals(string.Empty))
		{
			GenerateItems(d, maxHeight, thickness);
			return;
		}

		// Each pass supplies the current layer number and bottom height, takes the formula's value
		// as this layer's thickness and centres the layer half a thickness above z. A constant
		// 0.05 with maxHeight 0.12 gives layers at z 0, 0.05 and 0.10 with centres 0.025, 0.075
		// and 0.125. The 100000 cap bounds the loop if the thickness stays at or near zero.
		while (z < maxHeight && layerNr < maxLayers)
		{
			renderer.AddSource(new LayerParameters(layerNr, z));
			thickness = renderer.GetLastValue();
			var layer = new LayerInfo(thickness, z + 0.5f * thickness, layerNr);
			GetItems().Add(layer);
			z += thickness;
			layerNr++;
		}

		MessageBus.GetInstance().Publish<LayersChangedEvent>(new LayersChangedEvent());
	}

	public int GetExposureTime(int a, PrintProfile d, Machine o)
	{
		// The profile's fixed ExposureTime is used when no formula is set or the index is not
		// below the item count.
		if (string.IsNullOrEmpty(d.ExposureTimeFormula) || GetItems().Count <= a)
		{
			return d.ExposureTime;
		}

		string formula = d.ExposureTimeFormula;
		LayerInfo layer = GetItems()[a];
		float maxHeight = TickHelper.GetMaxExtent(PrintSession.GetSliceableModels(true));
		float minHeight = TickHelper.GetMinExtent(PrintSession.GetSliceableModels(true));
		var renderer = new TemplateRenderer(new Type[] { typeof(Machine), typeof(PrintProfile), typeof(LayerParameters), typeof(PrintJobOptions) });
		renderer.AddSource(PrintSession.GetCurrentMachine());
		renderer.AddSource(PrintSession.GetCurrentPrintProfile());
		// The formula sees the layer's centre height rather than its bottom.
		renderer.AddSource(new LayerParameters(a, layer.Center));
		renderer.AddSource(new PrintJobOptions(PrintSession.GetSlicer().ItemCount(), minHeight, maxHeight));
		float value = 0f;
		// An empty error string means success; the float result is truncated toward zero, so 7.9
		// becomes 7.
		if (renderer.EvaluateFormula(formula, out value).Equals(string.Empty))
		{
			return (int)value;
		}

		return d.ExposureTime;
	}

	public SKBitmap RenderLayer(int width, int height, SKColor background)
	{
		SKBitmap bitmap = SkiaHelpers.CreateBlankBitmap(width, height);
		using (var canvas = new SKCanvas(bitmap))
		{
			canvas.Clear(background);
			// With no layers the bitmap holds only the background colour.
			if (ItemCount() > 0)
			{
				int margin = 16;
				// Layers stack bottom-up inside a 16-pixel margin. With height 216 and 100 layers
				// each row is 1.84 px, and layer 0 starts at 216 - 1.84 - 16 = 198.16. drawHeight
				// keeps every row at least 1 px tall.
				float rowHeight = (height - 2 * margin) / (float)ItemCount();
				float drawHeight = Math.Max(1f, rowHeight);
				float maxThickness = GetItems().Max(x => x.Thickness);
				float minThickness = GetItems().Min(x => x.Thickness);
				using (var paint = new SKPaint())
				{
					for (int i = 0; i < ItemCount(); i++)
					{
						// t runs from 0.01 for the thickest layer to 0.99 for the thinnest. When
						// all thicknesses match the ratio has a zero denominator, so t is then set
						// to 1.
						float t = Math.Max(0.01f, Math.Min(0.99f, (maxThickness - GetItems()[i].Thickness) / (maxThickness - minThickness)));
						if (maxThickness - minThickness == 0f)
						{
							t = 1f;
						}

						float top = height - rowHeight * (1 + i) - margin;
						paint.Color = SkiaHelpers.LerpColor(t, SKColors.LightSkyBlue, SKColors.DarkBlue);
						canvas.DrawRect(0f, top, width, drawHeight, paint);
					}
				}
			}
		}

		return bitmap;
	}
}
