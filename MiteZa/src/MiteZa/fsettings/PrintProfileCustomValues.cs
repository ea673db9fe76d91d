using System;
using System.Globalization;

namespace MiteZa.fsettings
{
    /// <summary>
    /// A print profile's value for one machine custom value (MachineCustomValues). The value is
    /// kept as text; numbers are written with a point as decimal separator.
    /// </summary>
    [Serializable()]
    public sealed class PrintProfileCustomValues
    {
        private Guid PrintProfileValuesCustomValueId;
        private Guid PrintProfileValuesPrintProfileId;
        private string PrintProfileValuesVariableName;
        private string PrintProfileValuesValue;

        /// <summary>
        /// Id of the machine custom value (MachineCustomValues.VId) this value belongs to.
        /// </summary>
        public Guid PVCustomValueId
        {
            get { return PrintProfileValuesCustomValueId; }
            set { PrintProfileValuesCustomValueId = value; }
        }

        /// <summary>
        /// Id of the print profile holding this value.
        /// </summary>
        public Guid PVPrintProfileId
        {
            get { return PrintProfileValuesPrintProfileId; }
            set { PrintProfileValuesPrintProfileId = value; }
        }

        /// <summary>
        /// Variable name of the machine custom value, used to match it again when its id changed.
        /// </summary>
        public string PVVariableName
        {
            get { return PrintProfileValuesVariableName; }
            set { PrintProfileValuesVariableName = value; }
        }

        public string PVValue
        {
            get { return PrintProfileValuesValue; }
            set { PrintProfileValuesValue = value; }
        }

        /// <summary>
        /// Copy of this value for the print profile printProfileId.
        /// </summary>
        public PrintProfileCustomValues CloneForPrintProfile(Guid printProfileId)
        {
            PrintProfileCustomValues copy = (PrintProfileCustomValues)MemberwiseClone();
            copy.PVPrintProfileId = printProfileId;
            return copy;
        }

        /// <summary>
        /// Returns false with result 0 when PVValue is null, empty or not a number.
        /// </summary>
        public bool GetFloatValue(out float result)
        {
            return float.TryParse(PVValue, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
        }
    }
}
