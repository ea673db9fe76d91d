/// <summary>
/// Reports whether an array has any elements, and throws ArgumentNullException on null.
/// </summary>
internal static class ArrayHelper
{
    internal static bool IsNotEmpty<T>(T[] a)
    {
        if (a == null)
            throw new System.ArgumentNullException();

        return a.Length != 0;
    }
}
