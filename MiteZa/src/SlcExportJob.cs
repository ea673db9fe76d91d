/*
 * Exports sliced layers to SLC binary files. When no layers are supplied, it first slices the
 * stored models and linked copies at the configured layer thickness, with optional size
 * compensation, support union and curve reduction. It then writes either one file holding all
 * layers or, with separate files enabled, a directory with one file per model or linked copy,
 * optionally splitting supports into a suffixed second file. WriteSlcStream lays out an ASCII
 * header, a fixed block, one sampling entry, then each layer's Z and closed contours shifted by
 * the machine origin, and ends with the top Z and a terminator.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using MiteZa.fobject;
using MiteZa.fsettings;
using MiteZa.objects;

[MenuItem(".slc", CommandCategory.Save,
@"
      (Slice file). The program can export your job to a slice file when you give in a layer thickness. 
There are several export options that can be used when using 'file -> save as slc'. For example: you could seperate supports and parts or define a manual layer thickness.
Using the SLC export format in the slice command will generate 1 file with all curves into your slice output folder/file.
    ", 0)]
internal sealed class SlcExportJob: FileOperationBase{
    /// <summary>
    /// Layers to write; null after the second constructor, which makes ExecuteCore slice the models
    /// itself.
    /// </summary>
    private List<Layer> Slicedta;
    private FExportSlcSettings s;
    // The file names this export has written, so parts that share a name get files of their own.
    private HashSet<string> fileNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Takes layers that were already sliced and uses the application's stored SLC settings.
    /// </summary>
    public SlcExportJob(ExportContext context, ProgressCallback progress, string filename, List<Layer> slicedObjects) : base(context, progress, filename, false){
        Slicedta = slicedObjects;
        s = PrintSession.GetAppSettings().ExportSlcSettings;
        StoredObjects = PrintSession.GetSliceableModels(false);
        LinkedCopies = PrintSession.GetSliceableLinkedCopies();
    }

    /// <summary>
    /// Leaves the layer list null, and the objects to slice are filtered by the temp-file flag.
    /// </summary>
    public SlcExportJob(ExportContext context, ProgressCallback progress, string filename, FExportSlcSettings ExportSettings, bool asTempFile) : base(context, progress, filename, asTempFile){
        s = ExportSettings;
        StoredObjects = GetFilteredObjects(asTempFile);
        LinkedCopies = GetFilteredLinkedCopies(asTempFile);
    }

    protected override void ExecuteCore(){
        if (string.IsNullOrEmpty(GetSourcePath())){ throw new ArgumentNullException("No file name"); }
        BeginProgress();

        if (Slicedta == null){
            // Slice heights come from the largest object extent stepped by the layer thickness.
            TrackBuilder cs = new TrackBuilder(TickHelper.CreateTicks(TickHelper.GetMaxExtent(StoredObjects), s.LayerThickness), true);
            if (s.HorizontalSizeCompensation != 0)
                cs.AddOperation(new CompensatedOffset(s.HorizontalSizeCompensation));

            if (s.RemoveIntersections){
                cs.AddOperation(new SupportUnionOperation(
                    s.SeperateSupportFiles ? FUnionSupportCurveOperation.KeepSeperate :
                    FUnionSupportCurveOperation.Union));
            }
            // Zero allowed error means curves are kept unreduced.
            float allowedError = s.ReduceCurves ? s.ReduceCurvesAllowedError : 0;

            cs.EnableCachePass = true;
            foreach (StlModel obj in StoredObjects)
            {
                cs.AddItemsFrom(obj);
            }
            foreach (FLinkedCopy val in LinkedCopies)
            {
                cs.AddLinkedCopy(val);
            }
            cs.Build(allowedError);
            Slicedta = cs.Layers;
        }

        // The target path becomes a directory here, so a file already at that path is deleted
        // first to let the directory be created.
        if (s.SeperateFiles){
            if (File.Exists(GetSourcePath()))
                File.Delete(GetSourcePath());

            if (!Directory.Exists(GetSourcePath()))
                Directory.CreateDirectory(GetSourcePath());
            foreach (StlModel s in StoredObjects)
                SaveSingleFile(s.Id, s.Name);
            foreach (var s in LinkedCopies)
                SaveSingleFile(s.Id, s.Name);
        }
        else {
            using (FileStream fs = File.Create(GetSourcePath())){
                WriteSlcStream(fs, Slicedta, true, false);
            };
        }
        StopTiming();
        resultCallback?.Invoke(false, null);
    }

    private void SaveSingleFile(Guid id, string filename){
        // Any ".slc" is stripped and one appended, so "part.slc" stays "part.slc"; the name is
        // then made unique against names already written in this export.
        string filepath = FileSystemUtils.SanitizeFileName(filename).Replace(".slc", string.Empty) + ".slc";
        filepath = FileSystemUtils.MakeFileNameUnique(fileNames, filepath, ".slc");
        if (s.SeperateSupportFiles)
        {
            // An empty suffix is replaced by "_supports" and stored back into the settings object.
            if (string.IsNullOrEmpty(s.SeperateSupportFilesSuffix))
                s.SeperateSupportFilesSuffix = "_supports";
        }

        // For "part.slc" this gives "part_supports.slc"; it is only used when supports go to their
        // own file.
        string supportFilepath = 
            filepath.Replace(".slc", s.SeperateSupportFilesSuffix + ".slc");

        if (s.SeperateSupportFiles){
            using (FileStream fs = File.Create(GetSourcePath() + FileSystemUtils.GetDirectorySeparator() + filepath)){
                // The main file and the suffixed file come from the same layers with the two
                // BuildLanes flags swapped.
                WriteSlcStream(fs, TrackBuilder.BuildLanes(id, false, true, Slicedta), true, false);
            };

            using (FileStream fs = File.Create(GetSourcePath() + FileSystemUtils.GetDirectorySeparator() + FileSystemUtils.SanitizeFileName(supportFilepath))){
                WriteSlcStream(fs, TrackBuilder.BuildLanes(id, true, false, Slicedta), true, false);
            };
        }
        else{
            using (FileStream fs = File.Create(GetSourcePath() + FileSystemUtils.GetDirectorySeparator() + filepath)){
                WriteSlcStream(fs, TrackBuilder.BuildLanes(id, false, false, Slicedta), true, false);
            };
        }
    }

    public void WriteSlcStream(Stream outStream, List<Layer> Slicedtacpy, bool closeWriter, bool reverseOrder){
        Stopwatch timer = new Stopwatch();
        timer.Start();

        // The header's bounding box spans all given layers, formatted to three decimals.
        var objectcuboid = new BoundingBox3(Slicedtacpy);
        var metadata = new List<string>();
        metadata.Add("plotIdentifier slc");
        metadata.Add(StringPool.GetString(313565583));
        if (reverseOrder)
            metadata.Add("reverseOrder true");
        else
            metadata.Add("reverseOrder false");
        metadata.Add(StringPool.GetString(313565787) + UiTheme.GetPreviewText());
        metadata.Add(StringPool.GetString(313565771));
        metadata.Add(StringPool.GetString(313565755));
        metadata.Add(string.Format("boundingBox {0:F3} {1:F3} {2:F3} {3:F3} {4:F3} {5:F3}",
        objectcuboid.GetMin().VectorX, objectcuboid.GetMax().VectorX,
            objectcuboid.GetMin().VectorY, objectcuboid.GetMax().VectorY,
            objectcuboid.GetMin().Z, objectcuboid.GetMax().Z));

        // BinaryWriter writes the floats and UInt32 values little-endian.
        BinaryWriter writer = new BinaryWriter(outStream, System.Text.Encoding.ASCII);
        foreach (string meta in metadata){
            writer.Write(Encoding.ASCII.GetBytes(meta));
            FileSystemUtils.WriteEndOfLine(writer, s.EndOfLineChar);
        }
        // With a non-LF line ending, an extra CR LF pair closes the header.
        if (s.EndOfLineChar != FEndOfLineChar.LF)
        {
            writer.Write((byte)13);
            writer.Write((byte)10);
        }

        writer.Write((byte)26);
        writer.Write(new byte[256]);

        // Finds the first layer with parts: if layers 0 and 1 are empty and layer 2 has parts,
        // writing starts at 2; if none have parts, it ends on the last index.
        int firstLayer = 0;
        for (int i = 0; i < Slicedtacpy.Count; ++i){
            firstLayer = i;
            if (Slicedtacpy[i].GetParts() != null && Slicedtacpy[i].GetParts().Count > 0)
                break;
        }

        // One entry taken from the first written layer: its bottom Z and thickness, then two fixed
        // floats.
        writer.Write((byte)1);
        writer.Write(Slicedtacpy[firstLayer].ZMmBottom);
        writer.Write(Slicedtacpy[firstLayer].TMm);
        writer.Write(0.004f);
        writer.Write(0f);

        int processCounter = 0;

        for (int i = firstLayer; i < Slicedta.Count; ++i){
            var curlayer = Slicedtacpy[i];
            // FirstLayerAtZ0 selects the layer's bottom Z; otherwise ZMm is written.
            if (s.FirstLayerAtZ0)
                writer.Write(curlayer.ZMmBottom);
            else
                writer.Write(curlayer.ZMm);

            writer.Write((UInt32)curlayer.GetParts().Count);

            foreach (Polygon curv in curlayer.GetParts())
            {
                if (curv.Vertices != null)
                {
                    var pts = curv.Vertices;
                    if (pts.Count != 0)
                    {
                        // One more point than vertices because the first vertex is repeated to
                        // close the contour: 4 vertices are written as 5 points, followed by a
                        // zero UInt32.
                        UInt32 npoints = (UInt32)(pts.Count + 1);
                        writer.Write(npoints);
                        writer.Write((UInt32)0);
                        foreach (var p in pts)
                        {
                            // Coordinates are shifted so the machine origin becomes zero.
                            writer.Write((float)p.VectorX - PrintSession.GetCurrentMachine().OriginX);
                            writer.Write((float)p.VectorY - PrintSession.GetCurrentMachine().OriginY);
                        }
                        writer.Write((float)pts.First().VectorX - PrintSession.GetCurrentMachine().OriginX);
                        writer.Write((float)pts.First().VectorY - PrintSession.GetCurrentMachine().OriginY);
                    }
                }
            }
            Logger.Write(processCounter, Slicedtacpy.Count, ResourceStrings.GetString204());
            ++processCounter;
        }

        // The stream ends with the last layer's top Z and UInt32.MaxValue.
        writer.Write(Slicedtacpy.Last().ZMmTop);
        writer.Write((UInt32)UInt32.MaxValue);
        // Disposing this writer also closes the underlying stream.
        if (closeWriter)
            writer.Dispose();
        timer.Stop();
        SetElapsedMs(timer.ElapsedMilliseconds);
    }
}
