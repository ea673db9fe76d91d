/*
 * Converts a key code plus control, alt, shift and meta flags into an FKey, and converts an FKey
 * back into an untyped keys object.
 */
using MiteZa.fservices.KeyService;

internal interface CacheService
{
    FKey ToFKey(int key, bool control, bool alt, bool shift, bool meta);
    object ToKeys(FKey key);
}
