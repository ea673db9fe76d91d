/*
 * Provides a mesh menu command that activates a face-painting tool, a shader setup page that feeds
 * viewport state into named shader parameters, a plain holder of title, identifier and icon, and
 * an icon drawn in fractional coordinates. The command's OnChanged installs the tool controller.
 * When a GroupedExportPanel tool is active, it also attaches a panel whose secondary click fires
 * on the tool's enter action. OnFinished is handed to the controller and clears the command's
 * active state.
 */
using System;
using SkiaSharp;
using System.IO;
using System.Linq;
using BridgeTypes;
using SyleLia;
using MiteZa;
using MiteZa.code;
using MiteZa.fobject;
using MiteZa.objects;
using FTools;
using FileInfo = System.IO.FileInfo;

[MenuItemAttribute(CommandCategory.Mesh, "\r\nThe remove faces command allows you to remove faces from a mesh. Optionally you can split the mesh into it's disjoint pieces. \r\nThis allows you to split meshes on a line drawn over the faces.\r\n")]
internal sealed class RemoveFacesCommand : DocumentBase
{
	/// <summary>
	/// Name, tag and description all come from string pool entries, and GaugeFaceDrawing is set as
	/// the item type.
	/// </summary>
	public RemoveFacesCommand()
		: base(StringPool.GetString(313781512))
	{
		SetTag(StringPool.GetString(313732886));
		SetDescription(StringPool.GetString(313701712));
		DefaultHeight = 1067;
		SetItemType(typeof(GaugeFaceDrawing));
	}

	public override string GetToolName()
	{
		return ResourceStrings.ResourceString313732886();
	}

	public override string GetToolDescription()
	{
		return ResourceStrings.ResourceString313701712();
	}

	protected override void OnChanged(EventArgs e)
	{
		base.OnChanged(e);
		PaintToolController controller = new PaintToolController(DeviceRole.Faces, OnFinished, null);

		// Highlighting, activation and the panel setup happen only if the session accepts the
		// controller as its active tool.
		if (PrintSession.SetActiveTool(controller, false))
		{
			SetHighlighted(true);
			SetActive(true);
			if (AppBootstrap.GetMainForm().IsActiveToolType<GroupedExportPanel>())
			{
				// The document opened under the tool's tag string is shared by the new panel and
				// Attach.
				Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313732886), false);
				GroupedExportPanel panel = new GroupedExportPanel(document);
				// The tool's enter action triggers the panel's secondary click.
				controller.SetOnEnter(new global::System.Action(panel.RaiseSecondaryClick));
				Attach(panel, document);
			}
		}
	}

	/// <summary>
	/// Passed to the controller as its completion callback.
	/// </summary>
	public void OnFinished()
	{
		SetActive(false);
	}
}

/// <summary>
/// Shader setup page whose fields are named parameters, filled on each call to UpdateParameters.
/// </summary>
internal sealed class ViewportPreferences : SetupPage
{
	public SegmentTransformer baseColorParameter = new SegmentTransformer(StringPool.GetString(313657430));

	public SegmentTransformer adjacentSelectionColor = new SegmentTransformer(StringPool.GetString(313660932));

	public ItemPositionSetter viewDirection = new ItemPositionSetter(StringPool.GetString(313657570));

	public ValueWriter showGridParameter = new ValueWriter(StringPool.GetString(313661169));

	public ValueWriter smoothShadingParameter = new ValueWriter(StringPool.GetString(313661152));

	public ValueWriter objectCountParameter = new ValueWriter(StringPool.GetString(313662522));

	public ValueWriter selectionModeParameter = new ValueWriter(StringPool.GetString(313661137));

	public ValueWriter primitiveCountParameter = new ValueWriter(StringPool.GetString(313661109));

	public ValueWriter displayModeParameter = new ValueWriter(StringPool.GetString(313661091));

	public ViewportPreferences()
		: base(StringPool.GetString(313661073))
	{
		AddVertexShader(StringPool.GetString(313660048), new string[4]
		{
			StringPool.GetString(313657015),
			StringPool.GetString(313656997),
			StringPool.GetString(313662546),
			StringPool.GetString(313662534)
		});
		string s = StringPool.GetString(313661306);
		AddFragmentShader(s);
	}

