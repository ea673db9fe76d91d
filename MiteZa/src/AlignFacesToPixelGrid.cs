/*
 * Moves models and linked copies on the XY plane so that chosen points sit on a grid. Each grid
 * cell is the machine pixel pitch times a step, counted from the machine corner. The tool turns
 * the pixel grid on if needed and hands PrintSession an action command. Hovering previews the snap
 * of the face vertex nearest the pointer, and clicking shifts the model by that offset. Static
 * helpers compute offsets for points or box corners and apply them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[MenuItem(CommandCategory.Move, "This command allows you to align faces to the pixel grid, thereby making sure that when using anti aliasing the edge is sharp on the pixel grid and non anti aliased. \r\nWhen you pick a face the bottom vertex will be aligned in both x and y direction on the pixel grid.", 0)]
internal sealed class AlignFacesToPixelGrid : DocumentBase
{
  /// <summary>
  /// Set only when OnChanged had to turn the grid on, and shared by all instances. Whichever of
  /// RestorePixelGrid or AlignSelectedFace runs next clears it and toggles the grid back.
  /// </summary>
  private static bool pixelGridShownByTool;

  public AlignFacesToPixelGrid()
    : base(StringPool.GetString(313595692))
  {
    this.SetTag(StringPool.GetString(313695735));
    this.SetDescription(StringPool.GetString(313695704));
    this.DefaultHeight = 1118;
    this.SetItemType(typeof(InfillPreview));
    this.SetCategory(ResourceStrings.ResourceText325());
  }

  public override string GetToolName() => ResourceStrings.ResourceText074();

  public override string GetToolDescription() => ResourceStrings.ResourceText075();

  protected override void OnChanged(EventArgs e)
  {
    base.OnChanged(e);
    // The grid is toggled only when the settings show it off, so a grid the user had on is never
    // switched off afterwards.
    if (!PrintSession.GetAppSettings().ShowPixelGrid)
    {
      ToolbarCommands.ShowPixelGrid.RaiseChanged();
      AlignFacesToPixelGrid.pixelGridShownByTool = true;
    }
    // AlignSelectedFace is the main callback and RestorePixelGrid the second one. Highlight and
    // active state are set only if PrintSession accepts the command.
    ActionCommand command = new ActionCommand(ResourceStrings.ResourceText076(), new Action<SupportSegmentData>(this.AlignSelectedFace), new Action(this.RestorePixelGrid), true);
    command.SetOnCommand(new Action<PathSegment>(this.DrawSnapPreview));
    if (PrintSession.SetActiveTool(command, false))
    {
      this.SetHighlighted(true);
      this.SetActive(true);
    }
  }

  private void DrawSnapPreview(PathSegment segment)
  {
    Vector32 vertex = AlignFacesToPixelGrid.GetNearestFaceVertex(segment.Source, segment.Start, segment.Index);
    Vector32 snapped = AlignFacesToPixelGrid.SnapToGrid(vertex);
    // Both ends get the same fixed Z, so the preview line is drawn flat from the vertex to its
    // snapped position.
    vertex.Z = 2f / 1000f;
    snapped.Z = 2f / 1000f;
    AppBootstrap.GetMainForm().Viewport.DrawLine(vertex, snapped, PrintSession.GetAppSettings().NodeLineColor, 2f);
  }

  public void RestorePixelGrid()
  {
    this.SetActive(false);
    if (!AlignFacesToPixelGrid.pixelGridShownByTool)
      return;
    AlignFacesToPixelGrid.pixelGridShownByTool = false;
    ToolbarCommands.ShowPixelGrid.RaiseChanged();
  }

  public void AlignSelectedFace(SupportSegmentData measureApplier)
  {
    StlModel model = measureApplier.model;
    // Models whose GetMode is nonzero are left alone, and so is the grid flag.
    if (model.GetMode() != 0U)
      return;
    DebugDraw.FlushShapes();
    Vector32 vertex = AlignFacesToPixelGrid.GetNearestFaceVertex(model, measureApplier.startPoint, measureApplier.index);
    AppBootstrap.GetMainForm()?.Viewport?.ClearTransient(false);
    Vector32 snapped = AlignFacesToPixelGrid.SnapToGrid(vertex);
    PrintSession.IsOrthographic = true;
    // The offset is snapped minus vertex with zero Z; for example, x 0.12 snapping to 0.1 gives
    // -0.02. It is applied between setting IsOrthographic true and false, and then
    // ApplyDocumentState runs.
    model.ScaleChildren(snapped.X - vertex.X, snapped.Y - vertex.Y, 0.0f);
    PrintSession.IsOrthographic = false;
    PrintSession.ApplyDocumentState(false);
    if (!AlignFacesToPixelGrid.pixelGridShownByTool)
      return;
    AlignFacesToPixelGrid.pixelGridShownByTool = false;
    ToolbarCommands.ShowPixelGrid.RaiseChanged();
  }

  public static Vector32 GetClosestSnapPoint(BoundingBox3 closestNodeTriangle)
  {
    Vector32 minCorner = closestNodeTriangle.MinCorner();
    Vector32 cornerXMax = closestNodeTriangle.CornerXMax();
    Vector32 cornerXYMax = closestNodeTriangle.CornerXYMax();
    Vector32 cornerYMax = closestNodeTriangle.CornerYMax();
    // Each value is an offset (grid point minus corner), not a point. The shortest is returned,
    // and on equal lengths the earlier corner wins.
    Vector32 snapPoint1 = AlignFacesToPixelGrid.SnapToGrid(minCorner) - minCorner;
    Vector32 snapPoint2 = AlignFacesToPixelGrid.SnapToGrid(cornerXMax) - cornerXMax;
    Vector32 snapPoint3 = AlignFacesToPixelGrid.SnapToGrid(cornerXYMax) - cornerXYMax;
    Vector32 snapPoint4 = AlignFacesToPixelGrid.SnapToGrid(cornerYMax) - cornerYMax;
    Vector32 closest = snapPoint1;
    if ((double) snapPoint2.Length() < (double) closest.Length())
      closest = snapPoint2;
    if ((double) snapPoint3.Length() < (double) closest.Length())
      closest = snapPoint3;
    if ((double) snapPoint4.Length() < (double) closest.Length())
      closest = snapPoint4;
    return closest;
  }

  public static void AlignObject(MiteZa.fobject.FLinkedCopy patch, bool saveChange)
  {
    Vector32 snapPoint = AlignFacesToPixelGrid.GetClosestSnapPoint(patch.CreateOutline(false));
    AlignFacesToPixelGrid.MoveObject(patch, snapPoint, saveChange);
  }

  public static void AlignObject(StlModel node, bool saveChange)
  {
    Vector32 snapPoint = AlignFacesToPixelGrid.GetClosestSnapPoint(node.GetBoundingBox());
    AlignFacesToPixelGrid.MoveObject(node, snapPoint, saveChange);
  }

  public static void MoveObject(Part node, Vector32 snapPoint, bool saveChange)
  {
    // A zero XY offset returns early. With saveChange false the move happens without touching
    // IsOrthographic or ApplyDocumentState.
    if (snapPoint.X == 0.0 && snapPoint.Y == 0.0)
      return;
    if (saveChange)
      PrintSession.IsOrthographic = true;
    node.ScaleChildren(snapPoint.X, snapPoint.Y, 0.0f);
    if (!saveChange)
      return;
    PrintSession.IsOrthographic = false;
    PrintSession.ApplyDocumentState(false);
  }

  public static Vector32 SnapToGrid(
    Vector32 position,
    int? scale = null)
  {
    // The position is shifted by half the machine size so cells count from the corner. For
    // example, with SizeX 100, pitch 0.05 and step 1, x 0.12 becomes 50.12, which is 1002.4 cells
    // and rounds to 1002, giving 50.1 - 50 = 0.1. Z passes through unchanged.
    Vector2 center = new Vector2((float) PrintSession.GetCurrentMachine().SizeX / 2f, (float) PrintSession.GetCurrentMachine().SizeY / 2f);
    Vector2 shifted = position.ToVector2() + center;
    Vector2 pixelPitch = MachineHelpers.GetPixelPitch(null);
    int step = BuildOverlayRenderer.GridStep;
    if (scale.HasValue)
      step = scale.Value;
    float cellX = step * pixelPitch.X;
    float cellY = step * pixelPitch.Y;
    // Exact halves round away from zero, not to even.
    float snappedX = (float) Math.Round((double) (shifted.X / cellX), MidpointRounding.AwayFromZero) * cellX - center.X;
    float snappedY = (float) Math.Round((double) (shifted.Y / cellY), MidpointRounding.AwayFromZero) * cellY - center.Y;
    return new Vector32(snappedX, snappedY, position.Z);
  }

  public static Vector32 GetSnapOffset(
    Vector32 position,
    int? scale = null)
  {
    return AlignFacesToPixelGrid.SnapToGrid(position, scale) - position;
  }

  public static Vector32 GetNearestFaceVertex(
    StlModel objectSTL,
    Vector32 mouseIntersection,
    int nodeTriangleIndex)
  {
    // Only the first child mesh is used, and LINQ First throws if there is none. The closest of
    // the three vertices wins, and ties keep the earlier one.
    Vector32[] faceVertices = Enumerable.First<FoldableMesh>((IEnumerable<FoldableMesh>) objectSTL.GetChildren()).GetFaceVertices(nodeTriangleIndex);
    Vector32 nearest = faceVertices[0];
    if ((double) (faceVertices[1] - mouseIntersection).Length() < (double) (nearest - mouseIntersection).Length())
      nearest = faceVertices[1];
    if ((double) (faceVertices[2] - mouseIntersection).Length() < (double) (nearest - mouseIntersection).Length())
      nearest = faceVertices[2];
    return nearest;
  }
}
