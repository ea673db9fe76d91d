/*
 * Holds the dimensions of a split support lattice, such as the tip, the tip beam, the contact
 * depth, the top joint, the main pole and its widening, and the foot sizes. Each field carries
 * FRange metadata giving its editor category, limits, step and whether it can be edited.
 * WriteProperties and ReadProperties stream these fields in one fixed order. DrawPreview paints a
 * schematic of the lattice onto a Skia canvas, and UseAbsoluteFootDiameters changes its foot
 * proportions and labels. The text methods turn single fields into hint, value and tooltip
 * strings.
 */
using System;

using MiteZa.io;
using MiteZa.fsettings;

using SkiaSharp;

namespace MiteZa.objects
{
    /// <summary>
    /// Object holding all parameters of the support lattice (pole lattice)
    /// </summary>
    [Serializable]
    [FileType(FTypes.FSupportLatticeSplitSettings)]
    public sealed class FSupportLatticeSplitSettings : FAttachedObjectSettings, IPersistable
    {

        /// <summary>Cross section type of the poles</summary>
        [FRange(Category = "Structure", Min = 0.1f, Max = 10.0f, Delta = 0.1f, Editable = false, Name = "CrossSectionType")]
        public FSupportGeometryType Type;

        /// <summary>Toggle proportional or absolute foot sizes</summary>
        [FRange(Category = "Feet", Min = 0f, Max = 50f, Delta = 1.0f, Editable = true, Name = "UseAbsoluteFootSize", NameVisible = true)]
        public bool UseAbsoluteFootDiameters;

        /// <summary>Top diameter of the pole at the tip</summary>
        [FRange(Category = "PartConnection", Min = 0.01f, Max = 5.0f, Delta = 0.1f, Editable = true, Name = "TipDiameter", NameVisible = true)]
        public float DiameterTop = 0.5f;

        /// <summary>Diameter of the support tip beam</summary>
        [FRange(Category = "PartConnection", Min = 0.01f, Max = 5.0f, Delta = 0.1f, Editable = true, Name = "TipBeamDiameter", NameVisible = true)]
        public float TipBeamDiameter = 0.3f;

        /// <summary>Depth where the support tip gets in contact with the model</summary>
        [FRange(Category = "PartConnection", Min = -5f, Max = 5.0f, Delta = 0.1f, Editable = false, Name = "TipContactDepth", NameVisible = true)]
        public float TipContactDepth = 0.3f;

        /// <summary>Thickness multiplier of the top joint</summary>
        [FRange(Category = "PartConnection", Min = 0.5f, Max = 2.5f, Delta = 0.1f, Editable = true, Name = "TopJointThicknessMultiplier", NameVisible = true)]
        public float TopJointThicknessMultiplier = 1.4f;

        /// <summary>Diameter of the main pole</summary>
        [FRange(Category = "Structure", Min = 0.1f, Max = 20f, Delta = 0.1f, Editable = false, Name = "Diameter", NameVisible = true)]
        public float Diameter = 0.8f;

        /// <summary>
        /// The editor shows this field under the name PoleWideningFactor rather than its field
        /// name, and does not let the user edit it.
        /// </summary>
        [FRange(Category = "Structure", Min = 1f, Max = 10f, Delta = 0.1f, Editable = false, Name = "PoleWideningFactor", NameVisible = true)]
        public float DiameterScaleFactor = 2f;

        [FRange(Category = "Feet", Min = 0.1f, Max = 25f, Delta = 1.0f, Editable = false, Name = "FootHeight", NameVisible = true)]
        public float FootHeight = 1.0f;

        [FRange(Category = "Feet", Min = 0.1f, Max = 25f, Delta = 0.5f, Editable = true, Name = "DiameterFootTop", NameVisible = true)]
        public float DiameterFootTop = 4.0f;

        [FRange(Category = "Feet", Min = 1f, Max = 25f, Delta = 1f, Editable = true, Name = "DiameterFootBottom", NameVisible = true)]
        public float DiameterFootBottom = 6.0f;

        /// <summary>
        /// Marked obsolete and hidden from the editor, yet it is still written and read at a fixed
        /// position in the stream. Removing it would shift every value after it in saved data.
        /// </summary>
        [Obsolete]
        [FRange(ControlVisible = false, Min = 0.1f, Max = 25f, Delta = 0.1f, Editable = false, Name = "SupportTopLength", NameVisible = true)]
        public float TopBeamLength = 2f;

