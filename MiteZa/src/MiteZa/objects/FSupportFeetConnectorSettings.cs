using System;

using MiteZa.fsettings;
using MiteZa.io;

namespace MiteZa.objects
{
    /// <summary>
    /// Parameters of the bars connecting support feet: layout, bar height and width and its taper.
    /// </summary>
    [Serializable]
    [FileType(FTypes.FSupportFeetConnectorSettings)]
    public sealed class FSupportFeetConnectorSettings : FAttachedObjectSettings, IPersistable
    {
        [FRange(Category = "Structure", Min = 0.0f, Max = 10.0f, Delta = 1.0f, Editable = false, Name = "Type", NameVisible = true)]
        public FeetConnectorType Type = FeetConnectorType.Triangulation;

        [FRange(Category = "Structure", Min = 0.1f, Max = 25.0f, Delta = 0.1f, Editable = true, Name = "Height", NameVisible = true)]
        public float Height = 1.0f;

        [FRange(Category = "Structure", Min = 0.1f, Max = 25.0f, Delta = 0.1f, Editable = true, Name = "Width", NameVisible = true)]
        public float Width = 1.0f;

        [FRange(Category = "Structure", Min = -10.0f, Max = 10.0f, Delta = 0.1f, Editable = true, Name = "Taper", NameVisible = true)]
        public float Taper = 0.0f;

        public FSupportFeetConnectorSettings() : base()
        {
        }

        /// <summary>
        /// Every field is a value type, so a memberwise copy shares nothing with the source.
        /// </summary>
        public override FAttachedObjectSettings Clone()
        {
            return (FSupportFeetConnectorSettings)MemberwiseClone();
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
            bw.Write((int)Type);
            bw.Write(Height);
            bw.Write(Width);
            bw.Write(Taper);
        }

        public new void ReadProperties(ISettingsReader br)
        {
            if (!TypeRegistry.BigChanges)
            {
                base.ReadProperties(br);
            }
            TypeRegistry.LoadDepth(br);
            Type = (FeetConnectorType)br.GetInt();
            Height = br.GetFloat();
            Width = br.GetFloat();
            Taper = br.GetFloat();
        }
    }
}
