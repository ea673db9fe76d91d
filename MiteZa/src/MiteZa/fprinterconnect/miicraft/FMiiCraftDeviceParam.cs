/*
 * Carries a flat set of device values: eight text fields and four whole-number fields, each behind
 * a public get/set property with its own private backing field. No constructor, validation or
 * logic connects them, so values may be set in any order. Reading a property just returns whatever
 * the last setter stored, or the type's default.
 */
namespace MiteZa.fprinterconnect.miicraft
{
    internal class FMiiCraftDeviceParam
    {
        /// <summary>
        /// Text backing fields start as null, so each string property returns null until a value is
        /// assigned; setters store null or empty strings without complaint.
        /// </summary>
        private string nameField;

        private string serialNumberField;

        private string leSerialNumberField;

        private string fwVersionField;

        private string fwRevisionField;

        private string fbVersionField;

        private string fpgaVersionField;

        private string uiVersionField;

        /// <summary>
        /// Integer backing fields start at 0, which cannot be told apart from a stored 0 because
        /// nothing records whether a setter ran.
        /// </summary>
        private int upgradeResultField;

        private int cleanTimeField;

        private int gapField;

        private string localTimeField;

        private int resinPwField;

        public string name
        {
            get
            {
                // Copying this into a local before the read changes nothing; the getter still
                // returns the current instance's field, the same pattern every property here uses.
                FMiiCraftDeviceParam fMiiCraftDeviceParam = this;
                return fMiiCraftDeviceParam.nameField;
            }
            set
            {
                nameField = value;
            }
        }

        /// <summary>
        /// Property names keep their mixed underscore spelling, and renaming one changes the public
        /// member name that any code reading it by name relies on.
        /// </summary>
        public string serial_number
        {
            get
            {
                FMiiCraftDeviceParam fMiiCraftDeviceParam = this;
                return fMiiCraftDeviceParam.serialNumberField;
            }
            set
            {
                serialNumberField = value;
            }
        }

        public string LE_serial_number
        {
            get
            {
                FMiiCraftDeviceParam fMiiCraftDeviceParam = this;
                return fMiiCraftDeviceParam.leSerialNumberField;
            }
            set
            {
                leSerialNumberField = value;
            }
        }

        public string FW_version
        {
            get
            {
                FMiiCraftDeviceParam fMiiCraftDeviceParam = this;
                return fMiiCraftDeviceParam.fwVersionField;
            }
            set
            {
                fwVersionField = value;
            }
        }

        public string FW_revision
        {
            get
            {
                FMiiCraftDeviceParam fMiiCraftDeviceParam = this;
                return fMiiCraftDeviceParam.fwRevisionField;
            }
            set
            {
                fwRevisionField = value;
            }
        }

        public string FB_version
        {
            get
            {
                FMiiCraftDeviceParam fMiiCraftDeviceParam = this;
                return fMiiCraftDeviceParam.fbVersionField;
            }
            set
            {
                fbVersionField = value;
            }
        }

        public string FPGA_version
        {
            get
            {
                FMiiCraftDeviceParam fMiiCraftDeviceParam = this;
                return fMiiCraftDeviceParam.fpgaVersionField;
            }
            set
            {
                fpgaVersionField = value;
            }
        }

        public string UI_version
        {
            get
            {
                FMiiCraftDeviceParam fMiiCraftDeviceParam = this;
                return fMiiCraftDeviceParam.uiVersionField;
            }
            set
            {
                uiVersionField = value;
            }
        }

        /// <summary>
        /// Any int is accepted, including negatives; no range is enforced, so callers interpreting
        /// the number must check it themselves.
        /// </summary>
        public int upgrade_result
        {
            get
            {
                FMiiCraftDeviceParam fMiiCraftDeviceParam = this;
                return fMiiCraftDeviceParam.upgradeResultField;
            }
            set
            {
                upgradeResultField = value;
            }
        }

        public int clean_time
        {
            get
            {
                FMiiCraftDeviceParam fMiiCraftDeviceParam = this;
                return fMiiCraftDeviceParam.cleanTimeField;
            }
            set
            {
                cleanTimeField = value;
            }
        }

        public int gap
        {
            get
            {
                FMiiCraftDeviceParam fMiiCraftDeviceParam = this;
                return fMiiCraftDeviceParam.gapField;
            }
            set
            {
                gapField = value;
            }
        }

        /// <summary>
        /// Unlike the numeric fields, local_time is kept as a string, so no parsing or format check
        /// happens when it is set.
        /// </summary>
        public string local_time
        {
            get
            {
                FMiiCraftDeviceParam fMiiCraftDeviceParam = this;
                return fMiiCraftDeviceParam.localTimeField;
            }
            set
            {
                localTimeField = value;
            }
        }

        /// <summary>
        /// The last property uses the same unchecked integer storage as upgrade_result, clean_time
        /// and gap, and defaults to 0.
        /// </summary>
        public int resin_pw
        {
            get
            {
                FMiiCraftDeviceParam fMiiCraftDeviceParam = this;
                return fMiiCraftDeviceParam.resinPwField;
            }
            set
            {
                resinPwField = value;
            }
        }
    }
}
