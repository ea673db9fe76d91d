/*
 * Holds one message attached to a machine as a serializable record: its own id, the machine's id,
 * a title, the message text and two integer codes for type and location. Values live in private
 * fields behind plain properties, and CloneWithNewId copies a message under a fresh id.
 */
using System;

#pragma warning disable CS1591

namespace MiteZa.fsettings.public_objects
{
    /// <summary>Public class describing machine messages object.</summary>
    [Serializable]
    public sealed class MachineMessage
    {
        #region Public properties

        public Guid MmId
        {
            // mm_id has no initialiser, so it holds default(Guid) until this setter or
            // CloneWithNewId gives it a value.
            get { return this.mm_id; }
            set { this.mm_id = value; }
        }

        public Guid MmMachineId
        {
            get { return this.mm_machine_id; }
            set { this.mm_machine_id = value; }
        }

        public string MmTitle
        {
            get { return this.mm_title; }
            set { this.mm_title = value; }
        }

        public string MmMessage
        {
            get { return this.mm_message; }
            set { this.mm_message = value; }
        }

        public int MmType
        {
            // MmType and MmLocation start at 0 and accept any int; this class gives the numbers no
            // meaning or range.
            get { return this.mm_type; }
            set { this.mm_type = value; }
        }

        public int MmLocation
        {
            get { return this.mm_location; }
            set { this.mm_location = value; }
        }

        #endregion


        #region Public functions

        /// <summary>Creates new copy of this object with a new id.</summary>
        public MachineMessage CloneWithNewId()
        {
            // MemberwiseClone copies every field, and since they are all Guids, ints or immutable
            // strings the clone shares nothing mutable; only the id is replaced afterwards, and
            // the machine id is kept.
            MachineMessage clone = (MachineMessage)this.MemberwiseClone();
            clone.MmId = Guid.NewGuid();
            return clone;
        }
        #endregion


        #region Private variables

        /// <summary>MachineMessage - mm_id.</summary>
        private Guid mm_id;

        /// <summary>MachineMessage - mm_machine_id.</summary>
        private Guid mm_machine_id = new Guid();

        /// <summary>MachineMessage - mm_title.</summary>
        private string mm_title;

        /// <summary>MachineMessage - mm_message.</summary>
        private string mm_message;

        /// <summary>MachineMessage - mm_type.</summary>
        private int mm_type = 0;

        /// <summary>MachineMessage - mm_location.</summary>
        private int mm_location = 0;

        #endregion
    }
}
