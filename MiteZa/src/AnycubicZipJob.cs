/*
 * Reads and writes a print job stored as a zip archive: four indented JSON manifests, one binary
 * layer-data entry, preview images and one entry per layer. To export, the constructor builds the
 * manifests and three resized previews. LoadSlices then turns each Layer into a ShapeRecord and
 * records its geometry in the layers manifest. WriteHeader creates the archive and writes the
 * shared entries, ProcessLayer adds each layer's entry, and WriteFooter disposes the archive. To
 * import, WriteBody opens the archive for reading, restores the manifests and previews, and
 * WriteLayer decodes each layer entry. Every method after the first shares zipArchive, so
 * WriteHeader or WriteBody must run before them.
 */
using System.Text;
using System.Text.Json;
using SkiaSharp;

internal sealed class AnycubicZipJob : FileExporter
{
    private MiteZa.fjobV2.fpixeljob.fjobsinglefile.anycubiczip.SettingsManifest settingsManifest;

    private MiteZa.fjobV2.fpixeljob.fjobsinglefile.anycubiczip.LayersControllerManifest layersControllerManifest;

    private PrintSummary exposureSettings;

    private EnvironmentInfo metadata;

    private AnycubicSceneSlice layerData;

    private System.IO.Compression.ZipArchive zipArchive;

    /// <summary>
    /// Picks which of two entry-name suffixes ProcessLayer and LoadSlices use. WriteLayer accepts
    /// either suffix, trying the short one first.
    /// </summary>
    public bool UseShortNames = true;

    public AnycubicZipJob(string path)
        : base(path)
    {
    }

    /// <summary>
    /// The manifests are set before the previews because the preview sizes come from the settings
    /// manifest.
    /// </summary>
    public AnycubicZipJob(string path, MiteZa.fsettings.Machine machine, MiteZa.fsettings.PrintProfile profile, SKBitmap thumbnail, int layerCount, float usage, bool useShortNames)
        : base(machine, profile, path)
    {
        UseShortNames = useShortNames;
        SetIsPrepared(false);
        SetFilePath(path, PrintJob.GetContainerExtension(machine.SliceFormatId, machine.ZipExtension));
        SetSettingsManifest(new MiteZa.fjobV2.fpixeljob.fjobsinglefile.anycubiczip.SettingsManifest(machine, profile));
        SetLayersControllerManifest(new MiteZa.fjobV2.fpixeljob.fjobsinglefile.anycubiczip.LayersControllerManifest(machine, profile, layerCount));
        // Usage is divided by 1000 before it is stored, so 12500 becomes 12.5.
        SetExposureSettings(new PrintSummary(profile, usage / 1000f, profile.CalculatePrintSeconds(machine, layerCount)));
        SetMetadata(new EnvironmentInfo());
        SetLayerData(new AnycubicSceneSlice(machine, profile, layerCount));
        // Each preview is resized to the first two elements of one of the manifest's size arrays.
        SKBitmap firstPreview = SkiaHelpers.ResizeBitmap(thumbnail, GetSettingsManifest().awrb.awrz[0], GetSettingsManifest().awrb.awrz[1]);
        SKBitmap secondPreview = SkiaHelpers.ResizeBitmap(thumbnail, GetSettingsManifest().awrb.awsc[0], GetSettingsManifest().awrb.awsc[1]);
        SKBitmap thirdPreview = SkiaHelpers.ResizeBitmap(thumbnail, GetSettingsManifest().awrb.awsg[0], GetSettingsManifest().awrb.awsg[1]);
        // The order of these adds fixes each preview's index in WritePreviews: 0, 1, then 2.
        GetBitmaps().Add(firstPreview);
        GetBitmaps().Add(secondPreview);
        GetBitmaps().Add(thirdPreview);
    }

    public MiteZa.fjobV2.fpixeljob.fjobsinglefile.anycubiczip.SettingsManifest GetSettingsManifest()
    {
        return settingsManifest;
    }

