/// <summary>
/// Message bus payload of three offsets and a plane normal. PlaneSelectionTool passes all four to
/// the active circle's ApplyRotation.
/// </summary>
sealed class OrientArgs : ConnectionBase
{
    public Vector32 PlaneNormal;
    public float OffsetX;
    public float OffsetY;
    public float OffsetZ;
    public OrientArgs(float offsetX, float offsetY, float offsetZ, Vector32 planeNormal)
    {
        PlaneNormal = planeNormal;
        OffsetX = offsetX;
        OffsetY = offsetY;
        OffsetZ = offsetZ;
    }
}
