using System;

namespace MiteZa.fsettings
{
    /// <summary>
    /// Kind of a machine custom value (MachineCustomValues.VType): a number, shown with VDecimals
    /// decimals, or free text.
    /// </summary>
    [Serializable]
    public enum CustomValueKind
    {
        ANumberType = 0,
        ATextType = 1
    }
}
