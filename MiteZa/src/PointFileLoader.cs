/*
 * Imports a comma-separated point file as one mesh model. ExecuteCore checks the path, opens the
 * file as ASCII text and passes the reader to ParseLines. ParseLines counts the lines, rewinds,
 * parses coordinate lines into a vertex array, groups every three consecutive vertices into a
 * triangle and computes each triangle's normal. The vertex array goes into the inherited
 * triangleVertexSets, and a new StlModel named after the file goes into importedParts.
 */
using System;
using System.IO;
using System.Text;

using MiteZa.objects;

internal sealed class PointFileLoader : ImporterBase
{
    public PointFileLoader(CompletionCallback onCompleted, ProgressCallback onProgress, string path) : base(onCompleted, onProgress, path)
    {
        hasPartTransforms = true;
    }
    protected override void ExecuteCore()
    {
        StreamReader reader = default(StreamReader);
        if (string.IsNullOrEmpty(GetSourcePath()))
        {
            throw (new ArgumentNullException(StringPool.GetString(313568711)));
        }
        using (Stream stream = File.OpenRead(GetSourcePath()))
        {
            // The reader decodes ASCII with byte-order-mark detection and a 2048-byte buffer.
            // Disposing the reader also closes the stream.
            StreamReader streamReader = new StreamReader(stream, Encoding.ASCII, true, 2048);
            reader = streamReader;
            using (reader)
            {
                ParseLines(reader);
            }
        }
    }

    private static char[] separators = new[] { ',' };
    public void ParseLines(StreamReader reader)
    {
        int lineCount = 0;
        while (reader.ReadLine() != null)
        {
            lineCount++;
        }

        // The first pass only counts lines; rewinding lets the second pass parse them.
        reader.BaseStream.Position = 0;
        string line;

        var progressStep = lineCount / 30;
        int progressTicks = 0;
        // One slot fewer than the line count is allocated, and integer division drops leftover
        // vertices: 301 lines give 300 vertices and 100 triangles.
        Vector32[] vertices = new Vector32[lineCount - 1];
        int triangleCount = vertices.Length / 3;
        Triangle[] triangles = new Triangle[triangleCount];
        ConnectedMesh mesh = new ConnectedMesh(PrintSession.NextObjectColor());
        mesh.SetTriangles(triangles);
        int lineIndex = 0;
        int vertexIndex = 0;
        while ((line = reader.ReadLine()) != null)
        {
            lineIndex++;
            if (line.StartsWith(StringPool.GetString(313569175))) continue;
            try
            {
                line = line.Trim(separators);
                line = line.Replace(StringPool.GetString(313769947), string.Empty).Replace(StringPool.GetString(313760837), string.Empty).Trim();
                var fields = line.Split(separators);
                // The first two fields must parse as integers, but their values are discarded. Any
                // parse or index error lands in the empty catch, which skips the line without
                // advancing vertexIndex and leaves the unfilled vertices at zero.
                int.Parse(fields[0]);
                int.Parse(fields[1]);
                vertices[vertexIndex].VectorX = float.Parse(fields[2]);
                vertices[vertexIndex].VectorY = float.Parse(fields[3]);
                vertices[vertexIndex].Z = float.Parse(fields[4]);
                vertexIndex++;
            }
            catch (Exception)
            {
            }

            if (progressTicks * progressStep < lineIndex)
            {
                progressTicks++;
                Logger.Write(lineIndex, lineCount, ResourceStrings.ResourceString313703306());
            }
        }
        for (int i = 0; i < mesh.GetTriangles().Length; i++)
        {
            // Triangle i takes vertices 3i to 3i+2; its normal is the normalized cross product of
            // the two edges from the first vertex, so winding order sets its direction.
            Vector32 first = vertices[i * 3];
            Vector32 second = vertices[i * 3 + 1];
            Vector32 third = vertices[i * 3 + 2];
            Vector32 edge1 = second - first;
            Vector32 edge2 = third - first;
            Vector32 normal;
            Vector32.Cross(ref edge1, ref edge2, out normal);
            normal.Normalize();
            mesh.GetTriangles()[i].Normal = normal;
        }
        triangleVertexSets.Add(vertices);
        StlModel model = new StlModel(GetFileName(), mesh);
        importedParts.Add(model);
    }
}
