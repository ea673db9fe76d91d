/*
 * Adds two public lists of unsigned 32-bit values to the image preview base class.
 */
using System;
using System.Collections.Generic;
#pragma warning disable 1591
namespace SyleLia
{
    public class FLorririaPrevImageData : ImagePreviewBase
    {
        /// <summary>
        /// Neither list is created here, so both stay null until assigned.
        /// </summary>
        public List<UInt32> ImageDataLength;
        public List<UInt32> ImageDataColor;
    }
 
}
#pragma warning restore 1591
