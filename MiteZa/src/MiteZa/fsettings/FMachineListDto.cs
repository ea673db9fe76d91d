using System;
using System.Text.Json.Serialization;
using SkiaSharp;

namespace MiteZa.fsettings
{
    /// <summary>
    /// One entry of the online machine library list: which machine type it is, when it was last
    /// changed and why, and its picture.
    /// </summary>
    [Serializable]
    public sealed class FMachineListDto
    {
        public FMachineListDto()
        {
        }

        /// <summary>
        /// A default entry: a new machine of this type, named after it, made without a download.
        /// </summary>
        public FMachineListDto(MachineType type)
        {
            MachineId = Guid.NewGuid();
            Type = type;
            Name = type.ToString();
            IsDefault = true;
            LoadImage();
        }

        public Guid MachineId { get; set; }

        public Guid TypeId { get; set; }

        public string Name { get; set; }

        public MachineType Type { get; set; }

        /// <summary>
        /// A machine of the library's own default set, as opposed to a customer machine.
        /// </summary>
        public bool IsDefault { get; set; }

        public DateTime LastUpdate { get; set; }

        public string LastUpdateComment { get; set; }

        /// <summary>
        /// The picture as sent (PNG bytes).
        /// </summary>
        public byte[] ImageData { get; set; }

        /// <summary>
        /// The picture decoded by LoadImage.
        /// </summary>
        [JsonIgnore]
        public SKBitmap Image { get; set; }

        /// <summary>
        /// Decodes ImageData into Image; without data, or when it does not decode, the standard
        /// picture of the machine type is used.
        /// </summary>
        public void LoadImage()
        {
            SKBitmap bitmap = null;
            if (ImageData != null && ImageData.Length > 0)
            {
                bitmap = SKBitmap.Decode(ImageData);
            }
            if (bitmap == null)
            {
                byte[] png = MachineHelpers.GetMachineImagePng(Type);
                if (png != null && png.Length > 0)
                {
                    bitmap = SKBitmap.Decode(png);
                }
            }
            Image = bitmap;
        }

        /// <summary>
        /// Tool tip text of the entry: the date of the last update and its comment, if any.
        /// </summary>
        public string GetUpdateDetails()
        {
            if (string.IsNullOrEmpty(LastUpdateComment))
            {
                return ResourceStrings.GetString098() + StringPool.GetString(313760777) + LastUpdate.ToString();
            }
            return ResourceStrings.GetString098() + StringPool.GetString(313760777) + LastUpdate.ToString() + Environment.NewLine + Environment.NewLine + LastUpdateComment;
        }
    }
}
