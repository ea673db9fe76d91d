/*
 * Reads a Wavefront .obj file in two passes. The first pass counts lines for progress reporting;
 * the second parses vertex and face lines into a flat list of triangle corners, plus one computed
 * normal per triangle. ExecuteCore opens the path and hands the reader to ParseObj. ParseObj fills
 * a ConnectedMesh with triangles that carry only normals, stores the matching corner array in
 * triangleVertexSets and adds the resulting StlModel to importedParts. Lines that fail to parse
 * are dropped without notice, so a damaged file still imports whatever triangles could be read.
 */
using System;
using System.Globalization;
using System.IO;
using MiteZa.objects;

[MenuItem(".obj", CommandCategory.Open,
    @"
    (Wavefront .obj file) Used in the animation industry. When importing them the program only reads the triangles. Other polygons are converted back to 1 or multiple triangles. Textures are ignored.
    ", 0)]
internal sealed class ObjImporter : ImporterBase
{
    private static char[] spaceSeparator = new char[] { ' ' };

    public ObjImporter(CompletionCallback completed, ProgressCallback progress, string path)
        : base(completed, progress, path)
    {
        hasPartTransforms = true;
    }

    protected override void ExecuteCore()
    {
        // A null or empty path stops the import with ArgumentNullException before any file is
        // opened.
        if (string.IsNullOrEmpty(GetSourcePath()))
            throw new ArgumentNullException("settings_general_stl_open_error");

        // The reader uses ASCII with byte-order-mark detection and a 2048-byte buffer; both stream
        // and reader are disposed when parsing ends or throws.
        using (var s = File.OpenRead(GetSourcePath()))
        using (var sr = new StreamReader(s, System.Text.Encoding.ASCII, true, 2048))
            ParseObj(sr);
    }

    public void ParseObj(System.IO.StreamReader sr)
    {
        String ColReadString;

        #region --// local list definitions within method //--

        var vertices = new System.Collections.Generic.List<Vector32>();
        var triangleVertices = new System.Collections.Generic.List<Vector32>();
        var normals = new System.Collections.Generic.List<Vector32>();

        #endregion --// local list definitions within method //--

        #region --// count number of lines //--

        // The first pass only counts lines so progress can be scaled; rewinding the underlying
        // stream lets the second loop read from the start again.
        var nl = 0;
        while (sr.ReadLine() != null)
        {
            nl++;
        }
        sr.BaseStream.Position = 0;
        #endregion --// count number of lines //--

        #region --// class setup //--

        var stlBuilder = new ConnectedMesh(PrintSession.NextObjectColor());
        // TotalP is the line step between progress reports, giving about 30 reports: 3000 lines
        // give a step of 100. With fewer than 30 lines it is 0, and the report test then passes on
        // every non-comment line.
        int TotalP = nl / 30;
        int w = 0, p2 = 0;

        #endregion --// class setup //--

        #region --// evaluate all lines //--

        while ((ColReadString = sr.ReadLine()) != null)
        {
            w++;
            // Blank lines and lines starting with # are skipped and never trigger a progress
            // report, though w still counts them.
            if (ColReadString.Trim() != string.Empty && !ColReadString.StartsWith("#"))
            {
                try
                {
                    // obj files can have many different elements to define the model.
                    ColReadString = ColReadString.Trim(spaceSeparator);

                    // Face references such as "1/2/3" or "1//3" stay whole tokens; only the
                    // vertex index before the first slash is used below.
                    ColReadString = ColReadString.Trim();
                    // Splitting on a single space keeps empty entries; parts[0] is the keyword and
                    // coordinates or face references follow from index 1 on.
                    var parts = ColReadString.Split(spaceSeparator);

                    switch (parts[0])
                    {
                        case "v":
                            // The invariant culture makes a dot the decimal separator whatever the
                            // system locale.
                            float tmp_x = float.Parse(parts[1], CultureInfo.InvariantCulture);
                            float tmp_y = float.Parse(parts[2], CultureInfo.InvariantCulture);
                            float tmp_z = float.Parse(parts[3], CultureInfo.InvariantCulture);

                            var v_tmp = new Vector32(tmp_x, tmp_y, tmp_z);

                            vertices.Add(v_tmp);
                            break;

                        // Stored normals are not read; each triangle's normal is recomputed from
                        // its corners below.
                        case "vn":
                            // normal vector
                            break;

                        case "f":
                            // Should contain at least 3 vertice references. "Faces" can contain more than 3
                            // points. When using more than 3 points, the face is broken down into triangles
                            if (parts.Length < 3)
                                throw new System.FormatException(string.Format("settings_general_stl_open_error_line", 0));

                            // Vertices are referenced starting at index 1 so we decrement by 1
                            int parts0 = int.Parse(parts[1].Split('/')[0]) - 1;

                            // A face with n references yields n - 2 triangles fanned around the
                            // first corner: f 1 2 3 4 gives parts.Length 5, so two iterations
                            // build (0,1,2) and (0,2,3).
                            int partsLength = parts.Length - 3;
                            for (int ii = 0; ii < partsLength; ii++)
                            {
                                // reuse original and previous point to check all faces
                                int parts2 = int.Parse(parts[1 + ii + 1].Split('/')[0]) - 1;
                                int parts3 = int.Parse(parts[1 + ii + 2].Split('/')[0]) - 1;

                                // The lookups index the vertices read so far, so a face can only
                                // use vertices defined above it; an index outside that range
                                // throws, and the catch skips the rest of the line.
                                triangleVertices.Add(vertices[parts0]);
                                triangleVertices.Add(vertices[parts2]);
                                triangleVertices.Add(vertices[parts3]);

                                // The normal is the normalized cross product of the two edges
                                // leaving the first corner, so its direction follows the face's
                                // winding order.
                                var tmp_normal = Vector32.Cross(vertices[parts2] - vertices[parts0],
                                        vertices[parts3] - vertices[parts0])
                                    .Normalized();

                                normals.Add(tmp_normal);
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // ignore exceptions
                }

                // p2 counts the reports made so far; a report fires each time w passes the next
                // multiple of TotalP.
                if (p2 * TotalP < w)
                {
                    p2++;
                    Logger.Write(w, nl, ResourceStrings.ResourceString313703306());
                }
            }
        }
        #endregion --// evaluate all lines //--

        // translate list to array
        stlBuilder.SetTriangles(new Triangle[normals.Count]);
        // The triangle array is sized to the normal count and each entry gets the normal at its
        // index; corner positions go into triangleVertexSets as one flat array, three per
        // triangle, in the same order.
        for (int i = 0; i < stlBuilder.GetTriangles().Length; i++)
            stlBuilder.GetTriangles()[i].Normal = normals[i];

        triangleVertexSets.Add(triangleVertices.ToArray());
        StlModel tmp = new StlModel(GetFileName(), stlBuilder);
        importedParts.Add(tmp);
    }
}
