using SkiaSharp;

namespace MiteZa.fsettings
{
    /// <summary>
    /// An entry of a profile list (machines, build platforms): its id and name as text and its icon
    /// at the given size, which may be null.
    /// </summary>
    public interface IProfile : PlatformBase
    {
        SKBitmap GetIcon(int size);

        string GetId();

        string GetName();
    }
}
