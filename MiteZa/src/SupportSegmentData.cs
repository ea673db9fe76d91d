/*
 * Holds the data for one support segment between two points on a model, along with its index,
 * owning range, infill mode and integer origin; the constructor copies its arguments into public
 * fields without checking them.
 */
using MiteZa.objects;

internal sealed class SupportSegmentData : ConnectionBase
{
	public StlModel model;

	public Vector32 startPoint;

	public Vector32 endPoint;

	public int index;

	public ValueRange owner;

	public Triangle2 infillMode;

	public int originX;

	public int originY;

	public int originZ;

	public SupportSegmentData(int originX, int originY, int originZ, StlModel model, Vector32 startPoint, Vector32 endPoint, Triangle2 infillMode, int index, ValueRange owner)
	{
		this.index = index;
		this.startPoint = startPoint;
		this.endPoint = endPoint;
		this.model = model;
		this.owner = owner;
		this.infillMode = infillMode;
		this.originX = originX;
		this.originY = originY;
		this.originZ = originZ;
	}
}
