/// <summary>
/// Non-generic enumeration contract with a bool-returning MoveNext, an object-typed GetCurrent and
/// Reset; IEnumerator2 narrows GetCurrent to a typed result.
/// </summary>
internal interface IEnumeratorBase
{
    bool MoveNext();

    object GetCurrent();

    void Reset();
}
