/*
 * Uploads a raw BGRA image as a GL texture and draws it as a flat quad at a given height, with
 * picking, selection and a per-pixel grid overlay. The constructor uploads the pixels once, and
 * Update uploads new data at the same size. DrawGrid draws either the pick-indexed quad or the
 * visible quad with its grid and selection outline. Summarize counts pixel values into slice
 * statistics.
 */
using SkiaSharp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

#nullable disable
internal sealed class HeatmapItem : BaseGlTexture, IPickable
{
  public SKColor Color;
  public int index = -1;
  private bool selected;
  /// <summary>
  /// Start of this item's pick-id range; HasFlag treats flags and flags + 1 as ids of this item.
  /// </summary>
  private uint flags;
  private uint mask;
  public bool useAlpha = true;
  private Vector2 bottomLeft;
  private Vector2 bottomRight;
  private Vector2 topRight;
  private Vector2 topLeft;

  public HeatmapItem(int width, int height, byte[] data, int pos, SKColor color, bool useAlpha)
    : base(new StringBuilder(StringPool.GetString(313730477)).Append(pos).ToString())
  {
    // With mipmaps off and nearest filtering on, each image pixel is drawn as a sharp cell that
    // lines up with the grid lines.
    this.SetMipmapEnabled(false);
    this.SetWidth(width);
    this.SetHeight(height);
    this.index = pos;
    this.SetNearestFilter(true);
    this.Color = color;
    this.useAlpha = useAlpha;
    this.LoadRaw(data, width, height, PixelFormat.Bgra);
  }

  public bool IsSelected()
  {
    return this.selected;
  }

  public void Select() => this.selected = true;

  public void Deselect() => this.selected = false;

  public void Update(byte[] data, int pos, SKColor color, bool useAlpha)
  {
    // When textureId is -1 the method returns before changing index, color or the alpha flag.
    if (this.textureId == -1)
      return;
    this.index = pos;
    this.Color = color;
    this.useAlpha = useAlpha;
    // Width and height come from construction, so data must hold the same number of pixels as the
    // first upload.
    this.LoadRaw(data, this.GetWidth(), this.GetHeight(), PixelFormat.Bgra);
  }

  public uint GetFlags() => this.flags;

  public void SetFlags(uint value) => this.flags = value;

  public uint GetMask() => this.mask;

  public void SetMask(uint value) => this.mask = value;

  public int GetId() => 2;

  /// <summary>
  /// True when place lies in [flags, flags + 2) and the global DragLimits.Selected equals this
  /// item's mask; for example, flags 10 accepts 10 and 11 but not 12.
  /// </summary>
  public bool HasFlag(uint place) => place >= this.GetFlags() && place < this.GetFlags() + this.GetId() && DragLimits.Selected == this.GetMask();

  public void Reset()
  {
  }

