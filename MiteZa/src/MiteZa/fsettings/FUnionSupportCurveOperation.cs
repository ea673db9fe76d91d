/*
 * Three operation choices, Union, KeepSeperate and Clip; Union is value 0.
 */
using System;

namespace MiteZa.fsettings
{
    [Serializable]
    public enum FUnionSupportCurveOperation
    {
        Union,
        KeepSeperate,
        Clip
    }
}
