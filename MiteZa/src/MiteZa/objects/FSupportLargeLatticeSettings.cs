using System;

using MiteZa.fsettings;
using MiteZa.io;

namespace MiteZa.objects
{
    /// <summary>
    /// Parameters of the large lattice support: column thickness, lattice spacing, extra vertical stiffness and the highest unsupported column.
    /// </summary>
    [Serializable]
    [FileType(FTypes.FSupportLargeLatticeSettings)]
    public sealed class FSupportLargeLatticeSettings : FAttachedObjectSettings, IPersistable
    {
        /// <summary>
        /// Saved as an int, so renumbering FLargeLatticeStructureType members changes what existing
        /// files load as.
        /// </summary>
        [FRange(Category = "Structure", Min = 0.0f, Max = 10.0f, Delta = 1.0f, Editable = false, Name = "StructureType", NameVisible = true)]
        public FLargeLatticeStructureType StructureType = FLargeLatticeStructureType.Default;

        [FRange(Category = "PartConnection", Min = 0.01f, Max = 5.0f, Delta = 0.1f, Editable = true, Name = "TipDiameter", NameVisible = true)]
        public float DiameterTop = 0.5f;

        [FRange(Category = "PartConnection", Min = 0.01f, Max = 5.0f, Delta = 0.1f, Editable = true, Name = "TipBeamDiameter", NameVisible = true)]
        public float TipBeamDiameter = 0.3f;

        [FRange(Category = "PartConnection", Min = -5.0f, Max = 5.0f, Delta = 0.1f, Editable = false, Name = "TipContactDepth", NameVisible = true)]
        public float TipContactDepth = 0.3f;

        /// <summary>
        /// The editor label is SupportTopLength; renaming the field does not change what the user
        /// sees.
        /// </summary>
        [FRange(Category = "Structure", Min = 0.1f, Max = 25.0f, Delta = 0.1f, Editable = false, Name = "SupportTopLength", NameVisible = true)]
        public float TopBeamLength = 2.0f;

        [FRange(Category = "Structure", Min = 0.1f, Max = 10.0f, Delta = 0.1f, Editable = true, Name = "ColumnThickness", NameVisible = true)]
        public float ColumnThickness = 1.0f;

        /// <summary>
        /// Spacing cannot go below 1, unlike the 0.5 floor of the plain lattice grid sizes.
        /// </summary>
        [FRange(Category = "Structure", Min = 1.0f, Max = 50.0f, Delta = 0.5f, Editable = true, Name = "LatticeSpacing", NameVisible = true)]
        public float LatticeSpacing = 5.0f;

        [FRange(Category = "Structure", Min = 0.0f, Max = 50.0f, Delta = 0.5f, Editable = true, Name = "ExtraVerticalStiffness", NameVisible = true)]
        public float ExtraVerticalStiffness = 0.0f;

        [FRange(Category = "Structure", Min = 1.0f, Max = 100.0f, Delta = 1.0f, Editable = true, Name = "MaxVerticalUnsupportedHeight", NameVisible = true)]
        public float MaxVerticalUnsupportedHeight = 10.0f;

        [FRange(Category = "Feet", Min = 0.1f, Max = 25.0f, Delta = 1.0f, Editable = false, Name = "FootHeight", NameVisible = true)]
        public float FootHeight = 1.0f;

        [FRange(Category = "Feet", Min = 0.1f, Max = 25.0f, Delta = 0.5f, Editable = true, Name = "DiameterFootTop", NameVisible = true)]
        public float DiameterFootTop = 4.0f;

        /// <summary>
        /// The bottom foot diameter has a floor of 1 while the top one goes down to 0.1. The
        /// defaults make the foot wider at the bottom, 6 against 4.
        /// </summary>
        [FRange(Category = "Feet", Min = 1.0f, Max = 25.0f, Delta = 1.0f, Editable = true, Name = "DiameterFootBottom", NameVisible = true)]
        public float DiameterFootBottom = 6.0f;

        [FRange(Category = "Structure", Min = 0.0f, Max = 1.0f, Delta = 1.0f, Editable = true, Name = "MinimizeInternalSupports", NameVisible = true)]
        public bool MinimizeInternalSupports = false;

        [FRange(Category = "Structure", Min = 0.0f, Max = 1.0f, Delta = 1.0f, Editable = true, Name = "PreventGenerationOutsidePlatform", NameVisible = true)]
        public bool PreventGenerationOutsidePlatform = false;

        public FSupportLargeLatticeSettings() : base()
        {
        }

        /// <summary>
        /// Every field is a value type, so a memberwise copy shares nothing with the source.
        /// </summary>
        public override FAttachedObjectSettings Clone()
        {
            return (FSupportLargeLatticeSettings)MemberwiseClone();
        }

        /// <summary>
        /// Number of values written after the depth marker.
        /// </summary>
        public short PropertyCount => 14;

        /// <summary>
        /// The write order is the file format; ReadSettings reads the same values in the same order.
        /// </summary>
        public new void WriteProperties(DataWriter bw)
        {
            // Same BigChanges rule as in ReadProperties: both skip the base fields or both include
            // them.
            if (!TypeRegistry.BigChanges)
            {
                base.WriteProperties(bw);
            }
            // 14 values follow: one int, eleven floats and two bools, in exactly this order.
            TypeRegistry.ApplyDepth(bw, PropertyCount);
            bw.Write((int)StructureType);
            bw.Write(DiameterTop);
            bw.Write(TipBeamDiameter);
            bw.Write(TipContactDepth);
            bw.Write(TopBeamLength);
            bw.Write(ColumnThickness);
            bw.Write(LatticeSpacing);
            bw.Write(ExtraVerticalStiffness);
            bw.Write(MaxVerticalUnsupportedHeight);
            bw.Write(FootHeight);
            bw.Write(DiameterFootTop);
            bw.Write(DiameterFootBottom);
            bw.Write(MinimizeInternalSupports);
            bw.Write(PreventGenerationOutsidePlatform);
        }

        /// <summary>
        /// Must follow WriteProperties order. Swapping two of the floats would still load without
        /// error, just into the wrong fields.
        /// </summary>
        public new void ReadProperties(ISettingsReader br)
        {
            if (!TypeRegistry.BigChanges)
            {
                base.ReadProperties(br);
            }
            TypeRegistry.LoadDepth(br);
            // The cast accepts any int, so a stored value with no matching member loads without an
            // exception.
            StructureType = (FLargeLatticeStructureType)br.GetInt();
            DiameterTop = br.GetFloat();
            TipBeamDiameter = br.GetFloat();
            TipContactDepth = br.GetFloat();
            TopBeamLength = br.GetFloat();
            ColumnThickness = br.GetFloat();
            LatticeSpacing = br.GetFloat();
            ExtraVerticalStiffness = br.GetFloat();
            MaxVerticalUnsupportedHeight = br.GetFloat();
            FootHeight = br.GetFloat();
            DiameterFootTop = br.GetFloat();
            DiameterFootBottom = br.GetFloat();
            MinimizeInternalSupports = br.GetBool();
            PreventGenerationOutsidePlatform = br.GetBool();
        }
    }
}
