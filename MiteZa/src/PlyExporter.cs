/*
 * Writes the scene's models to a PLY file, in ASCII or in binary little-endian as the settings
 * choose. ExecuteCore first totals the vertex and face counts that the header needs, then creates
 * the file and hands it to one of the two writers. Each writer makes two passes over the models.
 * The first pass writes every mesh's vertices, shifted by the machine origin, and appends a
 * running vertex offset to firstFaceFromFStl. The second pass writes each mesh's triangles with
 * their indices shifted by that mesh's offset, read back by position. Both passes must therefore
 * visit the same meshes in the same order.
 */
using MiteZa.fsettings;
using MiteZa.objects;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

[MenuItem(".ply", CommandCategory.Save, "\n     (Polygon file format) Used in some 3d scanners & dental industry\n    ", 0)]
internal sealed class PlyExporter : FileOperationBase
{
    /// <summary>
    /// Shared by both passes: it is seeded with 0 and then takes one cumulative vertex total per
    /// mesh, so entry k is the file index of mesh k's first vertex. Meshes with 4 and 6 vertices
    /// give [0, 4, 10], and the second mesh's local index 2 is written as 6.
    /// </summary>
    List<int> firstFaceFromFStl { get; set; }
    FExportPlySettings mExportPlySettings { get; set; }

    public PlyExporter(ExportContext context, ProgressCallback progress, string saveFilename, FExportPlySettings plySettings, bool exportModelsSelectedOnly)
        : base(context, progress, saveFilename, exportModelsSelectedOnly)
    {
        mExportPlySettings = plySettings;
        firstFaceFromFStl = new List<int>();
    }

    protected override void ExecuteCore()
    {
        if (string.IsNullOrEmpty(GetSourcePath()))
        {
            // Thrown before any file is created, so an empty path leaves the disk untouched.
            throw new ArgumentNullException("FErrorSaveFilenameEmpty");
        }
        BeginProgress();

        GetWriter()?.Invoke(ResourceStrings.GetString204(), 1, 100, string.Empty);
        int numberOfPoints = 0;
        int numberOfFaces = 0;
        // These totals go into the header's element lines and must match what the passes below
        // actually write. They are summed over each model and its GetChildren2 objects, using
        // TotalAltNameLength for points and TotalNameLength for faces.
        foreach (StlModel fstl in FileOperationBase.GetFilteredObjects(GetIgnoreErrors()))
        {
            numberOfPoints += fstl.TotalAltNameLength();
            numberOfFaces += fstl.TotalNameLength();
            foreach (SceneObject lb in fstl.GetChildren2())
            {
                numberOfPoints += lb.TotalAltNameLength();
                numberOfFaces += lb.TotalNameLength();
            }
        }

        // File.Create overwrites any existing file, and the using block closes it after the chosen
        // writer finishes.
        if (mExportPlySettings.Binary)
        {
            using (var fs = File.Create(GetSourcePath()))
            {
                fexportFileBinaryPLY(fs, numberOfPoints, numberOfFaces);
            }
        }
        else
        {
            using (var fs = File.Create(GetSourcePath()))
            {
                fexportFileASCIIPLY(fs, numberOfPoints, numberOfFaces);
            }
        }

        StopTiming();
        // Reports the result only after timing has stopped and the file has been closed.
        resultCallback(false, null);
    }

