using System;

using MiteZa.fsettings;
using MiteZa.io;

namespace MiteZa.objects
{
    /// <summary>
    /// Parameters of an internal sprue reservoir: diameters at the object, along the sprue and of the reservoir, and its length.
    /// </summary>
    [Serializable]
    [FileType(FTypes.FSprueReservoirInternalSettings)]
    public sealed class FSprueReservoirInternalSettings : FAttachedObjectSettings, IPersistable
    {
        [FRange(Category = "PartConnection", Min = 0.1f, Max = 20.0f, Delta = 0.1f, Editable = true, Name = "DiameterObject", NameVisible = true)]
        public float DiameterObject = 1.0f;

        [FRange(Category = "Structure", Min = 0.1f, Max = 20.0f, Delta = 0.1f, Editable = true, Name = "DiameterMiddle", NameVisible = true)]
        public float DiameterMiddle = 2.0f;

        [FRange(Category = "Structure", Min = 0.1f, Max = 50.0f, Delta = 0.1f, Editable = true, Name = "DiameterEnd", NameVisible = true)]
        public float DiameterEnd = 5.0f;

        [FRange(Category = "Structure", Min = 0.1f, Max = 100.0f, Delta = 0.5f, Editable = true, Name = "Length", NameVisible = true)]
        public float Length = 5.0f;

        public FSprueReservoirInternalSettings() : base()
        {
        }

        /// <summary>
        /// Every field is a value type, so a memberwise copy shares nothing with the source.
        /// </summary>
        public override FAttachedObjectSettings Clone()
        {
            return (FSprueReservoirInternalSettings)MemberwiseClone();
        }

        /// <summary>
        /// Number of values written after the depth marker.
        /// </summary>
        public short PropertyCount => 4;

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
            bw.Write(DiameterMiddle);
            bw.Write(DiameterEnd);
            bw.Write(Length);
        }

        public new void ReadProperties(ISettingsReader br)
        {
            if (!TypeRegistry.BigChanges)
            {
                base.ReadProperties(br);
            }
            TypeRegistry.LoadDepth(br);
            DiameterObject = br.GetFloat();
            DiameterMiddle = br.GetFloat();
            DiameterEnd = br.GetFloat();
            Length = br.GetFloat();
        }
    }
}
