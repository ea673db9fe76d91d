using System;

using MiteZa.fsettings;
using MiteZa.io;

namespace MiteZa.objects
{
    /// <summary>
    /// Parameters of a single sprue: diameters at its start, middle and end and its length.
    /// </summary>
    [Serializable]
    [FileType(FTypes.FSprueSingleSettings)]
    public sealed class FSprueSingleSettings : FAttachedObjectSettings, IPersistable
    {
        [FRange(Category = "Structure", Min = 0.1f, Max = 20.0f, Delta = 0.1f, Editable = true, Name = "DiameterBegin", NameVisible = true)]
        public float DiameterBegin = 1.0f;

        [FRange(Category = "Structure", Min = 0.1f, Max = 20.0f, Delta = 0.1f, Editable = true, Name = "DiameterMiddle", NameVisible = true)]
        public float DiameterMiddle = 2.0f;

        [FRange(Category = "Structure", Min = 0.1f, Max = 30.0f, Delta = 0.1f, Editable = true, Name = "DiameterEnd", NameVisible = true)]
        public float DiameterEnd = 3.0f;

        [FRange(Category = "Structure", Min = 0.1f, Max = 100.0f, Delta = 0.5f, Editable = true, Name = "Length", NameVisible = true)]
        public float Length = 5.0f;

        public FSprueSingleSettings() : base()
        {
        }

        /// <summary>
        /// Every field is a value type, so a memberwise copy shares nothing with the source.
        /// </summary>
        public override FAttachedObjectSettings Clone()
        {
            return (FSprueSingleSettings)MemberwiseClone();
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
            bw.Write(DiameterBegin);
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
            DiameterBegin = br.GetFloat();
            DiameterMiddle = br.GetFloat();
            DiameterEnd = br.GetFloat();
            Length = br.GetFloat();
        }
    }
}
