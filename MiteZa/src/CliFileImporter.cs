/*
 * Imports a CLI slice file into a NamedObjectDisplay that holds one GeometryLayer2 of 2D contours
 * grouped by height. The file starts with a text header, followed by either text command lines or
 * binary command words. ExecuteCore opens the source file and hands the stream to ParseCliStream.
 * ParseCliStream reads the header, collects the contours of each layer, tracks a 3D bounding box,
 * and then adds to importedParts the slice stack, a mesh built from it, or both, as set by the
 * constructor flags. RecordAddition, given an added model, can switch the active print profile or
 * change its layer thickness to match the stack's GetMode2 value.
 */
using MiteZa.fsettings;
using MiteZa.objects;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

///<summary>
///(CLI file). A binary/ascii file consisting of 2D Curves at different Z levels. Can be converted to PNG slices after import or alternatively it can be converted to a mesh.
///</summary>
[MenuItem(".cli", CommandCategory.Open,
  "\n      (CLI file). A binary/ascii file consisting of 2D Curves at different Z levels. Can be converted to PNG slices after import or alternatively it can be converted to a mesh.\n    "

  , 0)]

internal sealed class CliFileImporter : ImporterBase
{
    /// <summary>
    /// Created in the constructor and named after the file; ParseCliStream fills it and may add it
    /// to importedParts.
    /// </summary>
    private NamedObjectDisplay ySliceStack;
    private bool yConvertToMesh;
    private bool yConvertToMeshIsSolid;
    private float yConvertToMeshMMDensity;
    private bool yConvertToMeshAndAlsoKeepSlices;
    /// <summary>
    /// The default is always replaced by the constructor argument.
    /// </summary>
    private bool yConvertToMeshVerySlow = true;
    private bool ys_isbinary = false;
    /// <summary>
    /// Triangle ceiling, passed to MeshOptimizer both as a constructor argument and as the
    /// OptimizeMesh argument.
    /// </summary>
    private int yConvertToMeshSimplifyMaxTriangles = 80;

    /// <summary>
    /// The mesh arguments only matter when convert2MeshSlices is true; the other three mesh flags
    /// are read only inside that branch of ParseCliStream.
    /// </summary>
    public CliFileImporter(CompletionCallback parent, ProgressCallback progress, string filePath,
                     bool convert2MeshSlices, float meshDensity,
                     bool convert2MeshAndAlsoKeepSlices,
                     bool convert2MeshVerySlow,
                     int maxTriangles, bool isSolid)
      : base(parent, progress, filePath)
    {
        setSliceStack(new NamedObjectDisplay(GetFileName()));

        this.yConvertToMesh = convert2MeshSlices;
        this.yConvertToMeshMMDensity = meshDensity;
        this.yConvertToMeshAndAlsoKeepSlices = convert2MeshAndAlsoKeepSlices;
        this.yConvertToMeshVerySlow = convert2MeshVerySlow;
        this.yConvertToMeshSimplifyMaxTriangles = maxTriangles;
        // Clears the base-class flags allowScaleOnImport and autoPlaceSingle for every CLI import.
        this.allowScaleOnImport = false;
        this.autoPlaceSingle = false;
        this.yConvertToMeshIsSolid = isSolid;
    }

    private NamedObjectDisplay getSliceStack()
    {
        return this.ySliceStack;
    }

    private void setSliceStack(NamedObjectDisplay value)
    {
        this.ySliceStack = value;
    }

    protected override void ExecuteCore()
    {
        // The BinaryReader inside ParseCliStream disposes this stream when it finishes, so
        // disposing it again here has no further effect.
        using (Stream inStream = File.OpenRead(base.GetSourcePath()))
        {
            this.ParseCliStream(inStream);
            return;
        }
    }

