using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Axis-aligned rectangle stored as Min and Max, with Size, Center, four corners and four edge
/// midpoints worked out from them. Translate and MoveCenterTo shift it, ContainsBounds and
/// IntersectsWithMargin compare two nodes, and DrawOutline sends its edges to DebugDraw.
/// </summary>
public sealed class QuadNode
{
    /// <summary>
    /// Corners go around the rectangle: (Min.X,Min.Y), (Max.X,Min.Y), (Max.X,Max.Y), (Min.X,Max.Y),
    /// so each entry shares an edge with the next and the last closes back to the first;
    /// DrawOutline depends on this order.
    /// </summary>
    public List<Vector2> Corners;
    /// <summary>
    /// Order is the Min.Y edge, the Max.Y edge, the Min.X edge, then the Max.X edge, each taken at
    /// Center on the other axis.
    /// </summary>
    public List<Vector2> EdgeMidpoints;
    public Vector2 Size;
    public Vector2 Center;
    public Vector2 Min;
    public Vector2 Max;
    public Guid Id;
    /// <summary>
    /// Nothing checks that min is below max; swapped arguments give a negative Size. Example: min
    /// (0,0), max (4,2) gives Size (4,2) and Center (2,1).
    /// </summary>
    public QuadNode(Vector2 min, Vector2 max)
    {
        Min = min;
        Max = max;
        Size = max - min;
        Center = (max + min) / 2f;
        BuildCorners();
    }
    /// <summary>
    /// Width and height are added to the origin, so (1, 2, 3, 4) gives Min (1,2), Max (4,6), Size
    /// (3,4) and Center (2.5,4).
    /// </summary>
    public QuadNode(float x, float y, float width, float height)
    {
        Min = new Vector2(x, y);
        Max = new Vector2(x + width, y + height);
        Size = Max - Min;
        Center = (Max + Min) / 2f;
        BuildCorners();
    }
    /// <summary>
    /// The chained constructor builds all geometry first, and Id is set afterwards; the other two
    /// constructors leave Id at its default.
    /// </summary>
    public QuadNode(Vector2 min, Vector2 max, Guid id) : this(min, max)
    {
        Id = id;
    }
    /// <summary>
    /// Rebuilds both lists from the current Min, Max and Center, so it has to run after those
    /// fields are set, which is why every constructor calls it last.
    /// </summary>
    private void BuildCorners()
    {
        Corners = new List<Vector2>();
        Corners.Add(new Vector2(Min.VectorX, Min.VectorY));
        Corners.Add(new Vector2(Max.VectorX, Min.VectorY));
        Corners.Add(new Vector2(Max.VectorX, Max.VectorY));
        Corners.Add(new Vector2(Min.VectorX, Max.VectorY));
        BuildEdgeMidpoints();
    }
    private void BuildEdgeMidpoints()
    {
        EdgeMidpoints = new List<Vector2>();
        EdgeMidpoints.Add(new Vector2(Center.VectorX, Min.VectorY));
        EdgeMidpoints.Add(new Vector2(Center.VectorX, Max.VectorY));
        EdgeMidpoints.Add(new Vector2(Min.VectorX, Center.VectorY));
        EdgeMidpoints.Add(new Vector2(Max.VectorX, Center.VectorY));
    }
    /// <summary>
    /// Moves Corners, Center, Min and Max by the same offset and leaves Size alone; Corners is
    /// swapped for a new list instead of being edited in place.
    /// </summary>
    public void Translate(Vector2 offset)
    {
        List<Vector2> moved = new List<Vector2>();
        foreach (Vector2 corner in Corners)
        {
            moved.Add(corner + offset);
        }
        Corners = moved;
        Center += offset;
        Min += offset;
        Max += offset;
    }
    /// <summary>
    /// Returns the offset that was applied, not the new center. Example: Center (2,1) and target
    /// (5,5) give offset (3,4), so Min (0,0) becomes (3,4).
    /// </summary>
    public Vector2 MoveCenterTo(Vector2 target)
    {
        Vector2 offset = target - Center;
        Translate(offset);
        return offset;
    }
    /// <summary>
    /// Moves this node so its center lies half a Size away from origin, and returns that offset.
    /// Quadrant 0 goes (+X,+Y), 1 goes (-X,+Y), 2 goes (-X,-Y), and any other value goes (+X,-Y).
    /// Example: Size (4,2), origin (0,0) and quadrant 1 give target center (-2,1).
    /// </summary>
    public Vector2 GetChildCenter(Vector2 origin, int quadrant)
    {
        if (quadrant != 0)
        {
            if (quadrant == 1) return MoveCenterTo(origin + new Vector2(-Size.VectorX / 2f, Size.VectorY / 2f));
            if (quadrant == 2) return MoveCenterTo(origin + new Vector2(-Size.VectorX / 2f, -Size.VectorY / 2f));
            return MoveCenterTo(origin + new Vector2(Size.VectorX / 2f, -Size.VectorY / 2f));
        }
        return MoveCenterTo(origin + new Vector2(Size.VectorX / 2f, Size.VectorY / 2f));
    }
    /// <summary>
    /// Containment in either direction counts as an intersection. Otherwise margin pulls this
    /// node's edges inward on both axes, so an overlap no wider than margin is a miss. Example:
    /// this spans X 0..10, other starts at X 9, margin 1, so 9 &gt;= 9 and the result is false.
    /// With margin 0, rectangles that only touch also return false.
    /// </summary>
    public bool IntersectsWithMargin(QuadNode other, float margin)
    {
        if (!ContainsBounds(other))
        {
            if (!other.ContainsBounds(this))
            {
                if (other.Min.VectorX >= Max.VectorX - margin || other.Max.VectorX <= Min.VectorX + margin)
                    return false;
                if (other.Min.VectorY >= Max.VectorY - margin || other.Max.VectorY <= Min.VectorY + margin)
                    return false;
                return true;
            }
            return true;
        }
        return true;
    }
    /// <summary>
    /// Checks whether this node lies inside other, with edges allowed to coincide, so two equal
    /// rectangles return true.
    /// </summary>
    public bool ContainsBounds(QuadNode other)
    {
        if (Min.VectorX >= other.Min.VectorX && Min.VectorY >= other.Min.VectorY)
        {
            if (Max.VectorY <= other.Max.VectorY && Max.VectorX <= other.Max.VectorX)
                return true;
        }
        return false;
    }
    /// <summary>
    /// Half of amount goes to each side, so Center does not move. Example: Min (0,0), Max (4,2) and
    /// amount 2 give Min (-1,-1), Max (5,3) and Size (6,4). A negative amount shrinks the node.
    /// </summary>
    public void Expand(float amount)
    {
        Size += new Vector2(amount);
        Min -= new Vector2(amount / 2f);
        Max += new Vector2(amount / 2f);
        BuildCorners();
    }
    /// <summary>
    /// Draws four segments from corner index to index+1, with index 3 wrapping back to 0, all at Z
    /// 0.1 and width 2. This needs exactly four corners in winding order.
    /// </summary>
    public void DrawOutline(SKColor color)
    {
        for (int index = 0; index < 4; index++)
        {
            int next = index + 1;
            if (index == 3)
                next = 0;
            Vector32 start = new Vector32(Corners[index].VectorX, Corners[index].VectorY, 0.1f);
            Vector32 end = new Vector32(Corners[next].VectorX, Corners[next].VectorY, 0.1f);
            DebugDraw.AddPrimitive(new DimensionLine(start, end, color, null, 2f, false, false));
        }
    }
}
/// <summary>
/// Holds a model, brush and tag together with a column, row and layer; the constructor stores each
/// argument unchanged.
/// </summary>
internal sealed class TileRecord2 : ConnectionBase
{
    public MiteZa.objects.StlModel Model;
    public ValueRange Brush;
    public uint Tag;
    public int Column;
    public int Row;
    public int Layer;
    public TileRecord2(int column, int row, int layer, MiteZa.objects.StlModel model, uint tag, ValueRange brush)
    {
        Tag = tag;
        Model = model;
        Brush = brush;
        Column = column;
        Row = row;
        Layer = layer;
    }
}
/// <summary>
/// Panel with a label row above a multiline text box. The text lives in its own field and is copied
/// in from the box only when OnPrimaryChanged fires.
/// </summary>
internal sealed class TextFieldPanel : ControlPanelBase
{
    private string text;
    /// <summary>
    /// Field initializers run before the base constructor and BuildLayout, so textBox and grid
    /// already exist when the layout is built.
    /// </summary>
    private TextBox2 textBox = AppBootstrap.ViewRegistry.CreateTextItem("", string.Empty);
    private GridLayout grid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
    public TextFieldPanel(IPanelView view, string title, string label) : base(view, title, true, true, false)
    {
        BuildLayout(label);
    }
    /// <summary>
    /// Returns null until SetText or a primary change event has stored a value.
    /// </summary>
    public string GetText()
    {
        return text;
    }
    /// <summary>
    /// Changes only the stored field; the text box keeps showing what it had.
    /// </summary>
    public void SetText(string value)
    {
        text = value;
    }
    /// <summary>
    /// The grid has one column of width 100, with the label in the first row and the text box in
    /// the second. The grid and chart are then added to baseControl in that order.
    /// </summary>
    private void BuildLayout(string label)
    {
        InitializeCharts(true);
        grid.AddColumns(new float[] { 100f });
        grid.AddRow(new object[] { label });
        textBox.SetMultiline(true);
        grid.AddRow(new object[] { textBox });
        baseControl.AddItems(new INamedObject[] { grid, chart });
    }
    protected override void OnPrimaryChanged(object sender, EventArgs e)
    {
        SetText(textBox.GetText());
    }
    /// <summary>
    /// Secondary change events are deliberately ignored.
    /// </summary>
    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
    }
}
/// <summary>
/// Batch of triangles drawn as one GL triangle list. The items list holds the triangles, keys holds
/// their GetKey values for duplicate checks, and the vertex and normal arrays are rebuilt from
/// items after each change and uploaded whole. ItemCount counts vertices, not triangles.
/// </summary>
internal sealed class QuadBatch : RenderItem
{
    /// <summary>
    /// Slots 3i to 3i+2 in both arrays belong to items[i]. Both arrays always have the same length
    /// and grow together in EnsureCapacity.
    /// </summary>
    private Vector32[] vertices;
    private Vector32[] normals;
    private List<Triangle2> items;
    private System.Collections.Generic.HashSet<string> keys;
    private float normalOffset;
    private bool alternateShading;
    /// <summary>
    /// CurrentVersion holds the array length in slots, so a capacity of 100 triangles gives 300
    /// slots.
    /// </summary>
    public QuadBatch(int capacity, float offset, string name, bool alternate = false) : base(name, 3)
    {
        CurrentVersion = capacity * 3;
        vertices = new Vector32[CurrentVersion];
        normals = new Vector32[CurrentVersion];
        items = new List<Triangle2>(capacity);
        keys = new System.Collections.Generic.HashSet<string>();
        normalOffset = offset;
        alternateShading = alternate;
    }
    /// <summary>
    /// Counts triangles, while ItemCount counts vertices (three per triangle).
    /// </summary>
    public int GetItemCount()
    {
        return items.Count;
    }
    /// <summary>
    /// Returns the live list, so edits made through it skip keys, the arrays and RequestUpdate.
    /// </summary>
    public List<Triangle2> GetItems()
    {
        return items;
    }
    public List<Triangle2> GetTriangles() => GetItems();
    /// <summary>
    /// Slots are reset to Zero because the whole array is uploaded, not just the filled part.
    /// </summary>
    public void Clear()
    {
        ItemCount = 0;
        for (int index = 0; index < vertices.Length; index++)
            vertices[index] = Vector32.Zero;
        for (int index = 0; index < normals.Length; index++)
            normals[index] = Vector32.Zero;
        items.Clear();
        keys.Clear();
    }
    /// <summary>
    /// Does not check keys, so adding the same triangle twice stores two items under one key. Each
    /// call rebuilds every triangle, so AddItems is cheaper when adding many at once.
    /// </summary>
    public void AddItem(Triangle2 item)
    {
        EnsureCapacity(1);
        vertices[ItemCount] = item.VertexA;
        ItemCount++;
        vertices[ItemCount] = item.VertexB;
        ItemCount++;
        vertices[ItemCount] = item.VertexC;
        ItemCount++;
        items.Add(item);
        keys.Add(item.GetKey());
        RebuildBuffers();
    }
    /// <summary>
    /// The normal has to be computed before adding, because RebuildBuffers reads GetNormal for both
    /// the offset and the normal slots.
    /// </summary>
    public void AddTriangle(Vector32 first, Vector32 second, Vector32 third)
    {
        Triangle2 triangle = new Triangle2();
        triangle.VertexA = first;
        triangle.VertexB = second;
        triangle.VertexC = third;
        triangle.ComputeNormal();
        AddItem(triangle);
    }
    public bool ContainsItem(Triangle2 item)
    {
        return keys.Contains(item.GetKey());
    }
    public bool IsSelected(Triangle2 item) => ContainsItem(item);
    /// <summary>
    /// Builds the key as the Guid text, an underscore and the index, and looks it up in keys.
    /// </summary>
    public bool ContainsKey(int index, Guid id)
    {
        return keys.Contains(id.ToString() + "_" + index.ToString());
    }
    public void AddIfMissing(Triangle2 item)
    {
        if (!keys.Contains(item.GetKey()))
            AddItem(item);
    }
    /// <summary>
    /// Like AddIfMissing, but reports whether the item was newly added.
    /// </summary>
    public bool TryAdd(Triangle2 item)
    {
        if (keys.Contains(item.GetKey()))
            return false;
        AddItem(item);
        return true;
    }
    /// <summary>
    /// Filtering checks only keys present before the call, so repeats inside newItems all get
    /// added. Example: keys {a} and newItems [a,b,b] add b twice (six vertex slots). If nothing is
    /// left after filtering, the method returns without rebuilding.
    /// </summary>
    public void AddItems(List<Triangle2> newItems, bool skipExisting)
    {
        if (skipExisting)
        {
            List<Triangle2> filtered = new List<Triangle2>();
            foreach (Triangle2 item in newItems)
            {
                if (keys.Contains(item.GetKey()))
                    continue;
                filtered.Add(item);
            }
            if (filtered.Count == 0)
                return;
            newItems = filtered;
        }
        // Capacity is ensured for the whole batch before any slot is written.
        EnsureCapacity(newItems.Count);
        foreach (Triangle2 item in newItems)
        {
            vertices[ItemCount] = item.VertexA;
            ItemCount++;
            vertices[ItemCount] = item.VertexB;
            ItemCount++;
            vertices[ItemCount] = item.VertexC;
            ItemCount++;
        }
        items.AddRange(newItems);
        foreach (Triangle2 item in newItems)
            keys.Add(item.GetKey());
        RebuildBuffers();
    }
    /// <summary>
    /// The key is removed even if the item was not in the list. Slots past the new vertex count
    /// keep old data, but they are not drawn because GlDrawArrays uses ItemCount.
    /// </summary>
    public void RemoveItem(Triangle2 item)
    {
        items.Remove(item);
        keys.Remove(item.GetKey());
        RebuildBuffers();
    }
    /// <summary>
    /// Matches by key, so every item sharing a listed key is dropped, and the buffers are rebuilt
    /// once.
    /// </summary>
    public void RemoveItemsByKey(List<Triangle2> toRemove)
    {
        System.Collections.Generic.HashSet<string> removeKeys = toRemove.Select(x => x.GetKey()).ToHashSet();
        List<Triangle2> kept = new List<Triangle2>();
        foreach (Triangle2 item in items)
        {
            if (removeKeys.Contains(item.GetKey()))
                keys.Remove(item.GetKey());
            else
                kept.Add(item);
        }
        items = kept;
        RebuildBuffers();
    }
    /// <summary>
    /// Matches on GetIndex and GetGroupId, removes only the first hit, and then removes target's
    /// key.
    /// </summary>
    public bool RemoveMatching(Triangle2 target)
    {
        Triangle2 found = items.FirstOrDefault(x => x.GetIndex().Equals(target.GetIndex()) && x.GetGroupId() == target.GetGroupId());
        if (found != null)
        {
            items.Remove(found);
            keys.Remove(target.GetKey());
            RebuildBuffers();
            return true;
        }
        return false;
    }
    /// <summary>
    /// Output order follows ids, and ids that do not resolve are skipped.
    /// </summary>
    public List<Triangle2> ResolveItems(List<uint> ids, List<Triangle2> source)
    {
        List<Triangle2> result = new List<Triangle2>();
        foreach (uint id in ids)
        {
            Triangle2 item = ResolveItem(id, source);
            if (item == null)
                continue;
            result.Add(item);
        }
        return result;
    }
    public List<Triangle2> ResolveTriangles(List<uint> ids, List<Triangle2> source) => ResolveItems(ids, source);
    /// <summary>
    /// Subtracting GetFlags gives the position. Example: flags 1000 and id 1003 give index 3. If id
    /// is smaller, the uint wraps and the cast to int gives a negative value (999 gives -1), so
    /// null is returned. The range is checked against items, and source is used only when it has
    /// that index.
    /// </summary>
    public Triangle2 ResolveItem(uint id, List<Triangle2> source)
    {
        int index = (int)(id - ((IPickable)this).GetFlags());
        if (index < 0 || index >= items.Count)
            return null;
        if (source != null && index < source.Count)
            return source[index];
        return items[index];
    }
    public bool HasItemWithId(Guid id)
    {
        return items.Count(x => x.GetGroupId() != id) > 0;
    }
    /// <summary>
    /// Each triangle is pushed along its normal by normalOffset, so normal (0,0,1) with offset 0.01
    /// lifts all three vertices by 0.01 in Z. All three get the same face normal. Capacity must
    /// already cover items, since only EnsureCapacity grows the arrays.
    /// </summary>
    private void RebuildBuffers()
    {
        Vector32 offset = Vector32.Zero;
        int index = 0;
        while (index < items.Count)
        {
            offset = items[index].GetNormal() * normalOffset;
            vertices[index * 3] = items[index].VertexA + offset;
            vertices[index * 3 + 1] = items[index].VertexB + offset;
            vertices[index * 3 + 2] = items[index].VertexC + offset;
            normals[index * 3] = items[index].GetNormal();
            normals[index * 3 + 1] = items[index].GetNormal();
            normals[index * 3 + 2] = items[index].GetNormal();
            index++;
        }
        ItemCount = 3 * items.Count;
        RequestUpdate();
    }
    /// <summary>
    /// Grows only when 3·count more slots would not fit, and then adds 9000 extra. Example: 300
    /// slots in use, array length 300, adding one triangle needs 303 slots, so the new length is
    /// 9303. Old contents are copied and ItemCount is kept.
    /// </summary>
    private void EnsureCapacity(int count)
    {
        int required = count * 3 + ItemCount;
        if (required <= vertices.Length)
            return;
        required += 9000;
        CurrentVersion = required;
        int savedCount = ItemCount;
        Vector32[] newVertices = new Vector32[CurrentVersion];
        Vector32[] newNormals = new Vector32[CurrentVersion];
        Array.Copy(vertices, newVertices, vertices.Length);
        Array.Copy(normals, newNormals, normals.Length);
        normals = newNormals;
        vertices = newVertices;
        ItemCount = savedCount;
        DebugDraw.LogDebugOutput("Updating Line Buffer");
        RequestUpdate();
    }
    public override void ResetState()
    {
        // Creates the vertex array and two buffers: attribute 0 reads positions from BoundsHandle,
        // and attribute 1 reads normalized normals from RotationHandle. Each pointer is set right
        // after its buffer is bound.
        AppBootstrap.GetDeviceService().GlGenVertexArrays(1, out LayoutHandle);
        AppBootstrap.GetDeviceService().GlBindVertexArray(LayoutHandle);
        BoundsHandle = AppBootstrap.GetDeviceService().GlGenBuffer();
        RotationHandle = AppBootstrap.GetDeviceService().GlGenBuffer();
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, BoundsHandle);
        // Buffers are sized to the whole array, not to ItemCount, so unused slots are uploaded
        // too. Clear fills them with Zero.
        AppBootstrap.GetDeviceService().GlBufferData<Vector32>(BufferTarget.ArrayBuffer, new IntPtr(vertices.Length * Vector32.SizeInBytes), vertices, BufferUsageHint.StreamDraw);
        AppBootstrap.GetDeviceService().GlVertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, Vector32.SizeInBytes, 0);
        AppBootstrap.GetDeviceService().GlEnableVertexAttribArray(0);
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, RotationHandle);
        AppBootstrap.GetDeviceService().GlBufferData<Vector32>(BufferTarget.ArrayBuffer, new IntPtr(normals.Length * Vector32.SizeInBytes), normals, BufferUsageHint.StreamDraw);
        AppBootstrap.GetDeviceService().GlVertexAttribPointer(1, 3, VertexAttribPointerType.Float, true, Vector32.SizeInBytes, 0);
        AppBootstrap.GetDeviceService().GlEnableVertexAttribArray(1);
        AppBootstrap.GetDeviceService().GlBindVertexArray(0);
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, 0);
    }
    /// <summary>
    /// Re-uploads both whole arrays with GlBufferData, which reallocates storage, so arrays grown
    /// by EnsureCapacity still fit.
    /// </summary>
    protected override void UpdateBuffers()
    {
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, BoundsHandle);
        AppBootstrap.GetDeviceService().GlBufferData<Vector32>(BufferTarget.ArrayBuffer, new IntPtr(vertices.Length * Vector32.SizeInBytes), vertices, BufferUsageHint.StreamDraw);
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, RotationHandle);
        AppBootstrap.GetDeviceService().GlBufferData<Vector32>(BufferTarget.ArrayBuffer, new IntPtr(normals.Length * Vector32.SizeInBytes), normals, BufferUsageHint.StreamDraw);
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, 0);
    }
    /// <summary>
    /// Nothing is drawn when TryUpdate fails. With capture, the current snapshot is bound around
    /// the draw.
    /// </summary>
    public void Draw(Matrix42 matrix, ColorValue color, bool capture)
    {
        if (!TryUpdate())
            return;
        if (capture)
            if (ImageEditorPage.CurrentSnapshot != null)
                ImageEditorPage.CurrentSnapshot.Bind(true);
        OptionsPage options = ServiceLocator.GetSlicerManager();
        options.ApplyOptions(matrix, color, false, alternateShading, capture);
        AppBootstrap.GetDeviceService().GlBindVertexArray(LayoutHandle);
        AppBootstrap.GetDeviceService().GlDrawArrays(PrimitiveType.Triangles, 0, ItemCount);
        // The wireframe pass draws the same vertices again as black lines. The polygon offset of
        // -1 pulls the lines toward the viewer so they do not fight the filled faces. Fill mode
        // and the offset are restored afterwards so later draws are not affected.
        if (PrintSession.SliceMode == RenderPass.Wireframe)
        {
            if (!AppBootstrap.IsCrossPlatform)
            {
                ServiceLocator.GetSlicerManager().ApplyOptions(matrix, new ColorValue(0f, 0f, 0f, 1f), false, false, false);
                AppBootstrap.GetDeviceService().GlEnable(EnableCap.PolygonOffsetLine);
                AppBootstrap.GetDeviceService().GlPolygonOffset(0f, -1f);
                AppBootstrap.GetDeviceService().GlPolygonMode(MaterialFace.FrontAndBack, PolygonMode.Line);
                AppBootstrap.GetDeviceService().GlDrawArrays(PrimitiveType.Triangles, 0, ItemCount);
                AppBootstrap.GetDeviceService().GlPolygonMode(MaterialFace.FrontAndBack, PolygonMode.Fill);
                AppBootstrap.GetDeviceService().GlDisable(EnableCap.PolygonOffsetLine);
            }
        }
        ServiceLocator.GetSlicerManager().ResetProgram();
        if (capture)
            if (ImageEditorPage.CurrentSnapshot != null)
                ImageEditorPage.CurrentSnapshot.Unbind();
    }
    /// <summary>
    /// After the preview manager's UpdateSelection for face overlay, draws the same vertex range,
    /// then unbinds the vertex array and resets that manager's program.
    /// </summary>
    public override void Reset()
    {
        PickSupportTool picker = ServiceLocator.GetPreviewManager();
        picker.UpdateSelection(Mode, OverlayMode.Faces, this);
        AppBootstrap.GetDeviceService().GlBindVertexArray(LayoutHandle);
        AppBootstrap.GetDeviceService().GlDrawArrays(PrimitiveType.Triangles, 0, ItemCount);
        AppBootstrap.GetDeviceService().GlBindVertexArray(0);
        ServiceLocator.GetPreviewManager().ResetProgram();
    }
}
internal sealed class CountLimit
{
    /// <summary>
    /// The only constructor overwrites this initial 5 with its argument.
    /// </summary>
    private int limit = 5;
    public CountLimit(int value)
    {
        limit = value;
    }
}
