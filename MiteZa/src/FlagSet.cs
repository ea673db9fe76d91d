/*
 * Holds a public bool array whose length is fixed at construction, with every flag starting false.
 */
using System;

internal sealed class FlagSet
{
    public bool[] Flags;

    public FlagSet(int length)
    {
        Flags = new bool[length];
    }
}