	public void UpdateParameters(Matrix42 transform, ColorValue viewPos, uint drawFlags, int selectionMode, RenderPass supportType)
	{
		Load(ref transform);
		baseColorParameter.ApplyTransform(ref viewPos);
		// The adjacent selection color is read from settings and converted with ToHsla before
		// upload.
		ColorValue argb = SkiaHelpers.ToHsla(PrintSession.GetAppSettings().SupportAdjacentSelectionColor);
		adjacentSelectionColor.ApplyTransform(ref argb);
		// The slice range vector is what the viewDirection parameter receives.
		Vector32 magnification = PrintSession.GetSliceRange();
		viewDirection.ApplyPosition(ref magnification);
		showGridParameter.SetValue(PrintSession.History.IsInteracting);
		// True while the user is interacting or while RenderableMesh reports rendering.
		smoothShadingParameter.SetValue(PrintSession.History.IsInteracting || RenderableMesh.IsRendering);
		// Outside picking mode drawFlags are zeroed, so objectCountParameter receives 0.
		if (!PrintSession.PickingMode)
		{
			drawFlags = 0u;
		}
		objectCountParameter.SetValue((int)drawFlags);
		selectionModeParameter.SetValue(selectionMode);
		displayModeParameter.SetValue((int)StructureModel.GetLatticeMode());
		primitiveCountParameter.SetValue((int)supportType);
	}

	public override void ResetProgram()
	{
		base.ResetProgram();
	}
}

/// <summary>
/// Holds a display name, an identifier and an optional icon for list display.
/// </summary>
internal sealed class ImageListItem : PlatformBase
{
	private string displayName;

	private SKBitmap icon;

	private string identifier = string.Empty;

	public ImageListItem(string _title, string _description)
	{
		SetDisplayName(_title);
		SetIdentifier(_description);
	}

	public ImageListItem(string _title, string _description, SKBitmap _icon)
	{
		SetDisplayName(_title);
		SetIdentifier(_description);
		Icon = _icon;
	}

	public string ReadIdentifier()
	{
		return identifier;
	}

	public void SetIdentifier(string _value)
	{
		identifier = _value;
	}

	public string ReadDisplayName()
	{
		return displayName;
	}

	public void SetDisplayName(string _value)
	{
		displayName = _value;
	}

	public SKBitmap Icon
	{
		get
		{
			return icon;
		}
		set
		{
			icon = value;
		}
	}

	/// <summary>
	/// The size argument is ignored; the same icon, or null, is returned.
	/// </summary>
	public SKBitmap GetIcon(int _size)
	{
		if (Icon == null)
		{
			return null;
		}
		return Icon;
	}

	public string GetName()
	{
		return ReadDisplayName();
	}

	public string GetId()
	{
		// The identifier is the value the constructors take as the description argument.
		return ReadIdentifier().ToString();
	}
}

/// <summary>
/// Positions and sizes are fractions between 0 and 1, and later shapes draw over earlier ones.
/// </summary>
internal sealed class MeshIconDrawing : GlyphRenderer
{
	protected override void Initialize()
	{
		ForegroundColor();
		DrawRectangle(0.2f, 0.1f, 0.6f, 0.6f, SKColors.LightGray, false, 1f);
		DrawLine(0.25f, 0.6f, 0.25f, 0.7f, SKColors.Gray, 1f);
		DrawLine(0.75f, 0.6f, 0.75f, 0.7f, SKColors.Gray, 1f);
		DrawRectangle(0.35f, 0.15f, 0.3f, 0.2f, SKColors.Gray, false, 1f);
		DrawRectangle(0.4f, 0.2f, 0.1f, 0.15f, UiTheme.GetOutlineColor(), false, 1f);
		DrawRectangle(0.5f, 0.2f, 0.1f, 0.15f, UiTheme.GetFillColor(), false, 1f);
		DrawRectangle(0.4f, 0.55f, 0.3f, 0.15f, UiTheme.GetOutlineColor(), false, 1f);
		DrawFilledOval(UiTheme.GetFillColor(), 0.4f, 0.45f, 0.3f, 0.2f);
		DrawRectangle(0.2f, 0.7f, 0.6f, 0.25f, SKColors.Gray, false, 1f);
		DrawRectangle(0.4f, 0.75f, 0.2f, 0.1f, SKColors.LightGray, false, 1f);
	}
}
