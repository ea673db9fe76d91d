/*
 * A pointer tool that collects mesh triangles near the cursor. Activate subscribes handlers under
 * the tool's id. Pointer moves call PickPoint. Releases reset the hit throttle and clear the
 * secondary hits. Index changes grow or shrink the search radius. Item bindings copy the canvas
 * selection into the secondary hits. PickPoint reads object ids from the pick buffer within half
 * the radius and maps each to a model triangle. It drops triangles whose normal faces along the
 * pick ray and publishes the rest as an ItemList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;

using SkiaSharp;

internal sealed class PointProbeTool : ActionCommandBase {
  List<Triangle2> primaryHits = new List<Triangle2>();
  List<Triangle2> secondaryHits = new List<Triangle2>();
  public int searchRadius = 30;
  public TrackedObjects hitThrottle = new TrackedObjects();

  public PointProbeTool(Action pOnExitAction = null, Action pOnEnterAction = null) : base(ResourceStrings.ResourceText179(), true, true, true) {
    SetOnEnter(pOnEnterAction);
    SetOnExit(pOnExitAction);
    SetIsExpanded(true);
  }


  public List<Triangle2> GetPrimaryHits() { return primaryHits; }
  public void SetPrimaryHits(List<Triangle2> value) { primaryHits = value; }
  public List<Triangle2> GetSecondaryHits() { return secondaryHits; }
  public void SetSecondaryHits(List<Triangle2> value) { secondaryHits = value; }

  public override string BuildTitle() {
    SetTitle(ResourceStrings.LocalizedString0052());
    return base.BuildTitle();
  }
  /// <summary>
  /// Rebuilds the cross-mark preview image at the new radius and republishes the option toggles, so
  /// every radius change refreshes the cursor.
  /// </summary>
  public void SetSearchRadius(int iVal) {
    searchRadius = iVal;

    var popupSelectAll = new CrossMarkPainter(searchRadius);

    AppBootstrap.GetMainForm().SetPreviewImage(popupSelectAll.Bitmap);

    AppBootstrap.GetMainForm().Canvas.SetHoverState(HoverState.Down);

    MessageBus.GetInstance().Publish(new ToggleOptions(true, false, false, false, false, true));
  }

  public override void HandleLoadMessage(SupportSegmentData e) {
    // Events whose end point faces along the owner's step direction are ignored.
    if (Vector32.Dot(e.endPoint, e.owner.step) > 0) { return; }

    PickPoint(true, e.originX, e.originY, e.originZ);
  }
  void doMouseloc(ScheduledEntry entry) {
    PickPoint(false, entry.GetInterval(), entry.GetCount(), entry.GetLimit());
  }
  void onFooundCI(PointerReleasedEvent obj) {
    hitThrottle.ResetAllEntries();
    SetSecondaryHits(null);
  }

  void PickPoint(bool fKey, int x, int y, int z) {
    // A null primary list disables picking; the ItemBinding handler always resets it to an empty
    // list.
    if (GetPrimaryHits() == null) return;

    // Integer half of the radius: a radius of 30 searches 15.
    var hObjectIds = AppBootstrap.GetMainForm().Canvas.PickBuffer().GatherPixelsInRadius(x, z, searchRadius / 2, hitThrottle, true);

    if (hObjectIds.Count <= 0) return;
    var locker1 = new List<Triangle2>();
    var locker2 = new List<int>();

    StlModel fi = null;
    var range = AppBootstrap.GetMainForm().Canvas.UpdatePickRay(new SKPointI(x, y), null, null);

    foreach (var tmpObjectId in hObjectIds) {
      fi = PrintSession.Models.FirstOrDefault(a => a.ContainsLayer(tmpObjectId));
      if (fi == null) { continue; }

      var cf = fi.FindSupportTriangle(tmpObjectId, true);
      if (cf == null) { continue; }

      var hLoc = cf;

      // Back-facing triangles are skipped: a positive dot product between the normal and the ray
      // step means the triangle faces away.
      if (Vector32.Dot(hLoc.GetNormal(), range.step) > 0f) continue;

      locker1.Add(hLoc);
      locker2.Add(hLoc.GetIndex());
    }

    if (locker1.Count > 0) {
      MessageBus.GetInstance().Publish(new ItemList(locker1));
    }
  }
  void Z_AxisChange(IndexHolder pZAxisChange) {

    if (pZAxisChange.GetValue() > 0) {
      // The radius steps by 3 and is clamped to 10–300. For example, 299 goes to 300 and 12 goes
      // to 10.
      SetSearchRadius(Math.Min(300, searchRadius + 3));
    } else {
      SetSearchRadius(Math.Max(10, searchRadius - 3));
    }
  }

  public override void Activate() {
    base.Activate();

    MessageBus.GetInstance().Subscribe<ItemBinding>((ItemBinding a) => {
      SetSecondaryHits(AppBootstrap.GetMainForm().Canvas.selectionTriangles.GetItems().ToList());
      SetPrimaryHits(new List<Triangle2>());
      hitThrottle.ResetAllEntries();
    }, GetId());

    MessageBus.GetInstance().Subscribe<ScheduledEntry>(doMouseloc, GetId());
    MessageBus.GetInstance().Subscribe<PointerReleasedEvent>(onFooundCI, GetId());
    MessageBus.GetInstance().Subscribe<IndexHolder>(Z_AxisChange, GetId());

    SetSearchRadius(searchRadius);
    AppBootstrap.GetMainForm().Canvas.SetHoverState(HoverState.Down);
  }

  public override void Deactivate(bool bCallBefore) {
    base.Deactivate(bCallBefore);

    // Clears the preview image set by SetSearchRadius; the exit action runs only if one was given.
    AppBootstrap.GetMainForm().SetPreviewImage(null);
    AppBootstrap.GetMainForm().Canvas.SetHoverState(HoverState.Down);

    GetOnExit()?.Invoke();
  }
}
