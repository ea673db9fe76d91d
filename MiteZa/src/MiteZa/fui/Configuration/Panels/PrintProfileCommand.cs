/*
 * Commands on print profiles; Unknown is value 0, the unset default.
 */
namespace MiteZa.fui.Configuration.Panels
{
    internal enum PrintProfileCommand
    {
        Unknown,
        Create,
        Copy,
        Export,
        Import,
        CopyToOtherMachine,
        Delete,
        Default,
        Edit,
    }
}