    private void fexportFileASCIIPLY(Stream fs, int numberOfPoints, int numberOfFaces)
    {
        // Disposing the StreamWriter flushes it and closes the underlying file stream.
        using (StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.ASCII))
        {
            sw.WriteLine("ply");
            sw.WriteLine("format ascii 1.0");
            sw.WriteLine("comment by Example Labs - www.examplelabs.example");
            sw.WriteLine("element vertex " + numberOfPoints);
            sw.WriteLine("property float x");
            sw.WriteLine("property float y");
            sw.WriteLine("property float z");
            sw.WriteLine("element face " + numberOfFaces);
            // Each face is written as a count followed by that many indices, and the count here is
            // always 3.
            sw.WriteLine("property list uchar int vertex_indices");
            sw.WriteLine("end_header");

            firstFaceFromFStl.Add(0);
            // Mesh order is the model's GetChildren meshes, then the ToChildList meshes of each
            // GetChildren2 object; the index pass repeats this exact order.
            foreach (StlModel fstl in PrintSession.Models.Where(fisModelsToBeExportedAll))
            {
                foreach (FoldableMesh tnc in fstl.GetChildren())
                {
                    fexportTriangleToFilePointsPLY_ASCII(sw, tnc);
                }
                foreach (SceneObject ablb in fstl.GetChildren2())
                {
                    foreach (FoldableMesh tnc in ablb.ToChildList())
                    {
                        fexportTriangleToFilePointsPLY_ASCII(sw, tnc);
                    }
                }
            }
            // count walks firstFaceFromFStl by position. This filter yields the same result as
            // fisModelsToBeExportedAll, so it visits the same meshes as the vertex pass.
            int count = 0;
            foreach (StlModel fstl in PrintSession.Models.Where(x => x.GetIsStale() || x.GetIsStale() == GetIgnoreErrors()))
            {
                foreach (FoldableMesh tnc in fstl.GetChildren())
                {
                    fexportTriangleToFileIndicesPLY_ASCII(sw, tnc, firstFaceFromFStl[count]);
                    count++;
                }
                foreach (SceneObject ablb in fstl.GetChildren2())
                {
                    foreach (FoldableMesh tnc in ablb.ToChildList())
                    {
                        fexportTriangleToFileIndicesPLY_ASCII(sw, tnc, firstFaceFromFStl[count]);
                        count++;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Writes each vertex's world position with the machine's OriginX and OriginY subtracted and Z
    /// left unchanged. An origin of (100, 50) turns (110, 60, 5) into "10 10 5". The invariant
    /// culture keeps '.' as the decimal separator whatever the locale.
    /// </summary>
    private void fexportTriangleToFilePointsPLY_ASCII(StreamWriter sr, FoldableMesh face)
    {
        for (int i = 0; i < face.GetVertices().Length; i++)
        {
            Vector32 transformPoint = face.GetWorldVertexAt(face.GetVertices()[i]);
            transformPoint.VectorX -= PrintSession.GetCurrentMachine().OriginX;
            transformPoint.VectorY -= PrintSession.GetCurrentMachine().OriginY;
            sr.WriteLine(transformPoint.VectorX.ToString(CultureInfo.InvariantCulture) + " " + transformPoint.VectorY.ToString(CultureInfo.InvariantCulture) + " " + transformPoint.VectorZ.ToString(CultureInfo.InvariantCulture));
        }
        // Adds this mesh's vertex count to the last total, which gives the offset of the next
        // mesh.
        firstFaceFromFStl.Add(firstFaceFromFStl.Last() + face.GetVertices().Length);
    }
    /// <summary>
    /// Writes one "3 a b c" line per triangle. With firstIndex 4, local indices 0 1 2 become "3 4 5
    /// 6".
    /// </summary>
    private void fexportTriangleToFileIndicesPLY_ASCII(StreamWriter sr, FoldableMesh face, int firstIndex)
    {
        for (int i = 0; i < face.GetTriangles().Length; i++)
        {
            sr.Write("3");
            for (int j = 0; j < 3; j++)
            {
                sr.Write(" " + (face.GetTriangles()[i].Indices[j] + firstIndex));
            }
            sr.WriteLine();
        }
    }

    private void fexportFileBinaryPLY(Stream fs, int numberOfPoints, int numberOfFaces)
    {
        using (BinaryWriter bw = new BinaryWriter(fs, System.Text.Encoding.ASCII))
        {
            // The header is written as raw ASCII bytes because BinaryWriter.Write(string) would
            // insert a length prefix before each line.
            bw.Write(System.Text.Encoding.ASCII.GetBytes("ply"));
            // Each header line ends with a single 0x0A byte, independent of the platform line
            // ending that WriteLine would give.
            bw.Write((byte)0x0A);
            bw.Write(System.Text.Encoding.ASCII.GetBytes("format binary_little_endian 1.0"));
            bw.Write((byte)0x0A);
            bw.Write(System.Text.Encoding.ASCII.GetBytes("comment by Example Labs - www.examplelabs.example"));
            bw.Write((byte)0x0A);
            bw.Write(System.Text.Encoding.ASCII.GetBytes("element vertex " + numberOfPoints));
            bw.Write((byte)0x0A);
            bw.Write(System.Text.Encoding.ASCII.GetBytes("property float x"));
            bw.Write((byte)0x0A);
            bw.Write(System.Text.Encoding.ASCII.GetBytes("property float y"));
            bw.Write((byte)0x0A);
            bw.Write(System.Text.Encoding.ASCII.GetBytes("property float z"));
            bw.Write((byte)0x0A);
            bw.Write(System.Text.Encoding.ASCII.GetBytes("element face " + numberOfFaces));
            bw.Write((byte)0x0A);
            bw.Write(System.Text.Encoding.ASCII.GetBytes("property list uchar int vertex_indices"));
            bw.Write((byte)0x0A);
            bw.Write(System.Text.Encoding.ASCII.GetBytes("end_header"));
            bw.Write((byte)0x0A);

            firstFaceFromFStl.Add(0);
            foreach (StlModel fstl in PrintSession.Models.Where(fisModelsToBeExportedBinary))
            {
                foreach (FoldableMesh tnc in fstl.GetChildren())
                {
                    fexportTriangleToFilePointsPLY_Binary(bw, tnc);
                }
                foreach (SceneObject ablb in fstl.GetChildren2())
                {
                    foreach (FoldableMesh tnc in ablb.ToChildList())
                    {
                        fexportTriangleToFilePointsPLY_Binary(bw, tnc);
                    }
                }
            }
            int count = 0;
            foreach (StlModel fstl in PrintSession.Models.Where(fisModelsToBeExportedSupport))
            {
                foreach (FoldableMesh tnc in fstl.GetChildren())
                {
                    fexportTriangleToFileIndicesPLY_Binary(bw, tnc, firstFaceFromFStl[count]);
                    count++;
                }
                foreach (SceneObject ablb in fstl.GetChildren2())
                {
                    foreach (FoldableMesh tnc in ablb.ToChildList())
                    {
                        fexportTriangleToFileIndicesPLY_Binary(bw, tnc, firstFaceFromFStl[count]);
                        count++;
                    }
                }
            }
        }
    }
    private void fexportTriangleToFilePointsPLY_Binary(BinaryWriter bw, FoldableMesh face)
    {
        for (int i = 0; i < face.GetVertices().Length; i++)
        {
            Vector32 transformPoint = face.GetWorldVertexAt(face.GetVertices()[i]);
            transformPoint.VectorX -= PrintSession.GetCurrentMachine().OriginX;
            transformPoint.VectorY -= PrintSession.GetCurrentMachine().OriginY;
            // BinaryWriter always writes little-endian, which matches the declared format, and
            // each coordinate is cast to a 4-byte float as the header's float properties require.
            bw.Write((float)transformPoint.VectorX);
            bw.Write((float)transformPoint.VectorY);
            bw.Write((float)transformPoint.VectorZ);
        }
        firstFaceFromFStl.Add(firstFaceFromFStl.Last() + face.GetVertices().Length);
    }
    private void fexportTriangleToFileIndicesPLY_Binary(BinaryWriter bw, FoldableMesh face, int firstIndex)
    {
        for (int i = 0; i < face.GetTriangles().Length; i++)
        {
            // With the writer's ASCII encoding this char becomes the single byte 3, which is the
            // uchar count of the face's index list.
            bw.Write('\x03');
            for (int j = 0; j < 3; j++)
            {
                // Each shifted index follows the count byte directly, with no separators, in
                // BinaryWriter's little-endian form.
                bw.Write(face.GetTriangles()[i].Indices[j] + firstIndex);
            }
        }
    }

    /// <summary>
    /// Returns true for a stale model, and for any other model only when GetIgnoreErrors() is
    /// false. So every model is exported when errors are not ignored, and only stale ones when they
    /// are.
    /// </summary>
    private bool fisModelsToBeExportedBinary(StlModel x)
    {
        if (x.GetIsStale())
            return true;
        return x.GetIsStale() == GetIgnoreErrors();
    }
    /// <summary>
    /// Same rule as fisModelsToBeExportedBinary, used for the ASCII vertex pass.
    /// </summary>
    private bool fisModelsToBeExportedAll(StlModel x)
    {
        if (x.GetIsStale())
            return true;
        return x.GetIsStale() == GetIgnoreErrors();
    }
    /// <summary>
    /// Same rule again, which keeps the binary index pass in step with the binary vertex pass.
    /// </summary>
    private bool fisModelsToBeExportedSupport(StlModel x)
    {
        if (x.GetIsStale())
            return true;
        return x.GetIsStale() == GetIgnoreErrors();
    }
}
