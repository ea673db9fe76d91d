/*
 * Support foot choice with resource types. Only FeetConnector passes a second key,
 * FeetConnectorDesc, and BasePlate is value 0, so it is the unset default.
 */
using System;

namespace MiteZa.fsettings
{
    [Serializable]
    public enum SupportFootType
    {
        [LocalizedDescriptionAttribute("BasePlate", null, null, resourceType = typeof(CirclePairIcon))]
        BasePlate,
        [LocalizedDescriptionAttribute("FeetConnector", "FeetConnectorDesc", null, resourceType = typeof(FrameGlyph))]
        FeetConnector,
        [LocalizedDescriptionAttribute("None", null, null, resourceType = typeof(EmptyDemo))]
        None,
    }
}
