/*
 * Builds a side panel that scales the models in view by a uniform factor, by per-axis sizes, by
 * per-axis shrinkage factors or by a fit action. RefreshPanel reads the current transforms and
 * bounding boxes into the inputs. Every edit goes through ApplyScale, which transforms each model
 * about its base center, applies the document state and calls RefreshPanel again. The inherited
 * isLoaded flag is raised while RefreshPanel writes values, so the value-changed handlers and
 * ApplyScale ignore those writes instead of rescaling. Selection changes arrive through the
 * message bus and also trigger RefreshPanel.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class ScalePage : ComponentBase
{
	private Label2 scaleTitle;

	private Label2 sizeTitle;

	private Label2 shrinkageTitle;

	private Label2 fitTitle;

	private GridLayout scaleGrid;

	private GridLayout sizeGrid;

	private GridLayout shrinkageGrid;

	private GridLayout fitGrid;

	private NumericInput uniformScaleInput;

	private StatusLabel uniformScaleLabel;

	private NumericInput shrinkageXInput;

	private NumericInput shrinkageYInput;

	private NumericInput shrinkageZInput;

	private IFileEntry loadShrinkageButton;

	private IFileEntry applyShrinkageButton;

	private StatusLabel shrinkageXLabel;

	private StatusLabel shrinkageYLabel;

	private StatusLabel shrinkageZLabel;

	private NumericInput sizeXInput;

	private NumericInput sizeYInput;

	private NumericInput sizeZInput;

	private IPreviewItem keepProportionsToggle;

	private NumericInput fitSizeInput;

	private NumericInput fitCountInput;

	private IFileEntry fitButton;

	private IFileEntry resetButton;

	private IFileEntry inchButton;

	public ScalePage(Document document)
		: base(document, ToolbarCommands.Scale)
	{
		document.IsCompact(true);
		Initialize();
		secondaryControl.SetIsLocked(false);
		MessageBus.GetInstance().Subscribe<SelectionChangedMessage>(OnSelectionChanged, GetInstanceId());
		// Fills the inputs from the current selection, then sets the shrinkage labels, which
		// RefreshPanel itself never updates.
		RefreshPanel();
		UpdateShrinkageLabels();
	}

	/// <summary>
	/// Four groups: uniform scale with reset and inch buttons, size per axis, shrinkage per axis
	/// and fit. Scale and shrinkage factors use the profile page's number range and step (it edits
	/// the same shrinkage values) and start at 1; sizes take the move range of ToolStripParameter;
	/// the fit margin and copy count take the array-copies panel's spacing and copies inputs. Axis
	/// inputs carry the axis letter as their unit, as the array-copies counts do.
	/// </summary>
	protected override void CreateControls()
	{
		BuildThreeColumnLayout();
		string x = StringPool.GetString(313602106);
		string y = StringPool.GetString(313602098);
		string z = StringPool.GetString(313602090);
		scaleTitle = AppBootstrap.ViewRegistry.CreateGroupItem(ToolbarCommands.Scale.GetToolName(), null);
		sizeTitle = AppBootstrap.ViewRegistry.CreateGroupItem(string.Empty, null);
		shrinkageTitle = AppBootstrap.ViewRegistry.CreateGroupItem(string.Empty, null);
		fitTitle = AppBootstrap.ViewRegistry.CreateGroupItem(string.Empty, null);
		scaleGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
		sizeGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
		shrinkageGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
		fitGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
		uniformScaleInput = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), 1f, -100000f, 100000f, 0.01f, string.Empty);
		uniformScaleLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
		resetButton = AppBootstrap.ViewRegistry.CreateFileEntry(null, string.Empty, null, null);
		inchButton = AppBootstrap.ViewRegistry.CreateFileEntry(null, string.Empty, null, null);
		sizeXInput = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), 1f, -10000f, 10000f, 0.01f, x);
		sizeYInput = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), 1f, -10000f, 10000f, 0.01f, y);
		sizeZInput = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), 1f, -10000f, 10000f, 0.01f, z);
		keepProportionsToggle = AppBootstrap.ViewRegistry.CreatePreviewItem(Guid.NewGuid().ToString(), string.Empty, false, string.Empty);
		shrinkageXInput = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), 1f, -100000f, 100000f, 0.01f, x);
		shrinkageYInput = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), 1f, -100000f, 100000f, 0.01f, y);
		shrinkageZInput = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), 1f, -100000f, 100000f, 0.01f, z);
		shrinkageXLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
		shrinkageYLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
		shrinkageZLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
		loadShrinkageButton = AppBootstrap.ViewRegistry.CreateFileEntry(null, string.Empty, null, null);
		applyShrinkageButton = AppBootstrap.ViewRegistry.CreateFileEntry(null, string.Empty, null, null);
		fitSizeInput = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), 3f, -1000f, 1000f, 0.1f, StringPool.GetString(313765065));
		// The copy count starts at 2 with a minimum of 1 and a step of 1.
		fitCountInput = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), 2f, 1f, 1000f, 1f, StringPool.GetString(313760863));
		// Zero decimals show the copy count as a whole number; the fit handler still truncates the
		// value with an int cast.
		fitCountInput.SetDecimals(0);
		fitButton = AppBootstrap.ViewRegistry.CreateFileEntry(null, string.Empty, null, null);
		scaleGrid.AddColumns(50f, 50f);
		scaleGrid.AddRow(uniformScaleInput, uniformScaleLabel);
		scaleGrid.AddRow(resetButton, inchButton);
		scaleTitle.AddChild(scaleGrid);
		sizeGrid.AddColumns(100f);
		sizeGrid.AddRow(sizeXInput);
		sizeGrid.AddRow(sizeYInput);
		sizeGrid.AddRow(sizeZInput);
		sizeGrid.AddRow(keepProportionsToggle);
		sizeTitle.AddChild(sizeGrid);
		shrinkageGrid.AddColumns(50f, 50f);
		shrinkageGrid.AddRow(shrinkageXInput, shrinkageXLabel);
		shrinkageGrid.AddRow(shrinkageYInput, shrinkageYLabel);
		shrinkageGrid.AddRow(shrinkageZInput, shrinkageZLabel);
		shrinkageGrid.AddRow(loadShrinkageButton, applyShrinkageButton);
		shrinkageTitle.AddChild(shrinkageGrid);
		fitGrid.AddColumns(100f);
		fitGrid.AddRow(fitSizeInput);
		fitGrid.AddRow(fitCountInput);
		fitGrid.AddRow(fitButton);
		fitTitle.AddChild(fitGrid);
		source.AddItems(new INamedObject[] { scaleTitle, sizeTitle, shrinkageTitle, fitTitle, layout });
	}

	protected override void OnInitialized()
	{
		resetButton.AddNameChanged(OnResetScale);
		inchButton.AddNameChanged(OnInchToMm);
		applyShrinkageButton.AddNameChanged(OnApplyShrinkage);
		uniformScaleInput.AddValueChanged(OnUniformScaleChanged);
		loadShrinkageButton.AddNameChanged(OnLoadShrinkage);
		sizeXInput.AddValueChanged(OnSizeXChanged);
		sizeYInput.AddValueChanged(OnSizeYChanged);
		sizeZInput.AddValueChanged(OnSizeZChanged);
		fitButton.AddNameChanged(delegate
		{
			// Fits only the first model in view. The count is cast to int and clamped to at least
			// 1, so 2.7 becomes 2. The refresh steps that follow match the end of ApplyScale.
			MiteZa.objects.StlModel model = PrintSession.GetModelsForView().FirstOrDefault();
			if (model != null)
			{
				PrintSession.IsOrthographic = true;
				model.FitToViewport(fitSizeInput.GetValue(), true, Math.Max(1, (int)fitCountInput.GetValue()), true);
				PrintSession.IsOrthographic = false;
				PrintSession.ApplyDocumentState(false);
				RefreshPanel();
				PrintSession.UpdateModelCounts();
				MessageBus.GetInstance().Publish(new ToggleOptions(true, false, false, true, false, true));
			}
		});
		shrinkageXInput.AddValueChanged(OnShrinkageValueChanged);
		shrinkageYInput.AddValueChanged(OnShrinkageValueChanged);
		shrinkageZInput.AddValueChanged(OnShrinkageValueChanged);
	}

	private void OnLoadShrinkage(object sender, EventArgs e)
	{
		// Copies the current print profile's per-axis shrinkage factors into the inputs; nothing
		// is scaled until the apply button is pressed.
		shrinkageXInput.SetValue(PrintSession.GetCurrentPrintProfile().ShrinkageScaleX);
		shrinkageYInput.SetValue(PrintSession.GetCurrentPrintProfile().ShrinkageScaleY);
		shrinkageZInput.SetValue(PrintSession.GetCurrentPrintProfile().ShrinkageScaleZ);
		// When the profile has shrinkage correction enabled, a notice is shown as well.
		if (PrintSession.GetCurrentPrintProfile().ShrinkageScaleCorrection)
		{
			AppBootstrap.GetLogger().ShowNotice(ResourceStrings.LocalizedString0762());
		}
	}

	private void OnShrinkageValueChanged(object sender, EventArgs e)
	{
		// Labels follow edits made outside RefreshPanel; writes during RefreshPanel are skipped
		// here.
		if (!isLoaded)
		{
			UpdateShrinkageLabels();
		}
	}

	private void UpdateShrinkageLabels()
	{
		// Each label is a pooled prefix, the factor formatted with a pooled format string, and a
		// pooled suffix; uniformScaleLabel uses the same pattern.
		shrinkageXLabel.SetText(StringPool.GetString(313759784) + shrinkageXInput.GetValue().ToString(StringPool.GetString(313764334)) + StringPool.GetString(313762152));
		shrinkageYLabel.SetText(StringPool.GetString(313759784) + shrinkageYInput.GetValue().ToString(StringPool.GetString(313764334)) + StringPool.GetString(313762152));
		shrinkageZLabel.SetText(StringPool.GetString(313759784) + shrinkageZInput.GetValue().ToString(StringPool.GetString(313764334)) + StringPool.GetString(313762152));
	}

	private void OnApplyShrinkage(object sender, EventArgs e)
	{
		float scaleX = shrinkageXInput.GetValue();
		float scaleY = shrinkageYInput.GetValue();
		float scaleZ = shrinkageZInput.GetValue();
		// Factors of exactly 1 on every axis would leave the models unchanged, so the transform
		// and refresh are skipped.
		if (scaleX != 1f || scaleY != 1f || scaleZ != 1f)
		{
			ApplyScale(scaleX, scaleY, scaleZ, false, false);
		}
		// The inputs go back to 1 after applying, so pressing apply again does not stack the same
		// shrinkage: 1.02 applied twice would give 1.0404.
		shrinkageXInput.SetValue(1f);
		shrinkageYInput.SetValue(1f);
		shrinkageZInput.SetValue(1f);
	}

	private void OnInchToMm(object sender, EventArgs e)
	{
		// This is a relative factor of 25.4 millimetres per inch on every axis, so a model 2 units
		// wide becomes 50.8.
		float factor = 25.4f;
		ApplyScale(factor, factor, factor, false, false);
	}

	protected override void OnSecondaryChanged(object sender, EventArgs e)
	{
	}

	protected override void RefreshPanel()
	{
		// The flag stays raised for the whole refresh, so the SetValue calls below do not reach
		// ApplyScale or the size handlers; it is cleared at the end.
		isLoaded = true;
		// The fit group stays hidden unless the case-1 branch shows it again.
		fitTitle.SetIsVisible(false);
		switch (PrintSession.GetModelCountCategory())
		{
		// Category 0 hides the scale and size groups and resets the inputs to 1.
		case 0:
			scaleTitle.SetIsVisible(false);
			sizeTitle.SetIsVisible(false);
			uniformScaleInput.SetValue(1f);
			sizeXInput.SetValue(1f);
			sizeYInput.SetValue(1f);
			sizeZInput.SetValue(1f);
			break;
		case 1:
		{
			scaleTitle.SetIsVisible(true);
			sizeTitle.SetIsVisible(true);
			fitTitle.SetIsVisible(true);
			// The X entry of the first child's transform is shown as the uniform scale, and this
			// model's bounding box fills the size inputs.
			MiteZa.objects.StlModel model = PrintSession.GetModelsForView().First();
			Vector32 transform = model.GetChildren().First().GetTransformMatrix();
			uniformScaleInput.SetValue(transform.VectorX);
			sizeXInput.SetValue(model.GetBoundingBox().Size().VectorX);
			sizeYInput.SetValue(model.GetBoundingBox().Size().VectorY);
			sizeZInput.SetValue(model.GetBoundingBox().Size().Z);
			break;
		}
		default:
		{
			List<MiteZa.objects.StlModel> models = PrintSession.GetModelsForView();
			List<float> scalesX = new List<float>();
			List<float> scalesY = new List<float>();
			List<float> scalesZ = new List<float>();
			foreach (MiteZa.objects.StlModel item in models)
			{
				Vector32 transform = item.GetChildren().First().GetTransformMatrix();
				// Rounding to four decimals keeps float noise from counting as different scales:
				// 1.00004 and 0.99996 both become 1.
				float scaleX = (float)Math.Round(transform.VectorX, 4);
				float scaleY = (float)Math.Round(transform.VectorY, 4);
				float scaleZ = (float)Math.Round(transform.Z, 4);
				CoreExtensions.AddIfMissing(scalesX, scaleX);
				CoreExtensions.AddIfMissing(scalesY, scaleY);
				CoreExtensions.AddIfMissing(scalesZ, scaleZ);
			}
			// The total is 3 when each list holds a single value, as when all models share their
			// rounded scales. In that case the shared X value is shown; otherwise the field shows
			// 1.
			if (scalesX.Count + scalesY.Count + scalesZ.Count == 3)
			{
				uniformScaleInput.SetValue(scalesX[0]);
			}
			else
			{
				uniformScaleInput.SetValue(1f);
			}
			// Sizes show the combined bounds of all models, but the size group is hidden in this
			// case; the size handlers measure only the first model's box.
			BoundingBox3 bounds = new BoundingBox3(models, false);
			sizeXInput.SetValue(bounds.Size().VectorX);
			sizeYInput.SetValue(bounds.Size().VectorY);
			sizeZInput.SetValue(bounds.Size().Z);
			scaleTitle.SetIsVisible(true);
			sizeTitle.SetIsVisible(false);
			break;
		}
		}
		// The label follows the value just written to the input.
		uniformScaleLabel.SetText(StringPool.GetString(313759784) + uniformScaleInput.GetValue().ToString(StringPool.GetString(313764334)) + StringPool.GetString(313762152));
		isLoaded = false;
	}

	private void OnSelectionChanged(SelectionChangedMessage message)
	{
		RefreshPanel();
	}

	private void OnSizeZChanged(object sender, EventArgs e)
	{
		if (!isLoaded)
		{
			MiteZa.objects.StlModel model = PrintSession.GetModelsForView().First();
			// The typed size over the first model's current Z size gives the factor, so typing 30
			// for a model 20 high gives 1.5. X and Y take the same factor only when
			// keep-proportions is on; otherwise they stay at 1.
			float ratio = sizeZInput.GetValue() / model.GetBoundingBox().Size().Z;
			float scaleX = (keepProportionsToggle.GetValue() ? ratio : 1f);
			float scaleY = (keepProportionsToggle.GetValue() ? ratio : 1f);
			ApplyScale(scaleX, scaleY, ratio, false, false);
		}
	}

	private void OnSizeYChanged(object sender, EventArgs e)
	{
		if (!isLoaded)
		{
			MiteZa.objects.StlModel model = PrintSession.GetModelsForView().First();
			// This is the Y counterpart of the Z handler. The size group is visible only in
			// RefreshPanel's case 1, which fills it from this same first model.
			float ratio = sizeYInput.GetValue() / model.GetBoundingBox().Size().VectorY;
			float scaleX = (keepProportionsToggle.GetValue() ? ratio : 1f);
			float scaleZ = (keepProportionsToggle.GetValue() ? ratio : 1f);
			ApplyScale(scaleX, ratio, scaleZ, false, false);
		}
	}

	private void OnSizeXChanged(object sender, EventArgs e)
	{
		if (!isLoaded)
		{
			MiteZa.objects.StlModel model = PrintSession.GetModelsForView().First();
			// This is the X counterpart. The factor is relative, so typing the current size gives
			// a ratio of 1 and leaves the model as it is.
			float ratio = sizeXInput.GetValue() / model.GetBoundingBox().Size().VectorX;
			float scaleY = (keepProportionsToggle.GetValue() ? ratio : 1f);
			float scaleZ = (keepProportionsToggle.GetValue() ? ratio : 1f);
			ApplyScale(ratio, scaleY, scaleZ, false, false);
		}
	}

	private void OnUniformScaleChanged(object sender, EventArgs e)
	{
		if (!isLoaded)
		{
			// Passing toAbsolute makes the typed value a target scale rather than a multiplier:
			// typing 2 on a model at 1.5 applies 2 / 1.5 ≈ 1.333.
			float scale = uniformScaleInput.GetValue();
			ApplyScale(scale, scale, scale, true, false);
		}
	}

	private void OnResetScale(object sender, EventArgs e)
	{
		// Absolute per-axis mode divides each axis by its own current entry, so all three return
		// to 1 even when they differ.
		ApplyScale(1f, 1f, 1f, true, true);
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	protected override void OnActiveChanged(bool active)
	{
		base.OnActiveChanged(active);
		// Only the scale, size and fit groups follow the active state; the shrinkage group is not
		// touched here.
		scaleTitle.SetIsVisible(active);
		sizeTitle.SetIsVisible(active);
		fitTitle.SetIsVisible(active);
	}

	private void ApplyScale(float x, float y, float z, bool toAbsolute, bool perAxis)
	{
		// Calls made while RefreshPanel is writing values do nothing, so programmatic writes never
		// rescale.
		if (isLoaded)
		{
			return;
		}
		PrintSession.IsOrthographic = true;
		foreach (MiteZa.objects.StlModel item in PrintSession.GetModelsForView())
		{
			float scaleX = x;
			float scaleY = y;
			float scaleZ = z;
			// Turns a target scale into a factor relative to this model's current transform.
			// Without perAxis, the X-derived factor is used on all three axes.
			if (toAbsolute)
			{
				Vector32 transform = item.GetChildren().FirstOrDefault().GetTransformMatrix();
				scaleX = x / transform.VectorX;
				scaleY = scaleX;
				scaleZ = scaleY;
				if (perAxis)
				{
					scaleY = y / transform.VectorY;
					scaleZ = z / transform.Z;
				}
			}
			item.GetClipBox().GetMin();
			// Scaling is centered on the bounding-box center moved down to the base height, so
			// that point stays fixed.
			Vector32 center = item.GetBoundingBox().Center();
			center.Z = item.GetBaseHeight();
			Matrix42.CreateScale(scaleX, scaleY, scaleZ, center);
			item.TransformChildren(scaleX, scaleY, scaleZ, center);
		}
		PrintSession.IsOrthographic = false;
		// After every model is transformed, the document state is applied, RefreshPanel reads back
		// the new scale and sizes, counts are updated and a ToggleOptions message is published.
		PrintSession.ApplyDocumentState(false);
		RefreshPanel();
		PrintSession.UpdateModelCounts();
		MessageBus.GetInstance().Publish(new ToggleOptions(true, false, false, true, false, true));
	}
}
