/*
 * Holds a triangle mesh and a separate affine transform, and uses them for rendering, picking,
 * mesh diagnostics, support estimates and topology edits. Vertices and triangles stay in local
 * coordinates. The transform maps them to world space in row-vector form (x*Row0 + y*Row1 + z*Row2
 * + Row3), normalTransform holds its inverse for normals and world-to-local mapping, and during
 * interaction new deltas collect in pendingTransform instead. Vertex adjacency and vertex normals
 * are cached lazily by BuildAdjacency and must be cleared or rebuilt after topology edits.
 * Geometry goes to OpenGL as flat per-corner buffers that are rebuilt only when Invalidate sets
 * needsUpload. A static lock with the updating flag lets replacement positions be staged in
 * pendingVertices while readers keep running.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using MiteZa.objects;
using SkiaSharp;

/// <summary>
/// Triangle adjacency follows one rule throughout: Neighbors[k] is the face across the edge from
/// Vertices[k] to Vertices[(k+1)%3], and -1 marks an open edge. HasClosedEdges, ConnectNeighbors,
/// GetOuterLoop and Refold all depend on this pairing of neighbor slot and edge, so any code that
/// permutes vertex slots must permute neighbor slots to match.
/// </summary>
[FileType(MiteZa.io.FTypes.FGeometry)]
public class FoldableMesh : IPersistable, IResettable, IPickable
{
    /// <summary>
    /// First global pick index owned by this mesh. Face i maps to global index flags+i, so a mesh
    /// with flags 1000 and 50 faces owns 1000 to 1049, and ToGlobalIndex, ToLocalIndex and HasFlag
    /// all test against that range.
    /// </summary>
    private uint flags;
    /// <summary>
    /// Compared against DragLimits.Selected in HasFlag, which reports a hit only when the two are
    /// equal.
    /// </summary>
    private uint mask;
    private Guid id;
    private Guid parentId;
    private SKColor color;
    /// <summary>
    /// Positions in local coordinates. Triangles refer to them by index, so reordering or shrinking
    /// this array requires remapping every triangle, as RemoveVertices does.
    /// </summary>
    public Vector32[] vertices;
    public Triangle[] triangles;
    /// <summary>
    /// Each entry's X and Y are read as vertex indices when DrawCreases builds the crease line
    /// mesh, and clones receive a copied array rather than the shared one.
    /// </summary>
    private Quad2[] creases;
    public bool creasesHidden;
    /// <summary>
    /// Cached results of ComputeMeshArea and ComputeVolume. They are valid while areaDirty or
    /// volumeDirty is false, and ApplyTransformState rescales them in place instead of marking them
    /// dirty when the scale factors allow it.
    /// </summary>
    private float surfaceArea;
    private float volume;
    private BoundingBox3 bounds;
    public GumballFlags gumballFlags;
    protected int drawCount;
    /// <summary>
    /// Staged positions laid out per triangle corner (face*3+corner), the same layout as the flat
    /// GPU position buffer, not one entry per vertex index. GetFaceVertex and UploadFlatBuffers
    /// index it that way.
    /// </summary>
    private Vector32[] pendingVertices;
    private bool selected;
    public bool volumeDirty;
    public bool areaDirty;
    /// <summary>
    /// Cached result of ComputeSurfaceArea, valid while supportDirty is false. SetSurfaceAreaCache
    /// stores a value directly and marks it valid.
    /// </summary>
    private float supportVolume;
    private bool locked;
    /// <summary>
    /// Lazy adjacency caches, not serialized. Null means not built, and EnsureAdjacency rebuilds
    /// all three together if any one is null, so clearing one is enough to force a rebuild on next
    /// use.
    /// </summary>
    [NonSerialized]
    private Vector32[] vertexNormals;
    [NonSerialized]
    private List<int>[] vertexNeighbors;
    [NonSerialized]
    private List<int>[] vertexTriangles;
    /// <summary>
    /// Set through SetUpdating under syncRoot. While it is true, GetVertices and GetTriangles
    /// block, and bounds, face-vertex and upload code read pendingVertices or the raw fields
    /// instead.
    /// </summary>
    private bool updating;
    /// <summary>
    /// Diagnostic results filled from outside this type. HasAnyCreases, BuildReport and DrawEdges
    /// only read them and treat null the same as empty.
    /// </summary>
    [NonSerialized]
    public HashSet<IndexPair> openEdges;
    [NonSerialized]
    public HashSet<IndexPair> nonManifoldEdges;
    [NonSerialized]
    public List<List<IndexPair>> boundaryLoops;
    [NonSerialized]
    public List<List<IndexPair>> holeLoops;
    [NonSerialized]
    public List<GridCell2> intersectingPairs;
    [NonSerialized]
    public List<DimensionLine> dimensionLines;
    [NonSerialized]
    public List<int> invertedFaces;
    [NonSerialized]
    public List<int[]> degenerateFaces;
    [NonSerialized]
    public HashSet<int> highlightedFaces;
    [NonSerialized]
    public int? pickedFace;
    /// <summary>
    /// Line geometry for the creases, built on first use in DrawCreases. CloneCore sets it to null
    /// so a clone never shares it with the original.
    /// </summary>
    [NonSerialized]
    private LineMesh creaseMesh;
    /// <summary>
    /// Passed to the renderer and compared with 1 in ShouldRender; the geometry itself is never
    /// multiplied by it.
    /// </summary>
    private float scale = 1f;
    /// <summary>
    /// Local-to-world matrix. Every change goes through ApplyTransformState or ResetTransforms so
    /// that normalTransform can be kept as its inverse.
    /// </summary>
    protected Matrix42 transform = Matrix42.Identity;
    /// <summary>
    /// Number of values WriteProperties writes after the depth marker: id, parent id, color, scale,
    /// vertices, triangles, creases, crease visibility, area, volume, transform, bounds and gumball
    /// flags, which makes 13.
    /// </summary>
    private short propertyCount = 13;
    /// <summary>
    /// Delta collected while interacting, and its inverse. ApplyTransformState recomputes the
    /// inverse on every change, which lets Draw apply the delta for one frame and then undo it
    /// exactly.
    /// </summary>
    public Matrix42 pendingTransform = Matrix42.Identity;
    public Matrix42 pendingInverse = Matrix42.Identity;
    /// <summary>
    /// Inverse of transform, used to carry normals to world space and world points back to local
    /// space.
    /// </summary>
    protected Matrix42 normalTransform = Matrix42.Identity;
    /// <summary>
    /// OpenGL object names, with -1 meaning none exists. elementBufferId holds the vertex array
    /// object, which is created by GlGenVertexArrays and deleted by GlDeleteVertexArray.
    /// </summary>
    protected int vertexBufferId = -1;
    protected int normalBufferId = -1;
    protected int indexBufferId = -1;
    protected int elementBufferId = -1;
    /// <summary>
    /// needsUpload makes RenderBuffers rebuild the GPU buffers. The other three flags record which
    /// derived data a transform change has made stale: supportDirty for ComputeSurfaceArea,
    /// translationDirty for XY placement, and anyDirty for any of them.
    /// </summary>
    public bool needsUpload = true;
    public bool supportDirty = true;
    public bool translationDirty = true;
    public bool anyDirty = true;

    /// <summary>
    /// Returns a reference to the field, so callers change the flags in place and not on a copy.
    /// </summary>
    public ref GumballFlags Gumball => ref gumballFlags;

    /// <summary>
    /// Static, so one lock is shared by every instance. SetUpdating on any mesh serializes with the
    /// locked readers of all meshes.
    /// </summary>
    private static object syncRoot = new object();

    /// <summary>
    /// Sets only an empty bounds box. Ids, color, geometry and creases stay unset until
    /// ReadProperties or the setters fill them.
    /// </summary>
    public FoldableMesh()
    {
        SetBounds(new BoundingBox3());
    }

    /// <summary>
    /// Builds an empty mesh with fresh ids and an empty crease array, and marks volume, area and
    /// support as dirty so the first query computes them. Vertices and triangles still have to be
    /// set before any geometry method is used.
    /// </summary>
    public FoldableMesh(SKColor color)
    {
        SetId(Guid.NewGuid());
        SetParentId(Guid.NewGuid());
        SetCreases(new Quad2[0]);
        volumeDirty = true;
        areaDirty = true;
        supportDirty = true;
        SetBounds(new BoundingBox3());
        gumballFlags = new GumballFlags(true, true, false, false);
        // Goes through SetColorClamped, so a near-black color is lightened before it is stored.
        SetColorClamped(color);
    }

    #region Methods
    /// <summary>
    /// Returns the triangle count. HasFlag uses it as the width of this mesh's global pick range.
    /// </summary>
    public virtual int GetId()
    {
        return triangles.Length;
    }

    /// <summary>
    /// Tests whether a global pick index falls in [flags, flags+triangle count) and the mask equals
    /// DragLimits.Selected. For example, with flags 1000 and 50 faces, 1049 passes the range test
    /// and 1050 fails it.
    /// </summary>
    public bool HasFlag(uint value)
    {
        if (value >= GetFlags())
        {
            if (value < GetFlags() + GetId())
            {
                return GetMask() == DragLimits.Selected;
            }
        }
        return false;
    }

    /// <summary>
    /// Converts a global pick index to a face index, or returns -1 outside this mesh's range. With
    /// flags 1000, 1010 gives face 10 and 999 gives -1.
    /// </summary>
    public int ToLocalIndex(uint value)
    {
        if (value >= GetFlags())
        {
            if (value < GetFlags() + CountTriangles())
            {
                return (int)(value - GetFlags());
            }
        }
        return -1;
    }

    /// <summary>
    /// Inverse of ToLocalIndex, with no range check: face 10 with flags 1000 gives 1010.
    /// </summary>
    public uint ToGlobalIndex(int index) => (uint)(index + GetFlags());

    public uint GetFlags()
    {
        return flags;
    }

    public void SetFlags(uint value) { flags = value; }

    public uint GetMask()
    {
        return mask;
    }

    public void SetMask(uint value) { mask = value; }

    public Guid GetId3()
    {
        return id;
    }

    public void SetId(Guid value) { id = value; }

    public Guid GetParentId()
    {
        return parentId;
    }

    public void SetParentId(Guid value) { parentId = value; }

    public SKColor GetColor()
    {
        return color;
    }

    public void SetColor(SKColor value) { color = value; }

    public float GetScale()
    {
        return scale;
    }

    public void SetScale(float value) { scale = value; }

    /// <summary>
    /// Polls every 100 ms until updating is cleared. A caller on the same thread that called
    /// BeginVertexUpdate must call SetUpdating(false) first or it never returns, which is why the
    /// bounds, face-vertex and upload code read the field directly while an update is running.
    /// </summary>
    public Vector32[] GetVertices()
    {
        while (IsUpdating())
        {
            Thread.Sleep(100);
        }
        return vertices;
    }

    public void SetVertices(Vector32[] value) { vertices = value; }

    public Triangle[] GetTriangles()
    {
        while (IsUpdating())
        {
            Thread.Sleep(100);
        }
        return triangles;
    }

    public void SetTriangles(Triangle[] value) { triangles = value; }

    public Quad2[] GetCreases()
    {
        return creases;
    }

    public void SetCreases(Quad2[] value) { creases = value; }

    public float GetSurfaceArea()
    {
        return surfaceArea;
    }

    public void SetSurfaceArea(float value) { surfaceArea = value; }

    public float GetVolume()
    {
        return volume;
    }

    public void SetVolume(float value) { volume = value; }

    public BoundingBox3 GetBounds()
    {
        return bounds;
    }

    public void SetBounds(BoundingBox3 value) { bounds = value; }

    public short PropertyCount
    {
        get { return propertyCount; }
    }

    public void SetPropertyCount(short value) { propertyCount = value; }

    /// <summary>
    /// Writes the values in a fixed order that ReadProperties reads back one by one, so adding,
    /// removing or reordering a value means changing both methods and PropertyCount together.
    /// </summary>
    public void WriteProperties(DataWriter writer)
    {
        TypeRegistry.ApplyDepth(writer, PropertyCount);
        writer.Write(GetId3());
        writer.Write(GetParentId());
        writer.Write(GetColor());
        writer.Write(GetScale());
        writer.Write(GetVertices());
        writer.Write(GetTriangles());
        writer.Write(GetCreases());
        writer.Write(creasesHidden);
        writer.Write(GetSurfaceArea());
        writer.Write(GetVolume());
        writer.Write(transform);
        writer.Write(GetBounds());
        writer.Write<GumballFlags>(gumballFlags);
    }

    /// <summary>
    /// Mirrors WriteProperties step for step. Adjacency caches, diagnostics and GPU buffer ids are
    /// not restored, so they are rebuilt lazily after loading.
    /// </summary>
    public void ReadProperties(ISettingsReader reader)
    {
        TypeRegistry.LoadDepth(reader);
        SetId(reader.GetGuid());
        SetParentId(reader.GetGuid());
        SetColor(reader.GetSkColor());
        SetScale(reader.GetFloat());
        SetVertices(reader.GetPointArray());
        SetTriangles(reader.GetItemArray());
        SetCreases(reader.GetSegmentArray());
        creasesHidden = reader.GetBool();
        SetSurfaceArea(reader.GetFloat());
        SetVolume(reader.GetFloat());
        transform = reader.GetTransform();
        SetBounds(reader.GetVector());
        gumballFlags = reader.GetObject<GumballFlags>();
    }

    private Vector32[] GetPendingVertices() { return pendingVertices; }

    private void SetPendingVertices(Vector32[] value) { pendingVertices = value; }

    /// <summary>
    /// Stages per-corner positions and then raises updating. The array is assigned first so that a
    /// reader that sees updating as true under the lock finds it already set. SetUpdating(false)
    /// ends the update and drops the staged array.
    /// </summary>
    public void BeginVertexUpdate(Vector32[] pending)
    {
        SetPendingVertices(pending);
        SetUpdating(true);
    }

    public bool IsSelected()
    {
        return selected;
    }

    public void SetSelected(bool value) { selected = value; }

    /// <summary>
    /// While selected, the application's selection color replaces the mesh color.
    /// </summary>
    protected SKColor GetDisplayColor()
    {
        if (IsSelected())
        {
            return PrintSession.GetAppSettings().SelectionColor;
        }
        return GetColor();
    }

    public bool IsLocked()
    {
        return locked;
    }

    public void SetLocked(bool value) { locked = value; }

    /// <summary>
    /// Rebuilds the adjacency caches when any of the three is missing. Methods that index
    /// vertexNeighbors or vertexTriangles directly without calling this, such as
    /// ComputeVertexNormal and IsConnected, rely on a caller having done so.
    /// </summary>
    public void EnsureAdjacency()
    {
        if (vertexNormals == null || vertexTriangles == null || vertexNeighbors == null)
        {
            BuildAdjacency();
        }
    }

    public List<int>[] GetVertexTriangles()
    {
        EnsureAdjacency();
        return vertexTriangles;
    }

    public List<int>[] GetVertexNeighbors()
    {
        EnsureAdjacency();
        return vertexNeighbors;
    }

    public bool IsUpdating()
    {
        return updating;
    }

    /// <summary>
    /// Takes syncRoot so the flag and pendingVertices change together with respect to the locked
    /// readers in ComputeTransformedBounds and GetFaceVertex. Clearing the flag also drops the
    /// staged positions.
    /// </summary>
    public void SetUpdating(bool value)
    {
        object sync = syncRoot;
        bool lockTaken = false;
        try
        {
            Monitor.Enter(sync, ref lockTaken);
            updating = value;
            if (!value)
            {
                SetPendingVertices(null);
            }
        }
        finally
        {
            if (lockTaken)
            {
                Monitor.Exit(sync);
            }
        }
    }

    /// <summary>
    /// Estimates 12 bytes per vertex (three floats) and 24 per triangle, so 100 vertices and 50
    /// triangles give 1200 + 1200 = 2400.
    /// </summary>
    public long GetMemoryUsage()
    {
        return 4 * 3 * GetVertices().Length + 24 * GetTriangles().Length;
    }

    public FoldableMesh Clone()
    {
        return CloneCore();
    }

    /// <summary>
    /// Starts from a shallow MemberwiseClone and then replaces every shared mutable part: creases,
    /// vertices, triangles and bounds get new storage, the adjacency caches are cleared, and the
    /// GPU ids are reset so the clone uploads its own buffers. The clone gets a new id but keeps
    /// the parent id.
    /// </summary>
    protected virtual FoldableMesh CloneCore()
    {
        FoldableMesh clone = (FoldableMesh)base.MemberwiseClone();
        clone.SetId(Guid.NewGuid());
        clone.SetParentId(this.GetParentId());
        clone.creaseMesh = null;
        if (GetCreases() != null)
        {
            clone.SetCreases(new Quad2[GetCreases().Length]);
            for (int i = 0; i < clone.GetCreases().Length; i++)
            {
                clone.GetCreases()[i] = GetCreases()[i];
            }
        }
        // Invalidate forces a fresh upload, and ResetFoldState forgets the buffer ids copied from
        // the original. Without this the clone would draw through, or later delete, the original's
        // OpenGL objects. creaseMesh is already null here, so ResetFoldState does not touch the
        // original's crease mesh.
        clone.Invalidate();
        clone.ResetFoldState();
        clone.SetColor(GetColor());
        // The color is set and then clamped, so a near-black source color comes out lightened on
        // the clone.
        clone.SetColorClamped(clone.GetColor());
        clone.vertexNeighbors = (clone.vertexTriangles = null);
        clone.vertexNormals = null;
        clone.SetVertices(new Vector32[GetVertices().Length]);
        for (int i = 0; i < GetVertices().Length; i++)
        {
            clone.GetVertices()[i] = new Vector32(this.GetVertices()[i]);
        }
        clone.SetTriangles(new Triangle[GetTriangles().Length]);
        // Gives each new triangle its own Vertices and Neighbors before the loop below copies the
        // index values into them.
        clone.ResetTriangleIndices();
        for (int i = 0; i < GetTriangles().Length; i++)
        {
            clone.GetTriangles()[i].Normal = new Vector32(this.GetTriangles()[i].Normal);
            for (int k = 0; k < 3; k++)
            {
                clone.GetTriangles()[i].Vertices[k] = this.GetTriangles()[i].Vertices[k];
                clone.GetTriangles()[i].Neighbors[k] = this.GetTriangles()[i].Neighbors[k];
            }
        }
        // Copies the bounds when present and otherwise computes them from the newly copied
        // vertices, so the clone always ends with a bounds box.
        if (GetBounds() != null)
        {
            clone.SetBounds(GetBounds().Clone());
        }
        else
        {
            clone.RecomputeBounds();
        }
        return clone;
    }

    /// <summary>
    /// Returns a detached copy of the triangles. Each copy gets new index triples and a new normal,
    /// which are then filled value by value from the source.
    /// </summary>
    public Triangle[] CopyTriangles()
    {
        Triangle[] array = new Triangle[GetTriangles().Length];
        for (int i = 0; i < GetTriangles().Length; i++)
        {
            array[i].Vertices = new IntTriple(0);
            array[i].Neighbors = new IntTriple(-1);
            array[i].Normal = new Vector32(this.GetTriangles()[i].Normal);
            for (int k = 0; k < 3; k++)
            {
                array[i].Vertices[k] = this.GetTriangles()[i].Vertices[k];
                array[i].Neighbors[k] = this.GetTriangles()[i].Neighbors[k];
            }
        }
        return array;
    }

    /// <summary>
    /// Sets every triangle's vertex indices to 0 and neighbor indices to -1, and does nothing when
    /// the array is null.
    /// </summary>
    public void ResetTriangleIndices()
    {
        if (triangles == null) return;
        for (int i = 0; i < triangles.Length; i++)
        {
            triangles[i].Vertices = new IntTriple(0);
            triangles[i].Neighbors = new IntTriple(-1);
        }
    }

    /// <summary>
    /// Lightens colors whose three channels are all below 10, shifting them by 40 through
    /// OffsetColor. (5, 5, 5) is shifted, while (10, 0, 0) is stored unchanged because its red
    /// channel fails the test.
    /// </summary>
    public void SetColorClamped(SKColor value)
    {
        if (value.Red < 10 && value.Green < 10 && value.Blue < 10)
        {
            value = SkiaHelpers.OffsetColor(value, 40);
        }
        SetColor(value);
    }

    public void ApplyScale(float value)
    {
        SetScale(value);
    }

    public void Select()
    {
        SetSelected(true);
    }

    public void Deselect()
    {
        SetSelected(false);
    }

    /// <summary>
    /// Reports true if any diagnostic collection (non-manifold edges, open edges, degenerate faces
    /// or inverted faces) holds at least one entry.
    /// </summary>
    public bool HasAnyCreases()
    {
        if (nonManifoldEdges != null && nonManifoldEdges.Count > 0)
        {
            return true;
        }
        if (openEdges != null && openEdges.Count > 0)
        {
            return true;
        }
        if (degenerateFaces != null && degenerateFaces.Count > 0)
        {
            return true;
        }
        if (invertedFaces != null && invertedFaces.Count > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Builds one line per non-empty diagnostic collection with its count, in a fixed order.
    /// Without the header the text is empty when there is nothing to report.
    /// </summary>
    public string BuildReport(bool includeHeader)
    {
        string text = ResourceStrings.ResourceString313704341() + Environment.NewLine;
        if (!includeHeader)
        {
            text = string.Empty;
        }
        if (nonManifoldEdges != null && nonManifoldEdges.Count > 0)
        {
            text = text + StringPool.GetString(313769017) + ResourceStrings.ResourceText199() + StringPool.GetString(313760777) + nonManifoldEdges.Count + Environment.NewLine;
        }
        if (openEdges != null && openEdges.Count > 0)
        {
            text = text + StringPool.GetString(313769017) + ResourceStrings.ResourceText256() + StringPool.GetString(313760777) + openEdges.Count + Environment.NewLine;
        }
        if (degenerateFaces != null && degenerateFaces.Count > 0)
        {
            text = text + StringPool.GetString(313769017) + ResourceStrings.ResourceString079() + StringPool.GetString(313760777) + degenerateFaces.Count + Environment.NewLine;
        }
        if (invertedFaces != null && invertedFaces.Count > 0)
        {
            text = text + StringPool.GetString(313769017) + ResourceStrings.ResourceString182() + StringPool.GetString(313760777) + invertedFaces.Count + Environment.NewLine;
        }
        return text;
    }

    /// <summary>
    /// Reads the field directly, so unlike GetTriangles it does not wait for a running vertex
    /// update.
    /// </summary>
    public virtual int CountTriangles()
    {
        return triangles.Length;
    }

    public int GetVertexCount()
    {
        return GetVertices().Length;
    }

    /// <summary>
    /// Returns the scale part extracted from the current transform, not the matrix itself.
    /// </summary>
    public Vector32 GetTransformMatrix()
    {
        return transform.ExtractScale();
    }

    public Vector32 GetTriangleNormal(int face)
    {
        return GetTriangles()[face].Normal;
    }

    /// <summary>
    /// Sets each face normal to the normalized cross product (b-a)×(c-a) of its local corners, so
    /// counter-clockwise winding seen from outside gives an outward normal. Reversing the winding,
    /// as Refold does, flips it.
    /// </summary>
    public void RecomputeNormals()
    {
        int count = GetTriangles().Length;
        Vector32[] verts = GetVertices();
        Triangle[] tris = GetTriangles();
        for (int i = 0; i < count; i++)
        {
            IntTriple corners = tris[i].Vertices;
            Vector32 edge1 = verts[corners.Second] - verts[corners.First];
            Vector32 edge2 = verts[corners.Third] - verts[corners.First];
            Vector32 normal;
            Vector32.Cross(ref edge1, ref edge2, out normal);
            tris[i].Normal = normal.Normalized();
        }
    }

    /// <summary>
    /// Recomputes only the faces around the given vertices, using the vertex-to-face cache. A face
    /// shared by several listed vertices is recomputed once per vertex with the same result.
    /// </summary>
    public void RecomputeNormalsFor(List<int> vertexIndices)
    {
        EnsureAdjacency();
        foreach (int vertex in vertexIndices)
        {
            foreach (int face in vertexTriangles[vertex])
            {
                Vector32 edge1 = GetVertices()[GetTriangles()[face].Vertices[1]] - GetVertices()[GetTriangles()[face].Vertices[0]];
                Vector32 edge2 = GetVertices()[GetTriangles()[face].Vertices[2]] - GetVertices()[GetTriangles()[face].Vertices[0]];
                GetTriangles()[face].Normal = Vector32.Cross(edge1, edge2).Normalized();
            }
        }
    }

    /// <summary>
    /// Computes the local-space box over all vertices and skips any vertex with a NaN coordinate.
    /// With no usable vertex the result is inverted: min stays at float.MaxValue and max at
    /// float.MinValue.
    /// </summary>
    public void RecomputeBounds()
    {
        Vector32 min = new Vector32(float.MaxValue);
        Vector32 max = new Vector32(float.MinValue);
        foreach (Vector32 p in GetVertices())
        {
            if (float.IsNaN(p.VectorX) || float.IsNaN(p.VectorY) || float.IsNaN(p.Z))
            {
                continue;
            }
            if (p.VectorX < min.VectorX) min.VectorX = p.VectorX;
            if (p.VectorY < min.VectorY) min.VectorY = p.VectorY;
            if (p.Z < min.Z) min.Z = p.Z;
            if (p.VectorX > max.VectorX) max.VectorX = p.VectorX;
            if (p.VectorY > max.VectorY) max.VectorY = p.VectorY;
            if (p.Z > max.Z) max.Z = p.Z;
        }
        SetBounds(new BoundingBox3(min, max));
    }

    /// <summary>
    /// Computes a world-space box under transform, or under transform*extra when extra is given.
    /// While an update is running, it reads the staged per-corner positions if present and the raw
    /// vertex field otherwise, choosing under the lock so it never blocks in GetVertices.
    /// </summary>
    public BoundingBox3 ComputeTransformedBounds(Matrix42? extra)
    {
        Vector32 min = new Vector32(float.MaxValue);
        Vector32 max = new Vector32(float.MinValue);
        Vector32 p = Vector32.Zero;
        Matrix42 m = transform;
        if (extra.HasValue)
        {
            m = transform * extra.Value;
        }
        Vector32[] source = null;
        lock (syncRoot)
        {
            if (IsUpdating())
            {
                if (GetPendingVertices() != null)
                {
                    source = GetPendingVertices();
                }
                else
                {
                    source = vertices;
                }
            }
            else
            {
                source = GetVertices();
            }
        }
        // Only the 3x3 part is applied per point. The translation Row3 shifts every point by the
        // same amount, so adding it once to min and max afterwards gives the same box.
        foreach (Vector32 v in source)
        {
            p.VectorX = v.VectorX * m.Row0.VectorX + v.VectorY * m.Row1.VectorX + v.Z * m.Row2.VectorX;
            p.VectorY = v.VectorX * m.Row0.VectorY + v.VectorY * m.Row1.VectorY + v.Z * m.Row2.VectorY;
            p.Z = v.VectorX * m.Row0.Z + v.VectorY * m.Row1.Z + v.Z * m.Row2.Z;
            if (float.IsNaN(p.VectorX) || float.IsNaN(p.VectorY) || float.IsNaN(p.Z))
            {
                continue;
            }
            if (p.VectorX < min.VectorX) min.VectorX = p.VectorX;
            if (p.VectorY < min.VectorY) min.VectorY = p.VectorY;
            if (p.Z < min.Z) min.Z = p.Z;
            if (p.VectorX > max.VectorX) max.VectorX = p.VectorX;
            if (p.VectorY > max.VectorY) max.VectorY = p.VectorY;
            if (p.Z > max.Z) max.Z = p.Z;
        }
        min += m.Row3.GetXyz();
        max += m.Row3.GetXyz();
        return new BoundingBox3(min, max);
    }

    /// <summary>
    /// Builds a box from the corners of the listed faces, read from the supplied points array
    /// indexed by vertex index, so the box is in whatever space those points are in. An empty list
    /// leaves the box inverted.
    /// </summary>
    public BoundingBox3 ComputeBoundsOf(List<int> faces, Vector32[] points)
    {
        Vector32 min = new Vector32(float.MaxValue);
        Vector32 max = new Vector32(float.MinValue);
        Vector32 p = Vector32.Zero;
        foreach (int face in faces)
        {
            for (int k = 0; k < 3; k++)
            {
                p = points[GetTriangles()[face].Vertices[k]];
                if (p.VectorX < min.VectorX) min.VectorX = p.VectorX;
                if (p.VectorY < min.VectorY) min.VectorY = p.VectorY;
                if (p.Z < min.Z) min.Z = p.Z;
                if (p.VectorX > max.VectorX) max.VectorX = p.VectorX;
                if (p.VectorY > max.VectorY) max.VectorY = p.VectorY;
                if (p.Z > max.Z) max.Z = p.Z;
            }
        }
        return new BoundingBox3(min, max);
    }

    /// <summary>
    /// Normals go through normalTransform, which is kept as transform.Inverted() after every change, and
    /// are re-normalised because a scaled transform does not keep unit length.
    /// </summary>
    public Vector32 TransformNormal(Vector32 normal)
    {
        return Vector32.TransformNormalInverse(normal, normalTransform).Normalized();
    }

    /// <summary>
    /// Same mapping as TransformNormal but without normalization, writing into result. Callers that
    /// only need a direction or the sign of a component use it to avoid allocating.
    /// </summary>
    public void TransformPointTo(ref Vector32 point, out Vector32 result)
    {
        Vector32.TransformNormalInverse(ref point, ref normalTransform, out result);
    }

    /// <summary>
    /// Returns the world-space unit normal of one face, built from its stored local normal.
    /// </summary>
    public Vector32 GetTransformedVertex(int face)
    {
        return TransformNormal(GetTriangleNormal(face));
    }

    public Vector32 GetTransformedVertex(Vector32 normal) => TransformNormal(normal);

    /// <summary>
    /// Without cached vertex normals this returns the negation of Up rather than building the
    /// adjacency.
    /// </summary>
    public Vector32 GetCachedVertex(int index)
    {
        if (vertexNormals == null)
        {
            return -Vector32.Up;
        }
        return vertexNormals[index];
    }

    /// <summary>
    /// Builds an angle-weighted vertex normal. Each surrounding face adds its normal from
    /// faceNormals times the corner angle at the vertex, measured between the two normalized edges.
    /// At a cube corner each of the three faces adds weight π/2. vertexTriangles must already be
    /// built.
    /// </summary>
    public void ComputeVertexNormal(ref Vector32 result, int vertex, Vector32[] faceNormals)
    {
        result.VectorX = 0f;
        result.VectorY = 0f;
        result.Z = 0f;
        foreach (int face in vertexTriangles[vertex])
        {
            Triangle tri = GetTriangles()[face];
            int first, second;
            tri.GetOtherVertices(vertex, out first, out second);
            Vector32 edge1 = GetVertices()[first] - GetVertices()[vertex];
            Vector32 edge2 = GetVertices()[second] - GetVertices()[vertex];
            edge1.Normalize();
            edge2.Normalize();
            float angle = MathUtil.AcosRad(Vector32.Dot(ref edge1, ref edge2));
            result = result + angle * faceNormals[face];
        }
        result.Normalize();
    }

    /// <summary>
    /// Returns the cached vertex normal in world space, or the transformed downward default when no
    /// cache exists.
    /// </summary>
    public Vector32 GetWorldVertexTransformed(int index)
    {
        return TransformNormal(GetCachedVertex(index));
    }

    /// <summary>
    /// Returns one world normal per face. Each face normal is dotted with the rows of
    /// normalTransform, which applies the transpose of the inverse and keeps normals perpendicular
    /// under non-uniform scale.
    /// </summary>
    public Vector32[] GetDisplayVertices()
    {
        Vector32[] result = new Vector32[GetTriangles().Length];
        Vector32 n = Vector32.Zero;
        Matrix42 m = normalTransform;
        for (int i = 0; i < GetTriangles().Length; i++)
        {
            n = GetTriangles()[i].Normal;
            result[i].VectorX = n.VectorX * m.Row0.VectorX + n.VectorY * m.Row0.VectorY + n.Z * m.Row0.Z;
            result[i].VectorY = n.VectorX * m.Row1.VectorX + n.VectorY * m.Row1.VectorY + n.Z * m.Row1.Z;
            result[i].Z = n.VectorX * m.Row2.VectorX + n.VectorY * m.Row2.VectorY + n.Z * m.Row2.Z;
        }
        // Renormalization is skipped only when the three diagonal entries are exactly 1, as with
        // identity or pure translation. Any rotation or scale changes a diagonal entry and
        // triggers it.
        if (m.M11() != 1f || m.M22() != 1f || m.M33() != 1f)
        {
            for (int i = 0; i < GetTriangles().Length; i++)
            {
                result[i] = result[i].Normalized();
            }
        }
        return result;
    }

    /// <summary>
    /// Per-vertex version of GetDisplayVertices. It builds the adjacency if the vertex-normal cache
    /// is missing, then maps each cached normal with the same inverse-transpose rows and
    /// renormalizes under the same diagonal test.
    /// </summary>
    public Vector32[] GetCachedDisplayVertices()
    {
        if (vertexNormals == null)
        {
            BuildAdjacency();
        }
        Vector32[] result = new Vector32[GetVertices().Length];
        Vector32 n = Vector32.Zero;
        Matrix42 m = normalTransform;
        for (int i = 0; i < vertexNormals.Length; i++)
        {
            n = vertexNormals[i];
            result[i].VectorX = n.VectorX * m.Row0.VectorX + n.VectorY * m.Row0.VectorY + n.Z * m.Row0.Z;
            result[i].VectorY = n.VectorX * m.Row1.VectorX + n.VectorY * m.Row1.VectorY + n.Z * m.Row1.Z;
            result[i].Z = n.VectorX * m.Row2.VectorX + n.VectorY * m.Row2.VectorY + n.Z * m.Row2.Z;
        }
        if (m.M11() != 1f || m.M22() != 1f || m.M33() != 1f)
        {
            for (int i = 0; i < vertexNormals.Length; i++)
            {
                result[i] = result[i].Normalized();
            }
        }
        return result;
    }

    /// <summary>
    /// Packs one face in world space with gray color, the owner id and the face index. Its three
    /// neighbor face indices go into NeighborA–C and its three vertex indices into NeighborD–F.
    /// </summary>
    public Triangle2 BuildFace(int face, Guid owner)
    {
        Vector32[] corners = GetFaceVertices(face);
        Triangle2 result = new Triangle2(corners[0], corners[1], corners[2], SKColors.Gray, owner, face);
        result.NeighborA = GetTriangles()[face].Neighbors[0];
        result.NeighborB = GetTriangles()[face].Neighbors[1];
        result.NeighborC = GetTriangles()[face].Neighbors[2];
        result.NeighborD = GetTriangles()[face].Vertices[0];
        result.NeighborE = GetTriangles()[face].Vertices[1];
        result.NeighborF = GetTriangles()[face].Vertices[2];
        return result;
    }

    /// <summary>
    /// Returns a local-space corner position without blocking during an update. Staged positions
    /// are read as face*3+corner, and without staging the raw arrays are read, both under the lock
    /// that SetUpdating uses.
    /// </summary>
    public Vector32 GetFaceVertex(int face, int corner)
    {
        lock (syncRoot)
        {
            if (IsUpdating())
            {
                if (GetPendingVertices() != null)
                {
                    return GetPendingVertices()[face * 3 + corner];
                }
                return vertices[triangles[face].Vertices[corner]];
            }
            return GetVertices()[GetTriangles()[face].Vertices[corner]];
        }
    }

    /// <summary>
    /// Area of the face after transform, so a mesh scaled uniformly by 2 reports four times the
    /// area that GetFaceAreaSum gives from local vertices.
    /// </summary>
    public float GetFaceArea(int face)
    {
        Vector32[] corners = GetFaceVertices(face);
        return ArcGeometry.TriangleArea(ref corners[0], ref corners[1], ref corners[2]);
    }

    /// <summary>
    /// Area from the untransformed local vertices of the face.
    /// </summary>
    public float GetFaceAreaSum(int face)
    {
        return ArcGeometry.TriangleArea(ref GetVertices()[GetTriangles()[face].Vertices[0]], ref GetVertices()[GetTriangles()[face].Vertices[1]], ref GetVertices()[GetTriangles()[face].Vertices[2]]);
    }

    /// <summary>
    /// Mean of the three local corners; callers map it to world space when they need that.
    /// </summary>
    public Vector32 GetFaceCentroid(int face)
    {
        return (GetVertices()[GetTriangles()[face].Vertices[0]] + GetVertices()[GetTriangles()[face].Vertices[1]] + GetVertices()[GetTriangles()[face].Vertices[2]]) / 3f;
    }

    public Vector32 TransformToWorld(Vector32 point)
    {
        return Vector32.Transform(point, transform);
    }

    /// <summary>
    /// Allocation-free form of TransformToWorld. It applies the basis rows and then adds the
    /// translation row Row3.
    /// </summary>
    public void TransformToWorldTo(ref Vector32 point, out Vector32 result)
    {
        result = default(Vector32);
        result.VectorX = point.VectorX * transform.Row0.VectorX + point.VectorY * transform.Row1.VectorX + point.Z * transform.Row2.VectorX + transform.Row3.VectorX;
        result.VectorY = point.VectorX * transform.Row0.VectorY + point.VectorY * transform.Row1.VectorY + point.Z * transform.Row2.VectorY + transform.Row3.VectorY;
        result.Z = point.VectorX * transform.Row0.Z + point.VectorY * transform.Row1.Z + point.Z * transform.Row2.Z + transform.Row3.Z;
    }

    /// <summary>
    /// World position of one vertex by index; the overload below transforms an arbitrary local
    /// point the same way.
    /// </summary>
    public Vector32 GetWorldVertexAt(int index)
    {
        return TransformToWorld(GetVertices()[index]);
    }

    public Vector32 GetWorldVertexAt(Vector32 point) => TransformToWorld(point);

    /// <summary>
    /// Returns the three corners of a face, each mapped to world space.
    /// </summary>
    public Vector32[] GetFaceVertices(int face)
    {
        Vector32 first = TransformToWorld(GetVertices()[GetTriangles()[face].Vertices[0]]);
        Vector32 second = TransformToWorld(GetVertices()[GetTriangles()[face].Vertices[1]]);
        Vector32 third = TransformToWorld(GetVertices()[GetTriangles()[face].Vertices[2]]);
        return new Vector32[] { first, second, third };
    }

    /// <summary>
    /// Returns a new array of all vertices in world space. The rows are copied out of the matrix
    /// once so the loop does not read the field for every vertex.
    /// </summary>
    public Vector32[] GetTransformedVertices()
    {
        Vector32[] result = new Vector32[GetVertices().Length];
        Matrix42 m = transform;
        ColorValue row0 = m.Row0;
        ColorValue row1 = m.Row1;
        ColorValue row2 = m.Row2;
        ColorValue offset = m.Row3;
        Vector32[] source = GetVertices();
        int count = GetVertices().Length;
        for (int i = 0; i < count; i++)
        {
            Vector32 p = source[i];
            result[i].VectorX = p.VectorX * row0.VectorX + p.VectorY * row1.VectorX + p.Z * row2.VectorX + offset.VectorX;
            result[i].VectorY = p.VectorX * row0.VectorY + p.VectorY * row1.VectorY + p.Z * row2.VectorY + offset.VectorY;
            result[i].Z = p.VectorX * row0.Z + p.VectorY * row1.Z + p.Z * row2.Z + offset.Z;
        }
        return result;
    }

    /// <summary>
    /// Applies the given matrix to the points in place, overwriting the caller's array, with the
    /// same row-vector math as GetTransformedVertices.
    /// </summary>
    public void ApplyTransformTo(ref Matrix42 matrix, Vector32[] points)
    {
        Matrix42 m = matrix;
        ColorValue row0 = m.Row0;
        ColorValue row1 = m.Row1;
        ColorValue row2 = m.Row2;
        ColorValue offset = m.Row3;
        int count = points.Length;
        for (int i = 0; i < count; i++)
        {
            Vector32 p = points[i];
            points[i].VectorX = p.VectorX * row0.VectorX + p.VectorY * row1.VectorX + p.Z * row2.VectorX + offset.VectorX;
            points[i].VectorY = p.VectorX * row0.VectorY + p.VectorY * row1.VectorY + p.Z * row2.VectorY + offset.VectorY;
            points[i].Z = p.VectorX * row0.Z + p.VectorY * row1.Z + p.Z * row2.Z + offset.Z;
        }
    }

    /// <summary>
    /// Casts a ray against every face in world space. It builds each face's plane from its world
    /// normal and first world corner, ignores hits at negative distance, keeps hits inside the
    /// triangle, and returns the point at the smallest distance, or null when nothing is hit.
    /// </summary>
    public Vector32? RayPick(ValueRange ray)
    {
        List<float> hits = new List<float>();
        for (int face = 0; face < GetTriangles().Length; face++)
        {
            LightBeam plane = new LightBeam(GetTransformedVertex(face), TransformToWorld(GetVertices()[GetTriangles()[face].Vertices[0]]));
            float distance = plane.IntersectLine(ray);
            if (distance < 0f)
            {
                continue;
            }
            Vector32 hit = ray.Evaluate(distance);
            Vector32[] corners = GetFaceVertices(face);
            if (Intersections.IsPointInTriangle(hit, corners[0], corners[1], corners[2]))
            {
                hits.Add(distance);
            }
        }
        if (hits.Count == 0)
        {
            return null;
        }
        // Sorting in descending order and taking the last item gives the smallest hit distance,
        // which is the nearest hit along the ray.
        float nearest = hits.OrderByDescending(x => x).Last();
        return ray.Evaluate(nearest);
    }

    /// <summary>
    /// Bakes the transform into the vertices, resets all matrices to identity, reverses every
    /// triangle's winding, and then rebuilds normals, adjacency and bounds and requests a new
    /// upload.
    /// </summary>
    public void Refold()
    {
        SetVertices(GetTransformedVertices());
        ResetTransforms();
        // Swapping vertex slots 1 and 2 turns the edges into v0→v2, v2→v1 and v1→v0, which were
        // the old edges 2, 1 and 0. Swapping neighbor slots 0 and 2 keeps each neighbor across its
        // matching edge.
        for (int i = 0; i < GetTriangles().Length; i++)
        {
            int vertex = GetTriangles()[i].Vertices[1];
            GetTriangles()[i].Vertices[1] = GetTriangles()[i].Vertices[2];
            GetTriangles()[i].Vertices[2] = vertex;
            int neighbor = GetTriangles()[i].Neighbors[0];
            GetTriangles()[i].Neighbors[0] = GetTriangles()[i].Neighbors[2];
            GetTriangles()[i].Neighbors[2] = neighbor;
        }
        RecomputeNormals();
        BuildAdjacency();
        RecomputeBounds();
        Invalidate();
    }

    /// <summary>
    /// Maps a world-space point back to local space with the full inverse, including its
    /// translation. AppendFaces uses it to bring world-space faces into the mesh.
    /// </summary>
    public Vector32 TransformVertex(ref Vector32 point)
    {
        Vector32 result;
        Vector32.Transform(ref point, ref normalTransform, out result);
        return result;
    }

    /// <summary>
    /// Center of the local bounds box, mapped to world space.
    /// </summary>
    public Vector32 GetBoundsCenter()
    {
        return TransformToWorld(GetBounds().Center());
    }

    /// <summary>
    /// World positions of all vertices with Z dropped, in vertex order.
    /// </summary>
    public List<Vector2> ToVertexList()
    {
        List<Vector2> result = new List<Vector2>();
        for (int i = 0; i < GetVertices().Length; i++)
        {
            Vector32 p = TransformToWorld(GetVertices()[i]);
            result.Add(new Vector2(p.VectorX, p.VectorY));
        }
        return result;
    }

    /// <summary>
    /// Flood-fills from startFace through neighbors that pass IsFaceAbove with the given threshold,
    /// and returns the region's faces as world-space Triangle2 items. With collectEdges set, it
    /// also records the edges where the fill stops, at open edges or at faces that fail the test,
    /// and chains them into closed loops appended to loops.
    /// </summary>
    public List<Triangle2> CollectFaceRegion(int startFace, SKColor faceColor, Guid owner, float threshold, bool collectEdges, List<List<IndexPair>> loops)
    {
        List<int> faces = new List<int>();
        List<IndexPair> edges = new List<IndexPair>();
        // The start face is expanded in any case but enters the result only when it passes the
        // test itself, so its qualifying neighbors can be reached even from a failing start.
        if (IsFaceAbove(startFace, threshold))
        {
            faces.Add(startFace);
        }
        Queue<int> queue = new Queue<int>();
        queue.Enqueue(startFace);
        while (queue.Count > 0)
        {
            int face = queue.Dequeue();
            for (int k = 0; k < 3; k++)
            {
                int neighbor = GetTriangles()[face].Neighbors[k];
                if (neighbor != -1)
                {
                    if (IsFaceAbove(neighbor, threshold))
                    {
                        if (!faces.Contains(neighbor))
                        {
                            faces.Add(neighbor);
                            queue.Enqueue(neighbor);
                        }
                    }
                    else if (collectEdges)
                    {
                        edges.Add(GetTriangles()[face].GetSecondEdge(k));
                    }
                }
                else if (collectEdges)
                {
                    edges.Add(GetTriangles()[face].GetSecondEdge(k));
                }
            }
        }
        // Chains the recorded edges by matching each edge's first index to the chain's last second
        // index. A loop is complete when the chain returns to its first index, and it is reversed
        // before being stored.
        if (collectEdges && loops != null)
        {
            List<IndexPair> chain = new List<IndexPair>();
            while (edges.Count > 0)
            {
                if (chain.Count == 0)
                {
                    IndexPair first = edges[0];
                    chain.Add(first);
                    edges.RemoveAt(0);
                }
                else
                {
                    // When no continuation exists, FirstOrDefault returns the default pair (0, 0),
                    // which is taken as a dead end. The partial chain is then dropped and a new
                    // chain starts from the next remaining edge.
                    IndexPair next = edges.FirstOrDefault(e => e.FirstIndex == chain.Last().SecondIndex);
                    if (next.FirstIndex == 0 && next.SecondIndex == 0)
                    {
                        chain.Clear();
                    }
                    else
                    {
                        chain.Add(next);
                        edges.Remove(next);
                        if (chain.Last().SecondIndex == chain.First().FirstIndex)
                        {
                            chain.Reverse();
                            loops.Add(chain);
                            chain = new List<IndexPair>();
                        }
                    }
                }
            }
        }
        // Corner positions come from GetFaceVertex, so staged positions are used during an update,
        // and are then mapped to world space. Neighbor and vertex indices are packed as in
        // BuildFace.
        List<Triangle2> result = new List<Triangle2>();
        foreach (int face in faces)
        {
            Triangle2 item = new Triangle2(TransformToWorld(GetFaceVertex(face, 0)), TransformToWorld(GetFaceVertex(face, 1)), TransformToWorld(GetFaceVertex(face, 2)), faceColor, owner, face);
            item.NeighborA = GetTriangles()[face].Neighbors[0];
            item.NeighborB = GetTriangles()[face].Neighbors[1];
            item.NeighborC = GetTriangles()[face].Neighbors[2];
            item.NeighborD = GetTriangles()[face].Vertices[0];
            item.NeighborE = GetTriangles()[face].Vertices[1];
            item.NeighborF = GetTriangles()[face].Vertices[2];
            result.Add(item);
        }
        return result;
    }

    /// <summary>
    /// Collects every face reachable from the faces around one vertex through neighbors that pass
    /// IsFaceBelow, whose slope limit is fixed at 10. Only passing faces around the vertex seed the
    /// search. The items use the mesh color and an empty owner id.
    /// </summary>
    public List<Triangle2> CollectConnectedFaces(int vertex)
    {
        EnsureAdjacency();
        List<int> faces = new List<int>();
        Queue<int> queue = new Queue<int>();
        foreach (int face in vertexTriangles[vertex])
        {
            if (IsFaceBelow(face))
            {
                queue.Enqueue(face);
                faces.Add(face);
            }
        }
        while (queue.Count > 0)
        {
            int face = queue.Dequeue();
            for (int k = 0; k < 3; k++)
            {
                if (GetTriangles()[face].Neighbors[k] != -1)
                {
                    int neighbor = GetTriangles()[face].Neighbors[k];
                    if (IsFaceBelow(neighbor) && !faces.Contains(neighbor))
                    {
                        faces.Add(neighbor);
                        queue.Enqueue(neighbor);
                    }
                }
            }
        }
        List<Triangle2> result = new List<Triangle2>();
        foreach (int face in faces)
        {
            result.Add(new Triangle2(TransformToWorld(GetFaceVertex(face, 0)), TransformToWorld(GetFaceVertex(face, 1)), TransformToWorld(GetFaceVertex(face, 2)), GetColor(), default(Guid), face));
        }
        return result;
    }

    /// <summary>
    /// Grows one region from startFace and adds each face's area from points. A neighbor is added
    /// when its faceNormals Z lies strictly between minZ and maxZ and the IsWithinDistance test on
    /// the two normals fails. Otherwise the shared edge is recorded on the region with the two face
    /// ids, the mean of their stored normals as Start, and that direction mapped by
    /// TransformPointTo as End. visited is shared with the caller, so several calls never claim the
    /// same face.
    /// </summary>
    public RegionInfo FloodRegion(int startFace, bool[] visited, float minZ, float maxZ, float flatness, Vector32[] faceNormals, Vector32[] points)
    {
        RegionInfo region = new RegionInfo();
        region.GetFaces().Add(startFace);
        region.Area += ArcGeometry.TriangleArea(ref points[GetTriangles()[startFace].Vertices[0]], ref points[GetTriangles()[startFace].Vertices[1]], ref points[GetTriangles()[startFace].Vertices[2]]);
        visited[startFace] = true;
        Queue<int> queue = new Queue<int>();
        queue.Enqueue(startFace);
        while (queue.Count > 0)
        {
            int face = queue.Dequeue();
            for (int k = 0; k < 3; k++)
            {
                int neighbor = GetTriangles()[face].Neighbors[k];
                if (neighbor == -1)
                {
                    // Open edge: the edge has no second face, so ColumnSpan is -1 and only this
                    // face's normal is recorded.
                    GridCell edge = GetTriangles()[face].GetFirstEdge(k);
                    edge.RowSpan = face;
                    edge.ColumnSpan = -1;
                    edge.Start = GetTriangles()[face].Normal;
                    TransformPointTo(ref edge.Start, out edge.End);
                    region.GetEdges().Add(edge);
                }
                else if (GeometryHelpers2.IsWithinDistance(flatness, ref faceNormals[face], ref faceNormals[neighbor]))
                {
                    GridCell edge = GetTriangles()[face].GetFirstEdge(k);
                    edge.RowSpan = face;
                    edge.ColumnSpan = neighbor;
                    edge.Start = (GetTriangles()[face].Normal + GetTriangles()[neighbor].Normal) / 2f;
                    TransformPointTo(ref edge.Start, out edge.End);
                    region.GetEdges().Add(edge);
                }
                else if (faceNormals[neighbor].Z > minZ && faceNormals[neighbor].Z < maxZ)
                {
                    if (!visited[neighbor])
                    {
                        visited[neighbor] = true;
                        region.GetFaces().Add(neighbor);
                        region.Area += ArcGeometry.TriangleArea(ref points[GetTriangles()[neighbor].Vertices[0]], ref points[GetTriangles()[neighbor].Vertices[1]], ref points[GetTriangles()[neighbor].Vertices[2]]);
                        queue.Enqueue(neighbor);
                    }
                }
                else
                {
                    GridCell edge = GetTriangles()[face].GetFirstEdge(k);
                    edge.RowSpan = face;
                    edge.ColumnSpan = neighbor;
                    edge.Start = (GetTriangles()[face].Normal + GetTriangles()[neighbor].Normal) / 2f;
                    TransformPointTo(ref edge.Start, out edge.End);
                    region.GetEdges().Add(edge);
                }
            }
        }
        return region;
    }

    /// <summary>
    /// Splits the faces whose faceNormals Z is at most maxZ into connected groups by breadth-first
    /// search and sums each group's ComputeWeight in Area. Edges are not recorded here, unlike
    /// FloodRegion.
    /// </summary>
    public List<RegionInfo> FindRegions(float maxZ, Vector32[] faceNormals, Vector32[] points)
    {
        List<RegionInfo> regions = new List<RegionInfo>();
        bool[] visited = new bool[CountTriangles()];
        Queue<int> queue = new Queue<int>();
        for (int start = 0; start < GetTriangles().Length; start++)
        {
            if (visited[start])
            {
                continue;
            }
            // Faces are marked when first seen, even ones above maxZ, so a face above the limit is
            // skipped once and is never used as a seed again.
            visited[start] = true;
            if (faceNormals[start].Z > maxZ)
            {
                continue;
            }
            queue.Clear();
            queue.Enqueue(start);
            RegionInfo region = new RegionInfo();
            while (queue.Count > 0)
            {
                int face = queue.Dequeue();
                region.GetFaces().Add(face);
                region.Area += GetTriangles()[face].ComputeWeight(points, faceNormals[face]);
                for (int k = 0; k < 3; k++)
                {
                    int neighbor = GetTriangles()[face].Neighbors[k];
                    if (neighbor >= 0 && !visited[neighbor] && faceNormals[neighbor].Z <= maxZ)
                    {
                        visited[neighbor] = true;
                        queue.Enqueue(neighbor);
                    }
                }
            }
            regions.Add(region);
        }
        return regions;
    }

    /// <summary>
    /// Builds a local-space box for each face, tagged with its index. Degenerate faces get IsValid
    /// false and keep their default min and max.
    /// </summary>
    public VertexBounds[] ComputeFaceBounds()
    {
        VertexBounds[] boxes = new VertexBounds[GetTriangles().Length];
        Triangle[] tris = GetTriangles();
        for (int i = 0; i < GetTriangles().Length; i++)
        {
            if (GetTriangles()[i].IsDegenerate())
            {
                boxes[i].IsValid = false;
                continue;
            }
            boxes[i].Max.VectorX = float.MinValue;
            boxes[i].Max.VectorY = float.MinValue;
            boxes[i].Max.Z = float.MinValue;
            boxes[i].Min.VectorX = float.MaxValue;
            boxes[i].Min.VectorY = float.MaxValue;
            boxes[i].Min.Z = float.MaxValue;
            boxes[i].Index = i;
            boxes[i].IsValid = true;
            for (int k = 0; k < 3; k++)
            {
                Vector32.ComponentMin(ref boxes[i].Min, ref GetVertices()[tris[i].Vertices[k]], out boxes[i].Min);
                Vector32.ComponentMax(ref boxes[i].Max, ref GetVertices()[tris[i].Vertices[k]], out boxes[i].Max);
            }
        }
        return boxes;
    }

    /// <summary>
    /// Builds a box over the face's local corners, read through GetFaceVertex so staged positions
    /// count. The RayTriangle constructor receives max before min.
    /// </summary>
    public RayTriangle GetFaceBox(int face)
    {
        Vector32 min = new Vector32(1e+30f);
        Vector32 max = new Vector32(-1e+30f);
        for (int k = 0; k < 3; k++)
        {
            Vector32 p = GetFaceVertex(face, k);
            min = Vector32.ComponentMin(min, p);
            max = Vector32.ComponentMax(max, p);
        }
        return new RayTriangle(max, min, face, this);
    }

    /// <summary>
    /// Despite the loop over faces, the result is the closest point on the mesh surface in world
    /// space, not a vertex. Each face's closest point is computed from its world corners and world
    /// normal, and the nearest one is kept. Without faces the result is the zero vector.
    /// </summary>
    public Vector32 FindNearestVertex(Vector32 point)
    {
        float best = float.MaxValue;
        Vector32 nearest = default(Vector32);
        for (int face = 0; face < GetTriangles().Length; face++)
        {
            Vector32[] corners = GetFaceVertices(face);
            Vector32 normal = TransformNormal(GetTriangles()[face].Normal);
            Vector32 candidate = GetTriangles()[face].GetClosestPoint(corners[0], corners[1], corners[2], point, normal);
            float distance = (candidate - point).Length();
            if (distance < best)
            {
                best = distance;
                nearest = candidate;
            }
        }
        return nearest;
    }

    /// <summary>
    /// Tests the face's world normal against the limit through the triangle's negative-slope test;
    /// CollectFaceRegion uses it to decide where its fill stops.
    /// </summary>
    public bool IsFaceAbove(int face, float limit)
    {
        Vector32 normal = GetTransformedVertex(face);
        return GetTriangles()[face].IsNegativeSlopeWithin(normal, limit);
    }

    public bool IsFaceBelow(int face)
    {
        Vector32 normal = GetTransformedVertex(face);
        return GetTriangles()[face].IsSlopeWithin(normal, 10f);
    }

    /// <summary>
    /// Returns true whenever the transform contains no NaN entry, including an identity transform.
    /// </summary>
    public bool IsTransformed()
    {
        return !CoreExtensions.HasNaN(transform);
    }

    public void ApplyRotation(Vector32 first, Vector32 second, Vector32 third, bool update)
    {
        ApplyTransformState(Matrix42.CreateRotationBetween(first, second, third));
    }

    /// <summary>
    /// All three angles being zero skips the call, so no identity delta reaches ApplyTransformState
    /// or sets its dirty flags.
    /// </summary>
    public void ApplyRotation(float x, float y, float z, Vector32 center, bool update)
    {
        if (x != 0f || y != 0f || z != 0f)
        {
            ApplyTransformState(Matrix42.CreateRotation(x, y, z, center));
        }
    }

    public void Translate(Vector32 offset)
    {
        TranslateBy(offset.VectorX, offset.VectorY, offset.Z);
    }

    public virtual void TranslateBy(float x, float y, float z)
    {
        ApplyTransformState(Matrix42.CreateTranslation(x, y, z));
    }

    public void ScaleBy(float x, float y, float z, Vector32 center)
    {
        ApplyTransformState(Matrix42.CreateScale(x, y, z, center));
    }

    /// <summary>
    /// Drops all placement at once, including any pending interactive delta. Refold calls it after
    /// baking the transform into the vertices.
    /// </summary>
    public void ResetTransforms()
    {
        transform = Matrix42.Identity;
        normalTransform = Matrix42.Identity;
        pendingTransform = Matrix42.Identity;
        pendingInverse = Matrix42.Identity;
    }

    /// <summary>
    /// Composes a delta onto the transform. While interacting or in orthographic mode, it goes into
    /// pendingTransform with its inverse kept in step, and nothing else changes. Otherwise the
    /// transform and its inverse are updated and the cached metrics and dirty flags are adjusted
    /// from the delta's entries.
    /// </summary>
    public void ApplyTransformState(Matrix42 delta)
    {
        if (PrintSession.History.IsInteracting || PrintSession.IsOrthographic)
        {
            pendingTransform *= delta;
            pendingInverse = pendingTransform.Inverted();
            return;
        }
        transform *= delta;
        normalTransform = transform.Inverted();
        // A Z translation changes heights, so support data goes stale. An X or Y translation below
        // marks only placement as stale. Each test uses a tolerance of 1e-05.
        if (!MathUtil.IsZeroWithin(delta.Row3.GetXyz().Z, 1e-05f))
        {
            supportDirty = true;
            anyDirty = true;
        }
        if (!MathUtil.IsZeroWithin(delta.Row3.GetXyz().VectorX, 1e-05f))
        {
            translationDirty = true;
            anyDirty = true;
        }
        if (!MathUtil.IsZeroWithin(delta.Row3.GetXyz().VectorY, 1e-05f))
        {
            translationDirty = true;
            anyDirty = true;
        }
        // The length of each basis row is that axis's scale factor. A pure rotation keeps all
        // three at 1 and skips this block.
        Vector32 axis = delta.Row0.GetXyz();
        float scaleX = axis.Length();
        axis = delta.Row1.GetXyz();
        float scaleY = axis.Length();
        axis = delta.Row2.GetXyz();
        float scaleZ = axis.Length();
        if (!MathUtil.IsOneWithin(scaleX, 1e-05f) || !MathUtil.IsOneWithin(scaleY, 1e-05f) || !MathUtil.IsOneWithin(scaleZ, 1e-05f))
        {
            anyDirty = true;
            supportDirty = true;
            translationDirty = true;
            // Volume scales by the product of the factors, so (2, 2, 2) multiplies it by 8 and (2,
            // 1, 1) by 2. Area can be rescaled only for a uniform scale, where (2, 2, 2)
            // multiplies it by 4. A non-uniform scale marks area dirty for recomputation.
            SetVolume(GetVolume() * scaleX * scaleY * scaleZ);
            if (MathUtil.AreNear(scaleX, scaleY, 1e-05f) && MathUtil.AreNear(scaleY, scaleZ, 1e-05f))
            {
                SetSurfaceArea(GetSurfaceArea() * scaleX * scaleX);
            }
            else
            {
                areaDirty = true;
            }
        }
        // Nonzero M13/M31 or M23/M32 means a tilt that moves points in Z, so support and placement
        // are marked stale. A rotation about Z only, with just M12/M21 nonzero, leaves heights
        // unchanged and sets only anyDirty.
        if (!MathUtil.IsZeroWithin(delta.M31(), 1e-05f) || !MathUtil.IsZeroWithin(delta.M13(), 1e-05f))
        {
            anyDirty = true;
            translationDirty = true;
            supportDirty = true;
        }
        if (!MathUtil.IsZeroWithin(delta.M23(), 1e-05f) || !MathUtil.IsZeroWithin(delta.M32(), 1e-05f))
        {
            anyDirty = true;
            translationDirty = true;
            supportDirty = true;
        }
        if (!MathUtil.IsZeroWithin(delta.M12(), 1e-05f) || !MathUtil.IsZeroWithin(delta.M21(), 1e-05f))
        {
            anyDirty = true;
        }
    }

    /// <summary>
    /// Returns the inverse matrix for normals and the forward matrix otherwise; Draw passes both to
    /// the renderer.
    /// </summary>
    public Matrix42 GetDisplayedTransform(bool normals)
    {
        if (normals)
        {
            return normalTransform;
        }
        return transform;
    }

    /// <summary>
    /// World matrix as shown during interaction, with the pending delta applied after the committed
    /// transform.
    /// </summary>
    public Matrix42 GetCombinedTransform()
    {
        return transform * pendingTransform;
    }

    /// <summary>
    /// Returns Zero when nothing is pending. Otherwise returns the pending delta and clears it
    /// together with its inverse.
    /// </summary>
    public Matrix42 TakePendingTransform()
    {
        Matrix42 result = Matrix42.Zero;
        if (pendingTransform != Matrix42.Identity)
        {
            result = pendingTransform;
            pendingTransform = Matrix42.Identity;
            pendingInverse = Matrix42.Identity;
        }
        return result;
    }

    /// <summary>
    /// Forgets the OpenGL ids without deleting the objects, and resets the draw count. Apply
    /// deletes them first; CloneCore calls this alone so the clone does not take over the
    /// original's objects.
    /// </summary>
    public virtual void ResetFoldState()
    {
        vertexBufferId = -1;
        normalBufferId = -1;
        indexBufferId = -1;
        elementBufferId = -1;
        drawCount = 0;
        if (creaseMesh != null)
        {
            creaseMesh.Apply();
        }
    }

    /// <summary>
    /// Deletes every OpenGL object this mesh created, along with crease geometry that has a layout,
    /// and then resets the ids to -1 through ResetFoldState.
    /// </summary>
    public virtual void Apply()
    {
        if (vertexBufferId != -1)
        {
            GlApi gl = AppBootstrap.GetDeviceService();
            gl.GlDeleteBuffer(vertexBufferId);
        }
        if (normalBufferId != -1)
        {
            AppBootstrap.GetDeviceService().GlDeleteBuffer(normalBufferId);
        }
        if (indexBufferId != -1)
        {
            AppBootstrap.GetDeviceService().GlDeleteBuffer(indexBufferId);
        }
        if (elementBufferId != -1)
        {
            AppBootstrap.GetDeviceService().GlDeleteVertexArray(elementBufferId);
        }
        if (creaseMesh != null && creaseMesh.HasLayout())
        {
            creaseMesh.Apply();
        }
        ResetFoldState();
    }

    public bool HasNoBuffer()
    {
        return vertexBufferId == -1;
    }

    /// <summary>
    /// Only requests a new upload, which happens in the next RenderBuffers call.
    /// </summary>
    public void Invalidate()
    {
        needsUpload = true;
    }

    /// <summary>
    /// Deletes the old objects when a vertex array exists, uploads new buffers, and clears
    /// needsUpload.
    /// </summary>
    public virtual void ResetState()
    {
        if (elementBufferId > -1)
        {
            Apply();
        }
        UploadFlatBuffers();
        needsUpload = false;
    }

    /// <summary>
    /// Uploads unindexed geometry: three positions per face, each paired with the face normal,
    /// which gives flat shading. drawCount stores the face count, and RenderBuffers draws
    /// drawCount*3 vertices, so 100 faces upload 300 positions and 300 normals.
    /// </summary>
    private void UploadFlatBuffers()
    {
        drawCount = triangles.Length;
        Vector32[] normals = new Vector32[triangles.Length * 3];
        Vector32[] positions = null;
        // Staged positions are already in per-corner order and are uploaded as they are. Otherwise
        // each face's corners are expanded from the shared vertex array.
        if (IsUpdating())
        {
            if (GetPendingVertices() != null)
            {
                positions = GetPendingVertices();
            }
        }
        if (positions == null)
        {
            positions = new Vector32[GetTriangles().Length * 3];
            for (int face = 0; face < GetTriangles().Length; face++)
            {
                for (int k = 0; k < 3; k++)
                {
                    positions[face * 3 + k] = GetVertices()[GetTriangles()[face].Vertices[k]];
                }
            }
        }
        for (int face = 0; face < triangles.Length; face++)
        {
            for (int k = 0; k < 3; k++)
            {
                normals[face * 3 + k] = triangles[face].Normal;
            }
        }
        GlApi gl = AppBootstrap.GetDeviceService();
        // Attribute 0 takes positions and attribute 1 takes normals, both tightly packed
        // three-float vectors. The vertex array and array buffer are unbound at the end so later
        // GL calls cannot change them.
        gl.GlGenVertexArrays(1, out elementBufferId);
        gl.GlBindVertexArray(elementBufferId);
        vertexBufferId = gl.GlGenBuffer();
        normalBufferId = gl.GlGenBuffer();
        gl.GlBindBuffer(BufferTarget.ArrayBuffer, vertexBufferId);
        gl.GlBufferData<Vector32>(BufferTarget.ArrayBuffer, new IntPtr(positions.Length * Vector32.SizeInBytes), positions, BufferUsageHint.StaticDraw);
        gl.GlEnableVertexAttribArray(0);
        gl.GlVertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, Vector32.SizeInBytes, 0);
        gl.GlBindBuffer(BufferTarget.ArrayBuffer, normalBufferId);
        gl.GlBufferData<Vector32>(BufferTarget.ArrayBuffer, new IntPtr(normals.Length * Vector32.SizeInBytes), normals, BufferUsageHint.StaticDraw);
        gl.GlEnableVertexAttribArray(1);
        gl.GlVertexAttribPointer(1, 3, VertexAttribPointerType.Float, false, Vector32.SizeInBytes, 0);
        gl.GlBindVertexArray(0);
        gl.GlBindBuffer(BufferTarget.ArrayBuffer, 0);
    }

    /// <summary>
    /// Draws the mesh. While interacting with a pending delta, and outside slice tracking, the
    /// delta is applied to the transform for this frame only. The mesh is then drawn at its moved
    /// place, and after the transform is restored a gray copy is drawn at the committed place
    /// unless the ground-plane collision setting is on. Crease, support and edge overlays follow.
    /// </summary>
    public virtual void Draw(BoundingBox3 clip, ImageFilter? filter, BaseGlTexture texture)
    {
        if (PrintSession.History.IsInteracting && pendingTransform != Matrix42.Identity && !PrintSession.IsSliceTracking)
        {
            transform *= pendingTransform;
            normalTransform = transform.Inverted();
        }
        if (ShouldRender())
        {
            AppBootstrap.GetDeviceService().GlEnable(EnableCap.Blend);
        }
        ServiceLocator.GetFileManager().RenderCell(GetDisplayedTransform(false), GetDisplayedTransform(true), SkiaHelpers.ToHsla(GetColor()), PrintSession.SliceMode, GetScale(), IsSelected(), clip, ShouldPick(), default(ColorValue?), filter);
        if (!PrintSession.History.IsInteracting)
        {
            texture?.Bind(true);
        }
        RenderBuffers();
        texture?.Unbind();
        if (PrintSession.History.IsInteracting && pendingTransform != Matrix42.Identity && !PrintSession.IsSliceTracking)
        {
            // Multiplying by pendingInverse undoes the temporary delta, because
            // ApplyTransformState keeps it equal to the inverse of pendingTransform. The transform
            // is thus back to its committed value, apart from float rounding.
            transform *= pendingInverse;
            normalTransform = transform.Inverted();
            if (!PrintSession.GetAppSettings().CollisionDetectionGroundPlane)
            {
                AppBootstrap.GetDeviceService().GlEnable(EnableCap.Blend);
                ServiceLocator.GetFileManager().RenderCell(GetDisplayedTransform(false), GetDisplayedTransform(true), SkiaHelpers.ToHsla(new SKColor(127, 127, 127)), RenderPass.Default, 1f, false, null, false, new ColorValue(0.5f, 0.5f, 0.5f, 1f), default(ImageFilter?));
                RenderBuffers();
                AppBootstrap.GetDeviceService().GlDisable(EnableCap.Blend);
            }
        }
        PrepareDraw();
        if (!PrintSession.IsAutoRotate)
        {
            DrawFoldLayers();
            DrawEdges();
        }
    }

    /// <summary>
    /// Updates the preview selection with the current transform, draws the buffers, resets the
    /// preview program and reapplies the support point state through ApplyFoldSteps.
    /// </summary>
    public virtual void Reset()
    {
        PickSupportTool tool = ServiceLocator.GetPreviewManager();
        tool.UpdateSelection(transform, OverlayMode.Mesh, this);
        RenderBuffers();
        ServiceLocator.GetPreviewManager().ResetProgram();
        ApplyFoldSteps();
    }

    /// <summary>
    /// Returns true when scale is below 1, when this mesh is picked, or in the default pass. Draw
    /// enables blending when it is true and PrepareDraw disables it again under the same test.
    /// </summary>
    public bool ShouldRender()
    {
        if (GetScale() < 1f)
        {
            return true;
        }
        if (ShouldPick())
        {
            return true;
        }
        return PrintSession.SliceMode == RenderPass.Default;
    }

    /// <summary>
    /// Never true in the default pass. Otherwise it tests the canvas's hovered pick index against
    /// this mesh's range, and for a ConnectedMesh it also returns false while a custom tool is
    /// active.
    /// </summary>
    public bool ShouldPick()
    {
        if (PrintSession.SliceMode == RenderPass.Default)
        {
            return false;
        }
        if (this is ConnectedMesh)
        {
            if (PrintSession.IsCustomToolActive())
            {
                return false;
            }
            return HasFlag(AppBootstrap.GetMainForm().Canvas.hoveredId);
        }
        return HasFlag(AppBootstrap.GetMainForm().Canvas.hoveredId);
    }

    /// <summary>
    /// Uploads lazily when no vertex array exists or an upload is pending, then draws drawCount*3
    /// vertices as triangles.
    /// </summary>
    public virtual void RenderBuffers()
    {
        if (elementBufferId == -1 || needsUpload)
        {
            ResetState();
        }
        AppBootstrap.GetDeviceService().GlBindVertexArray(elementBufferId);
        AppBootstrap.GetDeviceService().GlDrawArrays(PrimitiveType.Triangles, 0, drawCount * 3);
        AppBootstrap.GetDeviceService().GlBindVertexArray(0);
    }

    public virtual Category2 CreateRenderHandle()
    {
        return Category2.CreateFromQuaternion(transform.ExtractRotation(true));
    }

    /// <summary>
    /// Draws the diagnostic overlays that are switched on in the session view flags, as 2-pixel
    /// lines through GetWorldVertexAt. Nothing is drawn in picking mode, while exiting, or when an
    /// overlay is active. Most groups turn the depth test off so they show through the surface, and
    /// turn it back on afterwards.
    /// </summary>
    public virtual void DrawEdges()
    {
        if (PrintSession.PickingMode || PrintSession.ExitRequested)
        {
            return;
        }
        if (PrintSession.GetActiveOverlay() != null)
        {
            return;
        }
        AppBootstrap.GetDeviceService().GlLineWidth(2f);
        if (PrintSession.ViewFlag1 && nonManifoldEdges != null)
        {
            AppBootstrap.GetDeviceService().GlDisable(EnableCap.DepthTest);
            foreach (IndexPair edge in nonManifoldEdges)
            {
                WireframeRenderer.DrawLine(GetWorldVertexAt(edge.FirstIndex), GetWorldVertexAt(edge.SecondIndex), SkiaHelpers.ToHsla(SKColors.Pink), 2f);
            }
            AppBootstrap.GetDeviceService().GlEnable(EnableCap.DepthTest);
        }
        // The color index runs on from boundary loops into hole loops, so no hole loop reuses a
        // boundary loop's section color.
        int loopIndex = 0;
        if (PrintSession.ViewFlag2 && boundaryLoops != null)
        {
            AppBootstrap.GetDeviceService().GlDisable(EnableCap.DepthTest);
            foreach (List<IndexPair> loop in boundaryLoops)
            {
                SKColor loopColor = PrintSession.GetSectionColor(loopIndex);
                foreach (IndexPair edge in loop)
                {
                    WireframeRenderer.DrawLine(GetWorldVertexAt(edge.FirstIndex), GetWorldVertexAt(edge.SecondIndex), SkiaHelpers.ToHsla(loopColor), 2f);
                }
                loopIndex++;
            }
            AppBootstrap.GetDeviceService().GlEnable(EnableCap.DepthTest);
        }
        if (PrintSession.ViewFlag9 && holeLoops != null)
        {
            AppBootstrap.GetDeviceService().GlDisable(EnableCap.DepthTest);
            foreach (List<IndexPair> loop in holeLoops)
            {
                SKColor loopColor = PrintSession.GetSectionColor(loopIndex);
                foreach (IndexPair edge in loop)
                {
                    WireframeRenderer.DrawLine(GetWorldVertexAt(edge.FirstIndex), GetWorldVertexAt(edge.SecondIndex), SkiaHelpers.ToHsla(loopColor), 2f);
                }
                loopIndex++;
            }
            AppBootstrap.GetDeviceService().GlEnable(EnableCap.DepthTest);
        }
        if (PrintSession.ViewFlag3 && openEdges != null)
        {
            AppBootstrap.GetDeviceService().GlDisable(EnableCap.DepthTest);
            foreach (IndexPair edge in openEdges)
            {
                WireframeRenderer.DrawLine(GetWorldVertexAt(edge.FirstIndex), GetWorldVertexAt(edge.SecondIndex), SkiaHelpers.ToHsla(SKColors.Purple), 2f);
            }
            AppBootstrap.GetDeviceService().GlEnable(EnableCap.DepthTest);
        }
        // Outlines both faces of every intersecting pair with the depth test left on. The j index
        // wraps to 0 so the third edge closes each triangle.
        if (PrintSession.ViewFlag4 && intersectingPairs != null)
        {
            foreach (GridCell2 pair in intersectingPairs)
            {
                IntTriple first = GetTriangles()[pair.Row].Vertices;
                IntTriple second = GetTriangles()[pair.Column].Vertices;
                for (int i = 0, j = 1; i < 3; i++, j++)
                {
                    if (j == 3)
                    {
                        j = 0;
                    }
                    WireframeRenderer.DrawLine(TransformToWorld(GetVertices()[first[i]]), TransformToWorld(GetVertices()[first[j]]), SkiaHelpers.ToHsla(SKColors.LightPink), 2f);
                    WireframeRenderer.DrawLine(TransformToWorld(GetVertices()[second[i]]), TransformToWorld(GetVertices()[second[j]]), SkiaHelpers.ToHsla(SKColors.LightPink), 2f);
                }
            }
        }
        if (PrintSession.ViewFlag5 && highlightedFaces != null)
        {
            AppBootstrap.GetDeviceService().GlDisable(EnableCap.DepthTest);
            foreach (int face in highlightedFaces)
            {
                for (int i = 0, j = 1; i < 3; i++, j++)
                {
                    if (j == 3)
                    {
                        j = 0;
                    }
                    WireframeRenderer.DrawLine(GetWorldVertexAt(GetTriangles()[face].Vertices[i]), GetWorldVertexAt(GetTriangles()[face].Vertices[j]), SkiaHelpers.ToHsla(SKColors.GreenYellow), 2f);
                }
            }
            AppBootstrap.GetDeviceService().GlEnable(EnableCap.DepthTest);
        }
        if (PrintSession.ViewFlag6 && degenerateFaces != null)
        {
            AppBootstrap.GetDeviceService().GlDisable(EnableCap.DepthTest);
            foreach (int[] face in degenerateFaces)
            {
                // A degenerate entry whose three indices are equal has no edges, so a single
                // 10-unit marker is placed at that vertex instead. Inverted faces below are
                // handled the same way.
                if (face[0] == face[1] && face[2] == face[1])
                {
                    LineBuffer.ApplyScaledToShared(TransformToWorld(GetVertices()[face[0]]), SkiaHelpers.ToHsla(SKColors.HotPink), 10f);
                    continue;
                }
                for (int i = 0, j = 1; i < 3; i++, j++)
                {
                    if (j == 3)
                    {
                        j = 0;
                    }
                    WireframeRenderer.DrawLine(TransformToWorld(GetVertices()[face[i]]), TransformToWorld(GetVertices()[face[j]]), SkiaHelpers.ToHsla(SKColors.HotPink), 4f);
                }
            }
            AppBootstrap.GetDeviceService().GlEnable(EnableCap.DepthTest);
        }
        if (PrintSession.ViewFlag7 && invertedFaces != null)
        {
            AppBootstrap.GetDeviceService().GlDisable(EnableCap.DepthTest);
            foreach (int face in invertedFaces)
            {
                IntTriple corners = GetTriangles()[face].Vertices;
                if (corners[0] == corners[1] && corners[2] == corners[1])
                {
                    LineBuffer.ApplyScaledToShared(TransformToWorld(GetVertices()[corners[0]]), SkiaHelpers.ToHsla(SKColors.Magenta), 10f);
                    continue;
                }
                for (int i = 0, j = 1; i < 3; i++, j++)
                {
                    if (j == 3)
                    {
                        j = 0;
                    }
                    WireframeRenderer.DrawLine(TransformToWorld(GetVertices()[corners[i]]), TransformToWorld(GetVertices()[corners[j]]), SkiaHelpers.ToHsla(SKColors.Magenta), 4f);
                }
            }
            AppBootstrap.GetDeviceService().GlEnable(EnableCap.DepthTest);
        }
    }

    /// <summary>
    /// Runs only for a ConnectedMesh whose preview is not dirty. It finds the model whose first
    /// child has this mesh's id and, depending on the active tool, updates and draws the enabled
    /// support points or lets the support metadata or parts prepare against this mesh.
    /// </summary>
    public virtual void DrawFoldLayers()
    {
        if (!(this is ConnectedMesh))
        {
            return;
        }
        if (PrintSession.GetIsPreviewDirty())
        {
            return;
        }
        StlModel model = PrintSession.Models.Where(m => m.GetChildren().Count > 0).ToList().FirstOrDefault(m => m.GetChildren().First().GetId3().Equals(GetId3()));
        if (model == null)
        {
            return;
        }
        if (model.supportModel == null)
        {
            return;
        }
        if (PrintSession.IsActiveTool(typeof(RequestHandler)))
        {
            List<SupportPoint> points = model.supportModel.GetShapes();
            IEnumerable<SupportPoint> enabled = points.Where(p => p.IsEnabled);
            // When more than 500 support points are enabled and the canvas is animating, the tips
            // are skipped for this frame.
            if (enabled.Count() > 500 && AppBootstrap.GetMainForm().Canvas.IsAnimating())
            {
                return;
            }
            foreach (SupportPoint point in enabled)
            {
                point.UpdateWorldPosition(this);
                point.DrawTip();
            }
            if (model.supportModel.GetMetadata() != null)
            {
                model.supportModel.GetMetadata().OnPrepare(this);
            }
        }
        else if (PrintSession.IsActiveTool(typeof(SelectItemsCommand)))
        {
            foreach (Part2 part in model.supportModel.GetChildren())
            {
                part.OnPrepare(this);
            }
            foreach (SupportPoint point in model.supportModel.GetShapes().Where(p => p.IsEnabled))
            {
                point.UpdateWorldPosition(this);
                point.DrawTip();
            }
        }
        else if (!PrintSession.IsCustomToolActive() && model.supportModel.GetMetadata() != null)
        {
            model.supportModel.GetMetadata().OnPrepare(this);
        }
    }

    /// <summary>
    /// Runs only for a ConnectedMesh whose preview is not dirty. It finds the owning model in the
    /// same way as DrawFoldLayers and refreshes support state without drawing: enabled points are
    /// repositioned and reset under one tool, and parts are prepared under the other.
    /// </summary>
    public virtual void ApplyFoldSteps()
    {
        if (!(this is ConnectedMesh))
        {
            return;
        }
        if (PrintSession.GetIsPreviewDirty())
        {
            return;
        }
        StlModel model = PrintSession.Models.Where(m => m.GetChildren().Count > 0).ToList().FirstOrDefault(m => m.GetChildren().First().GetId3().Equals(GetId3()));
        if (model == null)
        {
            return;
        }
        if (model.supportModel == null)
        {
            return;
        }
        if (PrintSession.IsActiveTool(typeof(RequestHandler)))
        {
            foreach (SupportPoint point in model.supportModel.GetShapes().Where(p => p.IsEnabled))
            {
                point.UpdateWorldPosition(this);
                point.Reset();
            }
        }
        else if (PrintSession.IsActiveTool(typeof(SelectItemsCommand)))
        {
            foreach (Part2 part in model.supportModel.GetChildren())
            {
                part.OnPrepare(this);
            }
        }
    }

    /// <summary>
    /// Releases the shader program when shaders are in use, draws creases, and turns off the
    /// blending that Draw enabled under the same ShouldRender test.
    /// </summary>
    public virtual void PrepareDraw()
    {
        if (PrintSession.GetAppSettings().UseShader)
        {
            AppBootstrap.GetDeviceService().GlUseProgram(0);
        }
        DrawCreases();
        if (ShouldRender())
        {
            AppBootstrap.GetDeviceService().GlDisable(EnableCap.Blend);
        }
    }

    /// <summary>
    /// Draws crease lines only for a visible ConnectedMesh with at least one crease, when the
    /// crease setting is on and no interaction or active slice is running.
    /// </summary>
    public virtual void DrawCreases()
    {
        if (creasesHidden)
        {
            return;
        }
        if (!PrintSession.GetAppSettings().DrawCreases || PrintSession.History.IsInteracting)
        {
            return;
        }
        if (!(this is ConnectedMesh))
        {
            return;
        }
        if (PrintSession.IsSliceActive)
        {
            return;
        }
        if (GetCreases() == null || GetCreases().Length == 0)
        {
            return;
        }
        // Builds the line mesh once, with two local points per crease taken from its X and Y
        // vertex indices, and reuses it until it loses its layout. It is drawn with the forward
        // transform, so it follows the mesh without being rebuilt.
        if (creaseMesh == null || !creaseMesh.HasLayout())
        {
            creaseMesh = new LineMesh(StringPool.GetString(313723849));
            Vector32[] points = new Vector32[GetCreases().Length * 2];
            for (int i = 0; i < GetCreases().Length; i++)
            {
                points[i * 2] = GetVertices()[GetCreases()[i].X];
                points[i * 2 + 1] = GetVertices()[GetCreases()[i].Y];
            }
            creaseMesh.SetPoints(points);
        }
        creaseMesh.DrawSegment(GetDisplayedTransform(false), SkiaHelpers.ToHsla(PrintSession.GetAppSettings().CreaseColor));
    }

    /// <summary>
    /// Starts chain tracing from one vertex's crease list. Every crease edge that is visible and
    /// locked, whose far vertex is not yet visited, and (in upward-only mode) does not descend,
    /// starts a chain through TraceChain. All chains found are returned.
    /// </summary>
    public List<List<Edge>> TraceCreases(List<Quad2>[] creaseLists, bool[] visited, int start, bool upwardOnly, float minLength, float maxAngle, Vector32[] points, Vector32[] faceNormals)
    {
        List<List<Edge>> chains = new List<List<Edge>>();
        foreach (Quad2 crease in creaseLists[start])
        {
            GridCell edge = MakeCreaseEdge(crease.X, crease.Y, crease.Z, crease.W, faceNormals, points, minLength, maxAngle);
            if (!edge.IsVisible)
            {
                continue;
            }
            if (edge.IsLocked)
            {
                if (!upwardOnly || !(edge.GetSecond().Z < edge.GetFirst().Z))
                {
                    if (!visited[edge.Column])
                    {
                        TraceChain(chains, creaseLists, edge, visited, upwardOnly, minLength, maxAngle, points, faceNormals);
                    }
                }
            }
        }
        return chains;
    }

    /// <summary>
    /// Follows a crease chain from a start edge while exactly one qualifying continuation leaves
    /// the current vertex. It ends at a dead end or at a visited vertex. At a fork it ends the
    /// current chain and recurses into each branch, so one call can append several chains. visited
    /// is indexed by vertex.
    /// </summary>
    public void TraceChain(List<List<Edge>> chains, List<Quad2>[] creaseLists, GridCell start, bool[] visited, bool upwardOnly, float minLength, float maxAngle, Vector32[] points, Vector32[] faceNormals)
    {
        List<Edge> chain = new List<Edge>();
        chain.Add(new Edge(start));
        visited[start.Row] = true;
        if (visited[start.Column])
        {
            chains.Add(chain);
            return;
        }
        bool tracing = true;
        int current = start.Column;
        int previous = start.Row;
        // Limits a single chain to 1000 steps, so the loop always stops even if the marking never
        // reaches a visited vertex.
        int guard = 0;
        while (tracing && guard < 1000)
        {
            guard++;
            List<GridCell> candidates = new List<GridCell>();
            foreach (Quad2 crease in creaseLists[current])
            {
                // Entries in creaseLists[v] start at v, so skipping entries whose end is the
                // previous vertex keeps the trace from stepping straight back along the edge it
                // arrived on.
                if (crease.Y == previous)
                {
                    continue;
                }
                GridCell edge = MakeCreaseEdge(crease.X, crease.Y, crease.Z, crease.W, faceNormals, points, minLength, maxAngle);
                if (edge.IsVisible && edge.IsLocked)
                {
                    if (!upwardOnly || !(edge.GetSecond().Z < edge.GetFirst().Z))
                    {
                        candidates.Add(edge);
                    }
                }
            }
            if (candidates.Count == 1)
            {
                GridCell next = candidates[0];
                current = next.Column;
                previous = next.Row;
                chain.Add(new Edge(next));
                visited[next.Row] = true;
                if (visited[current])
                {
                    chains.Add(chain);
                    tracing = false;
                }
            }
            else if (candidates.Count == 0)
            {
                visited[current] = true;
                chains.Add(chain);
                tracing = false;
            }
            else
            {
                chains.Add(chain);
                tracing = false;
                visited[current] = true;
                foreach (GridCell branch in candidates.ToList())
                {
                    TraceChain(chains, creaseLists, branch, visited, upwardOnly, minLength, maxAngle, points, faceNormals);
                }
            }
        }
    }

    /// <summary>
    /// Builds one crease edge from vertex from to vertex to between faceA and faceB. Start is the
    /// normalized sum of the two stored local normals, End is the normalized sum of the supplied
    /// normals, the endpoints come from points, and Left is the edge length. Visibility is tested
    /// against the vertex of faceB opposite the edge, and the locked state comes from End.
    /// </summary>
    public GridCell MakeCreaseEdge(int from, int to, int faceA, int faceB, Vector32[] faceNormals, Vector32[] points, float minLength, float maxAngle)
    {
        Vector32 sum = default(Vector32);
        try
        {
            GridCell edge = new GridCell(from, to);
            edge.RowSpan = faceA;
            edge.ColumnSpan = faceB;
            sum = GetTriangles()[edge.RowSpan].Normal + GetTriangles()[edge.ColumnSpan].Normal;
            edge.Start = sum.Normalized();
            sum = faceNormals[edge.RowSpan] + faceNormals[edge.ColumnSpan];
            edge.End = sum.Normalized();
            edge.SetFirst(points[edge.Row]);
            edge.SetSecond(points[edge.Column]);
            sum = edge.GetSecond() - edge.GetFirst();
            edge.Left = sum.Length();
            int opposite = GetTriangles()[faceB].Vertices.SelectOther(from, to);
            edge.IsVisible = GeometryHelpers2.IsBehindPlane(ref faceNormals[edge.RowSpan], ref points[edge.Row], ref points[opposite]);
            edge.IsLocked = GeometryHelpers2.IsBelowThreshold(ref edge.End);
            return edge;
        }
        catch (Exception)
        {
        }
        // Any exception, such as an out-of-range face or vertex index, is swallowed and
        // default(GridCell) is returned instead.
        return default(GridCell);
    }

    /// <summary>
    /// Sums the world-space face areas, skipping NaN results, caches the total and clears
    /// areaDirty. A cached value is returned while the flag stays clear. Empty geometry returns 0
    /// without touching the cache.
    /// </summary>
    public virtual float ComputeMeshArea()
    {
        if (!areaDirty)
        {
            return GetSurfaceArea();
        }
        if (GetTriangles() == null || GetTriangles().Length == 0)
        {
            return 0f;
        }
        if (GetVertices() == null || GetVertices().Length == 0)
        {
            return 0f;
        }
        Vector32[] world = GetTransformedVertices();
        float area = 0f;
        float total = 0f;
        for (int i = 0; i < GetTriangles().Length; i++)
        {
            Vector32 a = world[GetTriangles()[i].Vertices.First];
            Vector32 b = world[GetTriangles()[i].Vertices.Second];
            Vector32 c = world[GetTriangles()[i].Vertices.Third];
            area = ArcGeometry.TriangleArea(ref a, ref b, ref c);
            if (!float.IsNaN(area))
            {
                total += area;
            }
        }
        SetSurfaceArea(total);
        areaDirty = false;
        return GetSurfaceArea();
    }

    /// <summary>
    /// Computes enclosed volume from local geometry with the divergence theorem: each face adds its
    /// area value times the dot of its stored normal with a corner, and the sum is divided by 6 and
    /// multiplied by the three scale factors. The result is cached until volumeDirty is set again,
    /// and empty geometry returns 0 without touching the cache.
    /// </summary>
    public virtual float ComputeVolume()
    {
        if (!volumeDirty)
        {
            return GetVolume();
        }
        if (GetTriangles() == null || GetTriangles().Length == 0)
        {
            return 0f;
        }
        if (GetVertices() == null || GetVertices().Length == 0)
        {
            return 0f;
        }
        float signedSum = 0f;
        float dot = 0f;
        float area = 0f;
        float areaSum = 0f;
        Vector32 axis = transform.Row0.GetXyz();
        float scaleX = axis.Length();
        axis = transform.Row1.GetXyz();
        float scaleY = axis.Length();
        axis = transform.Row2.GetXyz();
        float scaleZ = axis.Length();
        Vector32 work1 = Vector32.Zero;
        Vector32 work2 = Vector32.Zero;
        Vector32 work3 = Vector32.Zero;
        Triangle[] tris = GetTriangles();
        Vector32[] verts = GetVertices();
        for (int i = 0; i < GetTriangles().Length; i++)
        {
            IntTriple corners = tris[i].Vertices;
            Vector32 a = verts[corners.First];
            Vector32 b = verts[corners.Second];
            Vector32 c = verts[corners.Third];
            Vector32 normal = tris[i].Normal;
            // The dot of the unit normal with any corner is the signed distance of the face's
            // plane from the local origin. Faces facing away from the origin add and faces facing
            // it subtract, which yields the enclosed volume for a closed mesh.
            dot = normal.VectorX * a.VectorX + normal.VectorY * a.VectorY + normal.Z * a.Z;
            area = ArcGeometry.ComputeArea(ref a, ref b, ref c, ref work1, ref work2, ref work3);
            if (!float.IsNaN(area) && !float.IsNaN(dot))
            {
                signedSum += area * dot;
                areaSum += area;
            }
        }
        SetVolume(scaleX * scaleY * scaleZ * signedSum / 6f);
        volumeDirty = false;
        // areaSum is halved before it becomes the surface area, so each ComputeArea value is
        // treated as twice the face area. A dirty area is refreshed here only under uniform scale,
        // where multiplying by scaleX squared is exact.
        if (areaDirty && MathUtil.AreNear(scaleX, scaleY, 1e-05f) && MathUtil.AreNear(scaleY, scaleZ, 1e-05f))
        {
            areaDirty = false;
            SetSurfaceArea(0.5f * areaSum * scaleX * scaleX);
        }
        return GetVolume();
    }

    /// <summary>
    /// Despite its name, returns the cached support estimate. For every face whose world normal
    /// points downward it adds the mean world height of its corners times its area, so a face of
    /// area 2 at mean height 10 adds 20. The result stays cached until supportDirty is set.
    /// </summary>
    public float ComputeSurfaceArea()
    {
        if (supportDirty)
        {
            supportVolume = 0f;
            Vector32[] world = GetTransformedVertices();
            float overhangArea = 0f;
            for (int i = 0; i < GetTriangles().Length; i++)
            {
                Vector32 normal;
                TransformPointTo(ref GetTriangles()[i].Normal, out normal);
                if (normal.Z >= 0f)
                {
                    continue;
                }
                Vector32 a = world[GetTriangles()[i].Vertices[0]];
                Vector32 b = world[GetTriangles()[i].Vertices[1]];
                Vector32 c = world[GetTriangles()[i].Vertices[2]];
                float height = 0.3333333f * (a.Z + b.Z + c.Z);
                float area = GetTriangles()[i].ComputeArea(ref a, ref b, ref c);
                supportVolume += height * area;
                overhangArea += area;
            }
            // Inkjet machines add bottom layers under every downward face: layer count × downward
            // area × layer thickness, so 3 layers, area 100 and thickness 0.05 add 15.
            if (PrintSession.GetCurrentMachine().Type == MiteZa.fsettings.MachineType.Inkjet)
            {
                float bottom = PrintSession.GetCurrentMachine().InkjetSupportBottomLayers * overhangArea * PrintSession.GetCurrentPrintProfile().GetLayerThicknessMm();
                supportVolume += bottom;
            }
            supportDirty = false;
        }
        return supportVolume;
    }

    public float GetSurfaceAreaCache()
    {
        return supportVolume;
    }

    /// <summary>
    /// Stores an externally computed value and marks it valid, so the next ComputeSurfaceArea
    /// returns it without recomputing.
    /// </summary>
    public void SetSurfaceAreaCache(float value)
    {
        supportVolume = value;
        supportDirty = false;
    }

    /// <summary>
    /// Computes the local volume centroid. Each face and the origin form a tetrahedron whose signed
    /// volume is the triple product over 6 and whose centroid is (a+b+c+0)/4, and the centroids are
    /// averaged weighted by volume. A mesh whose signed volumes sum to zero, such as an empty one,
    /// divides by zero here.
    /// </summary>
    public Vector32 ComputeCentroid()
    {
        float totalVolume = 0f;
        float tetra = 0f;
        Vector32 centroid = Vector32.Zero;
        for (int i = 0; i < GetTriangles().Length; i++)
        {
            Vector32 a = GetVertices()[GetTriangles()[i].Vertices[0]];
            Vector32 b = GetVertices()[GetTriangles()[i].Vertices[1]];
            Vector32 c = GetVertices()[GetTriangles()[i].Vertices[2]];
            tetra = (a.VectorX * b.VectorY * c.Z - a.VectorX * c.VectorY * b.Z - b.VectorX * a.VectorY * c.Z + b.VectorX * c.VectorY * a.Z + c.VectorX * a.VectorY * b.Z - c.VectorX * b.VectorY * a.Z) / 6f;
            totalVolume += tetra;
            centroid.VectorX += (a.VectorX + b.VectorX + c.VectorX) / 4f * tetra;
            centroid.VectorY += (a.VectorY + b.VectorY + c.VectorY) / 4f * tetra;
            centroid.Z += (a.Z + b.Z + c.Z) / 4f * tetra;
        }
        centroid /= totalVolume;
        return centroid;
    }

    public Vector32 GetCentroid()
    {
        return TransformToWorld(ComputeCentroid());
    }

    /// <summary>
    /// Compacts the vertex array and rewrites every triangle index through the old-to-new map, so
    /// removed=[false, true, false] maps vertex 0 to 0 and vertex 2 to 1. Triangles must not still
    /// use a removed vertex, because its map entry stays 0. removedCount must match the number of
    /// true entries or the new array is sized wrongly.
    /// </summary>
    public void RemoveVertices(bool[] removed, int removedCount)
    {
        Vector32[] kept = new Vector32[GetVertices().Length - removedCount];
        int[] remap = new int[GetVertices().Length];
        int next = 0;
        for (int v = 0; v < GetVertices().Length; v++)
        {
            if (!removed[v])
            {
                remap[v] = next;
                kept[next] = GetVertices()[v];
                next++;
            }
        }
        SetVertices(kept);
        for (int face = 0; face < GetTriangles().Length; face++)
        {
            for (int k = 0; k < 3; k++)
            {
                int old = GetTriangles()[face].Vertices[k];
                GetTriangles()[face].Vertices[k] = remap[old];
            }
        }
    }

    /// <summary>
    /// Compacts the triangle array and rewrites neighbor indices through the map. Every map entry
    /// starts at -1, so a link to a removed face becomes an open edge. removedCount must equal the
    /// number of true entries.
    /// </summary>
    public void RemoveTriangles(bool[] removed, int removedCount)
    {
        Triangle[] kept = new Triangle[GetTriangles().Length - removedCount];
        int[] remap = new int[GetTriangles().Length];
        for (int i = 0; i < GetTriangles().Length; i++)
        {
            remap[i] = -1;
        }
        int next = 0;
        for (int face = 0; face < GetTriangles().Length; face++)
        {
            if (!removed[face])
            {
                remap[face] = next;
                kept[next].Normal = GetTriangles()[face].Normal;
                kept[next].Neighbors = GetTriangles()[face].Neighbors;
                kept[next].Vertices = GetTriangles()[face].Vertices;
                next++;
            }
        }
        SetTriangles(kept);
        for (int face = 0; face < GetTriangles().Length; face++)
        {
            for (int k = 0; k < 3; k++)
            {
                int old = GetTriangles()[face].Neighbors[k];
                if (old >= 0)
                {
                    GetTriangles()[face].Neighbors[k] = remap[old];
                }
                else
                {
                    GetTriangles()[face].Neighbors[k] = -1;
                }
            }
        }
    }

    /// <summary>
    /// Removes the listed faces, with duplicates ignored. First every kept neighbor's link back to
    /// a removed face is set to -1, then the survivors are compacted and their neighbor indices
    /// remapped. Because of the first pass, remapping only ever meets kept faces.
    /// </summary>
    public void RemoveTriangleList(List<int> faces)
    {
        faces = faces.Distinct().ToList();
        foreach (int face in faces)
        {
            Triangle tri = GetTriangles()[face];
            for (int k = 0; k < 3; k++)
            {
                if (tri.Neighbors[k] == -1)
                {
                    continue;
                }
                int neighbor = tri.Neighbors[k];
                for (int j = 0; j < 3; j++)
                {
                    if (GetTriangles()[neighbor].Neighbors[j] == face)
                    {
                        GetTriangles()[neighbor].Neighbors[j] = -1;
                    }
                }
            }
        }
        int[] remap = new int[GetTriangles().Length];
        Triangle[] kept = new Triangle[GetTriangles().Length - faces.Count];
        int next = 0;
        for (int face = 0; face < GetTriangles().Length; face++)
        {
            if (!faces.Contains(face))
            {
                Triangle tri = GetTriangles()[face];
                kept[next] = tri;
                remap[face] = next;
                next++;
            }
        }
        for (int i = 0; i < kept.Length; i++)
        {
            Triangle tri = kept[i];
            for (int k = 0; k < 3; k++)
            {
                if (tri.Neighbors[k] != -1)
                {
                    tri.Neighbors[k] = remap[tri.Neighbors[k]];
                }
            }
        }
        SetTriangles(kept);
    }

    /// <summary>
    /// Resolves each point to a vertex index by exact equality. Points not found are appended to
    /// the vertex array and get indices past the old end. The added points are not searched, so a
    /// point that is missing from the mesh and appears twice is appended twice.
    /// </summary>
    public List<int> FindVertexIndices(List<Vector32> points)
    {
        List<int> indices = new List<int>();
        List<Vector32> added = new List<Vector32>();
        foreach (Vector32 point in points)
        {
            int found = -1;
            for (int v = 0; v < GetVertices().Length; v++)
            {
                if (point.Equals(GetVertices()[v]))
                {
                    found = v;
                    break;
                }
            }
            if (found >= 0)
            {
                indices.Add(found);
            }
            else
            {
                indices.Add(GetVertices().Length + added.Count);
                added.Add(point);
            }
        }
        if (added.Count > 0)
        {
            Vector32[] merged = new Vector32[added.Count + GetVertices().Length];
            GetVertices().CopyTo(merged, 0);
            added.ToArray().CopyTo(merged, GetVertices().Length);
            SetVertices(merged);
        }
        return indices;
    }

    /// <summary>
    /// Appends world-space faces. Each corner is first mapped to local space, which also overwrites
    /// the caller's Triangle2 objects, then matched approximately against existing vertices and
    /// vertices added earlier in this call, and appended when nothing matches. The new triangles
    /// have no neighbors, and the adjacency caches are cleared for a lazy rebuild.
    /// </summary>
    public void AppendFaces(List<Triangle2> faces)
    {
        Triangle[] newTriangles = new Triangle[faces.Count];
        List<Vector32> added = new List<Vector32>();
        int count = 0;
        foreach (Triangle2 face in faces)
        {
            face.VertexA = TransformVertex(ref face.VertexA);
            face.VertexB = TransformVertex(ref face.VertexB);
            face.fix = TransformVertex(ref face.fix);
            face.ComputeNormal();
            int first = -1;
            int second = -1;
            int third = -1;
            // Existing vertices are searched before vertices added in this call. A corner that
            // approximately matches several existing vertices takes the lowest index.
            for (int v = 0; v < GetVertices().Length; v++)
            {
                Vector32 existing = GetVertices()[v];
                if (first == -1 && CoreExtensions.IsApproximately(face.VertexA, existing))
                {
                    first = v;
                }
                if (second == -1 && CoreExtensions.IsApproximately(face.VertexB, existing))
                {
                    second = v;
                }
                if (third == -1 && CoreExtensions.IsApproximately(face.fix, existing))
                {
                    third = v;
                }
            }
            for (int i = 0; i < added.Count; i++)
            {
                if (first == -1 && CoreExtensions.IsApproximately(face.VertexA, added[i]))
                {
                    first = i + GetVertices().Length;
                }
                if (second == -1 && CoreExtensions.IsApproximately(face.VertexB, added[i]))
                {
                    second = i + GetVertices().Length;
                }
                if (third == -1 && CoreExtensions.IsApproximately(face.fix, added[i]))
                {
                    third = i + GetVertices().Length;
                }
            }
            if (first == -1)
            {
                first = GetVertices().Length + added.Count;
                added.Add(face.VertexA);
            }
            if (second == -1)
            {
                second = GetVertices().Length + added.Count;
                added.Add(face.VertexB);
            }
            if (third == -1)
            {
                third = GetVertices().Length + added.Count;
                added.Add(face.fix);
            }
            newTriangles[count] = new Triangle(first, second, third, face.GetNormal(), -1, -1, -1);
            count++;
        }
        // The merged arrays are built before either setter runs, so the new triangles' indices,
        // which assume added vertices follow the old ones, are valid as soon as both arrays are
        // set.
        Vector32[] mergedVertices = new Vector32[added.Count + GetVertices().Length];
        GetVertices().CopyTo(mergedVertices, 0);
        added.CopyTo(mergedVertices, GetVertices().Length);
        Triangle[] mergedTriangles = new Triangle[GetTriangles().Length + newTriangles.Length];
        GetTriangles().CopyTo(mergedTriangles, 0);
        newTriangles.CopyTo(mergedTriangles, GetTriangles().Length);
        SetVertices(mergedVertices);
        SetTriangles(mergedTriangles);
        ClearAdjacency();
    }

    /// <summary>
    /// Moves every vertex to the plain average of its adjacent vertices, excluding itself. All
    /// positions are computed from the old array before it is replaced, so the result does not
    /// depend on vertex order. A vertex with no neighbors ends at the zero vector. Face normals are
    /// then recomputed.
    /// </summary>
    public void SmoothVertices()
    {
        EnsureAdjacency();
        Vector32[] smoothed = new Vector32[vertices.Length];
        for (int v = 0; v < smoothed.Length; v++)
        {
            int count = vertexNeighbors[v].Count;
            float weight = 1f / count;
            Vector32 sum = Vector32.Zero;
            for (int j = 0; j < count; j++)
            {
                sum += weight * GetVertices()[vertexNeighbors[v][j]];
            }
            smoothed[v] = sum;
        }
        SetVertices(smoothed);
        RecomputeNormals();
    }

    /// <summary>
    /// Collects each vertex used by the given faces once and smooths only those vertices.
    /// </summary>
    public void CollectFaceVertices(List<int> faces)
    {
        List<int> vertexList = new List<int>();
        foreach (int face in faces)
        {
            for (int k = 0; k < 3; k++)
            {
                CoreExtensions.AddIfMissing<int>(vertexList, triangles[face].Vertices[k]);
            }
        }
        SmoothVerticesAt(vertexList);
    }

    /// <summary>
    /// Smooths only the listed vertices. All new positions are computed before any is written, so
    /// neighbors read old positions in every step. Normals are then refreshed only for faces around
    /// those vertices.
    /// </summary>
    public void SmoothVerticesAt(List<int> vertexList)
    {
        EnsureAdjacency();
        Vector32[] smoothed = new Vector32[vertexList.Count];
        for (int i = 0; i < smoothed.Length; i++)
        {
            int vertex = vertexList[i];
            int count = vertexNeighbors[vertex].Count;
            float weight = 1f / count;
            Vector32 sum = Vector32.Zero;
            for (int j = 0; j < count; j++)
            {
                sum += weight * GetVertices()[vertexNeighbors[vertex][j]];
            }
            smoothed[i] = sum;
        }
        for (int i = 0; i < smoothed.Length; i++)
        {
            GetVertices()[vertexList[i]] = smoothed[i];
        }
        RecomputeNormalsFor(vertexList);
    }

    /// <summary>
    /// Labels vertices by ring distance from the boundary and hole loops: 0 on a loop, 1 for their
    /// neighbors, and so on up to depth, with -1 left for vertices out of reach. Both loop lists
    /// must be set. Levels above 5 are never assigned, whatever the depth.
    /// </summary>
    public int[] ComputeCreaseLevels(int depth)
    {
        EnsureAdjacency();
        int[] levels = new int[vertices.Length];
        for (int i = 0; i < levels.Length; i++)
        {
            levels[i] = -1;
        }
        foreach (List<IndexPair> loop in boundaryLoops)
        {
            PropagateCreaseLevels(levels, loop, depth);
        }
        foreach (List<IndexPair> loop in holeLoops)
        {
            PropagateCreaseLevels(levels, loop, depth);
        }
        return levels;
    }

    /// <summary>
    /// Assigns one ring per pass, from level 0 to depth. A vertex keeps the first level it
    /// receives, so labels from an earlier loop are not overwritten by a later one. Each deeper
    /// ring grows only along paths whose levels rise by exactly one from this loop's vertices.
    /// </summary>
    private void PropagateCreaseLevels(int[] levels, List<IndexPair> loop, int depth)
    {
        EnsureAdjacency();
        for (int level = 0; level < depth + 1; level++)
        {
            foreach (IndexPair edge in loop)
            {
                int start = edge.FirstIndex;
                if (level == 0)
                {
                    if (levels[start] == -1)
                    {
                        levels[start] = 0;
                    }
                }
                else if (level == 1)
                {
                    foreach (int n1 in vertexNeighbors[start])
                    {
                        if (levels[n1] == -1)
                        {
                            levels[n1] = 1;
                        }
                    }
                }
                else if (level == 2)
                {
                    foreach (int n1 in vertexNeighbors[start])
                    {
                        if (levels[n1] != 1) continue;
                        foreach (int n2 in vertexNeighbors[n1])
                        {
                            if (levels[n2] == -1)
                            {
                                levels[n2] = 2;
                            }
                        }
                    }
                }
                else if (level == 3)
                {
                    foreach (int n1 in vertexNeighbors[start])
                    {
                        if (levels[n1] != 1) continue;
                        foreach (int n2 in vertexNeighbors[n1])
                        {
                            if (levels[n2] != 2) continue;
                            foreach (int n3 in vertexNeighbors[n2])
                            {
                                if (levels[n3] == -1)
                                {
                                    levels[n3] = 3;
                                }
                            }
                        }
                    }
                }
                else if (level == 4)
                {
                    foreach (int n1 in vertexNeighbors[start])
                    {
                        if (levels[n1] != 1) continue;
                        foreach (int n2 in vertexNeighbors[n1])
                        {
                            if (levels[n2] != 2) continue;
                            foreach (int n3 in vertexNeighbors[n2])
                            {
                                if (levels[n3] != 3) continue;
                                foreach (int n4 in vertexNeighbors[n3])
                                {
                                    if (levels[n4] == -1)
                                    {
                                        levels[n4] = 4;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (level == 5)
                {
                    foreach (int n1 in vertexNeighbors[start])
                    {
                        if (levels[n1] != 1) continue;
                        foreach (int n2 in vertexNeighbors[n1])
                        {
                            if (levels[n2] != 2) continue;
                            foreach (int n3 in vertexNeighbors[n2])
                            {
                                if (levels[n3] != 3) continue;
                                foreach (int n4 in vertexNeighbors[n3])
                                {
                                    if (levels[n4] != 4) continue;
                                    foreach (int n5 in vertexNeighbors[n4])
                                    {
                                        if (levels[n5] == -1)
                                        {
                                            levels[n5] = 5;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns -1 whatever faces contains.
    /// </summary>
    public int GetNoneIndex(List<int> faces)
    {
        return -1;
    }

    /// <summary>
    /// Returns one unit direction per vertex from the supplied points. Each face's unnormalized
    /// cross product is added to its three corners, so larger faces weigh more, and the sums are
    /// normalized at the end.
    /// </summary>
    public Vector32[] ComputeVertexGradients(Vector32[] points)
    {
        Vector32[] gradients = new Vector32[vertices.Length];
        for (int face = 0; face < triangles.Length; face++)
        {
            int i0 = triangles[face].Vertices[0];
            int i1 = triangles[face].Vertices[1];
            int i2 = triangles[face].Vertices[2];
            Vector32 edge1 = points[i1] - points[i0];
            Vector32 edge2 = points[i2] - points[i0];
            Vector32 cross;
            Vector32.Cross(ref edge1, ref edge2, out cross);
            gradients[i0] += cross;
            gradients[i1] += cross;
            gradients[i2] += cross;
        }
        for (int i = 0; i < gradients.Length; i++)
        {
            gradients[i].Normalize();
        }
        return gradients;
    }

    /// <summary>
    /// Rebuilds all three caches from the current arrays: unique neighbor vertices per vertex,
    /// faces per vertex in face order, and area-weighted vertex normals. The lists are trimmed once
    /// built to keep memory down on large meshes.
    /// </summary>
    public void BuildAdjacency()
    {
        vertexNeighbors = new List<int>[vertices.Length];
        vertexTriangles = new List<int>[vertices.Length];
        for (int v = 0; v < vertices.Length; v++)
        {
            vertexNeighbors[v] = new List<int>(6);
            vertexTriangles[v] = new List<int>(6);
        }
        vertexNormals = new Vector32[vertices.Length];
        for (int face = 0; face < triangles.Length; face++)
        {
            int a = triangles[face].Vertices[0];
            int b = triangles[face].Vertices[1];
            int c = triangles[face].Vertices[2];
            if (!vertexNeighbors[a].Contains(b)) vertexNeighbors[a].Add(b);
            if (!vertexNeighbors[a].Contains(c)) vertexNeighbors[a].Add(c);
            if (!vertexNeighbors[b].Contains(a)) vertexNeighbors[b].Add(a);
            if (!vertexNeighbors[b].Contains(c)) vertexNeighbors[b].Add(c);
            if (!vertexNeighbors[c].Contains(a)) vertexNeighbors[c].Add(a);
            if (!vertexNeighbors[c].Contains(b)) vertexNeighbors[c].Add(b);
            vertexTriangles[a].Add(face);
            vertexTriangles[b].Add(face);
            vertexTriangles[c].Add(face);
            // The unnormalized cross product has length equal to twice the face area, so summing
            // it weights each face by its area before the final normalization.
            Vector32 edge1 = vertices[b] - vertices[a];
            Vector32 edge2 = vertices[c] - vertices[a];
            Vector32 cross;
            Vector32.Cross(ref edge1, ref edge2, out cross);
            vertexNormals[a] += cross;
            vertexNormals[b] += cross;
            vertexNormals[c] += cross;
        }
        for (int i = 0; i < vertexNormals.Length; i++)
        {
            vertexNormals[i].Normalize();
        }
        foreach (List<int> list in vertexNeighbors)
        {
            list.TrimExcess();
        }
        foreach (List<int> list in vertexTriangles)
        {
            list.TrimExcess();
        }
    }

    /// <summary>
    /// Checks that every link is returned. For each neighbor across edge (Vertices[k],
    /// Vertices[k+1]), the neighbor's slot for that edge must point back to this face. Faces marked
    /// removed are skipped, but a kept face linked to a removed one fails the check at once.
    /// </summary>
    public bool HasClosedEdges(bool[] removed)
    {
        int mismatches = 0;
        for (int face = 0; face < triangles.Length; face++)
        {
            if (removed != null && removed[face])
            {
                continue;
            }
            for (int k = 0; k < 3; k++)
            {
                int neighbor = triangles[face].Neighbors[k];
                if (neighbor < 0)
                {
                    continue;
                }
                if (removed != null && removed[neighbor])
                {
                    return false;
                }
                int from = triangles[face].Vertices[k];
                int to = triangles[face].Vertices[(k + 1) % 3];
                int slot = triangles[neighbor].GetEdgeIndex(from, to);
                if (triangles[neighbor].Neighbors[slot] != face)
                {
                    mismatches++;
                }
            }
        }
        return mismatches == 0;
    }

    /// <summary>
    /// Checks that every kept vertex's neighbor relation is mutual and never reaches a removed
    /// vertex. It reads vertexNeighbors directly, so the adjacency must already be built, and
    /// removed must have one entry per vertex.
    /// </summary>
    public bool IsConnected(bool[] removed)
    {
        for (int v = 0; v < GetVertices().Length; v++)
        {
            if (removed[v])
            {
                continue;
            }
            foreach (int neighbor in vertexNeighbors[v])
            {
                if (removed[neighbor])
                {
                    return false;
                }
                if (!vertexNeighbors[neighbor].Contains(v))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Rebuilds vertexNeighbors and, for each vertex, lists the directed edges leaving it whose two
    /// faces pass the normal test with limit, as (from, to, face, neighbor face). vertexTriangles
    /// and vertexNormals are left as they were. Each direction of an edge is listed at most once,
    /// the first time a face reaches it.
    /// </summary>
    public List<Quad2>[] ClassifyCreases(float limit)
    {
        vertexNeighbors = new List<int>[vertices.Length];
        List<Quad2>[] result = new List<Quad2>[vertices.Length];
        for (int v = 0; v < vertices.Length; v++)
        {
            vertexNeighbors[v] = new List<int>(6);
            result[v] = new List<Quad2>(6);
        }
        for (int face = 0; face < triangles.Length; face++)
        {
            int a = triangles[face].Vertices[0];
            int b = triangles[face].Vertices[1];
            int c = triangles[face].Vertices[2];
            int nab = triangles[face].Neighbors[0];
            int nbc = triangles[face].Neighbors[1];
            int nca = triangles[face].Neighbors[2];
            Vector32 normal = triangles[face].Normal;
            // The neighbor check is also the dedup for crease entries, so an edge already met
            // through another face is not tested again from this vertex.
            if (!vertexNeighbors[a].Contains(b))
            {
                vertexNeighbors[a].Add(b);
                if (nab != -1 && GeometryHelpers2.IsWithinDistance(limit, ref normal, ref triangles[nab].Normal))
                {
                    result[a].Add(new Quad2(a, b, face, nab));
                }
            }
            if (!vertexNeighbors[a].Contains(c))
            {
                vertexNeighbors[a].Add(c);
                if (nca != -1 && GeometryHelpers2.IsWithinDistance(limit, ref normal, ref triangles[nca].Normal))
                {
                    result[a].Add(new Quad2(a, c, face, nca));
                }
            }
            if (!vertexNeighbors[b].Contains(a))
            {
                vertexNeighbors[b].Add(a);
                if (nab != -1 && GeometryHelpers2.IsWithinDistance(limit, ref normal, ref triangles[nab].Normal))
                {
                    result[b].Add(new Quad2(b, a, face, nab));
                }
            }
            if (!vertexNeighbors[b].Contains(c))
            {
                vertexNeighbors[b].Add(c);
                if (nbc != -1 && GeometryHelpers2.IsWithinDistance(limit, ref normal, ref triangles[nbc].Normal))
                {
                    result[b].Add(new Quad2(b, c, face, nbc));
                }
            }
            if (!vertexNeighbors[c].Contains(a))
            {
                vertexNeighbors[c].Add(a);
                if (nca != -1 && GeometryHelpers2.IsWithinDistance(limit, ref normal, ref triangles[nca].Normal))
                {
                    result[c].Add(new Quad2(c, a, face, nca));
                }
            }
            if (!vertexNeighbors[c].Contains(b))
            {
                vertexNeighbors[c].Add(b);
                if (nbc != -1 && GeometryHelpers2.IsWithinDistance(limit, ref normal, ref triangles[nbc].Normal))
                {
                    result[c].Add(new Quad2(c, b, face, nbc));
                }
            }
        }
        foreach (List<int> list in vertexNeighbors)
        {
            list.TrimExcess();
        }
        foreach (List<Quad2> list in result)
        {
            list.TrimExcess();
        }
        return result;
    }

    /// <summary>
    /// Clears all three caches, so the next method that calls EnsureAdjacency rebuilds them from
    /// the current arrays.
    /// </summary>
    public void ClearAdjacency()
    {
        vertexNeighbors = null;
        vertexTriangles = null;
        vertexNormals = null;
    }

    /// <summary>
    /// Finds vertices that are local minima in world Z and lie at least a minimum height up: no
    /// neighbor is lower, not every neighbor is at the same height, and no adjacent face points
    /// straight down. Each result records whether its angle-weighted normal points up, and upward
    /// ones are kept only when includeUpward is set. Missing world points or face normals are
    /// computed here.
    /// </summary>
    public List<VertexRecord> FindFoldCandidates(Vector32[] worldPoints, Vector32[] faceNormals, bool[] marked, bool includeUpward)
    {
        EnsureAdjacency();
        List<VertexRecord> result = new List<VertexRecord>();
        if (worldPoints == null)
        {
            worldPoints = GetTransformedVertices();
        }
        if (faceNormals == null)
        {
            faceNormals = GetDisplayVertices();
        }
        // The minimum height defaults to the profile's layer thickness times 0.001, but the first
        // sliced layer's center takes its place when one exists.
        float minHeight = PrintSession.GetCurrentPrintProfile().LayerThickness * 0.001f;
        LayerInfo firstLayer = PrintSession.GetSlicer().GetItem(0);
        if (firstLayer != null)
        {
            minHeight = firstLayer.Center;
        }
        Vector32 normal = Vector32.Zero;
        int count = GetVertices().Length;
        for (int v = 0; v < count; v++)
        {
            float height = worldPoints[v].Z;
            if (height < minHeight)
            {
                continue;
            }
            bool flat = true;
            int lower = 0;
            foreach (int neighbor in vertexNeighbors[v])
            {
                float neighborHeight = worldPoints[neighbor].Z;
                if (neighborHeight < height)
                {
                    lower++;
                }
                if (neighborHeight != height)
                {
                    flat = false;
                }
            }
            // A vertex at Z=5 with neighbors at 5, 6 and 7 passes. With neighbors all at 5 it is
            // flat and skipped, and a neighbor at 4 makes it skipped as not a minimum.
            if (flat || lower > 0)
            {
                continue;
            }
            bool facingDown = false;
            foreach (int face in vertexTriangles[v])
            {
                // A face normal with Z below -0.999999 points almost straight down, and any such
                // face around the vertex rules it out.
                if (faceNormals[face].Z < -0.999999f)
                {
                    facingDown = true;
                }
            }
            if (facingDown)
            {
                continue;
            }
            ComputeVertexNormal(ref normal, v, faceNormals);
            bool upward = false;
            if (normal.Z > 0f)
            {
                upward = true;
            }
            if (includeUpward || !upward)
            {
                result.Add(new VertexRecord(v, worldPoints[v], GetVertices()[v], upward));
                if (marked != null)
                {
                    marked[v] = true;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Draws red debug lines in local coordinates on every edge whose two faces' world normals have
    /// opposite Z signs, and logs the elapsed milliseconds. It returns an empty list whatever it
    /// finds.
    /// </summary>
    public List<List<IndexPair>> HighlightBoundaries()
    {
        Stopwatch stopwatch = new Stopwatch();
        stopwatch.Start();
        Vector32[] normals = GetDisplayVertices();
        bool[,] visited = new bool[GetTriangles().Length, 3];
        for (int face = 0; face < GetTriangles().Length; face++)
        {
            for (int k = 0; k < 3; k++)
            {
                if (visited[face, k])
                {
                    continue;
                }
                visited[face, k] = true;
                if (GetTriangles()[face].Neighbors[k] == -1)
                {
                    continue;
                }
                Vector32 own = normals[face];
                Vector32 other = normals[GetTriangles()[face].Neighbors[k]];
                int from = GetTriangles()[face].Vertices[k];
                int to = GetTriangles()[face].Vertices[0];
                if (k < 2)
                {
                    to = GetTriangles()[face].Vertices[k + 1];
                }
                if (own.Z < 0f && other.Z > 0f || own.Z > 0f && other.Z < 0f)
                {
                    DebugDraw.AddPrimitive(new DimensionLine(GetVertices()[from], GetVertices()[to], SKColors.Red, null, 3f, false, false));
                }
            }
        }
        stopwatch.Stop();
        DebugDraw.LogDebugOutput(StringPool.GetString(313723826) + stopwatch.ElapsedMilliseconds.ToString());
        return new List<List<IndexPair>>();
    }

    /// <summary>
    /// Builds a new light-gray mesh of vertical walls. Along every edge where the world normals of
    /// the two faces have different Z signs, two triangles join the edge to its projection onto
    /// Z=0. Faces are marked done after processing, so each shared edge gets one wall.
    /// </summary>
    public ConnectedMesh BuildFlapMesh()
    {
        List<Triangle2> faces = new List<Triangle2>();
        bool[] done = new bool[triangles.Length];
        Vector32[] world = GetTransformedVertices();
        Vector32[] normals = GetDisplayVertices();
        for (int face = 0; face < triangles.Length; face++)
        {
            int side = Math.Sign(normals[face].Z);
            for (int k = 0; k < 3; k++)
            {
                int neighbor = GetTriangles()[face].Neighbors[k];
                // Math.Sign gives 0 for a face with normal Z exactly 0, so a vertical face next to
                // an upward or downward face also produces a wall.
                if (neighbor >= 0 && !done[neighbor] && Math.Sign(normals[neighbor].Z) != side)
                {
                    Vector32 top1 = world[GetTriangles()[face].Vertices[k]];
                    Vector32 top2 = world[GetTriangles()[face].Vertices[(k + 1) % 3]];
                    Vector32 bottom1 = new Vector32(top1.VectorX, top1.VectorY, 0f);
                    Vector32 bottom2 = new Vector32(top2.VectorX, top2.VectorY, 0f);
                    faces.Add(new Triangle2(bottom1, top1, bottom2));
                    faces.Add(new Triangle2(bottom2, top1, top2));
                }
            }
            done[face] = true;
        }
        return new ConnectedMesh(new SKColor(240, 240, 240), faces);
    }

    /// <summary>
    /// Rebuilds all neighbor links from the vertex-to-face cache. For each open edge it takes the
    /// first other face that holds both endpoints and links the two faces both ways. Where more
    /// than two faces share an edge, only that first match is linked.
    /// </summary>
    public void ConnectNeighbors()
    {
        EnsureAdjacency();
        for (int face = 0; face < GetTriangles().Length; face++)
        {
            for (int k = 0; k < 3; k++)
            {
                GetTriangles()[face].Neighbors[k] = -1;
            }
        }
        for (int face = 0; face < GetTriangles().Length; face++)
        {
            for (int k = 0; k < 3; k++)
            {
                // Slots already filled by the reverse link of an earlier face are skipped, so each
                // pair is matched once.
                if (GetTriangles()[face].Neighbors[k] != -1)
                {
                    continue;
                }
                int from = GetTriangles()[face].Vertices[k];
                int to;
                if (k == 2)
                {
                    to = GetTriangles()[face].Vertices[0];
                }
                else
                {
                    to = GetTriangles()[face].Vertices[k + 1];
                }
                int match = -1;
                foreach (int first in vertexTriangles[from])
                {
                    if (first == face)
                    {
                        continue;
                    }
                    foreach (int second in vertexTriangles[to])
                    {
                        if (second != face && first == second && match == -1)
                        {
                            match = first;
                        }
                    }
                }
                if (match != -1)
                {
                    GetTriangles()[face].Neighbors[k] = match;
                    int slot = GetTriangles()[match].GetEdgeIndex(from, to);
                    GetTriangles()[match].Neighbors[slot] = face;
                }
            }
        }
    }

    /// <summary>
    /// Groups faces reachable from each other through neighbors whose stored normals fail the
    /// IsWithinDistance test against the cosine of the crease angle, so 30 degrees gives a limit of
    /// about 0.866. Each group sums its faces' weights in Extent and its normals in Anchor, which
    /// is then normalized, and only groups with Extent above minArea are kept.
    /// </summary>
    public List<BoundingBox2> FindSmoothGroups(Vector32[] points, Vector32[] faceNormals, float minArea)
    {
        List<BoundingBox2> groups = new List<BoundingBox2>();
        float cosLimit = (float)Math.Cos(PrintSession.GetAppSettings().CreaseAngle * Math.PI / 180d);
        bool[] visited = new bool[GetTriangles().Length];
        Queue<int> queue = new Queue<int>();
        for (int start = 0; start < GetTriangles().Length; start++)
        {
            if (visited[start])
            {
                continue;
            }
            queue.Enqueue(start);
            visited[start] = true;
            BoundingBox2 group = new BoundingBox2();
            while (queue.Count > 0)
            {
                int face = queue.Dequeue();
                group.GetIndices().Add(face);
                for (int k = 0; k < 3; k++)
                {
                    int neighbor = GetTriangles()[face].Neighbors[k];
                    if (neighbor >= 0 && !visited[neighbor] && !GeometryHelpers2.IsWithinDistance(cosLimit, ref triangles[face].Normal, ref triangles[neighbor].Normal))
                    {
                        queue.Enqueue(neighbor);
                        visited[neighbor] = true;
                    }
                }
            }
            foreach (int face in group.GetIndices())
            {
                group.Extent += GetTriangles()[face].ComputeWeight(points, faceNormals[face]);
                group.Anchor += faceNormals[face];
                for (int k = 0; k < 3; k++)
                {
                    group.Min = points[GetTriangles()[start].Vertices[k]];
                }
            }
            group.Anchor.Normalize();
            if (group.Extent > minArea)
            {
                groups.Add(group);
            }
        }
        return groups;
    }

    /// <summary>
    /// Returns the normalized sum of the faces' world normals; an empty list normalizes the zero
    /// vector.
    /// </summary>
    public Vector32 SumPoints(List<int> faces)
    {
        Vector32 sum = Vector32.Zero;
        foreach (int face in faces)
        {
            sum += GetTransformedVertex(face);
        }
        sum.Normalize();
        return sum;
    }

    /// <summary>
    /// Returns the mean of the faces' world-space centroids; an empty list divides by zero.
    /// </summary>
    public Vector32 AveragePoints(List<int> faces)
    {
        Vector32 sum = Vector32.Zero;
        foreach (int face in faces)
        {
            sum += TransformToWorld(GetFaceCentroid(face));
        }
        return sum / faces.Count;
    }

    /// <summary>
    /// Finds the region's border edges, those whose neighbor is missing or outside the list, chains
    /// them into loops, and returns the world positions of the first loop's start vertices. An
    /// empty result means no loop could be formed.
    /// </summary>
    public List<Vector32> GetOuterLoop(List<int> faces)
    {
        List<IndexPair> border = new List<IndexPair>();
        byte[] inRegion = new byte[GetTriangles().Length];
        foreach (int face in faces)
        {
            // Any nonzero byte marks membership; a face outside the list stays 0 and counts as
            // outside.
            inRegion[face] = 255;
        }
        foreach (int face in faces)
        {
            IntTriple neighbors = triangles[face].Neighbors;
            IntTriple corners = triangles[face].Vertices;
            if (neighbors.First < 0 || inRegion[neighbors.First] == 0)
            {
                border.Add(new IndexPair(corners.First, corners.Second));
            }
            if (neighbors.Second < 0 || inRegion[neighbors.Second] == 0)
            {
                border.Add(new IndexPair(corners.Second, corners.Third));
            }
            if (neighbors.Third < 0 || inRegion[neighbors.Third] == 0)
            {
                border.Add(new IndexPair(corners.Third, corners.First));
            }
        }
        List<List<IndexPair>> loops = new List<List<IndexPair>>();
        GeometryHelpers.ChainSegments(border, loops);
        List<Vector32> result = new List<Vector32>();
        if (loops.Count == 0)
        {
            return result;
        }
        foreach (IndexPair edge in loops[0])
        {
            result.Add(GetWorldVertexAt(edge.FirstIndex));
        }
        return result;
    }

    /// <summary>
    /// Sums the signed solid angle that each face subtends at the local-space point and divides by
    /// 4π. For a closed mesh wound outward this is about 1 for an interior point and about 0 for an
    /// exterior one.
    /// </summary>
    public double ComputeSolidAngle(Vector32 point)
    {
        double total = 0d;
        for (int face = 0; face < GetTriangles().Length; face++)
        {
            Vector32 a = GetVertices()[GetTriangles()[face].Vertices[0]] - point;
            Vector32 b = GetVertices()[GetTriangles()[face].Vertices[1]] - point;
            Vector32 c = GetVertices()[GetTriangles()[face].Vertices[2]] - point;
            float lengthA = a.Length();
            float lengthB = b.Length();
            float lengthC = c.Length();
            float dotAB = 0f;
            float dotCB = 0f;
            float dotAC = 0f;
            Vector32.Dot(ref a, ref b, out dotAB);
            Vector32.Dot(ref c, ref b, out dotCB);
            Vector32.Dot(ref a, ref c, out dotAC);
            // For corner vectors a, b and c from the point, atan2 of the triple product a·(b×c)
            // over |a||b||c| + (a·b)|c| + (c·b)|a| + (a·c)|b| gives half the solid angle of the
            // triangle. That is why the sum is doubled before the division by 4π.
            double denominator = lengthA * lengthB * lengthC + dotAB * lengthC + dotCB * lengthA + dotAC * lengthB;
            double numerator = a.VectorX * (b.VectorY * c.Z - c.VectorY * b.Z) - a.VectorY * (b.VectorX * c.Z - c.VectorX * b.Z) + a.Z * (b.VectorX * c.VectorY - c.VectorX * b.VectorY);
            total += Math.Atan2(numerator, denominator);
        }
        return 2d * total / (4d * Math.PI);
    }

    /// <summary>
    /// Returns the full signed solid angle that one face subtends at the point, using the same
    /// half-angle formula doubled.
    /// </summary>
    public double ComputeVertexAngle(int face, ref Vector32 point)
    {
        Vector32 a = GetVertices()[GetTriangles()[face].Vertices[0]] - point;
        Vector32 b = GetVertices()[GetTriangles()[face].Vertices[1]] - point;
        Vector32 c = GetVertices()[GetTriangles()[face].Vertices[2]] - point;
        float lengthA = a.Length();
        float lengthB = b.Length();
        float lengthC = c.Length();
        double denominator = lengthA * lengthB * lengthC + Vector32.Dot(a, b) * lengthC + Vector32.Dot(c, b) * lengthA + Vector32.Dot(c, a) * lengthB;
        double numerator = a.VectorX * (b.VectorY * c.Z - c.VectorY * b.Z) - a.VectorY * (b.VectorX * c.Z - c.VectorX * b.Z) + a.Z * (b.VectorX * c.VectorY - c.VectorX * b.VectorY);
        return 2d * Math.Atan2(numerator, denominator);
    }

    #endregion

    /// <summary>
    /// Output of FloodRegion: the faces claimed, their summed area, and the edges where the flood
    /// stopped. The setters replace the lists, so callers can hand in their own.
    /// </summary>
    public sealed class RegionInfo
    {
        public float Area;
        private List<int> faces = new List<int>();
        private List<GridCell> edges = new List<GridCell>();

        public RegionInfo()
        {
        }

        public List<int> GetFaces()
        {
            return faces;
        }

        public void SetFaces(List<int> value)
        {
            faces = value;
        }

        public List<GridCell> GetEdges()
        {
            return edges;
        }

        public void SetEdges(List<GridCell> value)
        {
            edges = value;
        }
    }
}
