/*
 * Wraps one FLinkedCopy as a progress step. Begin gives it a unique name and adds it to
 * PrintSession.LinkedCopies, and Advance removes it again.
 */
using MiteZa.fobject;

internal sealed class LinkedCopyItem2 : Timestamp, IProgressReporter
{
    public LinkedCopyItem2(FLinkedCopy fSupport)
    {
        SetLinkedCopy(fSupport);
    }

    public FLinkedCopy GetLinkedCopy()
    {
        return linkedCopy;
    }

    public void SetLinkedCopy(FLinkedCopy value)
    {
        linkedCopy = value;
    }

    FLinkedCopy linkedCopy = null;

    public void Begin()
    {
        PrintSession.MakeNamesUnique(GetLinkedCopy());
        PrintSession.LinkedCopies.Add(GetLinkedCopy());
    }

    public void Advance()
    {
        PrintSession.LinkedCopies.Remove(GetLinkedCopy());
    }

    public void Complete()
    {
        // Complete repeats Begin, so the name is made unique again before the copy is re-added.
        Begin();
    }

    public string GetStatusText()
    {
        return GetLinkedCopy().Name + StringPool.GetString(313785255);
    }
}
