/*
 * Stores media records on disk as binary files, alongside a separate folder of content bytes, and
 * defines a setup document base and two setting descriptors. CachedMedia writes its 22 fields in a
 * fixed order through SaveToFile into a media folder. Each file is named from its Type and
 * MediaId, so LoadAll can pick out every record of one type by file-name prefix and rebuild it
 * with ReadProperties. A second folder holds each record's content bytes through SaveBytes,
 * LoadBytes and HasFile. PickRandomSplash and GetFirstMedia build on LoadAll, while SetupBase and
 * the descriptor classes carry no storage logic.
 */
using SkiaSharp;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using System.Text.Json.Serialization;

#region CachedMedia
/// <summary>
/// A media record that serializes itself field by field, stored both as a binary record in the
/// media folder and as a content file in the original folder, both located from Type and MediaId.
/// </summary>
[FileType(MiteZa.io.FTypes.ProductMediaDto)]
internal sealed class CachedMedia : IPersistable
{
    #region Parameter definition

    private Guid _mediaId;          // 媒体ID
    private string _title;          // 标题
    private DateTime _updatedUtc;   // 更新时间
    private string _url;            // URL
    private string _text;           // 文本
    /// <summary>
    /// Holds the media kind, and BuildInfoText, LoadAll and the file names all depend on it. It is
    /// cast to ListState there, so the value must match a ListState member for those lookups to
    /// work.
    /// </summary>
    private int _type;              // 类型 0图片 1视频 2文本 3小册子
    private int _splashScreenDelayMs;   // 开屏广告时间
    private string _imageBase64;    // 图片集Base64
    private string _thumbBase64;    // 封面Base64
    private string _previewColor;   // 预览颜色
    private float _volume;          // 体积
    private float _surface;         // 表面积
    private float _minX;            // 最小X
    private float _minY;            // 最小Y
    private float _minZ;            // 最小Z
    private float _maxX;            // 最大X
    private float _maxY;            // 最大Y
    private float _maxZ;            // 最大Z
    private int _faceCount;         // 面片数量
    private int _vertexCount;       // 顶点数量
    /// <summary>
    /// A byte count; GetOriginalSizeMb divides it by 1,000,000, not by 1,048,576.
    /// </summary>
    private int _originalFileSize;  // 原文件大小
    private string _tag;            // 标签
    #endregion
    
    #region Property definition

    /// <summary>
    /// 媒体GUID标识符
    /// </summary>
    [JsonPropertyName("MediaId")]
    public Guid MediaId { get => this._mediaId; set => this._mediaId = value; }

    /// <summary>
    /// 标题
    /// </summary>
    [JsonPropertyName("Title")]
    public String Title { get => this._title; set => this._title = value; }

    /// <summary>
    /// 更新时间戳
    /// </summary>
    [JsonPropertyName("UpdatedUtc")]
    public DateTime UpdatedUtc { get => this._updatedUtc; set => this._updatedUtc = value; }

    /// <summary>
    /// url
    /// </summary>
    [JsonPropertyName("Url")]
    public String Url { get => this._url; set => this._url = value; }

    /// <summary>
    /// 文本内容
    /// </summary>
    [JsonPropertyName("Text")]
    public String Text { get => this._text; set => this._text = value; }

    /// <summary>
    /// 媒体类型：0图片、1视频、2文本、3小册子
    /// </summary>
    [JsonPropertyName("Type")]
    public Int32 Type { get => this._type; set => this._type = value; }

    /// <summary>
    /// 开屏广告时间
    /// </summary>
    [JsonPropertyName("SplashScreenDelayMs")]
    public Int32 SplashScreenDelayMs { get => this._splashScreenDelayMs; set => this._splashScreenDelayMs = value; }

    /// <summary>
    /// 内容图片
    /// </summary>
    [JsonPropertyName("ImageBase64")]
    public String ImageBase64 { get => this._imageBase64; set => this._imageBase64 = value; }

