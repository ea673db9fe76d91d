using System;

using MiteZa.fsettings;
using MiteZa.io;

namespace MiteZa.objects
{
    /// <summary>
    /// Parameters of the tree support: branch distances and diameters from the object down to the trunk and foot.
    /// </summary>
    [Serializable]
    [FileType(FTypes.FSupportTreeSettings)]
    public sealed class FSupportTreeSettings : FAttachedObjectSettings, IPersistable
    {
        [FRange(Category = "Structure", Min = 0.0f, Max = 10.0f, Delta = 1.0f, Editable = false, Name = "Type", NameVisible = true)]
        public FSupportGeometryType Type = FSupportGeometryType.Cylinder;

        /// <summary>
        /// Labelled DiameterObject, where the other support settings use TipDiameter for the same
        /// slot in the file.
        /// </summary>
        [FRange(Category = "PartConnection", Min = 0.01f, Max = 5.0f, Delta = 0.1f, Editable = true, Name = "DiameterObject", NameVisible = true)]
        public float DiameterObject = 0.5f;

        [FRange(Category = "PartConnection", Min = 0.01f, Max = 5.0f, Delta = 0.1f, Editable = true, Name = "TipBeamDiameter", NameVisible = true)]
        public float TipBeamDiameter = 0.3f;

        [FRange(Category = "PartConnection", Min = -5.0f, Max = 5.0f, Delta = 0.1f, Editable = false, Name = "TipContactDepth", NameVisible = true)]
        public float TipContactDepth = 0.3f;

        /// <summary>
        /// DistanceObject ranges from 0.1 to 50; DistanceJunction below goes up to 100. Both step
        /// by 0.5.
        /// </summary>
        [FRange(Category = "Structure", Min = 0.1f, Max = 50.0f, Delta = 0.5f, Editable = true, Name = "DistanceObject", NameVisible = true)]
        public float DistanceObject = 2.0f;

        [FRange(Category = "Structure", Min = 0.1f, Max = 20.0f, Delta = 0.1f, Editable = true, Name = "DiameterJunction", NameVisible = true)]
        public float DiameterJunction = 1.0f;

        [FRange(Category = "Structure", Min = 0.1f, Max = 100.0f, Delta = 0.5f, Editable = true, Name = "DistanceJunction", NameVisible = true)]
        public float DistanceJunction = 5.0f;

        /// <summary>
        /// The defaults widen going down, 1.0 at the first junction, 1.2 at the second and 1.5 at
        /// the bottom. The ranges do not enforce this order.
        /// </summary>
        [FRange(Category = "Structure", Min = 0.1f, Max = 20.0f, Delta = 0.1f, Editable = true, Name = "DiameterJunction2", NameVisible = true)]
        public float DiameterJunction2 = 1.2f;

        [FRange(Category = "Structure", Min = 0.1f, Max = 20.0f, Delta = 0.1f, Editable = true, Name = "DiameterBottom", NameVisible = true)]
        public float DiameterBottom = 1.5f;

        [FRange(Category = "Feet", Min = 0.1f, Max = 25.0f, Delta = 1.0f, Editable = false, Name = "FootHeight", NameVisible = true)]
        public float FootHeight = 1.0f;

        [FRange(Category = "Feet", Min = 0.1f, Max = 25.0f, Delta = 0.5f, Editable = true, Name = "DiameterFootTop", NameVisible = true)]
        public float DiameterFootTop = 4.0f;

        [FRange(Category = "Feet", Min = 1.0f, Max = 25.0f, Delta = 1.0f, Editable = true, Name = "DiameterFootBottom", NameVisible = true)]
        public float DiameterFootBottom = 6.0f;

        [FRange(Category = "Structure", Min = 0.0f, Max = 1.0f, Delta = 1.0f, Editable = true, Name = "Brace", NameVisible = true)]
        public bool Brace = false;

        public FSupportTreeSettings() : base()
        {
        }

        /// <summary>
        /// Every field is a value type, so a memberwise copy shares nothing with the source.
        /// </summary>
        public override FAttachedObjectSettings Clone()
        {
            return (FSupportTreeSettings)MemberwiseClone();
        }

        /// <summary>
        /// Number of values written after the depth marker.
        /// </summary>
        public short PropertyCount => 13;

        /// <summary>
        /// The write order is the file format; ReadSettings reads the same values in the same order.
        /// </summary>
        public new void WriteProperties(DataWriter bw)
        {
            // Base fields are included only while BigChanges is false, matching ReadProperties.
            if (!TypeRegistry.BigChanges)
            {
                base.WriteProperties(bw);
            }
            // 13 values follow: the type, eleven floats and one bool.
            TypeRegistry.ApplyDepth(bw, PropertyCount);
            bw.Write(Type);
            bw.Write(DiameterObject);
            bw.Write(TipBeamDiameter);
            bw.Write(TipContactDepth);
            bw.Write(DistanceObject);
            bw.Write(DiameterJunction);
            bw.Write(DistanceJunction);
            bw.Write(DiameterJunction2);
            bw.Write(DiameterBottom);
            bw.Write(FootHeight);
            bw.Write(DiameterFootTop);
            bw.Write(DiameterFootBottom);
            bw.Write(Brace);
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
            DiameterObject = br.GetFloat();
            TipBeamDiameter = br.GetFloat();
            TipContactDepth = br.GetFloat();
            DistanceObject = br.GetFloat();
            DiameterJunction = br.GetFloat();
            DistanceJunction = br.GetFloat();
            DiameterJunction2 = br.GetFloat();
            DiameterBottom = br.GetFloat();
            FootHeight = br.GetFloat();
            DiameterFootTop = br.GetFloat();
            DiameterFootBottom = br.GetFloat();
            Brace = br.GetBool();
        }
    }
}
