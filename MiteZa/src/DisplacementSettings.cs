/*
 * Holds the user options for a displacement operation: a map file path, size, amplitude, offset,
 * maximum edge length, maximum triangle count and a list of selected face indices. Each property
 * is a plain pass-through tagged with an attribute carrying its display bounds and unit.
 */
using System.Collections.Generic;

internal sealed class DisplacementSettings : PartSelector
{
    /// <summary>
    /// This stays null until `SelectedFaces` is assigned.
    /// </summary>
    private List<int> _selectedFaces;
    private string _displacementMapFilePath = StringPool.GetString(313784304);
    /// <summary>
    /// The numeric attribute arguments follow the same pattern throughout, for example Size from 1
    /// to 100 in steps of 0.01 mm.
    /// </summary>
    private float _size = 10f;
    private float _amplitude = 10f;
    private float _offset = 10f;
    private float _maxEdgeLength = 1f;
    private int _maxTriangleCount = 50000000;

    [PropertyTextBinder("DisplacementMapFilePath", null)]
    public string DisplacementMapFilePath
    {
        get { return _displacementMapFilePath; }
        set { _displacementMapFilePath = value; }
    }

    [FloatOption("Size", null, 1f, 100f, 0.01f, "mm")]
    public float Size
    {
        get { return _size; }
        set { _size = value; }
    }

    [FloatOption("Amplitude", null, 0f, 5f, 0.01f, "mm")]
    public float Amplitude
    {
        get { return _amplitude; }
        set { _amplitude = value; }
    }

    [FloatOption("Offset", null, -1f, 1f, 0.01f, "mm")]
    public float Offset
    {
        get { return _offset; }
        set { _offset = value; }
    }

    [FloatOption("MaxEdgeLength", null, 0.5f, 1f, 0.01f, "mm")]
    public float MaxEdgeLength
    {
        get { return _maxEdgeLength; }
        set { _maxEdgeLength = value; }
    }

    /// <summary>
    /// The count runs from 100,000 to 50,000,000 triangles in steps of 100,000, and the default
    /// matches the upper bound.
    /// </summary>
    [IntRange("MaxTriangleCount", null, 100000, 50000000, 100000, "triangles", false)]
    public int MaxTriangleCount
    {
        get { return _maxTriangleCount; }
        set { _maxTriangleCount = value; }
    }

    [IntListValidator("SelectedFaces", null)]
    public List<int> SelectedFaces
    {
        get { return _selectedFaces; }
        set { _selectedFaces = value; }
    }
}
