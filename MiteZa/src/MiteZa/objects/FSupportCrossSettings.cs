using System;

using MiteZa.fsettings;
using MiteZa.io;

namespace MiteZa.objects
{
    /// <summary>
    /// Parameters of the cross (wall) support: wall and cross thickness, cross width and distance of the wall from the object.
    /// </summary>
    [Serializable]
    [FileType(FTypes.FSupportCrossSettings)]
    public sealed class FSupportCrossSettings : FAttachedObjectSettings, IPersistable
    {
        /// <summary>
        /// The display Name "TipDiameter" differs from the field name. The file holds values by
        /// position only, so renaming either one leaves the format unchanged.
        /// </summary>
        [FRange(Category = "PartConnection", Min = 0.01f, Max = 5.0f, Delta = 0.1f, Editable = true, Name = "TipDiameter", NameVisible = true)]
        public float DiameterTop = 0.5f;

        [FRange(Category = "PartConnection", Min = 0.01f, Max = 5.0f, Delta = 0.1f, Editable = true, Name = "TipBeamDiameter", NameVisible = true)]
        public float TipBeamDiameter = 0.3f;

        [FRange(Category = "PartConnection", Min = -5.0f, Max = 5.0f, Delta = 0.1f, Editable = false, Name = "TipContactDepth", NameVisible = true)]
        public float TipContactDepth = 0.3f;

        [FRange(Category = "Structure", Min = 0.05f, Max = 10.0f, Delta = 0.05f, Editable = true, Name = "Thickness", NameVisible = true)]
        public float Thickness = 0.5f;

        [FRange(Category = "Structure", Min = 0.05f, Max = 10.0f, Delta = 0.05f, Editable = true, Name = "WallThickness", NameVisible = true)]
        public float WallThickness = 0.5f;

        /// <summary>
        /// WallObjectDistance may be 0, while the thickness fields have a minimum of 0.05.
        /// </summary>
        [FRange(Category = "Structure", Min = 0.0f, Max = 25.0f, Delta = 0.1f, Editable = true, Name = "WallObjectDistance", NameVisible = true)]
        public float WallObjectDistance = 1.0f;

        [FRange(Category = "Structure", Min = 0.05f, Max = 10.0f, Delta = 0.05f, Editable = true, Name = "CrossThickness", NameVisible = true)]
        public float CrossThickness = 0.5f;

        [FRange(Category = "Structure", Min = 0.1f, Max = 25.0f, Delta = 0.1f, Editable = true, Name = "CrossWidth", NameVisible = true)]
        public float CrossWidth = 2.0f;

        [FRange(Category = "Structure", Min = 0.0f, Max = 1.0f, Delta = 1.0f, Editable = true, Name = "Hollow", NameVisible = true)]
        public bool Hollow = false;

        public FSupportCrossSettings() : base()
        {
        }

        /// <summary>
        /// Every field is a value type, so a memberwise copy shares nothing with the source.
        /// </summary>
        public override FAttachedObjectSettings Clone()
        {
            return (FSupportCrossSettings)MemberwiseClone();
        }

        /// <summary>
        /// Number of values written after the depth marker.
        /// </summary>
        public short PropertyCount => 9;

        /// <summary>
        /// The write order is the file format; ReadSettings reads the same values in the same order.
        /// </summary>
        public new void WriteProperties(DataWriter bw)
        {
            // Base values are written only while BigChanges is false. ReadProperties makes the
            // same test, so the flag must match between write and read.
            if (!TypeRegistry.BigChanges)
            {
                base.WriteProperties(bw);
            }
            // Nine values follow: eight floats and then the bool. There is no type value, so
            // DiameterTop comes first.
            TypeRegistry.ApplyDepth(bw, PropertyCount);
            bw.Write(DiameterTop);
            bw.Write(TipBeamDiameter);
            bw.Write(TipContactDepth);
            bw.Write(Thickness);
            bw.Write(WallThickness);
            bw.Write(WallObjectDistance);
            bw.Write(CrossThickness);
            bw.Write(CrossWidth);
            bw.Write(Hollow);
        }

        /// <summary>
        /// Declared with new, so a call through an FAttachedObjectSettings reference runs only the
        /// base version.
        /// </summary>
        public new void ReadProperties(ISettingsReader br)
        {
            if (!TypeRegistry.BigChanges)
            {
                base.ReadProperties(br);
            }
            TypeRegistry.LoadDepth(br);
            // Values are assigned as read and are not clamped to the FRange limits.
            DiameterTop = br.GetFloat();
            TipBeamDiameter = br.GetFloat();
            TipContactDepth = br.GetFloat();
            Thickness = br.GetFloat();
            WallThickness = br.GetFloat();
            WallObjectDistance = br.GetFloat();
            CrossThickness = br.GetFloat();
            CrossWidth = br.GetFloat();
            Hollow = br.GetBool();
        }
    }
}
