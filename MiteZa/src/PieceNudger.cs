/*
 * Moves beam elements along Z by the translation of a matrix. Begin and Complete apply +Z and
 * Advance applies −Z; each call marks the structure and the model's first child dirty.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;

internal sealed class PieceNudger : Timestamp, IProgressReporter {
  float pAxisLimit;
  float nAxisLimit;
  StlModel fstl;
  StructureModel fuser_interface;
  List<BeamElement> selected_objects;
  bool pAbsolute;

  public PieceNudger(ref Matrix42 pTransformationChanges, StructureModel uinterface, StlModel pFstl, List<BeamElement> objectsToMove, bool pAbsolute = false) {
    var c = pTransformationChanges.ExtractTranslation().Z;
    pAxisLimit = c;
    nAxisLimit = -c;
    fstl = pFstl;
    // Copies the caller's list, so later changes to that list do not change which elements move.
    this.selected_objects = objectsToMove.ToList<BeamElement>();
    this.pAbsolute = pAbsolute;
    fuser_interface = uinterface;
  }

  public void Begin() { Shift(pAxisLimit); }
  public void Advance() { Shift(nAxisLimit); }
  public void Complete() { Begin(); }

  void Shift(float atz) {
    foreach (var o in selected_objects) {
      // When pAbsolute is set, the first Shift moves nothing but still marks everything dirty; it
      // then clears the flag.
      if (pAbsolute) { continue; }
      o.ApplyOffset(atz);
    }

    fuser_interface.MarkDirty();
    pAbsolute = false;
    // First() throws if the model has no children.
    fstl.GetChildren().First().anyDirty = true;
  }

  public string GetStatusText() { return StringPool.GetString(313784027); }
}
