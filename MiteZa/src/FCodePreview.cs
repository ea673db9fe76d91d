/*
 * Holds several rendering helpers: a buffer that groups consecutive literal bytes and matches into
 * entries, a G-code layer preview that flattens per-height line segments into one line mesh, a box
 * gizmo with seven draggable handle points, and three small icon scenes drawn in unit coordinates.
 * LzEncodeBuffer is used by calling Prepare or Reset, then AddLiteral and AddMatch in increasing
 * position order, then FirstEntry followed by NextEntry while reading literal bytes through
 * GetOutBuffer. LayerPreviewObject builds its mesh lazily on the first draw from its segment
 * dictionary, and GizmoHandle keeps the handle order of BuildHandlePoints matched to the ids
 * MoveHandle accepts.
 */
#nullable disable warnings
using System.Collections.Generic;
using System.Linq;

using MiteZa.objects;

using SkiaSharp;

/// <summary>
/// Records a sequence of positions as entries in list: a positive setCount is a run of that many
/// literal bytes stored from settings[start], and a negative setCount is a match spanning that many
/// positions with one setting byte at settings[start]. Slot 0 is a sentinel whose setCount is
/// zeroed on every reset, so the first add can never merge into it.
/// </summary>
sealed class LzEncodeBuffer : EdgeCursor
{
    /// <summary>
    /// Index of the last written entry; because entries start at slot 1, it also equals the number
    /// of entries.
    /// </summary>
    int indexCommand = default;
    /// <summary>
    /// Next free byte in settings; each literal takes one byte, and each new match entry takes one.
    /// </summary>
    int indexSettings = default;
    /// <summary>
    /// Read cursor for FirstEntry and NextEntry, one past the entry last returned.
    /// </summary>
    int indexRead = default;
    int windowSize = default;

    byte[] settings = new byte[1000];
    /// <summary>
    /// Last position covered by the previous add; the next add merges only if its count is exactly
    /// this plus one. The start value int.MaxValue - 15 keeps the first add from looking contiguous
    /// and leaves room for the +1 without overflow.
    /// </summary>
    int totalCount;
    MatchEntry[] list = new MatchEntry[1000];

    public LzEncodeBuffer()
    {
        totalCount = int.MaxValue - 15;
    }

    public MatchEntry NextEntry()
    {
        indexRead++;
        return list[indexRead - 1];
    }
    public void Prepare(int start, int end)
    {
        // Growing reallocates without copying, so earlier content is dropped; the +3 leaves room
        // for the sentinel slot, since each add uses at most one entry and one settings byte.
        int legth = end - start + 3;
        if(legth > list.Length)
        {
            list = new MatchEntry[legth];
            settings = new byte[legth];
        }
        totalCount = int.MaxValue - 15;
        indexSettings = 0;
        indexCommand = 0;
        list[indexCommand].setCount = 0;
    }
    public void AddLiteral(int count, int key)
    {
        settings[indexSettings] = (byte)key;
        // A literal extends the current entry only when it directly follows the last covered
        // position and that entry is a literal run; e.g. AddLiteral(5,a) then AddLiteral(6,b)
        // gives one entry with startCount 5 and setCount 2, while a following AddLiteral(8,c)
        // opens a new entry.
        if (count == totalCount + 1 && list[indexCommand].setCount > 0)
        {
            list[indexCommand].setCount++;
        }
        else
        {
            indexCommand++;
            list[indexCommand].start = indexSettings;
            list[indexCommand].startCount = count;
            list[indexCommand].setCount = 1;
        }

        totalCount = count;
        indexSettings++;
    }

    public void AddMatch(int count, int segments, int setting)
    {
        // A match merges only when it is contiguous, the current entry is also a match, and it
        // carries the same setting value that the entry stored at its start index.
        if (count == totalCount + 1 && list[indexCommand].setCount < 0 && (byte)setting == settings[list[indexCommand].start])
        {
            // Matches accumulate as a negative length: AddMatch(10,3,7) sets setCount to -3 and
            // totalCount to 12, then AddMatch(13,2,7) merges into setCount -5 and totalCount 14.
            list[indexCommand].setCount -= segments;
        }
        else
        {
            settings[indexSettings] = (byte)setting;
            indexCommand++;
            list[indexCommand].start = indexSettings;
            list[indexCommand].startCount = count;
            list[indexCommand].setCount = -segments;
            indexSettings++;
        }

        // Moves the contiguity mark to the last position this match covers, count + segments - 1.
        totalCount = count + segments - 1;
    }

