/// <summary>
/// Holds the figures for one slice, for display: size in pixels and millimetres, layer number,
/// build and black pixel counts, surface area, and unique pixels as text. The attributes on each
/// property place it in one of three categories: SizesInPixels, SizesInMm or SliceProperties. Every
/// property is a plain get/set, and nothing is worked out from the others.
/// </summary>
public sealed class SliceStatistics
{
    private int pixelWidth;

    private int pixelHeight;

    private float widthMm;

    private float heightMm;

    private int layerNumber;

    private int buildPixels;

    private float surfaceMm2;

    private int blackPixels;

    private string uniquePixels;

    /// <summary>
    /// Width and Height each appear twice under the same display name; only the category attribute
    /// tells the pixel pair from the millimetre pair.
    /// </summary>
    [LocalizedDisplayName("Width")]
    [LocalizedCategory("SizesInPixels")]
    public int PixelWidth
    {
        get
        {
            return pixelWidth;
        }
        set
        {
            pixelWidth = value;
        }
    }

    [LocalizedDisplayName("Height")]
    [LocalizedCategory("SizesInPixels")]
    public int PixelHeight
    {
        get
        {
            return pixelHeight;
        }
        set
        {
            pixelHeight = value;
        }
    }

    [LocalizedDisplayName("Width")]
    [LocalizedCategory("SizesInMm")]
    public float WidthMm
    {
        get
        {
            return widthMm;
        }
        set
        {
            widthMm = value;
        }
    }

    [LocalizedDisplayName("Height")]
    [LocalizedCategory("SizesInMm")]
    public float HeightMm
    {
        get
        {
            return heightMm;
        }
        set
        {
            heightMm = value;
        }
    }

    [LocalizedDisplayName("LayerNr")]
    [LocalizedCategory("SliceProperties")]
    public int LayerNumber
    {
        get
        {
            return layerNumber;
        }
        set
        {
            layerNumber = value;
        }
    }

    [LocalizedDisplayName("BuildPixels")]
    [LocalizedCategory("SliceProperties")]
    public int BuildPixels
    {
        get
        {
            return buildPixels;
        }
        set
        {
            buildPixels = value;
        }
    }

    /// <summary>
    /// Set on its own; nothing here derives it from BuildPixels or from the millimetre size.
    /// </summary>
    [LocalizedDisplayName("SurfaceMm2")]
    [LocalizedCategory("SliceProperties")]
    public float SurfaceMm2
    {
        get
        {
            return surfaceMm2;
        }
        set
        {
            surfaceMm2 = value;
        }
    }

    [LocalizedDisplayName("BlackPixels")]
    [LocalizedCategory("SliceProperties")]
    public int BlackPixels
    {
        get
        {
            return blackPixels;
        }
        set
        {
            blackPixels = value;
        }
    }

    /// <summary>
    /// Stored as a string, so its format is decided by whatever code sets it.
    /// </summary>
    [LocalizedDisplayName("UniquePixels")]
    [LocalizedCategory("SliceProperties")]
    public string UniquePixels
    {
        get
        {
            return uniquePixels;
        }
        set
        {
            uniquePixels = value;
        }
    }
}
