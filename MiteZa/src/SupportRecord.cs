/// <summary>
/// A support tip queued by the lattice generator: the lattice cell it hangs from and the contact
/// position and direction on the model. A class, so the generator can pass its fields by ref.
/// </summary>
internal sealed class SupportRecord
{
    public int CellX;
    public int CellY;
    public int CellZ;
    public Vector32 Position;
    public Vector32 Direction;

    public SupportRecord(int cellX, int cellY, int cellZ, Vector32 position, Vector32 direction)
    {
        CellX = cellX;
        CellY = cellY;
        CellZ = cellZ;
        Position = position;
        Direction = direction;
    }
}
