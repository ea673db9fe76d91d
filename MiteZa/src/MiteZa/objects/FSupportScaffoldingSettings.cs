/*
 * Settings object with no fields of its own. It persists only the base data and a zero-property
 * depth record, clones shallowly, and draws an empty preview.
 */
using System;

using MiteZa.io;
using SkiaSharp;

namespace MiteZa.objects
{
    [Serializable]
    [FileType(FTypes.FSupportScaffoldingSettings)]
    public sealed class FSupportScaffoldingSettings : FAttachedObjectSettings, IPersistable
    {
        public short PropertyCount => 0;

        /// <summary>
        /// A PropertyCount of zero means no fields follow the depth record. ReadProperties must
        /// apply the same BigChanges check, or the base data would be misread.
        /// </summary>
        public void WriteProperties(DataWriter writer)
        {
            if (!TypeRegistry.BigChanges)
            {
                base.WriteProperties(writer);
            }

            TypeRegistry.ApplyDepth(writer, PropertyCount);
        }

        public void ReadProperties(ISettingsReader reader)
        {
            if (!TypeRegistry.BigChanges)
            {
                base.ReadProperties(reader);
            }

            TypeRegistry.LoadDepth(reader);
        }



        public override FAttachedObjectSettings Clone()
        {
            FSupportScaffoldingSettings item = (FSupportScaffoldingSettings)MemberwiseClone();

            return item;
        }

        public override void DrawPreview(int AWidth, int AHeight, SKCanvas ACanvas, string Extension = "")
        {
        }
    }
}
