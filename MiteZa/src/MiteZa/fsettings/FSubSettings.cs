using System;

namespace MiteZa.fsettings {
    [Serializable]
    public abstract class FSubSettings {
        /// <summary>
        /// Sub settings copy are created using the MemberwiseClone method, which is automatically copy the props as a members.
        /// </summary>
        /// <returns></returns>
        public FSubSettings ShallowCopy() {
            // MemberwiseClone copies fields only, so reference-type members stay shared between
            // the original and the copy.
            return (FSubSettings)this.MemberwiseClone();
        }
    }
}
