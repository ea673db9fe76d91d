/*
 * Builds a zip job archive from sliced layers. Each constructor first sets defaults from the
 * string pool. The full constructor then applies machine custom values and after them profile
 * custom values, so the profile wins for the three names both loops check. LoadLayers fills
 * Slices, which the model writers walk twice: once for parts whose IsHole is false and once for
 * parts where it is true. SaveArchive writes header entries, the model text, an optional thumbnail
 * and a nested password-protected zip holding the job info as XML, so LoadLayers must run before
 * SaveArchive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

internal sealed class WelbeTiaExportJob : ExportBase
{
    /// <summary>
    /// Header texts written unchanged as the contents of archive entries in SaveArchive.
    /// </summary>
    private string jobinfo_relheader;
    private string modelheader;
    private string relheader;
    private string geoinfo;
    private string materialidentifier;
    /// <summary>
    /// Numeric settings default to 1, 1 and 4, while maketimeinminutes and Lpressure keep the field
    /// default of 0 unless a custom value sets them.
    /// </summary>
    private int chambertemp;
    private int picktemp;
    private int slicethickness;
    private int maketimeinminutes;
    private int Lpressure;
    private string targetmaterial;
    private string laserpenetration;

    public WelbeTiaExportJob(string filename, MiteZa.fsettings.Machine selmach, MiteZa.fsettings.PrintProfile selprof, SkiaSharp.SKBitmap bmap, int nocopies, float padding)
            : base(selmach, filename)
    {

        jobinfo_relheader = StringPool.GetString(313562238);
        modelheader = StringPool.GetString(313562410);
        relheader = StringPool.GetString(313562859);
        geoinfo = StringPool.GetString(313563130);
        materialidentifier = StringPool.GetString(313563117);
        chambertemp = 1;
        picktemp = 1;
        slicethickness = 4;
        targetmaterial = StringPool.GetString(313563077);
        laserpenetration = StringPool.GetString(313563063);
        // Path is set before any layers exist; FilePath is reused later by InitExportCore and
        // SaveArchive.
        SetFilePath(filename, StringPool.GetString(313769262));
        SetIsPrepared(false);
        // Holds the copies count as SliceCount even though Slices is still empty at this point.
        SliceCount = nocopies;

        // The thumbnail is fixed at 512 by 512, and SaveArchive encodes only bitmap index 0.
        GetBitmaps().Add(SkiaHelpers.Resize(bmap, 512, 512));

        //(welbetia) überschreiben aus Maschineneinstellung
        foreach (MiteZa.fsettings.MachineCustomValues value in selmach.customvalues)
        {
            // Names are matched with exact, case-sensitive Equals, and every value is checked
            // against every name, so a later duplicate entry overwrites an earlier one.
            if (value.VVariableName.Equals(StringPool.GetString(313563041)))
               geoinfo = value.VDefaultValue;
            if (value.VVariableName.Equals(StringPool.GetString(313563008)))
                Int32.TryParse(value.VDefaultValue, out maketimeinminutes);
            if (value.VVariableName.Equals(StringPool.GetString(313561196)))
                Int32.TryParse(value.VDefaultValue, out Lpressure);
            if (value.VVariableName.Equals(StringPool.GetString(313561176)))
                Int32.TryParse(value.VDefaultValue, out slicethickness);
            if (value.VVariableName.Equals(StringPool.GetString(313607699)))
                targetmaterial = value.VDefaultValue;
            // laserpenetration, later the inner zip password, is replaced only when the value
            // differs from one specific pool string.
            if (value.VVariableName.Equals(StringPool.GetString(313561156)) && !value.VDefaultValue.Equals(StringPool.GetString(313760863)))
                laserpenetration = value.VDefaultValue;
        };

        //(welbetia) überschreiben aus Profileinstellung
        foreach (MiteZa.fsettings.PrintProfileCustomValues value in selprof.customvalues)
        {
            // This loop runs after the machine loop and checks the same names for
            // maketimeinminutes, Lpressure and slicethickness, so a profile entry overrides the
            // machine entry.
            if (value.PVVariableName.Equals(StringPool.GetString(313561139)))
               materialidentifier = value.PVValue;
            if (value.PVVariableName.Equals(StringPool.GetString(313561107)))
                Int32.TryParse(value.PVValue, out chambertemp);
            if (value.PVVariableName.Equals(StringPool.GetString(313561329)))
                Int32.TryParse(value.PVValue, out picktemp); 
            if (value.PVVariableName.Equals(StringPool.GetString(313563008)))
                Int32.TryParse(value.PVValue, out maketimeinminutes);
            if (value.PVVariableName.Equals(StringPool.GetString(313561196)))
                Int32.TryParse(value.PVValue, out Lpressure);
            if (value.PVVariableName.Equals(StringPool.GetString(313561176)))
                Int32.TryParse(value.PVValue, out slicethickness);
        };
    }

    /// <summary>
    /// Sets the same defaults but applies no custom values, adds no bitmap and does not call
    /// SetFilePath; maketimeinminutes and Lpressure stay 0.
    /// </summary>
    public WelbeTiaExportJob(string filename) : base(filename)
    {
        jobinfo_relheader = StringPool.GetString(313562238);
        modelheader = StringPool.GetString(313562410);
        relheader = StringPool.GetString(313562859);
        geoinfo = StringPool.GetString(313563130);
        materialidentifier = StringPool.GetString(313563117);
        chambertemp = 1;
        picktemp = 1;
        slicethickness = 4;
        targetmaterial = StringPool.GetString(313563077);
        laserpenetration = StringPool.GetString(313563063);
        SetIsPrepared(false);
    }

    public override string GetOutputPath()
    {
        return FilePath;
    }

    public override void LoadLayers(List<Layer> alayers)
    {
        foreach (Layer jynlay in alayers)
        {
            // Each estimator is numbered by the current Slices.Count, so numbering continues after
            // already loaded slices: with 3 present, the next one gets 3.
            LayerMemoryEstimator jynxlay = new LayerMemoryEstimator(Slices.Count, jynlay.ZMm, jynlay.TMm, null);
            jynxlay.AssignParts(jynlay.GetParts());
            Slices.Add(jynxlay);
        }
    }

    public override bool InitExportCore()
    {
        // Passes on whatever the delete helper reports, so a false result stops the export from
        // starting.
        if (FileSystemUtils.DeleteFileWithConfirmation(FilePath))
            return true;
        else return false;
    }

    private MiteZa.fjobV2.fvectorjob.welbetia3mf.FRSjobinfo Getjobinfo()
    {
        // Local time, formatted with a pool format string into Source.Date.
        DateTime creadate = DateTime.Now;
        MiteZa.fjobV2.fvectorjob.welbetia3mf.FRSjobinfo frsjobinfo = new MiteZa.fjobV2.fvectorjob.welbetia3mf.FRSjobinfo
        {
            General = new MiteZa.fjobV2.fvectorjob.welbetia3mf.FRSGeneral
            {
                PackageMode = System.String.Empty
            },
            Source = new MiteZa.fjobV2.fvectorjob.welbetia3mf.FRSSource
            {
                Application = UiTheme.GetPreviewText(),
                Version = PrintSession.AppVersion.ToString(),
                Date = creadate.ToString(StringPool.GetString(313759889))
            },
            SliceInfo = new MiteZa.fjobV2.fvectorjob.welbetia3mf.FRSSliceinfo
            {
                SubSamplingZ = slicethickness,
                SliceStackInfo = new MiteZa.fjobV2.fvectorjob.welbetia3mf.FRSSlicestackinfo
                {
                    SliceStacks = new List<MiteZa.fjobV2.fvectorjob.welbetia3mf.FRSSlicestack> {
                        new MiteZa.fjobV2.fvectorjob.welbetia3mf.FRSSlicestack()
                        {
                            // Stacks 1 and 2 use the same numbers that WriteModel passes to
                            // WritePart, and stack 2 carries the target material.
                            No = 1,
                            Contenttype = StringPool.GetString(313659236),
                            Geometry = StringPool.GetString(313561297)
                        },
                        new MiteZa.fjobV2.fvectorjob.welbetia3mf.FRSSlicestack()
                        {
                            No = 2,
                            Contenttype = targetmaterial,
                            Geometry = StringPool.GetString(313561297)
                        }}
                }
            },
            ProcessInfo = new MiteZa.fjobV2.fvectorjob.welbetia3mf.FRSProcessinfo
            {
                Rasterize = new MiteZa.fjobV2.fvectorjob.welbetia3mf.FRSRasterize
                {
                    TargetMachine = new MiteZa.fjobV2.fvectorjob.welbetia3mf.FRSTargetmachine
                    {
                        Identifier = geoinfo
                    },
                    TargetMaterial = new MiteZa.fjobV2.fvectorjob.welbetia3mf.FRSTargetmaterial
                    {
                        Identifier = materialidentifier,
                        ParameterSet = chambertemp,
                        CuringType = picktemp
                    },
                    SubSamplingX = maketimeinminutes,
                    SubSamplingY = Lpressure,
                },
                PostProcess = new System.Object(),
                Print = new MiteZa.fjobV2.fvectorjob.welbetia3mf.FRSPrint
                {
                    AdditionalConfigString = System.String.Empty,
                },
            },
        };

        return frsjobinfo;
    }

    public override void SaveArchive(Func<bool> CancelRequested) //standalone
    {
        // With no slices the method returns before the file is created, so no archive is written.
        if (Slices.Count == 0)
            return;

        // FileMode.Create truncates an existing file, and leaveOpen false makes the archive close
        // the file stream when it is disposed.
        using (FileStream zipToOpen = new FileStream(FilePath, FileMode.Create))
        using (ZipArchive archive = new ZipArchive(zipToOpen, ZipArchiveMode.Create, false))
        {
            //[content type]
            using (StreamWriter sw = new StreamWriter(archive.CreateEntry(StringPool.GetString(313561283)).Open()))
                sw.WriteLine(modelheader);
            using (StreamWriter sw = new StreamWriter(archive.CreateEntry(StringPool.GetString(313561265)).Open()))
                sw.WriteLine(relheader);

            //Thumbnail (bekommt keinen rel)
            {
                // A new Guid is made on every save, so two exports of the same layers differ in
                // that id line.
                WriteModel(archive, Guid.NewGuid());
                if (GetBitmaps().Count > 0)
                {
                    using (var stream = archive.CreateEntry(StringPool.GetString(313561231)).Open())
                        SkiaHelpers.EncodeToStream(GetBitmaps()[0], stream);
                }
            }

            //job (standalone)
            var sliceinfo = Getjobinfo();
            {
                using (var memoryStream = new MemoryStream())
                {
                    // The Password is set before AddEntry so the entry added below is encrypted
                    // with it.
                    using (var password_zip = new Ionic.Zip.ZipFile())
                    {
                        password_zip.Password = laserpenetration;
                        using (MemoryStream ms = new MemoryStream())
                        {
                            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(MiteZa.fjobV2.fvectorjob.welbetia3mf.FRSjobinfo));
                            // Disposing the XmlWriter flushes it into ms; the ToArray below would
                            // miss buffered XML without it.
                            using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(ms, TextUtilities.CreateWriterSettings()))
                                serializer.Serialize(writer, sliceinfo);

                            ms.Position = 0;
                            password_zip.AddEntry(StringPool.GetString(313561456), ms.ToArray());
                        }
                        // The inner zip is finished in memory first and then copied as one entry
                        // of the outer archive.
                        password_zip.Save(memoryStream);
                    }
                    // Rewind is required; without it CopyTo would start at the end and copy
                    // nothing.
                    memoryStream.Position = 0;
                    using (var entryStream = archive.CreateEntry(StringPool.GetString(313561428)).Open())
                        memoryStream.CopyTo(entryStream);
                    using (StreamWriter sw = new StreamWriter(archive.CreateEntry(StringPool.GetString(313561397)).Open()))
                        sw.WriteLine(jobinfo_relheader);
                }
            }
        }
    }

    /// <summary>
    /// Writes fixed opening lines, part 1 from non-hole parts and part 2 from hole parts, then a
    /// line containing the id, then closing lines.
    /// </summary>
    private void WriteModel(ZipArchive archive, Guid id)
    {
        using (StreamWriter sw = new StreamWriter(archive.CreateEntry(StringPool.GetString(313561371)).Open()))
        {
            sw.WriteLine(StringPool.GetString(313561346));
            sw.WriteLine(StringPool.GetString(313561559));
            sw.WriteLine(StringPool.GetString(313561834));
            {
                WritePart(sw, 1, false);
                WritePart(sw, 2, true);
            }
            sw.WriteLine(StringPool.GetString(313561817));
            sw.WriteLine(StringPool.GetString(313561797) + id.ToString() + StringPool.GetString(313561772));
            sw.WriteLine(StringPool.GetString(313561757));
        }
    }

    private void WritePart(StreamWriter writer, int partnr, bool with_support)
    {
        // Takes ZMmBottom of the first layer with matching parts as the part value; it stays 0
        // when no layer has any.
        float thick = 0;
        foreach (Layer lay in Slices)
        {
            // A part is chosen by comparing IsHole with with_support, so part 1 takes parts with
            // IsHole false and part 2 takes parts with IsHole true.
            if (lay.GetParts().Where(x => x.IsHole == with_support).ToList().Count > 0)
            {
                thick = (float)lay.ZMmBottom;
                break;
            }
        }

        writer.WriteLine(StringPool.GetString(313561740) + partnr + StringPool.GetString(313561971) +
                         thick.ToString(StringPool.GetString(313723746)) + StringPool.GetString(313561953));


        // Layers with no matching parts are skipped inside WriteLayer, so a part can list fewer
        // layers than Slices holds.
        foreach (Layer lay in Slices)
            WriteLayer(writer, lay, with_support);


        writer.WriteLine(StringPool.GetString(313561942));
    }

    private void WriteLayer(StreamWriter writer, Layer layer, bool withsupport)
    {
        {
            // With no matching parts the method returns before writing anything, including the
            // closing line at the end.
            var formflaech = layer.GetParts().Where(x => x.IsHole == withsupport).ToList();
            if (formflaech.Count == 0)
                return;

            // The layer is labelled with its top Z, while WritePart uses the bottom Z of the first
            // matching layer.
            float layerheight = layer.ZMmTop;

            writer.WriteLine(StringPool.GetString(313561918) + (layerheight).ToString(StringPool.GetString(313723746)) + StringPool.GetString(313561953));
            {
                writer.WriteLine(StringPool.GetString(313561895));
                {
                    double pt_x = 0;
                    double pt_y = 0;

                    foreach (var form in formflaech)
                    {
                        foreach (var pt in form.Vertices)
                        {
                            // Coordinates are shifted by the origin of PrintSession's current
                            // machine, read again for every vertex, not by the machine given to
                            // the constructor.
                            pt_x = pt.X - PrintSession.GetCurrentMachine().OriginX;
                            pt_y = pt.Y - PrintSession.GetCurrentMachine().OriginY;

                            writer.WriteLine(StringPool.GetString(313561870) + pt_x.ToString(StringPool.GetString(313762683)) + StringPool.GetString(313562103) + pt_y.ToString(StringPool.GetString(313762683)) + StringPool.GetString(313562091));
                        }
                    }
                }
                writer.WriteLine(StringPool.GetString(313562078));

                // Indices refer to the vertex list written above in the same order and restart at
                // 0 for each layer. For forms with 3 and 4 vertices, the first writes start 0,
                // then 1 and 2, and closes back to 0; the second writes start 3, then 4, 5 and 6,
                // and closes back to 3.
                int ptid = 0;
                foreach (var form in formflaech)
                {
                    int firstid = ptid;
                    writer.WriteLine(StringPool.GetString(313562054) + firstid + StringPool.GetString(313561953));
                    ptid++;
                    {
                        // Runs Count minus 1 times because the start vertex was already written,
                        // and the line after the loop closes the loop back to firstid.
                        for (int i = 0; i < form.Vertices.Count - 1; i++)
                        {
                            writer.WriteLine(StringPool.GetString(313562024) + ptid + StringPool.GetString(313561999));
                            ptid++;
                        }

                        writer.WriteLine(StringPool.GetString(313562024) + firstid + StringPool.GetString(313561999));
                    }
                    writer.WriteLine(StringPool.GetString(313561989));
                }
            }
        }
        writer.WriteLine(StringPool.GetString(313568364));
    }

    /// <summary>
    /// Import is refused every time without reading the stream.
    /// </summary>
    public override bool ImportStream(System.IO.Stream stream, string i_filename)
    {
        return false; //we wont read rapidmachine protected files
    }

    /// <summary>
    /// Does nothing; all work happens in LoadLayers and SaveArchive.
    /// </summary>
    public override void Prepare(List<TimedTask> amachinedata, List<ProgressReporterBase> apicturelist, bool is_large_import, Func<bool> CancelRequested)
    {

    }
}
