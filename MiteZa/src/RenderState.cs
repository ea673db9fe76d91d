/*
 * Holds render values as public fields with no methods, so any code holding an instance reads and
 * changes them directly.
 */
using System.Collections.Generic;

internal sealed class RenderState
{
    public Matrix42 Transform;
    public float Scale;
    public float Offset;
    public float Width;
    public float Height;
    public float Depth;
    public Vector32 Size;
    public float BuildHeight;
    public float UnsupportedVolume;
    public int Count;
    public bool IsEnabled;
    public float Spacing;
    /// <summary>
    /// The four list fields have no initializer, so each stays null until some code assigns it.
    /// </summary>
    public List<VertexRecord> Segments;
    public List<float> Weights;
    public List<int> Indices;
    public float Tolerance;
    public List<int> SelectedIndices;
    /// <summary>
    /// Corners start inverted so the first point merged in sets both of them.
    /// </summary>
    public Vector32 minCorner = new Vector32(float.MaxValue, float.MaxValue, float.MaxValue);
    public Vector32 maxCorner = new Vector32(float.MinValue, float.MinValue, float.MinValue);
    public Vector32 Origin = Vector32.Zero;
}