    public void SetWindowSize(int windowSize)
    {
        this.windowSize = windowSize;
    }

    /// <summary>
    /// Same reset as Prepare but without resizing; the arrays keep their length and old bytes
    /// remain until overwritten.
    /// </summary>
    public void Reset()
    {
        totalCount = int.MaxValue - 15;
        indexSettings = 0;
        indexCommand = 0;
        list[indexCommand].setCount = 0;
    }
    public int GetWindowSize()
    {
        return this.windowSize;
    }
    public int GetEntryCount()
    {
        return this.indexCommand;
    }

    /// <summary>
    /// Reading starts at slot 1, skipping the sentinel; NextEntry returns list[indexRead] and then
    /// advances, so callers stop after GetEntryCount entries.
    /// </summary>
    public MatchEntry FirstEntry()
    {
        indexRead = 1;
        return NextEntry();
    }
    /// <summary>
    /// Forwarders that expose the same operations under alternate names; FinalizeRow only stores
    /// the row number as windowSize.
    /// </summary>
    public void FinalizeRow(int row) => SetWindowSize(row);
    public void Reset(int start, int end) => Prepare(start, end);
    public void ResetSpans() => Reset();
    public int GetSpanCount() => GetEntryCount();
    public int GetRunCount() => GetEntryCount();
    public MatchEntry GetCurrent() => FirstEntry();
    public MatchEntry MoveNext() => NextEntry();
    public int GetRow() => GetWindowSize();
    public byte[] GetData() => GetOutBuffer();
    public void AddCell(int x, int alpha) => AddLiteral(x, alpha);
    public void AddSpan(int x, int length, int alpha) => AddMatch(x, length, alpha);
    public byte[] GetOutBuffer()
    {
        return settings;
    }
}
/// <summary>
/// G-code preview object whose layer segments, keyed by height, are kept in _pointLists and turned
/// into a single line mesh built lazily when drawn.
/// </summary>
[FileType(MiteZa.io.FTypes.FGcodeFileDisplay)]
sealed class LayerPreviewObject : StlModel, IPersistable
{
    Dictionary<float, List<DimensionLine>> _pointLists;
    float leftOverRadians;
    VertexBufferMesh LinePreview = new VertexBufferMesh(StringPool.GetString(313658402));

    #region Constructors
    /// <summary>
    /// The parameterless constructor leaves the segment dictionary unset; only the address
    /// constructor creates an empty one.
    /// </summary>
    public LayerPreviewObject() : base(ResourceStrings.LocalizedString047()) { }
    public LayerPreviewObject(string address) : base(address)
    {
        SetLayerSegments(new Dictionary<float, List<DimensionLine>>());
        SetShowObjectNames(PrintSession.GetAppSettings().DisplayObjectNames);
        SetMode(ObjectKind.Gcode);
    }

    #endregion
    #region Properties
    public Dictionary<float, List<DimensionLine>> GetLayerSegments()
    {
        return _pointLists;
    }
    public void SetLayerSegments(Dictionary<float, List<DimensionLine>> value)
    {
        _pointLists = value;
    }

    public new short PropertyCount => 0;

    #endregion

    #region Methods

    /// <summary>
    /// Writes base data unless the registry says to skip it, then a depth marker for PropertyCount
    /// 0; ReadProperties follows the same order.
    /// </summary>
    public new void WriteProperties(DataWriter writer)
    {
        if (!TypeRegistry.SkipBaseData)
            base.WriteProperties(writer);
        TypeRegistry.ApplyDepth(writer, PropertyCount);
    }
    public new void ReadProperties(ISettingsReader reader)
    {
        if (!TypeRegistry.SkipBaseData)
            base.ReadProperties(reader);
        TypeRegistry.LoadDepth(reader);
    }

