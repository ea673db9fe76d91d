/*
 * Builds and queries nested polygon outlines, and draws a clickable text button as a cached
 * texture. PolygonNode loads points from raw arrays, mesh vertices or a RegionNode tree, and
 * computes bounds, area and winding on construction. BuildTree sorts nodes by area and nests each
 * one under the first outline that encloses it, flipping orientation at each level. ContainsPoint
 * then applies an even-odd rule on tree depth. TextButton renders its background, icons and label
 * to a bitmap, uploads it when refresh is needed, and reacts to hover and to a press and release
 * pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;

public sealed class PolygonNode
{
    /// <summary>
    /// Vertices in order. The loop is implicitly closed from the last point back to the first.
    /// </summary>
    public Vector2[] Points;
    public List<PolygonNode> Children;
    public float Area;
    public bool IsClockwise;
    public Vector2 MinCorner;
    public Vector2 MaxCorner;
    /// <summary>
    /// Nesting level, 0 for roots. Kept consistent by AddChild and SetDepth and read by
    /// ContainsPoint for parity.
    /// </summary>
    public int Depth;
    public PolygonNode(Vector2[] points)
    {
        Points = points;
        ComputeBounds();
    }
    /// <summary>
    /// Only FirstIndex of each pair is used, to look up a world-space mesh vertex whose z component
    /// is dropped.
    /// </summary>
    public PolygonNode(List<IndexPair> indices, FoldableMesh mesh)
    {
        Points = new Vector2[indices.Count];
        for (int i = 0; i < Points.Length; i++)
        {
            Vector32 world = mesh.GetWorldVertexAt(indices[i].FirstIndex);
            Points[i] = world.ToVector2();
        }
        ComputeBounds();
    }
    public PolygonNode(RegionNode region, float offsetX = 0f, float offsetY = 0f, float size = 1f, float tolerance = 0f)
    {
        Points = new Vector2[region.Points.Length];
        // Maps region coordinates into target units: scale 100 and size 2 give factor 0.02, so
        // (50,25) with offset (1,1) becomes (2,1.5).
        float factor = size / region.scale;
        for (int i = 0; i < Points.Length; i++)
        {
            Points[i].VectorX = offsetX + region.Points[i].X * factor;
            Points[i].VectorY = offsetY + region.Points[i].Y * factor;
        }
        // Simplification runs before ComputeBounds, so bounds, area and winding describe the
        // reduced outline.
        if (tolerance > 0f)
        {
            Points = PolylineTools.SimplifyPolyline(Points.ToList(), tolerance).ToArray();
        }
        ComputeBounds();
        if (region.children != null)
        {
            foreach (RegionNode child in region.children)
            {
                // Children get the same offset, size and tolerance, and AddChild assigns their
                // depth.
                AddChild(new PolygonNode(child, offsetX, offsetY, size, tolerance));
            }
        }
    }
    public Vector2 GetCenter() { return (MinCorner + MaxCorner) / 2f; }

    /// <summary>
    /// Sums vertex counts rather than node counts, including descendants only when recursive is
    /// set.
    /// </summary>
    public int CountNodes(bool recursive)
    {
        int count = Points.Length;
        if (Children != null && recursive)
        {
            foreach (PolygonNode child in Children)
            {
                count += child.CountNodes(recursive);
            }
        }
        return count;
    }
    private void AddChild(PolygonNode child)
    {
        // Depth is set before attaching and SetDepth recurses, so a child that already has
        // children renumbers its whole subtree.
        child.SetDepth(Depth + 1);
        if (Children == null)
        {
            Children = new List<PolygonNode>();
        }
        Children.Add(child);
    }
    private void SetDepth(int depth)
    {
        Depth = depth;
        if (Children == null) { return; }
        foreach (PolygonNode child in Children)
        {
            child.SetDepth(depth + 1);
        }
    }
    public void ComputeBounds()
    {
        GeometryHelpers.ComputeBounds(Points, out MinCorner, out MaxCorner);
        float area = GeometryHelpers.ComputeArea(Points);
        // Winding comes from the sign of the signed area and Area keeps its magnitude, so Reverse
        // must flip IsClockwise by hand.
        IsClockwise = area > 0f;
        Area = Math.Abs(area);
    }
    public bool ContainsPoint(ref Vector2 point)
    {
        PolygonNode node = FindInnermost(ref point);
        if (node == null) { return false; }
        // Even depth counts as inside and odd as outside. A point in a depth 1 child of a root is
        // outside, and one in a depth 2 grandchild is inside again.
        return (node.Depth & 1) == 0;
    }
    private bool IsInsideOutline(ref Vector2 point)
    {
        Containment containment = Containment.Unknown;
        GeometryHelpers.ClassifyPointWinding(ref containment, Points, ref point);
        if (containment != Containment.Inside) { return false; }
        return true;
    }
    /// <summary>
    /// Descends into the first child that contains the point and returns the deepest match. It
    /// returns null if the point is not inside this outline.
    /// </summary>
    private PolygonNode FindInnermost(ref Vector2 point)
    {
        if (!IsInsideOutline(ref point)) { return null; }
        if (Children != null)
        {
            foreach (PolygonNode child in Children)
            {
                PolygonNode found = child.FindInnermost(ref point);
                if (found == null) { continue; }
                return found;
            }
        }
        return this;
    }
    /// <summary>
    /// A bounding-box rejection runs first. Then every vertex of other must classify as Inside.
    /// Only vertices are tested, not edges.
    /// </summary>
    public bool Encloses(PolygonNode other)
    {
        for (int i = 0; i < other.Points.Length; i++)
        {
            if (other.Points[i].VectorX < MinCorner.VectorX) { return false; }
            if (other.Points[i].VectorX > MaxCorner.VectorX) { return false; }
            if (other.Points[i].VectorY < MinCorner.VectorY) { return false; }
            if (other.Points[i].VectorY > MaxCorner.VectorY) { return false; }
        }
        Containment containment = Containment.None;
        for (int i = 0; i < other.Points.Length; i++)
        {
            GeometryHelpers.ClassifyPointWinding(ref containment, Points, ref other.Points[i]);
            if (containment != Containment.Inside) { return false; }
        }
        return true;
    }
    /// <summary>
    /// Passes the node down into the first child that encloses it. Otherwise the node becomes a
    /// direct child, reversed if needed so its winding is opposite to this node's.
    /// </summary>
    public void Insert(PolygonNode node)
    {
        if (Children != null)
        {
            foreach (PolygonNode child in Children)
            {
                if (!child.Encloses(node)) { continue; }
                child.Insert(node);
                return;
            }
        }
        if (IsClockwise == node.IsClockwise)
        {
            node.Reverse();
        }
        AddChild(node);
    }
    public void Reverse()
    {
        Array.Reverse(Points);
        IsClockwise = !IsClockwise;
    }
    /// <summary>
    /// Pre-order: each node is added before its descendants.
    /// </summary>
    public void Flatten(List<PolygonNode> result)
    {
        result.Add(this);
        if (Children != null)
        {
            foreach (PolygonNode child in Children)
            {
                child.Flatten(result);
            }
        }
    }
    public void Draw(float z, SKColor color, ref Matrix42 transform, float lineWidth, bool recursive)
    {
        Vector32 p1 = new Vector32(0f, 0f, z);
        Vector32 p2 = new Vector32(0f, 0f, z);
        for (int i = 0; i < Points.Length; i++)
        {
            // Wraps the last vertex back to index 0, so a 4-point outline draws edges 0-1, 1-2,
            // 2-3 and 3-0.
            int next = (i + 1) % Points.Length;
            p1.VectorX = Points[i].VectorX;
            p1.VectorY = Points[i].VectorY;
            p2.VectorX = Points[next].VectorX;
            p2.VectorY = Points[next].VectorY;
            p1.VectorZ = z;
            p2.VectorZ = z;
            Vector32.Transform(ref p1, ref transform, out p1);
            Vector32.Transform(ref p2, ref transform, out p2);
            WireframeRenderer.DrawLine(p1, p2, SkiaHelpers.ToHsla(color), lineWidth);
        }
        if (!recursive) { return; }
        if (Children == null) { return; }
        foreach (PolygonNode child in Children)
        {
            child.Draw(z, color, ref transform, lineWidth, recursive);
        }
    }
    /// <summary>
    /// Descending area order places enclosing outlines before the shapes inside them. For example,
    /// a square of area 100 becomes a clockwise root, a hole of area 25 inside it becomes a
    /// counter-clockwise depth 1 child, and an island of area 4 inside the hole becomes a clockwise
    /// depth 2 grandchild.
    /// </summary>
    public static List<PolygonNode> BuildTree(List<PolygonNode> nodes)
    {
        PolygonNode current;
        List<PolygonNode> roots;
        bool inserted;
        nodes = nodes.OrderByDescending(x => x.Area).ToList();
        // Depths are cleared so that reused nodes start as roots before AddChild renumbers them.
        foreach (var item in nodes) { item.Depth = 0; }
        roots = new List<PolygonNode>();
        while (nodes.Count > 0)
        {
            current = nodes[0];
            nodes.RemoveAt(0);
            inserted = false;
            foreach (PolygonNode root in roots)
            {
                if (!root.Encloses(current)) { continue; }
                root.Insert(current);
                inserted = true;
                break;
            }
            if (!inserted)
            {
                // Roots are always made clockwise, which gives Insert a fixed starting orientation
                // to alternate from.
                if (!current.IsClockwise)
                {
                    current.Reverse();
                }
                roots.Add(current);
            }
        }
        return roots;
    }
    public static List<PolygonNode> FlattenAll(List<PolygonNode> roots)
    {
        List<PolygonNode> result = new List<PolygonNode>();
        foreach (PolygonNode root in roots)
        {
            root.Flatten(result);
        }
        return result;
    }
}
internal sealed class TextButton : LayoutElement
{
    /// <summary>
    /// GL texture holding the last rendered bitmap. It is replaced on each ResetState.
    /// </summary>
    private BaseGlTexture texture;
    private bool isSelected;
    private string name;
    private System.EventHandler eventHandler;
    /// <summary>
    /// Optional. When not null, its icon is drawn at the left edge.
    /// </summary>
    private readonly Type nodeType;
    public bool isToggle;
    public TextButton(string name, Type type, System.EventHandler handler,
               SceneView parent, SKColor backColor, SKColor foreColor,
               bool isToggle, Anchor anchor)
     : base(parent)
    {
        SetAnchor(anchor);
        this.name = name;
        Background = backColor;
        Foreground = foreColor;
        nodeType = type;
        eventHandler = handler;
        this.isToggle = isToggle;
        UpdateLayout();
        Invalidate();
    }
    public void UpdateLayout()
    {
        // Without a container there is nothing to size against. OnAttached repeats the layout once
        // the button is attached.
        if (Container == null)
        {
            return;
        }
        // Width is the view width, floored at 160, minus 16 radii. At factor 1 and a view width of
        // 800 this gives 800 - 160 = 640, and any view narrower than 160 gives 0.
        float factor = GetScale();
        float radius = 10 * factor;
        Width = System.Math.Max(160, Container.GetViewWidth()) - 16 * radius;
        Height = ResolveFlagSize(false) + 8 * factor;
        Arrange();
    }
    public override void ResetState()
    {
        SKBitmap bitmap = RenderBitmap();
        if (texture != null)
        {
            texture.Apply();
        }
        texture = new BaseGlTexture(bitmap, StringPool.GetString(313577279));
        NeedsRefresh = false;
    }
    public override void Refresh()
    {
        // Re-rendering happens lazily, only when a refresh is pending, before the frame is drawn.
        if (NeedsRefresh)
        {
            ResetState();
        }
        DrawFrame(
            X, Y, Width, Height,
            Depth + 0.9f, Foreground, texture, true);
    }

    /// <summary>
    /// Renders the button bitmap.
    /// </summary>
    /// <returns>Generated bitmap.</returns>
    public SKBitmap RenderBitmap()
    {
        SKBitmap bitmap = SkiaHelpers.CreateBlankBitmap(Width, Height);
        float factor = GetScale();
        using (SKCanvas canvas = new SKCanvas(bitmap))
        {
            using (SKPaint paint = new SKPaint())
            {
                paint.Color = Background;
                paint.Style = SKPaintStyle.Fill;
                paint.IsAntialias = true;
                // Inset by one pixel on every side so the anti-aliased rounded edge is not clipped
                // by the bitmap bounds.
                canvas.DrawRoundRect(
                    1, 1,
                    bitmap.Width - 2,
                    bitmap.Height - 2,
                    ScaledSpacing(), ScaledSpacing(), paint);
            }
            float shifting = 4 * factor;
            if (nodeType != null)
            {
                canvas.DrawBitmap(IconCache.GetIcon(nodeType, ResolveFlagSize(true)),
                    2 * shifting,
                    shifting);
            }
            // Right-aligned so its left edge sits one icon width plus two shifts in from the
            // right. This lines up with the right-hand area that OnRealButton tests.
            canvas.DrawBitmap(IconCache.GetIcon(typeof(CrossingLinesSample), ResolveFlagSize(true)),
                (int)Width - ResolveFlagSize(true) - 2 * shifting,
                shifting);
            SKFont font;
            SKColor textColor = Foreground;
            font = UiTheme.GetFont(name);
            font.Size *= factor;
            using (SKPaint paint = new SKPaint(font))
            {
                paint.Color = textColor;
                paint.Style = SKPaintStyle.Fill;
                paint.TextAlign = SKTextAlign.Center;
                paint.SubpixelText = true;               // Enables subpixel positioning for smoother scaling
                paint.IsAntialias = true;                // Ensures smooth edges for anti-aliasing
                SKRect bounds = new SKRect();
                paint.MeasureText(name, ref bounds);
                canvas.DrawText(
                    name,
                    Width / 2,
                    Height / 2 - bounds.MidY,
                    paint);
            }
            // Undoes the scaling applied to the font object returned by GetFont, leaving its size
            // as it was before.
            font.Size /= factor;
        }
        return bitmap;
    }

    public override void Apply()
    {
        if (texture != null)
        {
            texture.Apply();
        }
    }

    public override bool HitTest(int x, int y)
    {
        // Edges are inclusive on all four sides.
        return x >= X && x <= X + Width
            && y >= Y
            && y <= Y + Height;
    }
    private bool OnRealButton(int x, int y)
    {
        // x is compared with X + Width - Height, so the test uses absolute X, as HitTest does.
        return HitTest(x, y)
            && x > X + Width - Height;
    }
    public override bool IsInside(int x, int y)
    {
        bool changed = false;
        bool current = HitTest(x, y);
        // IsLocked serves as the hover flag. Entering lightens the background by 15 per channel
        // and leaving darkens it by 15, so the two cancel out. Returns true only when the state
        // flips.
        if (current != IsLocked)
        {
            IsLocked = current;
            changed = true;
            Background = SkiaHelpers.OffsetChannels(Background, IsLocked ? 15 : -15);
            Invalidate();
            Container.SetHoverState(
                IsLocked ?
                HoverState.Hover :
                HoverState.Normal);
        }
        return changed;
    }
    /// <summary>
    /// Wheel input is never consumed.
    /// </summary>
    public override bool Intersects(int x, int y, int wheel, bool sign = true)
    {
        return false;
    }
    public override void MoveBy(int x, int y)
    {
        // Stores the last reported pointer position for TryResize to compare against.
        Level = x;
        Slot = y;
    }
    public override bool TryResize(int x, int y)
    {
        // Acts only when both the current point and the stored MoveBy point lie on the button.
        // Hitting the right-hand square closes the dialog without calling the handler. Hitting
        // elsewhere calls the handler, and toggle buttons also close first.
        if (HitTest(x, y) && HitTest(Level, Slot))
        {
            if (OnRealButton(x, y))
            {
                Container.RemoveDialog(this);
            }
            else
            {
                if (isToggle)
                {
                    Container.RemoveDialog(this);
                }
                eventHandler?.Invoke(this, new EventArgs());
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// Key input is never consumed.
    /// </summary>
    public override bool HandleKey(MiteZa.fservices.KeyService.FKey key)
    {
        return false;
    }
    public override void OnAttached()
    {
        UpdateLayout();
        Invalidate();
    }
}
