/*
 * Event data with two integers, the first read and written as width and the second as height, both
 * changeable after construction.
 */
using System;

internal sealed class SizeEventArgs : EventArgs
{
    int _item1;
    int _item2;

    public SizeEventArgs(int arg1, int arg2)
    {
        SetWidth(arg1);
        SetHeight(arg2);
    }

    public int GetWidth()
    {
        return _item1;
    }

    public void SetWidth(int item)
    {
        _item1 = item;
    }

    public int GetHeight()
    {
        return _item2;
    }

    public void SetHeight(int item)
    {
        _item2 = item;
    }
}