    public override void UpdateBounds()
    {
    }
    public void RebuildGeometry()
    {
        // Each segment becomes two vertices, so both arrays hold twice the total segment count
        // across all heights.
        int pointCount = GetLayerSegments().Sum(list => list.Value.Count);
        Vector32[] points = new Vector32[pointCount * 2];
        Vector32[] segments = new Vector32[pointCount * 2];

        // Shifts every line down by half of LayerThickness/1000; e.g. a thickness of 200 gives a
        // threshold of 0.2 and a Z offset of -0.1.
        float distanceTheshold = PrintSession.GetCurrentPrintProfile().LayerThickness / 1000f;
        Vector32 distVector = new Vector32(0, 0, -distanceTheshold / 2);

        int i = 0;
        foreach (var list in GetLayerSegments().Values)
        {
            foreach (var segment in list)
            {
                // Both ends of a segment get the same color, converted through ToHsv.
                segments[i * 2] = SkiaHelpers.ToHsv(segment.Color);
                segments[i * 2 + 1] = SkiaHelpers.ToHsv(segment.Color);

                points[i * 2] = segment.Start + distVector;
                points[i * 2 + 1] = segment.End + distVector;

                i++;
            }
        }
        LinePreview.SetVertices(points, segments);
    }
    public override void RelayoutChildren()
    {
        if (!IsVisible) return;

        // While slicing is active it draws the existing mesh under ShowAtHeight and resets the
        // program without rebuilding; otherwise it builds the mesh only when no layout exists yet
        // and draws it as an overlay.
        if (PrintSession.IsSliceActive)
        {
            ServiceLocator.GetToolManager().ShowAtHeight(Matrix42.Identity, leftOverRadians);
            LinePreview.Draw();
            ServiceLocator.GetToolManager().ResetProgram();
            return;
        }
        
        if(!LinePreview.HasLayout())
        {
            RebuildGeometry();
        }

        LinePreview.DrawOverlay(Matrix42.Identity);
    }
   
    public override void RemoveUnused()
    {
        base.RemoveUnused();
        // LinePreview is applied after the base cleanup has run.
        if(LinePreview != null)
        LinePreview.Apply();

    }
    #endregion
}

/// <summary>
/// Box-shaped implicit surface whose seven handle points let the box be dragged; Evaluate returns
/// the box's signed distance.
/// </summary>
sealed class GizmoHandle : ImplicitSurface, IGizmoHandle
{
    BoundingBox3 box;

    public GizmoHandle(BoundingBox3 box)
    {
        this.box = box.Clone();
    }
    public override Vector32 GetMin() => box.GetMax() + 2f * ThresholdValue * box.Size();
    public override Vector32 GetMax() => box.GetMin() - 2f * ThresholdValue * box.Size();

    public List<Vector32> BuildHandlePoints()
    {
        // Order matters: index 0 is the center, 1 and 2 the +X and -X face centers, 3 and 4 the Y
        // faces, and 5 and 6 the Z faces, matching the ids MoveHandle accepts.
        List<Vector32> vertices = new List<Vector32>();

        var center = box.Center();
        vertices.Add(new Vector32(center.VectorX, center.VectorY, center.Z));
        vertices.Add(new Vector32(box.GetMax().VectorX, center.VectorY, center.Z));
        vertices.Add(new Vector32(box.GetMin().VectorX, center.VectorY, center.Z));
        vertices.Add(new Vector32(center.VectorX, box.GetMax().VectorY, center.Z));
        vertices.Add(new Vector32(center.VectorX, box.GetMin().VectorY, center.Z));
        vertices.Add(new Vector32(center.VectorX, center.VectorY, box.GetMax().Z));
        vertices.Add(new Vector32(center.VectorX, center.VectorY, box.GetMin().Z));

        return vertices;
    }

    public override float Evaluate(ref Vector32 vertex)
    {
        return box.SignedDistance(ref vertex);
    }

    public void MoveHandle(Vector32 point, int vertexId)
    {
        // Id 0 translates the whole box so its center lands on point; e.g. a center at (1,1,1) and
        // a point at (3,1,1) shift the box by (2,0,0).
        if (vertexId == 0)
        {
            Vector32 offset = point - box.Center();
            box.Translate(offset);
            return;
        }

        // Ids 1 to 6 each move one face along its own axis only, keeping the other two coordinates
        // of that corner; ids outside 0 to 6 change nothing.
        if (vertexId == 1)
        {
            box.SetMax(new Vector32(point.VectorX, box.GetMax().VectorY, box.GetMax().Z));
            return;
        }

        if (vertexId == 2)
        {
            box.SetMin(new Vector32(point.VectorX, box.GetMin().VectorY, box.GetMin().Z));
            return;
        }

        if (vertexId == 3)
        {
            box.SetMax(new Vector32(box.GetMax().VectorX, point.VectorY, box.GetMax().Z));
            return;
        }

        if (vertexId == 4)
        {
            box.SetMin(new Vector32(box.GetMin().VectorX, point.VectorY, box.GetMin().Z));
            return;
        }
        if (vertexId == 5)
        {
            box.SetMax(new Vector32(box.GetMax().VectorX, box.GetMax().VectorY, point.Z));
            return;
        }
        if (vertexId == 6)
        {
            box.SetMin(new Vector32(box.GetMin().VectorX, box.GetMin().VectorY, point.Z));
            return;
        }
    }

