using SkiaSharp;

namespace MiteZa.fsettings
{
    /// <summary>
    /// An entry of a profile list (machines, build platforms): its id and name as text and its icon
    /// at the given size, which may be null: the entries the selectable lists show (PlatformBase).
    /// </summary>
    public interface IProfile : PlatformBase
    {
    }
}
