/*
 * Wraps one print object, which stays null until it is assigned.
 */
namespace MiteZa.fprinterconnect.miicraft
{
    internal class FMiiCraftStatus
    {
        public FMiiCraftPrint print { get; set; }
    }
}
