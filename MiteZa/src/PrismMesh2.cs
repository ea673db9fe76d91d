/// <summary>
/// Holds the corner points of one prism-shaped mesh element built on a grid cell: three rings of
/// four corners at bottom, middle and top height, plus an outer ring filled by BuildGeometry only
/// on layer 0. BuildGeometry computes the rings from the cell indices, sizes and an origin, and
/// sets VertexCount to 12 or 16 to match the number of corners it fills.
/// </summary>
internal struct PrismMesh2
{
  /// <summary>
  /// BuildGeometry fills each ring in the order left-front, right-front, right-back, left-back.
  /// </summary>
  public Vector32 BottomCorner1;
  public Vector32 BottomCorner2;
  public Vector32 BottomCorner3;
  public Vector32 BottomCorner4;
  public Vector32 MidCorner1;
  public Vector32 MidCorner2;
  public Vector32 MidCorner3;
  public Vector32 MidCorner4;
  public Vector32 TopCorner1;
  public Vector32 TopCorner2;
  public Vector32 TopCorner3;
  public Vector32 TopCorner4;
  public Vector32 OuterCorner1;
  public Vector32 OuterCorner2;
  public Vector32 OuterCorner3;
  public Vector32 OuterCorner4;
  /// <summary>
  /// Holds the id passed to BuildGeometry, and -1 before that.
  /// </summary>
  private int meshId;
  /// <summary>
  /// 12 for the bottom, middle and top rings, and 16 when layer 0 adds the outer ring.
  /// </summary>
  public int VertexCount;
  public int Level;

  /// <summary>
  /// Every corner starts as Vector32.Zero and the count as 12; BuildGeometry fills in the real
  /// values.
  /// </summary>
  public PrismMesh2()
  {
    this.BottomCorner1 = Vector32.Zero;
    this.BottomCorner2 = Vector32.Zero;
    this.BottomCorner3 = Vector32.Zero;
    this.BottomCorner4 = Vector32.Zero;
    this.MidCorner1 = Vector32.Zero;
    this.MidCorner2 = Vector32.Zero;
    this.MidCorner3 = Vector32.Zero;
    this.MidCorner4 = Vector32.Zero;
    this.TopCorner1 = Vector32.Zero;
    this.TopCorner2 = Vector32.Zero;
    this.TopCorner3 = Vector32.Zero;
    this.TopCorner4 = Vector32.Zero;
    this.OuterCorner1 = Vector32.Zero;
    this.OuterCorner2 = Vector32.Zero;
    this.OuterCorner3 = Vector32.Zero;
    this.OuterCorner4 = Vector32.Zero;
    this.meshId = -1;
    this.VertexCount = 12;
    this.Level = 0;
    this.meshId = -1;
  }

  public void BuildGeometry(
    int id,
    int level,
    int column,
    int row,
    int layer,
    float cellSize,
    float layerHeight,
    float width,
    float height,
    float baseSpread,
    float outerSpread,
    ref Vector32 origin)
  {
    this.meshId = id;
    this.Level = level;
    this.VertexCount = 12;
    float halfWidth = width / 2f;
    // The square footprint, width on each side, is centred on origin plus cellSize times the cell
    // index; for cellSize 10, column 2, origin.X 0 and width 4, left is 18 and right is 22.
    float left = origin.X + cellSize * column - halfWidth;
    float right = left + width;
    float front = origin.Y + cellSize * row - halfWidth;
    float back = front + width;
    // With layerHeight 5, layer 2, origin.Z 0, width 4 and height 1, middle is 10, bottom is 5 and
    // top is 15.
    float middle = origin.Z + layerHeight * layer;
    float bottom = middle - width - height;
    float top = middle + width + height;
    float baseOffset = baseSpread / 2f;
    float outerOffset = outerSpread / 2f;
    // On layer 0 the bottom ring sits at Z 0 and is widened by half of baseSpread on every side.
    // The outer ring at middle height is widened by half of outerSpread, and the computed bottom
    // height is not used.
    if (layer == 0)
    {
      this.VertexCount = 16;
      this.BottomCorner1 = new Vector32(left - baseOffset, front - baseOffset, 0.0f);
      this.BottomCorner2 = new Vector32(right + baseOffset, front - baseOffset, 0.0f);
      this.BottomCorner3 = new Vector32(right + baseOffset, back + baseOffset, 0.0f);
      this.BottomCorner4 = new Vector32(left - baseOffset, back + baseOffset, 0.0f);
      this.OuterCorner1 = new Vector32(left - outerOffset, front - outerOffset, middle);
      this.OuterCorner2 = new Vector32(right + outerOffset, front - outerOffset, middle);
      this.OuterCorner3 = new Vector32(right + outerOffset, back + outerOffset, middle);
      this.OuterCorner4 = new Vector32(left - outerOffset, back + outerOffset, middle);
    }
    else
    {
      // Other layers place the bottom ring at the computed bottom height and leave the outer ring
      // with whatever values it held before.
      this.BottomCorner1 = new Vector32(left, front, bottom);
      this.BottomCorner2 = new Vector32(right, front, bottom);
      this.BottomCorner3 = new Vector32(right, back, bottom);
      this.BottomCorner4 = new Vector32(left, back, bottom);
    }
    this.MidCorner1 = new Vector32(left, front, middle);
    this.MidCorner2 = new Vector32(right, front, middle);
    this.MidCorner3 = new Vector32(right, back, middle);
    this.MidCorner4 = new Vector32(left, back, middle);
    this.TopCorner1 = new Vector32(left, front, top);
    this.TopCorner2 = new Vector32(right, front, top);
    this.TopCorner3 = new Vector32(right, back, top);
    this.TopCorner4 = new Vector32(left, back, top);
  }
}
