/*
 * Holds the scene's parameters as labelled setter fields and fills them each time a cell is drawn.
 * The constructor registers the page as "Scene" with a vertex and a fragment entry. RenderCell
 * loads the model matrix, then pushes the view, session state, application colors, selection state
 * and optional printability and boundary data through those fields. ResetProgram runs the base
 * reset and then invalidates the main form's viewport. RenderCell reads shared state from
 * PrintSession, its application settings and the main form, so their values at call time decide
 * what is sent.
 */
using System.Linq;
using MiteZa.objects;

internal sealed class LayerRenderer : SetupPage
{
	/// <summary>
	/// Each field wraps one parameter named by the label passed to its constructor, and RenderCell
	/// sends values through them. Several field names differ from their labels, so the label is
	/// what ties a field to its parameter.
	/// </summary>
	public ParameterSender TransformUniform = new ParameterSender("Show print platform");

	public ItemPositionSetter BaseColorUniform = new ItemPositionSetter("Platform color");

	public ItemPositionSetter SliceTopUniform = new ItemPositionSetter("Selection color");

	public ItemWeightUpdater ThicknessUniform = new ItemWeightUpdater("Platform x position");

	public ItemWeightUpdater OffsetUniform = new ItemWeightUpdater("Platform y position");

	public ValueWriter IndexFlag = new ValueWriter("Platform grid");

	public ValueWriter ShowFirstLayer = new ValueWriter("Platform grid first layer only");

	public ValueWriter IsSelected = new ValueWriter("Object face selected");

	public ItemPositionSetter FillColor = new ItemPositionSetter("Object face color");

	public ItemPositionSetter EdgeColor = new ItemPositionSetter("Object face color v2");

	public ItemPositionSetter TopColor = new ItemPositionSetter("Non critical area color");

	public ValueWriter DrawOutsideWarning = new ValueWriter("Draw area of the buildtable occupied by print objects");

	public ItemPositionSetter OutsideColor = new ItemPositionSetter("Area of the buildtable occupied by print objects");

	public SegmentTransformer OutlineTint = new SegmentTransformer("Edge color");

	public ItemWeightUpdater Width = new ItemWeightUpdater("Edge width");

	public ItemWeightUpdater ZOffset = new ItemWeightUpdater("Voxel size for area of the buildtable occupied by print objects");

	public ItemWeightUpdater SizeX = new ItemWeightUpdater("Voxel height for area of the buildtable occupied by print objects");

	public ValueWriter RenderPass = new ValueWriter("Highlight skipped layers");

	public SegmentTransformer BorderColor = new SegmentTransformer("Skipped layers color");

	public SegmentTransformer CriticalColor = new SegmentTransformer("Critical area color");

	public SegmentTransformer NonCriticalColor = new SegmentTransformer("Non critical area color");

	public SegmentTransformer FirstLayerTint = new SegmentTransformer("First layer color");

	public ValueWriter IsLocked = new ValueWriter("Show wireframe");

	public ItemWeightUpdater MinX = new ItemWeightUpdater("Wireframe threshold angle");

	public ItemWeightUpdater MinY = new ItemWeightUpdater("Clamp angle for z");

	public ItemPositionSetter PrintabilityColor = new ItemPositionSetter("Printability color");

	public ValueWriter DrawPrintability = new ValueWriter("Draw printability");

	public ItemPositionSetter PrintabilityTint = new ItemPositionSetter("Bottom printability color");

	public ItemPositionSetter PrintabilityHighlight = new ItemPositionSetter("Top printability color");

	public ItemWeightUpdater PrintabilityPhase1 = new ItemWeightUpdater("Inside border angle bottom");

	public ItemWeightUpdater PrintabilityPhase2 = new ItemWeightUpdater("Outside border angle bottom");

	public ItemWeightUpdater PrintabilityPhase3 = new ItemWeightUpdater("Inside border angle top");

	public ItemWeightUpdater PrintabilityPhase4 = new ItemWeightUpdater("Outside border angle top");

	public ItemWeightUpdater PrintabilityPhase5 = new ItemWeightUpdater("Fix angle bottom");

	public ItemWeightUpdater PrintabilityPhase6 = new ItemWeightUpdater("Fix angle top");

