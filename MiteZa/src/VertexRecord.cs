/// <summary>
/// Plain mutable value holding an id, origin and target vectors, and a flipped flag.
/// </summary>
public struct VertexRecord
{
	public int Id;

	public Vector32 Origin;

	public Vector32 Target;

	public bool IsFlipped;

	public VertexRecord(int id, Vector32 origin, Vector32 target, bool isFlipped)
	{
		Id = id;
		Target = target;
		Origin = origin;
		IsFlipped = isFlipped;
	}
}
