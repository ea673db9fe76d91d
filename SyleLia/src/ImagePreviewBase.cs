using System;
#pragma warning disable 1591
namespace SyleLia
{
    /// <summary>
    /// Size of a preview image whose pixels a subclass keeps in its own form.
    /// </summary>
    public abstract class ImagePreviewBase : IDisposable
    {
        public UInt32 ImageWidth;
        public UInt32 ImageHeight;

        /// <summary>
        /// Drops the pixel data a subclass holds.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }

}
#pragma warning restore 1591
