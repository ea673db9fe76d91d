// Enumerations of the scene, support structures, views, tools and messages. Where one name is
// spelled differently by different callers, the spellings are members with the same value.

/// <summary>
/// Mouse button that raised a pointer event.
/// </summary>
public enum EntrySource
{
    Left,
    Right,
    Middle
}

/// <summary>
/// Severity of a message box, log entry or label. Upper-case, long and short spellings are the
/// same level; Normal is no alert and Critical is the error level.
/// </summary>
public enum AlertLevel
{
    None,
    Normal = None,
    Info,
    Information = Info,
    INFORMATION = Info,
    Warning,
    WARNING = Warning,
    Error,
    ERROR = Error,
    Critical = Error,
    QUESTION,
    Success,
    Trace
}

/// <summary>
/// Message kind of a server message (MessageHelper.ToAlertLevel), numbered as sent.
/// </summary>
public enum MessageType
{
    none,
    info,
    success,
    warning,
    error
}

/// <summary>
/// How a mesh is drawn; the value is passed to the shaders as an int.
/// </summary>
public enum RenderPass
{
    Default,
    Normal,
    Pick,
    Shaded,
    Filled,
    Wireframe,
    Both,
    TransparentMesh,
    SupportEdit,
    Hand
}

/// <summary>
/// Kind of a scene object or part (StlModel.SetMode / GetMode). A plain part is called None, Model,
/// Normal, NotLinked or Default by different callers: one value.
/// </summary>
public enum ObjectKind
{
    None,
    Model = None,
    Normal = Model,
    NotLinked = Model,
    ObjetoCad = Model,
    Default = Model,
    Solid,
    Hollow,
    Base,
    Support,
    SupportBase,
    Raft,
    Label,
    Text,
    NameDisplay,
    Background,
    Group,
    Mesh,
    Object,
    Copy,
    Instance,
    Linked,
    Fixed,
    Red,
    Gcode,
    // The slice-curve parts (SLC, CLI and SVG displays set Red, NameDisplay, Background) go by other
    // names in the tools that pick them out: one value each.
    Slc = Red, Raster = Red, SliceCurves = Red, Slices = Red,
    Cli = NameDisplay, Hatch = NameDisplay, SliceContours = NameDisplay, Layers = NameDisplay,
    Svg = Background, Vector = Background, SliceLayers = Background, Contours = Background,
    // The floor grid (GridPanel) is the support-like kind the floor list, slicing and drawing pick out.
    Grid = Support
}

/// <summary>
/// Pointer/hover state of a control, and the cursor shown for it. Normal (1) and Hover (2) are
/// also set from numbers (ItemGridControl).
/// </summary>
public enum HoverState
{
    Default,
    Normal,
    Hover,
    Hovered = Hover,
    Down,
    Idle,
    Busy,
    Disabled,
    Move,
    Pan,
    Rotate,
    ZoomIn,
    ZoomOut,
    ARROW,
    HAND,
    RETICULE,
    MOVE,
    MOVE2D,
    HSPLIT,
    VSPLIT
}

/// <summary>
/// Camera view / view mode of the scene (PrintSession.SupportMode) and of rendered views.
/// </summary>
public enum ViewMode2
{
    // MpExtensions.IsValidValue takes None and Undefined for the free-camera views, the ones not
    // fixed along an axis: the perspective view (the start's; the default, in which OrientFaceTool
    // sizes its arrow by the eye's distance) and the isometric one.
    Perspective,
    None = Perspective,
    Normal,
    Orthographic,
    Orbit,
    Isometric,
    Undefined = Isometric,
    Top,
    Bottom,
    Left,
    Right,
    RightView = Right,
    Front,
    Back,
    Edit,
    Standard,
    Extended,
    Slices,
    Heatmap,
    Hidden,
    CurrentLayer
}

/// <summary>
/// Display mode toggled by the view-mode tools.
/// </summary>
public enum ViewMode
{
    None,
    Normal,
    Perspective,
    Intersection,
    Line,
    Points
}

/// <summary>
/// Mode of the face-paint / triangle-selection tool (PaintToolController).
/// </summary>
public enum DeviceRole
{
    Pick,
    Brush,
    Lasso,
    Plane,
    Region,
    Part,
    Overhang,
    Select,
    Faces,
    FStls,
    Secondary,
    Support,
    // The seven mode buttons' commands name the modes ApplyMode sets up (by the button each mode
    // lights and the title it shows).
    Default = Pick,
    Editor = Brush,
    Editing = Plane,
    Paint = Region,
    Painter = Lasso,
    Profile = Part,
    Export = Overhang
}

/// <summary>
/// Kind of a support beam; stored as an int.
/// </summary>
public enum BeamKind
{
    Standard,
    Tip,
    Main,
    Column,
    Trunk,
    Branch,
    Root,
    Base,
    Brace,
    BeamSupportTheBrace,
    Supports,
    Toolpath
}

