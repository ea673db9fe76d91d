/*
 * Exports models and linked copies as STL, in binary or ASCII form as the settings choose. In
 * separate-files mode, ExecuteCore treats the path as a directory and gives each model and each
 * linked copy its own file, plus a support-only file when supports are split out; otherwise
 * everything goes into one file. WriteBinary and WriteAscii visit models and then linked copies,
 * writing meshes, supports or both, and report progress through Logger. The triangle writers shift
 * each vertex by the copy's offset and the negated machine origin, and can clamp negative Z to
 * zero.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using MiteZa.fobject;
using MiteZa.fsettings;
using MiteZa.objects;

[MenuItem(".stl", CommandCategory.Save, "\n   (Stereolithography file) The standard file for 3d printing. The program can export to binary or ascii stl format. Supports will be exported as well as seperate files or all joined together.\n    ", 0)]
internal sealed class StlExporter : FileOperationBase
{
    /// <summary>
    /// Set once by the constructor; ExecuteCore may also store a default support suffix into this
    /// same object when it is empty.
    /// </summary>
    private FExportStlSettings settings;

    // The file names this export has written, so parts that share a name get files of their own.
    private HashSet<string> fileNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// A null list means the objects or linked copies are gathered through GetFilteredObjects and
    /// GetFilteredLinkedCopies with selectionOnly; a supplied list is used as it is.
    /// </summary>
    public StlExporter(ExportContext context, ProgressCallback progress, string path, FExportStlSettings exportSettings, bool selectionOnly, List<StlModel> models = null, List<FLinkedCopy> linkedCopies = null)
        : base(context, progress, path, selectionOnly)
    {
        SetSettings(exportSettings);
        if (models == null)
        {
            StoredObjects = GetFilteredObjects(selectionOnly);
        }
        else
        {
            StoredObjects = models;
        }
        if (linkedCopies == null)
        {
            LinkedCopies = GetFilteredLinkedCopies(selectionOnly);
            return;
        }
        LinkedCopies = linkedCopies;
    }

    private FExportStlSettings GetSettings()
    {
        return settings;
    }

    private void SetSettings(FExportStlSettings value)
    {
        settings = value;
    }

    protected override void ExecuteCore()
    {
        // The path is required in both modes, so a null or empty one throws before progress begins
        // or anything on disk is touched.
        if (string.IsNullOrEmpty(GetSourcePath()))
        {
            throw new ArgumentNullException(StringPool.GetString(313568711));
        }
        BeginProgress();
        string extension = StringPool.GetString(313769306);
        // In this mode the path names a directory: a file already at that path is deleted so the
        // directory can be created in its place.
        if (GetSettings().SeperateFiles)
        {
            if (File.Exists(GetSourcePath()))
            {
                File.Delete(GetSourcePath());
            }
            if (!Directory.Exists(GetSourcePath()))
            {
                Directory.CreateDirectory(GetSourcePath());
            }
            foreach (StlModel model in StoredObjects)
            {
                // Every copy of the extension is removed from the sanitized name and then one is
                // appended, so a name that already ends in it doesn't get it twice.
                string fileName = string.Concat(FileSystemUtils.SanitizeFileName(model.Name).Replace(extension, string.Empty), extension);
                fileName = FileSystemUtils.MakeFileNameUnique(fileNames, fileName, extension);
                // Without a suffix, the support file name would equal the model file name and
                // overwrite it. An empty suffix is therefore replaced by a default, which is
                // written back into the settings for later iterations.
                if (GetSettings().SeperateSupportFiles && string.IsNullOrEmpty(GetSettings().SeperateSupportFilesSuffix))
                {
                    GetSettings().SeperateSupportFilesSuffix = StringPool.GetString(313635140);
                }
                // Places the suffix before the extension: with suffix S and extension E, "partE"
                // becomes "partSE".
                string supportFileName = fileName.Replace(extension, string.Concat(GetSettings().SeperateSupportFilesSuffix, extension));
                using (Stream stream = File.Create(string.Concat(GetSourcePath(), FileSystemUtils.GetDirectorySeparator(), fileName)))
                {
                    if (GetSettings().Binary)
                    {
                        // The main file always holds the model meshes, and holds the supports only
                        // when they aren't split into a file of their own.
                        WriteBinary(stream, new List<StlModel> { model }, null, true, !GetSettings().SeperateSupportFiles, true);
                    }
                    else
                    {
                        WriteAscii(stream, new List<StlModel> { model }, null, true, !GetSettings().SeperateSupportFiles);
                    }
                }
                if (GetSettings().SeperateSupportFiles)
                {
                    // Sanitized again because the suffix comes from settings, not from the already
                    // sanitized model name.
                    using (Stream stream = File.Create(string.Concat(GetSourcePath(), FileSystemUtils.GetDirectorySeparator(), FileSystemUtils.SanitizeFileName(supportFileName))))
                    {
                        if (GetSettings().Binary)
                        {
                            // The support file leaves out the model meshes and holds supports
                            // only.
                            WriteBinary(stream, new List<StlModel> { model }, null, false, true, true);
                        }
                        else
                        {
                            WriteAscii(stream, new List<StlModel> { model }, null, false, true);
                        }
                    }
                }
            }
            // Linked copies follow the same naming and file scheme, named after the copy and
            // passed the same fileNames set as the models, so a copy named like a model still gets
            // its own file.
            foreach (FLinkedCopy copy in LinkedCopies)
            {
                string fileName = string.Concat(FileSystemUtils.SanitizeFileName(copy.Name).Replace(extension, string.Empty), extension);
                fileName = FileSystemUtils.MakeFileNameUnique(fileNames, fileName, extension);
                if (GetSettings().SeperateSupportFiles && string.IsNullOrEmpty(GetSettings().SeperateSupportFilesSuffix))
                {
                    GetSettings().SeperateSupportFilesSuffix = StringPool.GetString(313635140);
                }
                string supportFileName = fileName.Replace(extension, string.Concat(GetSettings().SeperateSupportFilesSuffix, extension));
                using (Stream stream = File.Create(string.Concat(GetSourcePath(), FileSystemUtils.GetDirectorySeparator(), fileName)))
                {
                    if (GetSettings().Binary)
                    {
                        WriteBinary(stream, null, new List<FLinkedCopy> { copy }, true, !GetSettings().SeperateSupportFiles, true);
                    }
                    else
                    {
                        WriteAscii(stream, null, new List<FLinkedCopy> { copy }, true, !GetSettings().SeperateSupportFiles);
                    }
                }
                if (GetSettings().SeperateSupportFiles)
                {
                    using (Stream stream = File.Create(string.Concat(GetSourcePath(), FileSystemUtils.GetDirectorySeparator(), FileSystemUtils.SanitizeFileName(supportFileName))))
                    {
                        if (GetSettings().Binary)
                        {
                            WriteBinary(stream, null, new List<FLinkedCopy> { copy }, false, true, true);
                        }
                        else
                        {
                            WriteAscii(stream, null, new List<FLinkedCopy> { copy }, false, true);
                        }
                    }
                }
            }
        }
        else
        {
            // In single-file mode, a directory path gets a fixed file name appended, and the new
            // path is stored through SetSourcePath.
            if (FileSystemUtils.IsDirectoryPath(GetSourcePath()))
            {
                SetSourcePath(string.Concat(GetSourcePath(), FileSystemUtils.GetDirectorySeparator(), StringPool.GetString(313641378)));
            }
            using (Stream stream = File.Create(GetSourcePath()))
            {
                if (GetSettings().Binary)
                {
                    // Everything goes into one file: all models and linked copies, with both
                    // meshes and supports.
                    WriteBinary(stream, StoredObjects, LinkedCopies, true, true, true);
                }
                else
                {
                    WriteAscii(stream, StoredObjects, LinkedCopies, true, true);
                }
            }
        }
        StopTiming();
        resultCallback?.Invoke(false, null);
    }

    /// <summary>
    /// Writes binary STL: an 80-byte header, a 32-bit triangle count, then one 50-byte record per
    /// triangle from WriteTriangleBinary. The flags choose meshes, supports or both, and
    /// closeStream decides whether the writer, and with it the stream, is disposed at the end.
    /// </summary>
    public void WriteBinary(Stream stream, List<StlModel> models, List<FLinkedCopy> linkedCopies, bool includeModels, bool includeSupports, bool closeStream)
    {
        BinaryWriter writer = new BinaryWriter(stream, Encoding.ASCII);
        byte[] headerText = Encoding.ASCII.GetBytes(UiTheme.GetPreviewText());
        byte[] header = new byte[80];
        // The header text is cut at 80 bytes; a shorter text leaves the rest of the header
        // zero-filled.
        Buffer.BlockCopy(headerText, 0, header, 0, Math.Min(headerText.Length, header.Length));
        int triangleCount = 0;
        int total = 0;
        // ComputeTotals is given the same lists and flags as the loops below, because the count it
        // returns goes into the header ahead of the triangles; total is the number of progress
        // steps.
        ComputeTotals(models, linkedCopies, includeModels, includeSupports, out triangleCount, out total);
        writer.Write(header);
        writer.Write((uint)triangleCount);
        int progress = 0;
        string separator = StringPool.GetString(313760837);
        if (models != null)
        {
            foreach (StlModel model in models)
            {
                if (includeModels)
                {
                    foreach (FoldableMesh mesh in model.ToChildList())
                    {
                        // Progress advances once per model mesh, but below it advances once per
                        // support object, however many meshes that support has.
                        progress++;
                        Logger.Write(progress, total, separator + ResourceStrings.GetString204() + separator + model.Name);
                        WriteTriangleBinary(writer, mesh, null);
                    }
                }
                if (includeSupports)
                {
                    foreach (SceneObject support in model.GetChildren2())
                    {
                        progress++;
                        Logger.Write(progress, total, separator + ResourceStrings.GetString204() + separator + support.Name);
                        foreach (FoldableMesh mesh in support.ToChildList())
                        {
                            WriteTriangleBinary(writer, mesh, null);
                        }
                    }
                }
            }
        }
        if (linkedCopies != null)
        {
            foreach (FLinkedCopy copy in linkedCopies)
            {
                // A linked copy writes its source model's meshes and supports, shifted by the
                // copy's relative offset.
                StlModel source = copy.GetSource();
                Vector32 offset = copy.GetRelativeOffset();
                if (includeModels)
                {
                    foreach (FoldableMesh mesh in source.ToChildList())
                    {
                        progress++;
                        Logger.Write(progress, total, separator + ResourceStrings.GetString204() + separator + source.Name);
                        WriteTriangleBinary(writer, mesh, offset);
                    }
                }
                if (includeSupports)
                {
                    foreach (SceneObject support in source.GetChildren2())
                    {
                        progress++;
                        Logger.Write(progress, total, separator + ResourceStrings.GetString204() + separator + support.Name);
                        foreach (FoldableMesh mesh in support.ToChildList())
                        {
                            WriteTriangleBinary(writer, mesh, offset);
                        }
                    }
                }
            }
        }
        // With closeStream false the writer is left undisposed, so the caller's stream stays open
        // for further writes.
        if (closeStream)
        {
            writer.Dispose();
        }
    }

    private void WriteAscii(Stream stream, List<StlModel> models, List<FLinkedCopy> linkedCopies, bool includeModels, bool includeSupports)
    {
        // Disposing the StreamWriter at the end also closes the stream, so in ASCII mode the
        // stream is closed when this returns.
        using (StreamWriter writer = new StreamWriter(stream, Encoding.ASCII))
        {
            // The opening line is written first; the closing text follows after all triangles.
            writer.WriteLine(StringPool.GetString(313565849));
            int triangleCount = 0;
            int total = 0;
            // ASCII STL has no count header, so total matters here only for the progress steps.
            ComputeTotals(models, linkedCopies, includeModels, includeSupports, out triangleCount, out total);
            int progress = 0;
            string separator = StringPool.GetString(313760837);
            if (models != null)
            {
                foreach (StlModel model in models)
                {
                    if (includeModels)
                    {
                        foreach (FoldableMesh mesh in model.GetChildren())
                        {
                            progress++;
                            Logger.Write(progress, total, string.Concat(separator, ResourceStrings.GetString204(), separator, model.Name));
                            WriteTriangleAscii(writer, mesh, null);
                        }
                    }
                    if (includeSupports)
                    {
                        foreach (SceneObject support in model.GetChildren2())
                        {
                            progress++;
                            Logger.Write(progress, total, string.Concat(separator, ResourceStrings.GetString204(), separator, support.Name));
                            foreach (FoldableMesh mesh in support.ToChildList())
                            {
                                WriteTriangleAscii(writer, mesh, null);
                            }
                        }
                    }
                }
            }
            if (linkedCopies != null)
            {
                foreach (FLinkedCopy copy in linkedCopies)
                {
                    StlModel source = copy.GetSource();
                    Vector32 offset = copy.GetRelativeOffset();
                    if (includeModels)
                    {
                        foreach (FoldableMesh mesh in source.GetChildren())
                        {
                            progress++;
                            Logger.Write(progress, total, string.Concat(separator, ResourceStrings.GetString204(), separator, source.Name));
                            WriteTriangleAscii(writer, mesh, offset);
                        }
                    }
                    if (includeSupports)
                    {
                        foreach (SceneObject support in source.GetChildren2())
                        {
                            progress++;
                            Logger.Write(progress, total, string.Concat(separator, ResourceStrings.GetString204(), separator, support.Name));
                            foreach (FoldableMesh mesh in support.ToChildList())
                            {
                                WriteTriangleAscii(writer, mesh, offset);
                            }
                        }
                    }
                }
            }
            // Write adds no line break after the closing text.
            writer.Write(StringPool.GetString(313565828));
        }
    }

    /// <summary>
    /// Writes one 50-byte STL record per triangle: three floats for the normal slot, three floats
    /// for each of three corners, and a zero 2-byte attribute field.
    /// </summary>
    private void WriteTriangleBinary(BinaryWriter writer, FoldableMesh mesh, Vector32? offset)
    {
        // A missing offset means no shift beyond the machine origin.
        if (!offset.HasValue)
        {
            offset = Vector32.Zero;
        }
        // The machine origin is subtracted in X and Y only. For example, origin (100, 50) and copy
        // offset (10, 0, 0) turn a world vertex (120, 60, 5) into (30, 10, 5).
        Vector32 machineOffset = offset.Value + new Vector32(-PrintSession.GetCurrentMachine().OriginX, -PrintSession.GetCurrentMachine().OriginY, 0f);
        for (int triangle = 0; triangle < mesh.GetTriangles().Length; triangle++)
        {
            // The value from GetTransformedVertex for the triangle index fills the record's normal
            // slot and is written as it is, without the vertex shift.
            Vector32 normal = mesh.GetTransformedVertex(triangle);
            writer.Write(normal.X);
            writer.Write(normal.Y);
            writer.Write(normal.Z);
            for (int corner = 0; corner < 3; corner++)
            {
                // Each corner's vertex index is looked up in the face, resolved to world
                // coordinates, then shifted.
                Vector32 vertex = mesh.GetWorldVertexAt(mesh.GetFaceVertex(triangle, corner)) + machineOffset;
                // ZCorrection clamps after the shift, so a vertex at Z -0.02 is written at 0 while
                // X and Y keep their values.
                if (GetSettings().ZCorrection && vertex.Z < 0f)
                {
                    vertex.Z = 0f;
                }
                writer.Write(vertex.X);
                writer.Write(vertex.Y);
                writer.Write(vertex.Z);
            }
            // BinaryWriter writes a short as two bytes, which makes the record's attribute byte
            // count zero.
            writer.Write((short)0);
        }
    }

    /// <summary>
    /// Text counterpart of WriteTriangleBinary, with the same offset, origin shift and Z clamp.
    /// Each triangle is written as a line with the normal-slot values, a fixed line, three vertex
    /// lines and two fixed lines.
    /// </summary>
    private void WriteTriangleAscii(StreamWriter writer, FoldableMesh mesh, Vector32? offset)
    {
        if (!offset.HasValue)
        {
            offset = Vector32.Zero;
        }
        Vector32 machineOffset = offset.Value + new Vector32(-PrintSession.GetCurrentMachine().OriginX, -PrintSession.GetCurrentMachine().OriginY, 0f);
        // One format string and one separator from StringPool are used for every number in the
        // triangle.
        string format = StringPool.GetString(313566043);
        string separator = StringPool.GetString(313760837);
        for (int triangle = 0; triangle < mesh.GetTriangles().Length; triangle++)
        {
            Vector32 normal = mesh.GetTransformedVertex(triangle);
            // Numbers are formatted with the invariant culture, so the decimal separator is
            // always a point.
            writer.WriteLine(StringPool.GetString(313566062) + normal.X.ToString(format, CultureInfo.InvariantCulture) + separator + normal.Y.ToString(format, CultureInfo.InvariantCulture) + separator + normal.Z.ToString(format, CultureInfo.InvariantCulture));
            writer.WriteLine(StringPool.GetString(313566032));
            for (int corner = 0; corner < 3; corner++)
            {
                Vector32 vertex = mesh.GetWorldVertexAt(mesh.GetFaceVertex(triangle, corner)) + machineOffset;
                // Same clamp as in the binary writer, applied after the machine-origin shift.
                if (GetSettings().ZCorrection && vertex.Z < 0f)
                {
                    vertex.Z = 0f;
                }
                writer.WriteLine(StringPool.GetString(313566015) + vertex.X.ToString(format, CultureInfo.InvariantCulture) + separator + vertex.Y.ToString(format, CultureInfo.InvariantCulture) + separator + vertex.Z.ToString(format, CultureInfo.InvariantCulture));
            }
            writer.WriteLine(StringPool.GetString(313565996));
            writer.WriteLine(StringPool.GetString(313565980));
        }
    }
}
