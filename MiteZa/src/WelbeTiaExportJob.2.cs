/*
 * Builds a zip job package from machine and print profile settings and a list of shape layers. The
 * constructor sets defaults, then applies machine custom values, then print profile custom values,
 * so later sources override earlier ones. LoadLayers must fill Layers before WriteArchive, which
 * writes nothing without layers. WriteArchive stores fixed text entries, a Printbanner.mf listing
 * each layer's points and closed paths, the first preview image, and a manifest serialized to XML
 * inside a password-set inner zip. Editing operations throw.
 */
using MiteZa.fjobV2.fvectorjob.welbetia3mf;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

internal sealed class WelbeTiaExportJob : JobBase
{
    /// <summary>
    /// Defaults are set first, so a key absent from both custom value lists keeps its default. The
    /// preview image built from the banner bitmap is the one WriteArchive stores as Jobinfo.mk.
    /// </summary>
    public WelbeTiaExportJob(string _path, MiteZa.fsettings.Machine _currentlyconfiguredmachine, MiteZa.fsettings.PrintProfile _currentlyconfiguredprintpreset, SkiaSharp.SKBitmap _infilmbanner, int _infilmheight, float _vectorpower) 
        : base(_currentlyconfiguredmachine, _path)
    {
        FinalLine = "1cd91b28-a361-421d-9cec-e9713b17975d";
        HeaderLine = "8d579fa3-ec28-4916-9def-a30a9cdc1e34";
        VersionLine = "854bfee9-82ed-4117-b48d-01ffb84db2c8";
        TargetMachineName = "6fc9dd45-f7d0-4482-a0cc-7b7b486676cb";
        MaterialName = "225c0d10-1568-4e1e-aa95-62ab9301b944";
        MaterialSlotX = 1;
        MaterialSlotY = 1;
        SliceCount = 4;
        ContentType = "99d870e8-7e31-4db0-9b61-cc761a03fb0c";
        ArchivePassword = "c8661051-6351-4aa9-9f15-888a1daaa8a8";
        quj(_path, "7115d76a-f2d8-4340-b41a-00abb00f7795");
        qtx(false);
        LayerCount = _infilmheight;
        GetPreviewImages().Add(Thumbnails.mke(_infilmbanner, 512, 512));

        //STEP: FILL DEFINED VALUES
        foreach (MiteZa.fsettings.MachineCustomValues ecv in _currentlyconfiguredmachine.customvalues)
        {
            // Keys are compared with case-sensitive string equality and the checks are not
            // exclusive, so when a key repeats in the list the last entry wins.
            if (ecv.VVariableName.Equals("87ab5c8d-c285-446b-839b-ad58c18e0b1b"))
            {
                //Machine Name
                TargetMachineName = ecv.VDefaultValue;
            }
            // int.TryParse writes 0 into the field when the text is not a valid integer, so a
            // malformed value replaces the default instead of leaving it.
            if (ecv.VVariableName.Equals("3900d5f0-62ce-4ef9-b4a3-33ec53538c46"))
            {
                //Machine Native Resolution - X
                int.TryParse(ecv.VDefaultValue, out ImageWidth);
            }
            if (ecv.VVariableName.Equals("be6ce0d4-30c2-434a-8f2b-fdf621697ff2"))
            {
                //Machine Native Resolution - Y
                int.TryParse(ecv.VDefaultValue, out ImageHeight);
            }
            if (ecv.VVariableName.Equals("baec6e80-658f-424f-a8a8-476cf7f70ab6"))
            {
                //Default Slicestacks
                int.TryParse(ecv.VDefaultValue, out SliceCount);
            }
            if (ecv.VVariableName.Equals("3856a296-b3d5-474b-a641-713f87c9238a"))
            {
                ContentType = ecv.VDefaultValue;
            }
            // The value "None" keeps the default password; any other value becomes the password
            // set on the inner zip holding Manifest.xml.
            if (ecv.VVariableName.Equals("af16a482-4e43-43e3-9458-3543ab17e8a8"))
            {
                //Encryption
                if (!ecv.VDefaultValue.Equals("None"))
                {
                    ArchivePassword = ecv.VDefaultValue;
                }
            }
        }
        //STEP: FILL PRINT PROFILE DEFINED VALUES
        foreach (MiteZa.fsettings.PrintProfileCustomValues pecv in _currentlyconfiguredprintpreset.customvalues)
        {
            // This loop runs after the machine loop, so a resolution or slicestack count given
            // here overrides the machine value for the same key; unparsable numbers again become
            // 0.
            if (pecv.PVVariableName.Equals("d34314ba-cee1-4158-afc6-0ea9dd23a02f"))
            {
                //Selected Film Material
                MaterialName = pecv.PVValue;
            }
            if (pecv.PVVariableName.Equals("8ea85031-f233-48e4-8b25-19000bf7a437"))
            {
                //Material xdpmm
                int.TryParse(pecv.PVValue, out MaterialSlotX);
            }
            if (pecv.PVVariableName.Equals("c091ddc6-b92b-4515-ab62-9bf6263021bf"))
            {
                //Material ydpmm
                int.TryParse(pecv.PVValue, out MaterialSlotY);
            }
            if (pecv.PVVariableName.Equals("3900d5f0-62ce-4ef9-b4a3-33ec53538c46"))
            {
                //Selected Machine Native Resolution - X
                int.TryParse(pecv.PVValue, out ImageWidth);
            }
            if (pecv.PVVariableName.Equals("be6ce0d4-30c2-434a-8f2b-fdf621697ff2"))
            {
                // Selected Machine Native Resolution - Y
                int.TryParse(pecv.PVValue, out ImageHeight);
            }
            if (pecv.PVVariableName.Equals("baec6e80-658f-424f-a8a8-476cf7f70ab6"))
            {
                //Default Slicestacks
                int.TryParse(pecv.PVValue, out SliceCount);
            }
        }
    }

