/*
 * Has the same members in the same order as PrintProfileCommand, so their numeric values line up.
 */
namespace MiteZa.fui.Configuration.Panels
{
    internal enum SupportProfileCommand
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