/// <summary>
/// Kind of a support node (BeamNode.Alignment); stored as an int. 0 is the foot on the
/// platform (Base / Foot).
/// </summary>
public enum NodeKind
{
    Base,
    Foot = Base,
    Tip,
    Joint,
    Junction,
    Column,
    Anchor,
    Contact,
    Middle,
    Free,
    Point,
    Radius,
    Sphere,
    Leaf,
    exclusion
}

/// <summary>
/// Kind of an attached structure on a model (StlModel.FindAttachedByKey). The support structure
/// is 0; callers name it Default, Supports, Support or Structure.
/// </summary>
public enum AttachmentKind
{
    Default,
    Supports = Default,
    Support = Default,
    Structure = Default,
    Rotation,
    None
}

/// <summary>
/// Kind of a sprue / gumball node; stored as an int.
/// </summary>
public enum NodeKind2
{
    Point,
    Vertex,
    Edge,
    Face,
    Plane,
    Axis,
    Object,
    Position,
    Begin,
    End,
    mid,
    sgl,
    Tip,
    Base,
    Contact,
    Joint,
    Branch,
    Junction,
    Junction2,
    Intern,
    Extern,
    Sprue,
    CylinderPoint,
    SquarePoint,
    DiameterHintBase,
    DiameterHintTip
}

/// <summary>
/// Kind of a link between sprue / gumball nodes; stored as an int.
/// </summary>
public enum LinkKind
{
    Normal,
    Free,
    Linked,
    Locked,
    Grouped,
    Translation,
    Object,
    ObjectJunction,
    JunctionJunction2,
    Middle,
    End,
    Attach,
    Bar,
    cyl,
    Dimension,
    Inpolytherm
}

/// <summary>
/// Geometry kind of a sprue link line.
/// </summary>
public enum LineKind
{
    FeedGateGeometry,
    FMC3FeedGateGeometry,
    FMC4FeedGateGeometry,
    FMC8FeedGateGeometry,
    MultiFeedGateGeometry,
    FrozenGateGeometry,
    SprueRingGeometry,
    // The sprue builders' names: links without a size are plain cylinders, links given the middle diameter
    // (resized by SetDimensionOffset) capped cylinders, the ring's dimension link the ring.
    None = FeedGateGeometry, Normal = FeedGateGeometry, Standard = FeedGateGeometry, Connector = FeedGateGeometry,
    Middle = FrozenGateGeometry, Round = FrozenGateGeometry, Cylinder = FrozenGateGeometry, CustomRadius = FrozenGateGeometry, ss = FrozenGateGeometry,
    MName = SprueRingGeometry
}

/// <summary>
/// Extra flag of a sprue node.
/// </summary>
public enum NodeFlag
{
    None,
    Sprue,
    Axisnorth,
    xyz
}

/// <summary>
/// Shape of a crease edge.
/// </summary>
public enum CreaseType
{
    Straight,
    Bent,
    Convex
}

/// <summary>
/// Type of a support point (SupportPoint.PointType, stored as an int) and the line styles drawn
/// for edges. Types 0 (ZMinimum) and 2 (Crease) are the fixed ones; the tip colours follow the
/// numbers (SupportPoint.GetTipColor).
/// </summary>
public enum LineStyle
{
    ZMinimum,
    Manual,
    Crease,
    Default,
    Anchor,
    LEAVE_AND_BIND,
    Scattered,
    ScatteredDisabled,
    Highlighted,
    Solid,
    Dashed
}

/// <summary>
/// Why a support point was rejected; the display colour follows the number
/// (SupportPoint.GetDisplayColor).
/// </summary>
public enum ColorCode
{
    Invalid,
    Filtered,
    OutsideSelection,
    TooClose,
    SameGroup,
    FixedNeighbour,
    NotFixedNeighbour,
    CreaseNeighbour,
    NonCreaseNeighbour,
    HigherNeighbour,
    LowerNeighbour,
    Success,
    App_Vd_PStlCheckerboardNotSupportHighSpeed,
    App_Vd_PStlRandomNoiseNotSupportHighSpeed,
    App_Vd_PStlSphereNotSupportHighSpeed
}

/// <summary>
/// Outcome of a support-placement step, and the pattern kinds of StepResolver.
/// </summary>
public enum ActionKind
{
    Succeeded,
    Failed,
    Blocked,
    ContactFailed,
    NotHighEnough,
    PointTooLow,
    checkerboard,
    sphere,
    // StepResolver's names for the planner's outcomes: a short drop (segment), an internal support on feet, a drop to the plate.
    square = PointTooLow,
    randomnoise = NotHighEnough,
    meshgrid = Succeeded
}

