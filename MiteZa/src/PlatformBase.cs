/*
 * Platform descriptor that returns an id, a name and an SKBitmap icon at the requested size.
 */
using SkiaSharp;

public interface PlatformBase
{
    string GetId();
    string GetName();
    SKBitmap GetIcon(int iconSize);
}
