/*
 * Printer technology: DLP, SLA, Inkjet or the combined DLPSLA; DLP is value 0, and its label key
 * DLPLCDPrinter covers both DLP and LCD.
 */
using System;

namespace MiteZa.fsettings
{
    [Serializable]
    public enum MachineType
    {
		[LocalizedDescriptionAttribute("DLPLCDPrinter", null, null)]
		DLP,
		[LocalizedDescriptionAttribute("SLAPrinter", null, null)]
		SLA,
		[LocalizedDescriptionAttribute("InkjetPrinter", null, null)]
		Inkjet,
		[LocalizedDescriptionAttribute("DLP_SLA_combination", null, null)]
		DLPSLA
	}
}
