/*
 * Holds one nesting area of a machine as a serializable record: ids for itself and its machine, a
 * name, a colour, enabled and selected flags, and its outline as separate lists of X and Y
 * coordinates. A new instance draws fresh random ids and takes its default name and colour from
 * ResourceStrings and StringPool. Values sit behind plain properties, and CloneForMachine copies
 * an area onto another machine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MiteZa.fsettings.public_objects
{
    /// <summary>Public class describing nesting area object.</summary>
    [Serializable]
    public sealed class NestArea
    {
        #region Public properties

        /// <summary>NestArea - na_id.</summary>
        public Guid NaId
        {
            // na_id and na_machine_id each get Guid.NewGuid() at construction, so every new area
            // starts with two distinct random ids, and the machine id stays random until assigned
            // here or by CloneForMachine.
            get { return this.na_id; }
            set { this.na_id = value; }
        }

        /// <summary>NestArea - Machine ID.</summary>
        public Guid NaMachineId
        {
            get { return this.na_machine_id; }
            set { this.na_machine_id = value; }
        }

        /// <summary>NestArea - name.</summary>
        public string NaName
        {
            get { return this.na_name; }
            set { this.na_name = value; }
        }

        /// <summary>NestArea - color.</summary>
        public string NaColor
        {
            get { return this.na_color; }
            set { this.na_color = value; }
        }

        /// <summary>NestArea - enabled.</summary>
        public bool NaEnabled
        {
            get { return this.na_enabled; }
            set { this.na_enabled = value; }
        }

        /// <summary>NestArea - selected.</summary>
        public bool Selected
        {
            // Selected, like NaEnabled, starts false and is carried unchanged into copies made by
            // CloneForMachine.
            get { return this.selected; }
            set { this.selected = value; }
        }

        /// <summary>NestArea - XCoordinates.</summary>
        public List<float> XCoordinates
        {
            // The setter stores the caller's list itself, so later edits to that list show up
            // here; nothing keeps the X and Y lists the same length.
            get { return this.XCords; }
            set { this.XCords = value; }
        }

        /// <summary>NestArea - YCoordinates.</summary>
        public List<float> YCoordinates
        {
            get { return this.YCords; }
            set { this.YCords = value; }
        }
        #endregion


        #region Public functions

        /// <summary>Initializes this instance.</summary>
        public NestArea()
        {
        }

        /// <summary>Creates new copy of this object.</summary>
        /// <param name="machineId">Machine ID</param>
        public NestArea CloneForMachine(Guid machineId)
        {
            // MemberwiseClone alone would leave the clone sharing the original's two coordinate
            // lists, so new lists are built and filled below. With X of [0, 10, 10], the clone
            // gets its own three values, and adding a point to it leaves the original at three.
            NestArea clone = (NestArea)this.MemberwiseClone();
            // The clone gets a fresh id and the given machine id, while name, colour and both
            // flags are copied as they are.
            clone.NaId = Guid.NewGuid();
            clone.NaMachineId = machineId;
            clone.XCoordinates = new List<float>();
            clone.XCoordinates.AddRange(XCoordinates);
            clone.YCoordinates = new List<float>();
            clone.YCoordinates.AddRange(YCoordinates);
            return clone;
        }


        #endregion


        #region Private variables

        /// <summary>NestArea - na_id.</summary>
        private Guid na_id = Guid.NewGuid();

        /// <summary>NestArea - na_machine_id.</summary>
        private Guid na_machine_id = Guid.NewGuid();

        /// <summary>NestArea - na_name.</summary>
        private string na_name = string.Concat(ResourceStrings.ResourceString075(), StringPool.GetString(313760837), ResourceStrings.ResourceText225());

        /// <summary>NestArea - na_color.</summary>
        private string na_color = StringPool.GetString(313644351);

        /// <summary>NestArea - na_enabled.</summary>
        private bool na_enabled = false;

        /// <summary>NestArea - selected.</summary>
        private bool selected = false;

        /// <summary>NestArea - na_xcords.</summary>
        private List<float> XCords = new List<float>();

        /// <summary>NestArea - na_ycords.</summary>
        private List<float> YCords = new List<float>();

        #endregion
    }
}
