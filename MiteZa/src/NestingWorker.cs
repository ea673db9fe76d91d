/*
 * Arranges selected parts and linked copies on the build area one floor at a time. Visible
 * Model-kind parts are grouped by base height rounded to three decimals. For each group, their
 * clip boxes and the outlines of copies with a matching rounded scale become QuadNodes. These are
 * sorted largest first and passed one by one to NestPlacer, which returns a position relative to
 * the hulls already placed on that floor. The matching model or copy then receives an offset built
 * from its center, its lowest Z and that position, and the result callback fires once after all
 * floors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.fobject;
using MiteZa.fsettings;
using MiteZa.objects;

internal sealed class NestingWorker : BackgroundJobBase
{
  protected override void ExecuteCore()
  {
    List<QuadNode> hulls = null;
    NestingWorker.RotationFilter filter = null;
    QuadNode buildArea = null;
    // Distinct rounded heights define the floors: base heights 5.0004 and 4.9996 both round to 5.0
    // and share a floor, while 5.002 forms another. An empty selection skips the loop, but the
    // view is still reset and the callback still fires.
    List<float>.Enumerator heights = this.SelectedParts.Where<StlModel>((Func<StlModel, bool>) (a => a.GetMode() == ObjectKind.Model && a.IsVisible)).Select<StlModel, float>((Func<StlModel, float>) (a => (float) Math.Round((double) a.GetBaseHeight(), 3))).Distinct<float>().ToList<float>().GetEnumerator();
    PrintSession.IsOrthographic = true;
    while (heights.MoveNext())
    {
      filter = new NestingWorker.RotationFilter();
      filter.Angle = heights.Current;
      // The build area is rebuilt for each floor from the bounds computed in the constructor.
      buildArea = new QuadNode(new Vector2(this.MinX, this.MinY), new Vector2(this.MaxX, this.MaxY));
      hulls = new List<QuadNode>();
      foreach (StlModel part in this.SelectedParts.Where<StlModel>(new Func<StlModel, bool>(filter.MatchesAngle)).ToList<StlModel>())
        hulls.Add(new QuadNode(part.GetClipBox().GetMin().ToVector2(), part.GetClipBox().GetMax().ToVector2(), part.Id));
      // Copies are picked per floor, from the passed-in list when there is one, else from all
      // linked copies.
      List<FLinkedCopy> floorCopies = (this.SelectedCopies ?? PrintSession.LinkedCopies).Where<FLinkedCopy>(new Func<FLinkedCopy, bool>(filter.MatchesAngleCopy)).ToList<FLinkedCopy>();
      foreach (FLinkedCopy flinkedCopy in floorCopies)
        hulls.Add(new QuadNode(flinkedCopy.CreateOutline(true).GetMin().ToVector2(), flinkedCopy.CreateOutline(true).GetMax().ToVector2(), flinkedCopy.Id));
      // Sorting by diagonal length places bigger footprints first, so a 30x40 hull (length 50)
      // goes before a 20x20 one (about 28.3).
      List<QuadNode> list = ((IEnumerable<QuadNode>) hulls).OrderByDescending<QuadNode, float>((Func<QuadNode, float>) (a => a.Size.Length())).ToList<QuadNode>();
      // This list is reset for each floor, so parts on different floors are never checked against
      // each other.
      List<QuadNode> placedHulls = new List<QuadNode>();
      for (int index = 0; index < list.Count; ++index)
      {
        NestingWorker.ItemIdMatcher matcher = new NestingWorker.ItemIdMatcher();
        Vector32 relativeTo = Vector32.Zero;
        matcher.Placement = list[index];
        // The offset negates the hull's center: with center (10, 5), lowest Z 2 and placed
        // position (50, 60), relativeTo becomes (40, 55, -2).
        Vector32 offset = new Vector32(-matcher.Placement.Center.X, -matcher.Placement.Center.Y, 0.0f);
        Vector2 position = new NestPlacer(matcher.Placement, placedHulls, buildArea, this.Origin, this.Margin).PlaceNext();
        // Models are tried before copies; if the id matches neither, nothing moves, but the hull
        // still joins placedHulls below.
        if (PrintSession.Models.Any<StlModel>(new Func<StlModel, bool>(matcher.MatchesItemId)))
        {
          StlModel model = PrintSession.Models.FirstOrDefault<StlModel>(new Func<StlModel, bool>(matcher.MatchesFirstItemId));
          Vector32 floorOffset = new Vector32(0.0f, 0.0f, -model.GetClipBox().GetMin().Z);
          relativeTo = offset + floorOffset + new Vector32(position.X, position.Y, 0.0f);
          model.ScaleChildren(relativeTo);
        }
        else if (PrintSession.LinkedCopies.Any<FLinkedCopy>(new Func<FLinkedCopy, bool>(matcher.MatchesCopyId)))
        {
          FLinkedCopy flinkedCopy = PrintSession.LinkedCopies.FirstOrDefault<FLinkedCopy>(new Func<FLinkedCopy, bool>(matcher.MatchesFirstCopyId));
          Vector32 floorOffset = new Vector32(0.0f, 0.0f, -flinkedCopy.CreateOutline(true).GetMin().Z);
          relativeTo = offset + floorOffset + new Vector32(position.X, position.Y, 0.0f);
          flinkedCopy.ScaleChildren(relativeTo);
        }
        placedHulls.Add(matcher.Placement);
        // index is zero-based, so the last report for a floor shows count minus one.
        this.GetWriter()?.Invoke(ResourceStrings.ResourceText223(), index, list.Count, string.Empty);
      }
    }
    // Restores the view mode and applies the document state before signalling completion with
    // false and no payload.
    PrintSession.IsOrthographic = false;
    PrintSession.ApplyDocumentState(false);
    this.running = false;
    this.resultCallback?.Invoke(false, null);
  }

  public NestingWorker(ProgressCallback progress, ExportContext context, NestingSettings settings)
    : base(context, progress)
  {
    // A null linkedCopies makes ExecuteCore fall back to every linked copy in the session.
    this.SelectedCopies = settings.linkedCopies;
    this.SelectedParts = settings.selectedObjects;
    this.Margin = settings.Margin;
    // Only the first nest area sets the bounds, from the minimum and maximum X and Y over its
    // points, so NestAreas must hold at least one non-empty area.
    this.MinX = ((IEnumerable<Vector2>) settings.NestAreas[0]).Min<Vector2>((Func<Vector2, float>) (t => t.X));
    this.MaxX = ((IEnumerable<Vector2>) settings.NestAreas[0]).Max<Vector2>(NestingWorker.NestingSelectors.SelectMaxX ?? (NestingWorker.NestingSelectors.SelectMaxX = new Func<Vector2, float>(NestingWorker.NestingSelectors.Instance.GetX)));
    this.MinY = ((IEnumerable<Vector2>) settings.NestAreas[0]).Min<Vector2>(NestingWorker.NestingSelectors.SelectMinY ?? (NestingWorker.NestingSelectors.SelectMinY = new Func<Vector2, float>(NestingWorker.NestingSelectors.Instance.GetY)));
    this.MaxY = ((IEnumerable<Vector2>) settings.NestAreas[0]).Max<Vector2>(NestingWorker.NestingSelectors.SelectMaxY ?? (NestingWorker.NestingSelectors.SelectMaxY = new Func<Vector2, float>(NestingWorker.NestingSelectors.Instance.GetOffsetY)));
    this.PartOrder = settings.PartOrder;
    this.Origin = settings.Origin;
  }

  private List<StlModel> SelectedParts { get; set; }

  private List<FLinkedCopy> SelectedCopies { get; set; }

  /// <summary>
  /// Defaults to 1, but the constructor always replaces it with settings.Margin.
  /// </summary>
  private float Margin { get; set; } = 1f;

  private NestOrigin Origin { get; set; }

  private NestingPartOrder PartOrder { get; set; }

  private float MinX { get; set; }

  private float MaxX { get; set; }

  private float MinY { get; set; }

  private float MaxY { get; set; }

  [Serializable]
  private sealed class NestingSelectors
  {
    public static readonly NestingWorker.NestingSelectors Instance = new NestingWorker.NestingSelectors();
    public static Func<Vector2, float> SelectMinX;
    public static Func<Vector2, float> SelectMaxX;
    public static Func<Vector2, float> SelectMinY;
    public static Func<Vector2, float> SelectMaxY;
    public static Func<StlModel, bool> IsFixedPart;
    public static Func<StlModel, float> PartRotation;
    public static Func<QuadNode, float> PlacementKey;

    internal float GetX(Vector2 a) => a.X;

    internal float GetY(Vector2 a) => a.Y;

    internal float GetOffsetY(Vector2 a) => a.Y;

    internal bool IsFixed(StlModel a) => a.GetMode() == ObjectKind.Model && a.IsVisible;

    internal float GetRoundedRotation(StlModel a) => (float) Math.Round((double) a.GetBaseHeight(), 3);

    internal float GetPlacementKey(QuadNode a) => a.Size.Length();
  }

  /// <summary>
  /// Angle holds the rounded height of the floor being nested, and both matches compare against it
  /// exactly after the same three-decimal rounding.
  /// </summary>
  private sealed class RotationFilter
  {
    public float Angle;

    internal bool MatchesAngle(StlModel a) => a.GetMode() == ObjectKind.Model && a.IsVisible && (double) (float) Math.Round((double) a.GetBaseHeight(), 3) == this.Angle;

    /// <summary>
    /// Uses the same 3-decimal rounding as MatchesAngle, so a copy shares its floor with the parts.
    /// </summary>
    internal bool MatchesAngleCopy(FLinkedCopy a) => a.IsVisible && (double) (float) Math.Round((double) a.GetScale(), 3) == this.Angle;
  }

  /// <summary>
  /// Placement holds the hull being placed, and each method compares a model's or copy's id with
  /// its id using Equals.
  /// </summary>
  private sealed class ItemIdMatcher
  {
    public QuadNode Placement;

    internal bool MatchesItemId(StlModel a) => a.Id.Equals(this.Placement.Id);

    internal bool MatchesFirstItemId(StlModel a) => a.Id.Equals(this.Placement.Id);

    internal bool MatchesCopyId(FLinkedCopy a) => a.Id.Equals(this.Placement.Id);

    internal bool MatchesFirstCopyId(FLinkedCopy a) => a.Id.Equals(this.Placement.Id);
  }
}