    /// <summary>
    /// Uses the same defaults but reads no machine or profile values, sets no LayerCount and adds
    /// no preview, so WriteArchive then writes no Jobinfo.mk.
    /// </summary>
    public WelbeTiaExportJob(string _path)
        : base(_path)
    {
        FinalLine = "1cd91b28-a361-421d-9cec-e9713b17975d";
        HeaderLine = "8d579fa3-ec28-4916-9def-a30a9cdc1e34";
        VersionLine = "854bfee9-82ed-4117-b48d-01ffb84db2c8";
        TargetMachineName = "6fc9dd45-f7d0-4482-a0cc-7b7b486676cb";
        MaterialName = "225c0d10-1568-4e1e-aa95-62ab9301b944";
        MaterialSlotX = 1;
        MaterialSlotY = 1;
        SliceCount = 4;
        ContentType = "99d870e8-7e31-4db0-9b61-cc761a03fb0c";
        ArchivePassword = "c8661051-6351-4aa9-9f15-888a1daaa8a8";
        qtx(false);
    }

    public override string GetOutputPath()
    {
        return OutputPath;
    }


    /// <summary>
    /// Each item's index is Layers.Count when it is added, so a second call appends with indices
    /// continuing after the existing items.
    /// </summary>
    public override void LoadLayers(List<ShapeGroup> _datalayerrepo)
    {
        foreach (ShapeGroup _annotatedlayer in _datalayerrepo)
        {
            LayerItem _cl = new LayerItem(Layers.Count, _annotatedlayer.auho, _annotatedlayer.auhp, null);
            _cl.pkm(_annotatedlayer.pkk());
            Layers.Add(_cl);
        }
    }