    /// <summary>
    /// 缩略图
    /// </summary>
    [JsonPropertyName("ThumbBase64")]
    public String ThumbBase64 { get => this._thumbBase64; set => this._thumbBase64 = value; }

    /// <summary>
    /// 预览颜色
    /// </summary>
    [JsonPropertyName("PreviewColor")]
    public String PreviewColor { get => this._previewColor; set => this._previewColor = value; }

    /// <summary>
    /// 模型体积
    /// </summary>
    [JsonPropertyName("Volume")]
    public Single Volume { get => this._volume; set => this._volume = value; }

    /// <summary>
    /// 模型表面积
    /// </summary>
    [JsonPropertyName("Surface")]
    public Single Surface { get => this._surface; set => this._surface = value; }

    /// <summary>
    /// X 最小值
    /// </summary>
    [JsonPropertyName("MinX")]
    public Single MinX { get => this._minX; set => this._minX = value; }

    /// <summary>
    /// Y 最小值
    /// </summary>
    [JsonPropertyName("MinY")]
    public Single MinY { get => this._minY; set => this._minY = value; }

    /// <summary>
    /// Z 最小值
    /// </summary>
    [JsonPropertyName("MinZ")]
    public Single MinZ { get => this._minZ; set => this._minZ = value; }

    /// <summary>
    /// X 最大值
    /// </summary>
    [JsonPropertyName("MaxX")]
    public Single MaxX { get => this._maxX; set => this._maxX = value; }

    /// <summary>
    /// Y 最大值
    /// </summary>
    [JsonPropertyName("MaxY")]
    public Single MaxY { get => this._maxY; set => this._maxY = value; }

    /// <summary>
    /// Z 最大值
    /// </summary>
    [JsonPropertyName("MaxZ")]
    public Single MaxZ { get => this._maxZ; set => this._maxZ = value; }

    /// <summary>
    /// 面片数量
    /// </summary>
    [JsonPropertyName("FaceCount")]
    public Int32 FaceCount { get => this._faceCount; set => this._faceCount = value; }

    /// <summary>
    /// 顶点数量
    /// </summary>
    [JsonPropertyName("VertexCount")]
    public Int32 VertexCount { get => this._vertexCount; set => this._vertexCount = value; }

    /// <summary>
    /// 文件大小
    /// </summary>
    [JsonPropertyName("OriginalFileSize")]
    public Int32 OriginalFileSize { get => this._originalFileSize; set => this._originalFileSize = value; }

    /// <summary>
    /// 标签
    /// </summary>
    [JsonPropertyName("Tag")]
    public String Tag { get => this._tag; set => this._tag = value; }

    #endregion

    #region 序列化用方法
    /// <summary>
    /// 属性数量
    /// </summary>
    public short PropertyCount
    {
        // Must equal the number of values WriteProperties writes, which is 22. Adding a field
        // means changing this count, WriteProperties and ReadProperties together.
        get { return 22; }
    }
    /// <summary>
    /// 硬盘写入
    /// </summary>
    /// <param name="exporter"></param>
    public void WriteProperties(DataWriter exporter)
    {
        // The property count is written ahead of the values, and ReadProperties consumes it first
        // with TypeRegistry.LoadDepth.
        TypeRegistry.ApplyDepth(exporter, PropertyCount);
        // Write order is the file format: ReadProperties reads the same 22 values in exactly this
        // sequence, so reordering either side corrupts every stored record.
        exporter.Write(MediaId);
        exporter.Write(Title);
        exporter.Write(UpdatedUtc);
        exporter.Write(Url);
        exporter.Write(Text);
        exporter.Write(Type);
        exporter.Write(SplashScreenDelayMs);
        exporter.Write(ImageBase64);
        exporter.Write(ThumbBase64);
        exporter.Write(PreviewColor);
        exporter.Write(Volume);
        exporter.Write(Surface);
        exporter.Write(MinX);
        exporter.Write(MinY);
        exporter.Write(MinZ);
        exporter.Write(MaxX);
        exporter.Write(MaxY);
        exporter.Write(MaxZ);
        exporter.Write(FaceCount);
        exporter.Write(VertexCount);
        exporter.Write(OriginalFileSize);
        exporter.Write(Tag);
    }
    /// <summary>
    /// 硬盘读取
    /// </summary>
    /// <param name="importer"></param>
    public void ReadProperties(ISettingsReader importer)
    {
        // Consumes the header written by ApplyDepth before any field value is read.
        TypeRegistry.LoadDepth(importer);
        MediaId = importer.GetGuid();
        Title = importer.GetText();
        UpdatedUtc = importer.GetTimestamp();
        Url = importer.GetText();
        Text = importer.GetText();
        // Type is read back as a plain int, so a stored value outside ListState survives loading
        // and only matters when it is cast later.
        Type = importer.GetInt();
        SplashScreenDelayMs = importer.GetInt();
        ImageBase64 = importer.GetText();
        ThumbBase64 = importer.GetText();
        PreviewColor = importer.GetText();
        Volume = importer.GetFloat();
        Surface = importer.GetFloat();
        MinX = importer.GetFloat();
        MinY = importer.GetFloat();
        MinZ = importer.GetFloat();
        MaxX = importer.GetFloat();
        MaxY = importer.GetFloat();
        MaxZ = importer.GetFloat();
        FaceCount = importer.GetInt();
        VertexCount = importer.GetInt();
        OriginalFileSize = importer.GetInt();
        Tag = importer.GetText();
    }

