using System.Collections.Generic;
using SkiaSharp;

/// <summary>
/// One face of the view cube: a labelled unit quad placed by its transform, facing along
/// position. For picking, the face is split into a centre (selectedId), four edge strips
/// (primaryIds: left, top, right, bottom) and four corner squares (secondaryIds: top-left,
/// top-right, bottom-right, bottom-left); neighbouring faces share the ids of their common edges
/// and corners, so a click there turns the view between them.
/// </summary>
internal sealed class ToolbarIcon
{
    /// <summary>Width of the edge strips as a fraction of the face.</summary>
    private const float Border = 0.2f;
    private const int TextureSize = 128;

    public Vector32 position;
    public string label;
    public uint selectedId;
    public List<uint> primaryIds;
    public List<uint> secondaryIds;
    public Matrix42 transform;
    private BaseGlTexture image;

    public ToolbarIcon(Vector32 position, string label, uint selectedId, List<uint> primaryIds, List<uint> secondaryIds, Matrix42 transform)
    {
        this.position = position;
        this.label = label;
        this.selectedId = selectedId;
        this.primaryIds = primaryIds;
        this.secondaryIds = secondaryIds;
        this.transform = transform;
    }

    /// <summary>
    /// Draws the face with its label texture, built on first use.
    /// </summary>
    public void Draw()
    {
        if (image == null)
        {
            image = CreateImage();
        }
        image.Bind(true);
        AppBootstrap.GetMainForm().Canvas.planeRenderer.Draw(transform);
        image.Unbind();
    }

    /// <summary>
    /// Picking pass: writes the ids of the centre, edge and corner regions.
    /// </summary>
    public void AssignIds()
    {
        float inner = 1f - 2f * Border;
        float offset = 0.5f - Border / 2f;
        DrawRegion(inner, inner, 0f, 0f, selectedId);
        // Edges: left, top, right, bottom.
        float[,] edges = { { Border, inner, -offset, 0f }, { inner, Border, 0f, offset }, { Border, inner, offset, 0f }, { inner, Border, 0f, -offset } };
        for (int i = 0; i < primaryIds.Count && i < 4; i++)
        {
            DrawRegion(edges[i, 0], edges[i, 1], edges[i, 2], edges[i, 3], primaryIds[i]);
        }
        // Corners: top-left, top-right, bottom-right, bottom-left.
        float[,] corners = { { -offset, offset }, { offset, offset }, { offset, -offset }, { -offset, -offset } };
        for (int i = 0; i < secondaryIds.Count && i < 4; i++)
        {
            DrawRegion(Border, Border, corners[i, 0], corners[i, 1], secondaryIds[i]);
        }
    }

    private void DrawRegion(float width, float height, float x, float y, uint id)
    {
        Matrix42 region = Matrix42.CreateScale(width, height, 1f) * Matrix42.CreateTranslation(x, y, 0f) * transform;
        AppBootstrap.GetMainForm().Canvas.planeRenderer.DrawSelected(region, id);
    }

    public void ReleaseImage()
    {
        image?.Apply();
        image = null;
    }

    private BaseGlTexture CreateImage()
    {
        using SKBitmap bitmap = SkiaHelpers.CreateBlankBitmap(TextureSize, TextureSize);
        using (SKCanvas canvas = new SKCanvas(bitmap))
        {
            canvas.Clear(UiTheme.GetBorderShade());
            using (SKPaint frame = new SKPaint { Color = UiTheme.GetHeaderColor(), Style = SKPaintStyle.Stroke, StrokeWidth = 4f, IsAntialias = true })
            {
                canvas.DrawRect(new SKRect(2f, 2f, TextureSize - 2f, TextureSize - 2f), frame);
            }
            if (!string.IsNullOrEmpty(label))
            {
                SkiaHelpers.DrawLabelBoxCentered(canvas, label, TextureSize / 2f, TextureSize / 2f, 4f, UiTheme.GetFont(label), UiTheme.PickContrastColor(0.3f), UiTheme.GetBorderShade(), 0f);
            }
        }
        return new BaseGlTexture(bitmap, label + selectedId);
    }
}
