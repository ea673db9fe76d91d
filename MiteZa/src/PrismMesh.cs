using System.Collections.Generic;
using SkiaSharp;

/// <summary>
/// Darstellung eines Balkens als Quader
/// </summary>
sealed class PrismMesh : RenderableMesh
{
    /// <summary>
    /// internen Segmentzahl festlegen
    /// </summary>
    public int SegmentCount = 6;

    /// <summary>
    /// konstruktor
    /// </summary>
    public PrismMesh()
        : base(StringPool.GetString(313659316))
    {
        // Adjacency must be built after the geometry exists, because UpdateVertices reads both
        // Adjacency and Faces.
        Build();
        BuildAdjacency();
    }

    public override void Build()
    {
        //erstelle das Flächenobjekt
        Vertices2 = new Vector32[SegmentCount * 2 * 3];

        //erzeuge die Vertices
        float l = 0.5f;
        // This is a unit box that runs from 0 to 1 along X and is centered on Y and Z. Because X
        // starts at 0, the start face sits at the origin, and scaling X by the length sets where
        // the end face lands.
        var m1 = new List<Vector32>
        {
            new Vector32(0, -l, -l),
            new Vector32(2 * l, -l, -l),
            new Vector32(2 * l, l, -l),
            new Vector32(0, l, -l),
            new Vector32(0, -l, l),
            new Vector32(2 * l, -l, l),
            new Vector32(2 * l, l, l),
            new Vector32(0, l, l)
        };

        //erzeuge die Faces
        var m2 = new List<IntVector32>
        {
            new IntVector32(0, 1, 5),
            new IntVector32(0, 5, 4),
            new IntVector32(1, 2, 6),
            new IntVector32(1, 6, 5),
            new IntVector32(2, 3, 7),
            new IntVector32(2, 7, 6),
            new IntVector32(3, 0, 4),
            new IntVector32(3, 4, 7),
            new IntVector32(0, 3, 2),
            new IntVector32(0, 2, 1),
            new IntVector32(4, 5, 6),
            new IntVector32(4, 6, 7)
        };

        //lies die Faces aus.
        for (int i = 0; i < m2.Count; i++)
            for (int j = 0; j < 3; j++)
                Vertices2[i * 3 + j] = m1[m2[i][j]];

        // Vertices2 holds 12 triangles, that is 36 corners, laid out as consecutive triples.
        // Normals are computed only after every triple is filled.
        ComputeNormals();
    }

    /// <summary>
    /// erstelle einen Balken an eine Stelle und seine Properties
    /// </summary>
    /// <param name="Pos"></param>
    /// <param name="Dir"></param>
    /// <param name="size"></param>
    /// <param name="height"></param>
    /// <param name="p"></param>
    public void DrawSegment(Vector32 Pos, Vector32 Dir, float size, float height, SKColor p)
    {
        //falls nötig, zurücksetzen
        if (NeedsRebuild)
            ResetState();

        //Balken zeichnen
        LinePlacementTool rE2 = ServiceLocator.GetViewManager();
        rE2.AddLineSegment(Pos, Dir, size, height, SkiaHelpers.ToHsla(p), 0u);

        //Render in den akt. Viewport
        AppBootstrap.GetDeviceService().BindVertexBuffer(BufferId);
        // The vertex buffer is unbound right after drawing. This keeps later draws from picking up
        // this mesh's buffer.
        AppBootstrap.GetDeviceService().DrawArrays(PrimitiveType.Triangles, 0, GetVertexCount());
        AppBootstrap.GetDeviceService().BindVertexBuffer(0);

        //Renderer zurücksetzen
        ServiceLocator.GetViewManager().ResetProgram();
    }

    /// <summary>
    /// erstelle einen Balken an eine Stelle und seine Properties
    /// </summary>
    public void DrawSegmentFlags(Vector32 Pos, Vector32 Dir, float size, float height, SKColor p, uint PropName)
    {
        //falls nötig, zurücksetzen
        if (NeedsRebuild)
            ResetState();

        //Balken zeichnen
        LinePlacementTool rE2 = ServiceLocator.GetViewManager();
        rE2.AddLineSegment(Pos, Dir, size, height, SkiaHelpers.ToHsla(p), PropName);

        //Render in den akt. Viewport
        AppBootstrap.GetDeviceService().BindVertexBuffer(BufferId);
        AppBootstrap.GetDeviceService().DrawArrays(PrimitiveType.Triangles, 0, GetVertexCount());
        AppBootstrap.GetDeviceService().BindVertexBuffer(0);

        //Renderer zurücksetzen
        ServiceLocator.GetViewManager().ResetProgram();
    }

