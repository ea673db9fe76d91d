using System;
using System.Runtime.InteropServices;

/// <summary>
/// 3x3 double matrix (OpenTK Matrix3d: three rows in sequence), read by
/// Quaternion.FromRotationMatrix.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential)]
public struct RotationMatrix
{
    public Point3D Row0;

    public Point3D Row1;

    public Point3D Row2;

    public RotationMatrix(Point3D row0, Point3D row1, Point3D row2)
    {
        Row0 = row0;
        Row1 = row1;
        Row2 = row2;
    }

    public double Trace() => Row0.X + Row1.Y + Row2.Z;
}

/// <summary>
/// Axis and angle as a 4-D double (OpenTK Vector4d: xyz = axis, W = angle in radians), returned by
/// Quaternion.ToAxisAngle.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential)]
public struct AxisAngle
{
    public double X;

    public double Y;

    public double Z;

    public double W;

    public double Angle { get => W; set => W = value; }

    public Point3D GetAxis() => new Point3D(X, Y, Z);

    public void SetAxis(Point3D axis)
    {
        X = axis.X;
        Y = axis.Y;
        Z = axis.Z;
    }
}

/// <summary>
/// Rotation in the XY plane kept as the cosine and sine of its angle (counter-clockwise for a
/// positive angle), applied by Point3D.Rotate.
/// </summary>
public struct Rotation2d
{
    public double Cos;

    public double Sin;

    public static Rotation2d FromAngle(double angle)
    {
        Rotation2d r;
        r.Cos = Math.Cos(angle);
        r.Sin = Math.Sin(angle);
        return r;
    }
}
