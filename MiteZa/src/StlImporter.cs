/*
 * Imports STL meshes and hands them to the import pipeline. ExecuteCore opens the source file
 * once, uses IsTextStl to choose the ASCII or binary reader, and rewinds the stream before the
 * chosen reader starts. Each reader fills a ConnectedMesh with per-triangle normals and a flat
 * array of three vertices per triangle, then appends them to triangleVertexSets and importedParts.
 * RecordAddition then either attaches an outline of the model to a matching scene model or runs a
 * selection command. Also here are a configuration-reset menu command, a line-and-arrow glyph, a
 * zero-size layer, an abstract formula node and an integer vector.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using MiteZa.objects;
using System.Threading;
using System.Linq;
using SkiaSharp;

[MenuItem(".stl", CommandCategory.Open
, "\r\n     (Stereolithography file) The standard file for 3d printing. Binary stl files open significantly faster due to faster reading.\r\n    "
        , 0)]
class StlImporter : ImporterBase
{
    /// <summary>
    /// Set only by the filtering constructor when the file path contains the given directory;
    /// RecordAddition then builds an outline instead of selecting the model.
    /// </summary>
    public bool IsFiltered = false;
    /// <summary>
    /// Scale factor passed to OutlineGeometry.BuildOutline when filtering; -1 means the filtering
    /// constructor never set it.
    /// </summary>
    public float FilterValue = -1;
    /// <summary>
    /// Compared case-insensitively against model names by MatchesFilterName to find the model that
    /// receives the outline.
    /// </summary>
    public string FilterName = string.Empty;

    public StlImporter(CompletionCallback aCompletion, ProgressCallback aProgress, string aFileName)
        : base(aCompletion, aProgress, aFileName)
    {
        hasPartTransforms = true;
        // importFailed is used throughout as the "recompute normals from vertices" switch, so this
        // app setting decides whether normals stored in the file are ignored.
        importFailed = PrintSession.GetAppSettings().ImportMeshReCalculateNormals;
    }
    public StlImporter(CompletionCallback aCompletion, ProgressCallback aProgress, string aFileName, string directoryToCheck, float scaleBackFactor) : this(aCompletion, aProgress, aFileName)
    {
        if (aFileName.Contains(directoryToCheck))
        {
            IsFiltered = true;
            FilterValue = scaleBackFactor;
            FilterName = System.IO.Path.GetFileName(aFileName).Replace(directoryToCheck + "\\", "\\");
        }
        // These two flags are cleared whether or not the path matched directoryToCheck.
        allowScaleOnImport = false;
        autoPlaceSingle = false;
    }
    protected override void ExecuteCore()
    {
        if (String.IsNullOrEmpty(GetSourcePath()))
        {
            throw new ArgumentNullException("Stl Renderer input");
        }

        // Only one stream is opened; IsTextStl seeks it back to 0, so the reader created next
        // starts at the header.
        using (System.IO.Stream stream = System.IO.File.OpenRead(GetSourcePath()))
        {
            if (IsTextStl(stream))
            {
                using var fobjectReader = new StreamReader(stream, Encoding.ASCII, true, 2048);
                ReadAsciiMesh(fobjectReader);
            }
            else
            {
                using var objectReader = new BinaryReader(stream, System.Text.Encoding.ASCII);
                ReadBinaryMesh(objectReader);
            }
        }
    }
    /// <summary>
    /// Returns true only when the first line is at least 5 characters and its first five contain
    /// "solid", and the second line is at least 10 characters and starts with "facet normal" after
    /// leading spaces. A binary file whose 80-byte header begins with "solid" is still treated as
    /// binary because its second "line" fails the facet check. The stream is rewound before any
    /// return.
    /// </summary>
    public bool IsTextStl(Stream s)
    {
        string firstline;
        string secondline;
        var obj = new StreamReader(s, Encoding.ASCII, true, 2048);
        firstline = obj.ReadLine();
        secondline = obj.ReadLine();
        s.Seek(0, SeekOrigin.Begin);
        if ((firstline is null) || (secondline is null))// too short
            return false;
        // This header forces normal recomputation for the rest of the import, even though the
        // method may still go on to return false.
        if (firstline.ToLower().Contains("solid textured click to select texture map"))
            importFailed = true;
        if (firstline.Length < 5)
            return false;
        if (secondline.Length < 10)
            return false;
        if (!firstline.ToLower().Substring(0, 5).Contains("solid"))
            return false;// Not an STL - ASCII should start with 'solid'
        if (!secondline.ToLower().TrimStart().StartsWith("facet normal"))
            return false;// Not an STL - ASCII should continue with 'facet normal'
        return true;
    }
    public bool IsBinaryStl(Stream s)
    {
        return !IsTextStl(s);
    }
    public void ReadBinaryMesh(BinaryReader objectReader)
    {
        // Binary layout: an 80-byte header, a 4-byte triangle count, then 50 bytes per triangle
        // holding 12 floats (normal, then three vertices) and a 2-byte attribute.
        objectReader.ReadBytes(80);
        int numberOfTris = BitConverter.ToInt32(objectReader.ReadBytes(4), 0);
        // The count is also derived from the file size; for example, a 584-byte file gives (584 -
        // 84) / 50 = 10 triangles.
        int numberOfTrisInStream = (int)((objectReader.BaseStream.Length - 80 - 4) / 50);
        if (numberOfTris != numberOfTrisInStream)
        {
            int maxTriangles;
            // On disagreement the smaller of the two counts is used, clamped to 0 so a negative
            // header count cannot size the arrays.
            maxTriangles = Math.Max(0, Math.Min(numberOfTris, numberOfTrisInStream));
            WriteWarning(ResourceStrings.LocalizedString2232());
            numberOfTris = maxTriangles;
        }

        float[] nmm = new float[12];
        Byte[] temp = new Byte[50];
        Vector32[] trianglesList = new Vector32[3 * numberOfTris];
        ConnectedMesh ObjectNDef = new ConnectedMesh(PrintSession.NextObjectColor());
        Triangle[] vertices = new Triangle[numberOfTris];
        // Progress is logged when r * tP < i. With 90 triangles tP is 10, so logs occur at i = 1,
        // 11, 21 and so on, about ten times; below 9 triangles tP is 0 and every triangle after
        // the first logs.
        int tP = numberOfTris / 9;
        List<int> degenerated = new List<int>();
        int r = 0;
        // Below this count, numberOfTris * 50 is at most 2,000,000,000, which still fits in an
        // int, so the whole body can be read in one call.
        if (numberOfTris < 40000000)
        {
            byte[] content = objectReader.ReadBytes(numberOfTris * 50);
            Vector32 v0 = Vector32.Zero, v1 = Vector32.Zero;
            Vector32 vN = Vector32.Zero;
            for (int i = 0; i < numberOfTris; i++)
            {
                // Copies 48 bytes into the 12 floats of nmm, skipping the 2 attribute bytes;
                // nmm[0..2] is the stored normal and vertex v occupies nmm[3 + 3v] to nmm[5 + 3v].
                System.Buffer.BlockCopy(content, 50 * i, nmm, 0, 48);
                for (int v = 0; v < 3; v++)
                {
                    trianglesList[i * 3 + v].VectorX = nmm[v * 3 + 3];
                    trianglesList[i * 3 + v].VectorY = nmm[v * 3 + 1 + 3];
                    trianglesList[i * 3 + v].Z = nmm[v * 3 + 2 + 3];
                }

                Vector32 v00 = trianglesList[i * 3];
                Vector32 v11 = trianglesList[1 + i * 3];
                Vector32 v22 = trianglesList[2 + i * 3];
                if (importFailed == false)
                {
                    vN.VectorX = nmm[0];
                    vN.VectorY = nmm[1];
                    vN.Z = nmm[2];
                }
                else
                {
                    // Recomputed normal is the normalized cross product of the two edges from the
                    // first vertex, so it follows the vertex winding order.
                    v0 = v11 - v00;
                    v1 = v22 - v00;
                    Vector32.Cross(ref v0, ref v1, out vN);
                    vN.Normalize();
                }
                // Triangles whose normal contains NaN are only collected here; they are removed
                // after all normals have been set.
                if (CoreExtensions.HasNaN(vN))
                    degenerated.Add(i);
                vertices[i].Normal = vN;
                if (r * tP < i)
                {
                    r += 1;
                    Logger.Write(i, numberOfTris, ResourceStrings.ResourceString313703362());
                }
            }
        }
        else
        {
            // This path reads one 50-byte record at a time and always keeps the stored normal.
            // Once the stream reaches its end, the remaining triangles keep their default values.
            for (int i = 0; i < numberOfTris; i++)
            {
                if (objectReader.BaseStream.Position != objectReader.BaseStream.Length)
                {
                    objectReader.Read(temp, 0, temp.Length);
                    System.Buffer.BlockCopy(temp, 0, nmm, 0, temp.Length - 2);
                    vertices[i].Normal = new Vector32(nmm[0], nmm[1], nmm[2]);
                    for (int x = 0; x < 3; x++)
                    {
                        trianglesList[i * 3 + x].VectorX = nmm[x * 3 + 3];
                        trianglesList[i * 3 + x].VectorY = nmm[x * 3 + 1 + 3];
                        trianglesList[i * 3 + x].Z = nmm[x * 3 + 2 + 3];
                    }
                }
                if (r * tP < i)
                {
                    r += 1;
                    Logger.Write(i, numberOfTris, ResourceStrings.ResourceString313703362());
                }
            }
        }
        ObjectNDef.SetTriangles(vertices);
        if (degenerated.Count > 0)
            trianglesList = ImporterBase.RemoveTriangles(degenerated, ObjectNDef, trianglesList);
        triangleVertexSets.Add(trianglesList);
        importedParts.Add(new StlModel(GetFileName(), ObjectNDef));
    }

    /// <summary>
    /// Two passes: the first counts lines containing "facet normal" to size the arrays, and the
    /// second parses a fixed layout per facet. That layout is the facet line (normal in tokens 2 to
    /// 4), "outer loop", three "vertex x y z" lines, "endloop" and "endfacet". Any deviation from
    /// that line order shifts the parse onto the wrong lines.
    /// </summary>
    public void ReadAsciiMesh(StreamReader objectReader)
    {
        if (objectReader == null)
            return;

        // size variables
        int counter, numberOfTriangleLines = 0;
        Vector32[] trianglesList = null;
        ConnectedMesh holder;
        string inputLine;

        inputLine = objectReader.ReadLine();

        if (inputLine == null)
            return;

        // Substring(0, 5) throws on a first line shorter than 5 characters; ExecuteCore only calls
        // this after IsTextStl has required that length.
        if (!inputLine.ToLower().Substring(0, 5).Contains("solid"))
        {// Not an STL - ASCII should start with 'solid'
            throw new IOException("Problem loading stl: " + inputLine);
        }

        while ((inputLine = objectReader.ReadLine()) != null)
        {
            if (inputLine.ToLower().Contains("facet normal"))
            {//Number of facets
                numberOfTriangleLines++;
            }
        }
        if (numberOfTriangleLines == 0)
        {
            return;
        }
        // Set StreamReader to the beginning of input file
        objectReader.BaseStream.Position = 0;
        //Number of triangles = number of facets
        holder = new ConnectedMesh(PrintSession.NextObjectColor());
        trianglesList = new Vector32[3 * numberOfTriangleLines];
        holder.SetTriangles(new Triangle[numberOfTriangleLines]);

        int tP = numberOfTriangleLines / 30;
        int n = 0;
        //Read the file (header)
        objectReader.ReadLine();

        for (counter = 0; counter < numberOfTriangleLines; counter++)
        {
            // Tokens are split on spaces with empties removed, so indentation does not shift the
            // indices; float.Parse throws on a malformed number.
            string[] normalValues = objectReader.ReadLine().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            holder.GetTriangles()[counter].Normal.VectorX = float.Parse(normalValues[2]);
            holder.GetTriangles()[counter].Normal.VectorY = float.Parse(normalValues[3]);
            holder.GetTriangles()[counter].Normal.Z = float.Parse(normalValues[4]);
            objectReader.ReadLine();
            for (int v = 0; v < 3; v++)
            {
                string[] vertexPoints = objectReader.ReadLine().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                trianglesList[counter * 3 + v].VectorX = float.Parse(vertexPoints[1]);
                trianglesList[counter * 3 + v].VectorY = float.Parse(vertexPoints[2]);
                trianglesList[counter * 3 + v].Z = float.Parse(vertexPoints[3]);
            }
            // The stored normal is parsed first and then overwritten when recomputation is on.
            if (importFailed)
                holder.GetTriangles()[counter].Normal = Vector32.Cross(trianglesList[1 + counter * 3] - trianglesList[counter * 3], trianglesList[2 + counter * 3] - trianglesList[counter * 3]).Normalized();
            objectReader.ReadLine();
            objectReader.ReadLine();
            if (n * tP < counter)
            {
                n += 1;
                Logger.Write(counter, numberOfTriangleLines, ResourceStrings.ResourceString313703362());
            }
        }
        triangleVertexSets.Add(trianglesList);
        importedParts.Add(new StlModel(GetFileName(), holder));
    }

    /// <summary>
    /// Tolerant variant that does not rely on line order. A "facet normal" line opens a facet and
    /// resets the flags. "vertex" lines fill first, second and third in turn, and "endloop" commits
    /// the triangle only if all three were parsed. Any fourth vertex line in a facet is ignored
    /// because every flag is already set.
    /// </summary>
    public void ReadAsciiMeshStreamed(StreamReader objectReader)
    {
        if (objectReader == null)
            return;

        // size variables
        int counter, numberOfTriangleLines = 0;
        Vector32[] trianglesList;
        ConnectedMesh holder;
        string inputLine;

        inputLine = objectReader.ReadLine();

        if (inputLine == null)
            return;

        if (!inputLine.ToLower().Substring(0, 5).Contains("solid"))
        {// Not an STL - ASCII should start with 'solid'
            throw new IOException("Problem loading stl: " + inputLine);
        }

        // Unlike the commit pass below, this count lowercases each line. Each commit needs its own
        // case-sensitive "facet normal" line, so counter can never exceed this count or overrun
        // the arrays.
        while ((inputLine = objectReader.ReadLine()) != null)
        {
            if (inputLine.ToLower().Contains("facet normal"))
            {//Number of facets
                numberOfTriangleLines++;
            }
        }
        if (numberOfTriangleLines == 0)
        {
            return;
        }
        //Number of triangles = number of facets
        holder = new ConnectedMesh(PrintSession.NextObjectColor());
        trianglesList = new Vector32[3 * numberOfTriangleLines];
        holder.SetTriangles(new Triangle[numberOfTriangleLines]);

        int progressBarPeriods = numberOfTriangleLines / 30;
        int progressBarCounter = 0;
        // Set StreamReader to the beginning of input file
        objectReader.BaseStream.Position = 0;

        string[] onesplit;
        Vector32 first = Vector32.Zero, second = Vector32.Zero, third = Vector32.Zero;
        Vector32 normal = Vector32.Zero;
        bool n = false, v1 = false, v2 = false, v3 = false, inter = false;
        counter = 0;
        inputLine = string.Empty;
        while ((inputLine = objectReader.ReadLine()) != null)
        {
            if (inputLine.Contains("facet normal"))
            {
                inter = true;
                n = v1 = v2 = v3 = false;
                onesplit = inputLine.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // The normal is accepted only if the line has exactly five tokens and all three
                // parse; otherwise n stays false and the normal is recomputed at commit.
                if (onesplit.Length == 5 && float.TryParse(onesplit[2], out normal.X) &&
                    float.TryParse(onesplit[3], out normal.Y) &&
                    float.TryParse(onesplit[4], out normal.Z))
                {
                    n = true;
                }
            }
            else if (inputLine.Contains("vertex"))
            {
                onesplit = inputLine.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (onesplit.Length == 4)
                {
                    if (!v1 && float.TryParse(onesplit[1], out first.X) &&
                        float.TryParse(onesplit[2], out first.Y) &&
                        float.TryParse(onesplit[3], out first.Z))
                    {
                        v1 = true;
                    }
                    else if (!v2 && float.TryParse(onesplit[1], out second.X) &&
                        float.TryParse(onesplit[2], out second.Y) &&
                        float.TryParse(onesplit[3], out second.Z))
                    {
                        v2 = true;
                    }
                    else if (!v3 && float.TryParse(onesplit[1], out third.X) &&
                        float.TryParse(onesplit[2], out third.Y) &&
                        float.TryParse(onesplit[3], out third.Z))
                    {
                        v3 = true;
                    }
                }
            }
            else if (inputLine.Contains("endloop") && v1 && v2 && v3 && inter)
            {
                trianglesList[counter * 3] = first;
                trianglesList[counter * 3 + 1] = second;
                trianglesList[counter * 3 + 2] = third;
                // A missing or unparsable normal falls back to the cross product of the edges from
                // the first vertex.
                if (importFailed || !n)
                    holder.GetTriangles()[counter].Normal = Vector32.Cross(second - first, third - first).Normalized();
                else
                    holder.GetTriangles()[counter].Normal = normal;
                inter = false;
                n = v1 = v2 = v3 = false;
                counter++;
                if (progressBarCounter * progressBarPeriods < counter)
                {
                    progressBarCounter++;
                    Logger.Write(counter, numberOfTriangleLines, ResourceStrings.ResourceString313703362());
                }
            }
        }
        // Fewer commits than counted facets happens when facets lack three parsable vertices or an
        // "endloop". The unfilled trailing slots keep their default values, and only a header note
        // records the mismatch.
        if (counter != numberOfTriangleLines)
        {
            headerLines.Add("For some reason, the counted triangles differ from those envisaged officially.");
        }
        triangleVertexSets.Add(trianglesList);
        importedParts.Add(new StlModel(GetFileName(), holder));
    }

    /// <summary>
    /// In filtered mode the method polls every 50 ms until the model is no longer busy, outlines
    /// its first child mesh and binds the outline to the model named FilterName. In that mode it
    /// never selects the model and only warns if the mesh or the target is absent. Otherwise it
    /// waits for the model only when headless, then runs the selection command.
    /// </summary>
    public override void RecordAddition(StlModel model)
    {
        if (IsFiltered)
        {
            while (model.GetIsBusy())
            {
                Thread.Sleep(50);
                DebugDraw.LogDebugOutput(StringPool.GetString(313572576));
            }
            FoldableMesh mesh = model.GetChildren().FirstOrDefault();
            if (mesh == null)
            {
                WriteWarning(StringPool.GetString(313572532) + Environment.NewLine);
                return;
            }
            FoldableMesh outline = OutlineGeometry.BuildOutline(mesh, FilterValue);
            outline.RecomputeBounds();
            outline.SetColorClamped(PrintSession.GetAppSettings().NodeLineColor);
            // Looks the target up among all session models by the file-derived FilterName, taking
            // the first case-insensitive match.
            StlModel target = PrintSession.Models.Where(MatchesFilterName).FirstOrDefault();
            if (target != null)
            {
                SceneObject sceneObject = new SceneObject(model, new FAttachedObjectSettings(), model.Name);
                sceneObject.GetChildren().Add(outline);
                // The binding goes through commandHistory like the selection command below.
                commandHistory.Execute(new ElementBinding(target, sceneObject));
                return;
            }
            WriteWarning(StringPool.GetString(313572497) + Environment.NewLine);
            return;
        }
        if (AppBootstrap.Headless)
        {
            while (model.GetIsBusy())
            {
                Thread.Sleep(50);
                AppBootstrap.WriteHeadlessLine(StringPool.GetString(313572701));
            }
        }
        commandHistory.Execute(new SelectedStlItem(model));
    }

    private bool MatchesFilterName(StlModel model)
    {
        return model.Name.ToLower().Equals(FilterName.ToLower());
    }
}
[MenuItem("Reset Configuration", CommandCategory.File
    , "Resets the configuration file to the default configuration"
    , 0)]
sealed class ResetConfigurationCommand : DocumentBase
{
    public ResetConfigurationCommand() : base("ToolResetFileConfiguration_resetting_file_configuration_39")
    {
        SetTag("ToolResetFileConfiguration_Tool_Load_Settings_74");
        SetDescription("ToolResetFileConfiguration_Tool_Load_Settings_74");
        SetItemType(typeof(GrayArcIcon));
        SetFrozen(true);
        SetCategory(ResourceStrings.GetText298());
    }

    public override string GetToolName()
    {
        return ResourceStrings.ResourceString313725961();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceString313725961();
    }

    /// <summary>
    /// Nothing happens unless the first confirmation is accepted. The answer to the second
    /// confirmation is passed to ResetSettings. When the reset leaves no machines, the machine
    /// selection flow runs before the refresh event and the editor reset.
    /// </summary>
    protected override void OnChanged(EventArgs e)
    {
        if (AppBootstrap.GetLogger().Confirm(ResourceStrings.ResourceString313702107(), ResourceStrings.GetText119()))
        {
            SettingsManager.ResetSettings(AppBootstrap.GetLogger().Confirm(ResourceStrings.LocalizedString283(), ResourceStrings.LocalizedString282()));
            if (PrintSession.GetAppSettings().Machines2.Count == 0)
            {
                new MachineSelectionViewModel(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313594145), true)).Update();
            }
            MessageBus.GetInstance().Publish<RefreshEvent>(new RefreshEvent());
            AppBootstrap.GetMainForm().ResetEditorState();
        }
    }
}
/// <summary>
/// Draws in a unit square: five horizontal lines from x = 0.15 to 1 at y = 1, 0.82, 0.64, 0.46 and
/// 0.28, then a slanted bar from near the origin to (0.5, 0.5) and a triangle with its corner at
/// (0.5, 0.5).
/// </summary>
sealed class NestedArcSketch : GlyphRenderer
{
    protected override void Initialize()
    {
        for (int i = 0; i < 5; i++)
        {
            DrawLine(0.15f, 1 - i * 0.18f, 1, 1 - i * 0.18f, UiTheme.GetOutlineColor(), 2);
        }
        DrawPolygon(
            new SKPoint[] {
                    new SKPoint(0, 0.1f),
                    new SKPoint(0.1f, 0),
                    new SKPoint(0.5f, 0.5f),
                    new SKPoint(0.4f, 0.6f)
                    },
            ForegroundColor(),
            false, "RoundedRectangleOverlay_Interface_58", 1);
        DrawPolygon(
             new SKPoint[] {
                    new SKPoint(0.5f, 0.5f),
                    new SKPoint(0, 0.5f),
                    new SKPoint(0.5f, 0)
                    },
            ForegroundColor(),
            false, "RoundedRectangleOverlay_Interface_58", 1);
    }
}

/// <summary>
/// Layer that reports an estimated size of 0 and has nothing to release on Dispose.
/// </summary>
sealed class EmptyStream : Layer
{
    public EmptyStream(int layerNr, float zMm, float tMm, string name = null) : base(layerNr, zMm, tMm, name)
    {
    }

    public override long GetEstimatedSize()
    {
        return 0;
    }
    public override void Dispose()
    {

    }
}
/// <summary>
/// Base for formula nodes that hold a name, a parent link for the tree and argument strings;
/// subclasses compute Evaluate from the element values.
/// </summary>
abstract class FormulaNode
{
    private string mName;
    private FormulaNode mParent;
    private string[] mArguments;
    protected FormulaNode(string aName, string[] aArguments, FormulaNode aParent)
    {
        // Spaces are stripped from the name at construction; a null name throws here, while names
        // set later through SetName keep their spaces.
        SetName(aName.Replace(" ", String.Empty));
        SetParent(aParent);
        SetArguments(aArguments);
    }
    public string GetName()
    {
        return mName;
    }
    public void SetName(string aName)
    {
        mName = aName;
    }
    public FormulaNode GetParent()
    {
        return mParent;
    }
    public void SetParent(FormulaNode aParent)
    {
        mParent = aParent;
    }
    public string[] GetArguments()
    {
        return mArguments;
    }
    public void SetArguments(string[] aArguments)
    {
        mArguments = aArguments;
    }
    public abstract double Evaluate(double[] elements);
}
partial struct IntVector3
{
    public int X;
    public int Y;
    public int Z;
    /// <summary>
    /// Stores the three components as given, with no range checks.
    /// </summary>
    public IntVector3(int x, int y, int z)
    {
        X = x;
        Y = y;
        Z = z;
    }
}
