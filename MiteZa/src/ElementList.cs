/*
 * A growable buffer of structs that counts used slots separately from capacity; any resize may
 * throw away the old contents.
 */
using System;

internal sealed class ElementList<T> where T : struct
{
	protected int Used;
	private static T _empty;
	private T[] _items = new T[0];

	public ElementList()
	{
	}

	public ElementList(int count, int extra = 0)
	{
		Resize(count, extra);
	}

	public int Capacity()
	{
		return _items.Length;
	}

	public void CopyFrom(ElementList<T> other)
	{
		Resize(other.Used);
		if (other.Used != 0)
		{
			Array.Copy(other._items, _items, other.Used);
		}
	}

	public void Reserve(int count, int extra)
	{
		Used = 0;
		// Grows only when count exceeds capacity, into a new array of count + extra with the old
		// items dropped; for example, capacity 4 and Resize(6, 2) gives 8 slots and Used 6.
		if (count > Capacity())
		{
			_items = null;
			int total = count + extra;
			if (total != 0)
			{
				_items = new T[total];
			}
		}
	}

	public int GetCapacity()
	{
		return Capacity();
	}

	public void Resize(int count)
	{
		Resize(count, 0);
	}

	public void Resize(int count, int extra)
	{
		Reserve(count, extra);
		Used = count;
	}

	/// <summary>
	/// Resets every slot up to capacity, not only the used ones, and leaves Used as it was.
	/// </summary>
	public void ClearItems()
	{
		for (int length = _items.Length, i = 0; i < length; i++)
		{
			_items[i] = _empty;
		}
	}

	public int Size()
	{
		return Used;
	}

	/// <summary>
	/// Only the array length limits the index, not Used.
	/// </summary>
	public T this[int index] => _items[index];

	/// <summary>
	/// Hands out the backing array itself, so writes through it change the list.
	/// </summary>
	public T[] Items => _items;

	public T[] ToArray()
	{
		return _items;
	}
}