    public void SetSettingsManifest(MiteZa.fjobV2.fpixeljob.fjobsinglefile.anycubiczip.SettingsManifest manifest)
    {
        settingsManifest = manifest;
    }

    public MiteZa.fjobV2.fpixeljob.fjobsinglefile.anycubiczip.LayersControllerManifest GetLayersControllerManifest()
    {
        return layersControllerManifest;
    }

    public void SetLayersControllerManifest(MiteZa.fjobV2.fpixeljob.fjobsinglefile.anycubiczip.LayersControllerManifest manifest)
    {
        layersControllerManifest = manifest;
    }

    public PrintSummary GetExposureSettings()
    {
        return exposureSettings;
    }

    public void SetExposureSettings(PrintSummary summary)
    {
        exposureSettings = summary;
    }

    public EnvironmentInfo GetMetadata()
    {
        return metadata;
    }

    public void SetMetadata(EnvironmentInfo info)
    {
        metadata = info;
    }

    public AnycubicSceneSlice GetLayerData()
    {
        return layerData;
    }

    public void SetLayerData(AnycubicSceneSlice data)
    {
        layerData = data;
    }

    /// <summary>
    /// Layer indices continue from the current Slices.Count. The layers manifest must already hold
    /// an entry for every index, as the constructor's layerCount sizing gives.
    /// </summary>
    public override void LoadSlices(List<Layer> layers)
    {
        foreach (Layer layer in layers)
        {
            // This count is read before the Add, so it is the new slice's zero-based index and
            // selects its manifest entry.
            int count = Slices.Count;
            string text = $"{StringPool.GetString(313558008)}{count}{StringPool.GetString(313557982)}";
            if (UseShortNames)
            {
                text = $"{StringPool.GetString(313558008)}{count}{StringPool.GetString(313557968)}";
            }
            // The bottom Z is ZMm minus half of TMm, so ZMm 0.075 with TMm 0.05 gives 0.05. The
            // manifest entry's avum and avun are passed through unchanged.
            ShapeRecord item = new ShapeRecord(text, Slices.Count, layer.ExposureTimeSeconds, layer.ZMm - 0.5f * layer.TMm, layer.TMm, GetLayersControllerManifest().Layers[count].avum, GetLayersControllerManifest().Layers[count].avun);
            // The manifest keeps the same bottom Z, thickness, index and exposure that WriteLayer
            // later reads back to rebuild the record.
            GetLayersControllerManifest().Layers[count].avuk = item.ZMmBottom;
            GetLayersControllerManifest().Layers[count].avul = item.TMm;
            GetLayersControllerManifest().Layers[count].avuj = (uint)count;
            GetLayersControllerManifest().Layers[count].avui = layer.ExposureTimeSeconds;
            item.AssignParts(layer.GetParts());
            Slices.Add(item);
            GetLayerData().AddLayer(item);
        }
    }

    protected override void WriteHeader(System.IO.Stream stream)
    {
        // With leaveOpen the caller's stream outlives the archive. Disposing in WriteFooter
        // finishes the zip without closing the stream.
        zipArchive = new System.IO.Compression.ZipArchive(stream, System.IO.Compression.ZipArchiveMode.Create, leaveOpen: true);
        bool written;
        // Serialization errors propagate out of WriteJsonEntry, so a failed entry stops the
        // header.
        this.WriteJsonEntry(StringPool.GetString(313557955), GetSettingsManifest(), out written);
        this.WriteJsonEntry(StringPool.GetString(313557921), GetLayersControllerManifest(), out written);
        this.WriteJsonEntry(StringPool.GetString(313557890), GetExposureSettings(), out written);
        this.WriteJsonEntry(StringPool.GetString(313564268), GetMetadata(), out written);
        // The layer data goes into its own binary entry, written by AnycubicSceneSlice.Write
        // rather than as JSON.
        using (System.IO.Stream entryStream = zipArchive.CreateEntry(StringPool.GetString(313564245)).Open())
        {
            AnycubicSceneSlice.Write(entryStream, GetLayerData());
        }
        WritePreviews();
    }