    #endregion
    #region Public method

    /// <summary>
    /// 将自己保存到文件中
    /// </summary>
    public void SaveToFile()
    {
        // FileMode.Create truncates an existing record of the same Type and MediaId. Because
        // File.Open sits outside the try, failing to open the file throws to the caller, while
        // write errors are only printed to debug output.
        using (System.IO.Stream stream = System.IO.File.Open(GetFilePath(), System.IO.FileMode.Create))
        {
            try
            {
                using (BinaryStateWriter write = new BinaryStateWriter(stream))
                {
                    WriteProperties(write);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.Print(ex.Message);
            }
        }
    }

    /// <summary>
    /// 保存bookle文件
    /// </summary>
    /// <param name="fileContent"></param>
    public void SaveBytes(byte[] fileContent)
    {
        // Content bytes go to the original folder under the same name pattern as the record, so
        // each record maps to at most one content file.
        string file = GetOriginalFilePath();
        try
        {
            // Overwrites any existing file; any failure, including an unwritable path, is
            // swallowed and the call just returns.
            System.IO.File.WriteAllBytes(file, fileContent);
        }
        catch (Exception ex)
        {
            //ignore exception
        }
    }

    /// <summary>
    /// 读取bookle 文件
    /// </summary>
    /// <returns></returns>
    public byte[] LoadBytes()
    {
        // Stays null when the file is missing or cannot be read or decrypted, so callers must
        // check for null rather than catch.
        byte[] result = null;
        string file = GetOriginalFilePath();
        try
        {
            // The stored bytes pass through CryptoHelper.DecryptBytes with UiTheme.GetWhiteLabel()
            // as the second argument before being returned.
            byte[] content = CryptoHelper.DecryptBytes(System.IO.File.ReadAllBytes(file), UiTheme.GetWhiteLabel());
            result = content;
        }
        catch (Exception ex)
        {
            //ignore exception
        }
        return result;
    }


    /// <summary>
    /// 取得原文件大小(MB)
    /// </summary>
    /// <returns></returns>
    public float GetOriginalSizeMb()
    {
        // Decimal megabytes: for example, 2,500,000 bytes gives 2,500,000 / 1,000,000 = 2.5.
        return OriginalFileSize / (1000.0f * 1000.0f);
    }

    /// <summary>
    /// 取得文件详细
    /// </summary>
    /// <returns></returns>
    public string BuildInfoText()
    {
        // Only booklet records produce text; any other Type returns an empty string.
        ListState type = (ListState)Type;
        string detail = string.Empty;
        if (type == ListState.Booklet)
        {
            // The title line and the tag line each appear only when that value is non-empty. The
            // size line is always added for a booklet, even when OriginalFileSize is 0, in which
            // case it reports 0.
            if (!string.IsNullOrEmpty(Title))
            {
                detail = detail + ResourceStrings.GetString039() + StringPool.GetString(313760777) + CoreExtensions.ToStringOrEmpty(Title) + Environment.NewLine;
            }
            if (!string.IsNullOrEmpty(Tag))
            {
                detail = detail + StringPool.GetString(313639475) + CoreExtensions.ToStringOrEmpty(Tag) + Environment.NewLine;
            }
            // The size is formatted with a format string taken from StringPool, followed by a unit
            // suffix.
            detail = detail + ResourceStrings.LocalizedString0852() + StringPool.GetString(313760777) + GetOriginalSizeMb().ToString(StringPool.GetString(313763359)) + StringPool.GetString(313639456) + Environment.NewLine;
        }
        return detail;
    }

    /// <summary>
    /// Rebuilds every stored record whose file name starts with the numeric type followed by the
    /// same separator GetFilePath uses. For example, type 1 matches names beginning with "1" plus
    /// that separator. It returns an empty list when the media folder does not exist, skips any
    /// file that fails to open or parse, and returns records in the order Directory.GetFiles yields
    /// them.
    /// </summary>
    public static System.Collections.Generic.List<CachedMedia> LoadAll(ListState type)
    {
        System.Collections.Generic.List<CachedMedia> result = new System.Collections.Generic.List<CachedMedia>();
        if (!System.IO.Directory.Exists(GetMediaDirectory()))
        {
            return result;
        }
        string[] files = System.IO.Directory.GetFiles(GetMediaDirectory());
        int iType = (int)type;
        foreach (string path in files)
        {
            // A prefix test on the number alone would also match type 10 for type 1, which is why
            // the separator string is appended.
            if (System.IO.Path.GetFileName(path).StartsWith(iType.ToString() + StringPool.GetString(313769127)))
            {
                try
                {
                    using (System.IO.Stream stream = System.IO.File.Open(path, System.IO.FileMode.Open))
                    using (StreamDataReader import = new StreamDataReader(stream))
                    {
                        CachedMedia media = new CachedMedia();
                        media.ReadProperties(import);
                        result.Add(media);
                    }
                }
                catch (Exception ex)
                {
                    //ignore exception
                }
            }
        }
        return result;
    }

    /// <summary>
    /// 获取图片
    /// </summary>
    /// <returns></returns>
    public SKBitmap DecodeImage()
    {
        // Convert.FromBase64String throws on null or malformed base64. SKBitmap.Decode returns
        // null when the bytes are not a decodable image.
        return SKBitmap.Decode(Convert.FromBase64String(ImageBase64));
    }

    /// <summary>
    /// 获取缩略图
    /// </summary>
    /// <returns></returns>
    public SKBitmap DecodeThumb()
    {
        if (string.IsNullOrEmpty(ThumbBase64))
        {
            // With no thumbnail, a blank 100 by 100 bitmap is returned instead of null, so callers
            // can draw the result without a check.
            return new SKBitmap(100, 100);
        }
        return SKBitmap.Decode(Convert.FromBase64String(ThumbBase64));
    }

    /// <summary>
    /// Returns the bitmap to show and a delay in milliseconds, or null when
    /// UiTheme.largeSplashBitmap is null. Every fallback path returns that bitmap with delay 0, and
    /// only a successfully decoded image record supplies its own SplashScreenDelayMs.
    /// </summary>
    public static System.Tuple<SKBitmap, Int32> PickRandomSplash()
    {
        SKBitmap cachedBitmap = UiTheme.largeSplashBitmap;
        if (cachedBitmap == null)
        {
            return null;
        }
        try
        {
            List<CachedMedia> splashScreenList = LoadAll(ListState.Image).ToList();
            // With no image records, the default bitmap is used.
            if (splashScreenList.Count == 0) return new Tuple<SKBitmap, int>(cachedBitmap, 0);
            int index = 0;
            if (splashScreenList.Count > 1)
            {
                // The clamp keeps the index in range whether or not RandomBetween can return its
                // upper bound. For example, with 3 records a result of 3 becomes 2.
                index = MathUtil.Clamp(RandomUtil.RandomBetween(0, splashScreenList.Count), 0, splashScreenList.Count - 1);
            }
            CachedMedia dto = splashScreenList[index];
            // A chosen record without image data falls back to the default rather than trying
            // another record.
            if (string.IsNullOrEmpty(dto.ImageBase64))
            {
                return new Tuple<SKBitmap, int>(cachedBitmap, 0);
            }
            SKBitmap decoded = dto.DecodeImage();
            if (decoded == null) return new Tuple<SKBitmap, int>(cachedBitmap, 0);
            cachedBitmap = decoded;
            return new Tuple<SKBitmap, int>(cachedBitmap, dto.SplashScreenDelayMs);
        }
        catch (Exception ex)
        {
            //ignore
        }
        return new Tuple<SKBitmap, int>(cachedBitmap, 0);
    }

    public static CachedMedia GetFirstMedia()
    {
        try
        {
            // The first video record in LoadAll order is returned, or null when there is none or
            // loading throws.
            List<CachedMedia> saverList = LoadAll(ListState.Video).ToList();
            if (saverList.Count > 0)
            {
                CachedMedia dto = saverList.First();
                return dto;
            }
        }
        catch (Exception ex)
        {
            //ignore
        }
        return null;
    }

    /// <summary>
    /// 取得文件路径
    /// </summary>
    /// <returns></returns>
    public string GetFilePath()
    {
        // Creates the media folder as a side effect, so merely asking for a path prepares the
        // folder for SaveToFile.
        if (!System.IO.Directory.Exists(GetMediaDirectory()))
        {
            System.IO.Directory.CreateDirectory(GetMediaDirectory());
        }
        // The file name is Type, then a separator, then MediaId, then a suffix. LoadAll's prefix
        // filter relies on this layout, so changing it hides existing records from LoadAll.
        var path = GetMediaDirectory() + Type.ToString() + StringPool.GetString(313769127) + MediaId.ToString() + StringPool.GetString(313763184);
        return path;
    }

    public static string GetMediaDirectory()
    {
        return FileSystemUtils.JoinPaths(new string[] { AppBootstrap.GetAppDataFolder(), StringPool.GetString(313639449) });
    }

    public static string GetOriginalDirectory()
    {
        return FileSystemUtils.JoinPaths(new string[] { AppBootstrap.GetAppDataFolder(), StringPool.GetString(313639437) });
    }

    /// <summary>
    /// 取得文件路径
    /// </summary>
    /// <returns></returns>
    public string GetOriginalFilePath()
    {
        // Creates the original folder as a side effect, which means even HasFile may create it.
        if (!System.IO.Directory.Exists(GetOriginalDirectory()))
        {
            System.IO.Directory.CreateDirectory(GetOriginalDirectory());
        }
        // Same name pattern as GetFilePath but in the original folder, so a record and its content
        // file share a file name.
        var path = GetOriginalDirectory() + Type.ToString() + StringPool.GetString(313769127) + MediaId.ToString() + StringPool.GetString(313763184);
        return path;
    }

    /// <summary>
    /// Ensures the media folder exists and then empties it with FileSystemUtils.ClearDirectory,
    /// which removes every stored record. A failure is logged to the console and rethrown.
    /// </summary>
    public static void ResetMediaDirectory()
    {
        string folder = GetMediaDirectory();
        if (!System.IO.Directory.Exists(folder))
        {
            System.IO.Directory.CreateDirectory(folder);
        }
        try
        {
            FileSystemUtils.ClearDirectory(folder);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            throw;
        }
    }

    /// <summary>
    /// Same as ResetMediaDirectory but for the content folder. A failure here is also logged and
    /// rethrown.
    /// </summary>
    public static void ResetOriginalDirectory()
    {
        string folder = GetOriginalDirectory();
        if (!System.IO.Directory.Exists(folder))
        {
            System.IO.Directory.CreateDirectory(folder);
        }
        try
        {
            FileSystemUtils.ClearDirectory(folder);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            throw;
        }
    }


    /// <summary>
    /// 文件是否已经在本地了
    /// </summary>
    /// <returns></returns>
    public bool HasFile()
    {
        // Checks only that the content file exists, not that LoadBytes can decrypt it.
        return System.IO.File.Exists(GetOriginalFilePath());
    }
    #endregion
}
#endregion

#region SetupBase

/// <summary>
/// Base for setup documents: the constructor places each instance in a fixed category and marks it
/// non-deletable.
/// </summary>
internal abstract class SetupBase : DocumentBase
{
    public SetupBase(string name) : base(name)
    {
        SetCategory(ResourceStrings.LocalizedString3172());
        SetDeletable(false);
    }

