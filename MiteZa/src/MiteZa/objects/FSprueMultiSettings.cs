using System;

using MiteZa.fsettings;
using MiteZa.io;

namespace MiteZa.objects
{
    /// <summary>
    /// Parameters of a multi sprue: object connection, junction and end diameters, the junction distance and the length.
    /// </summary>
    [Serializable]
    [FileType(FTypes.FSprueMultiSettings)]
    public sealed class FSprueMultiSettings : FAttachedObjectSettings, IPersistable
    {
        [FRange(Category = "PartConnection", Min = 0.1f, Max = 20.0f, Delta = 0.1f, Editable = true, Name = "DiameterObject", NameVisible = true)]
        public float DiameterObject = 1.0f;

        [FRange(Category = "Structure", Min = 0.1f, Max = 20.0f, Delta = 0.1f, Editable = true, Name = "DiameterMiddle", NameVisible = true)]
        public float DiameterMiddle = 2.0f;

        [FRange(Category = "Structure", Min = 0.1f, Max = 20.0f, Delta = 0.1f, Editable = true, Name = "DiameterJunction", NameVisible = true)]
        public float DiameterJunction = 1.5f;

        [FRange(Category = "Structure", Min = 0.1f, Max = 100.0f, Delta = 0.5f, Editable = true, Name = "DistanceJunction", NameVisible = true)]
        public float DistanceJunction = 5.0f;

        [FRange(Category = "Structure", Min = 0.1f, Max = 30.0f, Delta = 0.1f, Editable = true, Name = "DiameterEnd", NameVisible = true)]
        public float DiameterEnd = 3.0f;

        [FRange(Category = "Structure", Min = 0.1f, Max = 200.0f, Delta = 0.5f, Editable = true, Name = "Length", NameVisible = true)]
        public float Length = 10.0f;

        public FSprueMultiSettings() : base()
        {
        }

        /// <summary>
        /// Every field is a value type, so a memberwise copy shares nothing with the source.
        /// </summary>
        public override FAttachedObjectSettings Clone()
        {
            return (FSprueMultiSettings)MemberwiseClone();
        }

        /// <summary>
        /// Number of values written after the depth marker.
        /// </summary>
        public short PropertyCount => 6;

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
            bw.Write(DiameterJunction);
            bw.Write(DistanceJunction);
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
            DiameterJunction = br.GetFloat();
            DistanceJunction = br.GetFloat();
            DiameterEnd = br.GetFloat();
            Length = br.GetFloat();
        }
    }
}