    /// <summary>
    /// True only when PathChecks.aolj accepts the current OutputPath.
    /// </summary>
    public override bool HasOutputPath()
    {
        if (PathChecks.aolj(OutputPath))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The creation date uses literal slashes, day before month and no leading zeros. The
    /// slicestack list always has two entries, the first with a fixed content type and the second
    /// with ContentType, while slicecount carries SliceCount.
    /// </summary>
    private FRSjobinfo create_manifest_file()
    {
        FRSjobinfo _jobinfo = new FRSjobinfo();
        _jobinfo.source = new FRSSource() { application = SystemInfo.ivi(), appversion = AppContext.aamk.ToString(), creation = DateTime.Now.ToString("d'/'M'/'yyyy") };
        _jobinfo.general = new FRSGeneral() { datapath = string.Empty };
        _jobinfo.slices = new FRSSliceinfo() { slicecount = SliceCount, slicestackinfo = new FRSSlicestackinfo() { slicestack = new List<FRSSlicestack>() { new FRSSlicestack() { No = 1, Contenttype = "3f7f8e3e-31ce-490a-bbcd-ae623f708663", Geometry = "d34314ba-cee1-4158-afc6-0ea9dd23a02f" }, new FRSSlicestack() { No = 2, Contenttype = ContentType, Geometry = "d34314ba-cee1-4158-afc6-0ea9dd23a02f" } } } };
        // Machine, material with its xdpmm and ydpmm, and native resolution all come from fields
        // filled in the constructor.
        _jobinfo.processinfo = new FRSProcessinfo() { rasterize = new FRSRasterize() { targetmachine = new FRSTargetmachine() { machineid = TargetMachineName }, targetmaterial = new FRSTargetmaterial() { materialid = MaterialName, xdpmm = MaterialSlotX, ydpmm = MaterialSlotY }, xnativeresolution = ImageWidth, ynativeresolution = ImageHeight }, vectorselect = new object(), print = new FRSPrint() { files = string.Empty } };
        return _jobinfo;
    }

    public override void WriteArchive(Func<bool> _if_callback_status)
    {
        // With no layers no file is created or overwritten at OutputPath.
        if (Layers.Count == 0)
        {
            return;
        }
        using (FileStream r_filestream = new FileStream(OutputPath, FileMode.Create))
        {
            using (var _mem_zip = new ZipArchive(r_filestream, ZipArchiveMode.Create, false))
            {
                // Entries go in this order: [Content_types].xml, mimetype, Printbanner.mf,
                // Jobinfo.mk when a preview exists, Manifest.mfx, version.txt. Each writer is
                // disposed before the next entry is created, since ZipArchive in Create mode
                // writes one entry at a time.
                using (StreamWriter _writercontenttypes = new StreamWriter(_mem_zip.CreateEntry("[Content_types].xml").Open()))
                {
                    _writercontenttypes.WriteLine(HeaderLine);
                }
                using (StreamWriter _writermimetype = new StreamWriter(_mem_zip.CreateEntry("mimetype").Open()))
                {
                    _writermimetype.WriteLine(VersionLine);
                }

                // A new GUID per export becomes the matid of Printbanner.mf.
                write_printbanner_to_mf(_mem_zip, Guid.NewGuid());

                if (GetPreviewImages().Count > 0)
                {
                    using (Stream _stream = _mem_zip.CreateEntry("Jobinfo.mk").Open())
                    {
                        Thumbnails.mjx(GetPreviewImages()[0], _stream);
                    }
                }

                //Create manifest file
                FRSjobinfo _manifestfile = create_manifest_file();


                using (MemoryStream _memory = new MemoryStream())
                {
                    // The manifest is zipped a second time with Ionic.Zip so ArchivePassword
                    // applies to Manifest.xml; the inner zip bytes become the Manifest.mfx entry
                    // of the outer archive.
                    using (var _framework = new Ionic.Zip.ZipFile())
                    {
                        _framework.Password = ArchivePassword;

                        using (var _memoryStream = new MemoryStream())
                        {
                            XmlSerializer xmlSerializer = new XmlSerializer(typeof(FRSjobinfo));
                            // The XmlWriter must be disposed before ToArray so its buffered output
                            // has reached the memory stream.
                            using (XmlWriter xmlWriter = XmlWriter.Create(_memoryStream, XmlSettings.absf()))
                            {
                                xmlSerializer.Serialize(xmlWriter, _manifestfile);
                            }
                            _memoryStream.Position = 0;
                            _framework.AddEntry("Manifest.xml", _memoryStream.ToArray());
                        }
                        _framework.Save(_memory);
                    }
                    // Save leaves the stream at its end; without rewinding, CopyTo would copy
                    // nothing.
                    _memory.Position = 0;
                    using (var zipEntryStream = _mem_zip.CreateEntry("Manifest.mfx").Open())
                    {
                        _memory.CopyTo(zipEntryStream);
                    }
                }

                using (StreamWriter _writerversion = new StreamWriter(_mem_zip.CreateEntry("version.txt").Open()))
                {
                    _writerversion.WriteLine(FinalLine);
                }
            }
        }
    }

    private void write_printbanner_to_mf(ZipArchive _printbanner_zip, System.Guid _printbanner_requestid)
    {
        // The file holds two type blocks inside binfo, type 1 for parts whose igg is false and
        // type 2 for parts whose igg is true, then the matid.
        using (StreamWriter _printbannermf_writer = new StreamWriter(_printbanner_zip.CreateEntry("Printbanner.mf").Open()))
        {
            _printbannermf_writer.WriteLine("<!-- Manifest File -->");
            _printbannermf_writer.WriteLine("<mfi v=\"1.0\">");
            _printbannermf_writer.WriteLine("	<binfo>");
            this.write_printbanner_as_manifestfile(_printbannermf_writer, 1, false);
            this.write_printbanner_as_manifestfile(_printbannermf_writer, 2, true);
            _printbannermf_writer.WriteLine("	</binfo>");
            _printbannermf_writer.WriteLine("	<matid>" + _printbanner_requestid.ToString() + "</matid>");
            _printbannermf_writer.WriteLine("</mfi>");
        }
    }

    private void write_printbanner_as_manifestfile(StreamWriter _printbannermf_as_writer, int _printbanner_type, bool _printbanner_vector)
    {
        // z is the auhr of the first layer with at least one matching part, or 0 when none has
        // one; later layers do not change it.
        float _maxliftz = 0;
        foreach (ShapeGroup al in Layers)
        {
            if (al.pkk().Where(m => m.igg == _printbanner_vector).ToList().Count > 0)
            {
                _maxliftz = al.auhr;
                break;
            }
        }

        // The 0.## format with the invariant culture gives at most two decimals and a dot
        // separator on any system locale, e.g. 1.256 becomes 1.26 and 2.0 becomes 2.
        _printbannermf_as_writer.WriteLine("		<type n=\"" + _printbanner_type + "\" z=\"" + _maxliftz.ToString("0.##", CultureInfo.InvariantCulture) + "\">");
        // Every layer is passed on; the overload skips layers with no matching parts, so a type
        // block may hold no layer elements.
        foreach (ShapeGroup _layer in Layers)
        {
            write_printbanner_as_manifestfile(_printbannermf_as_writer, _layer, _printbanner_vector);
        }
        _printbannermf_as_writer.WriteLine("		</type>");
    }

    /// <summary>
    /// pans lists the points of every matching part in order, and each path element then refers to
    /// those points by their position in that list.
    /// </summary>
    private void write_printbanner_as_manifestfile(StreamWriter _printbannermf_as_writer, ShapeGroup _data_layers, bool _printbanner_vector)
    {
        List<ShapePart> _layer_paths = _data_layers.pkk().Where(m => m.igg == _printbanner_vector).ToList();
        if (_layer_paths.Count == 0)
        {
            return;
        }

        _printbannermf_as_writer.WriteLine("			<layer z=\"" + _data_layers.auhq.ToString("0.##", CultureInfo.InvariantCulture) + "\">");
        _printbannermf_as_writer.WriteLine("				<pans>");
        double _path_x = 0;
        double _path_y = 0;
        foreach (ShapePart _layer_pathselement in _layer_paths)
        {
            foreach (PointPosition _segmentpoints in _layer_pathselement.ift)
            {
                // Coordinates are written relative to the origin from AppContext.aarc(), with at
                // most four decimals and a dot separator.
                _path_x = _segmentpoints.dje_z4X3NL8FZ_ejd - AppContext.aarc().OriginX;
                _path_y = _segmentpoints.dje_zN5GFPYJJ_ejd - AppContext.aarc().OriginY;
                _printbannermf_as_writer.WriteLine("					<pP x=\"" + _path_x.ToString("0.####", CultureInfo.InvariantCulture) + "\" y=\"" + _path_y.ToString("0.####", CultureInfo.InvariantCulture) + "\"></pP>");
            }
        }
        _printbannermf_as_writer.WriteLine("				</pans>");
        // Numbering restarts at 0 for each layer, matching that layer's pans list. Example: parts
        // with 3 and 4 points fill indices 0 to 6; the first path writes s=0, then 1, 2 and a
        // closing 0, the second s=3, then 4, 5, 6 and a closing 3.
        int _printbanner_layerpath = 0;
        int k = 0;
        foreach (ShapePart _layer_pathselement in _layer_paths)
        {
            int _pathstart = _printbanner_layerpath;
            _printbannermf_as_writer.WriteLine("					<path s=\"" + _pathstart.ToString() + "\">");

            _printbanner_layerpath++;
            // The start point is already given by s, so the loop emits the remaining Count - 1
            // points; a one-point part emits none and only closes on itself.
            for (k = 0; k < _layer_pathselement.ift.Count - 1; k++)
            {
                _printbannermf_as_writer.WriteLine("						<pP i=\"" + _printbanner_layerpath.ToString() + "\" />");

                _printbanner_layerpath++;
            }
            _printbannermf_as_writer.WriteLine("						<pP i=\"" + _pathstart.ToString() + "\" />");
            _printbannermf_as_writer.WriteLine("					</path>");
        }
        _printbannermf_as_writer.WriteLine("			</layer>");
    }

    /// <summary>
    /// This job type never reports a stream as one it can read.
    /// </summary>
    public override bool ValidateStream(Stream _stream, string _abspath)
    {
        return false;
    }

    /// <summary>
    /// Has no effect; layers reach this job only through LoadLayers.
    /// </summary>
    public override void ImportModels(List<ModelItem> _liftpath_metadata, List<ModelSetting> _vectordata, bool _write_raster_waitperiod, Func<bool> log)
    {
    }

    /// <summary>
    /// Deleting, validating, positioning, resetting, selecting, previewing and refreshing are not
    /// available for this job and throw NotSupportedException.
    /// </summary>
    public override void DeleteItem(uint _index)
    {
        throw new System.NotSupportedException();
    }

    public override bool IsItemValid(uint _layerno)
    {
        throw new System.NotSupportedException();
    }

    public override void SetItemPosition(uint _index, ItemPlacement _lpath)
    {
        throw new System.NotSupportedException();
    }

    public override void Reset()
    {
        throw new System.NotSupportedException();
    }

    public override void SetLayerIndex(int _selectedsource)
    {
        throw new System.NotSupportedException();
    }

    public override EditorView GetPreview()
    {
        throw new System.NotSupportedException();
    }

    public override void Refresh()
    {
        throw new System.NotSupportedException();
    }

    /// <summary>
    /// Resetting a single layer throws as well.
    /// </summary>
    protected override void ResetLayer(int _layerno)
    {
        throw new System.NotSupportedException();
    }
}