    /// <summary>
    /// Parses the whole stream in one pass and needs the slice stack set by the constructor.
    /// Afterwards the caller cannot reuse the stream, because the BinaryReader closes it.
    /// </summary>
    public void ParseCliStream(Stream inStream)
    {
        // nw starts at float.MaxValue and xy at float.MinValue, so the first point replaces both;
        // if no point is read, the box keeps these inverted extremes.
        Vector32 nw = new Vector32(float.MaxValue);
        Vector32 xy = new Vector32(float.MinValue);

        // These defaults stand when the header has no $$UNITS/ or $$DIMENSION/ line.
        float xy_scale = 1f;
        int dimension = 100;

        using (BinaryReader br = new BinaryReader(inStream))
        {

            string bo = String.Empty;
            // Reading BinaryFilePreamble
            while (true)
            {

                // Reads the header one decoded character at a time until it ends with the marker;
                // if the stream ends first, ReadChar throws EndOfStreamException.
                bo += br.ReadChar();

                if (bo.EndsWith("$$HEADEREND"))
                    break;
            }
            // Reading txt Commands
            getSliceStack().SetDisplayNames(bo.Split('\n').ToList());
            ys_isbinary = (getSliceStack().GetDisplayNames().Contains("$$BINARY"));

            foreach (var cmd in getSliceStack().GetDisplayNames())
            {
                if (cmd.Equals("$$BINARY"))
                    ys_isbinary = true;
                else if (cmd.Contains("$$UNITS/"))
                {
                    // The unit factor scales every x, y and z value below; for example, a factor
                    // of 0.005 turns a coordinate of 2000 into 10.
                    if (!float.TryParse(cmd.Replace("$$UNITS/", string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture, out xy_scale))
                    { this.headerLines.Add("error parsing: " + cmd); }
                }
                else if (cmd.Contains("$$DIMENSION/"))
                {
                    if (!int.TryParse(cmd.Replace("$$DIMENSION/", string.Empty), out dimension))
                    { this.headerLines.Add("error parsing: " + cmd); }
                }
            }

            // SortedDictionary keeps layers in ascending height order, and a repeated height
            // merges its curves into the existing entry.
            var listOfLayers = new SortedDictionary<float, List<Vector2[]>>();
            int pointCount = 0;
            float realz = 0f;
            // layerNum is the dictionary key for the curves being gathered and the z used for the
            // bounding box.
            float layerNum = 0.0f;
            var xy_curves = new List<Vector2[]>();
            int commandCount = 0;
            int layerCount = 0;
            // Once set, every later layer is keyed at the midpoint between its height and the
            // previous one.
            bool foundScale2 = false;

            if (!ys_isbinary)
            {
                // Skips 17 characters after the header marker before command lines are read.
                br.ReadChars(17);
                string str = string.Empty;

                // Parsing stops at end of stream or at the first empty line, because
                // readCLICmdLine returns an empty string in both cases.
                while ((str = readCLICmdLine(br)).Length > 0)
                {

                    // $$POLYLINE/ lines and any command not matched below are ignored.
                    if (!str.StartsWith("$$POLYLINE/"))
                    {
                        // Here $$HATCHES/ starts a new layer: the curves gathered so far are first
                        // stored under the previous layer key, and only then is the new height
                        // parsed.
                        if (str.StartsWith("$$HATCHES/"))
                        {
                            if (xy_curves.Count > 0)
                            {


                                layerCount++;
                                // Isolated ZONES or inner ZONES id's
                                if (listOfLayers.ContainsKey(layerNum) == false)
                                {
                                    listOfLayers.Add(layerNum, xy_curves);
                                }
                                else
                                {
                                    listOfLayers[layerNum].AddRange(xy_curves);
                                }

                            }
                            // The flag is set only when this marker is the second command read and
                            // no layer has been stored yet.
                            if ((commandCount == 2) && (layerCount == 0))
                                foundScale2 = true;

                            var oldRealZ = realz;
                            float f = 0.0f;
                            // When parsing fails, the line is logged and f is left at 0, so the
                            // layer height becomes 0.
                            if (float.TryParse(str.Replace("$$HATCHES/", string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture, out f) == false)
                                this.headerLines.Add("error parsing: " + str);
                            realz = f * xy_scale;

                            if (foundScale2)
                            {
                                var deltaZ = realz - oldRealZ;
                                // Example: the previous height is 0.1 and this one is 0.2, so
                                // deltaZ is 0.1 and the layer key is 0.15.
                                layerNum = realz - (deltaZ / 2f);
                            }
                            else
                            {
                                layerNum = realz;
                            }

                            // A new list is needed because the old one now belongs to
                            // listOfLayers.
                            xy_curves = new List<Vector2[]>();

                            Logger.Write(commandCount, dimension, ResourceStrings.ResourceString313703345());


                        }
                        else if (str.StartsWith("$$LAYERCONT/"))
                        {
                            // Fields are two integers, a point count, then x,y pairs; a line with
                            // fewer than seven fields is skipped without a log entry.
                            string[] array = str.Replace("$$LAYERCONT/", string.Empty).Split(new char[]
                            {
              ','
                            });

                            if (array.Length >= 7)
                            {
                                // The results are discarded; int.Parse throws FormatException on a
                                // non-integer field, which ends the import.
                                int.Parse(array[0]);
                                int.Parse(array[1]);
                                // Example: 11 fields give (11 - 3) / 2 = 4 pairs, which must equal
                                // the count in the third field, or the line is logged but still
                                // used.
                                var numOfPoints = (array.Length - 3) / 2;
                                var countString = int.Parse(array[2]);
                                if (numOfPoints != countString)
                                    this.headerLines.Add("error parsing: " + str);

                                // The last pair is not stored, so 4 pairs give a contour of 3
                                // points.
                                var allpoints = new Vector2[numOfPoints - 1];
                                for (int jj = 0; jj < numOfPoints - 1; jj++)
                                {
                                    var x = float.Parse(array[3 + (jj * 2)], CultureInfo.InvariantCulture) * xy_scale;
                                    var y = float.Parse(array[3 + (jj * 2) + 1], CultureInfo.InvariantCulture) * xy_scale;
                                    allpoints[jj].VectorX = x;
                                    allpoints[jj].VectorY = y;

                                    Vector32 temp = new Vector32(x, y, layerNum);
                                    xy = Vector32.Max(temp, xy);
                                    nw = Vector32.Min(temp, nw);
                                    pointCount++;
                                }

                                xy_curves.Add(allpoints);

                            }
                        }
                    }
                }
            }
            else
            {
                // Every binary command begins with a UInt16 id; only 127 (new layer) and 130
                // (contour) read parameters, and any other id is consumed alone.
                while (br.BaseStream.Position != br.BaseStream.Length)
                {
                    var lOfpoints = (int)br.ReadUInt16();
                    commandCount++;

                    if (lOfpoints == 127)
                    {
                        if (xy_curves.Count > 0)
                        {

                            layerCount++;
                            // Isolated ZONES or inner ZONES id's
                            if (listOfLayers.ContainsKey(layerNum) == false)
                            {
                                listOfLayers.Add(layerNum, xy_curves);
                            }
                            else
                            {
                                listOfLayers[layerNum].AddRange(xy_curves);
                            }

                        }
                        if ((commandCount == 2) && (layerCount == 0))
                            foundScale2 = true;

                        var oldRealZ = realz;
                        // The height is a raw float scaled by the unit factor, then keyed as in
                        // the text branch.
                        realz = br.ReadSingle() * xy_scale;

                        if (foundScale2)
                        {
                            var dd = realz - oldRealZ;
                            layerNum = realz - (dd / 2f);
                        }
                        else
                        {
                            layerNum = realz;
                        }

                        xy_curves = new List<Vector2[]>();

                        Logger.Write(commandCount, dimension, ResourceStrings.ResourceString313703345());

                    }
                    else if (lOfpoints == 130)
                    {

                        // Two integer fields are read and discarded.
                        br.ReadInt32();
                        br.ReadInt32();
                        var points = br.ReadInt32();
                        // The count must be at least 1, and the remaining bytes must hold that
                        // many pairs of 4-byte floats; the long cast keeps the product from
                        // overflowing. On failure, the loop stops and keeps the layers already
                        // stored.
                        if (points < 1 || (long)points * (2 * sizeof(float)) > br.BaseStream.Length - br.BaseStream.Position)
                        {
                            this.headerLines.Add("error parsing: " + points);
                            break;
                        }
                        // The array holds one point fewer than the count. The last pair is still
                        // read, so the stream stays aligned, and the continue then skips it.
                        var allpoints = new Vector2[points - 1];

                        for (int jj = 0; jj < points; jj++)
                        {
                            var x = br.ReadSingle() * xy_scale;
                            var y = br.ReadSingle() * xy_scale;
                            if (jj >= allpoints.Length)
                                continue;
                            Vector32 temp = new Vector32(x, y, layerNum);
                            xy = Vector32.Max(temp, xy);
                            nw = Vector32.Min(temp, nw);
                            allpoints[jj].VectorX = x;
                            allpoints[jj].VectorY = y;
                            pointCount++;
                        }
                        xy_curves.Add(allpoints);

                    }
                }
            }



            // Layers and bounds are attached only after both branches finish.
            var geometry = new GeometryLayer2(pointCount);
            geometry.SetLayers(listOfLayers);
            geometry.SetBounds(new BoundingBox3(nw, xy));

            getSliceStack().GetChildren().Add(geometry);

            // Without conversion, only the slice stack is imported; with conversion, the mesh is
            // always imported, and the stack only when asked.
            if (yConvertToMesh)
            {
                var mesher = new ContourMesher(getSliceStack().Name, geometry, true, yConvertToMeshMMDensity, yConvertToMeshIsSolid);
                mesher.Build();
                FoldableMesh mesh = mesher.CreateMesh();


                if (yConvertToMeshVerySlow == true)
                {
                    // The stopped flag is checked through the lambda, which lets the optimization
                    // be cancelled.
                    mesh = new MeshOptimizer(null, null, new List<StlModel>(), yConvertToMeshSimplifyMaxTriangles, true).OptimizeMesh(mesh,
                                yConvertToMeshSimplifyMaxTriangles, true, () => this.stopped);

                }

                // The mesh model takes the stack's name with an "_m" suffix.
                StlModel meshModel = new StlModel(getSliceStack().Name + "_m");
                meshModel.GetChildren().Add(mesh);
                importedParts.Add(meshModel);


                if (yConvertToMeshAndAlsoKeepSlices == true)
                {
                    importedParts.Add(getSliceStack());
                }
            }
            else
            {
                importedParts.Add(getSliceStack());
            }


        }
    }



    /// <summary>
    /// Returns characters up to, but not including, the next '\n', or up to end of stream; a '\r'
    /// stays in the result.
    /// </summary>
    private string readCLICmdLine(BinaryReader br)
    {
        string str = string.Empty;
        while (br.BaseStream.Position != br.BaseStream.Length)
        {
            char c = br.ReadChar();
            if (c == '\n')
                break;
            str += c;
        }
        return str;
    }

    /// <summary>
    /// For a slice stack whose GetMode2 differs exactly from the current layer thickness, this
    /// first looks for a profile on the current machine within 0.01 of that value and selects it;
    /// if none is found, it asks the user before changing the current profile's thickness and
    /// saving the settings.
    /// </summary>
    public override void RecordAddition(StlModel fStl)
    {
        if (fStl is NamedObjectDisplay)
        {
            var stack = fStl as NamedObjectDisplay;
            if (stack.GetMode2() != PrintSession.GetCurrentPrintProfile().LayerThickness)
            {
                var pp = PrintSession.GetCurrentMachine().printprofiles.FirstOrDefault(
                    u => CoreExtensions.IsApproximately(u.LayerThickness, stack.GetMode2(), 0.01f));
                if (pp != null)
                {
                    PrintSession.SelectPrintProfile(pp.PId);
                    AppBootstrap.GetLogger().ShowMessage(ResourceStrings.ResourceString313702986() + StringPool.GetString(313760837) + pp.PName);
                }
                else
                {

                    var nsg = string.Format(ResourceStrings.GetString101(), stack.GetMode2(), PrintSession.GetCurrentPrintProfile().LayerThickness);
                    if (AppBootstrap.GetLogger().Confirm(nsg, ResourceStrings.GetString179()) == true)
                    {
                        PrintSession.GetCurrentPrintProfile().LayerThickness = stack.GetMode2();
                        SettingsManager.SaveSettings(PrintSession.GetAppSettings(), string.Empty);
                    }
                }
            }
        }
        // Runs for every model, whatever happened to the profile above.
        this.commandHistory.Execute(new SelectedStlItem(fStl));
    }
}