    public void ApplyPoints(List<Vector32> points)
    {
    }

    public List<Vector32> GetPoints() => BuildHandlePoints();
    public void MovePoint(Vector32 point, int vertexId) => MoveHandle(point, vertexId);
}

/// <summary>
/// Draws an icon in unit coordinates: two vertical posts, three lines meeting at (0.5, 0.55), a top
/// line in the shadow color, a bottom band and a text label.
/// </summary>
sealed class RectanglesScene : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawLine(0.2f, 0.2f, 0.2f, 1, UiTheme.GetOutlineColor(), 2);
        DrawLine(0.8f, 0.2f, 0.8f, 1, UiTheme.GetOutlineColor(), 2);

        DrawLine(.5f, .55f, 0.8f, 0.9f, UiTheme.GetOutlineColor(), 2);
        DrawLine(.5f, .55f, 0.2f, 0.9f, UiTheme.GetOutlineColor(), 2);
        DrawLine(.5f, .55f, 0.5f, 0.2f, UiTheme.GetOutlineColor(), 2);


        DrawLine(0f, 0.95f, 1, 0.95f, UiTheme.GetShadowColor(), 3);

        DrawRectangle(0, 0, 1f, 0.2f, UiTheme.GetFillColor(), false, 1);

        DrawTextAt(ForegroundColor(), StringPool.GetString(313722397), 0.1f, 0.25f, 1, false);
    }

}
sealed class PolylineScene : GlyphRenderer
{
    protected override void Initialize()
    {
        // Labels the icon with PrimaryKey at the origin, then adds a thin rectangle and a triangle
        // in the shadow color.
        DrawTextAt(ForegroundColor(), PrimaryKey, 0, 0, 1, false);
        DrawRectangle(0.1f, 0.8f, 0.8f, 0.1f, ForegroundColor(), false, 1);
        DrawPolygon(new SKPoint[]
                {
                new SKPoint(0.45f,0.45f), new SKPoint(0.95f,0.45f), new SKPoint(0.7f,0.8f)
                }, UiTheme.GetShadowColor(), false, StringPool.GetString(313769862), 1);
    }
}
sealed class CheckerboardScene2 : GlyphRenderer
{
    protected override void Initialize()
    {
        // Fills a 4 by 4 grid of 0.25-sized cells: cells with y greater than x use the foreground
        // color, the diagonal is gray and the rest use the background color; e.g. y=2, x=1 is
        // foreground.
        for (int y = 0; y < 4; y++)
        {
            for (int x = 0; x < 4; x++)
            {
                var color = BackgroundColor();
                if (y > x) color = ForegroundColor();
                if (y == x) color = SKColors.Gray;
                DrawRectangle(y * 0.25f, x * 0.25f, 0.25f, 0.25f, color, false, 1);
            }
        }

        // Second pass over the same 16 cells, in gray with the flag set.
        for (int y = 0; y < 4; y++)
        {
            for (int x = 0; x < 4; x++)
            {
                DrawRectangle(y * 0.25f, x * 0.25f, 0.25f, 0.25f, SKColors.Gray, true, 1);
            }
        }



        SKPoint[] points = new SKPoint[]
            {
                new SKPoint(0.4f, 0.4f), new SKPoint(0.9f, 0.6f), new SKPoint(0.6f, 0.9f)
            };

        DrawLine(0.7f, 0.7f, 1, 1, ForegroundColor(), 3);

        DrawPolygon(points, BackgroundColor(), true, StringPool.GetString(313722127), 1);

        // A shorter background-colored line drawn after the first line, from the same start point.
        DrawLine(0.7f, 0.7f, 0.95f, 0.95f, BackgroundColor(), 2);
    }
}
