/*
 * Loads bitmaps and raw bytes from paths under a base path given at construction.
 * LoadBitmapVariant builds a name under one of two fixed folders, trying the alternate folder
 * first when asked and falling back to the default one. LoadBitmap decodes only the re-extensioned
 * file and returns null when that file is missing.
 */
using System.IO;
using SkiaSharp;

internal sealed class ImageLoader : AssetLoaderBase
{
    private string basePath;

    public ImageLoader(string basePath)
    {
        this.basePath = basePath;
    }

    public SKBitmap LoadBitmapVariant(string name, bool preferAlternate)
    {
        string path = StringPool.GetString(313634949) + FileSystemUtils.GetDirectorySeparator() + name + StringPool.GetString(313759914);
        if (preferAlternate)
        {
            string alternatePath = StringPool.GetString(313635193) + FileSystemUtils.GetDirectorySeparator() + name + StringPool.GetString(313759914);
            SKBitmap bitmap = this.LoadBitmap(alternatePath);
            // A null bitmap means the alternate file is absent, so control falls through to the
            // default path.
            if (bitmap != null)
            {
                return bitmap;
            }
        }

        return this.LoadBitmap(path);
    }

    public SKBitmap LoadBitmap(string relativePath)
    {
        // basePath is joined with no separator, so one of the two parts must supply it.
        string fullPath = this.basePath + relativePath;
        if (!fullPath.EndsWith(StringPool.GetString(313759914)))
        {
            fullPath += StringPool.GetString(313759914);
        }

        // Only the file with the swapped extension is read, and its bytes go through DecryptBytes
        // with the current white label before decoding.
        string encryptedPath = fullPath.Replace(StringPool.GetString(313759914), StringPool.GetString(313763184));
        if (File.Exists(encryptedPath))
        {
            return SKBitmap.Decode(CryptoHelper.DecryptBytes(File.ReadAllBytes(encryptedPath), UiTheme.GetWhiteLabel()));
        }

        return null;
    }

    public byte[] ReadFileBytes(string relativePath)
    {
        string fullPath = this.basePath + relativePath;
        // Unlike LoadBitmap, the bytes are returned as stored, with no decryption or extension
        // change.
        if (File.Exists(fullPath))
        {
            return File.ReadAllBytes(fullPath);
        }

        return null;
    }
}
