using System;

using MiteZa.fsettings;
using MiteZa.io;

namespace MiteZa.objects
{
    /// <summary>
    /// Parameters of the lattice support: pole diameter, grid spacing in X, Y and Z, tips and feet.
    /// </summary>
    [Serializable]
    [FileType(FTypes.FSupportLatticeSettings)]
    public sealed class FSupportLatticeSettings : FAttachedObjectSettings, IPersistable
    {
        /// <summary>
        /// Written through the FSupportGeometryType overload and read back with GetGeometryType;
        /// the two calls must stay paired.
        /// </summary>
        [FRange(Category = "Structure", Min = 0.0f, Max = 10.0f, Delta = 1.0f, Editable = false, Name = "Type", NameVisible = true)]
        public FSupportGeometryType Type = FSupportGeometryType.Cylinder;

        [FRange(Category = "PartConnection", Min = 0.01f, Max = 5.0f, Delta = 0.1f, Editable = true, Name = "TipDiameter", NameVisible = true)]
        public float DiameterTop = 0.5f;

        [FRange(Category = "PartConnection", Min = 0.01f, Max = 5.0f, Delta = 0.1f, Editable = true, Name = "TipBeamDiameter", NameVisible = true)]
        public float TipBeamDiameter = 0.3f;

        [FRange(Category = "PartConnection", Min = -5.0f, Max = 5.0f, Delta = 0.1f, Editable = false, Name = "TipContactDepth", NameVisible = true)]
        public float TipContactDepth = 0.3f;

        /// <summary>
        /// Diameter is shown but not editable; DiameterBottom below is editable.
        /// </summary>
        [FRange(Category = "Structure", Min = 0.1f, Max = 20.0f, Delta = 0.1f, Editable = false, Name = "Diameter", NameVisible = true)]
        public float Diameter = 0.8f;

        [FRange(Category = "Structure", Min = 0.1f, Max = 20.0f, Delta = 0.1f, Editable = true, Name = "DiameterBottom", NameVisible = true)]
        public float DiameterBottom = 1.0f;

        /// <summary>
        /// All three grid sizes share one range, 0.5 to 50 in steps of 0.5, with a default of 5.
        /// </summary>
        [FRange(Category = "Structure", Min = 0.5f, Max = 50.0f, Delta = 0.5f, Editable = true, Name = "GridSizeX", NameVisible = true)]
        public float GridSizeX = 5.0f;

        [FRange(Category = "Structure", Min = 0.5f, Max = 50.0f, Delta = 0.5f, Editable = true, Name = "GridSizeY", NameVisible = true)]
        public float GridSizeY = 5.0f;

        [FRange(Category = "Structure", Min = 0.5f, Max = 50.0f, Delta = 0.5f, Editable = true, Name = "GridSizeZ", NameVisible = true)]
        public float GridSizeZ = 5.0f;

        [FRange(Category = "Feet", Min = 0.1f, Max = 25.0f, Delta = 1.0f, Editable = false, Name = "FootHeight", NameVisible = true)]
        public float FootHeight = 1.0f;

        [FRange(Category = "Feet", Min = 0.1f, Max = 25.0f, Delta = 0.5f, Editable = true, Name = "DiameterFootTop", NameVisible = true)]
        public float DiameterFootTop = 4.0f;

        /// <summary>
        /// The bottom foot diameter has a floor of 1, the top one 0.1; the defaults give 6 at the
        /// bottom against 4 at the top.
        /// </summary>
        [FRange(Category = "Feet", Min = 1.0f, Max = 25.0f, Delta = 1.0f, Editable = true, Name = "DiameterFootBottom", NameVisible = true)]
        public float DiameterFootBottom = 6.0f;

        public FSupportLatticeSettings() : base()
        {
        }

        /// <summary>
        /// Every field is a value type, so a memberwise copy shares nothing with the source.
        /// </summary>
        public override FAttachedObjectSettings Clone()
        {
            return (FSupportLatticeSettings)MemberwiseClone();
        }

        /// <summary>
        /// Number of values written after the depth marker.
        /// </summary>
        public short PropertyCount => 12;

        /// <summary>
        /// The write order is the file format; ReadSettings reads the same values in the same order.
        /// </summary>
        public new void WriteProperties(DataWriter bw)
        {
            // Base fields are written only while BigChanges is false, matching the check in
            // ReadProperties.
            if (!TypeRegistry.BigChanges)
            {
                base.WriteProperties(bw);
            }
            // 12 values follow: the geometry type and eleven floats. There are no bools in this
            // class.
            TypeRegistry.ApplyDepth(bw, PropertyCount);
            bw.Write(Type);
            bw.Write(DiameterTop);
            bw.Write(TipBeamDiameter);
            bw.Write(TipContactDepth);
            bw.Write(Diameter);
            bw.Write(DiameterBottom);
            bw.Write(GridSizeX);
            bw.Write(GridSizeY);
            bw.Write(GridSizeZ);
            bw.Write(FootHeight);
            bw.Write(DiameterFootTop);
            bw.Write(DiameterFootBottom);
        }

        /// <summary>
        /// Reads in WriteProperties order. This hides rather than overrides, so a call through a
        /// base-typed reference skips this method.
        /// </summary>
        public new void ReadProperties(ISettingsReader br)
        {
            if (!TypeRegistry.BigChanges)
            {
                base.ReadProperties(br);
            }
            // The depth marker has to be consumed before the first field.
            TypeRegistry.LoadDepth(br);
            Type = br.GetGeometryType();
            DiameterTop = br.GetFloat();
            TipBeamDiameter = br.GetFloat();
            TipContactDepth = br.GetFloat();
            Diameter = br.GetFloat();
            DiameterBottom = br.GetFloat();
            GridSizeX = br.GetFloat();
            GridSizeY = br.GetFloat();
            GridSizeZ = br.GetFloat();
            FootHeight = br.GetFloat();
            DiameterFootTop = br.GetFloat();
            DiameterFootBottom = br.GetFloat();
        }
    }
}
