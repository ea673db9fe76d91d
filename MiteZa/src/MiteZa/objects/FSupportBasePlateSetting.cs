using System;

using MiteZa.fsettings;
using MiteZa.io;

namespace MiteZa.objects
{
    /// <summary>
    /// Parameters of the base plate under a part: shape, offset around the part, height, hollowing with holes and drainage holes, and the name text.
    /// </summary>
    [Serializable]
    [FileType(FTypes.FSupportBasePlateSetting)]
    public sealed class FSupportBasePlateSetting : FAttachedObjectSettings, IPersistable
    {
        [FRange(Category = "Structure", Min = 0.0f, Max = 10.0f, Delta = 1.0f, Editable = false, Name = "Type", NameVisible = true)]
        public BasePlateType Type = BasePlateType.Circle;

        [FRange(Category = "Structure", Min = 0.0f, Max = 50.0f, Delta = 0.5f, Editable = true, Name = "Offset", NameVisible = true)]
        public float Offset = 2.0f;

        /// <summary>
        /// ExtraOffset is the only field here that may be negative, from -25 to 25.
        /// </summary>
        [FRange(Category = "Structure", Min = -25.0f, Max = 25.0f, Delta = 0.1f, Editable = true, Name = "ExtraOffset", NameVisible = true)]
        public float ExtraOffset = 0.0f;

        [FRange(Category = "Structure", Min = 0.1f, Max = 25.0f, Delta = 0.1f, Editable = true, Name = "Height", NameVisible = true)]
        public float Height = 1.0f;

        /// <summary>
        /// The bool fields use a range of 0 to 1 with a step of 1, so they can only be switched on
        /// or off.
        /// </summary>
        [FRange(Category = "Structure", Min = 0.0f, Max = 1.0f, Delta = 1.0f, Editable = true, Name = "Hollow", NameVisible = true)]
        public bool Hollow = false;

        [FRange(Category = "Structure", Min = 0.0f, Max = 1.0f, Delta = 1.0f, Editable = true, Name = "AddHoles", NameVisible = true)]
        public bool AddHoles = false;

        [FRange(Category = "Structure", Min = 0.1f, Max = 25.0f, Delta = 0.1f, Editable = true, Name = "HoleDiameter", NameVisible = true)]
        public float HoleDiameter = 2.0f;

        [FRange(Category = "Structure", Min = 0.0f, Max = 1.0f, Delta = 1.0f, Editable = true, Name = "AddDrainageHoles", NameVisible = true)]
        public bool AddDrainageHoles = false;

        [FRange(Category = "Structure", Min = 0.1f, Max = 25.0f, Delta = 0.1f, Editable = true, Name = "DrainageHoleLength", NameVisible = true)]
        public float DrainageHoleLength = 2.0f;

        [FRange(Category = "Structure", Min = 0.0f, Max = 1.0f, Delta = 1.0f, Editable = true, Name = "AddText", NameVisible = true)]
        public bool AddText = false;

        public FSupportBasePlateSetting() : base()
        {
        }

        /// <summary>
        /// Every field is a value type, so a memberwise copy shares nothing with the source.
        /// </summary>
        public override FAttachedObjectSettings Clone()
        {
            return (FSupportBasePlateSetting)MemberwiseClone();
        }

        /// <summary>
        /// Number of values written after the depth marker.
        /// </summary>
        public short PropertyCount => 10;

        /// <summary>
        /// The write order is the file format; ReadSettings reads the same values in the same order.
        /// </summary>
        public new void WriteProperties(DataWriter bw)
        {
            if (!TypeRegistry.BigChanges)
            {
                base.WriteProperties(bw);
            }
            // Ten values follow: one int, five floats and four bools, in the order below.
            TypeRegistry.ApplyDepth(bw, PropertyCount);
            // The enum is stored as its int value, so renumbering or reordering BasePlateType
            // changes what existing files load as.
            bw.Write((int)Type);
            bw.Write(Offset);
            bw.Write(ExtraOffset);
            bw.Write(Height);
            bw.Write(Hollow);
            bw.Write(AddHoles);
            bw.Write(HoleDiameter);
            bw.Write(AddDrainageHoles);
            bw.Write(DrainageHoleLength);
            bw.Write(AddText);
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
            // Casting an int to an enum does not check the value, so a number with no matching
            // BasePlateType member is stored as it is.
            Type = (BasePlateType)br.GetInt();
            Offset = br.GetFloat();
            ExtraOffset = br.GetFloat();
            Height = br.GetFloat();
            Hollow = br.GetBool();
            AddHoles = br.GetBool();
            HoleDiameter = br.GetFloat();
            AddDrainageHoles = br.GetBool();
            DrainageHoleLength = br.GetFloat();
            AddText = br.GetBool();
        }
    }
}
