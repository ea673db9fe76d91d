/*
 * Two ways to pick a face: the largest downward face or manual selection.
 */
namespace MiteZa.fsettings
{
    internal enum FaceSelectionType
    {
        LargestDownWardFace,
        ManualSelection,
    }
}
