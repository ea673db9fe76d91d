/*
 * A crease-edge part that keeps a width, a height, a crease type and an EdgeTreeFeature settings
 * object, writes them for persistence, produces edge supports through the settings and draws
 * itself as a wireframe. The constructor routes the two angle arguments into height and width.
 * Draw removes this part's earlier supports before the settings generate new ones. OnPrepare
 * builds the wireframe mesh once from the settings' edge vertices, then draws it in a color picked
 * from selection and hover state. CloneWith copies the part for another model with its own
 * settings copy and a fresh renderer.
 */
using System.Collections.Generic;

using MiteZa.objects;
using static MiteZa.io.FTypes;

[FileType(MiteZa.io.FTypes.FCriticalEdge)]
internal sealed class CreaseElement : Part2, IPersistable
{
  private float width;

  private float height;

  private CreaseType creaseType;

  private EdgeTreeFeature settings;

  /// <summary>
  /// Each instance holds its own renderer; CloneWith replaces it so a clone does not draw through
  /// the original's.
  /// </summary>
  private WireframeRenderer wireframe = new WireframeRenderer(StringPool.GetString(313572220));

  public CreaseElement()
  {
  }

  public CreaseElement(string _name, EdgeTreeFeature _edgeProperty, CreaseType _friendPoint, float _crease_start_angle, float _crease_end_angle, StlModel stl) : base(_name, SkiaSharp.SKColors.Red, stl)
  {
    SetSettings(_edgeProperty);
    // The start angle goes into height and the end angle into width, and GetWidth is the value
    // Draw later passes to GenerateEdges.
    SetHeight(_crease_start_angle);
    SetWidth(_crease_end_angle);
    SetCreaseType(_friendPoint);
  }

  public float GetWidth()
  {
    CreaseElement element = this;

    float result = element.width;

    return result;
  }

  public void SetWidth(float value)
  {
    width = value;
  }

  public float GetHeight()
  {
    CreaseElement element = this;
    
    float result = element.height;

    return result;
  }

  public void SetHeight(float value)
  {
    height = value;
  }

  public CreaseType GetCreaseType()
  {
    CreaseElement element = this;
    
    CreaseType result = element.creaseType;

    return result;
  }

  public void SetCreaseType(CreaseType value)
  {
    creaseType = value;
  }

  public EdgeTreeFeature GetSettings()
  {
    CreaseElement element = this;
    
    EdgeTreeFeature result = element.settings;

    return result;
  }

  public void SetSettings(EdgeTreeFeature value)
  {
    settings = value;
  }

  public short PropertyCount
  {
    get
    {
      // Equals the four values Serialize writes after the base data: width, height, crease type
      // and settings.
      return 4;
    }
  }

  public void Serialize(DataWriter writer)
  {
    // The base part data is written only when IsValidating is off.
    if (!TypeRegistry.IsValidating)
    {
      base.WriteProperties(writer);
    }

    // The count is written ahead of the four values; changing their number or order changes the
    // written layout, and PropertyCount has to stay in step.
    TypeRegistry.ApplyDepth(writer, PropertyCount);
    writer.Write(GetWidth());
    writer.Write(GetHeight());
    writer.Write((int)GetCreaseType());
    writer.Write(GetSettings());
  }

  public override void AssignStyle(StlModel model)
  {
    base.Style = model;
    // The settings' model is updated along with the part's style, so both refer to the same model.
    GetSettings().model = model;
  }

  public override Part2 CloneWith(StlModel model)
  {

    // MemberwiseClone copies field references, so the clone would share the settings and the
    // renderer; the steps below replace both.
    CreaseElement element = (CreaseElement)MemberwiseClone();
    

    CreaseElement element2 = element;
    StlModel model2 = model;
    element2.Style = model2;

    element2.SetSettings(GetSettings().CopyForModel(model));

    
    CreaseElement element3 = element;
    WireframeRenderer renderer = new WireframeRenderer(StringPool.GetString(313572203));

    
    element3.wireframe = renderer;

    return element;
  }

  public override void Draw(FoldableMesh mesh, List<SupportPoint> supports, float angle, float spacing, bool isPreview, float leftThick, bool isPrintEdit, float editSize, Vector32[] nv, Vector32[] ncv, float[] lt = null, bool[] bmtr = null)
  {
    CreaseElement element = this;
    

    System.Collections.Generic.List<SupportPoint> list = supports;

    
    // Supports owned by this part are removed from the list first, so repeated drawing does not
    // stack copies of them.
    element.RemoveOwnedItems(list);
    GetSettings().GenerateEdges(mesh, GetCreaseType(), supports, GetWidth(), angle, GetId(), isPreview, leftThick, editSize, nv, ncv, lt, bmtr);
  }

  public override void OnPrepare(FoldableMesh mesh)
  {
    if (!IsVisible())
    {
      return;
    }
    
    // The edge mesh is built only when the renderer has no layout yet; later calls reuse it.
    if (!wireframe.HasLayout())
    {
      Vector32[] array = GetSettings().BuildEdgeVertices(mesh.GetVertices());
      wireframe.BuildEdgeMesh(array, null);
    }
    wireframe.Mode = mesh.GetDisplayedTransform(false);
    // With PickingMode set the renderer is reset and nothing is drawn, though the transform above is
    // still applied.
    if (PrintSession.PickingMode)
    {
      wireframe.Reset();
      return;
    }

    SkiaSharp.SKColor color = this.GetDisplayColor();

    // The tool is set with the mesh transform, the display color converted to HSLA and the value 8
    // before drawing, and the program is reset right after.
    ServiceLocator.GetLayoutManager().ApplyTool(mesh.GetDisplayedTransform(false), SkiaHelpers.ToHsla(color), 8f);


    
    wireframe.DrawWireframe();
    ServiceLocator.GetLayoutManager().ResetProgram();
  }

  public override bool HitTest(uint layer)
  {
    
    
    WireframeRenderer renderer = this.wireframe;
    
    uint layer2 = layer;
    
    bool result = ((IPickable)renderer).HasFlag(layer2);
    return result;
  }

  public override void Dispose()
  {
    // The renderer is put on GlHelper's queue rather than released here.
    if (wireframe != null)
    {
      GlHelper.Enqueue(wireframe);
    }
  }

  private SkiaSharp.SKColor GetDisplayColor()
  {
    // Selection color overrides the crease color, and hovering over this part, tested through
    // HitTest with the canvas's hovered id, then shifts the chosen color by 30 through
    // OffsetChannels.
    SkiaSharp.SKColor result = PrintSession.GetAppSettings().SupportedCreaseColor;
    
    if (IsSelected())
    {
      result = PrintSession.GetAppSettings().SelectionColor;
    }
    if (HitTest(AppBootstrap.GetMainForm().Canvas.hoveredId))
    {
      result = SkiaHelpers.OffsetChannels(result, 30);
    }

    return result;
  }
}
