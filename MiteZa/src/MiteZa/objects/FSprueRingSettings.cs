using System;

using MiteZa.fsettings;
using MiteZa.io;

namespace MiteZa.objects
{
    /// <summary>
    /// Parameters of a sprue ring: inner and outer ring diameter, ring height, and the connections to the object.
    /// </summary>
    [Serializable]
    [FileType(FTypes.FSprueRingSettings)]
    public sealed class FSprueRingSettings : FAttachedObjectSettings, IPersistable
    {
        [FRange(Category = "PartConnection", Min = 0.1f, Max = 20.0f, Delta = 0.1f, Editable = true, Name = "DiameterObject", NameVisible = true)]
        public float DiameterObject = 1.0f;

        [FRange(Category = "Structure", Min = 0.1f, Max = 30.0f, Delta = 0.1f, Editable = true, Name = "DiameterEnd", NameVisible = true)]
        public float DiameterEnd = 2.0f;

        [FRange(Category = "Structure", Min = 0.5f, Max = 200.0f, Delta = 0.5f, Editable = true, Name = "RingInnerDiameter", NameVisible = true)]
        public float RingInnerDiameter = 10.0f;

        [FRange(Category = "Structure", Min = 0.5f, Max = 200.0f, Delta = 0.5f, Editable = true, Name = "RingOuterDiameter", NameVisible = true)]
        public float RingOuterDiameter = 12.0f;

        [FRange(Category = "Structure", Min = 0.1f, Max = 50.0f, Delta = 0.1f, Editable = true, Name = "Height", NameVisible = true)]
        public float Height = 2.0f;

        public FSprueRingSettings() : base()
        {
        }

        /// <summary>
        /// Every field is a value type, so a memberwise copy shares nothing with the source.
        /// </summary>
        public override FAttachedObjectSettings Clone()
        {
            return (FSprueRingSettings)MemberwiseClone();
        }

        /// <summary>
        /// Number of values written after the depth marker.
        /// </summary>
        public short PropertyCount => 5;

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
            bw.Write(DiameterObject);
            bw.Write(DiameterEnd);
            bw.Write(RingInnerDiameter);
            bw.Write(RingOuterDiameter);
            bw.Write(Height);
        }

        public new void ReadProperties(ISettingsReader br)
        {
            if (!TypeRegistry.BigChanges)
            {
                base.ReadProperties(br);
            }
            TypeRegistry.LoadDepth(br);
            DiameterObject = br.GetFloat();
            DiameterEnd = br.GetFloat();
            RingInnerDiameter = br.GetFloat();
            RingOuterDiameter = br.GetFloat();
            Height = br.GetFloat();
        }
    }
}
