/*
 * Returns a bitmap for a renderer type. The size comes from the settings or the caller and is
 * scaled by the main form's host scale. Results are kept in a static per-type list matched by
 * width, so a type and width already there is not built again. On a miss the type is instantiated
 * as a GlyphRenderer. When UiTheme.auxiliaryFlag1 is set and the renderer has a Label, an icon
 * loaded through the network service is preferred over the renderer's own Bitmap.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class IconCache
{
    public static Dictionary<Type, List<SKBitmap>> BitmapCache = new Dictionary<Type, List<SKBitmap>>();
    public static SKBitmap GetIcon(Type type, int? requestedSize = null)
    {
        if (type == null)
        {
            return null;
        }
        int size = GetIconSize();
        if (requestedSize.HasValue)
        {
            size = requestedSize.Value;
        }
        if (AppBootstrap.GetMainForm() != null)
        {
            double scale = AppBootstrap.GetMainForm().GetHostScale();
            if (scale != 1.0)
            {
                // The cast truncates toward zero: 16 at scale 1.3 gives 20.8, stored as 20, and 24
                // at 1.25 gives 30.
                size = (int)(size * scale);
            }
        }
        List<SKBitmap> list = null;
        if (BitmapCache.ContainsKey(type))
        {
            list = BitmapCache[type];
        }
        else
        {
            list = new List<SKBitmap>();
            BitmapCache.Add(type, list);
        }
        // Lookup uses the scaled width, so the same type at another scale or size gets its own
        // entry in the list.
        SKBitmap cached = list.FirstOrDefault((SKBitmap _) => _.Width == size);
        if (cached != null)
        {
            return cached;
        }
        // A type without a constructor taking one int gets the size through NextSize. A type that is not a
        // GlyphRenderer returns null, and nothing is cached.
        GlyphRenderer.NextSize = size;
        GlyphRenderer renderer = (type.GetConstructor(new[] { typeof(int) }) != null ? Activator.CreateInstance(type, size) : Activator.CreateInstance(type)) as GlyphRenderer;
        if (renderer == null)
        {
            return null;
        }
        SKBitmap icon = null;
        if (UiTheme.auxiliaryFlag1 && !string.IsNullOrEmpty(renderer.Label))
        {
            icon = FetchIcon(renderer.Label, size);
        }
        if (icon != null)
        {
            list.Add(icon);
            return icon;
        }
        list.Add(renderer.Bitmap);
        return renderer.Bitmap;
    }
    /// <summary>
    /// Returns null when there is no network service or the load yields nothing; a bitmap whose
    /// width or height differs from size is resized to size by size.
    /// </summary>
    private static SKBitmap FetchIcon(string label, int size)
    {
        if (AppBootstrap.GetNetworkService() == null)
        {
            return null;
        }
        bool supportIconOpensource = UiTheme.darkTheme;
        SKBitmap bitmap = AppBootstrap.GetNetworkService().LoadBitmapVariant(label, supportIconOpensource);
        if (bitmap == null)
        {
            return null;
        }
        if (bitmap.Width != size || bitmap.Height != size)
        {
            return SkiaHelpers.Resize(bitmap, size, size);
        }
        return bitmap;
    }
    /// <summary>
    /// Settings, when present, replace the default and are clamped to 8..40, so 48 becomes 40 and 4
    /// becomes 8; the default itself is not clamped.
    /// </summary>
    public static int GetIconSize()
    {
        int size = GetDefaultIconSize();
        if (PrintSession.GetAppSettings() != null)
        {
            size = PrintSession.GetAppSettings().IconSize;
            if (size > 40)
            {
                size = 40;
            }
            if (size < 8)
            {
                size = 8;
            }
        }
        return size;
    }
    public static int GetDefaultIconSize()
    {
        if (AppBootstrap.IsCrossPlatform)
        {
            return 24;
        }
        return 16;
    }
}