    /// <summary>
    /// erstelle einen gebogenen Balken
    /// </summary>
    /// <param name="oFaces">Faceliste, wird bei Bedarf ergänzt</param>
    /// <param name="oVertices">Vertices des Modells, werden bei Bedarf ergänzt!</param>
    /// <param name="f1">Vertexoffset</param>
    /// <param name="f2">Faceoffset</param>
    /// <param name="start">Startmittelpunkt</param>
    /// <param name="end">Endmittelpunkt</param>
    /// <param name="width">Breite</param>
    /// <param name="height">Höhe</param>
    public void UpdateVertices(Triangle[] oFaces, Vector32[] oVertices, ref int f1, ref int f2, ref Vector32 start, ref Vector32 end, float width, float height)
    {
        // These capture the offsets before the loops advance f1 and f2. The face indices are
        // rebased against these starting values.
        int faceStart = f2;
        int vertexStart = f1;

        //hole die Richtung
        Vector32 Dir = end - start;

        //bestimme die Lokalen Achsen
        float ax = Dir.ToXY().Length();
        // If start and end share X and Y, the horizontal length is zero and this direction cannot
        // be defined. The X axis is then used so the rotation below stays valid.
        Vector2 ay = ax > 0f ? Dir.ToXY().Normalized() : new Vector2(1f, 0f);

        //erstelle die Segmente
        for (int i = 0; i < Adjacency.Length; i++)
        {
            float l = Adjacency[i].X;

            // Each template coordinate is scaled per axis: X by the horizontal span, Y by the
            // height, Z by the width. With the template running 0 to 1 on X, X=1 lands at the full
            // span.
            oVertices[f1].X = Adjacency[i].X * ax;
            oVertices[f1].Y = Adjacency[i].Y * height;
            oVertices[f1].Z = Adjacency[i].Z * width;

            //bestimme Transformation
            float rxn = (oVertices[f1].X * ay.X) - (oVertices[f1].Y * ay.Y);
            // This rotates (X, Y) by the unit direction in the XY plane. For a direction of (0,1)
            // a point (2,0) becomes (0,2), so the beam's long axis follows the direction.
            float ryn = (oVertices[f1].X * ay.Y) + (oVertices[f1].Y * ay.X);
            oVertices[f1].X = rxn;
            oVertices[f1].Y = ryn;

            oVertices[f1].X += start.X;
            oVertices[f1].Y += start.Y;
            oVertices[f1].Z += start.Z;

            //Endseite um den Höhenunterschied verschieben
            if (l > 0.5f)
            {
                // Vertices on the end side (template X above 0.5) are raised by Dir.Z. This tilts
                // the beam so it reaches the end point's height instead of staying level at
                // start.Z.
                oVertices[f1].Z += Dir.Z;
            }

            f1++;
        }

        //erstelle die Faces
        for (int i = 0; i < Faces.Length; i++)
        {
            // Template face indices are local to this mesh. Adding the vertex offset of this call
            // makes them point into the shared model vertex array.
            oFaces[f2].Vertices.i1 = Faces[i].Vertices.i1 + vertexStart;
            oFaces[f2].Vertices.i2 = Faces[i].Vertices.i2 + vertexStart;
            oFaces[f2].Vertices.i3 = Faces[i].Vertices.i3 + vertexStart;

            // Neighbor indices get the face offset of this call for the same reason, so adjacency
            // stays inside this beam's faces.
            oFaces[f2].Neighbors.i1 = Faces[i].Neighbors.i1 + faceStart;
            oFaces[f2].Neighbors.i2 = Faces[i].Neighbors.i2 + faceStart;
            oFaces[f2].Neighbors.i3 = Faces[i].Neighbors.i3 + faceStart;

            //berechne die Normalen
            oFaces[f2].ComputeNormal(oVertices, out oFaces[f2].Normal);
            // Both offsets are passed by reference, so the caller can append further beams
            // directly after this one.
            f2++;
        }
    }

    public override void Render(Matrix42 matrix, ColorValue color, uint flags, RenderPass pass)
    {
        ViewportPreferences prefs = ServiceLocator.GetHistoryManager();
        prefs.UpdateParameters(matrix, color, flags, GetVertexCount(), pass);
    }
}
