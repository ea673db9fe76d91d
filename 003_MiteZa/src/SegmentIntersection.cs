/// <summary>
/// Camera and view state, with angles and positions held as doubles.
/// </summary>
internal struct SegmentIntersection
{
    public Vector2 ModelCenterPosition;
    public bool NoWatch;
    public double CurrentCameraAngle;
    public double CameraAngleX;
    public double CameraAngleY;
    public double CameraPositionX;
    public double CameraPositionY;
    public bool MoveToCenter;
    public bool EditRectangleSizeVisible;
    public bool ResetSmartPositionUseProperties;
    public bool ResetSmartRotationUseCenter;
    public bool ResetSmartRotationUseZAxis;
}
