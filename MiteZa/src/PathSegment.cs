/*
 * Holds the data of a segment between two points of a source model, with an index and its owning
 * triangle.
 */
using MiteZa.objects;

internal sealed class PathSegment(
  StlModel source,
  Vector32 start,
  Vector32 end,
  int index,
  Triangle2 owner) : ConnectionBase
{
  public StlModel Source = source;
  public Vector32 Start = start;
  public Vector32 End = end;
  public int Index = index;
  public Triangle2 Owner = owner;
}
