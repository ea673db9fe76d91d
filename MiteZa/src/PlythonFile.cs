/*
 * Imports a PLY file as one StlModel. ExecuteCore opens the file, and ReadHeader fills the element
 * list, the format flags and the column positions of x, y and z. Then either the ASCII or the
 * binary loader reads the body from the start of the stream. Both loaders scale vertices by the
 * unit factor and split each face into fan triangles. Each triangle's three vertices are appended
 * to triangleVertexSets and its normal goes into the mesh, in matching order.
 * ProgressReporterBase, declared at the end, is a separate abstract progress hook.
 */
using OpenTK;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

[MenuItem(".ply", CommandCategory.Open, "\r\n     (Polygon file format) Used in some 3d scanners & dental industry\r\n    ", 0)]
internal sealed class PlyImporter : ImporterBase
{
    private ConnectedMesh model;
    private bool isBigEndian = false;
    private bool isAscii = false;
    private List<SplitRecord> elements;
    /// <summary>
    /// Unit scale for the chosen input unit, multiplied into every x, y and z as it is read.
    /// </summary>
    private float factor;
    /// <summary>
    /// Property positions of x, y and z within the vertex element, used only by the ASCII loader to
    /// pick columns; an axis the header never declares keeps position 0.
    /// </summary>
    public int[] propertyIndices = new int[3];

    public PlyImporter(CompletionCallback completion, ProgressCallback progress, string autoOrientate, MiteZa.fsettings.FUnit inputUnit)
        : base(completion, progress, autoOrientate)
    {
        // The list must exist before ReadHeader runs, because ReadHeader appends to it without
        // creating it.
        SetElements(new List<SplitRecord>());
        factor = PrintSession.GetUnitScale(inputUnit);
        hasPartTransforms = true;
    }

    public ConnectedMesh GetModel() { return model; }
    public void SetModel(ConnectedMesh model) { this.model = model; }

    public bool GetIsBigEndian() { return isBigEndian; }
    public void SetIsBigEndian(bool isBigEndian) { this.isBigEndian = isBigEndian; }

    public bool GetIsAscii() { return isAscii; }
    public void SetIsAscii(bool isAscii) { this.isAscii = isAscii; }

    public List<SplitRecord> GetElements() { return elements; }
    public void SetElements(List<SplitRecord> elements) { this.elements = elements; }

