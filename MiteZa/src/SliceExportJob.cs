/*
 * Renders sliced layers into files spread over three subfolders, rendering each slice up to three
 * times: for the primary profile, for the secondary profile, and for all visible parts. The first
 * constructor picks ExportMode from the current and material print profiles and builds the folder
 * paths, and PrepareOutputFolder creates those folders. WriteOutput renders every slice, possibly
 * in parallel, keeps the three results on the slice, and, when seedFromFileSystem is set, calls
 * ProcessLayer to write them out according to ExportMode. LoadSlices and IsFileHandled add slices
 * from given layers or from matching files.
 */
using MiteZa.fsettings;
using MiteZa.objects;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

internal sealed class SliceExportJob : SliceRendererBase
{
    /// <summary>
    /// Set to Double or Triple only by the first constructor, and only when a material profile
    /// exists and the machine has more than one material; otherwise it keeps the enum's default
    /// value.
    /// </summary>
    public ExportMode ExportMode;
    /// <summary>
    /// Stored and returned by GetQuality and SetQuality, and used nowhere else in this class.
    /// </summary>
    private int tv_msm = 8;
    private Guid tv_cmid = Guid.Empty;
    private Guid tv_outmid = Guid.Empty;
    private string tv_inbox = StringPool.GetString(313644649);
    private string tv_outbox = StringPool.GetString(313563587);
    private string tv_middlebox = StringPool.GetString(313783000);
    /// <summary>
    /// Full folder paths are built only by the first constructor; the name-only constructor leaves
    /// them empty.
    /// </summary>
    private string olf_box_folder = string.Empty;
    private string olf_noout_folder = string.Empty;
    private string olf_nomid_folder = string.Empty;

    public SliceExportJob(string name, Machine printerSettings, PrintProfile printProfile, SKBitmap firstJob, int sliceNum, float sliceHeight)
      : base(printerSettings, printProfile, name)
    { 

        this.SetIsPrepared(true);
        this.SliceCount = sliceNum;
 

        this.tv_cmid = PrintSession.GetCurrentPrintProfile().PId;
        if (PrintSession.MaterialPrintProfile != null)
        {
            if (PrintSession.GetCurrentMachine().MaterialCount > 1)
            {
                this.tv_outmid = PrintSession.MaterialPrintProfile.PId;
                // The same profile on both sides gives Double, and different profiles give Triple.
                if (this.tv_cmid.Equals(this.tv_outmid))
                {
                    this.ExportMode = ExportMode.Double;
                }
                else
                {
                    this.ExportMode = ExportMode.Triple;
                }
            }
        }


        olf_box_folder = this.FilePath + FileSystemUtils.GetDirectorySeparator() + tv_inbox;
        olf_noout_folder = this.FilePath + FileSystemUtils.GetDirectorySeparator() + tv_outbox;
        olf_nomid_folder = this.FilePath + FileSystemUtils.GetDirectorySeparator() + tv_middlebox;

        // In Triple mode, models with no profile get one before rendering, which the per-profile
        // split in WriteOutput relies on.
        if (ExportMode == ExportMode.Triple)
            AssignDefaultProfiles();

    }

    public SliceExportJob(string name) : base(name)
    {
        this.SetIsPrepared(true);
    }

 


    public int GetQuality()
    {
        return this.tv_msm;
    }

    public void SetQuality(int materialSlicesmode)
    {
        this.tv_msm = materialSlicesmode;
    }

    public System.Guid GetPrimaryProfileId()
    {
        return this.tv_cmid;
    }

    /// <summary>
    /// No check is made here; WriteOutput compares each part's GetParentId against this value in
    /// Triple mode.
    /// </summary>
    public void SetPrimaryProfileId(System.Guid inPrintProfId)
    {
        this.tv_cmid = inPrintProfId;
    }

    public System.Guid GetSecondaryProfileId()
    {
        return this.tv_outmid;
    }

    public void SetSecondaryProfileId(System.Guid outMidPrintProfId)
    {
        this.tv_outmid = outMidPrintProfId;
    }
    /// <summary>
    /// Does nothing unless there is a material profile and the machine has more than one material.
    /// Models with an empty profile id get the current profile, and children with an empty id get
    /// the current profile if IsInside is true or the material profile otherwise; ids that are
    /// already set are kept.
    /// </summary>
    public static void AssignDefaultProfiles()
    {

        var inPid = PrintSession.GetCurrentPrintProfile().PId;

        if (PrintSession.MaterialPrintProfile == null) { return; }
        if (PrintSession.GetCurrentMachine().MaterialCount <= 1) { return; }

            var outPid = PrintSession.MaterialPrintProfile.PId;

        foreach (var stl in PrintSession.Models)
        {
            var stlPid = stl.PrintProfileId;
            if (stlPid.Equals(Guid.Empty) == true)
            {
                stl.PrintProfileId = inPid;
            }

            foreach (var ltl in stl.GetChildren2())
            {

                Guid mslDrrPid = ltl.PrintProfileId;

                if (mslDrrPid.Equals(Guid.Empty))
                {

                    if (ltl.IsInside() == true)
                    { ltl.PrintProfileId = inPid; }
                    else { ltl.PrintProfileId = outPid; }
                }
            }

        }

 


    }