/// <summary>
/// Mode of the pick shader; the value is passed to it as an int (Lines = 2, GeometryLayer2).
/// </summary>
public enum OverlayMode
{
    Mesh,
    Depth,
    Lines,
    Highlight,
    Picking,
    Faces,
    BoundingBox,
    Shaded
}

/// <summary>
/// Layer a textured quad or text is drawn on.
/// </summary>
public enum DrawLayer
{
    Normal,
    Overlay,
    SDF_NORMAL
}

/// <summary>
/// How two polygons relate.
/// </summary>
public enum ContactKind
{
    None,
    Touching,
    Intersecting,
    Overlapping,
    Inside,
    Containing,
    FirstInsideSecond,
    SecondInsideFirst,
    FirstPartlyInside,
    SecondPartlyInside,
    equalInterior,
    containedInteriorCongruent,
    containedInteriorIncongruent,
    containingInterior,
    containingExterior
}

/// <summary>
/// Where a point lies relative to a polygon or region.
/// </summary>
public enum Containment
{
    None,
    Unknown,
    Undefined,
    Inside,
    Outside,
    On,
    OnEdge,
    OnVertex,
    Ambiguous
}

/// <summary>
/// Support mode chosen for imported models, and the answer of the ask-for-all dialog.
/// </summary>
public enum SupportModeKind
{
    None,
    Yes,
    No,
    YesToAll,
    NoToAll,
    SelectedInSupportMode,
    SelectedInOpenMode,
    SelectedInClosedMode1,
    SelectedInNowarpMode
}

/// <summary>
/// Corner or rule the nester places parts from.
/// </summary>
public enum FitMode
{
    Auto,
    Center,
    BottomLeft,
    BottomRight,
    TopLeft,
    TopRight,
    LeftBottom,
    RightTop
}

/// <summary>
/// Flags of a lattice cell: which beams leave the node of the cell.
/// </summary>
[System.Flags]
public enum CellFlags
{
    None = 0,
    Node = 1,
    Junction = 2,
    TipAnchor = 4,
    VerticalUp = 8,
    DiagonalXUp = 16,
    DiagonalXDown = 32,
    DiagonalYUp = 64,
    DiagonalYDown = 128
}

/// <summary>
/// Resolution of the orientation search.
/// </summary>
public enum SearchMode
{
    Normal,
    Coarse
}

/// <summary>
/// Kind of a cached media item (BookletFile.Type, stored as an int).
/// </summary>
public enum ListState
{
    Image,
    Images = Image,
    Video,
    Booklet
}

/// <summary>
/// Role of a beam end at a connection; stored as an int.
/// </summary>
public enum ConnectionRole
{
    Default,
    None,
    Center,
    Brace,
    Connector,
    Blocked,
    Released
}

/// <summary>
/// Printer command kind.
/// </summary>
public enum CommandKind
{
    Expose
}

/// <summary>
/// Licence-server request kind.
/// </summary>
public enum RequestKind
{
    CheckoutIndustrial,
    CheckoutFloatingServer,
    RenewFloatingLease,
    FinishFloatingLease
}

/// <summary>
/// Proofing render method.
/// </summary>
public enum RenderingMethod
{
    Default,
    SMP
}

/// <summary>
/// How an implicit surface is drawn.
/// </summary>
public enum RenderMode
{
    Points
}

/// <summary>
/// State of the scanline rasterizer's pen.
/// </summary>
public enum PenState
{
    Initial,
    MoveTo,
    LineTo,
    Closed
}

/// <summary>
/// Polygon fill rule of the scanline rasterizer.
/// </summary>
public enum FillMode
{
    NonZero,
    EvenOdd
}

/// <summary>
/// Antialiasing sample count of the slice rasterizers.
/// </summary>
public enum AntiAliasingSamples
{
    None,
    Two,
    Four,
    Eight,
    X16,
    Samples256
}

/// <summary>
/// State of a nested part / polygon.
/// </summary>
public enum PartState
{
    Normal,
    Active,
    Inverted,
    Polygon,
    Rectangle = Active,
    Mesh = Inverted
}

/// <summary>
/// Kind of a notification.
/// </summary>
public enum NotificationKind
{
    MachineMessage
}

/// <summary>
/// Result of an edge contraction of the mesh optimizer.
/// </summary>
public enum ContractResult
{
    Collapsed,
    Ignored,
    Degenerate,
    BoundaryEdge,
    NonManifold,
    FlipsTriangle,
    InvalidCorner,
    EdgeTooLong
}

/// <summary>
/// Kind of a segment intersection that activates a check.
/// </summary>
public enum ActivationMode
{
    Manual,
    Crossing,
    VertexCrossing,
    EndpointTouch,
    CollinearTouch,
    CollinearOverlap
}
