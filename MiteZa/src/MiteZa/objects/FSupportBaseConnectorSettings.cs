using System;

using MiteZa.fsettings;
using MiteZa.io;

namespace MiteZa.objects
{
    /// <summary>
    /// Parameters of the connector bar between support bases.
    /// </summary>
    [Serializable]
    [FileType(FTypes.FSupportBaseConnectorSettings)]
    public sealed class FSupportBaseConnectorSettings : FAttachedObjectSettings, IPersistable
    {
        [FRange(Category = "Structure", Min = 0.1f, Max = 25.0f, Delta = 0.1f, Editable = true, Name = "Width", NameVisible = true)]
        public float Width = 2.0f;

        [FRange(Category = "Structure", Min = 0.1f, Max = 25.0f, Delta = 0.1f, Editable = true, Name = "Height", NameVisible = true)]
        public float Height = 1.0f;

        [FRange(Category = "Structure", Min = -25.0f, Max = 25.0f, Delta = 0.1f, Editable = true, Name = "Offset", NameVisible = true)]
        public float Offset = 0.0f;

        [FRange(Category = "Structure", Min = 0.0f, Max = 1.0f, Delta = 1.0f, Editable = true, Name = "Hollow", NameVisible = true)]
        public bool Hollow = false;

        public FSupportBaseConnectorSettings() : base()
        {
        }

        /// <summary>
        /// Every field is a value type, so a memberwise copy shares nothing with the source.
        /// </summary>
        public override FAttachedObjectSettings Clone()
        {
            return (FSupportBaseConnectorSettings)MemberwiseClone();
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
            bw.Write(Width);
            bw.Write(Height);
            bw.Write(Offset);
            bw.Write(Hollow);
        }

        public new void ReadProperties(ISettingsReader br)
        {
            if (!TypeRegistry.BigChanges)
            {
                base.ReadProperties(br);
            }
            TypeRegistry.LoadDepth(br);
            Width = br.GetFloat();
            Height = br.GetFloat();
            Offset = br.GetFloat();
            Hollow = br.GetBool();
        }
    }
}
