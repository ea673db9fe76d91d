using MiteZa.comp;
using System;

namespace MiteZa.slicer.gcode {
    /*Remember that if this changes, People's Configuration Reports may need to be updated (just to reflect the change)*/
    [Serializable()]
    public enum GCodeEndOfLineChar {
        /// <summary>
        /// Numeric values are fixed explicitly, so reordering members keeps the meaning of values
        /// that were already serialized.
        /// </summary>
        [EnumDescription("Carriage return and line feed (0D 0A)(CR LF)")]
        CRLF = 0,
        [EnumDescription("Line feed (0A)(LF)")]
        LF = 1,
        [EnumDescription("Carriage return (0D)(CR)")]
        CR = 2
    }
}