  public void DrawGrid(float height, bool horizontal, bool vertical, float hodilex, float hodiley, bool isTwocolor)
  {
    // vertical is inverted first, so signY is -1 when the caller passes false; a negative size
    // mirrors the quad on that axis.
    vertical = !vertical;
    float quadWidth = hodilex;
    float quadHeight = hodiley;
    int signY = vertical ? -1 : 1;
    int signX = horizontal ? -1 : 1;
    this.Bind(true);
    Vector32 headstampCenter = new Vector32(0.0f, 0.0f, height);
    if (PrintSession.PickingMode)
    {
      ((IPickable) this).SetPick();
      // In picking mode the quad is drawn with flags as its index, and the grid and outline below
      // are skipped.
      QuadRenderer.DrawQuadIndexed(headstampCenter, signX * quadWidth, signY * quadHeight, Vector32.Up, this.GetFlags());
    }
    else
      QuadRenderer.DrawQuad(headstampCenter, signX * quadWidth, signY * quadHeight, Vector32.Up);
    this.Unbind();
    // Corners use the unsigned sizes and are centred on the origin, so the grid ignores any
    // mirroring.
    this.bottomLeft = new Vector2((float) ((double) quadWidth * -1.0 / 2.0), (float) ((double) quadHeight * -1.0 / 2.0));
    this.bottomRight = new Vector2(quadWidth / 2f, (float) ((double) quadHeight * -1.0 / 2.0));
    this.topRight = new Vector2(quadWidth / 2f, quadHeight / 2f);
    this.topLeft = new Vector2((float) ((double) quadWidth * -1.0 / 2.0), quadHeight / 2f);
    if (!PrintSession.PickingMode)
    {
      if (PrintSession.SupportMode == ViewMode2.Slices || PrintSession.SupportMode == ViewMode2.Heatmap)
      {
        float minGap = PrintSession.GetCurrentMachine().SizeX * 1.5f * PrintSession.ScaleX;
        float cellWidth = quadWidth / this.GetWidth();
        float cellHeight = quadHeight / this.GetHeight();
        // gap is minGap measured in cells, and the grid is drawn only when it is below 250. For
        // example, quadWidth 100 over 1000 pixels gives cellWidth 0.1, and minGap 20 gives gap
        // 200, so step becomes 1.
        float gap = minGap / cellWidth;
        int step = 0;
        if ((double) gap < 250.0)
          step = 1;
        if (step > 0)
        {
          GlHelper.DisableMultisample();
          int index1 = 0;
          while (index1 < this.GetWidth())
          {
            // Lines sit 0.001 above the quad height so they draw in front of it, one per column
            // from the left edge up to index width - 1.
            LineMesh.DrawLineBetween(new Vector32((float) (this.bottomLeft.X + index1 * (double) cellWidth), this.bottomLeft.Y, height + 1f / 1000f), new Vector32((float) (this.bottomLeft.X + index1 * (double) cellWidth), this.topLeft.Y, height + 1f / 1000f), SkiaHelpers.ToHsla(new SKColor(100, 100, 100)));
            index1 += step;
          }
          int index2 = 0;
          while (index2 < this.GetHeight())
          {
            LineMesh.DrawLineBetween(new Vector32(this.bottomLeft.X, (float) (this.bottomLeft.Y + index2 * (double) cellHeight), height + 1f / 1000f), new Vector32(this.bottomRight.X, (float) (this.bottomLeft.Y + index2 * (double) cellHeight), height + 0.001f), SkiaHelpers.ToHsla(new SKColor(100, 100, 100)));
            index2 += step;
          }
          GlHelper.EnableMultisample();
        }
      }
      if (this.selected)
        WireframeRenderer.DrawRectangle(new Vector2(quadWidth, quadHeight), Vector32.Zero, SkiaHelpers.ToHsla(PrintSession.GetAppSettings().SelectionColor), 5f);
    }
  }

  public SliceStatistics Summarize(byte[] data, float width, float height)
  {
    SliceStatistics stats = new SliceStatistics();
    stats.LayerNumber = this.index;
    stats.PixelWidth = this.GetWidth();
    stats.PixelHeight = this.GetHeight();
    stats.WidthMm = width;
    stats.HeightMm = height;
    // Each byte of data counts on its own: zero counts as black, and any other value counts as
    // build.
    HashSet<byte> byteSet = new HashSet<byte>();
    foreach (byte pixel in data)
    {
      if (!byteSet.Contains(pixel))
        byteSet.Add(pixel);
      if (pixel == 0)
        ++stats.BlackPixels;
      else
        ++stats.BuildPixels;
    }
    // Pixel size comes from the width alone and is used for both sides. For example, 100 mm over
    // 1000 pixels gives 0.1 mm, so 500 build pixels cover 5 mm².
    float pixelSize = stats.WidthMm / stats.PixelWidth;
    stats.SurfaceMm2 = pixelSize * pixelSize * stats.BuildPixels;
    // The distinct values are sorted ascending and joined with a pooled separator string.
    stats.UniquePixels = string.Join<byte>(StringPool.GetString(313768996), (IEnumerable<byte>) Enumerable.OrderBy<byte, byte>((IEnumerable<byte>) byteSet.ToArray<byte>(), (Func<byte, byte>) (pixel => pixel)));
    return stats;
  }
}