    /// <summary>
    /// Serializes the value as indented JSON and swaps the platform newline for a pooled string, so
    /// the output does not depend on the host OS. The text is written as UTF-8 bytes with no
    /// byte-order mark.
    /// </summary>
    private void WriteJsonEntry<T>(string entryName, T value, out bool written)
    {
        try
        {
            using Stream stream = zipArchive.CreateEntry(entryName).Open();
            JsonSerializerOptions options = new JsonSerializerOptions();
            options.WriteIndented = true;
            string text = System.Text.Json.JsonSerializer.Serialize(value, options);
            text = text.Replace(Environment.NewLine, StringPool.GetString(313758690));
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
            written = true;
        }
        catch (Exception)
        {
            // The flag is set before the exception is rethrown, so the caller still sees the
            // failure.
            written = false;
            throw;
        }
    }

    private void WritePreviews()
    {
        // Without an open archive there is nowhere to write, so the previews are skipped silently.
        if (zipArchive == null)
        {
            return;
        }
        int index = 0;
        foreach (SKBitmap bitmap in GetBitmaps())
        {
            // The entry name is a prefix, the preview's position in GetBitmaps, and a suffix.
            string path = $"{StringPool.GetString(313564227)}{index}{StringPool.GetString(313759914)}";
            using Stream stream = zipArchive.CreateEntry(path).Open();
            SkiaHelpers.EncodeToStream(bitmap, stream);
            index++;
        }
    }

    /// <summary>
    /// Writes one layer's entry, using the same name that LoadSlices gave the slice. An index with
    /// no matching slice writes nothing.
    /// </summary>
    protected override void ProcessLayer(int layerIndex)
    {
        SliceDataBase slice = (SliceDataBase)Slices.FirstOrDefault((Layer layer) => layer.LayerNrZeroBased == layerIndex);
        if (slice == null)
        {
            return;
        }
        string path = $"{StringPool.GetString(313558008)}{layerIndex}{StringPool.GetString(313557982)}";
        if (UseShortNames)
        {
            path = $"{StringPool.GetString(313558008)}{layerIndex}{StringPool.GetString(313557968)}";
        }
        // The direct-write path calls this from a parallel loop and ZipArchive is not thread-safe,
        // so entries are written one at a time.
        lock (zipArchive)
        {
            using Stream stream = zipArchive.CreateEntry(path).Open();
            // The slice writes its own bytes into the entry stream through ReadFrom.
            slice.ReadFrom(stream, this);
        }
    }

    protected override void WriteBody(System.IO.Stream stream)
    {
        // Opens the same stream for reading and restores the job state from it. A missing manifest
        // throws; an unreadable one comes back as the type's default.
        zipArchive = new System.IO.Compression.ZipArchive(stream, System.IO.Compression.ZipArchiveMode.Read, leaveOpen: true);
        bool read;
        SetSettingsManifest(ReadJsonEntry<MiteZa.fjobV2.fpixeljob.fjobsinglefile.anycubiczip.SettingsManifest>(zipArchive, StringPool.GetString(313557955), out read));
        SetLayersControllerManifest(ReadJsonEntry<MiteZa.fjobV2.fpixeljob.fjobsinglefile.anycubiczip.LayersControllerManifest>(zipArchive, StringPool.GetString(313557921), out read));
        SetExposureSettings(ReadJsonEntry<PrintSummary>(zipArchive, StringPool.GetString(313557890), out read));
        SetMetadata(ReadJsonEntry<EnvironmentInfo>(zipArchive, StringPool.GetString(313564268), out read));
        // The slice count comes from the layers manifest, not from counting entries in the
        // archive.
        SliceCount = GetLayersControllerManifest().Count;
        LoadPreviews(zipArchive);
    }