    protected override void ExecuteCore()
    {
        if (string.IsNullOrEmpty(GetSourcePath()))
            throw new System.ArgumentNullException(StringPool.GetString(313568711));

        // One stream serves both the header pass and the body loader, and the using block closes
        // it after both have finished.
        using (Stream BinaryStreamData = System.IO.File.OpenRead(GetSourcePath()))
        {
            ReadHeader(BinaryStreamData);
            if (GetIsAscii())
                LoadAsciiPLY(BinaryStreamData);
            else
                LoadBinaryPLY(BinaryStreamData);
        }
    }
    void ReadHeader(Stream streamData)
    {
        string line;
        // The reader is not disposed, because disposing a StreamReader closes the stream the
        // caller still needs. Its 2048-byte buffer reads ahead past the header, which is why both
        // loaders reset Position to 0.
        StreamReader sr = new StreamReader(streamData, Encoding.ASCII, true, 2048);
        sr.ReadLine(); // ply
        string format = sr.ReadLine();
        // Any format line other than the ASCII one, compared lower-cased, is treated as binary;
        // it is big-endian only when it is the binary_big_endian format line.
        if (format.ToLower().Equals("format ascii 1.0"))
        {
            SetIsAscii(true);
        }
        else
        {
            SetIsAscii(false);
            if (format.ToLower().Equals("format binary_big_endian 1.0"))
                SetIsBigEndian(true);
        }

        // read header info
        int vertexID = 0;
        var curpolygon = new SplitRecord(string.Empty);
        // Scans declarations up to end_header, grouping every property line under the most recent
        // element line.
        while ((line = sr.ReadLine()) != null)
        {
            // Lines shorter than seven characters are skipped so the seven-character Substring
            // below cannot run past the end.
            if (line.Length < 7) continue;
            if (line.Equals("end_header")) break;
            // Lines whose first seven characters equal the pooled string are ignored.
            if (line.Substring(0, 7).Equals(StringPool.GetString(313565495))) continue;
            if (line.Substring(0, 7).Equals("element"))
            {
                // vertexID is reset so that the recorded positions count properties within the
                // current element only.
                curpolygon = new SplitRecord(line);
                GetElements().Add(curpolygon);
                vertexID = 0;
                continue;
            }
            else if (line.Substring(0, 8).Equals("property"))
            {
                // Column positions are recorded for float and double x/y/z.
                if (curpolygon.Label.Equals("vertex"))
                { 
                    // For example, if "property float x" is the third property of the vertex
                    // element, propertyIndices[0] becomes 2, and the ASCII loader then reads x
                    // from column 2 of each vertex line.
                    if (line.Equals("property float x") || line.Equals("property double x"))
                        propertyIndices[0] = vertexID;
                    else if (line.Equals("property float y") || line.Equals("property double y"))
                        propertyIndices[1] = vertexID;
                    else if (line.Equals("property float z") || line.Equals("property double z"))
                        propertyIndices[2] = vertexID;
                }

                // Every property is recorded in declared order, because the binary loader walks
                // these entries in order to consume each record's bytes.
                curpolygon.Entries.Add(new ProfileDescriptor(line));
                vertexID++;
            }
        }
    }
    void LoadBinaryPLY(Stream streamData)
    {
        streamData.Position = 0;
        BinaryReader br = new BinaryReader(streamData, Encoding.ASCII);

        // skip the header
        string header = string.Empty;
        List<byte> headerlines = new List<byte>();
        // Reads one byte at a time and decodes the whole collected prefix each time, until the
        // text contains end_header, so the reader stops just past that word.
        while (header.Contains("end_header") == false)
        {
            headerlines.Add(br.ReadByte());
            header = Encoding.UTF8.GetString(headerlines.ToArray());
        }
        // Skips the newline that follows "end_header": LF, CR or CRLF.
        if (br.ReadByte() == '\r' && br.PeekChar() == '\n')
            br.ReadByte();

        SetModel(new ConnectedMesh(PrintSession.NextObjectColor()));

        // Initialize the scans and meshes                               
        List<Vector32> vertices = new List<Vector32>();
        List<Vector32> normals = new List<Vector32>();
        List<Vector32> finalnormals = new List<Vector32>();

        Vector32 minbbwold = new Vector32(float.MaxValue);
        Vector32 maxbbwold = new Vector32(float.MinValue);
        // The progress total is the sum of Sequence over every header element.
        int count = GetElements().Sum(a => a.Sequence);
        // Sets the progress step; for example, with 300 items the step is 10.
        int prevpercentage = count / 30;
        int prevpercentage_current = 0;
        int cnt = 0;
        foreach (SplitRecord curpolygon in GetElements())
        {
            if (curpolygon.Label.Equals("vertex"))
            {

                for (int i = 0; i < curpolygon.Sequence; i++)
                {
                    float x = 0f;
                    float y = 0f;
                    float z = 0f;

                    // Properties are read in header order; any property that is not x, y or z, or
                    // not float or double, is skipped by its score bytes so the following
                    // properties stay aligned.
                    foreach (ProfileDescriptor curproperty in curpolygon.Entries)
                    {
                        // Collect X/Y/Z info from Ply file
                        if (curproperty.label.Equals("x"))
                        {
                            if (curproperty.kind.Equals("float"))
                                x = BitConverter.ToSingle(ReadOrdered(br, 4), 0);
                            else if (curproperty.kind.Equals("double"))
                                x = (float)BitConverter.ToDouble(ReadOrdered(br, 8), 0);
                            else
                                br.ReadBytes(curproperty.score);
                        }
                        else if (curproperty.label.Equals("y"))
                        {
                            if (curproperty.kind.Equals("float"))
                                y = BitConverter.ToSingle(ReadOrdered(br, 4), 0);
                            else if (curproperty.kind.Equals("double"))
                                y = (float)BitConverter.ToDouble(ReadOrdered(br, 8), 0);
                            else
                                br.ReadBytes(curproperty.score);
                        }
                        else if (curproperty.label.Equals("z"))
                        {
                            if (curproperty.kind.Equals("float"))
                                z = BitConverter.ToSingle(ReadOrdered(br, 4), 0);
                            else if (curproperty.kind.Equals("double"))
                                z = (float)BitConverter.ToDouble(ReadOrdered(br, 8), 0);
                            else
                                br.ReadBytes(curproperty.score);
                        }
                        else
                        {
                            br.ReadBytes(curproperty.score);
                        }
                    }

                    Vector32 vert = new Vector32(x * factor, y * factor, z * factor);
                    maxbbwold = Vector32.ComponentMax(vert, maxbbwold);
                    minbbwold = Vector32.ComponentMin(vert, minbbwold);

                    vertices.Add(vert);
                    cnt += 1;
                    // With a step of 10, progress is logged at counts 1, 11, 21 and so on, about
                    // 30 times in all. With fewer than 30 items the step is 0, so every item is
                    // logged.
                    if (prevpercentage_current * prevpercentage < cnt)
                    {
                        prevpercentage_current++;
                        Logger.Write(cnt, count, ResourceStrings.ResourceString313703362());
                    }
                }
            }
            else if (curpolygon.Label.Equals("face"))
            {
                for (int i = 0; i < curpolygon.Sequence; i++)
                {
                    foreach (ProfileDescriptor curproperty in curpolygon.Entries)
                    {
                        // Only the vertex_index list is decoded; every other face property is
                        // skipped by its score bytes.
                        if (curproperty.kind.Equals("vertex_index"))
                        {

                            int facesOne = 0;
                            // The width of the list count follows the declared count type: one
                            // byte for char types, two for short types and four for int types. Any
                            // other type leaves the count at 0, so no indices are read.
                            if (curproperty.listcountpropertytype.Equals("uchar") || curproperty.listcountpropertytype.Equals("char") || curproperty.listcountpropertytype.Equals("uint8") || curproperty.listcountpropertytype.Equals("int8"))
                                facesOne = br.ReadByte();
                            else if (curproperty.listcountpropertytype.Equals("ushort") || curproperty.listcountpropertytype.Equals("short") || curproperty.listcountpropertytype.Equals("uint16") || curproperty.listcountpropertytype.Equals("int16"))
                                facesOne = BitConverter.ToUInt16(ReadOrdered(br, 2), 0);
                            else if (curproperty.listcountpropertytype.Equals("uint") || curproperty.listcountpropertytype.Equals("int") || curproperty.listcountpropertytype.Equals("uint32") || curproperty.listcountpropertytype.Equals("int32"))
                                facesOne = BitConverter.ToInt32(ReadOrdered(br, 4), 0);

                            List<int> triindices = new List<int>();
                            for (int f = 0; f < facesOne; f++)
                            {
                                // Each index is checked against the vertices read so far, so the
                                // vertex element must come before the face element.
                                int idx = BitConverter.ToInt32(ReadOrdered(br, 4), 0);
                                CheckVertexIndex(idx, vertices.Count);
                                triindices.Add(idx);
                            }

                            // A face with n indices gives n-2 fan triangles that share the first
                            // index. For example, indices 5 6 7 8 give (5,6,7) and (5,7,8). A list
                            // with fewer than three indices gives none.
                            int to = triindices.Count - 2;
                            int primo = triindices.Count > 0 ? triindices[0] : 0;
                            for (int t = 0; t < to; t++)
                            {
                                normals.Add(vertices[primo]);
                                normals.Add(vertices[triindices[t + 1]]);
                                normals.Add(vertices[triindices[t + 2]]);

                                // The normal is the normalized cross product of the two edges from
                                // the shared vertex, so its direction follows the winding order of
                                // the indices.
                                var faceNormal = Vector32.Cross(vertices[triindices[t + 1]] - vertices[primo], vertices[triindices[t + 2]] - vertices[primo]).Normalized();
                                finalnormals.Add(faceNormal); // front
                            }

                            cnt += 1;
                            if (prevpercentage_current * prevpercentage < cnt)
                            {
                                prevpercentage_current++;
                                Logger.Write(cnt, count, ResourceStrings.ResourceString313703362());
                            }
                        }
                        else
                        {
                            br.ReadBytes(curproperty.score);
                        }
                    }
                }
            }

            // everything else is useless and is discarded
            else
            {
                for (int i = 0; i < curpolygon.Sequence; i++)
                {
                    foreach (ProfileDescriptor curproperty in curpolygon.Entries)
                    {
                        br.ReadBytes(curproperty.score);
                    }
                    cnt += 1;

                    if (prevpercentage_current * prevpercentage < cnt)
                    {
                        prevpercentage_current++;
                        Logger.Write(cnt, count, ResourceStrings.ResourceString313703362());
                    }
                }
            }

        }

        // Triangles are created to match the normals one for one, and only Normal is set here. The
        // vertices of triangle k are entries 3k to 3k+2 of the array added to triangleVertexSets.
        GetModel().SetTriangles(new Triangle[finalnormals.Count]);
        for (int k = 0; k < GetModel().GetTriangles().Length; k++)
        {
            GetModel().GetTriangles()[k].Normal = finalnormals[k];
        }

        triangleVertexSets.Add(normals.ToArray());
        importedParts.Add(new StlModel(GetFileName(), GetModel()));
    }
    void LoadAsciiPLY(Stream streamData)
    {
        // Rewinds because the header reader's buffer has already read past the header.
        streamData.Position = 0;
        StreamReader sr = new StreamReader(streamData, Encoding.ASCII, true, 2048);
        string line;

        // skip the header
        while ((line = sr.ReadLine()) != null)
        {
            // Skips the header text; the declarations were already parsed by ReadHeader.
            if (line.Length >= 7 && line.Equals("end_header"))
                break;
        }

        // Initialize the scans and meshes
        SetModel(new ConnectedMesh(PrintSession.NextObjectColor()));

        List<Vector32> verts = new List<Vector32>();
        List<Vector32> normals = new List<Vector32>();
        List<Vector32> finalnormals = new List<Vector32>();

        Vector32 minbbwold = new Vector32(float.MaxValue);
        Vector32 maxbbwold = new Vector32(float.MinValue);

        int count = GetElements().Sum(a => a.Sequence);
        int prevpercentage = count / 30;
        int prevpercentage_current = 0;
        int cnt = 0;
        foreach (SplitRecord curpolygon in GetElements())
        {
            if (curpolygon.Label.Equals("vertex"))
            {
                for (int i = 0; i < curpolygon.Sequence; i++)
                {
                    // Tokens are split on single spaces with empty entries dropped, so runs of
                    // spaces count as one separator.
                    string[] linexyz = sr.ReadLine().Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries); // split the vertices on spaces

                    // Collect X/Y/Z info from Ply file
                    var x = float.Parse(linexyz[propertyIndices[0]], CultureInfo.InvariantCulture);
                    var y = float.Parse(linexyz[propertyIndices[1]], CultureInfo.InvariantCulture);
                    var z = float.Parse(linexyz[propertyIndices[2]], CultureInfo.InvariantCulture);

                    Vector32 vert = new Vector32(x * factor, y * factor, z * factor);
                    maxbbwold = Vector32.ComponentMax(vert, maxbbwold);
                    minbbwold = Vector32.ComponentMin(vert, minbbwold);

                    verts.Add(vert);
                    cnt += 1;
                    if (prevpercentage_current * prevpercentage < cnt)
                    {
                        prevpercentage_current++;
                        Logger.Write(cnt, count, ResourceStrings.ResourceString313703362());
                    }
                }
            }
            else if (curpolygon.Label.Equals("face"))
            {

                for (int i = 0; i < curpolygon.Sequence; i++)
                {
                    string[] linexyz = sr.ReadLine().Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries); // split the vertices on spaces

                    // Field 0 holds the index count n of the face.
                    var faceone = int.Parse(linexyz[0], CultureInfo.InvariantCulture);

                    // With the list count in field 0 and n indices after it, n-2 fan triangles are
                    // built from field 1; e.g. "4 0 1 2 3" gives two. The count field gives n,
                    // so fields after the list are not read.
                    var facestart = faceone - 2;
                    // The shared first index is parsed only when at least one triangle will be
                    // built.
                    int primo = facestart > 0 ? int.Parse(linexyz[1], CultureInfo.InvariantCulture) : 0;
                    for (int t = 0; t < facestart; t++)
                    {
                        // For triangle t the other two corners come from fields t+2 and t+3. For
                        // "4 0 1 2 3", t=0 reads fields 2 and 3 (indices 1 and 2), and t=1 reads
                        // fields 3 and 4 (indices 2 and 3).
                        int d = int.Parse(linexyz[(1 + t) + 1], CultureInfo.InvariantCulture);
                        int e = int.Parse(linexyz[(1 + t) + 2], CultureInfo.InvariantCulture);
                        // All three indices are checked before use, so a reference outside the
                        // vertices read so far throws InvalidDataException instead of an index
                        // error.
                        CheckVertexIndex(primo, verts.Count);
                        CheckVertexIndex(d, verts.Count);
                        CheckVertexIndex(e, verts.Count);

                        normals.Add(verts[primo]);
                        normals.Add(verts[d]);
                        normals.Add(verts[e]);

                        var faceNormal = Vector32.Cross(verts[d] - verts[primo], verts[e] - verts[primo]).Normalized();
                        finalnormals.Add(faceNormal); // front
                    }
                    cnt += 1;
                    if (prevpercentage_current * prevpercentage < cnt)
                    {
                        prevpercentage_current++;
                        Logger.Write(cnt, count, ResourceStrings.ResourceString313703362());
                    }
                }
            }

