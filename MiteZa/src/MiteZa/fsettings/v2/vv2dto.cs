/*
 * Stores product media items as JSON files, one per item, in a shared storage folder. It reads
 * them back to pick a splash image and welcome content, and a separate plain type holds material
 * data. ProductMediaDto.Save writes an item to a path built from its MediaId, LoadAll parses every
 * file in the folder, and GetSplashScreen and FindWelcomeMedia filter that list by media type.
 * Images travel as base64 text and become SkiaSharp bitmaps only when DecodeImage is called.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace MiteZa.fsettings.v2
{
    /// <summary>
    /// Plain holder of a material's id, name, base64 image and producer text, with no behavior of
    /// its own.
    /// </summary>
    public class MaterialDto
    {
        private Guid MaterialIdField;

        private string NameField;

        private string ImageBase64Field;

        private string ProducerField;

        public Guid MaterialId
        {
            get
            {
                return MaterialIdField;
            }

            set
            {
                MaterialIdField = value;
            }
        }

        public string Name
        {
            get
            {
                return NameField;
            }

            set
            {
                NameField = value;
            }
        }

        public string ImageBase64
        {
            get
            {
                return ImageBase64Field;
            }

            set
            {
                ImageBase64Field = value;
            }
        }

        public string Producer
        {
            get
            {
                return ProducerField;
            }

            set
            {
                ProducerField = value;
            }
        }
    }
    /// <summary>
    /// Media item persisted with System.Text.Json through its public read-write properties; Type
    /// decides whether it serves as a splash screen or as welcome content.
    /// </summary>
    [Serializable]
    public sealed class ProductMediaDto
    {
        private Guid MediaIdField;

        private string TitleField;

        private DateTime UpdatedUtcField;

        private string UrlField;

        private string TextField;

        private ProductMediaType TypeField;

        private string ImageBase64Field;

        /// <summary>
        /// Delay in milliseconds that GetSplashScreen returns alongside the decoded bitmap.
        /// </summary>
        private int SplashScreenDelayMsField;

        public Guid MediaId
        {
            get
            {
                return MediaIdField;
            }

            set
            {
                MediaIdField = value;
            }
        }

        public string Title
        {
            get
            {
                return TitleField;
            }

            set
            {
                TitleField = value;
            }
        }

        public DateTime UpdatedUtc
        {
            get
            {
                return UpdatedUtcField;
            }

            set
            {
                UpdatedUtcField = value;
            }
        }

        public string Url
        {
            get
            {
                return UrlField;
            }

            set
            {
                UrlField = value;
            }
        }

        public string Text
        {
            get
            {
                return TextField;
            }

            set
            {
                TextField = value;
            }
        }

        public ProductMediaType Type
        {
            get
            {
                return TypeField;
            }

            set
            {
                TypeField = value;
            }
        }

        public string ImageBase64
        {
            get
            {
                return ImageBase64Field;
            }

            set
            {
                ImageBase64Field = value;
            }
        }

        public int SplashScreenDelayMs
        {
            get
            {
                return SplashScreenDelayMsField;
            }

            set
            {
                SplashScreenDelayMsField = value;
            }
        }

        /// <summary>
        /// FileMode.Create makes a new file or truncates an existing one, so saving again with the
        /// same MediaId replaces the earlier file; serialization exceptions are caught here and do
        /// not reach the caller.
        /// </summary>
        public void Save()
        {
            using (Stream stream = File.Open(GetFilePath(), FileMode.Create))
            {
                try
                {
                    JsonSerializer.Serialize(stream, this);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Deserializes every file in the storage folder, whatever its extension, into a new list.
        /// A file that cannot be opened or parsed is skipped, so the list may hold fewer items than
        /// there are files. Directory.GetFiles sits outside the per-file try, so a missing folder
        /// throws to the caller.
        /// </summary>
        public static List<ProductMediaDto> LoadAll()
        {
            List<ProductMediaDto> list27 = new List<ProductMediaDto>();
            string[] files = Directory.GetFiles(GetStorageDirectory());
            foreach (string path in files)
            {
                try
                {
                    Stream stream = File.Open(path, FileMode.Open);
                    try
                    {
                        stream.Position = 0L;
                        ProductMediaDto item = JsonSerializer.Deserialize<ProductMediaDto>(stream);
                        stream.Close();
                        list27.Add(item);
                    }
                    finally
                    {
                        if (stream != null)
                        {
                            ((IDisposable)stream).Dispose();
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            return list27;
        }

        /// <summary>
        /// Convert.FromBase64String throws on null or malformed text, and SKBitmap.Decode returns
        /// null for bytes it cannot decode, so callers must handle both outcomes.
        /// </summary>
        public SKBitmap DecodeImage()
        {
            return SKBitmap.Decode(Convert.FromBase64String(ImageBase64));
        }

        /// <summary>
        /// Returns null when FDatabase has no default bitmap. Otherwise it falls back to that
        /// bitmap with delay 0 when there is no splash entry, the chosen entry has no image,
        /// decoding yields null, or anything throws. Only the chosen entry is decoded.
        /// </summary>
        public static Tuple<SKBitmap, int> GetSplashScreen()
        {
            if (FDatabase.ProductMediaData == null)
            {
                return null;
            }
            SKBitmap defaultBitmap = FDatabase.ProductMediaData;
            try
            {
                List<ProductMediaDto> list = LoadAll();
                List<ProductMediaDto> list7 = list.Where(m => m.Type == ProductMediaType.SplashScreen_700x473_px).ToList();
                if (list7.Count == 0)
                {
                    return new Tuple<SKBitmap, int>(defaultBitmap, 0);
                }
                int num = 0;
                if (list7.Count > 1)
                {
                    // With several candidates one is picked at random; the clamp keeps the index
                    // within 0..Count-1, so with 3 entries it is always 0, 1 or 2.
                    num = FMath.Clamp(FRandom.Next(0, list7.Count), 0, list7.Count - 1);
                }
                ProductMediaDto takeme = list7[num];
                if (string.IsNullOrEmpty(takeme.ImageBase64))
                {
                    return new Tuple<SKBitmap, int>(defaultBitmap, 0);
                }
                SKBitmap decoded = takeme.DecodeImage();
                if (decoded == null)
                {
                    return new Tuple<SKBitmap, int>(defaultBitmap, 0);
                }
                // Only a successfully decoded entry contributes its own SplashScreenDelayMs.
                defaultBitmap = decoded;
                return new Tuple<SKBitmap, int>(defaultBitmap, takeme.SplashScreenDelayMs);
            }
            catch (Exception)
            {
                return new Tuple<SKBitmap, int>(defaultBitmap, 0);
            }
        }

        /// <summary>
        /// Returns the first stored item of either welcome type, in the order the files were
        /// listed, or null when none match or loading throws.
        /// </summary>
        public static ProductMediaDto FindWelcomeMedia()
        {
            ProductMediaDto productMediaDto = null;
            try
            {
                List<ProductMediaDto> list = LoadAll();
                List<ProductMediaDto> list2 = list.Where(m => m.Type == ProductMediaType.WelcomeBoxImage_300x400_px || m.Type == ProductMediaType.WelcomeBoxText).ToList();
                if (list2.Count > 0)
                {
                    return list2.First();
                }
            }
            catch (Exception)
            {
            }
            return productMediaDto;
        }

        /// <summary>
        /// Creating the folder here means Save can open the file without checking first. The name
        /// is the MediaId in its default hyphenated GUID form plus ".fpromedia".
        /// </summary>
        public string GetFilePath()
        {
            if (!Directory.Exists(GetStorageDirectory()))
            {
                Directory.CreateDirectory(GetStorageDirectory());
            }
            string directory = GetStorageDirectory();
            Guid mediaId = MediaId;
            return Path.Combine(directory, mediaId.ToString() + ".fpromedia");
        }

        /// <summary>
        /// Joins with a literal backslash rather than Path.Combine, giving "&lt;data
        /// dir&gt;\ProductMedia".
        /// </summary>
        public static string GetStorageDirectory()
        {
            return FPaths.GetDataDirectory() + "\\ProductMedia";
        }

        /// <summary>
        /// The folder is created first so FFileUtils.ClearDirectory always receives an existing
        /// path. Any exception it raises is printed to the console and rethrown unchanged.
        /// </summary>
        public static void PrepareStorage()
        {
            if (!Directory.Exists(GetStorageDirectory()))
            {
                Directory.CreateDirectory(GetStorageDirectory());
            }
            try
            {
                string path = GetStorageDirectory();
                FFileUtils.ClearDirectory(path);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }
    }
}
