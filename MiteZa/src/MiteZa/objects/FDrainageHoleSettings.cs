/*
 * Settings for a drainage hole: outside and inside diameters plus a plug flag. They are persisted
 * after the base class section and drawn as a small diagram in DrawPreview. Its persistence
 * methods and property count hide the base members with new, so which version runs depends on the
 * static type of the reference used for the call.
 */
using System;
using MiteZa.fsettings;
using MiteZa.io;

namespace MiteZa.objects
{
    [Serializable()]
    [FileType(FTypes.FDrainageHoleSettings)]
    public sealed class FDrainageHoleSettings : FAttachedObjectSettings, IPersistable
    {
        [FRange(Min=0.1f,Max=10.0f,Delta=0.1f,Editable=true,Name="AddPlug")]
        public bool AddPlug;
        
        [FRange(Min=0.1f,Max=500.0f,Delta=0.1f,Editable=true,Name="DiameterOutside")]
        public float DiameterOutside = 4.0f;
        
        [FRange(Min=0.1f,Max=500.0f,Delta=0.1f,Editable=true,Name="DiameterInside")]
        public float DiameterInside = 4.0f;
        
        public new short PropertyCount => 3;

        public new void WriteProperties(DataWriter writer)
        {
            // The base section is skipped while validating. ReadProperties uses the same
            // condition, so writer and reader must be in the same mode for the fields to line up.
            if (!TypeRegistry.IsValidating)
            {
                base.WriteProperties(writer);
            }
            
            TypeRegistry.ApplyDepth(writer, PropertyCount);

            // The order outside, inside, plug must match the reads in ReadProperties.
            writer.Write(this.DiameterOutside);
            writer.Write(this.DiameterInside);
            writer.Write(this.AddPlug);
        }
        
        public new void ReadProperties(ISettingsReader reader)
        {
            if (!TypeRegistry.IsValidating)
            {
                base.ReadProperties(reader);
            }
            
            TypeRegistry.LoadDepth(reader);
            
            this.DiameterOutside = reader.GetFloat();
            this.DiameterInside = reader.GetFloat();

            this.AddPlug = reader.GetBool();
        }

        public override FAttachedObjectSettings Clone()
        {
            // All fields here and in the base are value types, so this shallow copy is fully
            // independent of the original.
            FDrainageHoleSettings measurementPropertiesThickness = (FDrainageHoleSettings)this.MemberwiseClone();//make copy of this

            return measurementPropertiesThickness;
        }
        
        public override string GetLabel()
        {
            return ResourceStrings.ResourceString163();
        }

        public override SkiaSharp.SKBitmap GetIcon()
        {
            return IconCache.GetIcon(typeof(DrainageHole), null);
        }
        
        public override Type GetSettingsType()
        {
            return typeof(DrainageHole);
        }

        public override string GetPropertyValuesString()
        {
            return RandomUtil.FormatFloat(this.DiameterOutside);
        }

        public override string GetHint()
        {
            return "FMeasurement.cs";
        }

        public override string GetTooltip()
        {
            return "FMeasurement.cs";
        }
        
        public override void DrawPreview(int width, int height, SkiaSharp.SKCanvas g, string property1 = "")
        {
            float diameter = 70;
            float separationY = 70;

            // Integer division runs before the conversion to float, so an odd width of 201 centres
            // at 100.
            SkiaSharp.SKPoint center = new SkiaSharp.SKPoint(width / 2, height / 4);
            SkiaSharp.SKPoint oCenter = new SkiaSharp.SKPoint(width / 2, 3 * height / 4);

            // A horizontal band from 5/12 to 7/12 of the height. At height 120 it spans y 50 to
            // 70, between the two centres at 30 and 90.
            var SKPointos = new SkiaSharp.SKPoint[]
            {
                new SkiaSharp.SKPoint(0, 5 * height / 12),
                new SkiaSharp.SKPoint(width, 5 * height / 12),
                new SkiaSharp.SKPoint(width, 7 * height / 12),
                new SkiaSharp.SKPoint(0, 7*height/12),
            };
            
            SkiaHelpers.DrawNodeShape(g, SKPointos, false, false, false);
            SkiaHelpers.DrawArrowBetween(g, center, oCenter, diameter, separationY);

            SkiaHelpers.DrawEdge(g, new SkiaSharp.SKPoint(center.X-(int)(diameter/2), center.Y-20),
                new SkiaSharp.SKPoint(center.X+(int)(diameter/2), center.Y-20), null);

            // A line of the same width below the lower centre, with its width taken from
            // separationY; at height 120 it lies at y 110.
            SkiaHelpers.DrawEdge(g, new SkiaSharp.SKPoint(oCenter.X - (int)(separationY / 2), oCenter.Y + 20),
                new SkiaSharp.SKPoint(oCenter.X + (int)(separationY / 2), oCenter.Y + 20), null);
        }
    }
}