        /// <summary>
        /// Obsolete and hidden, but it still occupies the fourth value slot of the serialized
        /// stream.
        /// </summary>
        [Obsolete]
        [FRange(ControlVisible = false, Min = 0.0f, Max = 100000.0f, Delta = 1.0f, Editable = false, Name = "Density", NameVisible = false)]
        public float Density = 3f;

        /// <summary>
        /// Obsolete and hidden, but it is still written eighth in the stream.
        /// </summary>
        [Obsolete]
        [FRange(ControlVisible = false, Min = 0f, Max = 100000.0f, Delta = 1.0f, Editable = false, Name = "MainPoleDistance", NameVisible = true)]
        public float MainPoleDistance = 10f;

        #region Initialization
        public FSupportLatticeSplitSettings() : base()
        {

        }
        #endregion

        #region Copy and deepcopy

        /// <summary>
        /// MemberwiseClone makes a shallow copy. The floats and bool of this class are copied by
        /// value, while any reference-typed fields inherited from the base would be shared between
        /// the original and the clone.
        /// </summary>
        public override FAttachedObjectSettings Clone()
        {
            FSupportLatticeSplitSettings target = (FSupportLatticeSplitSettings)this.MemberwiseClone();

            return target;
        }
        #endregion

        #region Serialization
        /// <summary>
        /// Counts the values WriteProperties emits after the depth record. That is fourteen fields
        /// plus the trailing zero float, so 15 in all. Keep this count in step with the write list.
        /// </summary>
        public short PropertyCount => 15;


        /// <summary>
        /// Writes the base data first unless TypeRegistry.BigChanges is set, then the depth record,
        /// then the fields. The stream carries no field names, so ReadProperties must consume the
        /// same values in the same order and types.
        /// </summary>
        public void WriteProperties(DataWriter bw)
        {
            if (!TypeRegistry.BigChanges)
            {
                base.WriteProperties(bw);
            }

            // fast serialization
            // PropertyCounter
            TypeRegistry.ApplyDepth(bw, PropertyCount);

            bw.Write(DiameterTop);
            bw.Write(TipBeamDiameter);
            bw.Write(TipContactDepth);
            bw.Write(Density);
            bw.Write(Diameter);

            bw.Write(FootHeight);
            bw.Write(DiameterScaleFactor);
            bw.Write(MainPoleDistance);
            // Type sits between the float block and the bool, so the GetGeometryType call in
            // ReadProperties must stay at the same position.
            bw.Write(Type);
            bw.Write(UseAbsoluteFootDiameters);
            bw.Write(DiameterFootTop);
            bw.Write(DiameterFootBottom);
            bw.Write(TopJointThicknessMultiplier);
            // After TopBeamLength a zero float is written as a reserved slot. ReadProperties
            // consumes it only when TypeRegistry.NestingDepth is nonzero.
            bw.Write(TopBeamLength);

            /// <!-- Add more properties here -->
            bw.Write(0f);
        }

        /// <summary>
        /// Mirrors WriteProperties: the same BigChanges check for base data, then LoadDepth, then
        /// the fields in write order. Reading them out of order would assign each value to the
        /// wrong field.
        /// </summary>
        public void ReadProperties(ISettingsReader br)
        {
            if (!TypeRegistry.BigChanges)
            {
                base.ReadProperties(br);
            }

            TypeRegistry.LoadDepth(br);

            DiameterTop = br.GetFloat();
            TipBeamDiameter = br.GetFloat();
            TipContactDepth = br.GetFloat();
            Density = br.GetFloat();
            Diameter = br.GetFloat();
            FootHeight = br.GetFloat();
            DiameterScaleFactor = br.GetFloat();
            MainPoleDistance = br.GetFloat();
            Type = br.GetGeometryType();
            UseAbsoluteFootDiameters = br.GetBool();
            DiameterFootTop = br.GetFloat();
            DiameterFootBottom = br.GetFloat();
            TopJointThicknessMultiplier = br.GetFloat();
            TopBeamLength = br.GetFloat();

            /// <!-- read more properties here -->
            if (TypeRegistry.NestingDepth != 0)
            {
                // Consumes the trailing reserved float and discards its value.
                br.GetFloat();
            }
        }
        #endregion

        #region Support Sector Helper