    #region file system
    public override string GetFormatName()
    {
        return this.FilePath;
    }

    /// <summary>
    /// Directory.CreateDirectory does nothing if a folder already exists.
    /// </summary>
    public override void PrepareOutputFolder()
    {
        base.PrepareOutputFolder();

        Directory.CreateDirectory(this.FilePath + FileSystemUtils.GetDirectorySeparator() + tv_inbox);
        Directory.CreateDirectory(this.FilePath + FileSystemUtils.GetDirectorySeparator() + tv_outbox);

        Directory.CreateDirectory(this.FilePath + FileSystemUtils.GetDirectorySeparator() + tv_middlebox);
    }
    #endregion



    #region input

    public override void WriteOutput(List<TimedTask> zoneSet,
                                                        List<ProgressReporterBase> layerBridgeData,
                                                        bool seedFromFileSystem,
                                                        Func<bool> cancelJob)
    {

        // Runs on one thread when seeding from the file system without preparation, or when
        // multithreaded slicing is off in the settings.
        bool isThreaded = true;
        if (seedFromFileSystem == true)
        {
            if (this.GetIsPrepared() == false) { isThreaded = false; }
        }

        if (PrintSession.GetAppSettings().CPUSlicingMultiThreaded == false)
        { isThreaded = false; }

        // The pool is sized from the slice count and the pixel count of one slice.
        SlotPool slotPool = new SlotPool(this.Slices.Count, this.GetSliceSize().Width * this.GetSliceSize().Height);


        this.SetLayers(zoneSet);

        // The body runs once for each slice index a, from 0 up to but not including Slices.Count,
        // and cancelJob can stop it.
        ParallelHelper.ParallelForCancellable(isThreaded, true, ResourceStrings.LocalizedString1542(), cancelJob, 0, this.Slices.Count,
            (a, b) =>
            {

                PngFormat work = (PngFormat)this.Slices[a];

                List<Polygon> primaryParts = work.GetParts();
                List<Polygon> secondaryParts = new List<Polygon>();
                List<Polygon> visibleParts = work.GetParts().Where(u => u.IsVisible).ToList();

                // Outside Triple mode, the primary pass renders all parts and the secondary pass
                // renders an empty list.
                if (this.ExportMode == ExportMode.Triple)
                {
                    primaryParts = work.GetParts().Where(u => u.GetParentId().Equals(this.GetPrimaryProfileId())).ToList();
                    secondaryParts = work.GetParts().Where(u => u.GetParentId().Equals(this.GetSecondaryProfileId())).ToList();
                }

                var cut = new System.Diagnostics.Stopwatch();
                cut.Start();
                var stackworkAreaParams = work.BuildLayer(slotPool, primaryParts, this,
                                                            this.GetSampleCount(), this.FilteredLayers);
                cut.Stop();
                // Interlocked is used because slices may be timed on several threads at once.
                Interlocked.Add(ref this.RenderMilliseconds, cut.ElapsedMilliseconds);

                work.SetSliceData(stackworkAreaParams.GetData());
                this.ProcessSlice(work);
                // Each pass overwrites the slice data, so its result is copied to its own slot
                // right after ProcessSlice.
                work.SetPrimaryBytes(work.GetSliceData());

                cut.Restart();
                stackworkAreaParams = work.BuildLayer(slotPool, secondaryParts, this,
                                                        this.GetSampleCount(), this.FilteredLayers);
                cut.Stop();
                Interlocked.Add(ref this.RenderMilliseconds, cut.ElapsedMilliseconds);

                work.SetSliceData(stackworkAreaParams.GetData());
                this.ProcessSlice(work);
                work.SetSecondaryBytes(work.GetSliceData());

                cut.Restart();
                stackworkAreaParams = work.BuildLayer(slotPool, visibleParts, this,
                                                        this.GetSampleCount(), this.FilteredLayers);
                cut.Stop();
                Interlocked.Add(ref this.RenderMilliseconds, cut.ElapsedMilliseconds);

                work.SetSliceData(stackworkAreaParams.GetData());
                this.ProcessSlice(work);
                work.SetTertiaryBytes(work.GetSliceData());
                // Drops the working buffer, since the three copies hold the results.
                work.SetSliceData(null);  // lets throw the slice memory away;

                // Files are written only in this mode; otherwise the three results stay on the
                // slice.
                if (seedFromFileSystem == true)
                {
                    cut.Restart();
                    this.ProcessLayer(a);

                    ((IDisposable)work).Dispose();
                    cut.Stop();
                    Interlocked.Add(ref this.DisposeMilliseconds, cut.ElapsedMilliseconds);

                }


                stackworkAreaParams.Release(slotPool, a);

                this.CleanupMemory(a);
            }

            );

    }
    /// <summary>
    /// Each seed is copied into a new PngFormat whose first argument is the running slice count, so
    /// two seeds added to an empty list get 0 and 1.
    /// </summary>
    public override void LoadSlices(List<Layer> inputSeeds)
    {
  

        foreach (Layer ze in inputSeeds)
        {
            Layer clonedSeed = new PngFormat(this.Slices.Count, ze.ZMm, ze.TMm, null);

            clonedSeed.AssignParts(ze.GetParts());
            this.Slices.Add(clonedSeed);
        }
    }
    /// <summary>
    /// Finds the slice by zero-based layer number and returns quietly if there is none. The
    /// tertiary result always goes to the middle folder, and ExportMode decides where the primary
    /// and secondary results go.
    /// </summary>
    protected override void ProcessLayer(int a)
    {
        var layTri = this.Slices.Where(u => u.LayerNrZeroBased == a).FirstOrDefault();

        if (layTri == null)
        {
            return;
        }

        PngFormat layerobj = (PngFormat)layTri;

        if (layerobj.Filename == null)
        {
            // The file name is expanded once and reused on later calls.
            layerobj.Filename = layerobj.ExpandPlaceholders(GetSliceFileName(), this);
        }



        string fileoutpathPng = olf_box_folder + FileSystemUtils.GetDirectorySeparator() + layerobj.Filename;
        string fileoutpathOG = olf_noout_folder + FileSystemUtils.GetDirectorySeparator() + layerobj.Filename;
        string fileoutpathMid = olf_nomid_folder + FileSystemUtils.GetDirectorySeparator() + layerobj.Filename;

        layerobj.SetSliceData(layerobj.GetTertiaryBytes());
        // FileMode.Create truncates any existing file, and ReadFrom is given the slice data set
        // just above.
        using (FileStream file = new FileStream(fileoutpathMid, FileMode.Create))
            layerobj.ReadFrom(file, this);
     

        if (ExportMode == ExportMode.Single)
        {

            layerobj.SetSliceData(layerobj.GetPrimaryBytes());
            using (FileStream file = new FileStream(fileoutpathPng, FileMode.Create))
                layerobj.ReadFrom(file, this);
        }
        else if (ExportMode == ExportMode.Double)
        {

            layerobj.SetSliceData(layerobj.GetPrimaryBytes());
            // Double mode alternates folders: layers 0 and 2 go to the inbox folder, and layer 1
            // goes to the outbox folder.
            if (a % 2 == 0)
            {
                using (FileStream file = new FileStream(fileoutpathPng, FileMode.Create))
                    layerobj.ReadFrom(file, this);
            }
            else
            {
                using (FileStream file = new FileStream(fileoutpathOG, FileMode.Create))
                    layerobj.ReadFrom(file, this);
            }




        }
        else if (ExportMode == ExportMode.Triple)
        {



            layerobj.SetSliceData(layerobj.GetPrimaryBytes());
            using (FileStream file = new FileStream(fileoutpathPng, FileMode.Create))
                layerobj.ReadFrom(file, this);

            // Only Triple mode writes the secondary result.
            layerobj.SetSliceData(layerobj.GetSecondaryBytes());
            using (FileStream file = new FileStream(fileoutpathOG, FileMode.Create))
                layerobj.ReadFrom(file, this);

        }






    }
    public override bool IsFileHandled(Stream inStream, string inFilePath)
    {
        // Claims files with the ".box_" extension unless the lowercased path contains "_mask"; a
        // claimed file becomes a PngImageHandler at layer 0 and height 0 and is added to Slices.
        if (FileSystemUtils.GetNormalizedExtension(inFilePath).Equals(".box_")
            && !inFilePath.ToLower().Contains("_mask"))
        {
            PngImageHandler layerw1 = new PngImageHandler(0, 0f, 0f, inFilePath);


            layerw1.WriteTo(inStream, this);


            this.Slices.Add(layerw1);

            return true;
        }
        
        
        return false;
    }


#endregion
}
