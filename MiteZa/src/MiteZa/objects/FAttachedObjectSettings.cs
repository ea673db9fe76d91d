/*
 * Base settings for objects attached to a model. It supplies persistence with no properties of its
 * own, identity strings, an icon and a preview hook, and subclasses override these. GetColorFor
 * lets previews highlight the dimension that matches a given property name.
 */
using System;
using MiteZa.fsettings;
using MiteZa.io;

namespace MiteZa.objects
{
    [Serializable()]
    [FileType(FTypes.FAttachedObjectSettings)]
    public class FAttachedObjectSettings : IPersistable
    {
        /// <summary>
        /// WriteProperties does not write this value, so it is not kept across a save and load.
        /// </summary>
        private bool _showLettersOnProperties;

        public short PropertyCount => 0;

        public void WriteProperties(DataWriter writer)
        {
            // Only the depth marker with a count of 0 is written. ReadProperties consumes the same
            // marker, which keeps the sections of derived classes aligned.
            TypeRegistry.ApplyDepth(writer, PropertyCount);
        }
        
        public void ReadProperties(ISettingsReader reader)
        {
            TypeRegistry.LoadDepth(reader);
        }
        
        public bool ShowLettersOnProperties
        {
            get => _showLettersOnProperties;
            set => _showLettersOnProperties = value;
        }

        public virtual FAttachedObjectSettings Clone()
        {
            // Returns a default instance; the current ShowLettersOnProperties value is not copied.
            return new FAttachedObjectSettings();
        }
        
        public virtual SkiaSharp.SKBitmap GetIcon()
        {
            return IconCache.GetIcon(typeof(MarkerDemo), null);
        }

        public virtual Type GetSettingsType()
        {
            return typeof(MarkerDemo);
        }

        public virtual string GetLabel()
        {
            return "FMeasurement.cs";
        }
        
        public virtual string GetPropertyValuesString()
        {
            return "FMeasurement.cs";
        }

        public virtual string GetHint()
        {
            return "FMeasurement.cs";
        }

        public virtual string GetTooltip()
        {
            return "FMeasurement.cs";
        }
        
        public virtual void DrawPreview(int width, int height, SkiaSharp.SKCanvas g, string property1)
        {
        }
        
        public virtual float GetPreviewScale()
        {
            return 0.5F;
        }
        
        protected SkiaSharp.SKColor GetColorFor(string dimensionProperty, string valueToTest)
        {
            // The comparison ignores case, so "Diameter" matches "diameter"; a null
            // dimensionProperty throws.
            if (dimensionProperty.ToLower().Equals(valueToTest.ToLower()))
            {
                return PrintSession.GetAppSettings().SelectionColor;
            }

            return UiTheme.GetFallbackTextColor();
        }
        
    }
}