        /// <summary>
        /// Draws a fixed schematic scaled only by the canvas size. Apart from the color Extension,
        /// the only field that changes the picture is UseAbsoluteFootDiameters.
        /// </summary>
        public override void DrawPreview(int AWidth, int AHeight, SKCanvas ACanvas, string Extension = "")
        {
            float topwidth = 20f;
            float legwidth = 30f;
            float wide = 40.0f;
            float footdefwidth = 60f;
            float footheight = 80f;

            // Proportional feet are drawn 40 wide and 40 high, while absolute feet are drawn 60
            // wide and 80 high.
            if (!UseAbsoluteFootDiameters)
            {
                footdefwidth = 40f;
                footheight = 40f;
            }
            
            // AWidth and AHeight are int, so these divisions truncate. For a 200 by 240 canvas,
            // midwidth is 100, leftpos 40, rightpos 160 and gaptop 96. botpos is 11 * 20 - 40 =
            // 180, and the feet end at 220 - 10 = 210.
            float midwidth = AWidth / 2;
            float leftpos = AWidth / 5;
            float gaptop = 2 * AHeight / 5;
            float rightpos = 4 * AWidth / 5;
            float botpos = 11 * (AHeight / 12) - (int)wide;
            SKPoint midtopref = new SKPoint(AWidth / 4, AHeight / 12);
            SKPoint midref = new SKPoint(AWidth / 2, AHeight / 4);
            SKPoint lefttop = new SKPoint(leftpos, gaptop);
            SKPoint leftbot = new SKPoint(leftpos, botpos);
            SKPoint leftfoot = new SKPoint(leftpos, 11 * (AHeight / 12) - 10);
            SKPoint rightfoot = new SKPoint(rightpos, 11 * (AHeight / 12) - 10);
            SKPoint righttop = new SKPoint(rightpos, gaptop);
            SKPoint rightbot = new SKPoint(rightpos, botpos);
            // Half the beam thickness at a node is 1.2 * 30 / 2 = 18. On a 240 high canvas, midref
            // sits at y 60, which puts midleft at 42 and midright at 78.
            float hscalef = 1.2f * legwidth / 2;


            SKPoint midright = new SKPoint(midwidth, midref.Y + hscalef);
            SKPoint midleft = new SKPoint(midwidth, midref.Y - hscalef);
            SKPoint leftout = new SKPoint(leftpos, lefttop.Y + hscalef);
            SKPoint leftin = new SKPoint(leftpos, lefttop.Y - hscalef);
            SKPoint rightout = new SKPoint(rightpos, righttop.Y + hscalef);
            SKPoint rightin = new SKPoint(rightpos, righttop.Y - hscalef);

            // Two quadrilaterals join the mid node to the right and left leg tops, forming the
            // cross beam between them.
            SkiaHelpers.DrawNodeShape(ACanvas, new SKPoint[] { midright, midleft, rightin, rightout }, false, false, true);
            SkiaHelpers.DrawNodeShape(ACanvas, new SKPoint[] { midleft, midright, leftout, leftin }, false, false, true);

            // Polyline from the tip node to the left edge at twice its height, then to the origin,
            // then along the top edge.
            var lines = new SKPoint[] { midtopref, new SKPoint(0f, midtopref.Y * 2f), new SKPoint(0,0), new SKPoint(midtopref.X * 2,0) };
            SkiaHelpers.DrawNodeShape(ACanvas, lines, false, false, false);

            // Arrows are drawn from top to bottom: tip to mid node, both legs, then both feet
            // using the foot width and height chosen above.
            SkiaHelpers.DrawArrowBetween(ACanvas, midtopref, midref, topwidth, legwidth);
            SkiaHelpers.DrawArrowBetween(ACanvas, lefttop, leftbot, legwidth, wide);
            SkiaHelpers.DrawArrowBetween(ACanvas, righttop, rightbot, legwidth, wide);
            SkiaHelpers.DrawArrowBetween(ACanvas, leftbot, leftfoot, footdefwidth, footheight);
            SkiaHelpers.DrawArrowBetween(ACanvas, rightbot, rightfoot, footdefwidth, footheight);

            // Dots mark the four joint nodes, each sized to the width of the member that meets it.
            SkiaHelpers.DrawNodeDot(ACanvas, midtopref, topwidth);
            SkiaHelpers.DrawNodeDot(ACanvas, midref, legwidth);
            SkiaHelpers.DrawNodeDot(ACanvas, lefttop, legwidth);
            SkiaHelpers.DrawNodeDot(ACanvas, righttop, legwidth);

            // Labels
            SkiaHelpers.DrawColoredEdge(GetColorFor("Supp_height", Extension), ACanvas, new SKPoint(midtopref.X - (int)topwidth / 2, (midtopref.Y)), new SKPoint(midtopref.X + (int)topwidth / 2, (midtopref.Y)), null);
            // Each label edge gets its color from GetColorFor using a key plus the Extension
            // passed in, and is offset from the node it annotates.
            SkiaHelpers.DrawColoredEdge(GetColorFor("Supp_height_line", Extension), ACanvas, new SKPoint(midtopref.X - (int)topwidth / 2 + 10, midtopref.Y + 20), new SKPoint(midtopref.X + (int)topwidth / 2 + 10, midtopref.Y + 10), null);
            SkiaHelpers.DrawColoredEdge(GetColorFor("Supp_width", Extension), ACanvas, new SKPoint(midtopref.X + 10, midtopref.Y - 20), new SKPoint(midtopref.X + 25, midtopref.Y), null);

            SkiaHelpers.DrawColoredEdge(GetColorFor("Supp_Eleg", Extension), ACanvas, new SKPoint(lefttop.X - (int)legwidth / 2, (lefttop.Y)), new SKPoint(lefttop.X + (int)legwidth / 2, (lefttop.Y)), null);

            SkiaHelpers.DrawColoredEdge(GetColorFor("Supp_height_top", Extension), ACanvas, new SKPoint(leftbot.X - (int)wide / 2, leftbot.Y - 50.0f), new SKPoint(leftbot.X + (int)wide / 2, leftbot.Y - 50.0f), null);
            // Vertical edge along the left foot, from the leg bottom down to the foot point.
            SkiaHelpers.DrawColoredEdge(GetColorFor("Supp_height_bottom", Extension), ACanvas, new SKPoint(leftpos, leftbot.Y), new SKPoint(leftpos, leftfoot.Y), null);

            // Foot width labels appear only for absolute foot sizes. The bottom one spans
            // footheight, which is 80 in that case.
            if (UseAbsoluteFootDiameters)
            {
                SkiaHelpers.DrawColoredEdge(GetColorFor("Supp_width_top", Extension), ACanvas, new SKPoint(leftbot.X - (int)footdefwidth / 2, leftbot.Y - 25), new SKPoint(leftbot.X + (int)footdefwidth / 2, leftbot.Y - 25), null);
                SkiaHelpers.DrawColoredEdge(GetColorFor("Supp_width_bottom", Extension), ACanvas, new SKPoint(leftfoot.X - (int)footheight / 2, leftfoot.Y + 15), new SKPoint(leftfoot.X + (int)footheight / 2, leftfoot.Y + 15), null);
            }
        }

