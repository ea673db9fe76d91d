/*
 * Plain value type holding a readiness flag, two ints and two pointer-sized values.
 */
using System;

public struct StatusRecord
{
    public bool IsReady;
    public int Index;
    public int Length;
    public IntPtr Offset;
    public IntPtr Size;
}
