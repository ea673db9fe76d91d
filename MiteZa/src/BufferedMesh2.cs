/*
 * Draws many coloured copies of one shared source mesh with a single instanced OpenGL call, and
 * also holds two helpers: a builder for box-crossing grid lines and a reversible add-or-remove
 * change to a structure model. SetData stores per-instance colour arrays and the source mesh and
 * sets needsUpload. Every draw path ends in LineRenderCore. It calls ResetState to build a vertex
 * array when none exists or an upload is pending, then draws the source vertices once per
 * instance. ResetState frees old GL names through Apply and drops the colour arrays after upload.
 * Serialization stores only instanceCount after the base properties.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;

[FileType(MiteZa.io.FTypes.FGeometryInstanced)]
internal sealed class BufferedMesh2 : FoldableMesh, IPersistable
{
    /// <summary>
    /// Per-instance colours, one entry per drawn copy. Its length sets instanceCount, and
    /// ResetState nulls it after upload, so it only holds data between SetData and the next upload.
    /// </summary>
    private ColorValue[] instanceColors;
    private ColorValue[] instanceOverlayColors;
    private int instanceCount;
    /// <summary>
    /// Its vertex and normal buffers feed attributes 0 and 1. While it is null, triangle counts are
    /// 0 and ResetState returns at once.
    /// </summary>
    private RenderableMesh sourceMesh;
    public ShapeKind? SourceColor = null;
    /// <summary>
    /// GL buffer names for the instance colours. -1 means none is allocated, which Apply checks
    /// before deleting.
    /// </summary>
    private int colorBufferId = -1;
    private int overlayBufferId = -1;

    public BufferedMesh2()
    {
    }

    /// <summary>
    /// The mesh's own geometry is left empty because drawing reads the source mesh's buffers. The
    /// gumball allows free scaling with rotation switched off.
    /// </summary>
    public BufferedMesh2(SKColor color) : base(color)
    {
    	SetVertices(new Vector32[0]);
    	SetTriangles(new Triangle[0]);
    	gumballFlags = new GumballFlags(true, false, false, false);
    	gumballFlags.ScaleFree = true;
    	gumballFlags.RotateEnabled = false;
    }

    public BufferedMesh2 Copy()
    {
    	var copy = (BufferedMesh2)CloneCore();

    	return copy;
    }

    protected override FoldableMesh CloneCore()
    {
    	var copy = (BufferedMesh2)base.CloneCore();

    	return copy;
    }

    public short PropertyCount
    {
    	get
    	{
    		return 1;
    	}
    }

    /// <summary>
    /// Writes base properties unless the registry skips them, then the property count, then
    /// instanceCount. DeserializeState reads in exactly this order.
    /// </summary>
    public void WriteData(DataWriter writer)
    {
    	if (!TypeRegistry.SkipBaseData)
    	{
    		base.WriteProperties(writer);//保存数据
    	}

    	TypeRegistry.ApplyDepth(writer, PropertyCount);//保存当前类中属性个数

    	writer.Write(instanceCount);
    }

    public void DeserializeState(ISettingsReader reader)
    {
    	if (!TypeRegistry.SkipBaseData)
    	{
    		base.ReadProperties(reader);
    	}

    	TypeRegistry.LoadDepth(reader);

    	// Only the count is restored. The colour arrays and the source mesh come back only through
    	// SetData.
    	instanceCount = reader.GetInt();

    	Invalidate();
    }

    /// <summary>
    /// Instance count times source face count, e.g. 3 instances of a 12-face mesh gives 36.
    /// </summary>
    public override int CountTriangles()
    {
    	var triangles = sourceMesh == null ? 0 : instanceCount * sourceMesh.GetFaceCount();

    	return triangles;
    }

    public override float ComputeMeshArea()
    {
    	return 0;
    }

    public override float ComputeVolume()
    {
    	return 0;
    }

    /// <summary>
    /// Keeps the given array references and flags needsUpload so the next draw rebuilds the GL
    /// objects. colors.Length becomes the instance count, so colors cannot be null.
    /// </summary>
    public void SetData(ColorValue[] colors, ColorValue[] overlayColors, RenderableMesh mesh, ShapeKind kind)
    {
    	SourceColor = kind;
    	instanceColors = colors;
    	instanceOverlayColors = overlayColors;
    	sourceMesh = mesh;
    	instanceCount = colors.Length;
    	this.needsUpload = true;
    }

    /// <summary>
    /// Deletes any old vertex array through Apply, then binds source positions and normals as
    /// attributes 0 and 1. It uploads the colours to attribute 2 and the optional overlay to
    /// attribute 3, both with divisor 1, so each value advances once per instance instead of once
    /// per vertex.
    /// </summary>
    public override void ResetState()
    {
    	if (instanceColors == null || sourceMesh == null)
    	{
    		return;
    	}

    	if (elementBufferId != -1)
    	{
    		this.Apply();
    	}

    	AppBootstrap.GetDeviceService().GlGenVertexArrays(1, out elementBufferId);
    	AppBootstrap.GetDeviceService().GlBindVertexArray(elementBufferId);

    	sourceMesh?.VertexBuffer.Bind();

    	AppBootstrap.GetDeviceService().GlEnableVertexAttribArray(0);
    	AppBootstrap.GetDeviceService().GlVertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, Vector32.SizeInBytes, 0);

    	sourceMesh?.NormalBuffer.Bind();

    	AppBootstrap.GetDeviceService().GlEnableVertexAttribArray(1);
    	AppBootstrap.GetDeviceService().GlVertexAttribPointer(1, 3, VertexAttribPointerType.Float, false, Vector32.SizeInBytes, 0);

    	colorBufferId = AppBootstrap.GetDeviceService().GlGenBuffer();
    	AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, colorBufferId);
    	AppBootstrap.GetDeviceService().GlBufferData<ColorValue>(BufferTarget.ArrayBuffer, new IntPtr(instanceColors.Length * ColorValue.SizeInBytes), instanceColors, BufferUsageHint.StaticDraw);
    	AppBootstrap.GetDeviceService().GlEnableVertexAttribArray(2);
    	AppBootstrap.GetDeviceService().GlVertexAttribPointer(2, 4, VertexAttribPointerType.Float, false, ColorValue.SizeInBytes, 0);
    	AppBootstrap.GetDeviceService().GlVertexAttribDivisor(2, 1);

    	if (instanceOverlayColors != null)
    	{
    		overlayBufferId = AppBootstrap.GetDeviceService().GlGenBuffer();
    		AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, overlayBufferId);
    		AppBootstrap.GetDeviceService().GlBufferData<ColorValue>(BufferTarget.ArrayBuffer, new IntPtr(instanceOverlayColors.Length * ColorValue.SizeInBytes), instanceOverlayColors, BufferUsageHint.StaticDraw);
    		AppBootstrap.GetDeviceService().GlEnableVertexAttribArray(3);
    		AppBootstrap.GetDeviceService().GlVertexAttribPointer(3, 4, VertexAttribPointerType.Float, false, ColorValue.SizeInBytes, 0);
    		AppBootstrap.GetDeviceService().GlVertexAttribDivisor(3, 1);
    	}

    	// Unbinding leaves no array current, so later GL calls elsewhere cannot alter this vertex
    	// array's setup.
    	AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, 0);
    	AppBootstrap.GetDeviceService().GlBindVertexArray(0);

    	// With the arrays dropped, a later ResetState returns at once until SetData supplies new
    	// ones.
    	needsUpload = false;
    	instanceColors = null;
    	instanceOverlayColors = null;
    }

    public override void RenderBuffers() => LineRenderCore();
    /// <summary>
    /// Rebuilds when no vertex array exists or an upload is pending. It then draws the source
    /// vertex count as a triangle list once for each instance.
    /// </summary>
    private void LineRenderCore()
    {
    	if (elementBufferId == -1 || needsUpload)
    	{
    		this.ResetState();
    	}

    	AppBootstrap.GetDeviceService().GlBindVertexArray(elementBufferId);

    	// Stays 0 without a source mesh, so the draw call emits nothing.
    	int drawStarIndex = 0;

    	if (sourceMesh != null)
    	{
    		drawStarIndex = sourceMesh.GetVertexCount();
    	}

    	AppBootstrap.GetDeviceService().GlDrawArraysInstanced(PrimitiveType.Triangles, 0, drawStarIndex, instanceCount);

    	AppBootstrap.GetDeviceService().GlBindVertexArray(0);
    }

    public void RenderImmediate()
    {
        sourceMesh?.Render(Matrix42.Identity, SkiaHelpers.ToHsla(GetDisplayColor()), 0u, RenderPass.Normal);
        LineRenderCore();
        ServiceLocator.ClearCache();
    }

    /// <summary>
    /// Renders the source mesh with the pending transform, then the instanced copies, then clears
    /// the service cache. RenderImmediate does the same with an identity transform and the normal
    /// pass.
    /// </summary>
    public override void Draw(BoundingBox3 camera = null, ImageFilter? filter = default, BaseGlTexture texture = null)
    {
    	sourceMesh?.Render(pendingTransform, SkiaHelpers.ToHsla(GetDisplayColor()), 0u, PrintSession.SliceMode);

    	this.LineRenderCore();
    	ServiceLocator.ClearCache();
    }

    /// <summary>
    /// Gives the same product as CountTriangles, or 0 without a source mesh.
    /// </summary>
    public override int GetId()
    {
    	if (sourceMesh != null)
    	{
    		return instanceCount * sourceMesh.GetFaceCount();
    	}

    	return 0;
    }

    /// <summary>
    /// Pick pass: makes this item the pick target, renders the source mesh with its pick flags and
    /// base colour, then draws the instanced copies.
    /// </summary>
    public override void Reset()
    {
    	IPickable pickable = this;
    	pickable.SetPick();

    	sourceMesh?.Render(Matrix42.Identity, SkiaHelpers.ToHsla(GetColor()), pickable.GetFlags(), RenderPass.Pick);

    	this.LineRenderCore();
    	ServiceLocator.ClearCache();
    }

    /// <summary>
    /// Marks every GL name unallocated without deleting anything, which makes the next draw
    /// rebuild.
    /// </summary>
    public override void ResetFoldState()
    {
    	colorBufferId = -1;
    	overlayBufferId = -1;
    	this.elementBufferId = -1;
    }

    /// <summary>
    /// 释放opengl资源
    /// </summary>
    public override void Apply()
    {
    	var device = AppBootstrap.GetDeviceService();

    	if (colorBufferId != -1)
    	{
    		device.GlDeleteBuffer(colorBufferId);
    	}
    	if (overlayBufferId != -1)
    	{
    		device.GlDeleteBuffer(overlayBufferId);
    	}
    	if (elementBufferId != -1)
    	{
    		device.GlDeleteVertexArray(elementBufferId);
    	}

    	// With the names reset to -1, a second call deletes nothing.
    	this.ResetFoldState();
    }
}  

/// <summary>
/// Builds line segments crossing a box on a regular grid, in three families parallel to X, Y and Z.
/// StartPoints[i] and EndPoints[i] form one segment.
/// </summary>
internal sealed class SurfaceGridBuilder
{
    public List<Vector32> StartPoints;
    public List<Vector32> EndPoints;
    private Vector32 minCorner;
    private Vector32 maxCorner;
    private float spacing;

    public SurfaceGridBuilder(Vector32 min, Vector32 max, float step)
    {
        minCorner = min;
        maxCorner = max;
        spacing = step;
        StartPoints = new List<Vector32>();
        EndPoints = new List<Vector32>();
        BuildPoints();
    }

    /// <summary>
    /// Lines sit at half-step offsets inside the box and extend half a step past each face. E.g.
    /// min 0, max 10, step 2 gives coordinates 1, 3, 5, 7, since 9 fails the test against 10 - 1.
    /// </summary>
    private void BuildPoints()
    {
        //YZ面
        for (float y = minCorner.Y + spacing / 2; y < maxCorner.Y - spacing / 2; y += spacing)
        {
            for (float z = minCorner.Z + spacing / 2; z < maxCorner.Z - spacing / 2; z += spacing)
            {
                Vector32 start = new Vector32(minCorner.X - spacing / 2, y, z);
                Vector32 end = new Vector32(maxCorner.X + spacing / 2, y, z);

                StartPoints.Add(start);
                EndPoints.Add(end);
            }
        }

        //XZ面
        for (float x = minCorner.X + spacing / 2; x < maxCorner.X - spacing / 2; x += spacing)
        {
            for (float z = minCorner.Z + spacing / 2; z < maxCorner.Z - spacing / 2; z += spacing)
            {
                Vector32 start = new Vector32(x, minCorner.Y - spacing / 2, z);
                Vector32 end = new Vector32(x, maxCorner.Y + spacing / 2, z);

                StartPoints.Add(start);
                EndPoints.Add(end);
            }
        }

        //XY面
        for (float x = minCorner.X + spacing / 2; x < maxCorner.X - spacing / 2; x += spacing)
        {
            for (float y = minCorner.Y + spacing / 2; y < maxCorner.Y - spacing / 2; y += spacing)
            {
                Vector32 start = new Vector32(x, y, minCorner.Z - spacing / 2);
                Vector32 end = new Vector32(x, y, maxCorner.Z + spacing / 2);

                StartPoints.Add(start);
                EndPoints.Add(end);
            }
        }
    }

    /// <summary>
    /// Transforms both ends of each segment in place. The two lists have equal length by
    /// construction.
    /// </summary>
    public void TransformPoints(Matrix42 matrix)
    {
        for (int i = 0; i < StartPoints.Count; i++)
        {
            StartPoints[i] = Vector32.Transform(StartPoints[i], matrix);
            EndPoints[i] = Vector32.Transform(EndPoints[i], matrix);
        }
    }
}

/// <summary>
/// Adds or removes one set of nodes, beams and connections on Target, depending on isRemoval.
/// </summary>
public sealed class SceneItemGroup : Timestamp, IProgressReporter
{
    public StructureModel Target;
    public List<Beam> Edges;
    public List<BeamNode> Solids;
    public List<BeamElement> Notes;
    private bool isRemoval;

    /// <summary>
    /// Null lists become empty ones, so the loops and HasContent never meet null.
    /// </summary>
    public SceneItemGroup(StructureModel target, List<BeamNode> nodes = null, List<Beam> beams = null, List<BeamElement> elements = null, bool removal = false)
    {
        Target = target;
        isRemoval = removal;
        Solids = nodes ?? new List<BeamNode>();
        Edges = beams ?? new List<Beam>();
        Notes = elements ?? new List<BeamElement>();
    }

    public bool HasContent()
    {
        if (Edges.Count > 0) return true;
        if (Solids.Count > 0) return true;
        return Notes.Count > 0;
    }

    /// <summary>
    /// Applies the change, Advance applies its opposite, and Complete repeats Begin. Each call
    /// queues the model's scene object for saving and updating.
    /// </summary>
    public void Begin()
    { 
        if (isRemoval)
        {
            RemoveAll();
        }
        else
        {
            AddAll();
        }
        PrintSession.ActiveDocument.AddPendingSave(Target.GetSceneObject());
        PrintSession.ActiveDocument.AddPendingUpdate(Target.GetSceneObject());
    }

    public void Advance()
    {
        if (isRemoval)
        {
            AddAll();
        }
        else
        {
            RemoveAll();
        }
        PrintSession.ActiveDocument.AddPendingSave(Target.GetSceneObject());
        PrintSession.ActiveDocument.AddPendingUpdate(Target.GetSceneObject());
    }

    public void Complete()
    {
        Begin();
    }

    private void AddAll()
    {
        foreach (BeamNode node in Solids)
        {
            Target.AddNode(node);
        }

        foreach (Beam beam in Edges)
        {
            Target.AddBeam(beam);
        }

        foreach (BeamElement element in Notes)
        {
            Target.AddConnection(element);
        }
    }

    /// <summary>
    /// Removes connections, then beams, then nodes, the reverse of the order AddAll uses.
    /// </summary>
    private void RemoveAll()
    {
        foreach (BeamElement element in Notes)
        {
            Target.RemoveConnection(element);
        }

        foreach (Beam beam in Edges)
        {
            Target.RemoveBeam(beam);
        }

        foreach (BeamNode node in Solids)
        {
            Target.RemoveNode(node);
        }
    }

    public string GetStatusText()
    {
        // Builds the status line from a pooled prefix string followed by the scene object's name.
        var text = StringPool.GetString(313783626) + Target.GetSceneObject().Name;

        return text;
    }

    /// <summary>
    /// Removal groups take the buffer's selected lists, and other groups take its pending lists.
    /// </summary>
    internal void MergeFrom(ItemBuffer buffer)
    {
        if (isRemoval)
        {
            Solids.AddRange(buffer.selectedEdges);
            Edges.AddRange(buffer.selectedNodes);
            Notes.AddRange(buffer.selectedGroups);
        }
        else
        {
            Solids.AddRange(buffer.pendingEdges);
            Edges.AddRange(buffer.pendingNodes);
            Notes.AddRange(buffer.pendingGroups);
        }
    }

}
