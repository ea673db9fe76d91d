/*
 * Exports the current print session's models into a data folder. UpdateModelIndex reconciles the
 * cached manifest entries with the session's models, records audit entries for models that
 * appeared or disappeared, and writes the model index as JSON. SaveProjectCache then saves the
 * project cache. ExportModels writes one folder per model with a manifest JSON, binary mesh files
 * and a 256x256 PNG preview, and SaveOverviewImage writes an 800x600 PNG. ExecuteCore runs these
 * steps in that order and stops at the first one that returns false. The manifest ids assigned
 * during indexing are what ExportModels uses to name each model's folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using MiteZa.objects;
using SkiaSharp;

internal sealed class ModelExporter : FileOperationBase
{
    public ModelExporter(ExportContext context, ProgressCallback progress) : base(context, progress, null, false)
    {
    }

    protected override void ExecuteCore()
    {
        BeginProgress();
        if (!UpdateModelIndex())
        {
            resultCallback?.Invoke(true, null);
            return;
        }

        if (!SaveProjectCache())
        {
            resultCallback?.Invoke(false, null);
            return;
        }

        if (!ExportModels())
        {
            resultCallback?.Invoke(false, null);
            return;
        }

        if (!SaveOverviewImage())
        {
            resultCallback?.Invoke(false, null);
            return;
        }

        StopTiming();
        resultCallback?.Invoke(false, null);
    }

    private bool UpdateModelIndex()
    {
        // Audit records are collected first so the same list can feed both the shared
        // modifications list and each matching manifest further down.
        List<AuditRecord> list = new List<AuditRecord>();
        if (ModelCacheLoader.GetModelEntries() != null)
        {
            foreach (StlModel stl in PrintSession.Models)
            {
                // Names are compared by exact string equality, so a renamed model counts as one
                // model added and one removed.
                if (ModelCacheLoader.GetModelEntries().Where((ModelManifest entry) => entry.name.Equals(stl.Name)).Count() == 0)
                {
                    list.Add(new AuditRecord
                    {
                        operation = StringPool.GetString(313568171),
                        timestamp = DateTime.UtcNow.ToString(StringPool.GetString(313784155)),
                        user = Environment.UserName,
                        model = stl.Name
                    });
                }
            }

            // This is the reverse check: a manifest entry with no session model of the same name
            // gets the other kind of record.
            foreach (ModelManifest entry in ModelCacheLoader.GetModelEntries())
            {
                if (PrintSession.Models.Where((StlModel stl) => stl.Name == entry.name).Count() == 0)
                {
                    list.Add(new AuditRecord
                    {
                        operation = StringPool.GetString(313568154),
                        timestamp = DateTime.UtcNow.ToString(StringPool.GetString(313784155)),
                        user = Environment.UserName,
                        model = entry.name
                    });
                }
            }

            ModelCacheLoader.GetModelData().modifications.AddRange(list);
        }

        // A missing folder ends the step before anything is written, and ExecuteCore then skips
        // every later step.
        if (!Directory.Exists(ModelCacheLoader.GetDataRoot() + FileSystemUtils.GetDirectorySeparator() + StringPool.GetString(313568136) + FileSystemUtils.GetDirectorySeparator()))
        {
            return false;
        }

        // New ids continue from the number of existing subfolders, so with 3 subfolders the next
        // two new models get ids "4" and "5".
        int modelCount = Directory.GetDirectories(ModelCacheLoader.GetDataRoot() + FileSystemUtils.GetDirectorySeparator() + StringPool.GetString(313568136) + FileSystemUtils.GetDirectorySeparator()).Length;
        if (ModelCacheLoader.GetModelEntries() == null)
        {
            return false;
        }

        // The models list is rebuilt on every run with one entry per session model, in session
        // order. Manifest entries for removed models are never taken out of the entries list.
        ModelCacheLoader.GetModelData().models.Clear();
        foreach (StlModel single in PrintSession.Models)
        {
            // GetModelEntries was checked for null before this loop, so it is non-null by this
            // point.
            ModelManifest manifest = ModelCacheLoader.GetModelEntries().FirstOrDefault((ModelManifest entry) => entry.name == single.Name);
            if (manifest == null)
            {
                manifest = new ModelManifest();
                manifest.version = StringPool.GetString(313622547);
                manifest.name = single.Name;
                manifest.id = ++modelCount + string.Empty;
                ModelCacheLoader.GetModelEntries().Add(manifest);
            }

            // The index entry, modelUri and supportsUri share one prefix built from the profile
            // name, the data Id and the manifest id, and differ only in the trailing string.
            string item = StringPool.GetString(313566333) + ModelCacheLoader.GetProfileName() + StringPool.GetString(313566314) + ModelCacheLoader.GetModelData().Id + StringPool.GetString(313566296) + manifest.id + StringPool.GetString(313566283);
            ModelCacheLoader.GetModelData().models.Add(item);
            manifest.modelUri = StringPool.GetString(313566333) + ModelCacheLoader.GetProfileName() + StringPool.GetString(313566314) + ModelCacheLoader.GetModelData().Id + StringPool.GetString(313566296) + manifest.id + StringPool.GetString(313566265);
            manifest.supportsUri = StringPool.GetString(313566333) + ModelCacheLoader.GetProfileName() + StringPool.GetString(313566314) + ModelCacheLoader.GetModelData().Id + StringPool.GetString(313566296) + manifest.id + StringPool.GetString(313566246);
            // supportsUri is kept only when every child of the model is a group; otherwise it is
            // cleared to null.
            if (!single.AllChildrenAreGroups())
            {
                manifest.supportsUri = null;
            }

            manifest.volume_mm3 = single.GetTotalWidth();
            manifest.surface_mm2 = single.GetTotalHeight();
            manifest.supportRatio = single.GetLiveSupportVolume() / single.GetTotalWidth();
            if (manifest.modifications == null)
            {
                manifest.modifications = new List<AuditRecord>();
            }

            // Records are appended on every export and existing ones are never cleared, so a
            // manifest's modifications list grows across runs.
            manifest.modifications.AddRange(list.Where((AuditRecord record) => record.operation.Contains(manifest.name)));
        }

        // FileMode.Create replaces any existing index file. Only this serialization is guarded;
        // exceptions from the steps above are not caught here.
        try
        {
            using FileStream serializer = new FileStream(ModelCacheLoader.GetDataRoot() + FileSystemUtils.GetDirectorySeparator() + StringPool.GetString(313566226), FileMode.Create);
            JsonSerializerOptions options = new JsonSerializerOptions
            {
                WriteIndented = true
            };
            JsonSerializer.Serialize(serializer, ModelCacheLoader.GetModelData(), options);
        }
        catch (Exception ex)
        {
            WriteWarning(StringPool.GetString(313566462) + ex.Message + Environment.NewLine);
            return false;
        }

        return true;
    }

    private bool SaveProjectCache()
    {
        // Only exceptions thrown by SetActive become a warning and a false result; a failure in
        // the constructor propagates to the caller.
        ProjectFileSaver saver = new ProjectFileSaver(null, null, ModelCacheLoader.GetCacheFilePath(), false);
        try
        {
            saver.SetActive(true);
        }
        catch (Exception ex)
        {
            WriteWarning(StringPool.GetString(313566422) + ex.Message + Environment.NewLine);
            return false;
        }

        return true;
    }

    private bool ExportModels()
    {
        // The counter rises for every model, including skipped ones, so the progress count always
        // reaches Models.Count.
        int index = 0;
        foreach (StlModel single in PrintSession.Models)
        {
            index++;
            Logger.Write(index, PrintSession.Models.Count, StringPool.GetString(313566381) + single.Name);
            // text always holds the path currently being written, so each catch block can name the
            // file that failed.
            string text = string.Empty;
            ModelManifest manifest = ModelCacheLoader.GetModelEntries().FirstOrDefault((ModelManifest entry) => entry.name == single.Name);
            // A model with no matching manifest is skipped without a warning and gets no folder.
            if (manifest == null)
            {
                continue;
            }

            try
            {
                string directory = ModelCacheLoader.GetDataRoot() + FileSystemUtils.GetDirectorySeparator() + StringPool.GetString(313566352) + FileSystemUtils.GetDirectorySeparator() + manifest.id;
                text = ModelCacheLoader.GetDataRoot() + FileSystemUtils.GetDirectorySeparator() + StringPool.GetString(313566352) + FileSystemUtils.GetDirectorySeparator() + manifest.id + FileSystemUtils.GetDirectorySeparator() + StringPool.GetString(313566341);
                // The per-model folder is created on demand, and the files inside it are
                // overwritten on each export.
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                using (FileStream serializer = new FileStream(text, FileMode.Create))
                {
                    JsonSerializerOptions options = new JsonSerializerOptions
                    {
                        WriteIndented = true
                    };
                    JsonSerializer.Serialize(serializer, manifest, options);
                }
            }
            catch (Exception ex)
            {
                WriteWarning(StringPool.GetString(313566578) + text + StringPool.GetString(313757252) + ex.Message + Environment.NewLine);
                return false;
            }

            try
            {
                text = ModelCacheLoader.GetDataRoot() + FileSystemUtils.GetDirectorySeparator() + StringPool.GetString(313566352) + FileSystemUtils.GetDirectorySeparator() + manifest.id + FileSystemUtils.GetDirectorySeparator() + StringPool.GetString(313566543);
                // The first mesh file holds the model's direct children. The second holds the
                // children of the GetChildren2 objects, flattened into one list, and is written
                // only when that list is non-empty.
                WriteMeshBinary(text, single.GetChildren());
                List<FoldableMesh> list = single.GetChildren2().SelectMany((SceneObject child) => child.GetChildren()).ToList();
                if (list.Count > 0)
                {
                    text = ModelCacheLoader.GetDataRoot() + FileSystemUtils.GetDirectorySeparator() + StringPool.GetString(313566352) + FileSystemUtils.GetDirectorySeparator() + manifest.id + FileSystemUtils.GetDirectorySeparator() + StringPool.GetString(313566527);
                    WriteMeshBinary(text, list);
                }
            }
            catch (Exception ex2)
            {
                WriteWarning(StringPool.GetString(313566506) + text + StringPool.GetString(313757252) + ex2.Message + Environment.NewLine);
                return false;
            }

            try
            {
                // Any failure, here or above, ends the whole export at this model. Later models
                // are not processed, and files already written stay on disk.
                SKBitmap sKBitmap = ToolbarCommands.TopViewExport.RenderSelection(256, 256, true, SKColors.White, false, single);
                using FileStream stream = new FileStream(ModelCacheLoader.GetDataRoot() + FileSystemUtils.GetDirectorySeparator() + StringPool.GetString(313566352) + FileSystemUtils.GetDirectorySeparator() + manifest.id + FileSystemUtils.GetDirectorySeparator() + StringPool.GetString(313730654), FileMode.Create);
                sKBitmap.Encode(SKEncodedImageFormat.Png, 100).SaveTo(stream);
            }
            catch (Exception ex3)
            {
                WriteWarning(StringPool.GetString(313566719) + ex3.Message + Environment.NewLine);
                return false;
            }
        }

        return true;
    }

    private bool SaveOverviewImage()
    {
        try
        {
            // Unlike the per-model preview, no model is passed as the selection.
            SKBitmap sKBitmap = ToolbarCommands.TopViewExport.RenderSelection(800, 600, true, SKColors.White, false, null);
            using FileStream stream = new FileStream(ModelCacheLoader.GetDataRoot() + FileSystemUtils.GetDirectorySeparator() + StringPool.GetString(313730654), FileMode.Create);
            sKBitmap.Encode(SKEncodedImageFormat.Png, 100).SaveTo(stream);
        }
        catch (Exception ex)
        {
            WriteWarning(StringPool.GetString(313566685) + ex.Message + Environment.NewLine);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Writes, in order: the header bytes (raw ASCII, with no length prefix), a 32-bit unsigned
    /// constant, the int 1, the vertex count, the face count, each vertex as three doubles in world
    /// space, and each triangle as three int indices. Each vertex takes 24 bytes and each triangle
    /// takes 12.
    /// </summary>
    public void WriteMeshBinary(string path, List<FoldableMesh> meshes)
    {
        using Stream output = new FileStream(path, FileMode.Create);
        using BinaryWriter binaryWriter = new BinaryWriter(output);
        binaryWriter.Write(Encoding.ASCII.GetBytes(StringPool.GetString(313566647)));
        binaryWriter.Write(305419896u);
        binaryWriter.Write(1);
        // Totals cover all meshes together; the vertices of all meshes come first, then the
        // triangles, each index offset by the vertices of the meshes before its own.
        int faceCount = meshes.Sum((FoldableMesh mesh) => mesh.GetTriangles().Length);
        int vertexCount = meshes.Sum((FoldableMesh mesh) => mesh.GetVertices().Length);
        // The vertex count is written before the face count, even though the face count is
        // computed first.
        binaryWriter.Write(vertexCount);
        binaryWriter.Write(faceCount);
        foreach (FoldableMesh item in meshes)
        {
            Vector32[] array = item.GetVertices();
            foreach (Vector32 vertex in array)
            {
                Vector32 worldVertex = item.TransformToWorld(vertex);
                binaryWriter.Write((double)worldVertex.VectorX);
                binaryWriter.Write((double)worldVertex.VectorY);
                binaryWriter.Write((double)worldVertex.VectorZ);
            }
        }

        // Example: for meshes with 4 and 3 vertices, the second mesh's local index 0 is written as
        // 4. This only works because the offset advances after each mesh's triangles, in the same
        // order the vertices were written.
        int offset = 0;
        foreach (FoldableMesh item in meshes)
        {
            Triangle[] array2 = item.GetTriangles();
            foreach (Triangle triangle in array2)
            {
                binaryWriter.Write(triangle.Vertices[0] + offset);
                binaryWriter.Write(triangle.Vertices[1] + offset);
                binaryWriter.Write(triangle.Vertices[2] + offset);
            }
            offset += item.GetVertices().Length;
        }
    }
}
