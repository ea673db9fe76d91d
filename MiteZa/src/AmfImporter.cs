/// <summary>
/// Imports a zipped AMF file. The first archive entry is deserialized into an AmfDocument, and each
/// object becomes a model added to importedParts. With mergeVolumes set, all volumes of an object
/// go into one mesh, and its per-triangle vertices are stored separately in triangleVertexSets.
/// Otherwise each volume becomes its own welded, creased mesh and part transforms are switched off.
/// Colors come from the document material whose Id matches a volume's material id.
/// </summary>
[MenuItem(".amf", CommandCategory.Open, "\r\nThe additive manufacturing format is a zipped .xml format used in the 3d printing industry. It's an alternative standard to the old stl files. \r\n", 0)]
internal sealed class AmfImporter : ImporterBase {
    /// <summary>
    /// Chosen at construction; it selects which branch of ImportArchive runs.
    /// </summary>
    private bool mergeVolumes = true;

    public AmfImporter(CompletionCallback onComplete, ProgressCallback onProgress, string path, bool mergeVolumes = true) : base(onComplete, onProgress, path) {
        this.mergeVolumes = mergeVolumes;
        // Set true here, and cleared by ImportArchive only in the per-volume branch.
        hasPartTransforms = true;
    }

    protected override void ExecuteCore() {
        // Fails before any file access when the path is null or empty.
        if (string.IsNullOrEmpty(GetSourcePath())) {
            throw new System.ArgumentNullException(StringPool.GetString(313568711));
        }

        ImportArchive();
    }

    public void ImportArchive() {
        System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(AmfDocument));
        AmfDocument document = null;

        using (System.IO.Compression.ZipArchive archive = System.IO.Compression.ZipFile.OpenRead(GetSourcePath())) {
            // Only the first entry is read, whatever its name; any other entries are ignored.
            System.IO.Compression.ZipArchiveEntry entry = System.Linq.Enumerable.FirstOrDefault(archive.Entries);

            if (entry != null) {
                using (System.IO.Stream stream = entry.Open()) {
                    document = (AmfDocument)serializer.Deserialize(stream);
                }
            }
        }

