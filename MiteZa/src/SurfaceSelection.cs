using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using MiteZa.objects;

/// <summary>
/// Represents a set of faces on a model that is marked either as a support surface or as a
/// surface where no support is wanted, and draws it over the model.
/// </summary>
[FileType(MiteZa.io.FTypes.FSupportNoSupportSurface)]
public sealed class SurfaceSelection : Part2, IPersistable
{
    /// <summary>
    /// Indexes of the faces in the selection.
    /// </summary>
    private List<int> faces;

    /// <summary>
    /// Indicates whether the faces are marked as a support surface.
    /// </summary>
    private bool supported;

    /// <summary>
    /// Lookup set built from the face indexes.
    /// </summary>
    private HashSet<int> faceSet;

    /// <summary>
    /// Mesh used to draw the selected faces.
    /// </summary>
    private BufferedMesh mesh = new BufferedMesh(0.01f, StringPool.GetString(313572125));

    /// <summary>
    /// Initializes a new instance of the SurfaceSelection class.
    /// </summary>
    public SurfaceSelection()
    {
    }

    /// <summary>
    /// Initializes a new instance of the SurfaceSelection class with the specified support flag, label, faces and model.
    /// </summary>
    /// <param name="support">Whether the faces are marked as a support surface.</param>
    /// <param name="content">The label of the selection.</param>
    /// <param name="indexes">The indexes of the selected faces.</param>
    /// <param name="inStl">The model the faces belong to.</param>
    public SurfaceSelection(bool support, string content, List<int> indexes, StlModel inStl)
        : base(content, SKColors.LightGoldenrodYellow, inStl)
    {
        // Assign the face indexes
        SetFaces(indexes);
        // Set the support flag
        SetSupported(support);
    }

    /// <summary>
    /// Retrieves the indexes of the selected faces.
    /// </summary>
    public List<int> GetFaces()
    {
        SurfaceSelection selection = this;
        return selection.faces;
    }

    /// <summary>
    /// Sets the indexes of the selected faces.
    /// </summary>
    public void SetFaces(List<int> value)
    {
        faces = value;
    }

    /// <summary>
    /// Retrieves whether the faces are marked as a support surface.
    /// </summary>
    public bool GetSupported()
    {
        SurfaceSelection selection = this;
        return selection.supported;
    }

    /// <summary>
    /// Sets whether the faces are marked as a support surface.
    /// </summary>
    public void SetSupported(bool value)
    {
        supported = value;
    }

    /// <summary>
    /// Gets or sets the lookup set of the selected faces.
    /// </summary>
    public HashSet<int> FaceSet
    {
        get
        {
            SurfaceSelection selection = this;
            return selection.faceSet;
        }
        set
        {
            faceSet = value;
        }
    }

    /// <summary>
    /// Gets the number of properties written by this type.
    /// </summary>
    public short PropertyCount => 2;

    /// <summary>
    /// Writes the face indexes and the support flag.
    /// </summary>
    /// <param name="serializer">The writer to write to.</param>
    public void Serialize(DataWriter serializer)
    {
        // The base part is written first unless SuppressBase is set, and Deserialize reads in the
        // same order.
        if (!TypeRegistry.SuppressBase)
            base.WriteProperties(serializer);
        // Writes the property count, 2, so the reader knows how many values follow.
        TypeRegistry.ApplyDepth(serializer, PropertyCount);
        // The face list comes before the support flag, matching the read order.
        serializer.Write(GetFaces());
        serializer.Write(GetSupported());
    }

    /// <summary>
    /// Reads the face indexes and, when present, the support flag.
    /// </summary>
    /// <param name="deserializer">The reader to read from.</param>
    public void Deserialize(ISettingsReader deserializer)
    {
        if (!TypeRegistry.SuppressBase)
            base.ReadProperties(deserializer);
        // This restores the depth that decides below whether the support flag is present.
        TypeRegistry.LoadDepth(deserializer);
        // Retrieve the face indexes
        SetFaces(deserializer.GetIntList());
        // When the depth is zero, the flag is not read and supported keeps its current value,
        // which is false on a new instance.
        if (TypeRegistry.NestingDepth == 0)
            return;
        // Retrieve the support flag
        SetSupported(deserializer.GetBool());
    }

    /// <summary>
    /// Creates a copy of the selection for the specified model, with its own face list and drawing mesh.
    /// </summary>
    /// <param name="objEst">The model to associate with the copy.</param>
    /// <returns>The copy.</returns>
    public override Part2 CloneWith(StlModel objEst)
    {
        // MemberwiseClone is shallow, so faceSet is still shared with the original. Only the face
        // list and the mesh are replaced below.
        var copy = (SurfaceSelection)MemberwiseClone();
        copy.Style = objEst;
        // ToList makes a separate list, so changing the copy's faces leaves the original's alone.
        copy.SetFaces(GetFaces().ToList());
        // The copy gets its own mesh so that drawing or disposing one does not touch the other's
        // buffers.
        copy.mesh = new BufferedMesh(0.01f, StringPool.GetString(313572331));
        return copy;
    }

