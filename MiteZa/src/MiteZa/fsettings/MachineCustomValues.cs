/*
 * Holds one user-defined variable of a machine as a serializable record: an id, the owning
 * machine's id, a name, an integer type code, a min/max range with step size and decimal count, a
 * default value kept as text, a unit, a description and archived/hidden flags. Each property reads
 * and writes its private field directly with no checks, so keeping the range, type and default
 * consistent is up to whoever sets them. GetKind reads the type code as a CustomValueKind,
 * CloneForMachine copies the record onto another machine under a fresh id, and GetFloatValue
 * parses the text default independently of the system locale.
 */
using System;
using System.Xml.Serialization;

namespace MiteZa.fsettings
{
    /// class MachineCustomValues: Benutzerdefinierte Werte eines Belichters (VARIABLES)
    [Serializable()]
    public sealed class MachineCustomValues
    {
        /// Privatebereich -----> alle Instanzvariablen müssen private sein !!!!!
        private Guid VariablesId;
        /// <summary>
        /// Id of the machine this variable belongs to; CloneForMachine overwrites it on the copy.
        /// </summary>
        private Guid VariablesbMachineId;
        private string VariablesName;
        /// <summary>
        /// Stored as a plain integer and only turned into a CustomValueKind by GetKind.
        /// </summary>
        private int VariablesType;
        private double VariablesMin;
        private double VariablesMax;
        private double VariablesStepsize;
        private int VariablesDecimals;
        /// <summary>
        /// Kept as text whatever the type is; GetFloatValue is the only numeric reading shown here.
        /// </summary>
        private string VariablesDefaultValue;
        private string VariablesDescription;
        private bool VariablesArchived;
        private string VariablesUnit;
        private bool VariablesHidden;
        // Zugriffsfunktionen mit Properties  ***************************************************
        public Guid VId
        {
            get { return VariablesId; }
            set { VariablesId = value; }
        }
        public Guid VMachineId
        {
            get { return VariablesbMachineId; }
            set { VariablesbMachineId = value; }
        }
        public string VVariableName
        {
            get { return VariablesName; }
            set { VariablesName = value; }
        }
        public int VType
        {
            get { return VariablesType; }
            set { VariablesType = value; }
        }
        public double VMin
        {
            get { return VariablesMin; }
            set { VariablesMin = value; }
        }
        public double VMax
        {
            get { return VariablesMax; }
            set { VariablesMax = value; }
        }
        public double VStepsize
        {
            get { return VariablesStepsize; }
            set { VariablesStepsize = value; }
        }
        public int VDecimals
        {
            get { return VariablesDecimals; }
            set { VariablesDecimals = value; }
        }
        public string VDefaultValue
        {
            get { return VariablesDefaultValue; }
            set { VariablesDefaultValue = value; }
        }
        public string VDescription
        {
            get { return VariablesDescription; }
            set { VariablesDescription = value; }
        }
        public bool VArchived
        {
            get { return VariablesArchived; }
            set { VariablesArchived = value; }
        }
        public string VUnit
        {
            get { return VariablesUnit; }
            set { VariablesUnit = value; }
        }
        public bool VHidden
        {
            get { return VariablesHidden; }
            set { VariablesHidden = value; }
        }
        public CustomValueKind GetKind()
        {
            // A plain cast, so an integer with no matching CustomValueKind member still yields an
            // enum value instead of throwing.
            return (CustomValueKind)VType;
        }
        //
        // Hilfsmethodenteil ***************************************************************
        //
        /// Hilfsfunktionen zur Datenverwaltung
        public MachineCustomValues CloneForMachine(Guid machineId)
        {
            // MemberwiseClone copies every field, so name, range, default, unit and flags carry
            // over unchanged; only the two ids are replaced below.
            MachineCustomValues classMachineCustomValues = (MachineCustomValues)MemberwiseClone();
            classMachineCustomValues.VMachineId = machineId;
            // A new id keeps the copy distinct from the source record, which still exists under
            // the old id.
            classMachineCustomValues.VId = Guid.NewGuid();
            return classMachineCustomValues;
        }
        public bool GetFloatValue(out float result)
        {
            // Invariant culture fixes the decimal separator to a dot, so "2.5" gives 2.5 on any
            // system locale, while "2,5" fails; a null or empty default also returns false with
            // result set to 0.
            return float.TryParse(VDefaultValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result);
        }
    }
}
