/*
 * Extension helpers for List<T>: a range check on an index, and an in-place right rotation.
 */
using System.Collections.Generic;

static class ListExtensions
{
  public static bool HasIndex<T>(this List<T> list, int index)
  {
    if (index < 0)
    {
      return false;
    }
    return index < list.Count;
  }

  public static void RotateRight<T>(this List<T> list, int count)
  {
    if (list.Count == 0)
    {
      return;
    }
    // Reduces the shift to less than the length, so a count of 7 on 5 items moves 2.
    count %= list.Count;
    if (count == 0)
    {
      return;
    }
    for (int i = 0; i < count; i++)
    {
      T last = list[list.Count - 1];
      list.RemoveAt(list.Count - 1);
      list.Insert(0, last);
    }
  }
}