    /// <summary>
    /// Deactivates the support, point, intersection and view toolbar modes, and removes every
    /// action of types StlSourceItem and ModelTreeNode from the active PrintSession document. The
    /// removal acts on PrintSession.ActiveDocument, not necessarily on this instance.
    /// </summary>
    public void RegisterSettings()
    {
        ToolbarCommands.SupportView.SetActive(false);
        ToolbarCommands.PointMode.SetActive(false);
        ToolbarCommands.IntersectionMode.SetActive(false);
        ToolbarCommands.ViewMode.SetActive(false);
        PrintSession.ActiveDocument.RemoveActionsOfType(typeof(StlSourceItem));
        PrintSession.ActiveDocument.RemoveActionsOfType(typeof(ModelTreeNode));
    }
}
#endregion

#region SettingDescriptor2
/// <summary>
/// A plain data holder for one setting with current and default integer values, display text,
/// visibility and enabled flags, and two string lists. Nothing initializes the lists, so they are
/// null until assigned.
/// </summary>
internal sealed class SettingDescriptor2
{
    private string _type;
    private int _currentValue;
    private int _defaultValue;
    private string _tooltip;
    private string _showName;
    private bool _visible;
    private bool _enable;
    private List<string> _showList;
    private List<string> _valueList;

    public string Type { get => this._type; set => this._type = value; }

