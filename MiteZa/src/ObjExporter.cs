/*
 * Exports the filtered scene objects as a Wavefront OBJ text file. ExecuteCore creates the file,
 * and WriteObj writes a header line and then each mesh through WriteMesh. WriteObj carries a
 * running vertex offset so that each mesh's faces point at its own vertices in the file's single
 * shared vertex list. Progress is reported object by object against a total counted before writing
 * starts.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

[MenuItem(".obj", CommandCategory.Save, "\r\n    (Wavefront .obj file) Similar to .stl also .obj files can be exported. These are created with only triangles and no textures.\r\n    ", 0)]
internal sealed class ObjExporter : FileOperationBase {
    public ObjExporter(ExportContext context, ProgressCallback progress, string filePath, bool selectedOnly) : base(context, progress, filePath, selectedOnly)
    {
    }

    private List<FoldableMesh> meshes;

    public List<FoldableMesh> GetMeshes() {
        return this.meshes;
    }

    public void SetMeshes(List<FoldableMesh> value) {
        this.meshes = value;
    }

    protected override void ExecuteCore() {
        BeginProgress();
        System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
        stopWatch.Start();
        // Open the specified file for writing.
            using (Stream outputStream = File.Create(this.GetSourcePath())) {
                this.WriteObj(outputStream);
            }


        StopTiming();
        this.resultCallback?.Invoke(false, null);
    }

    public void WriteObj(Stream fs) {
        using (StreamWriter writer = new StreamWriter(fs, Encoding.ASCII)) {
            writer.WriteLine(StringPool.GetString(313567180));
            writer.WriteLine("");

            // Count the objects for the progress report
            var amount = 0;
            foreach (var layerOrMarker in FileOperationBase.GetFilteredObjects(this.GetIgnoreErrors())) {
                amount++;
                foreach (var marker in layerOrMarker.GetChildren2())
                    amount += marker.GetChildren().Count;
            }

            var objectCount = 0;
            // vertexIndex counts the vertices already written to the file. OBJ face indices are
            // global across the file, so each later mesh's local indices must be shifted by this
            // count.
            var vertexIndex = 0;

            foreach (var layerOrMarker in FileOperationBase.GetFilteredObjects(this.GetIgnoreErrors())) {
                // Meshes that sit directly under the object are written first, then those under
                // each GetChildren2 entry.
                foreach (var trace in layerOrMarker.ToChildList()) {
                    objectCount++;
                    Logger.Write(objectCount, amount, StringPool.GetString(313760837) + ResourceStrings.GetString204() + StringPool.GetString(313760837) + layerOrMarker.Name);
                    // The running objectCount is appended to each mesh name, so names stay
                    // distinct within the file.
                    this.WriteMesh(writer, trace, StringPool.GetString(313567163) + objectCount.ToString(), vertexIndex);
                    vertexIndex += trace.GetVertices().Length;
                }

                foreach (var marker in layerOrMarker.GetChildren2()) {
                    // The GetChildren2 entry itself advances the counter and is reported, but
                    // writes no geometry of its own.
                    objectCount++;
                    Logger.Write(objectCount, amount, StringPool.GetString(313760837) + ResourceStrings.GetString204() + StringPool.GetString(313760837) + marker.Name);

                    foreach (var trace in marker.ToChildList()) {
                        objectCount++;
                        Logger.Write(objectCount, amount, StringPool.GetString(313760837) + ResourceStrings.GetString204() + StringPool.GetString(313760837) + layerOrMarker.Name);
                        this.WriteMesh(writer, trace, StringPool.GetString(313567163) + objectCount.ToString(), vertexIndex);
                        vertexIndex += trace.GetVertices().Length;
                    }
                }
            }
        }
    }

    public void WriteMesh(StreamWriter writer, FoldableMesh trace, string name,
        int vertexIndex) {
        writer.WriteLine(name);
        // Write vertex info
        for (int vertexCounter = 0;
             vertexCounter < trace.GetVertices().Length;
             vertexCounter++) {
            // Each vertex is turned into world coordinates and shifted by the current machine's
            // origin in X and Y only. Z is written unchanged.
            Vector32 point = trace.GetWorldVertexAt(trace.GetVertices()[vertexCounter]);
            point.X -= PrintSession.GetCurrentMachine().OriginX;
            point.Y -= PrintSession.GetCurrentMachine().OriginY;

            // Invariant culture keeps the decimal separator a period whatever the system locale
            // is, as OBJ text needs.
            writer.WriteLine(StringPool.GetString(313567147)
                             + point.X.ToString(CultureInfo.InvariantCulture)
                             + StringPool.GetString(313760837) + point.Y.ToString(CultureInfo.InvariantCulture)
                             + StringPool.GetString(313760837) + point.Z.ToString(CultureInfo.InvariantCulture)
            );
        }

        // write triangles
        for (int i = 0; i < trace.GetTriangles().Length; i++) {
            writer.Write(StringPool.GetString(313567136));
            for (int j = 0; j < 3; j++)
                writer.Write(StringPool.GetString(313760837) + (trace.GetTriangles()[i].Vertices[j] + vertexIndex + 1).ToString());

            writer.WriteLine();
        }
    }
}
