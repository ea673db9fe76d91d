/*
 * Runs as a background task that displaces mesh surfaces with an image. LoadDisplacementMap must
 * run first: it fills densityMap, and ApplyDisplacement returns false while that field is still
 * null. For each selected model, a SectionBuilder produces one mesh, its vertices are moved along
 * the map's field, and a binding of model and mesh is added to results. The inherited stopped and
 * running flags carry the outcome. At the end, any collected results are recorded as one action in
 * the active document, and the completion callback receives the stopped flag and the results.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using MiteZa.objects;
using SkiaSharp;

internal sealed class ImageSliceTask : StyledControl, IReportSession, IDisposable
{
    /// <summary>
    /// The bound handed to ScaleToFit before the pixels are read, which limits the size of the
    /// density map built from the image.
    /// </summary>
    private static float MaxImageSize = 1500f;
    private DisplacementSettings settings;
    private DensityMap densityMap;
    /// <summary>
    /// Receives one binding per model whose displacement succeeded; everything in it is recorded as
    /// a single document action.
    /// </summary>
    private CompositeNode results;

    public ImageSliceTask(ProgressCallback progress, CompletionCallback completion, DisplacementSettings settings) : base(completion, progress)
    {
        this.settings = settings;
        results = new CompositeNode();
    }

    protected override void ExecuteCore()
    {
        // The stopwatch times the whole run, while the DebugDraw timers measure the individual
        // phases.
        Stopwatch stopwatch = new Stopwatch();
        stopwatch.Start();
        DebugDraw.RestartTimer();
        // When the map fails to load, the completion callback fires here with stopped set and the
        // run ends.
        if (!LoadDisplacementMap())
        {
            stopped = true;
            running = false;
            Style.Invoke(stopped, null, null);
            return;
        }

        DebugDraw.StopTimer(StringPool.GetString(313783209));
        foreach (StlModel model in settings.selectedObjects)
        {
            DebugDraw.RestartTimer();
            // Holds at most one list, the selected faces; the builder's regrouped version of that
            // list is read back from SectionGroups[0].
            List<List<int>> faceGroups = new List<List<int>>();
            if (settings.SelectedFaces != null)
            {
                faceGroups.Add(settings.SelectedFaces);
            }

            GetWriter()?.Invoke(ResourceStrings.ResourceText129(), 50, 100, model.Name);
            SectionBuilder builder = new SectionBuilder(null, null, new List<StlModel>() { model }, settings.MaxEdgeLength, settings.MaxTriangleCount, faceGroups);
            builder.SetActive(true);
            // A model that yields no sections stops the whole run, not just that model; bindings
            // already collected are still recorded below.
            if (builder.Sections == null || builder.Sections.Count == 0)
            {
                stopped = true;
                break;
            }

            FoldableMesh mesh = builder.Sections[0];
            List<int> selectedFaces = null;
            if (settings.SelectedFaces != null)
            {
                // These indices come from the builder rather than from settings, because
                // ApplyDisplacement uses them to index the triangles of builder.Sections[0].
                selectedFaces = builder.SectionGroups[0];
            }

            GetWriter()?.Invoke(ResourceStrings.GetText109(), 50, 100, model.Name);
            DebugDraw.StopTimer(StringPool.GetString(313783193));
            DebugDraw.RestartTimer();
            if (!ApplyDisplacement(mesh, model.GetBoundingBox(), selectedFaces))
            {
                stopped = true;
                break;
            }

            DebugDraw.StopTimer(StringPool.GetString(313783175));
            if (!stopped && mesh != null)
            {
                ItemBinding2 binding = new ItemBinding2(model, new List<FoldableMesh>() { mesh });
                results.Add(binding);
            }

            if (stopped)
            {
                break;
            }
        }

        DebugDraw.RestartTimer();
        // The document action is recorded only when at least one binding was added, so a run
        // stopped partway still keeps the models finished before the stop.
        if (results.HasChildren())
        {
            PrintSession.ActiveDocument.RecordAction(results, false);
        }

        DebugDraw.StopTimer(StringPool.GetString(313724016));
        stopwatch.Stop();
        DebugDraw.LogElapsed(StringPool.GetString(313723997), stopwatch);
        running = false;
        Style.Invoke(stopped, results, null);
    }

    /// <summary>
    /// Returns false after writing an error when the file is missing or when any exception occurs
    /// while reading or decoding; on success densityMap is set and true is returned.
    /// </summary>
    private bool LoadDisplacementMap()
    {
        if (!File.Exists(settings.DisplacementMapFilePath))
        {
            WriteError(ResourceStrings.ResourceString323());
            return false;
        }

        try
        {
            SKBitmap bitmap;
            // Paths that end with this suffix are read as bytes and decrypted with the white-label
            // value before decoding; all other paths are decoded straight from the file.
            if (settings.DisplacementMapFilePath.EndsWith(StringPool.GetString(313763184)))
            {
                bitmap = SKBitmap.Decode(CryptoHelper.DecryptBytes(File.ReadAllBytes(settings.DisplacementMapFilePath), UiTheme.GetWhiteLabel()));
            }
            else
            {
                bitmap = SKBitmap.Decode(settings.DisplacementMapFilePath);
            }

            // The bitmap is scaled down to fit MaxImageSize, and its pixel bytes are copied into
            // the density map along with its width and height; after that the bitmap is no longer
            // needed and is disposed.
            bitmap = SkiaHelpers.ScaleToFit(bitmap, MaxImageSize, true);
            byte[] pixels = SkiaHelpers.GetPixelBytes(bitmap, true);
            densityMap = new DensityMap(pixels, 1, bitmap.Width, bitmap.Height);
            bitmap.Dispose();
            return true;
        }
        catch (Exception ex)
        {
            WriteError(StringPool.GetString(313723966) + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Moves vertex copies from GetTransformedVertices along the density field, using one gradient
    /// per vertex, then writes them back into the mesh. When selectedFaces is null every vertex
    /// moves; otherwise only the vertices inside the selection move.
    /// </summary>
    private bool ApplyDisplacement(FoldableMesh mesh, BoundingBox3 bounds, List<int> selectedFaces)
    {
        if (densityMap == null)
        {
            return false;
        }

        // The gradients are computed from the same transformed vertices, so the index of each
        // gradient matches the index of its vertex.
        Vector32[] vertices = mesh.GetTransformedVertices();
        Vector32[] gradients = mesh.ComputeVertexGradients(vertices);
        int vertexCount = vertices.Length;
        float amplitude = settings.Amplitude;
        float offset = settings.Offset;
        float size = settings.Size;
        Vector32 min = bounds.GetMin();
        if (selectedFaces == null)
        {
            for (int i = 0; i < vertexCount; i++)
            {
                densityMap.MoveAlongField(ref vertices[i], ref gradients[i], size, amplitude, offset, ref min);
            }
        }
        else
        {
            // The selection branch makes three passes: it marks the selected triangles, finds the
            // boundary vertices, then moves each remaining selected vertex once.
            int triangleCount = mesh.GetTriangles().Length;
            bool[] moved = new bool[vertexCount];
            bool[] selected = new bool[triangleCount];
            bool[] boundary = new bool[vertexCount];
            Triangle[] triangles = mesh.GetTriangles();
            foreach (int face in selectedFaces)
            {
                selected[face] = true;
            }

            // Edge k of a triangle joins its corner k to corner k+1, with neighbor k across it.
            // Take a selected triangle with vertices (4,7,9) whose Neighbors.Second is an
            // unselected triangle: vertices 7 and 9 become boundary, and 4 stays free unless
            // another edge marks it. A neighbor of -1 (an open edge) marks nothing.
            foreach (int face in selectedFaces)
            {
                Triangle triangle = triangles[face];
                int neighbor0 = triangle.Neighbors.First;
                int neighbor1 = triangle.Neighbors.Second;
                int neighbor2 = triangle.Neighbors.Third;
                int vertex0 = triangle.Vertices.First;
                int vertex1 = triangle.Vertices.Second;
                int vertex2 = triangle.Vertices.Third;
                if (neighbor0 != -1 && !selected[neighbor0])
                {
                    boundary[vertex0] = true;
                    boundary[vertex1] = true;
                }

                if (neighbor1 != -1 && !selected[neighbor1])
                {
                    boundary[vertex1] = true;
                    boundary[vertex2] = true;
                }

                if (neighbor2 != -1 && !selected[neighbor2])
                {
                    boundary[vertex2] = true;
                    boundary[vertex0] = true;
                }
            }

            // Boundary vertices are never moved, so the seam shared with unselected triangles
            // keeps its position. The moved flags stop a vertex shared by several selected
            // triangles from being displaced more than once.
            foreach (int face in selectedFaces)
            {
                for (int corner = 0; corner < 3; corner++)
                {
                    int vertex = triangles[face].Vertices[corner];
                    if (!moved[vertex] && !boundary[vertex])
                    {
                        densityMap.MoveAlongField(ref vertices[vertex], ref gradients[vertex], size, amplitude, offset, ref min);
                        moved[vertex] = true;
                    }
                }
            }
        }

        // Before SetVertices stores the moved vertices, they are passed through the mesh's
        // displayed transform. Normals are then recomputed because displacement changes the
        // orientation of the faces.
        Matrix42 transform = mesh.GetDisplayedTransform(true);
        mesh.ApplyTransformTo(ref transform, vertices);
        mesh.SetVertices(vertices);
        mesh.RecomputeNormals();
        return true;
    }
}