            // everything else is useless and is discarded
            else
            {
                // Elements other than vertex and face take one line per entry and are skipped line
                // by line.
                for (int i = 0; i < curpolygon.Sequence; i++)
                {
                    sr.ReadLine();
                    cnt += 1;

                    if (prevpercentage_current * prevpercentage < cnt)
                    {
                        prevpercentage_current++;
                        Logger.Write(cnt, count, ResourceStrings.ResourceString313703362());
                    }
                }
            }
        }


        // Set the scans and meshes
        GetModel().SetTriangles(new Triangle[finalnormals.Count]);
        for (int k = 0; k < GetModel().GetTriangles().Length; k++)
        {
            GetModel().GetTriangles()[k].Normal = finalnormals[k];
        }

        triangleVertexSets.Add(normals.ToArray());
        var pl = new StlModel(GetFileName(), GetModel());
        // The ASCII path calls ResetIdentifiers(null) on the new model before it is added to the
        // imported parts.
        pl.ResetIdentifiers(null);
        importedParts.Add(pl);
    }

    private static void CheckVertexIndex(int index, int vertexCount)
    {
        // Valid indices run from 0 to vertexCount-1; with 8 vertices, index 8 throws.
        if (index < 0 || index >= vertexCount)
            throw new InvalidDataException("PLY face references a vertex index outside the vertex list.");
    }

    private byte[] ReadOrdered(BinaryReader br, int size)
    {
        byte[] bytes = br.ReadBytes(size);
        // BitConverter decodes in machine byte order, so the bytes are reversed when the file's
        // byte order differs from the machine's. For example, a big-endian file read on a
        // little-endian machine is reversed.
        if (GetIsBigEndian() == BitConverter.IsLittleEndian)
            Array.Reverse(bytes);
        return bytes;
    }
}


/// <summary>
/// Declares the progress and message hooks that a reporter must implement. pendingMessages is a
/// ConcurrentBag, so several threads can add to it, but it keeps no insertion order.
/// </summary>
public abstract class ProgressReporterBase
{
    public string Label;
    public abstract void ReportProgress(Layer layer, int printingtime, int totalFilamentLenght);
    public abstract void PublishMessages(List<string> messages);
    protected System.Collections.Concurrent.ConcurrentBag<string> pendingMessages = new System.Collections.Concurrent.ConcurrentBag<string>();
}
