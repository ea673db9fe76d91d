/*
 * Models a structural node, a sphere, cylinder or square beam, centered at Position and linked to
 * Beams. It persists its fields in a fixed order and keeps its selection state in step with the
 * selected and derived node lists of a StructureModel. It also widens bounding corners and moves
 * or transforms itself. For column nodes Position.Z is the middle of a vertical span of Height, so
 * several methods keep Z fixed or derive Height from it. Tessellation and face counts choose an
 * AppContext geometry generator by Shape, while drawing and the pick pass draw columns as segments
 * and every other node as a sphere.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;

[FileType(MiteZa.io.FTypes.FNodeV2)]
public sealed class BeamNode : BaseElement, IPersistable, IPickable
{
  public Guid Id;
  /// <summary>
  /// Beams meeting at this node; selection and transforms walk this list, and a clone starts with
  /// an empty one.
  /// </summary>
  public List<Beam> Connections = new List<Beam>();
  private List<int> pointIndices;
  public Vector32 Position;
  public ShapeKind Shape;
  public NodeKind Alignment;
  public float Width;
  public float Depth;
  public float Height;
  public bool IsSelected;
  public bool IsHighlighted;
  /// <summary>
  /// Base of the pick value range tested in HasFlag and passed to the flagged draw calls in Reset.
  /// </summary>
  private uint flags;
  /// <summary>
  /// Compared with DragLimits.Selected in HasFlag.
  /// </summary>
  private uint mask;

  public BeamNode()
  {
  }

  public BeamNode(
    ShapeKind shape,
    NodeKind alignment,
    ref Vector32 position,
    float width,
    float depth,
    float height)
  {
    this.Id = Guid.NewGuid();
    this.Shape = shape;
    this.Alignment = alignment;
    this.Width = width;
    this.Depth = depth;
    this.Position = position;
    this.Height = height;
  }

  /// <summary>
  /// A sphere node: width, depth and height all take the diameter.
  /// </summary>
  public BeamNode(NodeKind alignment, ref Vector32 position, float diameter)
    : this(ShapeKind.Sphere, alignment, ref position, diameter, diameter, diameter)
  {
  }

  public List<int> GetPointIndices() => this.pointIndices;

  public void SetPointIndices(List<int> indices) => this.pointIndices = indices;

  public uint GetFlags() => this.flags;

  public void SetFlags(uint value) => this.flags = value;

  public uint GetMask() => this.mask;

  public void SetMask(uint value) => this.mask = value;

  /// <summary>
  /// Returns a copy with a fresh Id, no connections and no selection or highlight, keeping shape,
  /// size and position.
  /// </summary>
  public BeamNode Clone()
  {
    BeamNode node = (BeamNode) this.MemberwiseClone();
    node.Id = Guid.NewGuid();
    // The clone holds the same point index list object as the original, not a copy of it.
    node.SetPointIndices(this.GetPointIndices());
    node.Connections = new List<Beam>();
    node.IsSelected = false;
    node.IsHighlighted = false;
    return node;
  }

  public Guid GetId2() => this.Id;

  public short PropertyCount => 8;

  /// <summary>
  /// Values must stay in the exact order ReadProperties consumes them; the eight writes match
  /// PropertyCount, with Height last.
  /// </summary>
  public void WriteProperties(DataWriter writer)
  {
    TypeRegistry.ApplyDepth(writer, this.PropertyCount);
    writer.Write(this.Id);
    writer.Write(this.Position);
    writer.Write((int) this.Shape);
    writer.Write((int) this.Alignment);
    writer.Write(this.Width);
    writer.Write(this.Depth);
    writer.Write(this.GetPointIndices());
    writer.Write(this.Height);
  }

  public void ReadProperties(ISettingsReader reader)
  {
    TypeRegistry.LoadDepth(reader);
    this.Id = reader.GetGuid();
    this.Position = reader.GetPoint();
    this.Shape = (ShapeKind) reader.GetInt();
    this.Alignment = (NodeKind) reader.GetInt();
    this.Width = reader.GetFloat();
    this.Depth = reader.GetFloat();
    this.SetPointIndices(reader.GetIntList());
    // At nesting depth 0 no height is read: a column derives it as twice Z, so Z = 1.5 gives
    // Height 3 and a bottom at 0, and other kinds keep their current Height.
    if (TypeRegistry.NestingDepth == 0)
    {
      if (this.Alignment == NodeKind.Column)
        this.Height = this.Position.Z * 2f;
    }
    else
      this.Height = reader.GetFloat();
  }

  public bool GetIsSelected() => this.IsSelected;

  /// <summary>
  /// Start and end are the center shifted half the height down or up in Z, e.g. Z 4 and Height 2
  /// give 3 and 5.
  /// </summary>
  public Vector32 GetStartPoint() => new Vector32(this.Position.X, this.Position.Y, this.Position.Z - 0.5f * this.Height);

  public Vector32 GetEndPoint() => new Vector32(this.Position.X, this.Position.Y, this.Position.Z + 0.5f * this.Height);

  /// <summary>
  /// Tip nodes are drawn 3% wider, so width 2 becomes 2.06.
  /// </summary>
  public float GetScaledWidth()
  {
    float num = 1f;
    if (this.Alignment == NodeKind.Tip)
      num = 1.03f;
    return this.Width * num;
  }

  /// <summary>
  /// Besides marking itself, selection highlights the node and lets every connected beam attach its
  /// joints to the model.
  /// </summary>
  public void Select(StructureModel model)
  {
    this.IsSelected = true;
    CoreExtensions.AddIfMissing<BeamNode>(model.GetSelectedNodes(), this);
    this.Highlight(model);
    this.ActivateLinks(model);
  }

  public void Highlight(StructureModel model)
  {
    this.IsHighlighted = true;
    CoreExtensions.AddIfMissing<BeamNode>(model.GetDerivedNodes(), this);
  }

  public void ActivateLinks(StructureModel model)
  {
    foreach (Beam beam in this.Connections)
      beam.AttachJoints(model);
  }

  public void Deselect(StructureModel model)
  {
    this.IsSelected = false;
    model.GetSelectedNodes().Remove(this);
    this.Unhighlight(model);
    this.DeactivateLinks(model);
  }

  public void Unhighlight(StructureModel model)
  {
    this.IsHighlighted = false;
    model.GetDerivedNodes().Remove(this);
  }

  /// <summary>
  /// A beam is detached only when its other node is not selected, so a beam between two selected
  /// nodes stays attached after one is deselected.
  /// </summary>
  public void DeactivateLinks(StructureModel model)
  {
    foreach (Beam beam in this.Connections)
    {
      if (!beam.GetOppositeNode(this).GetIsSelected())
        beam.DetachFromLinks(model);
    }
  }

  /// <summary>
  /// Lowers each coordinate of a running minimum corner to include this node. Columns reach out by
  /// the full larger of width and depth horizontally; other nodes form a cube of half the width.
  /// </summary>
  public void ClampToMinBounds(ref Vector32 a)
  {
    if (this.Alignment == NodeKind.Column)
    {
      float num1 = this.Width > this.Depth ? this.Width : this.Depth;
      // The column bottom never goes below 0, so Z 2 with Height 6 contributes 0, not -1.
      float num2 = Math.Max(0.0f, this.Position.Z - 0.5f * this.Height);
      a.X = this.Position.X - num1 < a.X ? this.Position.X - num1 : a.X;
      a.Y = this.Position.Y - num1 < a.Y ? this.Position.Y - num1 : a.Y;
      a.Z = num2 < a.Z ? num2 : a.Z;
    }
    else
    {
      float num5 = 0.5f * this.Width;
      a.X = this.Position.X - (double) num5 < a.X ? this.Position.X - num5 : a.X;
      a.Y = this.Position.Y - (double) num5 < a.Y ? this.Position.Y - num5 : a.Y;
      a.Z = this.Position.Z - (double) num5 < a.Z ? this.Position.Z - num5 : a.Z;
    }
  }

  /// <summary>
  /// Mirror of ClampToMinBounds raising a running maximum corner; the column top is not limited.
  /// </summary>
  public void ClampToMaxBounds(ref Vector32 a)
  {
    if (this.Alignment == NodeKind.Column)
    {
      float num1 = this.Width > this.Depth ? this.Width : this.Depth;
      float num2 = this.Position.Z + 0.5f * this.Height;
      a.X = this.Position.X + num1 > a.X ? this.Position.X + num1 : a.X;
      a.Y = this.Position.Y + num1 > a.Y ? this.Position.Y + num1 : a.Y;
      a.Z = num2 > a.Z ? num2 : a.Z;
    }
    else
    {
      float num5 = 0.5f * this.Width;
      a.X = this.Position.X + (double) num5 > a.X ? this.Position.X + num5 : a.X;
      a.Y = this.Position.Y + (double) num5 > a.Y ? this.Position.Y + num5 : a.Y;
      a.Z = this.Position.Z + (double) num5 > a.Z ? this.Position.Z + num5 : a.Z;
    }
  }

  /// <summary>
  /// A zero-length offset returns early; otherwise all three axes move.
  /// </summary>
  public void Translate(ref Vector32 a)
  {
    if ((double) a.LengthSquared() == 0.0)
      return;
    this.Position.X += a.X;
    this.Position.Y += a.Y;
    this.Position.Z += a.Z;
  }

  public void TranslateHorizontal(ref Vector32 a)
  {
    if ((double) a.LengthSquared() == 0.0)
      return;
    this.Position.X += a.X;
    this.Position.Y += a.Y;
    // Columns move only horizontally, so their vertical span is kept.
    if (this.Alignment == NodeKind.Column)
      return;
    this.Position.Z += a.Z;
  }

  /// <summary>
  /// Transforms the position. When all three diagonal entries are positive and none equals 1,
  /// width, depth and the beam ends at this node scale by M11, e.g. 2 turns width 1 into 2. Columns
  /// then get their old Z back.
  /// </summary>
  public void ApplyTransform(ref Matrix42 a)
  {
    float savedZ = this.Position.Z;
    Vector32.Transform(ref this.Position, ref a, out this.Position);
    if ((double) a.M11() > 0.0 && (double) a.M22() > 0.0 && (double) a.M33() > 0.0 && (double) a.M11() != 1.0 && (double) a.M22() != 1.0 && (double) a.M33() != 1.0)
    {
      float num = a.M11();
      this.Width *= num;
      this.Depth *= num;
      foreach (Beam beam in this.Connections)
      {
        if (beam.StartNode == this)
          beam.StartWidth *= num;
        if (beam.EndNode == this)
          beam.EndWidth *= num;
      }
    }
    if (this.Alignment != NodeKind.Column)
      return;
    this.Position.Z = savedZ;
  }

  /// <summary>
  /// Appends this node's triangles and vertices to shared arrays, advancing both indices. Shapes
  /// other than the three known ones add nothing.
  /// </summary>
  public void Tessellate(
    Triangle[] triangles,
    Vector32[] vertices,
    ref int triangleIndex,
    ref int vertexIndex)
  {
    if (this.Shape == ShapeKind.Sphere)
    {
      AppContext.Current2.WriteVertices(triangles, vertices, ref triangleIndex, ref vertexIndex, ref this.Position, this.Width);
    }
    else
    {
      if (this.Shape == ShapeKind.Cylinder)
      {
        Vector32 start = this.GetStartPoint();
        Vector32 end = this.GetEndPoint();
        AppContext.Spiral.SliceSegment(triangles, vertices, ref triangleIndex, ref vertexIndex, ref start, this.Width, ref end, this.Depth);
        return;
      }
      if (this.Shape != ShapeKind.SquareBeam)
        return;
      Vector32 beamStart = this.GetStartPoint();
      Vector32 beamEnd = this.GetEndPoint();
      AppContext.SpiralCoarse.SliceSegment(triangles, vertices, ref triangleIndex, ref vertexIndex, ref beamStart, this.Width, ref beamEnd, this.Depth);
    }
  }

  /// <summary>
  /// Face count of the generator Tessellate uses for this shape, or 0 when it adds none.
  /// </summary>
  public int GetSectionArea()
  {
    if (this.Shape == ShapeKind.Sphere)
      return AppContext.Current2.GetFaceCount();
    if (this.Shape == ShapeKind.Cylinder)
      return AppContext.Spiral.GetFaceCount();
    return this.Shape == ShapeKind.SquareBeam ? AppContext.SpiralCoarse.GetFaceCount() : 0;
  }

  /// <summary>
  /// Adjacency count of the same generator chosen in GetSectionArea, or 0 for unknown shapes.
  /// </summary>
  public int GetSectionModulus()
  {
    if (this.Shape == ShapeKind.Sphere)
      return AppContext.Current2.GetAdjacencyCount();
    if (this.Shape == ShapeKind.Cylinder)
      return AppContext.Spiral.GetAdjacencyCount();
    return this.Shape == ShapeKind.SquareBeam ? AppContext.SpiralCoarse.GetAdjacencyCount() : 0;
  }

  /// <summary>
  /// The square beam length is the span from start to end, which equals the absolute Height.
  /// </summary>
  public float ComputeSectionArea()
  {
    if (this.Shape == ShapeKind.Cylinder)
      return ShapeIntegrals.IntegrateFirstMoment(this.Height, this.Width, this.Depth);
    if (this.Shape == ShapeKind.Sphere)
      return ShapeIntegrals.IntegrateSquare(this.Width);
    return this.Shape == ShapeKind.SquareBeam ? ShapeIntegrals.IntegrateSecondMoment((this.GetEndPoint() - this.GetStartPoint()).Length(), this.Width, this.Depth) : 0.0f;
  }

  /// <summary>
  /// Anchor nodes always show; all others only when the lattice display mode is Normal.
  /// </summary>
  public bool CanBeShown()
  {
    DisplayMode mode = StructureModel.GetLatticeMode();
    return this.Alignment == NodeKind.Anchor || mode == DisplayMode.Normal;
  }

  /// <summary>
  /// Columns of a shape other than cylinder or square beam draw nothing.
  /// </summary>
  public void DrawBody(SKColor color)
  {
    if (!this.CanBeShown())
      return;
    if (this.Alignment == NodeKind.Column)
    {
      if (this.Shape == ShapeKind.Cylinder)
        AppContext.Spiral.DrawLine(this.GetStartPoint(), this.Width, this.GetEndPoint(), this.Depth, color);
      else if (this.Shape == ShapeKind.SquareBeam)
        AppContext.SpiralCoarse.DrawLine(this.GetStartPoint(), this.Width, this.GetEndPoint(), this.Depth, color);
    }
    else
      AppContext.Current2.DrawFilled(this.Position, this.GetScaledWidth(), color);
  }

  /// <summary>
  /// Pick pass: the same geometry as DrawBody, drawn in the selection color with this node's flags
  /// after SetPick.
  /// </summary>
  public void Reset()
  {
    if (!this.CanBeShown())
      return;
    ((IPickable) this).SetPick();
    if (this.Alignment == NodeKind.Column)
    {
      if (this.Shape == ShapeKind.Cylinder)
        AppContext.Spiral.DrawLineWithFlags(this.GetStartPoint(), this.Width, this.GetEndPoint(), this.Depth, PrintSession.GetAppSettings().SelectionColor, this.GetFlags());
      else if (this.Shape == ShapeKind.SquareBeam)
        AppContext.SpiralCoarse.DrawLineWithFlags(this.GetStartPoint(), this.Width, this.GetEndPoint(), this.Depth, PrintSession.GetAppSettings().SelectionColor, this.GetFlags());
    }
    else
      AppContext.Current2.DrawFilledWithFlags(this.Position, this.GetScaledWidth(), PrintSession.GetAppSettings().SelectionColor, this.GetFlags());
  }

  /// <summary>
  /// Returns the face count, which HasFlag uses as the length of this node's pick value range.
  /// </summary>
  public int GetId() => this.GetSectionArea();

  /// <summary>
  /// True when the value falls in [flags, flags + face count) and the mask equals
  /// DragLimits.Selected, e.g. flags 100 with 40 faces accept 100 to 139.
  /// </summary>
  public bool HasFlag(uint a)
  {
    uint num = a;
    return num >= this.GetFlags() && num < this.GetFlags() + this.GetId() && DragLimits.Selected == this.GetMask();
  }

  /// <summary>
  /// Scaling is always turned off. Columns also lose axis lock and rotation, anchors turn off the
  /// gumball and its moves, and the remaining nodes lose only axis lock.
  /// </summary>
  public void ClearDisplayFlags(ref GumballFlags a)
  {
    a.ScaleEnabled = false;
    a.ScaleUniform = false;
    a.ScaleFree = false;
    if (this.Alignment == NodeKind.Column)
    {
      a.LockAxes = false;
      a.RotateEnabled = false;
    }
    else if (this.Alignment == NodeKind.Anchor)
    {
      a.Enabled = false;
      a.TranslateEnabled = false;
      a.RotateEnabled = false;
    }
    else
      a.LockAxes = false;
  }
}
