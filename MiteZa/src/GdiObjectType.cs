/// <summary>
/// The object kinds GDI's EnumObjects accepts as nObjectType (OBJ_PEN, OBJ_BRUSH in wingdi.h).
/// </summary>
public enum GdiObjectType
{
    Pen = 1,
    Brush = 2
}
