/// <summary>
/// Typed enumerator: GetCurrent hides the object-returning base method with a T0 result, so a call
/// through an IEnumeratorBase reference still reaches the object version.
/// </summary>
internal interface IEnumerator2<T0> : IEnumeratorBase, IDirtyable {

    new T0 GetCurrent();

}