    protected override void WriteFooter(System.IO.Stream stream)
    {
        // Disposing an archive opened in create mode writes the zip's central directory, so this
        // must run after every entry is written.
        zipArchive.Dispose();
    }

    /// <summary>
    /// A missing entry throws FileLoadException with the job's path. Any failure while opening or
    /// parsing the entry returns default(T) with read set to false.
    /// </summary>
    private T ReadJsonEntry<T>(System.IO.Compression.ZipArchive archive, string entryName, out bool read)
    {
        System.IO.Compression.ZipArchiveEntry entry = archive.GetEntry(entryName);
        if (entry == null)
        {
            throw new System.IO.FileLoadException(StringPool.GetString(313564367) + entryName + StringPool.GetString(313564345), FilePath);
        }
        try
        {
            using Stream stream = entry.Open();
            // This is set before deserializing; the catch resets it if Deserialize throws.
            read = true;
            return System.Text.Json.JsonSerializer.Deserialize<T>(stream);
        }
        catch (Exception)
        {
            read = false;
            return default(T);
        }
    }

    private void LoadPreviews(System.IO.Compression.ZipArchive archive)
    {
        string text = StringPool.GetString(313759914);
        string text2 = StringPool.GetString(313564333);
        // Replaces the bitmap list, so previews from a previous load or from the constructor are
        // dropped.
        SetBitmaps(new System.Collections.Generic.List<SKBitmap>());
        System.Collections.Generic.IReadOnlyList<System.IO.Compression.ZipArchiveEntry> entries = archive.Entries;
        foreach (System.IO.Compression.ZipArchiveEntry item in entries)
        {
            // An entry is kept only if it ends with the suffix, when the suffix is not blank, and
            // starts with the prefix. Bitmaps are added in archive entry order.
            if (!string.IsNullOrWhiteSpace(text) && !item.Name.EndsWith(text))
            {
                continue;
            }
            if (item.Name.StartsWith(text2))
            {
                using System.IO.Stream stream = item.Open();
                SkiaSharp.SKBitmap bitmap = SkiaSharp.SKBitmap.Decode(stream);
                GetBitmaps().Add(bitmap);
            }
        }
    }

    /// <summary>
    /// Finds the layer's entry under either naming form, then rebuilds its ShapeRecord from the
    /// manifest values LoadSlices stored. The index must be within the manifest's Layers.
    /// </summary>
    protected override void WriteLayer(System.IO.Stream stream, int layerIndex)
    {
        string name = $"{StringPool.GetString(313558008)}{layerIndex}{StringPool.GetString(313557968)}";
        System.IO.Compression.ZipArchiveEntry entry = zipArchive.GetEntry(name);
        if (entry == null)
        {
            name = $"{StringPool.GetString(313558008)}{layerIndex}{StringPool.GetString(313557982)}";
            entry = zipArchive.GetEntry(name);
        }
        if (entry == null)
        {
            // Neither naming form exists, so the layer cannot be loaded.
            throw new System.IO.FileLoadException(StringPool.GetString(313564367) + name + StringPool.GetString(313564345), FilePath);
        }
        ShapeRecord item = new ShapeRecord(name, layerIndex, GetLayersControllerManifest().Layers[layerIndex].avui, GetLayersControllerManifest().Layers[layerIndex].avuk, GetLayersControllerManifest().Layers[layerIndex].avul, GetLayersControllerManifest().Layers[layerIndex].avum, GetLayersControllerManifest().Layers[layerIndex].avun);
        using (Stream entryStream = entry.Open())
        {
            // WriteTo fills the record from the entry's bytes, and the record is added to Slices
            // only after that.
            item.WriteTo(entryStream, this);
            Slices.Add(item);
        }
    }

    protected override void WriteTrailer(System.IO.Stream stream)
    {
        // Releases the archive that WriteBody opened for reading; the underlying stream stays open
        // because of leaveOpen.
        zipArchive.Dispose();
    }
}
