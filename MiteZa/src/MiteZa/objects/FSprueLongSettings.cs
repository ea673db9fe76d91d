using System;

using MiteZa.fsettings;
using MiteZa.io;

namespace MiteZa.objects
{
    /// <summary>
    /// Parameters of a long sprue: diameter at the object and along the sprue.
    /// </summary>
    [Serializable]
    [FileType(FTypes.FSprueLongSettings)]
    public sealed class FSprueLongSettings : FAttachedObjectSettings, IPersistable
    {
        [FRange(Category = "PartConnection", Min = 0.1f, Max = 20.0f, Delta = 0.1f, Editable = true, Name = "DiameterObject", NameVisible = true)]
        public float DiameterObject = 1.0f;

        [FRange(Category = "Structure", Min = 0.1f, Max = 20.0f, Delta = 0.1f, Editable = true, Name = "DiameterMiddle", NameVisible = true)]
        public float DiameterMiddle = 2.0f;

        public FSprueLongSettings() : base()
        {
        }

        /// <summary>
        /// Every field is a value type, so a memberwise copy shares nothing with the source.
        /// </summary>
        public override FAttachedObjectSettings Clone()
        {
            return (FSprueLongSettings)MemberwiseClone();
        }

        /// <summary>
        /// Number of values written after the depth marker.
        /// </summary>
        public short PropertyCount => 2;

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
        }
    }
}
