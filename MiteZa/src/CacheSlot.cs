/*
 * Wraps a fixed-size byte array with an in-use flag and zeroing.
 */
using System;

public sealed class CacheSlot
{
	public byte[] Data;

	public byte[] Buffer => Data;

	public bool InUse;

	public CacheSlot(int size)
	{
		Data = new byte[size];
	}

	public void ClearData()
	{
		Array.Clear(Data, 0, Data.Length);
	}
}
