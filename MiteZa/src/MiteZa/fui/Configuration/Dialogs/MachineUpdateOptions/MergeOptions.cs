/*
 * How old and new items combine when a machine is updated: take new, keep old, keep both, or merge
 * items by name as the label says.
 */
namespace MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions
{
    internal enum MergeOptions
    {
        [LocalizedDescriptionAttribute("TakeNewItems", null, null)]
        TakeNew,
        [LocalizedDescriptionAttribute("KeepOldItems", null, null)]
        TakeOld,
        [LocalizedDescriptionAttribute("TakeBoth", null, null)]
        TakeBoth,
        [LocalizedDescriptionAttribute("MergeItemseOnName", null, null)]
        Merge
    }
}