    /// <summary>
    /// Determines whether the specified face index is in the selection.
    /// </summary>
    /// <param name="index">The face index to look up.</param>
    /// <returns>true if the face is selected; otherwise, false.</returns>
    public bool ContainsFace(int index)
    {
        // Return false if indexes are unallocated or empty
        if (GetFaces() == null || GetFaces().Count == 0) return false;
        // Build the lookup set on first use
        if (FaceSet == null)
            FaceSet = new HashSet<int>(GetFaces());
        // Return whether the index is found
        return FaceSet.Contains(index);
    }

    /// <summary>
    /// Determines whether the face indexes are allocated and contain at least one element.
    /// </summary>
    /// <returns>true if there is at least one face; otherwise, false.</returns>
    public bool HasFaces()
    {
        // Return false if the indexes are not allocated
        if (GetFaces() == null)
            return false;
        // Return false if the list of indexes is empty
        if (GetFaces().Count == 0)
            return false;
        // Return true
        return true;
    }

    /// <summary>
    /// Determines whether the specified face may carry supports.
    /// </summary>
    /// <param name="faceIndex">The index of the face to check.</param>
    /// <returns>For a support surface with faces, whether the face is in it; otherwise, whether the face is not in it.</returns>
    public bool CanSelectFace(int faceIndex)
    {
        // A support surface allows only its own faces
        if (GetSupported() && GetFaces().Count > 0)
            return ContainsFace(faceIndex);
        // A no-support surface excludes its faces
        return !ContainsFace(faceIndex);
    }

    /// <summary>
    /// Draws nothing for this kind of part.
    /// </summary>
    public override void Draw(FoldableMesh model, List<SupportPoint> points, float first, float second, bool firstFlag, float third, bool secondFlag, float fourth, Vector32[] positions, Vector32[] directions, float[] values = null, bool[] flags = null)
    {
    }

    /// <summary>
    /// Determines whether the drawing mesh carries the specified pick identifier.
    /// </summary>
    /// <param name="vertexIndex">The pick identifier.</param>
    /// <returns>true if it matches; otherwise, false.</returns>
    public override bool HitTest(uint vertexIndex)
    {
        SurfaceSelection selection = this;
        return ((IPickable)selection.mesh).HasFlag(vertexIndex);
    }

    /// <summary>
    /// Builds the drawing mesh from the selected faces of the model when needed and draws it.
    /// </summary>
    /// <param name="context">The model whose faces are selected.</param>
    public override void OnPrepare(FoldableMesh context)
    {
        // A hidden selection neither builds nor draws its mesh.
        if (!IsVisible())
            return;
        // Build the mesh if it has no geometry yet
        if (!mesh.HasLayout())
        {
            int faceNumber, corner;
            // Each face gets three vertices and one normal. For example, 4 faces give 12 vertices
            // and 4 normals.
            Vector32[] vertices = new Vector32[GetFaces().Count * 3];
            Vector32[] normals = new Vector32[GetFaces().Count];
            for (faceNumber = 0; faceNumber < GetFaces().Count; faceNumber++)
            {
                int faceIndex = GetFaces()[faceNumber];
                // Every face index must be a valid position in the model's triangle array.
                normals[faceNumber] = context.GetTriangles()[faceIndex].Normal;
                for (corner = 0; corner < 3; corner++)
                    vertices[faceNumber * 3 + corner] = context.GetVertices()[context.GetTriangles()[faceIndex].Indices[corner]];
            }
            mesh.SetGeometry(vertices, normals);
        }
        // Render the mesh
        if (!PrintSession.PickingMode)
        {
            // Blending is on while the half-transparent color is drawn and is turned off
            // afterwards so later draws are not affected.
            AppBootstrap.GetDeviceService().Enable(EnableCap.Blend);
            // An alpha of 0.5 lets the model show through the marked faces.
            ServiceLocator.GetSlicerManager().ApplyOptions(context.GetDisplayedTransform(false), SkiaHelpers.ToHslaWithAlpha(GetSurfaceColor(), 0.5f), true, false, false);
            mesh.RenderFrame();
            ServiceLocator.GetSlicerManager().ResetProgram();
            AppBootstrap.GetDeviceService().Disable(EnableCap.Blend);
        }
    }

    /// <summary>
    /// Gets the color of the surface, taking into account support, selection and hover states.
    /// </summary>
    /// <returns>The color to draw the surface with.</returns>
    private SKColor GetSurfaceColor()
    {
        // Start with the color for a no-support surface
        SKColor color = PrintSession.GetAppSettings().NoSupportSurfaceColor;
        // Use the support surface color for a support surface
        if (GetSupported())
            color = PrintSession.GetAppSettings().SupportSurfaceColor;
        // Use the selection color when selected
        if (IsSelected())
            color = PrintSession.GetAppSettings().SelectionColor;
        // Shift the color when the surface is under the pointer
        if (HitTest(AppBootstrap.GetMainForm().Viewport.hoveredId))
        {
            // On hover the channels are offset by 30 so that the surface stands out from its
            // normal or selected color.
            color = SkiaHelpers.OffsetChannels(color, 30);
        }
        return color;
    }

    /// <summary>
    /// Queues the drawing mesh for release.
    /// </summary>
    public override void Dispose()
    {
        // The mesh is queued instead of being freed here, so its release happens wherever the
        // queue is processed.
        GlHelper.Enqueue(mesh);
    }
}