    public int currentvalue { get => this._currentValue; set => this._currentValue = value; }

    public int defaultvalue { get => this._defaultValue; set => this._defaultValue = value; }

    public string tooltip { get => this._tooltip; set => this._tooltip = value; }

    public string showname { get => this._showName; set => this._showName = value; }

    public bool visible { get => this._visible; set => this._visible = value; }

    public bool enable { get => this._enable; set => this._enable = value; }

    public List<string> showlist { get => this._showList; set => this._showList = value; }

    public List<string> valuelist { get => this._valueList; set => this._valueList = value; }
}
#endregion

#region OptionDescriptor
/// <summary>
/// Same shape and members as SettingDescriptor2 with no behavior of its own. Here too both lists
/// start null.
/// </summary>
internal sealed class OptionDescriptor
{
    private string _type;

    private int _currentValue;

    private int _defaultValue;

    private string _tooltip;

    private string _showName;

    private bool _visible;

    private bool _enable;

    private System.Collections.Generic.List<string> _showList;

    private System.Collections.Generic.List<string> _valueList;

    public string Type { get => this._type; set => this._type = value; }

    public int currentvalue { get => this._currentValue; set => this._currentValue = value; }

    public int defaultvalue { get => this._defaultValue; set => this._defaultValue = value; }

    public string tooltip { get => this._tooltip; set => this._tooltip = value; }

    public string showname { get => this._showName; set => this._showName = value; }

    public bool visible { get => this._visible; set => this._visible = value; }

    public bool enable { get => this._enable; set => this._enable = value; }

    public System.Collections.Generic.List<string> showlist { get => this._showList; set => this._showList = value; }

    public System.Collections.Generic.List<string> valuelist { get => this._valueList; set => this._valueList = value; }
}
#endregion