	public ItemWeightUpdater PrintabilityPhase7 = new ItemWeightUpdater("Fix distance");

	public ItemPositionSetter PrintabilityEdge = new ItemPositionSetter("Border line printability color");

	public ValueWriter IsEditable = new ValueWriter("Show slicing preview boundary");

	public ItemWeightUpdater MarginX = new ItemWeightUpdater("X");

	public ItemWeightUpdater MarginY = new ItemWeightUpdater("Y");

	public ItemPositionSetter SelectionHighlight = new ItemPositionSetter("Slicing preview boundary color");

	/// <summary>
	/// The base gets "Scene". The vertex entry is added with a label and two alternative strings,
	/// then the fragment entry with the page's own name.
	/// </summary>
	public LayerRenderer()
		: base("Scene")
	{
		string shaderName = "Scene";
		AddVertexShader("Reset display settings", new string[2] { "Clear", "Zurücksetzen" });
		AddFragmentShader(shaderName);
	}

	public void RenderCell(Matrix42 model, Matrix42 view, ColorValue color, RenderPass pass, float width, bool selected, BoundingBox3 bounds, bool highlighted, ColorValue? border, ImageFilter? filter)
	{
		// The model matrix is loaded before any parameter is sent; the view matrix is then wrapped
		// in a Category2 and sent with the flag true.
		Load(ref model);
		Category2 category = new Category2(view);
		TransformUniform.SendParameters(ref category, true);
		Vector32 vector = PrintSession.GetSliceRange();
		BaseColorUniform.ApplyPosition(ref vector);
		SliceTopUniform.ApplyPosition(ref PrintSession.SliceTop);
		RenderPass.SetValue((int)pass);
		ZOffset.SetItemWeight(PrintSession.UnsetZ);
		SizeX.SetItemWeight(PrintSession.GetCurrentMachine().SizeX);
		TopColor.ApplyPosition(ref PrintSession.BoundsLowerLimit);
		EdgeColor.ApplyPosition(ref PrintSession.BoundsUpperLimit);
		DrawOutsideWarning.SetValue(PrintSession.GetAppSettings().DrawOutsideBuildTableWarning);
		Vector32 outsideColor = SkiaHelpers.ToHsv(PrintSession.GetAppSettings().OutsideTableColor);
		OutsideColor.ApplyPosition(ref outsideColor);
		// The outline value starts as (-1, 0, 0, 1) and becomes (0, 0, 0, 1) when
		// PrintSession.IsAutoRotate is set.
		ColorValue outline = new ColorValue(-1f, 0f, 0f, 1f);
		if (PrintSession.IsAutoRotate)
		{
			outline = new ColorValue(0f, 0f, 0f, 1f);
		}
		OutlineTint.ApplyTransform(ref outline);
		// Fill precedence runs from the passed color, to a brightened color when highlighted, to
		// the selection color from settings when selected. Brightening multiplies each component
		// by 1.2 and caps it at 1, so 0.5 becomes 0.6 while 0.9 becomes 1.0.
		vector = color.ToVector3();
		if (highlighted)
		{
			vector = Vector32.Min(color.ToVector3() * 1.2f, Vector32.One);
		}
		if (selected)
		{
			vector = SkiaHelpers.ToHsv(PrintSession.GetAppSettings().SelectionColor);
		}
		FillColor.ApplyPosition(ref vector);
		Width.SetItemWeight(width);
		// Current time and elapsed time from GlHelper are sent on every call.
		ThicknessUniform.SetItemWeight(GlHelper.CurrentTime);
		OffsetUniform.SetItemWeight(GlHelper.ElapsedTime);
		// The index comes from the critical-area toolbar option but is forced to 0 whenever labels
		// or wireframe are shown.
		int index = ToolbarCommands.CriticalArea.GetOption();
		if (PrintSession.IsLabelVisible || PrintSession.IsWireframe)
		{
			index = 0;
		}
		IndexFlag.SetValue(index);
		IsLocked.SetValue(PrintSession.IsWireframe);
		MinX.SetItemWeight(PrintSession.SnapTolerance);
		MinY.SetItemWeight(PrintSession.MinimumZ);
		// Border precedence runs from (0, 0, 0, 1), to the border argument if one is given, to the
		// selection color when selected, which overrides both.
		ColorValue borderColor = new ColorValue(0f, 0f, 0f, 1f);
		if (border.HasValue)
		{
			borderColor = border.Value;
		}
		if (selected)
		{
			borderColor = SkiaHelpers.ToHsla(PrintSession.GetAppSettings().SelectionColor);
		}
		IsSelected.SetValue(selected);
		BorderColor.ApplyTransform(ref borderColor);
		ColorValue critical = SkiaHelpers.ToHsla(PrintSession.GetAppSettings().CriticalAreaColor);
		CriticalColor.ApplyTransform(ref critical);
		ColorValue nonCritical = SkiaHelpers.ToHsla(PrintSession.GetAppSettings().NonCriticalAreaColor);
		NonCriticalColor.ApplyTransform(ref nonCritical);
		ColorValue firstLayer = SkiaHelpers.ToHsla(PrintSession.GetAppSettings().FirstLayerColor);
		FirstLayerTint.ApplyTransform(ref firstLayer);
		ShowFirstLayer.SetValue(PrintSession.GetAppSettings().ShowFirstLayerColor);
		// Printability values are sent only when a filter is passed; without one, this call sends
		// nothing to those parameters. DrawPrintability is sent as 1 or 0, and the filter's counts
		// and atlas sizes are sent as weights.
		if (filter.HasValue)
		{
			DrawPrintability.SetValue(PrintSession.GetAppSettings().DrawPrintibility ? 1 : 0);
			Vector32 printability = SkiaHelpers.ToHsv(PrintSession.GetAppSettings().PrintabilityColor);
			PrintabilityColor.ApplyPosition(ref printability);
			vector = filter.Value.Min;
			PrintabilityTint.ApplyPosition(ref vector);
			vector = filter.Value.Max;
			PrintabilityHighlight.ApplyPosition(ref vector);
			PrintabilityPhase1.SetItemWeight(filter.Value.Columns);
			PrintabilityPhase2.SetItemWeight(filter.Value.Rows);
			PrintabilityPhase3.SetItemWeight(filter.Value.LayerCount);
			PrintabilityPhase4.SetItemWeight(filter.Value.TilesPerRow);
			PrintabilityPhase5.SetItemWeight(filter.Value.TilesPerColumn);
			PrintabilityPhase6.SetItemWeight(filter.Value.AtlasWidth);
			PrintabilityPhase7.SetItemWeight(filter.Value.AtlasHeight);
			vector = filter.Value.CellSize;
			PrintabilityEdge.ApplyPosition(ref vector);
		}
		// A null bounds skips sending the boundary minimum.
		if (bounds != null)
		{
			vector = bounds.GetMin();
			SelectionHighlight.ApplyPosition(ref vector);
		}
		// The boundary is editable only under all of these conditions: snapping is on, the cell is
		// selected or exactly one visible model has mode 0, and the main form exists with no
		// selected items, no selection outline and no custom tool active. Every other path sends
		// false. MarginX and MarginY are sent only while snapping is on.
		if (PrintSession.IsSnapEnabled)
		{
			if (selected || PrintSession.Models.Count((StlModel stl) => stl.GetMode() == 0 && stl.IsVisible) == 1)
			{
				bool canEdit = false;
				// GetMainForm is checked for null before its viewport is read; with no main form,
				// canEdit stays false.
				if (AppBootstrap.GetMainForm() != null && AppBootstrap.GetMainForm().Viewport.Selection.GetItemCount() == 0 && AppBootstrap.GetMainForm().Viewport.GetSelectionOutline().Count == 0 && !PrintSession.IsCustomToolActive())
				{
					canEdit = true;
				}
				IsEditable.SetValue(canEdit);
			}
			else
			{
				IsEditable.SetValue(false);
			}
			MarginX.SetItemWeight(ImageEditorPage.ScaleLimit);
			MarginY.SetItemWeight(ImageEditorPage.ScaleValue);
		}
		else
		{
			IsEditable.SetValue(false);
		}
	}

	/// <summary>
	/// The base reset runs first; only then is the main form's viewport invalidated with the
	/// argument true.
	/// </summary>
	public override void ResetProgram()
	{
		base.ResetProgram();
		AppBootstrap.GetMainForm().Viewport.Invalidate(true);
	}
}
