/// <summary>
/// Base class for meshes stored as flat triangle lists, where each three entries of Vertices2 form
/// one triangle. Subclasses implement Build and Render. ComputeNormals gives each triangle one face
/// normal. BuildAdjacency turns those normals into Faces with welded vertices and neighbor links.
/// ResetState uploads the vertices and normals into GPU buffers and a vertex array. Apply deletes
/// the vertex array, applies both buffers and sets NeedsRebuild again.
/// </summary>
internal abstract class RenderableMesh : IResettable
{
    public static bool IsRendering;
    private string groupName;
    public VertexBuffer<Vector32> VertexBuffer;
    public VertexBuffer<Vector32> NormalBuffer;
    protected Vector32[] Vertices2;
    protected Vector32[] Normals;
    protected Vector32[] Adjacency;
    protected Triangle[] Faces;

    public abstract void Build();

    public abstract void Render(Matrix42 matrix, ColorValue color, uint pickId, RenderPass pass);

    /// <summary>
    /// -1 means that no vertex array exists. Apply checks for this value before it deletes the
    /// array.
    /// </summary>
    protected int BufferId = -1;
    protected bool NeedsRebuild = true;

    public RenderableMesh(string name)
    {
        SetGroupName(name);
    }

    public string GetGroupName()
    {
        return groupName;
    }

    public void SetGroupName(string name)
    {
        groupName = name;
    }

    public int GetFaceCount()
    {
        return Faces.Length;
    }

    public int GetVertexCount()
    {
        return Vertices2.Length;
    }

    public int GetAdjacencyCount()
    {
        return Adjacency.Length;
    }

    protected void ComputeNormals()
    {
        // Normals has one entry per vertex, so it lines up with Vertices2 in the normal buffer.
        // Vertices left over beyond a multiple of three are never written: 7 vertices give 2
        // triangles, and Normals[6] is never assigned.
        Normals = new Vector32[Vertices2.Length];
        Vector32 normal = Vector32.Zero;
        for (int i = 0; i < Vertices2.Length / 3; i++)
        {
            Vector32 edge1 = Vertices2[i * 3 + 1] - Vertices2[i * 3];
            Vector32 edge2 = Vertices2[i * 3 + 2] - Vertices2[i * 3];
            // The cross product is not normalized, so its length is twice the triangle's area. All
            // three corners receive the same normal.
            Vector32.Cross(ref edge1, ref edge2, out normal);
            Normals[i * 3] = normal;
            Normals[i * 3 + 1] = normal;
            Normals[i * 3 + 2] = normal;
        }
    }

    public virtual void BuildAdjacency()
    {
        Faces = new Triangle[Vertices2.Length / 3];
        // The loop bound reads Normals, so ComputeNormals must run before this method.
        for (int i = 0; i < Normals.Length / 3; i++)
        {
            Faces[i].Normal = Normals[i * 3];
        }
        // 0.0001 is the weld tolerance passed for merging vertices. LinkNeighbors runs only after
        // welding has produced Adjacency.
        Adjacency = ConnectedMesh.WeldUniqueVertices(Faces, Vertices2, 0.0001f);
        ConnectedMesh.LinkNeighbors(Faces);
    }

    public virtual void ResetState()
    {
        VertexBuffer = new VertexBuffer<Vector32>(Vertices2);
        VertexBuffer.ResetState();
        NormalBuffer = new VertexBuffer<Vector32>(Normals);
        NormalBuffer.ResetState();
        AppBootstrap.GetDeviceService().GlGenVertexArrays(1, out BufferId);
        AppBootstrap.GetDeviceService().GlBindVertexArray(BufferId);
        VertexBuffer.Bind();
        // Attribute 0 reads positions and attribute 1 reads normals, three floats each, with a
        // stride of Vector32.SizeInBytes. Each pointer call applies to whichever buffer is bound
        // at that moment, so each Bind must come first.
        AppBootstrap.GetDeviceService().GlVertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, Vector32.SizeInBytes, 0);
        AppBootstrap.GetDeviceService().GlEnableVertexAttribArray(0);
        NormalBuffer.Bind();
        AppBootstrap.GetDeviceService().GlVertexAttribPointer(1, 3, VertexAttribPointerType.Float, false, Vector32.SizeInBytes, 0);
        AppBootstrap.GetDeviceService().GlEnableVertexAttribArray(1);
        // The vertex array is unbound before the array buffer, so unbinding the buffer does not
        // change the state the vertex array recorded.
        AppBootstrap.GetDeviceService().GlBindVertexArray(0);
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, 0);
        NeedsRebuild = false;
    }

    public virtual void Apply()
    {
        // Off the main thread, Apply returns without any GL call and leaves NeedsRebuild
        // unchanged.
        if (!SelectionHelper.IsOnMainThread())
        {
            return;
        }
        if (BufferId != -1)
        {
            AppBootstrap.GetDeviceService().GlDeleteVertexArray(BufferId);
            BufferId = -1;
        }
        NormalBuffer.Apply();
        VertexBuffer.Apply();
        Invalidate();
    }

    public void Invalidate()
    {
        NeedsRebuild = true;
    }
}
