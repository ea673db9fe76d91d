/*
 * Loads a print job from a data directory and sets up the printer session and model list for it.
 * ModelCacheLoader keeps its paths and parsed data in static fields, so ExecuteCore must run its
 * steps in order: it parses the JSON job definition, pushes machine, material and support values
 * into PrintSession, merges any cached project, then reads each model's JSON manifest and binary
 * mesh. NodeIndicator draws a small spoked glyph. LabeledControl wraps UserControl properties in
 * get/set methods. ArrowButton is a narrow clickable tab with a chevron that flips direction on
 * each click.
 */
using MiteZa;
using MiteZa.fobject;
using MiteZa.objects;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Windows.Forms;

/// <summary>
/// Importer whose state lives mostly in static fields, so values such as the data root and profile
/// name outlive one instance and are shared by every instance.
/// </summary>
internal sealed class ModelCacheLoader : ImporterBase
{
    /// <summary>
    /// Base directory for every path built in this class; it must be set before GetCacheFilePath or
    /// ExecuteCore run, or the paths start at a null string.
    /// </summary>
    private static string dataRoot = null;
    private static string outputDirectory = null;
    private static bool isReady = false;
    /// <summary>
    /// Filled by LoadModelDefinition and read by ApplyPrintSettings and LoadModels, which rely on
    /// it being set first.
    /// </summary>
    private static ModelDefinition modelData = null;
    /// <summary>
    /// Replaced with a new empty list at the start of every LoadModels call.
    /// </summary>
    private static List<ModelManifest> modelEntries;
    private ProjectFileLoader projectLoader = null;
    /// <summary>
    /// Taken from the second field of the first model entry only while it is still empty, so a
    /// value from an earlier load is kept.
    /// </summary>
    private static string profileName;

    public ModelCacheLoader(CompletionCallback a, ProgressCallback d) : base(a, d)
    {
        this.hasPartTransforms = false;
        this.autoPlaceSingle = true;
        this.refreshAfterImport = true;
    }

    public static string GetDataRoot()
    {
        return dataRoot;
    }

    public static void SetDataRoot(string a)
    {
        dataRoot = a;
    }

    public static string GetOutputDirectory()
    {
        return outputDirectory;
    }

    public static void SetOutputDirectory(string a)
    {
        outputDirectory = a;
    }

    public static bool GetIsReady()
    {
        return isReady;
    }

    public static void SetIsReady(bool a)
    {
        isReady = a;
    }

    public static ModelDefinition GetModelData()
    {
        return modelData;
    }

    public static void SetModelData(ModelDefinition a)
    {
        modelData = a;
    }

    public static List<ModelManifest> GetModelEntries()
    {
        return modelEntries;
    }

    public static void SetModelEntries(List<ModelManifest> a)
    {
        modelEntries = a;
    }

    private ProjectFileLoader GetProjectLoader()
    {
        return this.projectLoader;
    }

    private void SetProjectLoader(ProjectFileLoader a)
    {
        this.projectLoader = a;
    }

    public static string GetProfileName()
    {
        return profileName;
    }

    public static void SetProfileName(string a)
    {
        profileName = a;
    }

    /// <summary>
    /// Accepts only 4 or 5 arguments, with fixed pooled strings at positions 0 and 2; the values at
    /// positions 1, 3 and 4 are not checked here, and a null array throws.
    /// </summary>
    public static bool ValidateArguments(string[] a)
    {
        if (a.Length < 4 || a.Length > 5) return false;
        if (a[0] != StringPool.GetString(313566622)) return false;
        if (a[2] != StringPool.GetString(313566602)) return false;
        return true;
    }

    /// <summary>
    /// Builds dataRoot/subfolder/prefix+vendor name, and creates the subfolder when it is missing
    /// so a later write can succeed; the file itself is not created.
    /// </summary>
    public static string GetCacheFilePath()
    {
        string text = ModelCacheLoader.GetDataRoot() + FileSystemUtils.GetDirectorySeparator() + StringPool.GetString(313566840) + FileSystemUtils.GetDirectorySeparator() + StringPool.GetString(313566827) + UiTheme.GetVendorName();
        if (!Directory.Exists(ModelCacheLoader.GetDataRoot() + FileSystemUtils.GetDirectorySeparator() + StringPool.GetString(313566840) + FileSystemUtils.GetDirectorySeparator()))
        {
            DirectoryInfo createdDirectory = Directory.CreateDirectory(ModelCacheLoader.GetDataRoot() + FileSystemUtils.GetDirectorySeparator() + StringPool.GetString(313566840) + FileSystemUtils.GetDirectorySeparator());
        }
        return text;
    }

