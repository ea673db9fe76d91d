/*
 * Splits a key value into two parts: KeyCode keeps the low 16 bits (0xFFFF), and ModifierCodes
 * keeps the upper 16 (0xFFFF0000, or -65536 as an int).
 */
namespace MiteZa.fservices.KeyService;
internal enum FKeyMasks
{
	KeyCode = 65535,
	ModifierCodes = unchecked((int)uint.MaxValue) ^ 0xFFFF
}