        /// <summary>
        /// Returns the cached icon keyed by the RectanglesScene type, the same type GetSettingsType
        /// reports.
        /// </summary>
        public override SKBitmap GetIcon()
        {

            SKBitmap bmp = IconCache.GetIcon(typeof(RectanglesScene), null);
            return bmp;
        }

        public override Type GetSettingsType() => typeof(RectanglesScene);
        #endregion

        #region Text Generator
        /// <summary>
        /// The preview scale follows the tip diameter, DiameterTop.
        /// </summary>
        public override float GetPreviewScale()
        {
            FSupportLatticeSplitSettings set = this;
            return set.DiameterTop;
        }

        public override string GetLabel()
        {
            return ResourceStrings.LocalizedString2962();
        }

        public override string GetHint()
        {
            FSupportLatticeSplitSettings set = this;
            // Formats Diameter with a pooled format string and appends a pooled suffix.
            return set.Diameter.ToString(StringPool.GetString(313765072)) + StringPool.GetString(313765065);
        }

        public override string GetPropertyValuesString()
        {
            FSupportLatticeSplitSettings set = this;
            // Uses the same format and suffix as GetHint, applied to DiameterFootTop.
            return set.DiameterFootTop.ToString(StringPool.GetString(313765072)) + StringPool.GetString(313765065);
        }

        public override string GetTooltip()
        {
            FSupportLatticeSplitSettings set = this;
            // Formats FootHeight, then appends a pooled separator and a localized string.
            return set.FootHeight.ToString(StringPool.GetString(313765072)) + StringPool.GetString(313618926) + ResourceStrings.LocalizedString099();
        }

        #endregion
    }
}
