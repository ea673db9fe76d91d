/*
 * Holds a GL texture wrapper, a 3MF mesh importer, two small glyph scenes, menu commands and a
 * progress event payload. BaseGlTexture keeps pixel bytes on the CPU and marks itself dirty when
 * new data arrives. It uploads them only when Bind next finds it dirty or without a texture id,
 * and every GL call goes through AppBootstrap's device service. ThreeMfImporter opens a zip
 * archive, deserializes each matching model entry, and expands indexed triangles into flat vertex
 * triples with one normal per triangle. It then adds one part per build item that references an
 * object, applying that item's 12-value transform. The command classes act in OnChanged: one opens
 * a pattern panel, another flips the Z-minima setting and rebuilds each model's support renderer.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Compression;
using System.Globalization;
using System.Xml.Serialization;
using MiteZa.objects;

/// <summary>
/// Wraps one 2D texture whose id stays -1 until the first upload and goes back to -1 after Apply
/// deletes it. Pixel data waits in the pixels field until ResetState sends it to the GPU.
/// </summary>
public class BaseGlTexture : IResettable
{
    /// <summary>
    /// Cast to int and passed unchanged as both the S and the T wrap parameter on each upload, so
    /// it has to be set before the next upload to take effect.
    /// </summary>
    public TextureWrapMode WrapMode = TextureWrapMode.Repeat;

    public BaseGlTexture(string file)
    {
        // Overrides the field initializer of true, so mipmaps stay off unless a subclass turns
        // them on.
        this.SetMipmapEnabled(false);
        this.FilePath = file;
    }

    public BaseGlTexture(SKBitmap texture, string filePath)
    {
        this.SetMipmapEnabled(false);
        this.FilePath = filePath;
        // Loads the bitmap at once, so the texture is dirty and uploads on its first Bind.
        this.LoadBitmap(texture);
    }

    protected bool IsMipmapEnabled()
    {
        return this.mipmapEnabled;
    }

    protected void SetMipmapEnabled(bool mipmap)
    {
        this.mipmapEnabled = mipmap;
    }

    protected bool IsNearestFilter()
    {
        return this.nearestFilter;
    }

    protected void SetNearestFilter(bool mipmap)
    {
        this.nearestFilter = mipmap;
    }

    public int GetWidth()
    {
        return this.width;
    }

    public void SetWidth(int value)
    {
        this.width = value;
    }

    public int GetHeight()
    {
        return this.height;
    }

    public void SetHeight(int value)
    {
        this.height = value;
    }

    private bool IsDirty()
    {
        return this.dirty;
    }

    private void SetDirty(bool value)
    {
        this.dirty = value;
    }

    protected byte[] GetPixels()
    {
        return this.pixels;
    }

    protected void SetPixels(byte[] value)
    {
        this.pixels = value;
    }

    /// <summary>
    /// Creates the GL texture if none exists yet, sets filtering and wrapping, uploads the pending
    /// pixels at level 0 as RGBA, and unbinds. Mipmap takes precedence over the nearest flag. The
    /// nearest branch and the default branch each pass a single value for both min and mag filters,
    /// and the default uses the same value as the mipmap branch's mag filter. Afterwards the CPU
    /// pixel array is released and the dirty flag cleared.
    /// </summary>
    public void ResetState()
    {
        bool flag = this.textureId == -1;
        if (flag)
        {
            this.textureId = AppBootstrap.GetDeviceService().GlGenTexture();
        }
        AppBootstrap.GetDeviceService().BindTexture(TextureTarget.Texture2D, this.textureId);
        bool flag2 = this.IsMipmapEnabled();
        if (flag2)
        {
            AppBootstrap.GetDeviceService().TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, 9987);
            AppBootstrap.GetDeviceService().TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, 9729);
        }
        else
        {
            bool flag3 = this.IsNearestFilter();
            if (flag3)
            {
                AppBootstrap.GetDeviceService().TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, 9728);
                AppBootstrap.GetDeviceService().TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, 9728);
            }
            else
            {
                AppBootstrap.GetDeviceService().TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, 9729);
                AppBootstrap.GetDeviceService().TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, 9729);
            }
        }
        AppBootstrap.GetDeviceService().TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)this.WrapMode);
        AppBootstrap.GetDeviceService().TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)this.WrapMode);
        // Width, height and pixelFormat must already describe the byte array, as LoadBitmap or
        // LoadRaw set them. The internal format is always RGBA, whatever the source format is.
        AppBootstrap.GetDeviceService().GlTexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, this.GetWidth(), this.GetHeight(), 0, this.pixelFormat, PixelType.UnsignedByte, this.GetPixels());
        bool flag4 = this.IsMipmapEnabled();
        // Mipmaps are generated after the level-0 upload, since generation reads the image that
        // was just uploaded.
        if (flag4)
        {
            AppBootstrap.GetDeviceService().GlGenerateMipmap(GenerateMipmapTarget.Texture2D);
        }
        AppBootstrap.GetDeviceService().BindTexture(TextureTarget.Texture2D, 0);
        // Drops the CPU copy once the GPU holds it, so the byte array is not kept alive alongside
        // the texture.
        this.SetPixels(null);
        this.SetDirty(false);
    }

    public bool HasTexture()
    {
        return this.textureId != -1;
    }

    /// <summary>
    /// Flips the bitmap vertically before reading its bytes and flips it back afterwards. The
    /// stored rows are therefore bottom-up while the caller's bitmap ends up in its original
    /// orientation. Any color type other than the three checked keeps the default Bgra pixel
    /// format.
    /// </summary>
    public void LoadBitmap(SKBitmap bitmap)
    {
        SkiaHelpers.FlipVertical(bitmap);
        this.SetPixels(SkiaHelpers.GetPixelBytes(bitmap, false));
        this.pixelFormat = PixelFormat.Bgra;
        // For Bgra8888 the bytes are reordered in place to RGBA. Bytes 0 and 2 of each 4-byte
        // pixel are swapped, so B,G,R,A = 10,20,30,255 becomes 30,20,10,255.
        bool flag = bitmap.Info.ColorType == SKColorType.Bgra8888;
        if (flag)
        {
            this.pixelFormat = PixelFormat.Rgba;
            for (int i = 0; i < this.GetPixels().Length / 4; i++)
            {
                int blueIndex = i * 4;
                int redIndex = i * 4 + 2;
                byte b = this.GetPixels()[blueIndex];
                this.GetPixels()[blueIndex] = this.GetPixels()[redIndex];
                this.GetPixels()[redIndex] = b;
            }
        }
        else
        {
            bool flag2 = bitmap.Info.ColorType == SKColorType.Rgba8888;
            if (flag2)
            {
                this.pixelFormat = PixelFormat.Rgba;
            }
            else
            {
                bool flag3 = bitmap.Info.ColorType == SKColorType.Gray8;
                if (flag3)
                {
                    // Gray8 data has one byte per pixel and is uploaded as a luminance source.
                    this.pixelFormat = PixelFormat.Luminance;
                }
            }
        }
        this.SetHeight(bitmap.Height);
        this.SetWidth(bitmap.Width);
        this.SetDirty(true);
        SkiaHelpers.FlipVertical(bitmap);
    }

    /// <summary>
    /// Keeps a reference to the caller's array rather than a copy. For Bgra input the red/blue swap
    /// therefore rewrites the caller's buffer in place, and the stored format becomes Rgba.
    /// </summary>
    public void LoadRaw(byte[] data, int width, int height, PixelFormat format)
    {
        this.SetWidth(width);
        this.SetHeight(height);
        this.pixelFormat = format;
        this.SetPixels(data);
        bool flag = format == PixelFormat.Bgra;
        if (flag)
        {
            this.pixelFormat = PixelFormat.Rgba;
            for (int i = 0; i < this.GetPixels().Length / 4; i++)
            {
                int blueIndex = i * 4;
                int redIndex = i * 4 + 2;
                byte b = this.GetPixels()[blueIndex];
                this.GetPixels()[blueIndex] = this.GetPixels()[redIndex];
                this.GetPixels()[redIndex] = b;
            }
        }
        this.SetDirty(true);
    }

    /// <summary>
    /// Uploads lazily: a texture that was never created or was marked dirty goes through ResetState
    /// first, then it is bound. With blend on, color is mixed by source alpha while the Zero/One
    /// alpha factors keep the destination alpha unchanged.
    /// </summary>
    public void Bind(bool blend)
    {
        bool flag = this.textureId == -1 || this.IsDirty();
        if (flag)
        {
            this.ResetState();
        }
        bool flag2 = blend;
        if (flag2)
        {
            AppBootstrap.GetDeviceService().Enable(EnableCap.Blend);
            AppBootstrap.GetDeviceService().GlBlendFuncSeparate(BlendFactor.SrcAlpha, BlendFactor.OneMinusSrcAlpha, BlendFactor.Zero, BlendFactor.One);
        }
        else
        {
            AppBootstrap.GetDeviceService().Disable(EnableCap.Blend);
        }
        AppBootstrap.GetDeviceService().BindTexture(TextureTarget.Texture2D, this.textureId);
    }

    /// <summary>
    /// Unbinds the texture and disables blending whatever Bind enabled, so each Bind should be
    /// paired with this call.
    /// </summary>
    public void Unbind()
    {
        AppBootstrap.GetDeviceService().BindTexture(TextureTarget.Texture2D, 0);
        AppBootstrap.GetDeviceService().Disable(EnableCap.Blend);
    }

    public void MarkDirty()
    {
        this.SetDirty(true);
    }
    /// <summary>
    /// Lets IResettable callers request a re-upload on the next Bind without touching the GL object
    /// directly.
    /// </summary>
    void IResettable.Invalidate() => MarkDirty();

    /// <summary>
    /// Deletes the GL texture and resets the id to -1, which makes HasTexture false and makes the
    /// next Bind create a new texture.
    /// </summary>
    public void Apply()
    {
        bool flag = this.textureId != -1;
        if (flag)
        {
            AppBootstrap.GetDeviceService().GlDeleteTexture(this.textureId);
            this.textureId = -1;
        }
    }

    protected string FilePath;

    private bool nearestFilter;

    private int width;

    private int height;

    private bool dirty;

    private byte[] pixels;

    private PixelFormat pixelFormat;

    /// <summary>
    /// -1 means no GL texture exists; Bind, HasTexture and Apply all test for it.
    /// </summary>
    protected int textureId = -1;

    private bool mipmapEnabled = true;
}

/// <summary>
/// Two parallel fixed-size buffers, each allocated with exactly 8 entries in the constructor.
/// </summary>
internal sealed class SupportBuffers
{
    public SupportBuffers()
    {
        this.slots = new Point3D[8];
        this.weights = new double[8];
    }

    public Point3D[] slots;

    public double[] weights;
}

[MenuItem(".3mf", CommandCategory.Open, "\r\nThe 3D manufacturing format is an .xml format used in the 3d printing industry. It's an alternative standard to the old stl files.\r\nIt might contain color information and seperate definitions of supports. Be aware that due to it being an xml it can be much slower with large meshes. \r\n", 0)]
internal sealed class ThreeMfImporter : ImporterBase
{
    public ThreeMfImporter(CompletionCallback fSupport, ProgressCallback fSt, string fPath) : base(fSupport, fSt, fPath)
    {
        this.hasPartTransforms = true;
    }

    /// <summary>
    /// Rejects a null or empty source path with ArgumentNullException before any archive is opened.
    /// </summary>
    protected override void ExecuteCore()
    {
        bool flag = string.IsNullOrEmpty(this.GetSourcePath());
        if (flag)
        {
            throw new ArgumentNullException(StringPool.GetString(313568711));
        }
        this.ReadArchive();
    }

    /// <summary>
    /// Reads only archive entries whose full name both starts and ends with the pooled strings,
    /// ignoring case. Each matching entry is parsed as a separate model, so one archive can add
    /// parts from several entries.
    /// </summary>
    public void ReadArchive()
    {
        using (ZipArchive zipArchive = ZipFile.OpenRead(this.GetSourcePath()))
        {
            foreach (ZipArchiveEntry zipArchiveEntry in zipArchive.Entries)
            {
                bool flag = !zipArchiveEntry.FullName.EndsWith(StringPool.GetString(313572064), StringComparison.OrdinalIgnoreCase) || !zipArchiveEntry.FullName.StartsWith(StringPool.GetString(313572053), StringComparison.OrdinalIgnoreCase);
                if (!flag)
                {
                    using (Stream stream = zipArchiveEntry.Open())
                    {
                        this.ReadModel(stream);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Turns each resource object into a flat triangle list with three vertices and one normal per
    /// triangle. It then picks a color and a name and adds one part per build item that references
    /// the object, or one untransformed part if no build item does.
    /// </summary>
    private void ReadModel(Stream file)
    {
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(ThreeMfModel));
        ThreeMfModel model = (ThreeMfModel)xmlSerializer.Deserialize(file);
        foreach (BuildObject buildObject in model.Resources.Objects)
        {
            List<Vector32> vertices = new List<Vector32>();
            List<Vector32> normals = new List<Vector32>();
            int triangleCount = buildObject.GetTriangleCount();
            bool flag = triangleCount != 0;
            if (flag)
            {
                // Progress is logged about 30 times. With 300 triangles the step is 10, so logs
                // fire at processed 1, 11, 21 and so on. With fewer than 30 triangles the step is
                // 0 and every triangle logs.
                int reportStep = triangleCount / 30;
                int processed = 0;
                int reported = 0;
                foreach (MeshData mesh in buildObject.Meshes)
                {
                    foreach (MeshTriangle triangle in mesh.Triangles.Items)
                    {
                        Vector32 item = new Vector32(mesh.Vertices.Items[triangle.V1].X, mesh.Vertices.Items[triangle.V1].Y, mesh.Vertices.Items[triangle.V1].Z);
                        Vector32 item2 = new Vector32(mesh.Vertices.Items[triangle.V2].X, mesh.Vertices.Items[triangle.V2].Y, mesh.Vertices.Items[triangle.V2].Z);
                        Vector32 item3 = new Vector32(mesh.Vertices.Items[triangle.V3].X, mesh.Vertices.Items[triangle.V3].Y, mesh.Vertices.Items[triangle.V3].Z);
                        // The normal is (v2 - v1) x (v3 - v1) normalized, so its direction follows
                        // the triangle's vertex order by the right-hand rule.
                        normals.Add(Vector32.Cross(item2 - item, item3 - item).Normalized());
                        vertices.Add(item);
                        vertices.Add(item2);
                        vertices.Add(item3);
                        processed++;
                        bool flag2 = reported * reportStep < processed;
                        if (flag2)
                        {
                            reported++;
                            Logger.Write(processed, triangleCount, ResourceStrings.ResourceString313703306());
                        }
                    }
                }
            }
            // The next object color is the fallback; it is replaced only when the object has both
            // a PId and a PIndex other than -1 and the base material list has an entry at that
            // index.
            SKColor color = PrintSession.NextObjectColor();
            bool flag3 = buildObject.PId != -1 && buildObject.PIndex != -1 && model.Resources.BaseMaterials != null && model.Resources.BaseMaterials.Bases != null && model.Resources.BaseMaterials.Bases.Count > buildObject.PIndex;
            if (flag3)
            {
                string hex = model.Resources.BaseMaterials.Bases[buildObject.PIndex].Displaycolor;
                color = SkiaHelpers.ParseColor(hex);
            }
            string text = CoreExtensions.ToStringOrEmpty(buildObject.Name);
            bool flag4 = string.IsNullOrEmpty(text);
            if (flag4)
            {
                // Unnamed objects get a name built from the file name and the object id, so each
                // nameless object still has a distinct label within the file.
                text = this.GetFileName() + StringPool.GetString(313568674) + buildObject.Id.ToString() + StringPool.GetString(313757229);
            }
            bool flag5 = model.Build != null && model.Build.Items != null && model.Build.Items.Count((BuildItem a) => a.Objectid.Equals(buildObject.Id)) > 0;
            if (flag5)
            {
                // Copies are numbered from 1 in build-item order, and each copy receives its own
                // item's transform string.
                int copyIndex = 1;
                foreach (BuildItem buildItem in model.Build.Items.Where((BuildItem a) => a.Objectid.Equals(buildObject.Id)))
                {
                    this.AddPart(vertices, normals, color, text + StringPool.GetString(313572043) + copyIndex.ToString() + StringPool.GetString(313757229), buildItem.Transform);
                    copyIndex++;
                }
            }
            else
            {
                this.AddPart(vertices, normals, color, text, null);
            }
        }
    }

    /// <summary>
    /// Builds a connected mesh with one triangle slot per normal and records the vertex array in
    /// triangleVertexSets. Each call adds exactly one entry there and one part to importedParts, so
    /// the two lists stay index-aligned.
    /// </summary>
    private void AddPart(List<Vector32> vertices, List<Vector32> normals, SKColor color, string name, string transform)
    {
        ConnectedMesh mesh = new ConnectedMesh(color);
        mesh.SetTriangles(new Triangle[normals.Count]);
        for (int i = 0; i < mesh.GetTriangles().Length; i++)
        {
            mesh.GetTriangles()[i].Normal = normals[i];
        }
        // ToArray gives each part its own vertex array, even when several build items share one
        // list.
        Vector32[] item = vertices.ToArray();
        this.triangleVertexSets.Add(item);
        bool flag = !string.IsNullOrEmpty(transform);
        if (flag)
        {
            // The string is split on each single space, so it must hold numbers separated by
            // exactly one space; any token that fails invariant-culture parsing throws a
            // FormatException.
            float[] values = Array.ConvertAll<string, float>(transform.Split(new[] { ' ' }, StringSplitOptions.None), s => float.Parse(s, CultureInfo.InvariantCulture));
            bool flag2 = values.Length == 12;
            if (flag2)
            {
                // Values are read three per row: 0–2 into Row0, 3–5 into Row1, 6–8 into Row2 and
                // 9–11 into Row3. Row3.W is set to 1 while the other W entries stay at their
                // default of zero.
                Matrix42 value = default(Matrix42);
                value.Row0.SetXyz(new Vector32(values[0], values[1], values[2]));
                value.Row1.SetXyz(new Vector32(values[3], values[4], values[5]));
                value.Row2.SetXyz(new Vector32(values[6], values[7], values[8]));
                value.Row3.SetXyz(new Vector32(values[9], values[10], values[11]));
                value.Row3.W = 1f;
                mesh.ApplyTransformState(value);
            }
            else
            {
                // Any count other than 12 only logs a warning, and the part is still added without
                // a transform.
                this.WriteWarning(StringPool.GetString(313572023) + Environment.NewLine);
            }
        }
        this.importedParts.Add(new StlModel(name, mesh));
    }
}

internal sealed class ArrangeDemoScene : GlyphRenderer
{
    protected override void Initialize()
    {
        // Points are fractions of the glyph area, so the quad is a trapezoid from a half-width top
        // edge down to the full bottom edge.
        SKPoint[] array = new SKPoint[]
        {
            new SKPoint(0.2f, 0.5f),
            new SKPoint(0.8f, 0.5f),
            new SKPoint(1f, 1f),
            new SKPoint(0f, 1f)
        };
        this.DrawPolygon(array, SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), 30), true, StringPool.GetString(313722708), 1f);
        // The filled oval uses the fill color shifted by -60 per channel and the red outline is
        // drawn with the same bounds, so the outline traces the oval's edge.
        this.DrawFilledOval(SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), -60), 0.2f, 0.3f, 0.6f, 0.2f);
        this.DrawOvalOutline(SKColors.Red, 0.2f, 0.3f, 0.6f, 0.2f, 2f);
    }
}

internal sealed class PolygonDemoScene : GlyphRenderer
{
    protected override void Initialize()
    {
        SKColor color = SKColors.Red;
        // One red rectangle and one red triangle drawn in fractional coordinates of the glyph
        // area.
        this.DrawRectangle(0.1f, 0.2f, 0.5f, 0.6f, color, false, 1f);
        SKPoint[] array = new SKPoint[]
        {
            new SKPoint(0.5f, 0.5f),
            new SKPoint(0.9f, 0.8f),
            new SKPoint(0.9f, 0.2f)
        };
        this.DrawPolygon(array.ToArray<SKPoint>(), color, false, StringPool.GetString(313769862), 1f);
    }
}

/// <summary>
/// Menu command that opens a pattern panel for making array copies of objects.
/// </summary>
internal sealed class ArrayTool : DocumentBase
{
    [MenuItem(CommandCategory.Move, "You can copy objects easily by giving in the number of desired total copies. Automatic placement will copy the amount in a square raster. Select manual array placement if you would like a different orientation. The copies that are going to be created show in red boxes on the build plate.", 0)]
    public ArrayTool() : base(StringPool.GetString(313775010))
    {
        this.SetTag(StringPool.GetString(313737879));
        this.SetDescription(StringPool.GetString(313737879));
        // The tag and the description share one pooled string, and the item type points to
        // GridPatternDemo.
        this.SetItemType(typeof(GridPatternDemo));
        this.SetCategory(ResourceStrings.ResourceText009());
    }

    public override string GetToolName()
    {
        return ResourceStrings.GetText320();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.GetText320();
    }

    /// <summary>
    /// Runs the base handler first, then opens and attaches a new pattern panel only if the main
    /// form allows one to open.
    /// </summary>
    protected override void OnChanged(EventArgs a)
    {
        base.OnChanged(a);
        bool flag = AppBootstrap.GetMainForm().CanOpenPanel<PatternPanel>();
        if (flag)
        {
            Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313643192), false);
            PatternPanel panel = new PatternPanel(document);
            this.Attach(panel, document);
        }
    }
}

[MenuItem(CommandCategory.View, "Each support algorithm uses a different filtering for critical minima and some minima might become unsupported in the proces. In order to view critical minima after a model is supported you can use this  toggle. ", 0)]
internal sealed class ZMinimaToggle : ViewBase
{
    public ZMinimaToggle() : base(StringPool.GetString(313597337))
    {
        this.SetTag(StringPool.GetString(313718179));
        this.SetDescription(StringPool.GetString(313704554));
        this.SetItemType(typeof(LogoShapes));
    }

    public override string GetToolName()
    {
        return ResourceStrings.GetString250();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString0702();
    }

    /// <summary>
    /// Flips the ShowZMinima setting first, then refreshes the icon so it matches the new value. It
    /// then rebuilds each model's support renderer so it reflects the change, and finally publishes
    /// a ToggleOptions message.
    /// </summary>
    protected override void OnChanged(EventArgs a)
    {
        base.OnChanged(a);
        PrintSession.GetAppSettings().ShowZMinima = !PrintSession.GetAppSettings().ShowZMinima;
        this.Refresh();
        foreach (StlModel model in PrintSession.Models)
        {
            model.InitializeSupportRenderer();
        }
        MessageBus.GetInstance().Publish(new ToggleOptions(true, false, false, false, false, true));
    }

    /// <summary>
    /// Chooses the icon and item type from the current setting (LogoShapes when minima are shown,
    /// BuildIconShape otherwise) and marks the toggle active to match.
    /// </summary>
    public override void Refresh()
    {
        Type type;
        if (!PrintSession.GetAppSettings().ShowZMinima)
        {
            SKBitmap icon = IconCache.GetIcon(typeof(BuildIconShape), null);
            this.RaiseThumbnailChanged(icon);
            type = typeof(BuildIconShape);
        }
        else
        {
            SKBitmap icon = IconCache.GetIcon(typeof(LogoShapes), null);
            this.RaiseThumbnailChanged(icon);
            type = typeof(LogoShapes);
        }
        this.SetItemType(type);
        this.SetActive(PrintSession.GetAppSettings().ShowZMinima);
    }
}

internal sealed class OrientationTool2 : SetupPage
{
    /// <summary>
    /// Registers a vertex shader with two pooled string arguments and a fragment shader, both taken
    /// from pooled strings.
    /// </summary>
    public OrientationTool2() : base(StringPool.GetString(313681269))
    {
        string fragmentSource = StringPool.GetString(313681223);
        string[] array = new string[]
        {
            StringPool.GetString(313657015),
            StringPool.GetString(313662563)
        };
        this.AddVertexShader(StringPool.GetString(313681534), array);
        this.AddFragmentShader(fragmentSource);
    }

    /// <summary>
    /// Matrix42 is a value type, as default(Matrix42) and member writes on it in AddPart show, so
    /// passing the parameter by ref to Load cannot change the caller's matrix.
    /// </summary>
    public void ApplyOrientation(Matrix42 input)
    {
        this.Load(ref input);
    }
}

/// <summary>
/// Progress payload that holds current, total, step and source, set once in the constructor and
/// only exposed through getters.
/// </summary>
public sealed class ProgressEventArgs : EventArgs
{
    private int current;

    private int total;

    private int step;

    private EntrySource source;

    /// <summary>
    /// Parameters x, y, shift and button are stored as current, total, step and source.
    /// </summary>
    public ProgressEventArgs(int x, int y, int shift, EntrySource button)
    {
        this.current = x;
        this.total = y;
        this.step = shift;
        this.source = button;
    }

    public int GetCurrent()
    {
        return this.current;
    }

    public int GetTotal()
    {
        return this.total;
    }

    public int GetStep()
    {
        return this.step;
    }

    public EntrySource GetSource()
    {
        return this.source;
    }
}
