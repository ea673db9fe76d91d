/*
 * A part that stores a set of triangle indices from its owner's mesh, along with size, offset,
 * sampling, depth and flag values, and draws those triangles as a colored overlay. OnPrepare
 * builds the overlay geometry once from the mesh and then renders it in the highlight color each
 * time it is called, except in picking mode. Serialize and Deserialize write and read seven values
 * in one fixed order. CloneWith gives the copy its own index list and overlay mesh.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.fsettings;
using MiteZa.objects;

using SkiaSharp;

[FileType(MiteZa.io.FTypes.FNonCriticalSurface)]
internal sealed class SurfaceObject : Part2, IPersistable {
  float siRenderSize;
  float siLetterSpacingMultiplier;
  List<int> isTriangles;
  /// <summary>
  /// Overlay mesh built from the selected triangles; HitTest and Dispose both go through it.
  /// </summary>
  BufferedMesh siErrorHighlightedMesh = new(0.01f, StringPool.GetString(313572125));
  PointSampling pointSampling;

  List<List<Edge>> stLetterOutlines;



  float sfDepth;
  bool sbrealCharSpacing;

  public SurfaceObject() { }
  public SurfaceObject(string pName, float pSize, FoldableMesh.RegionInfo dTriangleParameters, PointSampling dpointSampling, StlModel pSTLOwner, float fDepth, bool useRealCharSpacing) : base(pName, SKColors.Salmon, pSTLOwner) {
    SetSelectedIndices(dTriangleParameters.GetFaces());
    SetThickness(pSize);
    SetOffset(dTriangleParameters.Area);
    SetPointSampling(dpointSampling);
    SetIsClosed(useRealCharSpacing);
    SetHeight(fDepth);

    // The list stored here is the one passed to GroupChains.
    SetNodeGroups(new List<List<Edge>>());

    GroupChains(dTriangleParameters.GetEdges().ToList(), GetNodeGroups());
  }

  public float GetThickness() { return siRenderSize; }
  public void SetThickness(float value) { siRenderSize = value; }
  public float GetOffset() { return siLetterSpacingMultiplier; }
  public void SetOffset(float siLetterSpacingMultiplier) { this.siLetterSpacingMultiplier = siLetterSpacingMultiplier; }
  public List<int> GetSelectedIndices() { return isTriangles; }
  public void SetSelectedIndices(List<int> isTriangles) { this.isTriangles = isTriangles; }
  public PointSampling GetPointSampling() { return pointSampling; }
  public void SetPointSampling(PointSampling pointSampling) { this.pointSampling = pointSampling; }
  public List<List<Edge>> GetNodeGroups() { return stLetterOutlines; }
  public void SetNodeGroups(List<List<Edge>> stLetterOutlines) { this.stLetterOutlines = stLetterOutlines; }

  public float GetHeight() { return sfDepth; }
  public void SetHeight(float sfDepth) { this.sfDepth = sfDepth; }

  public bool GetIsClosed() { return sbrealCharSpacing; }
  public void SetIsClosed(bool sbrealCharSpacing) { this.sbrealCharSpacing = sbrealCharSpacing; }



  /// <summary>
  /// Must equal the number of values written after it in Serialize, which is seven.
  /// </summary>
  public short PropertyCount { get { return 7; } }

  public void Serialize(DataWriter pOutput) {
    // Base properties are skipped while validating; Deserialize applies the same rule, so the two
    // stay aligned.
    if (TypeRegistry.IsValidating == false) {
      base.WriteProperties(pOutput);
    }
    TypeRegistry.ApplyDepth(pOutput, PropertyCount);

    pOutput.Write(GetThickness());
    pOutput.Write(GetOffset());
    pOutput.Write(GetSelectedIndices());
    // Stored as its int value and cast back on read.
    pOutput.Write((int)GetPointSampling());
    pOutput.Write(GetNodeGroups());
    pOutput.Write(GetHeight());
    pOutput.Write(GetIsClosed());
  }

  public void Deserialize(ISettingsReader pInput) {
    if (TypeRegistry.IsValidating == false) {
      base.ReadProperties(pInput);
    }
    TypeRegistry.LoadDepth(pInput);

    // Reads in exactly the order Serialize writes; reordering either side would corrupt loaded
    // values.
    SetThickness(pInput.GetFloat());
    SetOffset(pInput.GetFloat());
    SetSelectedIndices(pInput.GetIntList());
    SetPointSampling((PointSampling)pInput.GetInt());
    SetNodeGroups(pInput.GetLayerGroups());
    SetHeight(pInput.GetFloat());
    SetIsClosed(pInput.GetBool());
  }

  public override Part2 CloneWith(StlModel pNewSTLParent) {
    // MemberwiseClone shares reference fields, so the index list and mesh are replaced; node
    // groups stay shared with the original.
    var result = (SurfaceObject)this.MemberwiseClone();
    result.SetSelectedIndices(new List<int>(GetSelectedIndices()));
    result.siErrorHighlightedMesh = new BufferedMesh(0.01f, StringPool.GetString(313572146));
    result.Style = pNewSTLParent;
    return result;
  }
  public override void Draw(FoldableMesh pParameter, List<SupportPoint> ptriangles, float timeElapsed, float deltaTime, bool pIsPaused, float pAnimationSpeed, bool pFilterOn, float pFilterQuantity, Vector32[] cutValues, Vector32[] normalDirection, float[] triangleQualityValues = null, bool[] triangleCutOff = null) {
    // Passes the support points to RemoveOwnedItems and draws nothing itself; drawing happens in
    // OnPrepare.
    var a = RemoveOwnedItems(ptriangles);
  }
  public override bool HitTest(uint pVertexHash) { return ((IPickable)siErrorHighlightedMesh).HasFlag(pVertexHash); }
  public override void OnPrepare(FoldableMesh pParameter) {
    if (IsVisible() == false) { return; }

    // Geometry is built only until the mesh has a layout: three vertices and one normal per index,
    // so 4 indices give 12 vertices and 4 normals, with vertex w*3+ay.
    if (siErrorHighlightedMesh.HasLayout() == false) {
      var a = new Vector32[GetSelectedIndices().Count * 3];
      var ae = new Vector32[GetSelectedIndices().Count];

      for (int w = 0; w < GetSelectedIndices().Count; w++) {
        var aq = GetSelectedIndices()[w];
        var i = pParameter.GetTriangles()[aq].Normal;

        ae[w] = i;

        for (var ay = 0; ay < 3; ay++) {
          var at = pParameter.GetVertices()[pParameter.GetTriangles()[aq].Vertices[ay]];
          a[w * 3 + ay] = at;
        }
      }

      siErrorHighlightedMesh.SetGeometry(a, ae);
    }
    // The transform is refreshed on every call, even when the geometry is reused.
    siErrorHighlightedMesh.Mode = pParameter.GetDisplayedTransform(false);

    if (PrintSession.PickingMode) {
      siErrorHighlightedMesh.Reset();
    } else {
      // Rendering is wrapped between ApplyOptions and ResetProgram so the highlight color applies
      // only to this mesh.
      ServiceLocator.GetSlicerManager().ApplyOptions(pParameter.GetDisplayedTransform(false), SkiaHelpers.ToHsla(HighlightColor), false, false, false);
      siErrorHighlightedMesh.RenderFrame();
      ServiceLocator.GetSlicerManager().ResetProgram();
    }
  }

  SKColor HighlightColor {
    get {
      var a = new SKColor(53, 228, 82);
      // Selection replaces the default green; hover is checked afterwards, so a hovered selected
      // part gets the selection color shifted by 30.
      if (IsSelected()) { a = PrintSession.GetAppSettings().SelectionColor; }

      if (HitTest(AppBootstrap.GetMainForm().Canvas.hoveredId)) {
        a = SkiaHelpers.OffsetChannels(a, 30);
      }

      return a;
    }
  }

  public override void Dispose() {
    // The mesh is handed to GlHelper rather than freed here.
    if (siErrorHighlightedMesh != null) { GlHelper.Enqueue(siErrorHighlightedMesh); }
  }
}
