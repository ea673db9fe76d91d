/*
 * Keeps one model's printability analysis results and draws them as overlays. These are cup,
 * island, z-minima, intersecting-support and large-cross-section contours, shallow-part quads and
 * a raster texture. Refresh starts a SupportAnalyzer run through StartSlice, and its callback
 * OnSliceFinished copies the per-model results in ApplySliceResult. If Refresh arrives while a run
 * is active, it sets restartPending, so that run's result is never applied and a new run begins.
 * ApplySliceResult maps 2D polygons at a height into 3D points through the model's first
 * FoldableMesh child. Render uploads each list to its GPU object only while that object has no
 * layout, and Dispose swaps in empty objects so the next Render uploads again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;

#nullable disable

public sealed class SliceLayerCache : IDisposable
{
  /// <summary>
  /// True from StartSlice until OnSliceFinished; while set, Render draws nothing and the texture
  /// getters return null.
  /// </summary>
  public bool IsSlicing;
  /// <summary>
  /// Widens several Render and visibility checks so overlays show even when their own setting is
  /// off; StartSlice clears it.
  /// </summary>
  public bool IsPreview;
  private List<Vector32> auxPoints;
  private List<Vector32> zMinimaPoints;
  private List<List<Vector32>> cupContours;
  private List<List<Vector32>> islandContours;
  private List<List<Vector32>> largeCrossSectionContours;
  private List<Vector32> firstLayerIslandPoints;
  private List<List<Vector32>> intersectingSupportContours;
  private List<Quad> shallowPartQuads;
  private byte[] rasterData;
  private ImageFilter rasterInfo;
  /// <summary>
  /// Set from the analyzer's LayerAdhesionFlags; when true, IsIslandsVisible reports false whatever
  /// the settings say.
  /// </summary>
  public bool ShowIslandsOverride;
  private LineMesh cupMesh;
  private LineMesh islandMesh;
  private LineMesh largeCrossSectionMesh;
  private LineBuffer firstLayerIslandBuffer;
  private LineBuffer zMinimaBuffer;
  private LineMesh intersectingSupportMesh;
  private MeshRenderer2 shallowPartsRenderer;
  private BaseGlTexture rasterTexture;
  /// <summary>
  /// Counts groups from the analyzer, not contours, so one cup made of several polygons still
  /// counts once.
  /// </summary>
  private int cupCount;
  private int islandCount;
  private int largeCrossSectionCount;
  private SupportAnalyzer analyzer;
  private StlModel model;
  /// <summary>
  /// Set when Refresh arrives during a run; OnSliceFinished then starts a new run instead of
  /// applying the result.
  /// </summary>
  private bool restartPending;


  public SliceLayerCache(StlModel stl)
  {
    this.model = stl;
    this.CreateRenderers();
  }

  /// <summary>
  /// Copies every result list into new lists, but not the GPU objects or the raster texture. The
  /// clone's renderers start empty, so its first Render uploads the copied points. HasTextureData
  /// stays false for the clone until its own ApplySliceResult runs.
  /// </summary>
  public SliceLayerCache CloneForModel(StlModel stl)
  {
    SliceLayerCache result = new SliceLayerCache(stl);
    result.CreateRenderers();
    result.ShowIslandsOverride = this.ShowIslandsOverride;
    result.cupCount = this.cupCount;
    result.islandCount = this.islandCount;
    result.largeCrossSectionCount = this.largeCrossSectionCount;
    result.IsPreview = this.IsPreview;
    if (this.zMinimaPoints != null)
      result.zMinimaPoints = this.zMinimaPoints.ToList<Vector32>();
    if (this.auxPoints != null)
      result.auxPoints = this.auxPoints.ToList<Vector32>();
    if (this.firstLayerIslandPoints != null)
      result.firstLayerIslandPoints = this.firstLayerIslandPoints.ToList<Vector32>();
    if (this.cupContours != null)
    {
      result.cupContours = new List<List<Vector32>>();
      foreach (List<Vector32> contour in this.cupContours)
        result.cupContours.Add(contour.ToList<Vector32>());
    }
    if (this.islandContours != null)
    {
      result.islandContours = new List<List<Vector32>>();
      foreach (List<Vector32> contour in this.islandContours)
        result.islandContours.Add(contour.ToList<Vector32>());
    }
    if (this.intersectingSupportContours != null)
    {
      result.intersectingSupportContours = new List<List<Vector32>>();
      foreach (List<Vector32> contour in this.intersectingSupportContours)
        result.intersectingSupportContours.Add(contour.ToList<Vector32>());
    }
    if (this.shallowPartQuads != null)
    {
      result.shallowPartQuads = new List<Quad>();
      foreach (Quad quad in this.shallowPartQuads)
        result.shallowPartQuads.Add(quad);
    }
    if (this.largeCrossSectionContours != null)
    {
      result.largeCrossSectionContours = new List<List<Vector32>>();
      foreach (List<Vector32> contour in this.largeCrossSectionContours)
        result.largeCrossSectionContours.Add(contour.ToList<Vector32>());
    }
    if (this.rasterData != null)
    {
      result.rasterData = ((IEnumerable<byte>) this.rasterData).ToArray<byte>();
      result.rasterInfo = this.rasterInfo;
    }
    return result;
  }

  private void CreateRenderers()
  {
    this.cupMesh = new LineMesh("pointCups");
    this.islandMesh = new LineMesh("pointIslands");
    this.firstLayerIslandBuffer = new LineBuffer("clipperIslandsFirstLayer");
    this.zMinimaBuffer = new LineBuffer("clipperLines");
    this.intersectingSupportMesh = new LineMesh("pointLinesIntersecting");
    this.shallowPartsRenderer = new MeshRenderer2("shallowParts");
    this.largeCrossSectionMesh = new LineMesh("pointLinesLargeCrossSections");
  }

  /// <summary>
  /// Needs at least one overlay setting or preview mode on, and both the printability and collision
  /// detection commands supported.
  /// </summary>
  public bool ShouldRender()
  {
    return (PrintSession.GetAppSettings().ShowLargeCrossSections || PrintSession.GetAppSettings().CalculateShallowParts || PrintSession.GetAppSettings().ShowCups || PrintSession.GetAppSettings().ShowZMinima || PrintSession.GetAppSettings().ShowIslands || this.IsPreview || PrintSession.GetAppSettings().DrawPrintibility || PrintSession.GetAppSettings().CalculateExactPartSupportCollision) && ToolbarCommands.Printability.IsSupported() && ToolbarCommands.CollisionDetection.IsSupported();
  }

  /// <summary>
  /// The count is only reported while the contour list exists, so a run that produced no cups reads
  /// as 0 rather than a stale count.
  /// </summary>
  public int GetCupCount() => this.cupContours == null ? 0 : this.cupCount;

  public int GetLargeCrossSectionCount() => this.largeCrossSectionContours == null ? 0 : this.largeCrossSectionCount;

  public int GetIslandCount() => this.islandContours == null ? 0 : this.islandCount;

  /// <summary>
  /// Returns 1 when intersecting-support contours exist and 0 otherwise, whether or not the list
  /// has entries.
  /// </summary>
  public int HasIntersectingSupports() => this.intersectingSupportContours == null ? 0 : 1;

  public bool IsIslandsVisible()
  {
    return !this.ShowIslandsOverride && (PrintSession.GetAppSettings().ShowIslands || this.IsPreview);
  }

  public bool HasTextureData() => this.rasterTexture != null && this.rasterData != null;

  public ImageFilter? GetTextureParams() => this.IsSlicing ? new ImageFilter?() : new ImageFilter?(this.rasterInfo);

  public BaseGlTexture GetTextureHandle() => this.IsSlicing ? null : this.rasterTexture;

  public void Render(StlModel stl)
  {
    if (this.IsSlicing || PrintSession.GetIsPreviewDirty() || !this.ShouldRender())
      return;
    // The overlays follow the displayed transform of the first child mesh; First throws if the
    // model has no FoldableMesh child.
    Matrix42 transform = stl.GetChildren().First<FoldableMesh>().GetDisplayedTransform(false);
    // Z-minima are drawn before depth testing is turned off, so the model can hide them. The
    // overlays below are drawn with depth testing off and stay visible through the model.
    if (this.zMinimaPoints != null && PrintSession.GetAppSettings().ShowZMinima)
    {
      // HasLayout is false only on a renderer freshly made by CreateRenderers, so points are
      // uploaded once per result and reused on later frames.
      if (!this.zMinimaBuffer.HasLayout())
        this.zMinimaBuffer.SetPoints(this.zMinimaPoints.ToArray());
      this.zMinimaBuffer.Draw(transform, SkiaHelpers.ToHsla(PrintSession.GetAppSettings().ZMinimaColor), 20f);
    }
    AppBootstrap.GetDeviceService().Disable(EnableCap.DepthTest);
    if (this.cupContours != null && (PrintSession.GetAppSettings().ShowCups || this.IsPreview))
    {
      if (!this.cupMesh.HasLayout())
        this.cupMesh.SetPoints(this.cupContours);
      ServiceLocator.GetCameraManager().ApplyOutsideTableStyle(transform, SkiaHelpers.ToHsla(PrintSession.GetAppSettings().CupColor), false);
      this.cupMesh.Draw();
      ServiceLocator.ClearCache();
    }
    if (this.islandContours != null && (PrintSession.GetAppSettings().ShowIslands || this.IsPreview))
    {
      // In first-layer mode, one point per lowest-layer polygon is drawn instead of the full
      // island outlines.
      if (PrintSession.GetAppSettings().ShowIslandsOnlyFirstLayer)
      {
        if (!this.firstLayerIslandBuffer.HasLayout())
          this.firstLayerIslandBuffer.SetPoints(this.firstLayerIslandPoints.ToArray());
        this.firstLayerIslandBuffer.Draw(transform, SkiaHelpers.ToHsla(PrintSession.GetAppSettings().IslandColor), 20f);
      }
      else
      {
        if (!this.islandMesh.HasLayout())
          this.islandMesh.SetPoints(this.islandContours);
        ServiceLocator.GetCameraManager().ApplyOutsideTableStyle(transform, SkiaHelpers.ToHsla(PrintSession.GetAppSettings().IslandColor), false);
        this.islandMesh.Draw();
        ServiceLocator.ClearCache();
      }
    }
    if (this.intersectingSupportContours != null && (PrintSession.GetAppSettings().CalculateExactPartSupportCollision || this.IsPreview))
    {
      if (!this.intersectingSupportMesh.HasLayout())
        this.intersectingSupportMesh.SetPoints(this.intersectingSupportContours);
      ServiceLocator.GetCameraManager().ApplyOutsideTableStyle(transform, SkiaHelpers.ToHsla(PrintSession.GetAppSettings().IntersectingSupportColor), false);
      this.intersectingSupportMesh.Draw();
      ServiceLocator.ClearCache();
    }
    if (this.largeCrossSectionContours != null && (PrintSession.GetAppSettings().ShowLargeCrossSections || this.IsPreview))
    {
      if (!this.largeCrossSectionMesh.HasLayout())
        this.largeCrossSectionMesh.SetPoints(this.largeCrossSectionContours);
      ServiceLocator.GetCameraManager().ApplyOutsideTableStyle(transform, SkiaHelpers.ToHsla(PrintSession.GetAppSettings().LargeCrossSectionColor), false);
      this.largeCrossSectionMesh.Draw();
      ServiceLocator.ClearCache();
    }
    // Shallow parts are built as faces from quads rather than lines, and are not widened by
    // preview mode.
    if (this.shallowPartQuads != null && PrintSession.GetAppSettings().CalculateShallowParts)
    {
      if (!this.shallowPartsRenderer.HasLayout())
        this.shallowPartsRenderer.BuildFaceBuffers(this.shallowPartQuads, SkiaHelpers.ToHsv(PrintSession.GetAppSettings().ShallowPartsColor));
      this.shallowPartsRenderer.ApplyTransform(transform);
    }
    // Restores the depth test that was turned off above, so code drawing after this sees the usual
    // state.
    AppBootstrap.GetDeviceService().Enable(EnableCap.DepthTest);
  }

  public void Refresh(StlModel stl)
  {
    // && binds tighter than ||, so the IsPreview term returns only when preview is on and cups,
    // islands, large cross sections and printability drawing are all off. The model must also be
    // in its default mode and the ground-plane collision command supported.
    if (PrintSession.GetIsPreviewDirty() || !this.ShouldRender() || stl.GetMode() != default || this.IsPreview && !PrintSession.GetAppSettings().ShowCups && !PrintSession.GetAppSettings().ShowIslands && !PrintSession.GetAppSettings().ShowLargeCrossSections && !PrintSession.GetAppSettings().DrawPrintibility || !ToolbarCommands.Printability.IsSupported() || !ToolbarCommands.CollisionDetection.IsSupported() || !ToolbarCommands.CollisionGroundPlane.IsSupported())
      return;
    // A run cannot simply be replaced here. Open2 is called on the running analyzer and the
    // restart is left to OnSliceFinished.
    if (this.IsSlicing)
    {
      this.analyzer?.Open2();
      this.restartPending = true;
    }
    else
      this.StartSlice();
  }

  /// <summary>
  /// Unlike Refresh, it clears restartPending, so the finishing callback takes the normal path and
  /// applies nothing if it reports cancellation.
  /// </summary>
  public void CancelSlice()
  {
    if (!this.IsSlicing)
      return;
    this.analyzer?.Open2();
    this.restartPending = false;
  }

  private void StartSlice()
  {
    if (AppBootstrap.Headless || PrintSession.GetIsPreviewDirty())
      return;
    // Old results are dropped before the run so the getters report 0 and Render skips them until
    // new data arrives.
    this.cupContours = null;
    this.islandContours = null;
    this.auxPoints = null;
    this.firstLayerIslandPoints = null;
    this.intersectingSupportContours = null;
    this.largeCrossSectionContours = null;
    this.rasterData = null;
    this.IsPreview = false;
    // Set before the analyzer is created so that Render and the texture getters stop using the old
    // data at once.
    this.IsSlicing = true;
    bool flag = ToolbarCommands.Printability.IsSupported() && PrintSession.GetAppSettings().DrawPrintibility;
    // Each feature is requested only if its setting is on, so a disabled overlay leaves its result
    // dictionary without this model and its list stays null.
    this.analyzer = new SupportAnalyzer(null, new ExportContext(this.OnSliceFinished), new List<StlModel>()
    {
      this.model
    }, PrintSession.GetAppSettings().ShowCups, PrintSession.GetAppSettings().ShowIslands, false, PrintSession.GetAppSettings().CalculateExactPartSupportCollision, PrintSession.GetAppSettings().CalculateShallowParts, PrintSession.GetAppSettings().ShowLargeCrossSections, flag);
    this.analyzer.SetSuppressErrors(true);
    this.analyzer.SetActive(false);
  }

  private void OnSliceFinished(bool cancelled, string error)
  {
    if (this.restartPending)
    {
      this.restartPending = false;
      // IsSlicing is cleared first and StartSlice sets it again when the new run begins. StartSlice
      // can return early when running headless or when the preview is dirty, and then the cache is
      // left idle with no analyzer so a later Refresh can start a run.
      this.analyzer = null;
      this.IsSlicing = false;
      this.StartSlice();
    }
    else
    {
      // Results are kept only from a run that was neither cancelled nor reported an error; in the
      // other cases the lists stay null from StartSlice.
      if (!cancelled && string.IsNullOrEmpty(error))
        this.ApplySliceResult(this.analyzer);
      this.analyzer = null;
      this.IsSlicing = false;
      bool flag = false;
      // flag is set only for a model whose supportRenderer is this same instance and still reports
      // IsSlicing; StartJob runs when none does.
      foreach (StlModel stl in PrintSession.Models)
      {
        if ((stl.supportRenderer?.IsSlicing ?? false) && stl.supportRenderer.Equals((object) this))
          flag = true;
      }
      if (!flag)
        AppBootstrap.GetConfigService().StartJob(LogLevel.Warning);
      // Published after every finished run that is not restarted, including cancelled or failed
      // runs.
      MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, true, false, false, false, true));
    }
  }

  public void ApplySliceResult(SupportAnalyzer result)
  {
    // Releases the old GPU objects, zeroes the counts and creates empty renderers, so the next
    // Render uploads the lists built below. This also restarts the large-cross-section count at 0,
    // since its loop below never resets it.
    this.Dispose();
    if (result.LayerAdhesionFlags != null && result.LayerAdhesionFlags.ContainsKey(this.model.Id))
      this.ShowIslandsOverride = result.LayerAdhesionFlags[this.model.Id];
    if (result.FoldCandidates != null && result.FoldCandidates.ContainsKey(this.model.Id))
      this.zMinimaPoints = result.FoldCandidates[this.model.Id].Where<VertexRecord>(record => !record.IsFlipped && record.Origin.Z > 0.001f).Select<VertexRecord, Vector32>(record => record.Target).ToList<Vector32>();
    FoldableMesh mesh = this.model.GetChildren().First<FoldableMesh>();
    if (result.BlockGroups != null && result.BlockGroups.ContainsKey(this.model.Id))
    {
      this.cupContours = new List<List<Vector32>>();
      this.cupCount = 0;
      foreach (PageLayout block in result.BlockGroups[this.model.Id])
      {
        ++this.cupCount;
        foreach (Polygon polygon in block.Entries)
        {
          List<Vector32> list = new List<Vector32>(polygon.Vertices.Count);
          foreach (Point2D point in polygon.Vertices)
          {
            // Each 2D vertex takes its polygon's Z as height before mapping to model space. For
            // example, (3, 4) in a polygon at Z 1.5 becomes (3, 4, 1.5) and then goes through
            // TransformVertex.
            Vector32 vertex = new Vector32((float) point.X, (float) point.Y, (float) polygon.Z);
            list.Add(mesh.TransformVertex(ref vertex));
          }
          this.cupContours.Add(list);
        }
      }
    }
    if (result.IslandGroups != null && result.IslandGroups.ContainsKey(this.model.Id))
    {
      this.islandCount = 0;
      this.islandContours = new List<List<Vector32>>();
      this.firstLayerIslandPoints = new List<Vector32>();
      foreach (IslandGroup group in result.IslandGroups[this.model.Id])
      {
        ++this.islandCount;
        // This sorted copy only supplies the lowest Z. An empty group is still counted but adds no
        // contours.
        List<Polygon> list1 = group.Members.OrderBy<Polygon, double>(polygon => polygon.Z).ToList<Polygon>();
        if (list1.Count != 0)
        {
          double num = list1.First<Polygon>().Z;
          foreach (Polygon polygon in group.Members.OrderBy<Polygon, double>(member => member.Z))
          {
            // Exact equality picks every polygon on the lowest layer. For Z values 0.2, 0.2 and
            // 0.4 that gives two first-layer points and three contours.
            if (polygon.Z == num && polygon.Vertices.Count > 0)
            {
              Point2D first = polygon.Vertices[0];
              Vector32 firstVertex = new Vector32((float) first.X, (float) first.Y, (float) polygon.Z);
              this.firstLayerIslandPoints.Add(mesh.TransformVertex(ref firstVertex));
            }
            List<Vector32> list2 = new List<Vector32>(polygon.Vertices.Count);
            foreach (Point2D point in polygon.Vertices)
            {
              Vector32 vertex = new Vector32((float) point.X, (float) point.Y, (float) polygon.Z);
              list2.Add(mesh.TransformVertex(ref vertex));
            }
            this.islandContours.Add(list2);
          }
        }
      }
    }
    if (result.OverhangParts != null && result.OverhangParts.ContainsKey(this.model.Id))
    {
      // Overhang parts keep no count; HasIntersectingSupports only tests whether this list exists.
      this.intersectingSupportContours = new List<List<Vector32>>();
      foreach (ItemGroup group in result.OverhangParts[this.model.Id])
      {
        foreach (Polygon polygon in group.Items)
        {
          List<Vector32> list = new List<Vector32>(polygon.Vertices.Count);
          foreach (Point2D point in polygon.Vertices)
          {
            Vector32 vertex = new Vector32((float) point.X, (float) point.Y, (float) polygon.Z);
            list.Add(mesh.TransformVertex(ref vertex));
          }
          this.intersectingSupportContours.Add(list);
        }
      }
    }
    if (result.CrossSectionGroups != null && result.CrossSectionGroups.ContainsKey(this.model.Id))
    {
      this.largeCrossSectionContours = new List<List<Vector32>>();
      foreach (ItemSelection selection in result.CrossSectionGroups[this.model.Id])
      {
        ++this.largeCrossSectionCount;
        foreach (Polygon polygon in selection.Items)
        {
          List<Vector32> list = new List<Vector32>(polygon.Vertices.Count);
          foreach (Point2D point in polygon.Vertices)
          {
            Vector32 vertex = new Vector32((float) point.X, (float) point.Y, (float) polygon.Z);
            list.Add(mesh.TransformVertex(ref vertex));
          }
          this.largeCrossSectionContours.Add(list);
        }
      }
    }
    if (result.ShallowQuads != null && result.ShallowQuads.ContainsKey(this.model.Id))
    {
      this.shallowPartQuads = new List<Quad>();
      foreach (Quad quad in result.ShallowQuads[this.model.Id])
      {
        // A foreach variable cannot be passed by ref, so each quad is copied to a local before its
        // four corners are transformed.
        Quad source = quad;
        this.shallowPartQuads.Add(new Quad(mesh.TransformVertex(ref source.TopLeft), mesh.TransformVertex(ref source.TopRight), mesh.TransformVertex(ref source.BottomLeft), mesh.TransformVertex(ref source.BottomRight)));
      }
    }
    // Dispose already set rasterTexture to null, so with no raster for this model HasTextureData
    // reports false.
    if (result.RasterByObject == null || !result.RasterByObject.ContainsKey(this.model.Id))
      return;
    this.rasterData = result.RasterByObject[this.model.Id];
    // RasterFilters is expected to have a key for every model that has raster data. Otherwise
    // this indexer throws.
    this.rasterInfo = result.RasterFilters[this.model.Id];
    this.rasterTexture = new BaseGlTexture("llat" + this.model.Id.ToString());
    // The raster bytes are expanded to four bytes per pixel before being loaded as an Rgba texture
    // of the atlas size.
    byte[] pixelBytes = SkiaHelpers.ExpandGrayToBgra(this.rasterData, 255);
    this.rasterTexture.LoadRaw(pixelBytes, this.rasterInfo.AtlasWidth, this.rasterInfo.AtlasHeight, PixelFormat.Rgba);
  }

  /// <summary>
  /// Unlike a usual Dispose, the cache stays usable afterwards. The result lists are kept and fresh
  /// empty renderers are created, so the next Render rebuilds every layout from them.
  /// </summary>
  public void Dispose()
  {
    this.islandCount = 0;
    this.cupCount = 0;
    this.largeCrossSectionCount = 0;
    GlHelper.Enqueue(this.islandMesh);
    GlHelper.Enqueue(this.firstLayerIslandBuffer);
    GlHelper.Enqueue(this.cupMesh);
    GlHelper.Enqueue(this.zMinimaBuffer);
    GlHelper.Enqueue(this.intersectingSupportMesh);
    GlHelper.Enqueue(this.shallowPartsRenderer);
    GlHelper.Enqueue(this.largeCrossSectionMesh);
    // The texture exists only after a raster result was applied, so it is queued only when
    // present.
    if (this.rasterTexture != null)
      GlHelper.Enqueue(this.rasterTexture);
    this.rasterTexture = null;
    this.CreateRenderers();
  }
}
