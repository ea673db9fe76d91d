/*
 * Chooses the G-code line terminator: CRLF is 0 and so the default, LF is 1, and CR is 2.
 */
using System;

namespace MiteZa.fjobV2.machineexportfiles.gcode_zaxis;

[Serializable]
public enum GCodeEndOfLineChar {
	[LocalizedDescription("Carriage return and line feed (0D 0A)(CR LF)", null, null)]
	CRLF = 0,
	[LocalizedDescription("Line feed (0A)(LF)", null, null)]
	LF,
	[LocalizedDescription("Carriage return (0D)(CR)", null, null)]
	CR
}