        if (mergeVolumes) {
            foreach (ObjectDef obj in document.Objects) {
                System.Collections.Generic.List<Vector32> vertices = new System.Collections.Generic.List<Vector32>();
                System.Collections.Generic.List<Vector32> normals = new System.Collections.Generic.List<Vector32>();
                int total = obj.GetTriangleCount();
                // step is the number of triangles between progress reports, aiming at about 30
                // reports per object: 300 triangles give a step of 10. Below 30 triangles the step
                // is 0, and the check below then passes for every triangle.
                int step = total / 30;
                int reportedSteps = 0;
                int processed = 0;
                var vertexList = obj.Mesh.Vertices.Vertex;

                // Overwritten by each volume, so after the loop it holds the last volume's
                // material id. The initial value remains only when the object has no volumes.
                string materialId = StringPool.GetString(313727191);

                foreach (VolumeDef volume in obj.Mesh.Volumes) {
                    materialId = volume.Materialid;

                    foreach (TriangleDef triangle in volume.Triangles) {
                        // V1, V2 and V3 index the object's shared vertex list, so the same
                        // coordinates are copied into every triangle that uses them.
                        Vector32 first = new Vector32(vertexList[triangle.V1].Coordinates.X, vertexList[triangle.V1].Coordinates.Y, vertexList[triangle.V1].Coordinates.Z);
                        Vector32 second = new Vector32(vertexList[triangle.V2].Coordinates.X, vertexList[triangle.V2].Coordinates.Y, vertexList[triangle.V2].Coordinates.Z);
                        Vector32 third = new Vector32(vertexList[triangle.V3].Coordinates.X, vertexList[triangle.V3].Coordinates.Y, vertexList[triangle.V3].Coordinates.Z);
                        // The normal is the cross product of the two edges leaving the first
                        // vertex, so the winding order sets its direction. Normal i lines up with
                        // vertices 3i to 3i+2 in the parallel list.
                        normals.Add(Vector32.Cross(second - first, third - first).Normalize());
                        vertices.Add(first);
                        vertices.Add(second);
                        vertices.Add(third);
                        processed++;

                        // Reports each time processed passes the next multiple of step. With a
                        // step of 10, reports fire at triangles 1, 11, 21 and so on.
                        if (reportedSteps * step < processed) {
                            reportedSteps++;

                            Logger.Write(processed, total, ResourceStrings.ResourceString313703306());
                        }
                    }
                }

                ConnectedMesh mesh = new ConnectedMesh(PrintSession.NextObjectColor());

                // One material is looked up for the whole merged mesh, using the last volume's id.
                // Without a match, the mesh keeps the session color.
                Material material = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Where(document.Materials, m => m.Id == materialId));

                if (material != null) {
                    // Material components are scaled by 255 and truncated by the byte cast, so 0.5
                    // becomes 127.
                    mesh.SetColorClamped(new SkiaSharp.SKColor((byte)(material.BaseColor.R * 255f), (byte)(material.BaseColor.G * 255f), (byte)(material.BaseColor.B * 255f), (byte)(material.BaseColor.A * 255f)));
                }

                // The triangle array is sized by normals.Count and only normals are filled in. The
                // positions for triangle i sit at 3i to 3i+2 of the vertex array stored next.
                mesh.SetTriangles(new Triangle[normals.Count]);

                for (int i = 0; i < mesh.GetTriangles().Length; i++) {
                    mesh.GetTriangles()[i].Normal = normals[i];
                }

                // The vertex set and the model are added in the same iteration, one pair per
                // object.
                triangleVertexSets.Add(vertices.ToArray());
                importedParts.Add(new MiteZa.objects.StlModel(string.Concat(GetFileName(), StringPool.GetString(313568674), obj.Id, StringPool.GetString(313757229)), mesh));
            }
        } else {
            // The per-volume import clears the part-transform flag that the constructor set.
            hasPartTransforms = false;

            foreach (ObjectDef obj in document.Objects) {
                System.Collections.Generic.List<ConnectedMesh> meshes = new System.Collections.Generic.List<ConnectedMesh>();
                var vertexList = obj.Mesh.Vertices.Vertex;

                foreach (VolumeDef volume in obj.Mesh.Volumes) {
                    ConnectedMesh mesh = new ConnectedMesh(SkiaSharp.SKColors.Gray);
                    // Sized up front so the loop can write each normal by index.
                    mesh.SetTriangles(new Triangle[volume.Triangles.Count]);

                    System.Collections.Generic.List<Vector32> vertices = new System.Collections.Generic.List<Vector32>();
                    int index = 0;
                    foreach (TriangleDef triangle in volume.Triangles) {
                        Vector32 first = new Vector32(vertexList[triangle.V1].Coordinates.X, vertexList[triangle.V1].Coordinates.Y, vertexList[triangle.V1].Coordinates.Z);
                        Vector32 second = new Vector32(vertexList[triangle.V2].Coordinates.X, vertexList[triangle.V2].Coordinates.Y, vertexList[triangle.V2].Coordinates.Z);
                        Vector32 third = new Vector32(vertexList[triangle.V3].Coordinates.X, vertexList[triangle.V3].Coordinates.Y, vertexList[triangle.V3].Coordinates.Z);

                        mesh.GetTriangles()[index].Normal = Vector32.Cross(second - first, third - first).Normalize();

                        vertices.Add(first);
                        vertices.Add(second);
                        vertices.Add(third);

                        index++;
                    }

                    // Welding takes the flat three-per-triangle vertex array built above. Crease
                    // edges are built afterwards, on the welded mesh.
                    mesh.WeldVertices(vertices.ToArray(), 30, 30, true, null);
                    mesh.BuildCreaseEdges(60, 35, true);

                    // Each volume looks up its own material; volumes without a match stay gray.
                    Material material = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Where(document.Materials, m => m.Id == volume.Materialid));

                    if (material != null) {
                        mesh.SetColorClamped(new SkiaSharp.SKColor((byte)(material.BaseColor.R * 255f), (byte)(material.BaseColor.G * 255f), (byte)(material.BaseColor.B * 255f), (byte)(material.BaseColor.A * 255f)));
                    }

                    meshes.Add(mesh);
                }

                // All volume meshes of one object form a single model, named after the file.
                importedParts.Add(new MiteZa.objects.StlModel(GetFileName(), meshes));
            }
        }
    }
}
