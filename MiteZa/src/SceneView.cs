/*
 * Drives an OpenGL 3D scene view hosted by an IModelItem. It wires host events to paint, pointer
 * and wheel handlers, creates GL state and helper meshes once in OnLoaded, and on each paint runs
 * a fixed pass order: background, stencil cross-sections, models, selection and helpers, gizmos,
 * then screen-space overlays. Camera state lives in PrintSession, with SliceTop as eye, MinPoint
 * as target, SliceBottom as up, plus CameraDistance and scale factors. The mouse, wheel and
 * space-mouse handlers change that state and then call ApplyProjection to rebuild the view and
 * projection transforms. A pick buffer maps pixels to IDs for hover, clicks and rubber-band
 * selection, and helper geometry added through the Add methods is cleared either on every accepted
 * pointer move (ResetScene) or on demand (ClearTransient).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;
using Timer = System.Timers.Timer;
using SkiaSharp;
using MiteZa.objects;

/// <summary>
/// DrawBitmap, AddPreview and AddNodes act on AppBootstrap.GetMainForm().Canvas rather than on this
/// instance, so they change this object's state only when it is that canvas.
/// </summary>
internal sealed class SceneView
{
	/// <summary>
	/// The host supplies several things: the view size through GetPriority and GetOrder, the UI
	/// scale through GetOpacity, the bounds that WrapCursor shifts, and the Validate, Refresh and
	/// Reset calls made around each frame.
	/// </summary>
	private readonly IModelItem host;

	/// <summary>
	/// OnChanged sets this after initialisation. The next DrawScene sees it and calls Refresh,
	/// which clears it, so the resize work always runs inside a draw pass.
	/// </summary>
	public bool resizePending;

	/// <summary>
	/// Static, so every instance shares it. OnLoaded, DrawScene and Shutdown set it to true on
	/// entry and back to false at their ends.
	/// </summary>
	public static bool isRendering;

	/// <summary>
	/// Maps pointer coordinates to the 2D vectors that Rotate passes to Atan2: ToSymmetricPoint for
	/// X and ToMirroredPoint for Y.
	/// </summary>
	private DragTracker sceneLayout;

	/// <summary>
	/// A 250 ms timer that every camera wheel step restarts. While it is Enabled, IsAnimating
	/// reports true. OnIdleTick stops it on the first Elapsed and requests a full redraw.
	/// </summary>
	private Timer idleTimer;

	/// <summary>
	/// Created by BuildSliceSlider during BuildOverlays, so it stays null until the first drawn
	/// frame. ApplyProjection, IsAnimating and the SetSlice methods check for null before using it.
	/// </summary>
	private PagedSlider sliceSlider;

	private TextLabel noticeLabel;

	/// <summary>
	/// Progress widget that is shown and updated through SetStatusPanelVisible and
	/// SetStatusProgress.
	/// </summary>
	private ProgressBadge statusBadge;

	/// <summary>
	/// Screen-space widgets. DrawOverlays sorts them by Rank, but the pointer handlers walk them in
	/// stored order, and the workflow methods insert panels at indices 0 and 1.
	/// </summary>
	private List<LayoutElement> overlays;

	/// <summary>
	/// Pick-buffer ID under the pointer, written by UpdateHover. Only a change of value triggers a
	/// redraw.
	/// </summary>
	public uint hoveredId;


	/// <summary>
	/// Millisecond timestamp (DateTime ticks / 10000) of the last pointer move that ThrottleMove
	/// let through.
	/// </summary>
	private long lastMoveTime;

	/// <summary>
	/// Accumulator that ThrottleMove compares against 40 ms. Its starting value of 41 already
	/// passes that check.
	/// </summary>
	private long moveElapsed = 41L;

	/// <summary>
	/// Off-screen ID buffer kept at the viewport size. It is marked dirty when the scene or the
	/// size changes and refilled by RefreshIfDirty at the end of DrawScene.
	/// </summary>
	private DragLimits pickBuffer;

	/// <summary>
	/// Exposed through SelectionSet(). When a pick-buffer ID is one of its cube faces, a press
	/// starts a rotate drag and a still click snaps the view.
	/// </summary>
	private ViewCubeController viewCube = new ViewCubeController();

	/// <summary>
	/// Set at press time to choose the camera drag that OnMouseMove runs. OnMouseUp clears it, and
	/// IsAnimating reads it.
	/// </summary>
	private bool isRotating;

	private bool isPanning;

	/// <summary>
	/// Segments added by AddLabelAt. ResetScene clears them on every accepted pointer move.
	/// </summary>
	private LineVertexBuffer nodeLines;

	/// <summary>
	/// Segments and polygons added by AddLabel and AddMarkerMesh. They survive pointer moves and
	/// are cleared only by ClearTransient.
	/// </summary>
	private LineVertexBuffer outlineLines;

	/// <summary>
	/// Points added by AddPoint and drawn at size 20 in NodeColor. ResetScene clears them.
	/// </summary>
	private VertexBuffer2 nodePoints;

	/// <summary>
	/// Points added by AddTarget and drawn at size 15. Only ClearTransient clears them.
	/// </summary>
	private VertexBuffer2 targetPoints;

	/// <summary>
	/// Text tips drawn by DrawHelpers. OnLoaded assigns a new list, so any reference taken earlier
	/// through HelperTips points to the old list.
	/// </summary>
	public List<HelperTip> labels = new List<HelperTip>();

	public List<HelperTip> HelperTips => labels;

	/// <summary>
	/// The three support lists are filled through AddNodes and cleared by ResetScene. All of them
	/// draw in SupportPreviewColor.
	/// </summary>
	public List<BeamNode> supportNodes = new List<BeamNode>();

	public List<Beam> supportBeams = new List<Beam>();

	public List<BeamElement> supportElements = new List<BeamElement>();

	/// <summary>
	/// The three preview lists are filled through AddPreview and cleared only by ClearTransient, so
	/// they persist across pointer moves.
	/// </summary>
	public List<BeamNode> previewVisuals = new List<BeamNode>();

	public List<BeamNode> PreviewSolids => previewVisuals;

	public List<Beam> previewTexts = new List<Beam>();

	public List<Beam> PreviewEdges => previewTexts;

	public List<BeamElement> previewElements = new List<BeamElement>();

	public List<BeamElement> PreviewNotes => previewElements;

	/// <summary>
	/// Surfaces added by AddSceneNode and drawn last among the helpers before the banner.
	/// ClearSceneNodes passes each one to GlHelper.Enqueue before dropping it.
	/// </summary>
	public List<ImplicitSurface> sceneNodes = new List<ImplicitSurface>();

	/// <summary>
	/// Items whose Apply is called at the start of the next DrawScene, under GlHelper.SyncLock,
	/// after which the list is emptied.
	/// </summary>
	public List<IResettable> disposeQueue = new List<IResettable>();

	/// <summary>
	/// Published as Measurements, drawn gray by DrawHelpers and cleared by ResetScene.
	/// </summary>
	private QuadBatch markerTriangles;

	public QuadBatch Measurements => markerTriangles;

	/// <summary>
	/// Filled by SetGridOverlay and AddGridItem and cleared by ResetScene.
	/// </summary>
	private QuadBatch gridTriangles;

	/// <summary>
	/// Highlighted-face batch created with capacity 1000. SetSelectionOutline and HighlightFaces
	/// fill it; ClearTransient and the ClearSelection aliases empty it.
	/// </summary>
	private QuadBatch selectionOutline;

	/// <summary>
	/// A single mesh that DrawHelpers draws first. ResetScene passes it to GlHelper.Enqueue and
	/// sets it to null.
	/// </summary>
	private FoldableMesh pendingOverlay;

	/// <summary>
	/// Drawn in SelectionColor straight after the models. The three properties below return this
	/// same batch.
	/// </summary>
	public QuadBatch selectionTriangles;


	

	public QuadBatch selectionLayer => selectionTriangles;

	

	public QuadBatch SelectedTriangles => selectionTriangles;

	

	public QuadBatch Selection => selectionTriangles;

	/// <summary>
	/// One collection published under six property names. DrawScene calls CommitAll on it every
	/// frame after the models.
	/// </summary>
	public ItemCollection items;


	

	public ItemCollection PickedPoints => items;

	

	public ItemCollection PointPicker => items;

	

	public ItemCollection PolygonSelector => items;

	

	public ItemCollection PointSelection => items;

	

	public ItemCollection ConnectState => items;

	

	public ItemCollection Panels => items;

	/// <summary>
	/// Holds one unit quad from -0.5 to 0.5. Draw scales and places it as a pixel rectangle for the
	/// cross-section plane, the rubber-band caption and DrawBitmap.
	/// </summary>
	public QuadRenderer planeRenderer;

	public QuadRenderer SupportQuad => planeRenderer;

	public LineMesh axisLine;

	public WireframeRenderer edgeMesh;

	public BufferedMesh cylinder;

	public WireframeRenderer fullCircle;

	public WireframeRenderer quarterArc;

	public WireframeRenderer cube;

	public WireframeRenderer square;

	public LineBuffer pointBuffer;

	/// <summary>
	/// Texture for the rubber-band caption. DrawSelectionRectangle rebuilds it only when the
	/// caption width changes.
	/// </summary>
	public BaseGlTexture labelTexture = new BaseGlTexture(StringPool.GetString(313616182));

	/// <summary>
	/// Added by AddBillboard and applied each frame in DrawHelpers. ClearTransient enqueues their
	/// Target meshes and empties the list.
	/// </summary>
	private List<LayerRenderer2> billboards = new List<LayerRenderer2>();

	/// <summary>
	/// Boxes from AddAnnotation, drawn gray each frame until ClearTransient.
	/// </summary>
	private List<BoundingBox3> annotations = new List<BoundingBox3>();

	/// <summary>
	/// Also reached through ActiveCircle and ActiveSupportCircle. DrawHelpers draws it last, and
	/// ClearTitleBanner enqueues it and sets it to null.
	/// </summary>
	public SupportCircle titleBanner;


	

	public SupportCircle ActiveCircle { get => titleBanner; set => titleBanner = value; }

	

	public SupportCircle ActiveSupportCircle { get => titleBanner; set => titleBanner = value; }

	/// <summary>
	/// Recalculated every frame when the current machine type is Inkjet, and disposed in Shutdown.
	/// </summary>
	public SupportVolumeRenderer supportRenderer = new SupportVolumeRenderer();

	/// <summary>
	/// Outlines are updated every frame while CollisionDetection is enabled in the settings.
	/// </summary>
	public OcclusionRenderer occlusionRenderer = new OcclusionRenderer();

	/// <summary>
	/// Set at the end of OnLoaded. CanInteract requires it together with activeInput, so nothing
	/// draws or takes input before GL setup finishes.
	/// </summary>
	private bool initialized = false;

	/// <summary>
	/// False until the first drawn frame runs BuildOverlays. After that it stays true unless
	/// SetBusy(false) is called.
	/// </summary>
	private bool busy = false;

	private bool activeInput = false;

	/// <summary>
	/// GL driver and limits report written by CollectGlInfo.
	/// </summary>
	private string statusText;

	/// <summary>
	/// Face-culling state that ApplyGuideState restores after any pass that changes culling.
	/// </summary>
	private bool cullFaces;

	/// <summary>
	/// Viewport size last passed to GlViewport. DrawScene compares it with the host size to catch
	/// resizes that did not go through OnChanged.
	/// </summary>
	private int lastWidth;

	private int lastHeight;

	/// <summary>
	/// Multiple of the largest machine dimension used by RotateToAxis as the eye distance.
	/// </summary>
	private float distanceFactor = 3f;

	/// <summary>
	/// ApplyProjection writes the near and far planes for each mode, and GetMinBound and
	/// GetMaxBound read them back.
	/// </summary>
	private float nearPlane = 0.1f;

	private float farPlane = 1000f;

	private bool mouseDown = false;

	/// <summary>
	/// Press position with Y flipped to a bottom-up origin, matching the pick buffer and overlay
	/// coordinates.
	/// </summary>
	private SKPointI mouseDownPoint;

	/// <summary>
	/// DateTime ticks at press time. OnMouseUp compares them with the context-menu speed and passes
	/// them to click handling.
	/// </summary>
	private long mouseDownTicks = 0L;

	/// <summary>
	/// Eye and target captured at press. Pan and Rotate rebuild the camera from these values rather
	/// than from the previous move.
	/// </summary>
	private Vector32 startEye;

	private Vector32 startTarget;

	/// <summary>
	/// Camera right vector at press time, used by Rotate as the pitch axis.
	/// </summary>
	private Vector32 rightAxis;

	/// <summary>
	/// World point under the cursor when a pan starts. Pan keeps this point under the pointer.
	/// </summary>
	private Vector32 panAnchor;

	/// <summary>
	/// View and projection captured at press, so Pan unprojects with the same camera that produced
	/// panAnchor.
	/// </summary>
	private Matrix42 startView;

	private Matrix42 startProjection;

	/// <summary>
	/// Mapped pointer positions at press that Rotate measures its Atan2 angles from.
	/// </summary>
	private Vector2 rotateStartX;

	private Vector2 rotateStartY;

	/// <summary>
	/// Last ray built by UpdatePickRay, with its origin on the near plane and its direction toward
	/// the far plane. Many handlers update it and then read this field.
	/// </summary>
	public ValueRange pickRay;

	/// <summary>
	/// Latched by the first space-mouse motion event in perspective or orthographic mode and
	/// cleared by SI_ZERO_EVENT. IsAnimating reports true while it is set.
	/// </summary>
	private bool spaceMouseActive = false;

	/// <summary>
	/// Eye-to-target distance captured when space-mouse motion starts. It is used to place the
	/// target again after each transform update.
	/// </summary>
	private float spaceMouseDistance;

	/// <summary>
	/// Rubber-band size in bottom-up pixels, which can be negative when dragging left or down. Each
	/// press sets it to 0×0, which IsEmpty reports as empty, meaning no band is drawn.
	/// </summary>
	private SKSizeI selectionRect = SKSizeI.Empty;

	/// <summary>
	/// Millisecond timestamp of the last wheel event inside the view.
	/// </summary>
	private long lastWheelTime = 0L;

	/// <summary>
	/// Workflow picker built by BuildWorkflowMenu. Its Joinable flag shows or hides it.
	/// </summary>
	private TileGridView workflowGrid = null;

	/// <summary>
	/// Pointer X and host index recorded when the panel toggle is pressed. OnPanelResize measures
	/// the drag from them.
	/// </summary>
	private int resizeStartX = 0;

	private int resizeStartWidth = 0;

	/// <summary>
	/// One of two bottom-right hints. When the machine and both hints exist, UpdateHintVisibility
	/// keeps exactly one of them Joinable.
	/// </summary>
	private MeasurementLabelWidget measurementWidget = null;

	private TextOverlayLayer textOverlay = null;

	/// <summary>
	/// Only wires up state and events; GL objects are created later in OnLoaded. Host events map as
	/// clicked→OnLoaded, changed→OnChanged, loaded→OnPaint, drag→OnMouseDown, drop→OnMouseMove,
	/// selected→OnMouseUp and hover→OnMouseWheel.
	/// </summary>
	public SceneView(IModelItem a)
	{
		host = a;
		SetOverlays(new List<LayoutElement>());
		SetSceneLayout(new DragTracker());
		SetPickBuffer(new DragLimits());
		// AutoReset keeps its default, but OnIdleTick stops the timer on the first Elapsed, so
		// each restart yields one tick.
		SetIdleTimer(new Timer(250.0));
		GetIdleTimer().Elapsed += OnIdleTick;
		a.AddClickedHandler(OnLoaded);
		a.AddChangedHandler(OnChanged);
		a.AddLoadedHandler(OnPaint);
		a.AddDragHandler(OnMouseDown);
		a.AddDropHandler(OnMouseMove);
		a.AddSelectedHandler(OnMouseUp);
		a.AddHoverHandler(OnMouseWheel);
		// Both messages only recompute which hint overlay is visible.
		MessageBus.GetInstance().Subscribe<RefreshEvent>(OnRefreshEvent, default(Guid));
		MessageBus.GetInstance().Subscribe<AreasChangedArgs>(OnAreasChanged, default(Guid));
	}

	/// <summary>
	/// Width and height are stored on the host as GetPriority and GetOrder. The Get*X and Get*Y
	/// aliases below return the same values.
	/// </summary>
	public int GetWidth()
	{
		return host.GetPriority();
	}


	

	public int GetViewWidth() => GetWidth();

	

	public int GetScaleX() => GetWidth();

	

	public int GetScrollX() => GetWidth();

	/// <summary>
	/// ApplyProjection writes 1 here when the width is 0, which keeps the aspect ratio and the
	/// per-pixel scale finite.
	/// </summary>
	public void SetWidth(int width)
	{
		host.SetPriority(width);
	}

	public int GetHeight()
	{
		return host.GetOrder();
	}

	public int GetViewHeight() => GetHeight();

	

	public int GetScaleY() => GetHeight();

	public void SetHeight(int height)
	{
		host.SetOrder(height);
	}

	public void SetHoverState(HoverState state)
	{
		host.SetHoverState(state);
	}


	public DragTracker SceneLayout()
	{
		return sceneLayout;
	}

	public void SetSceneLayout(DragTracker a)
	{
		sceneLayout = a;
	}

	private Timer GetIdleTimer()
	{
		return idleTimer;
	}

	private void SetIdleTimer(Timer a)
	{
		idleTimer = a;
	}

	public List<LayoutElement> Overlays()
	{
		return overlays;
	}

	public void SetOverlays(List<LayoutElement> a)
	{
		overlays = a;
	}

	public DragLimits PickBuffer()
	{
		return pickBuffer;
	}

	public void SetPickBuffer(DragLimits a)
	{
		pickBuffer = a;
	}

	public ViewCubeController SelectionSet()
	{
		return viewCube;
	}

	public void SetSelectionSet(ViewCubeController a)
	{
		viewCube = a;
	}

	public bool IsInitialized()
	{
		return initialized;
	}

	public void SetInitialized(bool a)
	{
		initialized = a;
	}

	public bool IsBusy()
	{
		return busy;
	}

	public void SetBusy(bool a)
	{
		busy = a;
	}

	public bool HasActiveInput()
	{
		return activeInput;
	}

	public void SetActiveInput(bool a)
	{
		activeInput = a;
	}

	/// <summary>
	/// Returns host.GetOpacity(), or 1 when there is no host. Fonts, padding, overlay tiles and the
	/// panel-resize drag are scaled by this value.
	/// </summary>
	public float GetZoom()
	{
		if (host == null)
		{
			return 1f;
		}
		return host.GetOpacity();
	}

	/// <summary>
	/// Both the input flag and the completed OnLoaded are required. Everything that draws or
	/// handles input passes through this check.
	/// </summary>
	public bool CanInteract()
	{
		if (HasActiveInput())
		{
			return IsInitialized();
		}
		return false;
	}

	public string StatusText()
	{
		return statusText;
	}

	public void SetStatusText(string a)
	{
		statusText = a;
	}

	private void OnAreasChanged(AreasChangedArgs a)
	{
		UpdateHintVisibility();
	}

	private void OnRefreshEvent(RefreshEvent a)
	{
		UpdateHintVisibility();
	}

	/// <summary>
	/// Calls Validate on the host if one is attached.
	/// </summary>
	public void FlushEngine()
	{
		if (host != null)
		{
			host.Validate();
		}
	}

	/// <summary>
	/// Restores culling to the cullFaces setting. DrawScene and DrawCrossSection call it after
	/// passes that switch culling off or on.
	/// </summary>
	public void ApplyGuideState()
	{
		if (cullFaces)
		{
			AppBootstrap.GetDeviceService().GlEnable(EnableCap.CullFace);
		}
		else
		{
			AppBootstrap.GetDeviceService().GlDisable(EnableCap.CullFace);
		}
	}

	/// <summary>
	/// Needs a current GL context and must run before any draw. CanDraw refuses to draw until
	/// SetInitialized(true) near the end of this method.
	/// </summary>
	public void OnLoaded(object a, EventArgs d)
	{
		isRendering = true;
		host.Validate();
		AppBootstrap.GetDeviceService().ClearLog();
		// Registers an AnnotationController bound to this view as the config service.
		AppBootstrap.SetConfigService(new AnnotationController(this));
		// When a debugger is attached, GL debug output is enabled and routed to DebugDraw.Log.
		if (System.Diagnostics.Debugger.IsAttached)
		{
			AppBootstrap.GetDeviceService().GlEnable(EnableCap.DebugOutput);
			AppBootstrap.GetDeviceService().EnableDebugOutput(new Action<string>(DebugDraw.Log));
		}
		// Runs first, so statusText holds the driver report and a GL major version below 3 is
		// reported before further setup.
		CollectGlInfo();
		// White is only the initial clear colour; DrawScene sets the theme background on every
		// frame.
		AppBootstrap.GetDeviceService().GlClearColor(1f, 1f, 1f, 1f);
		AppBootstrap.GetDeviceService().GlClearStencil(0);
		AppBootstrap.GetDeviceService().GlCullFace(CullFaceMode.Back);
		ApplyGuideState();
		AppBootstrap.GetDeviceService().GlEnable(EnableCap.DepthTest);
		// Colour uses standard source-alpha blending while destination alpha is kept (alpha
		// factors Zero and One), so the framebuffer alpha stays as it was cleared.
		AppBootstrap.GetDeviceService().GlBlendFuncSeparate(BlendFactor.SrcAlpha, BlendFactor.OneMinusSrcAlpha, BlendFactor.Zero, BlendFactor.One);
		// Shader-controlled point size and point sprites are enabled only when IsCrossPlatform is
		// false.
		if (!AppBootstrap.IsCrossPlatform)
		{
			AppBootstrap.GetDeviceService().GlEnable(EnableCap.ProgramPointSize);
			AppBootstrap.GetDeviceService().GlEnable(EnableCap.PointSprite);
		}
		ServiceLocator.ResetAll();
		// The vendor, version, renderer and shading-language strings are also kept in
		// TextResources.
		TextResources.ValueA = AppBootstrap.GetDeviceService().GlGetString(StringName.Vendor);
		TextResources.ValueB = AppBootstrap.GetDeviceService().GlGetString(StringName.Version);
		TextResources.ValueC = AppBootstrap.GetDeviceService().GlGetString(StringName.Renderer);
		TextResources.ValueD = AppBootstrap.GetDeviceService().GlGetString(StringName.ShadingLanguageVersion);
		// Sizes the pick buffer before the first frame. DrawScene resizes it later whenever the
		// viewport changes.
		PickBuffer().Reinitialize(GetWidth(), GetHeight());
		// Helper buffers are created here, so every method that draws or clears them requires
		// OnLoaded to have run first.
		nodePoints = new VertexBuffer2(100, StringPool.GetString(313616162));
		labels = new List<HelperTip>();
		targetPoints = new VertexBuffer2(100, StringPool.GetString(313616139));
		nodeLines = new LineVertexBuffer(100, StringPool.GetString(313616375));
		outlineLines = new LineVertexBuffer(100, StringPool.GetString(313616351));
		markerTriangles = new QuadBatch(100, 0.01f, StringPool.GetString(313616330), false);
		selectionOutline = new QuadBatch(1000, 0.01f, StringPool.GetString(313616302), true);
		gridTriangles = new QuadBatch(100, 0f, StringPool.GetString(313616281), false);
		selectionTriangles = new QuadBatch(100, 0.01f, StringPool.GetString(313614455), true);
		items = new ItemCollection();
		planeRenderer = new QuadRenderer(StringPool.GetString(313614433));
		// A single unit quad centred on the origin. DrawColoredPlane, DrawSelectionRectangle and
		// DrawBitmap size and place it per draw.
		planeRenderer.SetBuffers(new List<QuadNode> { new QuadNode(new Vector2(-0.5f, -0.5f), new Vector2(0.5f, 0.5f)) }, 0f);
		axisLine = new LineMesh(StringPool.GetString(313614414));
		// Unit segment from the origin along X.
		axisLine.SetPoints(new Vector32[2]
		{
			Vector32.Zero,
			Vector32.UnitX
		});
		edgeMesh = new WireframeRenderer(StringPool.GetString(313614398));
		// The edge mesh is built from the same unit segment and no extra data.
		edgeMesh.BuildEdgeMesh(new Vector32[2]
		{
			Vector32.Zero,
			Vector32.UnitX
		}, null);
		cylinder = new BufferedMesh(0f, StringPool.GetString(313614371));
		cylinder.BuildCylinder(10);
		fullCircle = new WireframeRenderer(StringPool.GetString(313614352));
		// The first argument is the swept angle in radians: 2π for the full circle here and π/2
		// for the quarter arc below.
		fullCircle.BuildCircle(6.283185307179586, 40);
		quarterArc = new WireframeRenderer(StringPool.GetString(313614337));
		quarterArc.BuildCircle(Math.PI / 2.0, 40);
		cube = new WireframeRenderer(StringPool.GetString(313614575));
		cube.BuildCube();
		square = new WireframeRenderer(StringPool.GetString(313614561));
		square.BuildSquare();
		pointBuffer = new LineBuffer(StringPool.GetString(313614542));
		pointBuffer.SetVertices(new Vector32[1] { Vector32.Zero });
		AppContext.InitializeAll();
		// From this point, CanInteract depends only on activeInput.
		SetInitialized(true);
		isRendering = false;
		// Requests the first paint and marks the pick buffer dirty so it is filled on that frame.
		Invalidate(true);
	}

	/// <summary>
	/// The resize is only flagged here. The next DrawScene calls Refresh.
	/// </summary>
	private void OnChanged(object a, EventArgs d)
	{
		if (CanInteract())
		{
			resizePending = true;
		}
	}

	/// <summary>
	/// Order matters: the viewport is set first so ApplyProjection reads the new size, then
	/// overlays are re-attached, then the pick buffer is resized and marked dirty so the next frame
	/// refills it.
	/// </summary>
	public void Refresh()
	{
		SyncViewport();
		ApplyProjection();
		Overlays().ForEach(overlay => overlay.OnAttached());
		PickBuffer().EnsureSize(GetWidth(), GetHeight());
		PickBuffer().MarkDirty();
		resizePending = false;
	}

	private void CollectGlInfo()
	{
		// Initial status text, replaced at the end by the full report.
		SetStatusText(StringPool.GetString(313614526));
		int[] array = new int[2];
		int major = AppBootstrap.GetDeviceService().GlGetInteger(GetPName.MajorVersion);
		int minor = AppBootstrap.GetDeviceService().GlGetInteger(GetPName.MinorVersion);
		// A GL major version below 3 shows an error containing the major version, a separator and
		// the minor version.
		if (major < 3)
		{
			string format = major + StringPool.GetString(313757245) + minor;
			AppBootstrap.GetLogger().ShowError(string.Format(ResourceStrings.ResourceText315(), (object)format));
		}
		StringBuilder obj = new StringBuilder();
		obj.Append(StringPool.GetString(313614496)).Append(AppBootstrap.GetDeviceService().GlGetString(StringName.Vendor))
			.AppendLine();
		obj.Append(StringPool.GetString(313614483)).Append(AppBootstrap.GetDeviceService().GlGetString(StringName.Version))
			.AppendLine();
		obj.Append(StringPool.GetString(313614467)).Append(AppBootstrap.GetDeviceService().GlGetString(StringName.Renderer))
			.AppendLine();
		obj.Append(StringPool.GetString(313614704)).Append(AppBootstrap.GetDeviceService().GlGetString(StringName.ShadingLanguageVersion))
			.AppendLine();
		AppBootstrap.GetDeviceService().GlGetInteger(GetPName.MaxRenderbufferSize);
		// MaxViewportDims returns two integers, hence the two-element array.
		AppBootstrap.GetDeviceService().GlGetIntegers(GetPName.MaxViewportDims, array);
		obj.Append(StringPool.GetString(313614680)).Append(array[0]).Append(StringPool.GetString(313641261))
			.Append(array[1])
			.AppendLine();
		int[] array2 = new int[1];
		AppBootstrap.GetDeviceService().GlGetIntegers(GetPName.MaxRenderbufferSize, array2);
		obj.Append(StringPool.GetString(313614644)).Append(array2[0]).AppendLine();
		// The report also records the names of the default text encoding.
		obj.Append(StringPool.GetString(313614610)).Append(Encoding.Default.BodyName).Append(StringPool.GetString(313614842))
			.Append(Encoding.Default.WebName)
			.Append(StringPool.GetString(313757229))
			.AppendLine();
		SetStatusText(obj.ToString());
	}

	/// <summary>
	/// Records the size it applied, so DrawScene can detect later size changes.
	/// </summary>
	public void SyncViewport()
	{
		AppBootstrap.GetDeviceService().GlViewport(0, 0, GetWidth(), GetHeight());
		lastHeight = GetHeight();
		lastWidth = GetWidth();
	}

	/// <summary>
	/// Points the camera along direction a from a fixed target and resets zoom. Example: with a
	/// largest machine dimension of 300 and a = UnitX, the eye goes to target + 300·3·X, 900 units
	/// away.
	/// </summary>
	public void RotateToAxis(Vector32 a)
	{
		ResetZoom();
		// LookAt needs an up vector that is not parallel to the view direction, so Front (or
		// -Front) replaces Up when the camera looks along ±Up.
		PrintSession.SliceBottom = Vector32.Up;
		if (CoreExtensions.IsApproximately(a, Vector32.Up))
		{
			PrintSession.SliceBottom = Vector32.Front;
		}
		else if (CoreExtensions.IsApproximately(a, -Vector32.Up))
		{
			PrintSession.SliceBottom = -Vector32.Front;
		}
		float maxSize = Math.Max(PrintSession.GetCurrentMachine().SizeX, Math.Max(PrintSession.GetCurrentMachine().SizeY, PrintSession.GetCurrentMachine().SizeZ));
		// The target sits at X = Y = 0 and a quarter of the machine height.
		PrintSession.MinPoint = new Vector32(0f, 0f, PrintSession.GetCurrentMachine().SizeZ / 4f);
		PrintSession.SliceTop = PrintSession.MinPoint + maxSize * distanceFactor * a;
		// Publishes a ToggleOptions message with fixed flags after the camera moves.
		MessageBus.GetInstance().Publish(new ToggleOptions(true, false, true, true, false, true));
	}

	public void SetViewDirection(Vector32 a) => RotateToAxis(a);

	/// <summary>
	/// Sets CameraDistance so the machine fits the canvas with a 1.5× margin. Example: canvas
	/// 1000×500 (aspect 2) and machine 200×200×300 give a width term of 300 and a height term of
	/// 450; 300/2 = 150 &lt; 450, so the distance becomes 450·2 = 900.
	/// </summary>
	private void ResetZoom()
	{
		PrintSession.ScaleX = 1f;
		PrintSession.ScaleY = 1f;
		float num = AppBootstrap.GetMainForm().Canvas.GetWidth();
		float num2 = AppBootstrap.GetMainForm().Canvas.GetHeight();
		float num3 = num / num2;
		float num4 = Math.Max(PrintSession.GetCurrentMachine().SizeX, PrintSession.GetCurrentMachine().SizeY) * 1.5f;
		float num5 = PrintSession.GetCurrentMachine().SizeZ * 1.5f;
		PrintSession.CameraDistance = num4;
		if (num4 / num3 < num5)
		{
			PrintSession.CameraDistance = num5 * num3;
		}
	}

	/// <summary>
	/// Rebuilds the projection (AuxTransform) and view (BaseTransform) from PrintSession camera
	/// state. Every camera change calls this before redrawing.
	/// </summary>
	public void ApplyProjection()
	{
		if (PrintSession.GetCurrentMachine() == null)
		{
			return;
		}
		// Zero sizes are raised to 1 so the aspect ratio and the per-pixel scale stay finite.
		if (GetWidth() == 0)
		{
			SetWidth(1);
		}
		if (GetHeight() == 0)
		{
			SetHeight(1);
		}
		float num = GetWidth() / (float)GetHeight();
		// Modes accepted by IsValidValue get an orthographic box CameraDistance·ScaleX wide with a
		// fixed ±10000 depth range.
		if (MpExtensions.IsValidValue(PrintSession.SupportMode))
		{
			float num2 = PrintSession.CameraDistance * PrintSession.ScaleX;
			float num3 = num2 / num;
			nearPlane = -10000f;
			farPlane = 10000f;
			// World units per pixel, read by PanOrtho. Example: distance 900, ScaleX 1 and width
			// 1000 give 0.9 units per pixel.
			PrintSession.SliceHeight = num2 / GetWidth();
			PrintSession.SetAuxTransform(Matrix42.CreateOrthographic(num2, num3, nearPlane, farPlane));
			PrintSession.SetBaseTransform(Matrix42.LookAt(PrintSession.SliceTop, PrintSession.MinPoint, PrintSession.SliceBottom));
		}
		else
		{
			// Perspective uses a vertical field of view of π/5 (36°), near plane 1 and far plane
			// 50000.
			if (PrintSession.SupportMode == ViewMode2.Perspective)
			{
				nearPlane = 1f;
				farPlane = 50000f;
				PrintSession.SetAuxTransform(Matrix42.CreatePerspectiveFieldOfView((float)Math.PI / 5f, num, nearPlane, farPlane));
			}
			else
			{
				// Other modes get an off-centre orthographic box sized by CameraDistance·ScaleY.
				// num6 is a zero vertical offset.
				float num4 = PrintSession.CameraDistance * PrintSession.ScaleY;
				float num5 = num4 / num;
				float num6 = 0f;
				nearPlane = -25000f;
				farPlane = 25000f;
				PrintSession.SetAuxTransform(Matrix42.CreateOrthographicOffCenter(num4 / -2f, num4 / 2f, num5 / -2f + num6, num5 / 2f + num6, nearPlane, farPlane));
			}
			// Up is normalised before LookAt on these paths.
			PrintSession.SliceBottom.Normalize();
			PrintSession.SetBaseTransform(Matrix42.LookAt(PrintSession.SliceTop, PrintSession.MinPoint, PrintSession.SliceBottom));
		}
		// Slice markers are refreshed from the slider selection whenever the slider exists.
		if (sliceSlider != null)
		{
			PrintSession.UpdateSliceMarkers(sliceSlider.GetSelectionStartIndex(), sliceSlider.GetSelectionEndIndex());
		}
		PrintSession.UpdateViewBounds();
	}

	public float GetAspectRatio()
	{
		return GetWidth() / (float)GetHeight();
	}

	/// <summary>
	/// Near value last set by ApplyProjection. It is negative in the orthographic modes.
	/// </summary>
	public float GetMinBound() => nearPlane;

	

	public float GetMaxBound() => farPlane;

	/// <summary>
	/// Runs on the main thread through InvokeOnMain, so the idle timer's Elapsed handler, which
	/// System.Timers.Timer raises on a thread-pool thread, can call it. With a = true the pick
	/// buffer is marked dirty so the coming frame refills it.
	/// </summary>
	public void Invalidate(bool a)
	{
		SelectionHelper.InvokeOnMain(() =>
		{
			if (a)
			{
				PickBuffer().MarkDirty();
			}
			host.Refresh();
		});
	}

	/// <summary>
	/// Draw exceptions are logged when LogOpenGLErrors is set and then rethrown with their original
	/// stack.
	/// </summary>
	private void OnPaint(object a, EventArgs d)
	{
		try
		{
			DrawScene();
		}
		catch (Exception arg)
		{
			if (PrintSession.GetAppSettings().LogOpenGLErrors)
			{
				DebugDraw.LogException(arg);
			}
			throw;
		}
	}

	/// <summary>
	/// Per frame: gate, dispose queue, one-time overlay build, machine and collision updates,
	/// viewport and pick-buffer sizing, clear, bed, cross-sections, models, selection and helpers,
	/// tools and gizmos, overlays, then pick-buffer refresh.
	/// </summary>
	private void DrawScene()
	{
		if (!CanDraw())
		{
			return;
		}
		isRendering = true;
		host.Validate();
		if (PrintSession.GetAppSettings().LogOpenGLErrors)
		{
			DebugDraw.LogCurrentState(StringPool.GetString(313614827));
		}
		// Queued items get Apply before anything is drawn.
		FlushDisposeQueue();
		// This block runs on the first drawn frame, or after an outside SetBusy(false). It builds
		// the overlays once and enables debug output when LogOpenGLErrors is set.
		if (!IsBusy())
		{
			BuildOverlays();
			SetBusy(true);
			if (PrintSession.GetAppSettings().LogOpenGLErrors)
			{
				AppBootstrap.GetDeviceService().GlEnable(EnableCap.DebugOutput);
				AppBootstrap.GetDeviceService().EnableDebugOutput(new Action<string>(DebugDraw.Log));
			}
		}
		if (PrintSession.GetCurrentMachine().Type == MiteZa.fsettings.MachineType.Inkjet)
		{
			SupportVolumeRenderer.RecalculateSupport(supportRenderer);
		}
		if (PrintSession.GetAppSettings().CollisionDetection)
		{
			OcclusionRenderer.UpdateOutlines(occlusionRenderer);
		}
		// Handles the resize deferred from OnChanged.
		if (resizePending)
		{
			Refresh();
		}
		// Catches size changes that did not go through OnChanged.
		if (lastWidth != GetWidth() || lastHeight != GetHeight())
		{
			SyncViewport();
		}
		// Keeps the pick buffer the same size as the viewport just applied.
		if (lastHeight != PickBuffer().Height || lastWidth != PickBuffer().Width)
		{
			PickBuffer().EnsureSize(lastWidth, lastHeight);
			PickBuffer().MarkDirty();
		}
		// The background comes from the theme through ToHsla, and alpha is cleared to 1.
		ColorValue background = SkiaHelpers.ToHsla(UiTheme.GetBackgroundColor());
		AppBootstrap.GetDeviceService().GlClearColor(background.X, background.Y, background.Z, 1f);
		AppBootstrap.GetDeviceService().GlClear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit | ClearBufferMask.StencilBufferBit);
		BuildOverlayRenderer.DrawBed(GetWidth(), GetHeight());
		// When auxiliaryFlag2 is false, the bitmap overlay is drawn here, beneath everything that
		// follows.
		if (!UiTheme.auxiliaryFlag2)
		{
			BuildOverlayRenderer.DrawBitmapOverlay(GetWidth(), GetHeight(), GetZoom());
		}
		// Cross-sections are skipped while the history object's IsInteracting flag is set.
		if (PrintSession.IsSliceActive && PrintSession.GetAppSettings().DrawCrossSection && !PrintSession.History.IsInteracting)
		{
			SKColor sectionColor = PrintSession.GetAppSettings().CrossSectionColor;
			SKColor supportsColor = PrintSession.GetAppSettings().CrossSectionColorSupports;
			// Equal colours need a single pass over all items. Different colours draw supports and
			// models in separate stencil passes.
			if (sectionColor.Equals(supportsColor))
			{
				DrawCrossSection(sectionColor, true, true);
			}
			else
			{
				DrawCrossSection(supportsColor, true, false);
				DrawCrossSection(sectionColor, false, true);
			}
		}
		BuildOverlayRenderer.Render();
		// Culling is turned off for the model draw when slicing is shown without caps, with both
		// limits, or while IsInteracting is set, so the open interiors of clipped meshes stay visible.
		// ApplyGuideState restores the configured state afterwards.
		if (PrintSession.IsSliceActive && (!PrintSession.GetAppSettings().DrawCrossSection || (PrintSession.HasLowerSlice && PrintSession.HasUpperSlice) || PrintSession.History.IsInteracting))
		{
			AppBootstrap.GetDeviceService().GlDisable(EnableCap.CullFace);
		}
		// Models are drawn between EnableSliceMarkers and DisableSliceMarkers, so the slice limits
		// apply only to them.
		PrintSession.EnableSliceMarkers();
		PrintSession.ResetAllItems();
		PrintSession.DisableSliceMarkers();
		ApplyGuideState();
		PrintSession.ResetMarkers();
		items.CommitAll();
		// The selection is drawn straight after the models, in SelectionColor.
		selectionTriangles.Draw(Matrix42.Identity, SkiaHelpers.ToHsla(PrintSession.GetAppSettings().SelectionColor), false);
		DrawHelpers();
		if (PrintSession.IsCustomToolActive())
		{
			PrintSession.ActiveTool.OnShown();
		}
		// The gumball is drawn only when the history has at least one selected item.
		if (PrintSession.History.GetSelectedCount() > 0)
		{
			PrintSession.History.DrawGumball(false);
		}
		if (!selectionRect.IsEmpty)
		{
			DrawSelectionRectangle();
		}
		BuildOverlayRenderer.DrawAxesPass();
		SelectionSet().Render(GetWidth(), GetHeight(), GetZoom(), false);
		DrawOverlays();
		// With auxiliaryFlag2 set, the bitmap overlay is drawn on top of everything, but only when
		// no workflows are configured.
		if (UiTheme.auxiliaryFlag2 && PrintSession.GetAppSettings().WorkFlows.Count == 0)
		{
			BuildOverlayRenderer.DrawBitmapOverlay(GetWidth(), GetHeight(), GetZoom());
		}
		// After drawing, the host is reset, the pick buffer is refilled if dirty, and queued
		// SelectionChangedMessage messages are delivered.
		host.Reset();
		PickBuffer().RefreshIfDirty();
		MessageBus.GetInstance().FlushPending<SelectionChangedMessage>();
		isRendering = false;
	}

	/// <summary>
	/// Drawing needs an initialised, input-enabled view with a machine and a print profile and no
	/// pending rebuild. A pending exit calls ExitApp but still returns true.
	/// </summary>
	private bool CanDraw()
	{
		if (!CanInteract())
		{
			return false;
		}
		if (PrintSession.GetCurrentMachine() == null || PrintSession.GetCurrentPrintProfile() == null)
		{
			return false;
		}
		if (PrintSession.GetIsRebuildPending())
		{
			return false;
		}
		if (PrintSession.ExitRequested)
		{
			AppBootstrap.ExitApp();
		}
		return true;
	}

	/// <summary>
	/// Same gates as CanDraw plus an empty import queue, so pointer and wheel input is ignored
	/// while files are importing.
	/// </summary>
	private bool CanHandleInput()
	{
		if (!CanInteract())
		{
			return false;
		}
		if (PrintSession.GetCurrentMachine() == null || PrintSession.GetCurrentPrintProfile() == null)
		{
			return false;
		}
		if (FileImportExport.ImportQueue.Count > 0)
		{
			return false;
		}
		if (PrintSession.GetIsRebuildPending())
		{
			return false;
		}
		if (PrintSession.ExitRequested)
		{
			AppBootstrap.ExitApp();
		}
		return true;
	}

	/// <summary>
	/// Caps clipped models with a coloured plane through DrawSectionPass. With both slice limits it
	/// draws only when the eye is outside the slab: below LowerSliceZ it drops the upper limit,
	/// above UpperSliceZ it drops the lower one. An eye between the two draws nothing, and both
	/// markers and flags are restored afterwards.
	/// </summary>
	private void DrawCrossSection(SKColor a, bool drawPreview, bool drawAfter)
	{
		AppBootstrap.GetDeviceService().GlEnable(EnableCap.CullFace);
		if (PrintSession.HasUpperSlice && PrintSession.HasLowerSlice)
		{
			ColorValue lowerMarker = PrintSession.LowerSliceMarker;
			ColorValue upperMarker = PrintSession.UpperSliceMarker;
			if (PrintSession.SliceTop.Z < PrintSession.LowerSliceZ)
			{
				PrintSession.DisableSliceMarkers();
				PrintSession.HasUpperSlice = false;
				PrintSession.UpperSliceMarker = ColorValue.Zero;
				DrawSectionPass(a, drawPreview, drawAfter);
			}
			if (PrintSession.SliceTop.Z > PrintSession.UpperSliceZ)
			{
				PrintSession.DisableSliceMarkers();
				PrintSession.HasLowerSlice = false;
				PrintSession.LowerSliceMarker = ColorValue.Zero;
				PrintSession.HasUpperSlice = true;
				PrintSession.UpperSliceMarker = upperMarker;
				DrawSectionPass(a, drawPreview, drawAfter);
			}
			PrintSession.LowerSliceMarker = lowerMarker;
			PrintSession.UpperSliceMarker = upperMarker;
			PrintSession.HasUpperSlice = true;
			PrintSession.HasLowerSlice = true;
		}
		else
		{
			// With a single limit, the plane colour's alpha is forced to 128, about half
			// transparent.
			SKColor aColor = new SKColor(a.Red, a.Green, a.Blue, 128);
			DrawSectionPass(aColor, drawPreview, drawAfter);
		}
		ApplyGuideState();
	}

	/// <summary>
	/// The stencil is cleared to 127, colour and depth writes are turned off and the depth test is
	/// disabled. Back faces fail the Never test and increment; front faces pass and decrement.
	/// Where the clipped solid shows its inside, more back faces than front faces cover the pixel,
	/// so its value exceeds 127, and the later Less test against 127 lets the full-viewport plane
	/// fill only those pixels.
	/// </summary>
	private void DrawSectionPass(SKColor planeColor, bool drawPreview, bool drawAfter)
	{
		PrintSession.EnableSliceMarkers();
		PrintSession.IsSliceTracking = true;
		AppBootstrap.GetDeviceService().GlEnable(EnableCap.StencilTest);
		AppBootstrap.GetDeviceService().GlStencilMask(uint.MaxValue);
		AppBootstrap.GetDeviceService().GlClearStencil(127);
		AppBootstrap.GetDeviceService().GlClear(ClearBufferMask.StencilBufferBit);
		AppBootstrap.GetDeviceService().GlColorMask(false, false, false, false);
		AppBootstrap.GetDeviceService().GlDepthMask(false);
		AppBootstrap.GetDeviceService().GlDisable(EnableCap.DepthTest);
		AppBootstrap.GetDeviceService().GlStencilFuncSeparate(StencilFace.Front, StencilFunction.Always, 1, uint.MaxValue);
		AppBootstrap.GetDeviceService().GlStencilFuncSeparate(StencilFace.Back, StencilFunction.Never, 1, uint.MaxValue);
		AppBootstrap.GetDeviceService().GlStencilOp(StencilOp.IncrWrap, StencilOp.DecrWrap, StencilOp.DecrWrap);
		// Culling is off so both face orientations reach the stencil.
		AppBootstrap.GetDeviceService().GlDisable(EnableCap.CullFace);
		// The flags choose what is drawn into the stencil: both set draws ResetAllItems, only
		// drawAfter draws RefreshModelParts, only drawPreview draws ActivateEnabledModels, and
		// neither draws nothing.
		if (drawPreview & drawAfter)
		{
			PrintSession.ResetAllItems();
		}
		else if (drawAfter)
		{
			PrintSession.RefreshModelParts();
		}
		else if (drawPreview)
		{
			PrintSession.ActivateEnabledModels();
		}
		AppBootstrap.GetDeviceService().GlEnable(EnableCap.CullFace);
		// Stencil writes stop and the stored values are kept. The plane is drawn with clip markers
		// disabled, so the clip planes do not cut it.
		AppBootstrap.GetDeviceService().GlStencilMask(0u);
		AppBootstrap.GetDeviceService().GlColorMask(true, true, true, true);
		AppBootstrap.GetDeviceService().GlDepthMask(true);
		AppBootstrap.GetDeviceService().GlEnable(EnableCap.DepthTest);
		AppBootstrap.GetDeviceService().GlStencilFunc(StencilFunction.Less, 127, uint.MaxValue);
		AppBootstrap.GetDeviceService().GlStencilOp(StencilOp.Keep, StencilOp.Keep, StencilOp.Keep);
		AppBootstrap.GetDeviceService().GlCullFace(CullFaceMode.Back);
		PrintSession.DisableSliceMarkers();
		DrawColoredPlane(planeColor, GetWidth(), GetHeight(), 1000f);
		AppBootstrap.GetDeviceService().GlDisable(EnableCap.StencilTest);
		PrintSession.IsSliceTracking = false;
	}

	/// <summary>
	/// Draws a d×o pixel rectangle centred at (d/2, o/2), which covers the viewport when d and o
	/// are its size. A pixel-space projection is saved and restored around the draw.
	/// </summary>
	public void DrawColoredPlane(SKColor a, int d, int o, float zOffset)
	{
		PrintSession.SaveTransforms();
		PrintSession.SetAuxTransform(Matrix42.CreateOrthographicOffCenter(0f, d, 0f, o, -1000f, 1000f));
		planeRenderer.Draw(d, o, d / 2, o / 2, zOffset, SkiaHelpers.ToHsla(a), DrawLayer.Overlay);
		PrintSession.RestoreTransforms();
	}

	/// <summary>
	/// Draws the rubber-band outline in pixel space, then a caption texture placed from the band's
	/// smaller X and Y, between BeginOverlay and FinishFrame.
	/// </summary>
	private void DrawSelectionRectangle()
	{
		BeginOverlay(GetWidth(), GetHeight());
		GlHelper.DisableMultisample();
		// The outline centre is the press point plus half the signed size, so bands dragged left
		// or down are centred correctly.
		WireframeRenderer.DrawRectangle(new Vector2(selectionRect.Width, selectionRect.Height), new Vector32(mouseDownPoint.X + selectionRect.Width / 2, mouseDownPoint.Y + selectionRect.Height / 2, 0.9f), SkiaHelpers.ToHsla(SKColors.DimGray), 1f);
		// Multisampling comes back on only when interface anti-aliasing is configured.
		if (PrintSession.GetAppSettings().AntiAliasingInterface != 0)
		{
			GlHelper.EnableMultisample();
		}
		SKFont obj = UiTheme.GetFont(ResourceStrings.GetString035());
		obj.Size *= GetZoom();
		int num = (int)SkiaHelpers.MeasureTextBounds(obj, ResourceStrings.GetString035()).Width;
		// The width is made even so num / 2 is exact, then padded by 20·zoom; the height is
		// 20·zoom. Example: at zoom 1, text 101 px wide gives 102 + 20 = 122 by 20.
		if (num % 2 != 0)
		{
			num++;
		}
		num += (int)(20f * GetZoom());
		int num2 = (int)(20f * GetZoom());
		float left = Math.Min(mouseDownPoint.X + selectionRect.Width, mouseDownPoint.X);
		float top = Math.Min(mouseDownPoint.Y + selectionRect.Height, mouseDownPoint.Y) - num2 - 5;
		// The caption bitmap is regenerated only when no texture exists or the width changed. In
		// the second case Apply is called on the old texture first.
		if (!labelTexture.HasTexture() || labelTexture.GetWidth() != num)
		{
			if (labelTexture.HasTexture() && labelTexture.GetWidth() != num)
			{
				labelTexture.Apply();
			}
			using SKBitmap sKBitmap = SkiaHelpers.CreateBlankBitmap(num, num2);
			using (SKCanvas sKCanvas = new SKCanvas(sKBitmap))
			{
				SkiaHelpers.DrawLabelBoxCentered(sKCanvas, ResourceStrings.GetString035(), num / 2, num2 / 2, 6f, obj, UiTheme.PickContrastColor(0.3f), UiTheme.GetHeaderColor(), 0f);
			}
			labelTexture.LoadBitmap(sKBitmap);
		}
		// Undoes the zoom scaling applied above, so the font object ends at its previous size.
		obj.Size /= GetZoom();
		labelTexture.Bind(true);
		planeRenderer.Draw(num, num2, left, top, 0.9f);
		labelTexture.Unbind();
		FinishFrame();
	}

	/// <summary>
	/// Only Joinable overlays are drawn, in ascending Rank; the stored list order is left
	/// unchanged.
	/// </summary>
	private void DrawOverlays()
	{
		if (Overlays().Count == 0)
		{
			return;
		}
		BeginOverlay();
		foreach (LayoutElement item in Overlays().OrderBy(element => element.Rank).Where(element => element.Joinable))
		{
			item.Refresh();
		}
		FinishFrame();
	}

	/// <summary>
	/// Holds GlHelper.SyncLock while applying and emptying the queue, so other code that takes the
	/// same lock cannot change it mid-flush.
	/// </summary>
	private void FlushDisposeQueue()
	{
		lock (GlHelper.SyncLock)
		{
			foreach (IResettable item in disposeQueue)
			{
				item.Apply();
			}
			disposeQueue.Clear();
		}
	}

	public void BeginOverlay()
	{
		BeginOverlay(GetWidth(), GetHeight());
	}

	/// <summary>
	/// Must be paired with FinishFrame. It saves the transforms, switches to a pixel projection
	/// with (0,0) at the bottom-left and turns the depth test off.
	/// </summary>
	public static void BeginOverlay(int ssizeX, int ssizeY)
	{
		AppBootstrap.GetDeviceService().GlDisable(EnableCap.DepthTest);
		PrintSession.SaveTransforms();
		PrintSession.SetAuxTransform(Matrix42.CreateOrthographicOffCenter(0f, ssizeX, 0f, ssizeY, -1f, 1f));
	}

	/// <summary>
	/// Creates a texture from the bitmap for this one draw and calls Apply on it afterwards. The
	/// position is rounded to whole pixels, and the quad is drawn by the main form canvas's
	/// planeRenderer.
	/// </summary>
	public void DrawBitmap(int ssizeX, int ssizeY, Vector2 b, SKBitmap sKBitmap)
	{
		BeginOverlay(ssizeX, ssizeY);
		BaseGlTexture texture = new BaseGlTexture(sKBitmap, StringPool.GetString(313614803));
		texture.Bind(true);
		b.X = (float)Math.Round(b.X, 0);
		b.Y = (float)Math.Round(b.Y, 0);
		AppBootstrap.GetMainForm().Canvas.planeRenderer.Draw(sKBitmap.Width, sKBitmap.Height, b.X, b.Y, 0.9f);
		texture.Unbind();
		FinishFrame();
		texture.Apply();
	}

	/// <summary>
	/// Re-enables the depth test whatever its state was before BeginOverlay.
	/// </summary>
	public static void FinishFrame()
	{
		PrintSession.RestoreTransforms();
		AppBootstrap.GetDeviceService().GlEnable(EnableCap.DepthTest);
	}

	/// <summary>
	/// Draws world-space helpers in a fixed order with identity model transforms. Support and
	/// preview bodies share SupportPreviewColor.
	/// </summary>
	private void DrawHelpers()
	{
		if (pendingOverlay != null)
		{
			pendingOverlay.Draw(null, null, null);
		}
		if (annotations != null && annotations.Count > 0)
		{
			for (int i = 0; i < annotations.Count; i++)
			{
				annotations[i].Draw(SKColors.Gray);
			}
		}
		if (billboards != null)
		{
			for (int j = 0; j < billboards.Count; j++)
			{
				billboards[j].Apply();
			}
		}
		foreach (HelperTip item in labels)
		{
			item.DrawTip();
		}
		// Points are drawn at sizes 20 and 15 and lines at width 3, all in the node colours from
		// settings.
		nodePoints.Draw(Matrix42.Identity, SkiaHelpers.ToHsla(PrintSession.GetAppSettings().NodeColor), 20f);
		targetPoints.Draw(Matrix42.Identity, SkiaHelpers.ToHsla(PrintSession.GetAppSettings().NodeColor), 15f);
		nodeLines.DrawLines(Matrix42.Identity, SkiaHelpers.ToHsla(PrintSession.GetAppSettings().NodeLineColor), 3f);
		outlineLines.DrawLines(Matrix42.Identity, SkiaHelpers.ToHsla(PrintSession.GetAppSettings().NodeLineColor), 3f);
		markerTriangles.Draw(Matrix42.Identity, SkiaHelpers.ToHsla(SKColors.Gray), false);
		gridTriangles.Draw(Matrix42.Identity, SkiaHelpers.ToHsla(SKColors.Gray), false);
		selectionOutline.Draw(Matrix42.Identity, SkiaHelpers.ToHsla(SKColors.Gray), true);
		SKColor supportColor = PrintSession.GetAppSettings().SupportPreviewColor;
		supportNodes.ForEach(node => node.DrawBody(supportColor));
		supportBeams.ForEach(beam => beam.Draw(supportColor));
		supportElements.ForEach(element => element.Draw(supportColor));
		previewVisuals.ForEach(node => node.DrawBody(supportColor));
		previewTexts.ForEach(beam => beam.Draw(supportColor));
		previewElements.ForEach(element => element.Draw(supportColor));
		sceneNodes.ForEach(node => node.Draw());
		if (titleBanner != null)
		{
			titleBanner.Draw(null, null, null);
		}
	}

	/// <summary>
	/// Every overlay receives the key, in list order.
	/// </summary>
	public void ForwardKey(MiteZa.fservices.KeyService.FKey a)
	{
		foreach (LayoutElement item in Overlays())
		{
			item.HandleKey(a);
		}
	}

	/// <summary>
	/// Captures the camera state every drag needs and builds the press ray, then chooses the
	/// gesture from the button.
	/// </summary>
	private void OnMouseDown(object a, ProgressEventArgs d)
	{
		if (!CanHandleInput())
		{
			return;
		}
		int x = d.GetCurrent();
		int y = d.GetTotal();
		// Window Y grows downward, while the pick buffer and overlays use bottom-up Y.
		// UpdatePickRay takes the raw y because Unproject flips it itself.
		int flippedY = GetHeight() - y;
		EntrySource button = d.GetSource();
		mouseDown = true;
		mouseDownPoint = new SKPointI(x, flippedY);
		mouseDownTicks = DateTime.Now.Ticks;
		selectionRect = new SKSizeI(0, 0);
		startEye = PrintSession.SliceTop;
		startTarget = PrintSession.MinPoint;
		// Right axis = (eye − target) × up, normalised. Rotate pitches around it.
		rightAxis = Vector32.Cross(PrintSession.SliceTop - PrintSession.MinPoint, PrintSession.SliceBottom).Normalized();
		isPanning = false;
		isRotating = false;
		UpdatePickRay(new SKPointI(x, y));
		// The middle button always pans. The right button pans when supports are hidden and
		// rotates otherwise.
		if (button == EntrySource.Right || button == EntrySource.Middle)
		{
			if (PrintSession.GetIsSupportsHidden() || button == EntrySource.Middle)
			{
				isPanning = true;
				// The anchor is where the press ray meets the view direction through the target,
				// as RayLineIntersection computes it.
				panAnchor = GeometryMath.RayLineIntersection(pickRay, PrintSession.SliceTop - PrintSession.MinPoint, PrintSession.MinPoint);
				startView = PrintSession.GetBaseTransform();
				startProjection = PrintSession.GetAuxTransform();
			}
			else
			{
				isRotating = true;
				rotateStartX = SceneLayout().ToSymmetricPoint(x, GetWidth());
				rotateStartY = SceneLayout().ToMirroredPoint(y, GetHeight());
			}
		}
		else if (button == EntrySource.Left)
		{
			// Overlays see the press first. If any overlay then reports IsHidden, the press goes
			// no further and no ItemBinding is published.
			foreach (LayoutElement item in Overlays())
			{
				item.MoveBy(x, flippedY);
			}
			if (Overlays().Count(element => element.IsHidden) > 0)
			{
				return;
			}
			uint id = PickBuffer().GetPixel(x, flippedY);
			// IDs below DragLimits.SnapshotVersion go to the history object as handle activations.
			if (id < DragLimits.SnapshotVersion)
			{
				PrintSession.History.ActivateHandle(id, pickRay);
			}
			if (SelectionSet().IsCubeFaceId(id))
			{
				isRotating = true;
				rotateStartX = SceneLayout().ToSymmetricPoint(x, GetWidth());
				rotateStartY = SceneLayout().ToMirroredPoint(y, GetHeight());
				SelectionSet().BeginInteraction();
			}
			// With DragPartXYOnMouseDown set and no custom tool, each enabled model whose layers
			// contain the ID is attached for dragging at the ray's hit on its support triangle.
			if (PrintSession.GetAppSettings().DragPartXYOnMouseDown && !PrintSession.IsCustomToolActive())
			{
				foreach (StlModel model in PrintSession.GetEnabledModels())
				{
					if (model.ContainsLayer(id))
					{
						PrintSession.History.AttachToPart(model, PickPosition(model, id, pickRay));
					}
				}
			}
		}
		// Published for every button unless an earlier return fired.
		MessageBus.GetInstance().Publish(new ItemBinding(button, x, y, flippedY));
	}

	private void OnMouseMove(object sender, ProgressEventArgs a)
	{
		if (!CanHandleInput())
		{
			return;
		}
		int x = a.GetCurrent();
		int y = a.GetTotal();
		int flippedY = GetHeight() - y;
		EntrySource btn = a.GetSource();
		// Per-move helpers (nodes, lines, markers, grid and support previews) are cleared before
		// tools add them again.
		ResetScene();
		// Without a custom tool, hover runs on every move, but everything after it is limited to
		// one move per 40 ms.
		if (!PrintSession.IsCustomToolActive())
		{
			UpdateHover(x, y);
			if (!ThrottleMove())
			{
				return;
			}
		}
		bool overlayHit = false;
		// Any overlay under the pointer triggers a redraw, so overlay hover states update.
		foreach (LayoutElement item in Overlays())
		{
			if (item.IsInside(x, flippedY))
			{
				overlayHit = true;
			}
		}
		if (overlayHit)
		{
			Invalidate(false);
		}
		// Hover-only paths: a loading custom tool receives the ray, and otherwise live support
		// help may take the move.
		if (!mouseDown)
		{
			if (PrintSession.IsCustomToolActive() && PrintSession.ActiveTool.GetIsLoading())
			{
				UpdatePickRay(new SKPointI(x, y));
				MessageBus.GetInstance().Publish(new ScheduledEntry(btn, x, y, flippedY, pickRay));
				Invalidate(false);
				return;
			}
			if (ShowLiveSupportHelp(x, y))
			{
				Invalidate(false);
				return;
			}
		}
		bool changed = false;
		if (mouseDown)
		{
			changed = true;
			// Right or middle drags wrap the cursor, then pan orthographically in modes
			// IsValidValue accepts or pan and rotate in perspective, then rebuild the projection.
			if (btn == EntrySource.Right || btn == EntrySource.Middle)
			{
				WrapCursor(x, y);
				if (MpExtensions.IsValidValue(PrintSession.SupportMode))
				{
					PanOrtho(x, y);
				}
				else
				{
					if (isPanning)
					{
						Pan(x, y);
					}
					if (isRotating)
					{
						Rotate(x, y);
					}
				}
				ApplyProjection();
			}
			else if (btn == EntrySource.Left)
			{
				// Left drags are handled in this priority: history drag, view-cube rotate, custom
				// tool, then rubber band. The history drag receives the previous ray and the new
				// one.
				if (PrintSession.History.IsInteracting)
				{
					AppBootstrap.GetMainForm().SetPanelMode(HoverState.Move);
					ValueRange startRay = pickRay;
					UpdatePickRay(new SKPointI(x, y));
					ValueRange referenceLine = pickRay;
					PrintSession.History.HandleDragMove(startRay, referenceLine);
				}
				else if (SelectionSet().IsInteracting)
				{
					Rotate(x, y);
					ApplyProjection();
				}
				else if (PrintSession.IsCustomToolActive())
				{
					if (PrintSession.ActiveTool.GetIsHighlighted())
					{
						if (Overlays().Count(element => element.IsHidden) == 0 && Math.Abs(x - mouseDownPoint.X) > 5 && Math.Abs(y - mouseDownPoint.Y) > 5)
						{
							selectionRect = new SKSizeI(x - mouseDownPoint.X, flippedY - mouseDownPoint.Y);
						}
					}
					else if (PrintSession.ActiveTool.GetIsExpanded())
					{
						UpdatePickRay(new SKPointI(x, y));
						MessageBus.GetInstance().Publish(new ScheduledEntry(btn, x, y, flippedY, pickRay));
					}
				}
				else if (Overlays().Count(element => element.IsHidden) == 0 && Math.Abs(x - mouseDownPoint.X) > 5 && Math.Abs(y - mouseDownPoint.Y) > 5)
				{
					selectionRect = new SKSizeI(x - mouseDownPoint.X, flippedY - mouseDownPoint.Y);
				}
			}
		}
		if (changed)
		{
			Invalidate(false);
		}
	}

	private void OnMouseUp(object a, ProgressEventArgs d)
	{
		if (!CanHandleInput())
		{
			return;
		}
		int x = d.GetCurrent();
		int y = d.GetTotal();
		int flippedY = GetHeight() - y;
		// moved is true above a squared distance of 5. An offset of (2,1) gives 5 and still counts
		// as a click; (2,2) gives 8 and counts as moved.
		bool moved = (mouseDownPoint - new SKPointI(x, flippedY)).LengthSquared > 5;
		EntrySource button = d.GetSource();
		bool handleClick = true;
		bool overlayHandled = false;
		if (mouseDown)
		{
			mouseDown = false;
			isRotating = false;
			isPanning = false;
			// A copy is iterated, so an overlay handler that changes Overlays does not break the
			// enumeration. The first overlay that accepts the release stops click handling.
			foreach (LayoutElement item in Overlays().ToList())
			{
				if (item.TryResize(x, GetHeight() - y))
				{
					handleClick = false;
					overlayHandled = true;
					break;
				}
			}
			if (!overlayHandled && PrintSession.IsCustomToolActive())
			{
				UpdatePickRay(new SKPointI(x, y));
				MessageBus.GetInstance().Publish(new PointerReleasedEvent(button, x, y, flippedY, pickRay));
			}
			if (PrintSession.History.IsInteracting && !overlayHandled)
			{
				// In the IsInteracting state the click is still processed only when ActivePart is set. Stale models
				// reload and matching children are notified before the history object gets the
				// final ray.
				handleClick = PrintSession.History.ActivePart != null;
				foreach (StlModel model in PrintSession.Models)
				{
					if (model.GetIsStale())
					{
						model.OnAfterLoad();
					}
					foreach (SceneObject child in model.GetChildren2().Where(c => c.GetIsStale()))
					{
						child.OnAfterLoad();
					}
				}
				PrintSession.History.EndDrag(pickRay);
			}
			if (SelectionSet().IsInteracting)
			{
				SelectionSet().EndInteraction();
			}
			if (handleClick)
			{
				// A rubber band selects every ID in its pixel region, using the ray through the
				// band's centre, then clears the band.
				if (!selectionRect.IsEmpty && button == EntrySource.Left)
				{
					HashSet<uint> ids = PickBuffer().GetPixelsInRegion(mouseDownPoint.X, mouseDownPoint.Y, selectionRect.Width, selectionRect.Height);
					UpdatePickRay(new SKPointI(mouseDownPoint.X + selectionRect.Width / 2, mouseDownPoint.Y + selectionRect.Height / 2));
					ToolbarCommands.ClickHandling.HandleSelection(ids, pickRay);
					selectionRect = SKSizeI.Empty;
					MessageBus.GetInstance().Publish(new ToggleOptions(false, true, false, true, false, true));
				}
				else if (button == EntrySource.Left)
				{
					uint id = PickBuffer().GetPixel(x, GetHeight() - y);
					// A view-cube face snaps the view only when the pointer did not move.
					// Otherwise the release goes through normal click handling.
					if (SelectionSet().IsCubeFaceId(id) && !moved)
					{
						SelectionSet().OnFaceClicked(id);
					}
					else
					{
						UpdatePickRay(new SKPointI(x, y));
						ToolbarCommands.ClickHandling.HandleClick(id, button, pickRay, x, y, flippedY, mouseDownTicks);
					}
				}
				else if (button == EntrySource.Right && mouseDownPoint.X == x && mouseDownPoint.Y == GetHeight() - y && DateTime.Now.Ticks - mouseDownTicks < PrintSession.GetAppSettings().ContextMenuRightClickSpeedMs * 10000)
				{
					// A right release counts as a context click only at the exact press pixel and
					// within ContextMenuRightClickSpeedMs. Milliseconds × 10000 gives DateTime
					// ticks, so 300 ms allows 3,000,000 ticks.
					UpdatePickRay(new SKPointI(x, y));
					uint id = PickBuffer().GetPixel(x, GetHeight() - y);
					ToolbarCommands.ClickHandling.HandleClick(id, button, pickRay, x, y, flippedY, mouseDownTicks);
				}
			}
			// Pointer mode returns to Default and a full redraw with pick refresh follows every
			// release that ended a press.
			AppBootstrap.GetMainForm().SetPanelMode(HoverState.Default);
			Invalidate(true);
		}
		// Runs on every release that passes CanHandleInput, whether or not a press was tracked.
		PrintSession.CheckLicenseExpiry();
	}

	/// <summary>
	/// Converts DateTime ticks to milliseconds (÷10000) and lets a move through once the
	/// accumulator reaches 40, then resets it and stores the time.
	/// </summary>
	private bool ThrottleMove()
	{
		long now = DateTime.Now.Ticks / 10000;
		long elapsed = now - lastMoveTime;
		moveElapsed += elapsed;
		if (moveElapsed < 40)
		{
			return false;
		}
		moveElapsed = 0L;
		lastMoveTime = now;
		return true;
	}

	private void UpdateHover(int a, int d)
	{
		// Hover highlighting is skipped while the camera moves, during IsInteracting drags, and in SliceMode
		// 0.
		if (!PrintSession.GetAppSettings().HighLightOnMouseOver || IsAnimating() || PrintSession.History.IsInteracting)
		{
			return;
		}
		if (PrintSession.SliceMode == 0)
		{
			return;
		}
		// Redraws only when the ID under the pointer changes.
		uint id = PickBuffer().GetPixel(a, GetHeight() - d);
		if (hoveredId != id)
		{
			hoveredId = id;
			Invalidate(false);
		}
	}

	/// <summary>
	/// Moves eye and target together from their press positions by the pixel offset × SliceHeight,
	/// with each fixed view mapping screen X and Y onto its own pair of world axes. Example:
	/// SliceHeight 0.9 and a 10 px drag right give num = 9, so in Top view both points move 9 units
	/// along −X.
	/// </summary>
	private void PanOrtho(int x, int y)
	{
		AppBootstrap.GetMainForm().SetPanelMode(HoverState.Pan);
		float num = PrintSession.SliceHeight * (x - mouseDownPoint.X);
		// mouseDownPoint.Y is bottom-up, so GetHeight() minus it gives back the raw press y to
		// compare with y.
		float num2 = PrintSession.SliceHeight * (y - (GetHeight() - mouseDownPoint.Y));
		if (PrintSession.SupportMode == ViewMode2.Top)
		{
			PrintSession.SliceTop = startEye + new Vector32(0f - num, 0f - num2, 0f);
			PrintSession.MinPoint = startTarget + new Vector32(0f - num, 0f - num2, 0f);
		}
		else if (PrintSession.SupportMode == ViewMode2.Bottom)
		{
			PrintSession.SliceTop = startEye + new Vector32(0f - num, num2, 0f);
			PrintSession.MinPoint = startTarget + new Vector32(0f - num, num2, 0f);
		}
		else if (PrintSession.SupportMode == ViewMode2.Front)
		{
			PrintSession.SliceTop = startEye + new Vector32(0f - num, 0f, num2);
			PrintSession.MinPoint = startTarget + new Vector32(0f - num, 0f, num2);
		}
		else if (PrintSession.SupportMode == ViewMode2.Right)
		{
			PrintSession.SliceTop = startEye + new Vector32(0f, num, num2);
			PrintSession.MinPoint = startTarget + new Vector32(0f, num, num2);
		}
		else if (PrintSession.SupportMode == ViewMode2.Left)
		{
			PrintSession.SliceTop = startEye + new Vector32(0f, 0f - num, num2);
			PrintSession.MinPoint = startTarget + new Vector32(0f, 0f - num, num2);
		}
	}

	/// <summary>
	/// Unprojects with the press-time matrices, then moves eye and target by the opposite of the
	/// hit's offset from panAnchor, keeping the anchored point under the cursor.
	/// </summary>
	private void Pan(int x, int y)
	{
		AppBootstrap.GetMainForm().SetPanelMode(HoverState.Pan);
		UpdatePickRay(new SKPointI(x, y), startProjection, startView);
		Vector32 hit = GeometryMath.RayLineIntersection(pickRay, PrintSession.SliceTop - PrintSession.MinPoint, PrintSession.MinPoint);
		PrintSession.SliceTop = startEye - (hit - panAnchor);
		PrintSession.MinPoint = startTarget - (hit - panAnchor);
	}

	/// <summary>
	/// Works from the press state: every move rebuilds eye and up from startEye, so the result
	/// depends only on the press and the current pointer. Pitch and yaw are −2 × the change in
	/// Atan2 angle of the mapped points; pitch turns about the press right axis, yaw about world
	/// Up, pitch first.
	/// </summary>
	private void Rotate(int x, int y)
	{
		AppBootstrap.GetMainForm().SetPanelMode(HoverState.Rotate);
		Vector2 pointY = SceneLayout().ToMirroredPoint(y, GetHeight());
		float pitch = -2f * ((float)Math.Atan2(pointY.X, pointY.Y) - (float)Math.Atan2(rotateStartY.X, rotateStartY.Y));
		Vector2 pointX = SceneLayout().ToSymmetricPoint(x, GetWidth());
		float yaw = -2f * ((float)Math.Atan2(pointX.Y, pointX.X) - (float)Math.Atan2(rotateStartX.Y, rotateStartX.X));
		Matrix42 pitchRotation = Matrix42.CreateFromQuaternion(Quaternion2.FromAxisAngle(rightAxis, pitch));
		Matrix42 yawRotation = Matrix42.CreateFromQuaternion(Quaternion2.FromAxisAngle(Vector32.Up, yaw));
		PrintSession.SliceTop = Vector32.Transform(startEye - PrintSession.MinPoint, pitchRotation.Inverted()) + PrintSession.MinPoint;
		// Up is rebuilt perpendicular to the right axis and the pitched view direction before yaw
		// is applied to both.
		PrintSession.SliceBottom = Vector32.Cross(rightAxis, PrintSession.SliceTop - PrintSession.MinPoint).Normalized();
		PrintSession.SliceTop = Vector32.Transform(PrintSession.SliceTop - PrintSession.MinPoint, yawRotation.Inverted()) + PrintSession.MinPoint;
		PrintSession.SliceBottom = Vector32.Transform(PrintSession.SliceBottom, yawRotation.Inverted());
	}

	/// <summary>
	/// Looks for a hit under the pointer in order: a support triangle on a model, a structure
	/// child, then a mesh-part face. Each hit publishes its own message type and returns true;
	/// every miss returns false.
	/// </summary>
	private bool ShowLiveSupportHelp(int a, int d)
	{
		if (!PrintSession.GetAppSettings().LiveSupportHelp && !PrintSession.IsCustomToolActive())
		{
			return false;
		}
		uint id = PickBuffer().GetPixel(a, GetHeight() - d);
		UpdatePickRay(new SKPointI(a, d));
		StlModel model = PrintSession.Models.Where(m => m.ContainsLayer(id) && m.GetMode() == ObjectKind.Model).FirstOrDefault();
		if (model != null)
		{
			Triangle2 triangle = model.FindSupportTriangle(id, true);
			if (triangle == null)
			{
				return false;
			}
			Vector32? intersection = Intersections.RayTriangleIntersection(triangle, pickRay);
			if (!intersection.HasValue)
			{
				return false;
			}
			Vector32 value = intersection.Value;
			Vector32 normal = triangle.GetNormal();
			if (PrintSession.GetAppSettings().LiveSupportHelp)
			{
				// Example: an eye 400 units from the hit on a machine 200 wide gives a tolerance
				// of 400 / 200 × 0.05 = 0.1.
				PrintSession.UnsetZ = value.Z;
				PrintSession.SliceTolerance = (PrintSession.SliceTop - value).Length() / PrintSession.GetCurrentMachine().SizeX * 0.05f;
			}
			MessageBus.GetInstance().Publish(new PathSegment(model, value, normal, triangle.GetIndex(), triangle));
			return true;
		}
		// Second try: a model that contains the ID among its children, then the child whose layers
		// contain it.
		model = PrintSession.Models.Where(m => m.ContainsId(id) && m.GetMode() == ObjectKind.Model).FirstOrDefault();
		if (model == null)
		{
			return false;
		}
		SceneObject child = model.GetChildren2().Where(p => p.ContainsLayer(id)).FirstOrDefault();
		if (child == null)
		{
			return false;
		}
		// Structure children pick themselves from the ray and return the hit, normal and a Guid.
		if (child is StructureModel structure)
		{
			Vector32? hit = structure.TryPick(ref pickRay, id, out Guid guid, out Vector32 hitNormal);
			if (!hit.HasValue)
			{
				return false;
			}
			MessageBus.GetInstance().Publish(new ObjectRecord(model, structure, hit.Value, hitNormal, guid));
			return true;
		}
		// Otherwise the ID resolves to a mesh part and a local face index. A value of −1 or below
		// means no face.
		FoldableMesh mesh = model.FindPartById(id);
		if (mesh == null)
		{
			return false;
		}
		int num = mesh.ToLocalIndex(id);
		if (num <= -1)
		{
			return false;
		}
		Triangle2 face = mesh.BuildFace(num, model.Id);
		Vector32? faceHit = Intersections.RayTriangleIntersection(face, pickRay);
		if (!faceHit.HasValue)
		{
			return false;
		}
		MessageBus.GetInstance().Publish(new ConnectionArgs(model, child, mesh, faceHit.Value, face.GetNormal(), num));
		return true;
	}

	private void OnMouseWheel(object a, ProgressEventArgs d)
	{
		if (!CanHandleInput())
		{
			return;
		}
		int x = d.GetCurrent();
		int y = d.GetTotal();
		int delta = d.GetStep();
		// Events beyond the right or bottom edge are ignored.
		if (x > GetWidth() || y > GetHeight())
		{
			return;
		}
		long ticks = DateTime.Now.Ticks;
		lastWheelTime = ticks / 10000;
		bool handled = false;
		// Every overlay receives the wheel. Any that accepts it stops the camera zoom.
		foreach (LayoutElement item in Overlays())
		{
			if (item.Intersects(x, GetHeight() - y, delta, true))
			{
				handled = true;
			}
		}
		if (handled)
		{
			Invalidate(false);
			return;
		}
		// When supports are visible, a custom tool takes the wheel step, or else the slice slider
		// may take it.
		if (PrintSession.GetIsSupportsVisible())
		{
			if (PrintSession.IsCustomToolActive())
			{
				MessageBus.GetInstance().Publish(new IndexHolder(d.GetStep()));
				Invalidate(false);
				return;
			}
			if (sliceSlider.Intersects(x, GetHeight() - y, delta, false))
			{
				Invalidate(false);
				return;
			}
		}
		// delta / 120 is integer division: one notch (120) gives factor 0.9, −120 gives 1.1, and a
		// step under 120 gives 1, which neither zoom condition below accepts.
		float factor = 1f * (1f - delta / 120 / 10f);
		// Restarting the idle timer keeps IsAnimating true until 250 ms after the last wheel step.
		GetIdleTimer().Stop();
		GetIdleTimer().Start();
		if (delta > 0)
		{
			AppBootstrap.GetMainForm().SetPanelMode(HoverState.ZoomIn);
		}
		else
		{
			AppBootstrap.GetMainForm().SetPanelMode(HoverState.ZoomOut);
		}
		UpdatePickRay(new SKPointI(x, y));
		// The zoom anchor is where the pointer ray meets ViewDepth through the target, mirrored in
		// X in Left view.
		Vector32 anchor = GeometryMath.RayLineIntersection(pickRay, PrintSession.ViewDepth, PrintSession.MinPoint);
		if (PrintSession.SupportMode == ViewMode2.Left)
		{
			anchor.X *= -1f;
		}
		Vector32 eyeOffset = PrintSession.SliceTop - anchor;
		// Eye and target move toward the anchor by (1 − factor) of their offsets. Example: eye 100
		// units away with factor 0.9 gives a shift of 10, leaving the eye 90 away.
		Vector32 eyeShift = eyeOffset - eyeOffset * factor;
		// Zoom in stops once the step is 0.1 units or less. Zoom out stops once the new eye would
		// be 20 build-box diagonals or more from the origin.
		bool zoomIn = factor < 1f && eyeShift.Length() > 0.1;
		bool zoomOut = factor > 1f && (PrintSession.SliceTop - eyeShift).Length() < 20f * BuildPlatformTools.GetBuildBox(null, null).Size().Length();
		if (!zoomIn && !zoomOut)
		{
			return;
		}
		PrintSession.SliceTop -= eyeShift;
		Vector32 targetOffset = PrintSession.MinPoint - anchor;
		Vector32 targetShift = targetOffset - targetOffset * factor;
		PrintSession.MinPoint -= targetShift;
		// The orthographic scale follows the same factor, so the visible width shrinks with the
		// move.
		if (MpExtensions.IsValidValue(PrintSession.SupportMode))
		{
			PrintSession.ScaleX *= factor;
		}
		else if (PrintSession.SupportMode == ViewMode2.Orthographic)
		{
			PrintSession.ScaleY *= factor;
		}
		ApplyProjection();
		Invalidate(false);
	}

	/// <summary>
	/// Ends a wheel burst: stops the timer, resets the pointer mode and redraws with a pick
	/// refresh.
	/// </summary>
	protected void OnIdleTick(object a, ElapsedEventArgs d)
	{
		GetIdleTimer().Stop();
		AppBootstrap.GetMainForm().SetPanelMode(HoverState.Default);
		Invalidate(true);
	}

	/// <summary>
	/// True while panning, rotating, within 250 ms of a wheel step or during space-mouse motion,
	/// and, when the slider exists, while it reports IsEndDragging.
	/// </summary>
	public bool IsAnimating()
	{
		if (sliceSlider == null)
		{
			if (!isPanning)
			{
				if (!isRotating)
				{
					return GetIdleTimer().Enabled || spaceMouseActive;
				}
				return true;
			}
			return true;
		}
		return isPanning || isRotating || GetIdleTimer().Enabled || spaceMouseActive || sliceSlider.IsEndDragging();
	}

	public void AddBillboard(FoldableMesh a, Matrix42? b, SKColor? color, float valuefordouble)
	{
		LayerRenderer2 obj = new LayerRenderer2(a, b, color, valuefordouble);
		billboards.Add(obj);
	}


	public void AddAnnotation(BoundingBox3 a)
	{
		annotations.Add(a);
	}

	/// <summary>
	/// Adds a dimension segment to outlineLines, which survives pointer moves. DrawLine makes the
	/// same call.
	/// </summary>
	public void AddLabel(Vector32 a, Vector32 b, SKColor color, float rounded)
	{
		Vector32 src = a;
		Vector32 dst = b;
		SKColor framecolor = color;
		outlineLines.AddSegment(new DimensionLine(src, dst, framecolor, null, rounded, false, false));
	}


	

	public void DrawLine(Vector32 a, Vector32 b, SKColor color, float rounded) => AddLabel(a, b, color, rounded);

	public void AddSceneNode(ImplicitSurface a)
	{
		sceneNodes.Add(a);
	}

	/// <summary>
	/// Adds the polygon's points to outlineLines; AddPolygon makes the same call.
	/// </summary>
	public void AddMarkerMesh(PolygonNode a, float b, SKColor color)
	{
		outlineLines.AddPolygon(a.Points, b, color);
	}

	public void AddPolygon(PolygonNode a, float b, SKColor color) => AddMarkerMesh(a, b, color);

	/// <summary>
	/// Same segment type as AddLabel, but added to nodeLines, which ResetScene clears on every
	/// pointer move.
	/// </summary>
	public void AddLabelAt(Vector32 a, Vector32 b, SKColor color, float rounded)
	{
		Vector32 src = a;
		Vector32 dst = b;
		SKColor framecolor = color;
		nodeLines.AddSegment(new DimensionLine(src, dst, framecolor, null, rounded, false, false));
	}

	public void AddPoint(Vector32 p, float s)
	{
		nodePoints.Add(p);
	}

	/// <summary>
	/// All the highlight aliases below come down to selectionOutline.
	/// </summary>
	public void SetSelectionOutline(List<Triangle2> a)
	{
		selectionOutline?.AddItems(a, false);
	}

	public void ClearSelectionOutline()
	{
		selectionOutline?.Clear();
	}

	public void ClearSelection() => ClearSelectionOutline();



	public void ClearHighlightedFaces() => ClearSelectionOutline();

	public void HighlightFaces(List<Triangle2> a) => SetSelectionOutline(a);

	public List<Triangle2> GetHighlightedFaces() => GetSelectionOutline();

	/// <summary>
	/// Each surface is passed to GlHelper.Enqueue before the list is emptied.
	/// </summary>
	public void ClearSceneNodes()
	{
		if (sceneNodes != null)
		{
			foreach (ImplicitSurface item in sceneNodes)
			{
				GlHelper.Enqueue(item);
			}
		}
		sceneNodes?.Clear();
	}

	public List<Triangle2> GetSelectionOutline()
	{
		return selectionOutline.GetItems();
	}

	public void SetGridOverlay(List<Triangle2> a)
	{
		gridTriangles.AddItems(a, false);
	}

	public void AddGridItem(Triangle2 a)
	{
		gridTriangles.AddItem(a);
	}

	public void SetPendingOverlay(FoldableMesh a)
	{
		pendingOverlay = a;
	}

	public void AddTarget(Vector32 a)
	{
		targetPoints.Add(a);
	}

	public void AddLabelItem(Vector32 a, string d)
	{
		labels.Add(new HelperTip(a, 0.8f, d));
	}

	/// <summary>
	/// Appends to the main form canvas's preview lists. These persist until ClearTransient.
	/// </summary>
	public void AddPreview(ItemBuffer a)
	{
		AppBootstrap.GetMainForm().Canvas.previewVisuals.AddRange(a.pendingEdges);
		AppBootstrap.GetMainForm().Canvas.previewTexts.AddRange(a.pendingNodes);
		AppBootstrap.GetMainForm().Canvas.previewElements.AddRange(a.pendingGroups);
	}

	/// <summary>
	/// Appends to the main form canvas's support lists. ResetScene clears these on the next pointer
	/// move.
	/// </summary>
	public void AddNodes(ItemBuffer a)
	{
		AppBootstrap.GetMainForm().Canvas.supportNodes.AddRange(a.pendingEdges);
		AppBootstrap.GetMainForm().Canvas.supportBeams.AddRange(a.pendingNodes);
		AppBootstrap.GetMainForm().Canvas.supportElements.AddRange(a.pendingGroups);
	}

	/// <summary>
	/// Clears the selection batch and removes actions of four selection-related types from the
	/// active document, if there is one. EndFaceSelection is the same call.
	/// </summary>
	public void RegisterViewTypes()
	{
		selectionTriangles.Clear();
		if (PrintSession.ActiveDocument != null)
		{
			PrintSession.ActiveDocument.RemoveActionsOfType(typeof(ItemSelector));
			PrintSession.ActiveDocument.RemoveActionsOfType(typeof(TriangleSelectionStep));
			PrintSession.ActiveDocument.RemoveActionsOfType(typeof(DistinctItemSet));
			PrintSession.ActiveDocument.RemoveActionsOfType(typeof(UniqueItemSelector));
		}
	}


	public void EndFaceSelection() => RegisterViewTypes();

	/// <summary>
	/// Clears the item collection and removes two action types from the active document.
	/// ClearPolygon, ClearPicks and ClearSelectionVisualisation all make this call.
	/// </summary>
	public void RegisterScreenTypes()
	{
		items.Clear();
		if (PrintSession.ActiveDocument != null)
		{
			PrintSession.ActiveDocument.RemoveActionsOfType(typeof(ItemSelectionNotifier));
			PrintSession.ActiveDocument.RemoveActionsOfType(typeof(ItemAddAction));
		}
	}


	

	public void ClearPolygon() => RegisterScreenTypes();

	

	public void ClearPicks() => RegisterScreenTypes();

	public void ClearSelectionVisualisation() => RegisterScreenTypes();

	/// <summary>
	/// Clears the labels and removes SourceHandlerBinding actions from the active document.
	/// </summary>
	public void RegisterLabelTypes()
	{
		labels.Clear();
		if (PrintSession.ActiveDocument != null)
		{
			PrintSession.ActiveDocument.RemoveActionsOfType(typeof(SourceHandlerBinding));
		}
	}

	/// <summary>
	/// Called at the start of each accepted pointer move and by Shutdown.
	/// </summary>
	public void ResetScene()
	{
		// -1e6 is written on every call. ShowLiveSupportHelp writes the hit Z when live help finds
		// one.
		PrintSession.UnsetZ = -1e+06f;
		nodePoints?.Clear();
		nodeLines?.Clear();
		markerTriangles?.Clear();
		gridTriangles?.Clear();
		supportBeams.Clear();
		supportElements.Clear();
		supportNodes.Clear();
		if (pendingOverlay != null)
		{
			GlHelper.Enqueue(pendingOverlay);
			pendingOverlay = null;
		}
	}

	/// <summary>
	/// Clears everything that persists across pointer moves. With a = true the title banner goes
	/// too; the ClearOverlays, ClearPreview and ClearRenderItems aliases pass a through.
	/// </summary>
	public void ClearTransient(bool a)
	{
		outlineLines?.Clear();
		targetPoints?.Clear();
		selectionOutline?.Clear();
		if (billboards != null)
		{
			foreach (LayerRenderer2 item in billboards)
			{
				GlHelper.Enqueue(item.Target);
			}
			billboards.Clear();
		}
		annotations?.Clear();
		previewVisuals.Clear();
		previewTexts.Clear();
		previewElements.Clear();
		ClearSceneNodes();
		if (a)
		{
			ClearTitleBanner();
		}
	}


	

	public void ClearOverlays(bool a) => ClearTransient(a);

	

	public void ClearPreview(bool a) => ClearTransient(a);

	public void ClearRenderItems(bool a) => ClearTransient(a);

	/// <summary>
	/// The banner is enqueued before the reference is cleared.
	/// </summary>
	public void ClearTitleBanner()
	{
		if (titleBanner != null)
		{
			GlHelper.Enqueue(titleBanner);
		}
		titleBanner = null;
	}

	/// <summary>
	/// Reads one event from the space-mouse API and, when it is a motion event, moves the camera
	/// and redraws; zero events end the motion and command events trigger view presets.
	/// </summary>
	public void OnSpaceMouseEvent(MiteZa.fcode.ui.SiApp.SiGetEventData a)
	{
		if (!CanHandleInput())
		{
			return;
		}
		MiteZa.fcode.ui.SiApp.SiSpwEvent siEvent = new MiteZa.fcode.ui.SiApp.SiSpwEvent();
		// Returns unless the call reports SI_IS_EVENT.
		if (MiteZa.fcode.ui.SiApp.SiGetEvent(SiAppHost.openHandle, 1, a, siEvent) != MiteZa.fcode.ui.SiApp.SpwRetVal.SI_IS_EVENT)
		{
			return;
		}
		if (siEvent.Type.Equals(MiteZa.fcode.ui.SiApp.SiEventType.SI_MOTION_EVENT))
		{
			float speed = PrintSession.GetAppSettings().Mouse3DSpeed * 0.3f;
			bool lockHorizon = PrintSession.GetAppSettings().Mouse3DLockHorizon;
			bool cameraMode = PrintSession.GetAppSettings().Mouse3DCameraMode;
			// Free camera modes drive BaseTransform directly; fixed orthographic views move eye
			// and target in their plane.
			if (PrintSession.SupportMode == ViewMode2.Perspective || PrintSession.SupportMode == ViewMode2.Orthographic)
			{
				if (!spaceMouseActive)
				{
					spaceMouseActive = true;
					// The eye-to-target distance is captured once per motion burst. SI_ZERO_EVENT
					// ends the burst.
					spaceMouseDistance = (PrintSession.MinPoint - PrintSession.SliceTop).Length();
				}
				Vector32 pivot = Vector32.Zero;
				// Mouse3DCameraMode flips the direction of all translations and the X and Y
				// rotations.
				float sign = (cameraMode ? 1 : (-1));
				// π/5, the same vertical field of view ApplyProjection uses for perspective.
				double fov = 0.6283185482025146;
				// Translation speed grows with the eye's distance from the origin. Example:
				// Mouse3DSpeed 1 gives speed 0.3, and an eye 300 away gives 0.001 × 10 × 0.3 =
				// 0.003 per axis unit.
				float moveScale = 0.001f * ((pivot - PrintSession.SliceTop).Length() / 30f) * speed;
				float moveX = (0f - siEvent.GetMotionData().GetAxes()[0]) * moveScale * sign;
				float moveY = (0f - siEvent.GetMotionData().GetAxes()[1]) * moveScale * sign;
				float moveZ = siEvent.GetMotionData().GetAxes()[2] * moveScale * sign;
				Vector32 translation = new Vector32(moveX, moveY, moveZ);
				float rotateScale = 0.0008f * speed;
				float rotateX = (0f - siEvent.GetMotionData().GetAxes()[3]) * rotateScale * (float)Math.Tan(fov / 2.0) * sign;
				float rotateY = (0f - siEvent.GetMotionData().GetAxes()[4]) * rotateScale * (float)Math.Tan(fov / 2.0) * sign;
				float rotateZ = (0f - siEvent.GetMotionData().GetAxes()[5]) * rotateScale * 0.5f;
				Vector32 rotation = new Vector32(rotateX, rotateY, rotateZ);
				// With the horizon locked, only axis 4 turns the view, about Z through the pivot.
				// Otherwise the three rotation axes combine into one axis-angle turn about the
				// pivot.
				if (lockHorizon)
				{
					if (rotateY != 0f)
					{
						Matrix42 toPivot = Matrix42.CreateTranslation(pivot);
						Matrix42 spin = Matrix42.CreateRotationZ(rotateY);
						PrintSession.SetBaseTransform(Matrix42.CreateTranslation(-pivot) * spin * toPivot * PrintSession.GetBaseTransform());
					}
				}
				else if (rotation.Length() > 0f)
				{
					Matrix42 turn = Matrix42.CreateFromQuaternion(Quaternion2.FromAxisAngle(rotation, rotation.Length()));
					Vector32 viewPivot = Vector32.Transform(pivot, PrintSession.GetBaseTransform());
					Matrix42 toPivot = Matrix42.CreateTranslation(viewPivot);
					Matrix42 fromPivot = Matrix42.CreateTranslation(-viewPivot);
					PrintSession.SetBaseTransform(PrintSession.GetBaseTransform() * fromPivot * turn * toPivot);
				}
				if (translation.Length() > 0f)
				{
					// In orthographic mode, Z motion becomes a ScaleY change instead of a move.
					if (PrintSession.SupportMode == ViewMode2.Orthographic && translation.Z != 0f)
					{
						float zoom = 1f + speed * (siEvent.GetMotionData().GetAxes()[2] / 10000f) * Math.Max(PrintSession.ScaleY, 1f);
						PrintSession.ScaleY *= zoom;
						translation.Z = 0f;
					}
					Matrix42 move = Matrix42.CreateTranslation(translation);
					PrintSession.SetBaseTransform(Matrix42.Mult(PrintSession.GetBaseTransform(), move));
				}
				// Camera vectors are read back from the inverted view: row 3 is the eye, row 1 the
				// up vector, and the target lies spaceMouseDistance back along row 2.
				PrintSession.SliceTop = PrintSession.GetBaseTransform().Inverted().Row3.GetXyz();
				PrintSession.SliceBottom = PrintSession.GetBaseTransform().Inverted().Row1.GetXyz();
				PrintSession.MinPoint = PrintSession.SliceTop - PrintSession.GetBaseTransform().Inverted().Row2.GetXyz() * spaceMouseDistance;
			}
			else
			{
				// Fixed views: axes 0 and 2 pan in the view's plane, and axis 1 changes ScaleX.
				Vector32 origin = Vector32.Zero;
				float moveScale = 0.001f * ((origin - PrintSession.SliceTop).Length() / 30f) * speed;
				float moveX = siEvent.GetMotionData().GetAxes()[0] * moveScale;
				float moveY = 0f - siEvent.GetMotionData().GetAxes()[2] * moveScale;
				float zoomStep = 0f - siEvent.GetMotionData().GetAxes()[1] * 0.0001f;
				PrintSession.ScaleX += zoomStep;
				if (PrintSession.SupportMode == ViewMode2.Bottom || PrintSession.SupportMode == ViewMode2.Top)
				{
					PrintSession.SliceTop += new Vector32(0f - moveX, moveY, 0f);
					PrintSession.MinPoint += new Vector32(0f - moveX, moveY, 0f);
				}
				else if (PrintSession.SupportMode == ViewMode2.Front)
				{
					PrintSession.SliceTop += new Vector32(0f - moveX, 0f, moveY);
					PrintSession.MinPoint += new Vector32(0f - moveX, 0f, moveY);
				}
				else if (PrintSession.SupportMode == ViewMode2.Right || PrintSession.SupportMode == ViewMode2.Left)
				{
					PrintSession.SliceTop += new Vector32(0f, 0f - moveX, moveY);
					PrintSession.MinPoint += new Vector32(0f, 0f - moveX, moveY);
				}
			}
			ApplyProjection();
			Invalidate(false);
		}
		else if (siEvent.Type.Equals(MiteZa.fcode.ui.SiApp.SiEventType.SI_ZERO_EVENT))
		{
			// The device is at rest, so the latch clears and a full redraw with pick refresh
			// follows.
			spaceMouseActive = false;
			Invalidate(true);
		}
		else if (siEvent.Type.Equals(MiteZa.fcode.ui.SiApp.SiEventType.SI_CMD_EVENT))
		{
			// Only presses act. Four view buttons map to the toolbar view commands.
			if (siEvent.GetCommandData().Pressed <= 0)
			{
				return;
			}
			if (siEvent.GetCommandData().FunctionNumber == MiteZa.fcode.ui.SiApp.V3DCMD.V3DCMD_VIEW_TOP)
			{
				ToolbarCommands.TopView.RaiseChanged();
			}
			else if (siEvent.GetCommandData().FunctionNumber == MiteZa.fcode.ui.SiApp.V3DCMD.V3DCMD_VIEW_BOTTOM)
			{
				ToolbarCommands.BottomView.RaiseChanged();
			}
			else if (siEvent.GetCommandData().FunctionNumber == MiteZa.fcode.ui.SiApp.V3DCMD.V3DCMD_VIEW_LEFT)
			{
				ToolbarCommands.LeftView.RaiseChanged();
			}
			else if (siEvent.GetCommandData().FunctionNumber == MiteZa.fcode.ui.SiApp.V3DCMD.V3DCMD_VIEW_FRONT)
			{
				ToolbarCommands.FrontView.RaiseChanged();
			}
		}
	}

	/// <summary>
	/// Window x and y plus a depth of 0..1 go to normalised device coordinates, then through the
	/// inverse of view × projection, divided by W. Example: width 800 and x 400 give 0; y is
	/// flipped, so the top row maps to +1.
	/// </summary>
	private Vector32 Unproject(Vector32 a, Matrix42? view, Matrix42? projection)
	{
		// Returns the zero vector when the given view equals Zero.
		if (view.HasValue && view.Value == Matrix42.Zero)
		{
			return default(Vector32);
		}
		int[] array = new int[4] { 0, 0, GetWidth(), GetHeight() };
		ColorValue clip = default(ColorValue);
		clip.X = (a.X - array[0]) / array[2] * 2f - 1f;
		clip.Y = 1f - (a.Y - array[1]) / array[3] * 2f;
		clip.Z = a.Z * 2f - 1f;
		clip.W = 1f;
		Matrix42 viewMatrix = PrintSession.GetBaseTransform();
		Matrix42 projectionMatrix = PrintSession.GetAuxTransform();
		if (view.HasValue)
		{
			viewMatrix = view.Value;
		}
		if (projection.HasValue)
		{
			projectionMatrix = projection.Value;
		}
		ColorValue world = ColorValue.Transform(clip, Matrix42.Invert(Matrix42.Mult(viewMatrix, projectionMatrix)));
		return new Vector32(world.X, world.Y, world.Z) / world.W;
	}

	/// <summary>
	/// The origin lies on the near plane and the direction points toward the far plane,
	/// unnormalised. Optional matrices replace the current ones, as Pan uses. The ray is stored in
	/// pickRay and returned.
	/// </summary>
	public ValueRange UpdatePickRay(SKPointI pt, Matrix42? projection = null, Matrix42? view = null)
	{
		Vector32 a = Unproject(new Vector32(pt.X, pt.Y, 0f), view, projection);
		Vector32 b = Unproject(new Vector32(pt.X, pt.Y, 1f), view, projection);
		pickRay = new ValueRange(a, b - a);
		return pickRay;
	}

	/// <summary>
	/// Transforms a world point through view then projection and divides by W, giving normalised
	/// device coordinates.
	/// </summary>
	public Vector32 ScreenToPlane(Vector32 p)
	{
		ColorValue projected = ColorValue.Transform(ColorValue.Transform(new ColorValue(p, 1f), PrintSession.GetBaseTransform()), PrintSession.GetAuxTransform());
		return projected.GetXyz() / projected.W;
	}

	public Vector2 ProjectToScreen(Vector32 p)
	{
		return ProjectToScreen(p, GetWidth(), GetHeight());
	}

	/// <summary>
	/// Maps −1..1 to 0..window size, with y bottom-up. Example: NDC x 0 in an 800-wide window gives
	/// 400.
	/// </summary>
	public Vector2 ProjectToScreen(Vector32 p, int windowX, int windowY)
	{
		Vector32 projected = ScreenToPlane(p);
		return new Vector2((projected.X + 1f) / 2f * windowX, (projected.Y + 1f) / 2f * windowY);
	}

	/// <summary>
	/// Returns Vector32.Zero when there is no support triangle for the ID or the ray misses it.
	/// </summary>
	public Vector32 PickPosition(StlModel model, uint id, ValueRange ray)
	{
		Triangle2 triangle = model.FindSupportTriangle(id, true);
		if (triangle == null)
		{
			return Vector32.Zero;
		}
		Vector32? hit = Intersections.RayTriangleIntersection(triangle, ray);
		if (!hit.HasValue)
		{
			return Vector32.Zero;
		}
		return hit.Value;
	}

	/// <summary>
	/// For each side the pointer has passed, shifts the host bounds' Width or Height by one view
	/// width or height.
	/// </summary>
	private void WrapCursor(int x, int y)
	{
		if (x < 0)
		{
			host.SetBounds(new GridPoint(host.GetBounds().Width + GetWidth(), host.GetBounds().Height));
		}
		if (x > GetWidth())
		{
			host.SetBounds(new GridPoint(host.GetBounds().Width - GetWidth(), host.GetBounds().Height));
		}
		if (y < 0)
		{
			host.SetBounds(new GridPoint(host.GetBounds().Width, host.GetBounds().Height + GetHeight()));
		}
		if (y > GetHeight())
		{
			host.SetBounds(new GridPoint(host.GetBounds().Width, host.GetBounds().Height - GetHeight()));
		}
	}

	/// <summary>
	/// Marks rendering, trims models, disposes the pick buffer, clears both helper groups including
	/// the banner, then calls Apply on every GL object created in OnLoaded before disposing the
	/// renderers and history.
	/// </summary>
	public void Shutdown()
	{
		isRendering = true;
		foreach (StlModel item in PrintSession.Models)
		{
			item.RemoveUnused();
		}
		PickBuffer().Dispose();
		ResetScene();
		ClearTransient(true);
		planeRenderer.Apply();
		axisLine.Apply();
		cylinder.Apply();
		items.Reset();
		selectionTriangles.Apply();
		quarterArc.Apply();
		fullCircle.Apply();
		cube.Apply();
		square.Apply();
		pointBuffer.Apply();
		labelTexture.Apply();
		BuildOverlayRenderer.ReleaseResources();
		AppContext.ApplyAll();
		if (titleBanner != null)
		{
			titleBanner.Apply();
		}
		supportRenderer.Dispose();
		SelectionSet().ReleaseResources();
		PrintSession.History.Dispose();
		isRendering = false;
	}

	public void NotifyOverlays()
	{
		foreach (LayoutElement item in Overlays())
		{
			item.OnAttached();
		}
	}

	/// <summary>
	/// Does nothing when a panel of this kind already exists, so repeated calls add it only once.
	/// </summary>
	public void EnsureDefaultPanel()
	{
		if (Overlays().FirstOrDefault((LayoutElement elm) => elm.GetKind() == StringPool.GetString(313616220)) != null)
		{
			return;
		}
		List<ImageTile> list = new List<ImageTile>();
		list.Add(new ImageTile(ToolbarCommands.MachineStatus, this));
		list.Add(new ImageTile(ToolbarCommands.ShowEditor, this));
		list.Add(new ImageTile(ToolbarCommands.DeviceStatus, this));
		list.Add(new ImageTile(ToolbarCommands.StartupExtension, this));
		list.Add(new ImageTile(ToolbarCommands.ProfileRefresh, this));
		list.Add(new ImageTile(ToolbarCommands.ExportActionItem, this));
		list.Add(new ImageTile(ToolbarCommands.ToolActivation, this));
		ItemGridControl item = new ItemGridControl(StringPool.GetString(313616220), list, this, Anchor.BottomMid);
		Overlays().Add(item);
	}

	public void RemoveDefaultPanel()
	{
		LayoutElement element = Overlays().FirstOrDefault((LayoutElement elm) => elm.GetKind() == StringPool.GetString(313616220));
		if (element != null)
		{
			Overlays().Remove(element);
			GlHelper.Enqueue(element);
		}
	}

	/// <summary>
	/// Rebuilds the workflow step bar and its two command grids from PrintSession.Workflow, then
	/// selects step 0.
	/// </summary>
	public void BuildWorkflowPanels()
	{
		RemoveOverlayById(StringPool.GetString(313616200));
		RemoveOverlayById(StringPool.GetString(313614767));
		RemoveOverlayById(StringPool.GetString(313614747));
		RemoveOverlayById(StringPool.GetString(313614720));
		// With no workflow, the old panels are simply gone and the rest are rearranged.
		if (PrintSession.Workflow == null)
		{
			RefreshOverlays();
			return;
		}
		List<ToggleButton> list = new List<ToggleButton>();
		int num = 0;
		foreach (MiteZa.fsettings.FWorkFlowStep step in PrintSession.Workflow.Steps)
		{
			// Copying num gives each button its own index; a lambda capturing num itself would see
			// its final value.
			int stepIndex = num;
			ToggleButton item = new ToggleButton((sender, e) => PrintSession.SelectStep(stepIndex), this, step.Name, Anchor.Manual, 120, 40);
			list.Add(item);
			num++;
		}
		if (list.Count > 0)
		{
			// Only the first and last buttons get outer borders.
			list[0].HasTopBorder = true;
			list[list.Count - 1].HasBottomBorder = true;
		}
		ItemGroupControl item2 = new ItemGroupControl(StringPool.GetString(313616200), list, this, UiTheme.GetHeaderColor(), UiTheme.PickContrastColor(0.3f), Anchor.TopMid);
		// Inserting at 0, then at 1, then again at 1 leaves the list starting with the step bar,
		// the right grid, then the left grid.
		Overlays().Insert(0, item2);
		List<ImageTile> list2 = new List<ImageTile>();
		List<string> list3 = new List<string>();
		list3.Add(StringPool.GetString(313775950));
		list3.Add(StringPool.GetString(313775935));
		list3.Add(StringPool.GetString(313776085));
		list3.Add(StringPool.GetString(313776067));
		list3.Add(StringPool.GetString(313774085));
		list3.Add(StringPool.GetString(313774323));
		foreach (string item3 in list3)
		{
			// Command names that FindCommandByName cannot resolve are skipped.
			DocumentBase command = ToolbarCommands.FindCommandByName(item3);
			if (command != null)
			{
				list2.Add(new ImageTile(command, this));
			}
		}
		ItemGridControl item4 = new ItemGridControl(StringPool.GetString(313614747), list2, this, Anchor.TopLeft);
		Overlays().Insert(1, item4);
		List<ImageTile> list4 = new List<ImageTile>();
		List<string> list5 = new List<string>();
		list5.Add(StringPool.GetString(313776018));
		list5.Add(StringPool.GetString(313782000));
		foreach (string item5 in list5)
		{
			DocumentBase command2 = ToolbarCommands.FindCommandByName(item5);
			if (command2 != null)
			{
				list4.Add(new ImageTile(command2, this));
			}
		}
		ItemGridControl item6 = new ItemGridControl(StringPool.GetString(313614720), list4, this, Anchor.TopRight);
		Overlays().Insert(1, item6);
		RefreshOverlays();
		PrintSession.SelectStep(0);
	}

	public void RemoveOverlayById(string name)
	{
		LayoutElement element = Overlays().FirstOrDefault((LayoutElement elm) => elm.GetKind() == name);
		if (element != null)
		{
			Overlays().Remove(element);
			GlHelper.Enqueue(element);
		}
	}

	/// <summary>
	/// Swaps the step command grid for the given step and marks that step in the step bar.
	/// </summary>
	public void SetActivePanel(int selected)
	{
		RemoveOverlayById(StringPool.GetString(313614767));
		LayoutElement element = Overlays().FirstOrDefault((LayoutElement elm) => elm.GetKind() == StringPool.GetString(313616200));
		if (element is ItemGroupControl group)
		{
			group.SelectItem(selected);
		}
		// The old command grid is already removed, so a step with no commands leaves none.
		if (PrintSession.CurrentStep == null || PrintSession.CurrentStep.CommandsIds.Count == 0)
		{
			return;
		}
		List<ImageTile> list = new List<ImageTile>();
		foreach (string commandsId in PrintSession.CurrentStep.CommandsIds)
		{
			DocumentBase command = ToolbarCommands.FindCommandByName(commandsId);
			if (command != null)
			{
				list.Add(new ImageTile(command, this));
			}
		}
		ItemGridControl item = new ItemGridControl(StringPool.GetString(313614767), list, this, Anchor.TopMid);
		Overlays().Insert(1, item);
		RefreshOverlays();
	}

	/// <summary>
	/// Rebuilds the workflow launcher and picker, keeping the current workflow and step selected by
	/// name.
	/// </summary>
	public void BuildWorkflowMenu()
	{
		RemoveOverlayById(StringPool.GetString(313616200));
		RemoveOverlayById(StringPool.GetString(313614767));
		RemoveOverlayById(StringPool.GetString(313614950));
		RemoveOverlayById(StringPool.GetString(313614747));
		RemoveOverlayById(StringPool.GetString(313614720));
		RemoveOverlayById(StringPool.GetString(313614929));
		// The names are captured before the panels are rebuilt, so the selection survives the
		// rebuild.
		string selectedWorkflowName = null;
		if (PrintSession.Workflow != null)
		{
			selectedWorkflowName = PrintSession.Workflow.Name;
		}
		string selectedStepName = null;
		if (PrintSession.CurrentStep != null)
		{
			selectedStepName = PrintSession.CurrentStep.Name;
		}
		// With no configured workflows, the panels are removed and nothing new is added.
		if (PrintSession.GetAppSettings().WorkFlows.Count == 0)
		{
			return;
		}
		List<ImageTile> list = new List<ImageTile>();
		// This tile shows the workflow picker.
		ImageTile item = new ImageTile(typeof(TriangleFanDrawing), ResourceStrings.GetText276(), this, delegate
		{
			if (workflowGrid != null)
			{
				workflowGrid.Joinable = true;
			}
		});
		list.Add(item);
		ItemGridControl item2 = new ItemGridControl(StringPool.GetString(313614950), list, this, Anchor.BottomMid);
		Overlays().Add(item2);
		int item3 = 160;
		int item4 = 60;
		List<ToggleButton> list2 = new List<ToggleButton>();
		foreach (MiteZa.fsettings.workflow.FWorkFlow workFlow in PrintSession.GetAppSettings().WorkFlows)
		{
			string nameFormWorkFlowModel = workFlow.Name;
			// Each button applies its workflow and hides the picker. The current workflow starts
			// checked.
			ToggleButton button = new ToggleButton(delegate
			{
				PrintSession.SetWorkflow(workFlow);
				if (workflowGrid != null)
				{
					workflowGrid.Joinable = false;
				}
			}, this, nameFormWorkFlowModel, Anchor.Manual, item3, item4);
			if (PrintSession.Workflow != null && PrintSession.Workflow.Equals(workFlow))
			{
				button.SetChecked(true);
			}
			list2.Add(button);
		}
		// An extra button clears the workflow and hides the picker.
		ToggleButton item5 = new ToggleButton(delegate
		{
			PrintSession.SetWorkflow(null);
			if (workflowGrid != null)
			{
				workflowGrid.Joinable = false;
			}
		}, this, Localizer.Localize(StringPool.GetString(313698395)), Anchor.Manual, item3, item4);
		list2.Add(item5);
		workflowGrid = new TileGridView(StringPool.GetString(313614929), list2, this, UiTheme.GetBorderShade(), UiTheme.GetBorderShade(), Anchor.MidMid);
		workflowGrid.Joinable = false;
		Overlays().Add(workflowGrid);
		// Restores by name. A null or unknown name finds nothing and gives SetWorkflow(null).
		PrintSession.SetWorkflow(PrintSession.GetAppSettings().WorkFlows.FirstOrDefault(delegate(MiteZa.fsettings.workflow.FWorkFlow w)
		{
			string text = w.Name;
			string text2 = selectedWorkflowName;
			return text.Equals(text2);
		}));
		PrintSession.SelectStepByName(selectedStepName);
	}

	/// <summary>
	/// Group controls and every grid except two named kinds get SetAutoflow(a), then a
	/// ToggleOptions message is published.
	/// </summary>
	public void SetOverlayEnabled(bool a)
	{
		foreach (LayoutElement item in Overlays())
		{
			if (item is ItemGroupControl)
			{
				item.SetAutoflow(a);
			}
			if (item is ItemGridControl grid && !grid.GetKind().Equals(StringPool.GetString(313614747)) && !grid.GetKind().Equals(StringPool.GetString(313614902)))
			{
				grid.SetAutoflow(a);
			}
		}
		MessageBus.GetInstance().Publish(new ToggleOptions(true, false, false, true, false, true));
	}

	public void RefreshOverlays()
	{
		foreach (LayoutElement item in Overlays())
		{
			item.Arrange();
		}
	}

	/// <summary>
	/// Replaces the whole overlay list. Add order: arrow, slice slider, status badge, resize
	/// toggle, optional view-tools panel, workflow menu, hints.
	/// </summary>
	private void BuildOverlays()
	{
		if (Overlays() != null)
		{
			// Old overlays get Apply before the list is replaced.
			Overlays().ForEach(overlay => overlay.Apply());
		}
		SetOverlays(new List<LayoutElement>());
		Overlays().Add(new ArrowButton(OnTogglePanel, this, UiTheme.GetEmptyColor(), UiTheme.PickContrastColor(0.3f), PrintSession.GetAppSettings().ToolPanelsOnLeft ? Anchor.RightMid : Anchor.LeftMid));
		BuildSliceSlider();
		statusBadge = new ProgressBadge(null, this, UiTheme.GetEmptyColor(), UiTheme.PickContrastColor(0.3f), Anchor.TopMid);
		Overlays().Add(statusBadge);
		ToggleSwitchControl toggle = new ToggleSwitchControl(OnTogglePanel, this, UiTheme.GetEmptyColor(), UiTheme.PickContrastColor(0.3f), PrintSession.GetAppSettings().ToolPanelsOnLeft ? Anchor.RightMid : Anchor.LeftMid);
		// A press records the pointer X and the current host index as starting values. The release
		// goes to OnPanelResize.
		toggle.AddChangedHandler(delegate(object a, EventArgs d)
		{
			SizeEventArgs obj = (SizeEventArgs)(object)d;
			resizeStartX = obj.GetWidth();
			resizeStartWidth = AppBootstrap.GetMainForm().GetHostIndex();
		});
		toggle.AddReleasedHandler(OnPanelResize);
		Overlays().Add(toggle);
		if (PrintSession.GetAppSettings().ViewToolsInBottom3dView)
		{
			ItemGridControl toolsPanel = BuildViewToolsPanel();
			if (toolsPanel != null)
			{
				Overlays().Add(toolsPanel);
			}
		}
		BuildWorkflowMenu();
		BuildHints();
	}

	/// <summary>
	/// Builds the bottom view-tools grid from one configured toolbar. Commands must be Printable
	/// and Expanded; tool windows, setups and settings pages are grouped into sub-tiles, and the
	/// other commands become direct tiles.
	/// </summary>
	private ItemGridControl BuildViewToolsPanel()
	{
		List<ImageTile> list = new List<ImageTile>();
		MiteZa.fsettings.FToolbar fToolbar = PrintSession.GetAppSettings().ToolBars.FirstOrDefault((MiteZa.fsettings.FToolbar a) => a.NameKey.Equals(StringPool.GetString(313783035)));
		if (fToolbar == null || fToolbar.CommandsIds == null)
		{
			return null;
		}
		List<DocumentBase> list2 = new List<DocumentBase>();
		foreach (string commandsId in fToolbar.CommandsIds)
		{
			DocumentBase command = ToolbarCommands.FindCommandByName(commandsId);
			if (command != null && command.Printable() && command.Expanded())
			{
				list2.Add(command);
			}
		}
		List<CommandItemBase> list3 = new List<CommandItemBase>();
		List<CommandItemBase> list4 = new List<CommandItemBase>();
		List<CommandItemBase> list5 = new List<CommandItemBase>();
		foreach (CommandItemBase item in list2)
		{
			if (item.Printable())
			{
				if (item is ToolWindowBase)
				{
					list3.Add(item);
				}
				else if (item is SetupBase)
				{
					list4.Add(item);
				}
				else if (item is SettingsPageBase)
				{
					list5.Add(item);
				}
				else
				{
					list.Add(new ImageTile(item, this));
				}
			}
		}
		// Each group is inserted at 0, so the final order is tool-window group, setup group,
		// settings group, then the direct tiles.
		if (list5.Count > 0)
		{
			ImageTile item2 = new ImageTile(ToolbarCommands.ShadedView.ItemType(), ResourceStrings.ResourceString313701798(), this, list5);
			list.Insert(0, item2);
		}
		if (list4.Count > 0)
		{
			ImageTile item3 = new ImageTile(ToolbarCommands.ViewMode.ItemType(), ResourceStrings.LocalizedString3172(), this, list4);
			list.Insert(0, item3);
		}
		if (list3.Count > 0)
		{
			ImageTile item4 = new ImageTile(ToolbarCommands.DefaultView.ItemType(), ResourceStrings.GetString154(), this, list3);
			list.Insert(0, item4);
		}
		ItemGridControl result = new ItemGridControl(StringPool.GetString(313614902), list, this, Anchor.BottomMid);
		foreach (DocumentBase item5 in list2)
		{
			item5.Refresh();
		}
		return result;
	}

	/// <summary>
	/// Example: a press at X 500, a release at 560 and a scale of 2 give num = 30. Panels on the
	/// left negate it, so the width grows by 30; on the right it shrinks by 30.
	/// </summary>
	private void OnPanelResize(object a, EventArgs d)
	{
		int num = (int)((((SizeEventArgs)(object)d).GetWidth() - resizeStartX) / host.GetOpacity());
		if (PrintSession.GetAppSettings().ToolPanelsOnLeft)
		{
			num *= -1;
		}
		int newWidth = resizeStartWidth - num;
		AppBootstrap.GetMainForm().SetZoomLevel(newWidth);
	}

	private void OnTogglePanel(object a, EventArgs d)
	{
		AppBootstrap.GetMainForm().ResetHostLayout();
	}

	/// <summary>
	/// The slider's page changes update the slice markers, and a page click rebuilds the layers.
	/// </summary>
	private void BuildSliceSlider()
	{
		sliceSlider = new PagedSlider(this, PrintSession.GetAppSettings().SliceTrackBarDouble, Anchor.RightMid);
		sliceSlider.AddPageChanged(OnSlicePageChanged);
		sliceSlider.AddSelectionChanged(OnSliceSelectionChanged);
		sliceSlider.AddPageClicked(OnSlicePageClicked);
		Overlays().Add(sliceSlider);
	}

	/// <summary>
	/// These setters forward to the slider only after it exists, that is after the first drawn
	/// frame.
	/// </summary>
	public void SetSliceValue(int min)
	{
		if (sliceSlider != null)
		{
			sliceSlider.SetSelectionEndValue(min, true);
		}
	}

	public void SetSliceMax(int max)
	{
		if (sliceSlider != null)
		{
			sliceSlider.SetSelectionStartValue(max, true);
		}
	}

	public void SetSliceStep(int val)
	{
		if (sliceSlider != null)
		{
			sliceSlider.SetCurrentPage(val);
		}
	}

	/// <summary>
	/// Rebuilds the slice layers for enabled models with the current profile, then refreshes slice
	/// state.
	/// </summary>
	private void OnSlicePageClicked(object a, EventArgs d)
	{
		PrintSession.GetSlicer().BuildLayers(PrintSession.GetEnabledModels(), PrintSession.GetCurrentPrintProfile());
		PrintSession.RefreshSliceState();
	}

	/// <summary>
	/// Pushes the slider range into the slice markers and redraws with a pick refresh.
	/// </summary>
	private void OnSlicePageChanged(object a, EventArgs d)
	{
		PrintSession.UpdateSliceMarkers(sliceSlider.GetSelectionStartIndex(), sliceSlider.GetSelectionEndIndex());
		Invalidate(true);
	}

	private void OnSliceSelectionChanged(object a, EventArgs d)
	{
	}

	/// <summary>
	/// Adds both bottom-right hints, then lets UpdateHintVisibility choose which one shows.
	/// </summary>
	public void BuildHints()
	{
		measurementWidget = new MeasurementLabelWidget(new List<string>
		{
			StringPool.GetString(313760863),
			StringPool.GetString(313760863),
			StringPool.GetString(313760863)
		}, new List<Type> { typeof(ArcGlyphSample), typeof(ShapeDrawingDemo), typeof(RingsOverlayDrawer) }, this, Anchor.BottomRight);
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append(StringPool.GetString(313614885)).AppendLine();
		stringBuilder.Append(StringPool.GetString(313614864)).AppendLine();
		stringBuilder.Append(StringPool.GetString(313615081)).AppendLine();
		stringBuilder.Append(StringPool.GetString(313615042));
		textOverlay = new TextOverlayLayer(stringBuilder.ToString(), this, SKColors.Transparent, new SKColor(127, 127, 127), Anchor.BottomRight);
		Overlays().Add(measurementWidget);
		Overlays().Add(textOverlay);
		UpdateHintVisibility();
	}

	/// <summary>
	/// Display3DOverlay shows the text overlay and hides the widget; otherwise the reverse.
	/// </summary>
	public void UpdateHintVisibility()
	{
		if (PrintSession.GetCurrentMachine() != null && measurementWidget != null && textOverlay != null)
		{
			measurementWidget.Joinable = !PrintSession.GetCurrentMachine().Display3DOverlay;
			textOverlay.Joinable = PrintSession.GetCurrentMachine().Display3DOverlay;
		}
	}

	/// <summary>
	/// Adds a top-centre label and keeps it as the current notice.
	/// </summary>
	public void ShowNotice(string t)
	{
		noticeLabel = new TextLabel(t, this, UiTheme.GetHeaderColor(), UiTheme.PickContrastColor(0.3f), Anchor.TopMid);
		Overlays().Add(noticeLabel);
	}

	/// <summary>
	/// Enqueues the current notice, removes it and rearranges the remaining overlays.
	/// </summary>
	public void HideNotice()
	{
		if (noticeLabel != null)
		{
			GlHelper.Enqueue(noticeLabel);
			Overlays().Remove(noticeLabel);
			noticeLabel = null;
			RefreshOverlays();
		}
	}

	public bool HasNotice()
	{
		return noticeLabel != null;
	}

	/// <summary>
	/// Acts only on a change of visibility, and resets progress to 0 of 100.
	/// </summary>
	public void SetStatusPanelVisible(bool a)
	{
		if (statusBadge != null && statusBadge.Joinable != a)
		{
			statusBadge.Joinable = a;
			statusBadge.SetProgress(StringPool.GetString(313760863), 0, 100);
			RefreshOverlays();
			Invalidate(false);
		}
	}

	/// <summary>
	/// Updates only while the badge is visible and its value or text differs, which avoids redraws
	/// for repeated reports.
	/// </summary>
	public void SetStatusProgress(int c, int m, string t)
	{
		if (statusBadge != null && statusBadge.Joinable && (statusBadge.Value != c || !CoreExtensions.ToStringOrEmpty(statusBadge.Text).Equals(t)))
		{
			statusBadge.Joinable = true;
			statusBadge.SetProgress(t, c, m);
			Invalidate(false);
		}
	}

	/// <summary>
	/// Adds a top-centre button that runs d when clicked.
	/// </summary>
	public void AddDialog(string a, Type b, bool c, EventHandler d)
	{
		TextButton item = new TextButton(a, b, d, this, UiTheme.GetHeaderColor(), UiTheme.PickContrastColor(0.3f), c, Anchor.TopMid);
		Overlays().Add(item);
	}

	/// <summary>
	/// Removes the button, enqueues it and rearranges the remaining overlays.
	/// </summary>
	public void RemoveDialog(TextButton a)
	{
		Overlays().Remove(a);
		GlHelper.Enqueue(a);
		RefreshOverlays();
	}
}
