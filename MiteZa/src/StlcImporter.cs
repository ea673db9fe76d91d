/// <summary>
/// Imports a compressed mesh file: ExecuteCore opens the source path, ReadStlcStream parses the
/// first entry of the zip archive into a ConnectedMesh, and that mesh becomes a model named after
/// the file. The entry holds a vertex count and a triangle count as int32 values, then three floats
/// per vertex and three int32 indices per triangle. ReadEncodedStream AES-decrypts a whole stream
/// first and then parses it the same way. The last parsed mesh stays in a field with public
/// accessors.
/// </summary>
[MenuItem(".stlc", CommandCategory.Open, "\r\n   A custom binary format that is the most efficient way of storing geometry in terms of storage space. Can be used when transfering files that are very large to other pc's.\r\n    ", 0)]
internal sealed class StlcImporter : ImporterBase
{
    private ConnectedMesh mesh;

    /// <summary>
    /// This form turns off scaling on import, while the three-argument form passes an extra string
    /// to the base and turns off part transforms instead.
    /// </summary>
    public StlcImporter(CompletionCallback a, ProgressCallback d) : base(a, d)
    {
        this.allowScaleOnImport = false;
    }

    public StlcImporter(CompletionCallback a, ProgressCallback d, string o) : base(a, d, o)
    {
        this.hasPartTransforms = false;
    }

    public ConnectedMesh GetMesh()
    {
        return this.mesh;
    }

    public void SetMesh(ConnectedMesh a)
    {
        this.mesh = a;
    }

    protected override void ExecuteCore()
    {
        // A null or empty path throws ArgumentNullException before any file access.
        if (string.IsNullOrEmpty(this.GetSourcePath()))
        {
            global::System.ArgumentNullException ex = new global::System.ArgumentNullException(StringPool.GetString(313568711));
            throw ex;
        }
        using (global::System.IO.Stream stream = System.IO.File.OpenRead(this.GetSourcePath()))
        {
            FoldableMesh loaded = ReadStlcStream(stream);
            // An archive with no entries yields null, so no model is added.
            if (loaded is ConnectedMesh)
            {
                this.importedParts.Add(new MiteZa.objects.StlModel(this.GetFileName(), (ConnectedMesh)loaded));
            }
        }
    }

    public FoldableMesh ReadStlcStream(global::System.IO.Stream a)
    {
        FoldableMesh result;
        // Disposing the archive also disposes the given stream, because leaveOpen is not set.
        using (global::System.IO.Compression.ZipArchive zipArchive = new global::System.IO.Compression.ZipArchive(a, global::System.IO.Compression.ZipArchiveMode.Read))
        {
            global::System.IO.Compression.ZipArchiveEntry zipArchiveEntry = global::System.Linq.Enumerable.FirstOrDefault<global::System.IO.Compression.ZipArchiveEntry>(zipArchive.Entries);
            if (zipArchiveEntry == null)
            {
                result = null;
            }
            else
            {
                using (global::System.IO.Stream stream = zipArchiveEntry.Open())
                {
                    // Bounds start inverted so the first vertex sets both corners; with zero
                    // vertices they stay inverted.
                    Vector32 min = new Vector32(float.MaxValue);
                    Vector32 max = new Vector32(float.MinValue);
                    using (global::System.IO.BinaryReader binaryReader = new global::System.IO.BinaryReader(stream))
                    {
                        int num = binaryReader.ReadInt32();
                        int num2 = binaryReader.ReadInt32();
                        // Both sections take 12 bytes per record: e.g. 4 vertices and 2 triangles
                        // need 48 + 24 = 72 bytes after the 8-byte header, so an entry shorter
                        // than 80 bytes is rejected; the long arithmetic keeps large counts from
                        // overflowing.
                        long available = zipArchiveEntry.Length - 8L;
                        if (num < 0 || num2 < 0 || num * 12L + num2 * 12L > available)
                        {
                            throw new global::System.IO.InvalidDataException();
                        }
                        this.SetMesh(new ConnectedMesh(PrintSession.NextObjectColor()));
                        this.GetMesh().SetTriangles(new Triangle[num2]);
                        this.GetMesh().SetVertices(new Vector32[num]);
                        this.GetMesh().ResetTriangleIndices();
                        // Vertices are read before triangles, because each index is checked
                        // against the vertex count.
                        for (int i = 0; i < num; i++)
                        {
                            Vector32 vertex = new Vector32(binaryReader.ReadSingle(), binaryReader.ReadSingle(), binaryReader.ReadSingle());
                            this.GetMesh().GetVertices()[i] = vertex;
                            max = Vector32.ComponentMax(vertex, max);
                            min = Vector32.ComponentMin(vertex, min);
                        }
                        for (int j = 0; j < num2; j++)
                        {
                            this.GetMesh().GetTriangles()[j].Vertices[0] = ReadVertexIndex(binaryReader, num);
                            this.GetMesh().GetTriangles()[j].Vertices[1] = ReadVertexIndex(binaryReader, num);
                            this.GetMesh().GetTriangles()[j].Vertices[2] = ReadVertexIndex(binaryReader, num);
                        }
                        // Once both arrays are filled, sets the bounds, recomputes normals and
                        // builds crease edges before returning the stored mesh.
                        this.GetMesh().SetBounds(new BoundingBox3(min, max));
                        this.GetMesh().RecomputeNormals();
                        this.GetMesh().BuildCreaseEdges(0, 100, true);
                        return this.GetMesh();
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Accepts indices from 0 to vertexCount - 1; with 4 vertices, an index of 4 or -1 throws
    /// InvalidDataException.
    /// </summary>
    private static int ReadVertexIndex(global::System.IO.BinaryReader reader, int vertexCount)
    {
        int index = reader.ReadInt32();
        if (index < 0 || index >= vertexCount)
        {
            throw new global::System.IO.InvalidDataException();
        }
        return index;
    }

    public FoldableMesh ReadEncodedStream(global::System.IO.Stream a)
    {
        byte[] bytes;
        using (global::System.IO.MemoryStream memoryStream = new global::System.IO.MemoryStream())
        {
            // Buffers the whole input in memory, decrypts it with key bytes taken as ASCII from a
            // pooled string, and parses the plaintext as an archive.
            a.CopyTo(memoryStream);
            byte[] array = memoryStream.ToArray();
            bytes = global::System.Text.Encoding.ASCII.GetBytes(StringPool.GetString(313765729));
            using (global::System.IO.MemoryStream memoryStream2 = new global::System.IO.MemoryStream(CryptoHelper.AesDecrypt(array, bytes)))
            {
                return ReadStlcStream(memoryStream2);
            }
        }
    }
}
