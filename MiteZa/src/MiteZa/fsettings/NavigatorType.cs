/*
 * Selects the view navigator: None (value 0) or ViewCube.
 */
using System;

namespace MiteZa.fsettings
{
    [Serializable]
    public enum NavigatorType
    {
        None,
        ViewCube,
    }
}
