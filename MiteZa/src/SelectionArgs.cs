/*
 * Wraps one selected model as a ConnectionBase for passing along.
 */
using MiteZa.objects;

internal sealed class SelectionArgs : ConnectionBase
{
    public StlModel selected;

    public SelectionArgs(StlModel model)
    {
        selected = model;
    }
}
