/*
 * Names three profile levels, Global, Primary and Secondary, with implicit values 0 to 2.
 */
using System;

namespace MiteZa.fsettings
{
    [Serializable]
    public enum AlnoTorProfileType
	{
		Global,
		Primary,
		Secondary
	}
}
