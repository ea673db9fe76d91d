using SkiaSharp;

/// <summary>
/// Rectangular box standing on the centre of its bottom face at position and reaching up to the
/// centre of its top face at position_up; width runs along X and depth along Y of the box frame
/// (X/Y of the scene when the axis is vertical). Test patterns and grids build their pillars and
/// bars from it.
/// </summary>
[FileType(MiteZa.io.FTypes.FBox)]
internal sealed class BoxShape : FoldableMesh, IPersistable
{
    public BoxShape(SKColor color, Vector32 position, Vector32 position_up, float width, float depth, bool unusedFirst = false, bool unusedSecond = false) : base(color)
    {
        BuildBox(position, position_up, width, depth);
    }

    public BoxShape Clone()
    {
        return (BoxShape)CloneCore();
    }

    /// <summary>
    /// Eight corners, bottom ring 0-3 and top ring 4-7, both counter-clockwise seen from above;
    /// twelve triangles wound outward.
    /// </summary>
    public void BuildBox(Vector32 position, Vector32 position_up, float width, float depth)
    {
        Vector32 axis = position_up - position;
        // With a vertical axis the box frame is the scene frame; otherwise X is kept as horizontal
        // as possible.
        Vector32 xAxis = Vector32.Right;
        Vector32 yAxis = Vector32.Front;
        if (axis.Length() > 0f && (System.Math.Abs(axis.VectorX) > 1e-6f || System.Math.Abs(axis.VectorY) > 1e-6f))
        {
            Vector32 direction = axis.Normalized();
            xAxis = Vector32.Cross(Vector32.Up, direction).Normalized();
            yAxis = Vector32.Cross(direction, xAxis);
        }
        Vector32 halfX = width / 2f * xAxis;
        Vector32 halfY = depth / 2f * yAxis;
        Vector32[] points = new Vector32[8];
        points[0] = position - halfX - halfY;
        points[1] = position + halfX - halfY;
        points[2] = position + halfX + halfY;
        points[3] = position - halfX + halfY;
        for (int i = 0; i < 4; i++)
        {
            points[i + 4] = points[i] + axis;
        }
        int[,] faces = { { 0, 2, 1 }, { 0, 3, 2 }, { 4, 5, 6 }, { 4, 6, 7 }, { 0, 1, 5 }, { 0, 5, 4 }, { 1, 2, 6 }, { 1, 6, 5 }, { 2, 3, 7 }, { 2, 7, 6 }, { 3, 0, 4 }, { 3, 4, 7 } };
        Triangle[] triangles = new Triangle[12];
        for (int i = 0; i < 12; i++)
        {
            Vector32 normal = Vector32.Cross(points[faces[i, 1]] - points[faces[i, 0]], points[faces[i, 2]] - points[faces[i, 0]]).Normalized();
            triangles[i] = new Triangle(faces[i, 0], faces[i, 1], faces[i, 2], normal);
        }
        SetVertices(points);
        SetTriangles(triangles);
        ConnectNeighbors();
        RecomputeBounds();
    }
}
