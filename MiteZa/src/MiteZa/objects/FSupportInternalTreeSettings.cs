using System;

using MiteZa.fsettings;
using MiteZa.io;

namespace MiteZa.objects
{
    /// <summary>
    /// Parameters of the internal tree support: tips at the top and at the foot on the part.
    /// </summary>
    [Serializable]
    [FileType(FTypes.FSupportInternalTreeSettings)]
    public sealed class FSupportInternalTreeSettings : FAttachedObjectSettings, IPersistable
    {
        [FRange(Category = "Structure", Min = 0.0f, Max = 10.0f, Delta = 1.0f, Editable = false, Name = "Type", NameVisible = true)]
        public FSupportGeometryType Type = FSupportGeometryType.Cylinder;

        [FRange(Category = "PartConnection", Min = 0.01f, Max = 5.0f, Delta = 0.1f, Editable = true, Name = "TipDiameter", NameVisible = true)]
        public float DiameterTop = 0.5f;

        [FRange(Category = "PartConnection", Min = 0.01f, Max = 5.0f, Delta = 0.1f, Editable = true, Name = "TipBeamDiameter", NameVisible = true)]
        public float TipBeamDiameter = 0.3f;

        [FRange(Category = "PartConnection", Min = 0.01f, Max = 5.0f, Delta = 0.1f, Editable = true, Name = "TipFootBeamDiameter", NameVisible = true)]
        public float TipFootBeamDiameter = 0.3f;

        [FRange(Category = "PartConnection", Min = -5.0f, Max = 5.0f, Delta = 0.1f, Editable = false, Name = "TipContactDepth", NameVisible = true)]
        public float TipContactDepth = 0.3f;

        [FRange(Category = "Structure", Min = 0.1f, Max = 20.0f, Delta = 0.1f, Editable = true, Name = "DiameterMiddle", NameVisible = true)]
        public float DiameterMiddle = 0.8f;

        [FRange(Category = "Structure", Min = 0.1f, Max = 20.0f, Delta = 0.1f, Editable = true, Name = "DiameterBottom", NameVisible = true)]
        public float DiameterBottom = 0.5f;

        public FSupportInternalTreeSettings() : base()
        {
        }

        /// <summary>
        /// Every field is a value type, so a memberwise copy shares nothing with the source.
        /// </summary>
        public override FAttachedObjectSettings Clone()
        {
            return (FSupportInternalTreeSettings)MemberwiseClone();
        }

        /// <summary>
        /// Number of values written after the depth marker.
        /// </summary>
        public short PropertyCount => 7;

        /// <summary>
        /// The write order is the file format; ReadSettings reads the same values in the same order.
        /// </summary>
        public new void WriteProperties(DataWriter bw)
        {
            if (!TypeRegistry.BigChanges)
            {
                base.WriteProperties(bw);
            }
            TypeRegistry.ApplyDepth(bw, PropertyCount);
            bw.Write(Type);
            bw.Write(DiameterTop);
            bw.Write(TipBeamDiameter);
            bw.Write(TipFootBeamDiameter);
            bw.Write(TipContactDepth);
            bw.Write(DiameterMiddle);
            bw.Write(DiameterBottom);
        }

        public new void ReadProperties(ISettingsReader br)
        {
            if (!TypeRegistry.BigChanges)
            {
                base.ReadProperties(br);
            }
            TypeRegistry.LoadDepth(br);
            Type = br.GetGeometryType();
            DiameterTop = br.GetFloat();
            TipBeamDiameter = br.GetFloat();
            TipFootBeamDiameter = br.GetFloat();
            TipContactDepth = br.GetFloat();
            DiameterMiddle = br.GetFloat();
            DiameterBottom = br.GetFloat();
        }
    }
}