    /// <summary>
    /// The definition must load first because ApplyPrintSettings and LoadModels both dereference
    /// the static model data; a failed step stops the rest.
    /// </summary>
    protected override void ExecuteCore()
    {
        if (!this.LoadModelDefinition())
        {
            return;
        }
        this.ApplyPrintSettings();
        if (!this.LoadCachedProject())
        {
            return;
        }
        this.LoadModels();
    }

    /// <summary>
    /// Returns false with a warning in four cases: the file is missing, it can't be read, it is
    /// empty, or its JSON doesn't parse. On success the parsed definition is stored statically and
    /// ApplyProjectExtras runs on it.
    /// </summary>
    private bool LoadModelDefinition()
    {
        string text = ModelCacheLoader.GetDataRoot() + FileSystemUtils.GetDirectorySeparator() + StringPool.GetString(313566226);
        string text2 = null;
        if (File.Exists(text))
        {
            try
            {
                // The raw stream is not disposed on its own; the StreamReader closes it when the
                // using block ends.
                Stream stream = File.OpenRead(ModelCacheLoader.GetDataRoot() + FileSystemUtils.GetDirectorySeparator() + StringPool.GetString(313566226));
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8, true))
                {
                    text2 = reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                this.WriteWarning(StringPool.GetString(313566813) + ex.Message + Environment.NewLine);
                return false;
            }
        }
        else
        {
            this.WriteWarning(StringPool.GetString(313566774) + text + Environment.NewLine);
            return false;
        }
        if (string.IsNullOrEmpty(text2))
        {
            this.WriteWarning(StringPool.GetString(313566742) + text + Environment.NewLine);
            return false;
        }
        try
        {
            ModelCacheLoader.SetModelData(JsonSerializer.Deserialize<ModelDefinition>(text2, JsonFile.CreateJsonOptions(false)));
        }
        catch (Exception ex)
        {
            this.WriteWarning(StringPool.GetString(313566973) + ex.Message + Environment.NewLine);
            return false;
        }
        ModelCacheLoader.GetModelData().ApplyProjectExtras();
        return true;
    }

    /// <summary>
    /// Points the source path at the cache file and, when the file exists, lets ProjectFileLoader
    /// parse it. Each cached part goes into both importedParts and existingParts, and linked copies
    /// are carried over. Load errors are printed and rethrown, so they escape ExecuteCore instead
    /// of returning false. A missing cache is not an error.
    /// </summary>
    private bool LoadCachedProject()
    {
        SetSourcePath(GetCacheFilePath());
        if (File.Exists(GetSourcePath()))
        {
            try
            {
                ProjectFileLoader loader = new ProjectFileLoader(null, null, GetSourcePath());
                SetProjectLoader(loader);
                GetProjectLoader().SetActive(true);
                foreach (StlModel model in GetProjectLoader().importedParts)
                {
                    importedParts.Add(model);
                    existingParts.Add(model);
                }
                foreach (FLinkedCopy copy in GetProjectLoader().linkedCopies)
                {
                    linkedCopies.Add(copy);
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
                throw;
            }
        }
        return true;
    }

    /// <summary>
    /// Each model entry is one delimited string that needs at least seven fields. The first short
    /// entry stops the loop with false, while manifests already added stay in the list. Entries
    /// whose manifest path leaves the data root or doesn't exist are skipped silently.
    /// </summary>
    private bool LoadModels()
    {
        string[] parts = new string[]{ };
        SetModelEntries(new List<ModelManifest>());
        foreach (string entry in GetModelData().models)
        {
            string text = entry;
            string[] split = text.Split(new string[]
            {
                StringPool.GetString(313761022)
            }, StringSplitOptions.RemoveEmptyEntries);
            parts = split;
            if (parts.Length < 7)
            {
                this.WriteWarning(StringPool.GetString(313566928) + text);
                return false;
            }
            if (string.IsNullOrEmpty(ModelCacheLoader.GetProfileName()))
            {
                ModelCacheLoader.SetProfileName(parts[1]);
            }
            // Only the last three fields are used as directory/directory/file under the root; for
            // fields a,b,c,d,e,f,g this gives root/e/f/g, and field b may become the profile name.
            string text2 = ModelCacheLoader.GetDataRoot() + FileSystemUtils.GetDirectorySeparator() + parts[parts.Length - 3] + FileSystemUtils.GetDirectorySeparator() + parts[parts.Length - 2] + FileSystemUtils.GetDirectorySeparator() + parts[parts.Length - 1];
            // The mesh path is derived from the manifest path by replacing one pooled substring
            // with another.
            string text3 = text2.Replace(StringPool.GetString(313643441), StringPool.GetString(313566884));
            if (IsInsideDataRoot(text2) && File.Exists(text2))
            {
                string text4 = null;
                try
                {
                    using (FileStream stream = File.OpenRead(text2))
                    {
                        using (StreamReader reader = new StreamReader(stream, Encoding.UTF8, true))
                        {
                            text4 = reader.ReadToEnd();
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.WriteWarning(StringPool.GetString(313566875) + text2 + StringPool.GetString(313784359) + ex.Message + Environment.NewLine);
                    return false;
                }
                ModelManifest manifest = null;
                try
                {
                    manifest = JsonSerializer.Deserialize<ModelManifest>(text4, JsonFile.CreateJsonOptions(false));
                    // The manifest keeps the whole raw entry string so it can be traced back to
                    // its definition line.
                    manifest.sessionTag = text;
                    GetModelEntries().Add(manifest);
                }
                catch (Exception ex)
                {
                    this.WriteWarning(StringPool.GetString(313567094) + text2 + StringPool.GetString(313567055) + ex.Message + Environment.NewLine);
                    return false;
                }
                if (IsInsideDataRoot(text3) && File.Exists(text3) && manifest != null)
                {
                    StlModel model = this.ReadStlModel(text3, manifest.name);
                    // Parts are matched by name, so a part already loaded from the cached project
                    // or an earlier entry keeps its place and the new mesh is dropped.
                    int matchCount = Enumerable.Count(importedParts, existing => existing.Name == model.Name);
                    if (matchCount == 0)
                    {
                        importedParts.Add(model);
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// GetFullPath resolves "..", so root/../x fails the prefix test. The trailing separator on the
    /// root stops a sibling folder with the same prefix, such as "data2" next to "data", from
    /// matching. The comparison ignores case, and any path that GetFullPath rejects counts as
    /// outside.
    /// </summary>
    private static bool IsInsideDataRoot(string path)
    {
        try
        {
            string root = Path.GetFullPath(ModelCacheLoader.GetDataRoot() + FileSystemUtils.GetDirectorySeparator());
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
        catch (Exception)
        {
            return false;
        }
    }

    private void ApplyPrintSettings()
    {
        if (GetModelData() == null)
        {
            return;
        }
        // Pixel counts are size in mm times 1000 divided by resolution in µm and then truncated;
        // for example 120 mm at 50 µm gives 2400 pixels.
        PrintSession.GetCurrentMachine().SizeX = GetModelData().printParameters.sizeX_mm;
        PrintSession.GetCurrentMachine().SizeY = GetModelData().printParameters.sizeY_mm;
        PrintSession.GetCurrentMachine().SizeZ = GetModelData().printParameters.sizeZ_mm;
        PrintSession.GetCurrentMachine().PixelsX = (int)(PrintSession.GetCurrentMachine().SizeX * 1000f / GetModelData().printParameters.resolutionX_um);
        PrintSession.GetCurrentMachine().PixelsY = (int)(PrintSession.GetCurrentMachine().SizeY * 1000f / GetModelData().printParameters.resolutionY_um);
        if (GetModelData().materialParameters != null)
        {
            PrintSession.GetCurrentPrintProfile().PName = GetModelData().materialParameters.name;
            // Cost and density are multiplied by 1000 when copied into the print profile.
            PrintSession.GetCurrentPrintProfile().Cost = GetModelData().materialParameters.cost_mm3 * 1000f;
            PrintSession.GetCurrentPrintProfile().Density = GetModelData().materialParameters.density_kg_mm3 * 1000f;
            PrintSession.GetCurrentPrintProfile().CostCurrency = GetModelData().materialParameters.costCurrency;
            // Keeps the first seven characters of the color string; a string shorter than seven
            // throws ArgumentOutOfRangeException.
            PrintSession.GetCurrentPrintProfile().Color = GetModelData().materialParameters.color.Substring(0, 7);
            PrintSession.GetCurrentPrintProfile().ShrinkageScaleX = GetModelData().materialParameters.shrinkRatioX;
            PrintSession.GetCurrentPrintProfile().ShrinkageScaleY = GetModelData().materialParameters.shrinkRatioY;
            PrintSession.GetCurrentPrintProfile().ShrinkageScaleCorrection = true;
        }
        if (GetModelData().placementParameters != null)
        {
            OptimizationSettings placement = GetModelData().placementParameters;
            placement.nestingMode.Equals(StringPool.GetString(313567042));
            Guid supportProfileId = Guid.Empty;
            // A profile is selected only when the text parses as a GUID; otherwise the critical
            // angle below goes to whichever support profile is already current.
            if (Guid.TryParse(placement.supportProfile, out supportProfileId))
            {
                PrintSession.SelectSupportProfile(supportProfileId);
            }
            if (PrintSession.GetCurrentSupportProfile() != null)
            {
                PrintSession.GetCurrentSupportProfile().CriticalAngle = placement.criticalOverhangAngle_degree;
            }
            placement.optimizationMode.Equals(StringPool.GetString(313567024));
            placement.optimizationMode.Equals(StringPool.GetString(313567009));
            placement.optimizationMode.Equals(StringPool.GetString(313566987));
        }
    }

    /// <summary>
    /// Reads a binary mesh layout: 24 skipped header bytes, an int32 vertex count, an int32
    /// triangle count, then three doubles per vertex and three int32 indices per triangle. For 100
    /// vertices and 50 triangles that is 24+8+2400+600 = 3032 bytes. Doubles are narrowed to float,
    /// and a short file throws EndOfStreamException.
    /// </summary>
    public StlModel ReadStlModel(string a, string d)
    {
        FileStream stream = new FileStream(a, FileMode.Open);
        using (stream)
        {
            // The bounds start at opposite extremes so the first vertex replaces both; with zero
            // vertices they stay inverted.
            Vector32 min = new Vector32(float.MaxValue);
            Vector32 max = new Vector32(float.MinValue);
            BinaryReader reader = new BinaryReader(stream);
            using (reader)
            {
                reader.ReadBytes(24);
                int vertexCount = reader.ReadInt32();
                int triangleCount = reader.ReadInt32();
                ConnectedMesh mesh = new ConnectedMesh(PrintSession.NextObjectColor());
                mesh.SetTriangles(new Triangle[triangleCount]);
                mesh.SetVertices(new Vector32[vertexCount]);
                mesh.ResetTriangleIndices();
                {
                    int i = 0;
                    while (i < vertexCount)
                    {
                        Vector32 vertex = new Vector32((float)reader.ReadDouble(), (float)reader.ReadDouble(), (float)reader.ReadDouble());
                        mesh.GetVertices()[i] = vertex;
                        max = Vector32.ComponentMax(vertex, max);
                        min = Vector32.ComponentMin(vertex, min);
                        i++;
                    }
                }
                for (int t = 0; t < triangleCount; t++)
                {
                    // Indices are stored as read, with no check against vertexCount.
                    mesh.GetTriangles()[t].Vertices[0] = reader.ReadInt32();
                    mesh.GetTriangles()[t].Vertices[1] = reader.ReadInt32();
                    mesh.GetTriangles()[t].Vertices[2] = reader.ReadInt32();
                }
                // The bounds are set before normals and crease edges are computed on the finished
                // mesh.
                mesh.SetBounds(new BoundingBox3(min, max));
                mesh.RecomputeNormals();
                mesh.BuildCreaseEdges(60, 40, true);
                return new StlModel(d, mesh);
            }
        }
    }
}

/// <summary>
/// Glyph made of spokes centered in its normalized square, drawn in the node line color from the
/// app settings.
/// </summary>
internal sealed class NodeIndicator : GlyphRenderer
{
    protected override void Initialize()
    {
        this.DrawSpokes(new SKPoint(0.5f, 0.5f), 0.9f, 3, PrintSession.GetAppSettings().NodeLineColor, 3f);
    }
}

/// <summary>
/// Plain UserControl whose label, row and column are only stored here; nothing in this class lays
/// the control out by them.
/// </summary>
public sealed class LabeledControl : UserControl
{
    private string label = null;
    private int row;
    private int column;

    public string GetControlName()
    {
        return base.Name;
    }

    public void SetControlName(string a)
    {
        base.Name = a;
    }

    public string GetLabel()
    {
        return this.label;
    }

    public void SetLabel(string a)
    {
        this.label = a;
    }

    public bool GetControlEnabled()
    {
        return base.Enabled;
    }

    public void SetControlEnabled(bool a)
    {
        base.Enabled = a;
    }

    public int GetControlHeight()
    {
        return base.Height;
    }

    public void SetControlHeight(int a)
    {
        base.Height = a;
    }

    public int GetControlWidth()
    {
        return base.Width;
    }

    public void SetControlWidth(int a)
    {
        base.Width = a;
    }

    public bool GetControlVisible()
    {
        return base.Visible;
    }

    public void SetControlVisible(bool a)
    {
        base.Visible = a;
    }

    public int GetControlTop()
    {
        return base.Location.Y;
    }

    /// <summary>
    /// Location returns a Point copy, so a new Point with the old X is assigned; changing Y on the
    /// copy would leave the control where it was.
    /// </summary>
    public void SetControlTop(int a)
    {
        Point location = base.Location;
        Point p = new Point(location.X, a);
        base.Location = p;
    }

    public int GetControlLeft()
    {
        return base.Location.X;
    }

    public void SetControlLeft(int a)
    {
        Point location = base.Location;
        Point p = new Point(a, location.Y);
        base.Location = p;
    }

    public int GetRow()
    {
        return this.row;
    }

    public void SetRow(int a)
    {
        this.row = a;
    }

    public object GetControlTag()
    {
        return base.Tag;
    }

    public void SetControlTag(object a)
    {
        base.Tag = a;
    }

    public int GetColumn()
    {
        return this.column;
    }

    public void SetColumn(int a)
    {
        this.column = a;
    }
}

/// <summary>
/// Narrow button drawn on a cached GL texture; the bitmap is rebuilt only when the element is
/// marked dirty.
/// </summary>
internal sealed class ArrowButton : LayoutElement
{
    private BaseGlTexture texture = null;
    private bool pressed = false;
    private EventHandler clickHandler = null;
    private bool pointsForward = true;

    /// <summary>
    /// o becomes the background fill and t the chevron color. The size calculation does nothing
    /// until the button has a container, which is why OnAttached runs it again.
    /// </summary>
    public ArrowButton(EventHandler a, SceneView d, SKColor o, SKColor t, Anchor w) : base(d)
    {
        this.SetAnchor(w);
        this.img = o;
        this.Foreground = t;
        this.clickHandler = a;
        this.SetMargin(0f);
        this.RecalculateSize();
        this.MarkDirty();
    }

    /// <summary>
    /// Base size is 15 by 40 units times the scale; for example a scale of 2 gives 30 by 80.
    /// </summary>
    public void RecalculateSize()
    {
        if (this.Container == null)
        {
            return;
        }
        this.Width = Convert.ToSingle(15f * this.GetScale());
        this.Height = Convert.ToSingle(40f * this.GetScale());
        this.Arrange();
        return;
    }

    /// <summary>
    /// Renders a fresh bitmap, replaces the texture with one built from it, and clears NeedsRefresh
    /// so Refresh skips rebuilding until the next MarkDirty.
    /// </summary>
    public override void ResetState()
    {
        SKBitmap skbitmap = this.CreateArrowBitmap();
        if (this.texture != null)
        {
            this.texture.Apply();
        }
        this.texture = new BaseGlTexture(skbitmap, StringPool.GetString(313577158));
        this.NeedsRefresh = false;
    }

    public override void Refresh()
    {
        if (this.NeedsRefresh)
        {
            this.ResetState();
        }
        this.DrawFrame(this.X, this.Y, this.Width, this.Height, this.Depth + 0.9f, this.Foreground, this.texture, true);
    }

    /// <summary>
    /// The background rectangle is twice the bitmap width and shifted so only one side's rounded
    /// corners show. RightMid starts it at x=1, so the rounded edge is on the left; other anchors
    /// start it at -Width, so the rounded edge is on the right. With a width of 15 and a height of
    /// 40: near=5, far=10, top=15, middle=20, bottom=25.
    /// </summary>
    public SKBitmap CreateArrowBitmap()
    {
        SKBitmap skbitmap = SkiaHelpers.CreateBlankBitmap(this.Width, this.Height);
        this.GetScale();
        using (SKCanvas skcanvas = new SKCanvas(skbitmap))
        {
            using (SKPaint skpaint = new SKPaint())
            {
                skpaint.Color = this.img;
                skpaint.Style = SKPaintStyle.Fill;
                skpaint.IsAntialias = true;
                if (this.GetAnchor() == Anchor.RightMid)
                {
                    skcanvas.DrawRoundRect(1f, 1f, skbitmap.Width * 2, skbitmap.Height - 2, this.ScaledSpacing(), this.ScaledSpacing(), skpaint);
                }
                else
                {
                    skcanvas.DrawRoundRect(-((float)skbitmap.Width), 1f, skbitmap.Width * 2, skbitmap.Height - 2, this.ScaledSpacing(), this.ScaledSpacing(), skpaint);
                }
            }
            using (SKPaint skpaint2 = new SKPaint())
            {
                skpaint2.Color = this.Foreground;
                skpaint2.Style = SKPaintStyle.Fill;
                skpaint2.IsAntialias = true;
                float near = this.Width / 3f;
                float far = near * 2f;
                float top = this.Height / 2f - near;
                float middle = this.Height / 2f;
                float bottom = this.Height / 2f + near;
                // The tip of this chevron is at (far, middle), so it points right; the second
                // array has its tip at near and points left.
                SKPoint[] points = new SKPoint[]
                {
                    new SKPoint(near, top),
                    new SKPoint(far, middle),
                    new SKPoint(near, bottom)
                };
                SKPoint[] points2 = new SKPoint[]
                {
                    new SKPoint(far, top),
                    new SKPoint(near, middle),
                    new SKPoint(far, bottom)
                };
                SKPath skpath = new SKPath();
                skpath.AddPoly(points, true);
                SKPath skpath2 = new SKPath();
                skpath2.AddPoly(points2, true);
                // With RightMid, a forward button shows the right-pointing chevron; every other
                // anchor uses the opposite mapping.
                if (this.GetAnchor() == Anchor.RightMid)
                {
                    if (this.pointsForward)
                    {
                        skcanvas.DrawPath(skpath, skpaint2);
                    }
                    else
                    {
                        skcanvas.DrawPath(skpath2, skpaint2);
                    }
                }
                else if (!this.pointsForward)
                {
                    skcanvas.DrawPath(skpath, skpaint2);
                }
                else
                {
                    skcanvas.DrawPath(skpath2, skpaint2);
                }
            }
        }
        return skbitmap;
    }

    public override void Apply()
    {
        if (this.texture != null)
        {
            this.texture.Apply();
        }
    }

    /// <summary>
    /// The bounds test includes all four edges of the button rectangle.
    /// </summary>
    public override bool HitTest(int x, int y)
    {
        float left = x;
        float right = this.X;
        if (left <= right + this.Width && x >= this.X)
        {
            return y <= this.Y + this.Height && y >= this.Y;
        }
        return false;
    }

    /// <summary>
    /// Returns true only when the hover state changes. On entering, the fill is lightened by 15 per
    /// channel and on leaving it is darkened by 15, so the color returns to its start; the
    /// container's hover state is updated as well.
    /// </summary>
    public override bool IsInside(int x, int y)
    {
        bool result = false;
        bool hit = this.HitTest(x, y);
        if (hit != this.IsLocked)
        {
            this.IsLocked = hit;
            result = true;
            this.img = SkiaHelpers.OffsetChannels(this.img, this.IsLocked ? 15 : -15);
            this.MarkDirty();
            this.Container.SetHoverState(this.IsLocked ? HoverState.Hover : HoverState.Normal);
        }
        return result;
    }

    public override bool Intersects(int x, int y, int z, bool flag = true)
    {
        return false;
    }

    /// <summary>
    /// Only stores the point in Level and Slot; TryResize later checks it.
    /// </summary>
    public override void MoveBy(int x, int y)
    {
        this.Level = x;
        this.Slot = y;
    }

    /// <summary>
    /// Fires only when both the given point and the stored point fall on the button. The direction
    /// flag flips before the handler runs, and the chevron shows the new direction the next time
    /// the bitmap is rebuilt.
    /// </summary>
    public override bool TryResize(int x, int y)
    {
        if (this.HitTest(x, y) && this.HitTest(this.Level, this.Slot))
        {
            this.pointsForward = !this.pointsForward;
            if (this.clickHandler != null)
            {
                this.clickHandler(this, new EventArgs());
            }
            return true;
        }
        return false;
    }

    public override bool HandleKey(MiteZa.fservices.KeyService.FKey key)
    {
        return false;
    }

    /// <summary>
    /// The size is recalculated here because the constructor's call returns early when no container
    /// is set yet.
    /// </summary>
    public override void OnAttached()
    {
        this.RecalculateSize();
        this.MarkDirty();
    }
}
