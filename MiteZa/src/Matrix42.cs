using System;
using System.Runtime.InteropServices;

/// <summary>
/// 4x4 float matrix in OpenTK Matrix4 layout and convention: four rows in sequence (64 bytes),
/// row vectors (v * M), translation in Row3, products apply left to right.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential)]
public struct Matrix42 : IEquatable<Matrix42>
{
    public ColorValue Row0;

    public ColorValue Row1;

    public ColorValue Row2;

    public ColorValue Row3;

    public Matrix42(ColorValue row0, ColorValue row1, ColorValue row2, ColorValue row3)
    {
        Row0 = row0;
        Row1 = row1;
        Row2 = row2;
        Row3 = row3;
    }

    /// <summary>The 3x3 matrix as upper-left block, no translation (OpenTK Matrix4(Matrix3)).</summary>
    public Matrix42(Category2 topLeft)
    {
        Row0 = new ColorValue(topLeft.Row0, 0f);
        Row1 = new ColorValue(topLeft.Row1, 0f);
        Row2 = new ColorValue(topLeft.Row2, 0f);
        Row3 = new ColorValue(0f, 0f, 0f, 1f);
    }

    public static readonly Matrix42 Identity = new Matrix42(
        new ColorValue(1f, 0f, 0f, 0f), new ColorValue(0f, 1f, 0f, 0f), new ColorValue(0f, 0f, 1f, 0f), new ColorValue(0f, 0f, 0f, 1f));

    public static readonly Matrix42 Zero = new Matrix42(ColorValue.Zero, ColorValue.Zero, ColorValue.Zero, ColorValue.Zero);

    public float M11() => Row0.X;
    public float M12() => Row0.Y;
    public float M13() => Row0.Z;
    public float M14() => Row0.W;
    public float M21() => Row1.X;
    public float M22() => Row1.Y;
    public float M23() => Row1.Z;
    public float M24() => Row1.W;
    public float M31() => Row2.X;
    public float M32() => Row2.Y;
    public float M33() => Row2.Z;
    public float M34() => Row2.W;
    public float M41() => Row3.X;
    public float M42() => Row3.Y;
    public float M43() => Row3.Z;
    public float M44() => Row3.W;

    /// <summary>Element at (row, column), both 0-3.</summary>
    public float this[int rowIndex, int columnIndex]
    {
        get
        {
            switch (rowIndex)
            {
                case 0: return Row0[columnIndex];
                case 1: return Row1[columnIndex];
                case 2: return Row2[columnIndex];
                case 3: return Row3[columnIndex];
                default: throw new IndexOutOfRangeException("You tried to access this matrix at: (" + rowIndex + ", " + columnIndex + ")");
            }
        }
        set
        {
            switch (rowIndex)
            {
                case 0: Row0[columnIndex] = value; break;
                case 1: Row1[columnIndex] = value; break;
                case 2: Row2[columnIndex] = value; break;
                case 3: Row3[columnIndex] = value; break;
                default: throw new IndexOutOfRangeException("You tried to set this matrix at: (" + rowIndex + ", " + columnIndex + ")");
            }
        }
    }

    public float Determinant()
    {
        float m11 = Row0.X, m12 = Row0.Y, m13 = Row0.Z, m14 = Row0.W;
        float m21 = Row1.X, m22 = Row1.Y, m23 = Row1.Z, m24 = Row1.W;
        float m31 = Row2.X, m32 = Row2.Y, m33 = Row2.Z, m34 = Row2.W;
        float m41 = Row3.X, m42 = Row3.Y, m43 = Row3.Z, m44 = Row3.W;
        // This is the full cofactor expansion. Inverted compares it to exactly 0f.
        return m11 * m22 * m33 * m44 - m11 * m22 * m34 * m43 + m11 * m23 * m34 * m42 - m11 * m23 * m32 * m44
            + m11 * m24 * m32 * m43 - m11 * m24 * m33 * m42 - m12 * m23 * m34 * m41 + m12 * m23 * m31 * m44
            - m12 * m24 * m31 * m43 + m12 * m24 * m33 * m41 - m12 * m21 * m33 * m44 + m12 * m21 * m34 * m43
            + m13 * m24 * m31 * m42 - m13 * m24 * m32 * m41 + m13 * m21 * m32 * m44 - m13 * m21 * m34 * m42
            + m13 * m22 * m34 * m41 - m13 * m22 * m31 * m44 - m14 * m21 * m32 * m43 + m14 * m21 * m33 * m42
            - m14 * m22 * m33 * m41 + m14 * m22 * m31 * m43 - m14 * m23 * m31 * m42 + m14 * m23 * m32 * m41;
    }

    public Vector32 ExtractTranslation() => Row3.GetXyz();

    public Vector32 GetTranslation() => ExtractTranslation();

    /// <summary>
    /// Row lengths are never negative, so a mirrored matrix still reports positive scale.
    /// </summary>
    public Vector32 ExtractScale() => new Vector32(Row0.GetXyz().Length(), Row1.GetXyz().Length(), Row2.GetXyz().Length());

    public Vector32 GetScale() => ExtractScale();

    public float GetScaleX() => Row0.GetXyz().Length();

    public float GetScaleY() => Row1.GetXyz().Length();

    public float GetScaleZ() => Row2.GetXyz().Length();

    /// <summary>Rotation part as a quaternion; rowNormalise removes the scale from the rows first
    /// (OpenTK Matrix4.ExtractRotation).</summary>
    public Quaternion2 ExtractRotation(bool rowNormalise = true)
    {
        Vector32 row0 = Row0.GetXyz();
        Vector32 row1 = Row1.GetXyz();
        Vector32 row2 = Row2.GetXyz();
        if (rowNormalise)
        {
            row0 = row0.Normalized();
            row1 = row1.Normalized();
            row2 = row2.Normalized();
        }
        double x, y, z, w;
        // For a pure rotation this sum equals w squared. A positive value lets w be taken from its
        // square root. Example: the identity gives 0.25 * (1 + 1 + 1 + 1) = 1, so w = 1 and x = y
        // = z = 0.
        double trace = 0.25 * (row0.X + row1.Y + row2.Z + 1.0);
        if (trace > 0)
        {
            double sq = Math.Sqrt(trace);
            w = sq;
            sq = 1.0 / (4.0 * sq);
            x = (row1.Z - row2.Y) * sq;
            y = (row2.X - row0.Z) * sq;
            z = (row0.Y - row1.X) * sq;
        }
        else if (row0.X > row1.Y && row0.X > row2.Z)
        {
            double sq = 2.0 * Math.Sqrt(1.0 + row0.X - row1.Y - row2.Z);
            x = 0.25 * sq;
            sq = 1.0 / sq;
            w = (row2.Y - row1.Z) * sq;
            y = (row1.X + row0.Y) * sq;
            z = (row2.X + row0.Z) * sq;
        }
        else if (row1.Y > row2.Z)
        {
            double sq = 2.0 * Math.Sqrt(1.0 + row1.Y - row0.X - row2.Z);
            y = 0.25 * sq;
            sq = 1.0 / sq;
            w = (row2.X - row0.Z) * sq;
            x = (row1.X + row0.Y) * sq;
            z = (row2.Y + row1.Z) * sq;
        }
        else
        {
            double sq = 2.0 * Math.Sqrt(1.0 + row2.Z - row0.X - row1.Y);
            z = 0.25 * sq;
            sq = 1.0 / sq;
            w = (row1.X - row0.Y) * sq;
            x = (row2.X + row0.Z) * sq;
            y = (row2.Y + row1.Z) * sq;
        }
        Quaternion2 q = new Quaternion2((float)x, (float)y, (float)z, (float)w);
        // Float rounding and rows that are not exactly orthogonal leave q slightly off unit
        // length, so it is normalised once at the end.
        q.Normalize();
        return q;
    }

    public Quaternion2 GetRotation(bool rowNormalise) => ExtractRotation(rowNormalise);

    /// <summary>The rotation as angles in radians: roll in X, pitch in Y, yaw in Z.</summary>
    public Vector32 RotationPitchYawRoll() => ExtractRotation().ToEulerAngles();

    /// <summary>The inverse (Gauss-Jordan with pivoting); throws on a singular matrix. Callers use
    /// the returned value.</summary>
    public Matrix42 Invert() => Invert(this);

    /// <summary>The inverse, or the matrix unchanged when it is singular (OpenTK Inverted).</summary>
    public Matrix42 Inverted()
    {
        // Only an exactly zero determinant returns the matrix unchanged. A nearly singular matrix
        // is still inverted and can yield huge values.
        return Determinant() != 0f ? Invert(this) : this;
    }

    public Matrix42 Inverse() => Inverted();

    public static Matrix42 Invert(Matrix42 mat)
    {
        // The 4x8 array is the augmented matrix [M | I]. Once the left half is reduced to the
        // identity, the right half (columns 4-7) holds the inverse.
        float[,] a = new float[4, 8];
        ColorValue[] rows = { mat.Row0, mat.Row1, mat.Row2, mat.Row3 };
        for (int i = 0; i < 4; i++)
        {
            a[i, 0] = rows[i].X;
            a[i, 1] = rows[i].Y;
            a[i, 2] = rows[i].Z;
            a[i, 3] = rows[i].W;
            a[i, 4 + i] = 1f;
        }
        for (int col = 0; col < 4; col++)
        {
            // Partial pivoting picks the largest absolute value in the column to limit rounding
            // error. The pivot is exactly zero only when every remaining entry in the column is
            // zero.
            int pivot = col;
            for (int r = col + 1; r < 4; r++)
            {
                if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col]))
                {
                    pivot = r;
                }
            }
            if (a[pivot, col] == 0f)
            {
                throw new InvalidOperationException("Matrix is singular and cannot be inverted.");
            }
            // All 8 columns are swapped so the identity half stays paired with its row.
            if (pivot != col)
            {
                for (int c = 0; c < 8; c++)
                {
                    float t = a[col, c];
                    a[col, c] = a[pivot, c];
                    a[pivot, c] = t;
                }
            }
            float inv = 1f / a[col, col];
            for (int c = 0; c < 8; c++)
            {
                a[col, c] *= inv;
            }
            for (int r = 0; r < 4; r++)
            {
                // Rows already zero in this column are skipped. Elimination clears the column in
                // every other row, above and below, which is what makes this Gauss-Jordan.
                if (r != col && a[r, col] != 0f)
                {
                    float f = a[r, col];
                    for (int c = 0; c < 8; c++)
                    {
                        a[r, c] -= f * a[col, c];
                    }
                }
            }
        }
        return new Matrix42(
            new ColorValue(a[0, 4], a[0, 5], a[0, 6], a[0, 7]),
            new ColorValue(a[1, 4], a[1, 5], a[1, 6], a[1, 7]),
            new ColorValue(a[2, 4], a[2, 5], a[2, 6], a[2, 7]),
            new ColorValue(a[3, 4], a[3, 5], a[3, 6], a[3, 7]));
    }

    public static Matrix42 Inverse(Matrix42 mat) => Invert(mat);

    public static Matrix42 Mult(Matrix42 left, Matrix42 right)
    {
        Matrix42 r;
        // Each result row is the matching left row transformed by right. So v * (left * right)
        // applies left first, then right.
        r.Row0 = ColorValue.Transform(left.Row0, right);
        r.Row1 = ColorValue.Transform(left.Row1, right);
        r.Row2 = ColorValue.Transform(left.Row2, right);
        r.Row3 = ColorValue.Transform(left.Row3, right);
        return r;
    }

    public static Matrix42 CreateTranslation(float x, float y, float z)
    {
        Matrix42 m = Identity;
        m.Row3 = new ColorValue(x, y, z, 1f);
        return m;
    }

    public static Matrix42 CreateTranslation(Vector32 v) => CreateTranslation(v.X, v.Y, v.Z);

    public static Matrix42 Translate(float x, float y, float z) => CreateTranslation(x, y, z);

    public static Matrix42 Translate(Vector32 v) => CreateTranslation(v.X, v.Y, v.Z);

    public static Matrix42 CreateScale(float x, float y, float z)
    {
        Matrix42 m = Identity;
        m.Row0.X = x;
        m.Row1.Y = y;
        m.Row2.Z = z;
        return m;
    }

    public static Matrix42 CreateScale(float scale) => CreateScale(scale, scale, scale);

    public static Matrix42 CreateScale(Vector32 scale) => CreateScale(scale.X, scale.Y, scale.Z);

    /// <summary>Scale about a centre point: move the centre to the origin, scale, move back.</summary>
    public static Matrix42 CreateScale(float x, float y, float z, Vector32 center) => About(CreateScale(x, y, z), center);

    public static Matrix42 Scale(float x, float y, float z) => CreateScale(x, y, z);

    public static Matrix42 PixelScale(float x, float y, float z) => CreateScale(x, y, z);

    public static Matrix42 CreateRotationX(float angle)
    {
        float c = (float)Math.Cos(angle);
        float s = (float)Math.Sin(angle);
        Matrix42 m = Identity;
        // With row vectors, a positive angle turns +Y toward +Z. Example: at pi/2, (0,1,0) maps to
        // (0,1,0,0) and then to Row1 = (0,1,0,0) with c = 0 and s = 1, which is +Z.
        m.Row1 = new ColorValue(0f, c, s, 0f);
        m.Row2 = new ColorValue(0f, -s, c, 0f);
        return m;
    }

    public static Matrix42 CreateRotationY(float angle)
    {
        float c = (float)Math.Cos(angle);
        float s = (float)Math.Sin(angle);
        Matrix42 m = Identity;
        m.Row0 = new ColorValue(c, 0f, -s, 0f);
        m.Row2 = new ColorValue(s, 0f, c, 0f);
        return m;
    }

    public static Matrix42 CreateRotationZ(float angle)
    {
        float c = (float)Math.Cos(angle);
        float s = (float)Math.Sin(angle);
        Matrix42 m = Identity;
        m.Row0 = new ColorValue(c, s, 0f, 0f);
        m.Row1 = new ColorValue(-s, c, 0f, 0f);
        return m;
    }

    public static Matrix42 RotationZ(float angle) => CreateRotationZ(angle);

    /// <summary>Rotation about Z by an angle in radians.</summary>
    public static Matrix42 CreateRotation(float angle) => CreateRotationZ(angle);

    /// <summary>Rotation by angles in degrees about X, then Y, then Z.</summary>
    public static Matrix42 CreateRotation(float x, float y, float z)
    {
        // The angles arrive in degrees. Example: 90 becomes about 1.5708 radians.
        const float degToRad = (float)(Math.PI / 180.0);
        // Products apply left to right, so X is applied first and Z last. Reordering the factors
        // changes the result.
        return CreateRotationX(x * degToRad) * CreateRotationY(y * degToRad) * CreateRotationZ(z * degToRad);
    }

    public static Matrix42 CreateRotation(Vector32 angles) => CreateRotation(angles.X, angles.Y, angles.Z);

    /// <summary>Rotation by angles in degrees about X, then Y, then Z, around a centre point.</summary>
    public static Matrix42 CreateRotation(float x, float y, float z, Vector32 center) => About(CreateRotation(x, y, z), center);

    public static Matrix42 Rotation(float x, float y, float z, Vector32 center) => CreateRotation(x, y, z, center);

    /// <summary>Rotation of angle radians about axis (OpenTK Matrix4.CreateFromAxisAngle).</summary>
    public static Matrix42 CreateFromAxisAngle(Vector32 axis, float angle)
    {
        axis = axis.Normalized();
        float c = (float)Math.Cos(angle);
        float s = (float)Math.Sin(angle);
        float t = 1f - c;
        float x = axis.X, y = axis.Y, z = axis.Z;
        return new Matrix42(
            new ColorValue(t * x * x + c, t * x * y + s * z, t * x * z - s * y, 0f),
            new ColorValue(t * x * y - s * z, t * y * y + c, t * y * z + s * x, 0f),
            new ColorValue(t * x * z + s * y, t * y * z - s * x, t * z * z + c, 0f),
            new ColorValue(0f, 0f, 0f, 1f));
    }

    public static Matrix42 AngleAxis(Vector32 axis, float angle) => CreateFromAxisAngle(axis, angle);

    public static Matrix42 CreateRotation(Vector32 axis, float angle) => CreateFromAxisAngle(axis, angle);

    public static Matrix42 CreateRotationAbout(Vector32 axis, float angle, Vector32 center) => About(CreateFromAxisAngle(axis, angle), center);

    /// <summary>Rotation that turns direction from onto direction to (neither needs unit length).</summary>
    public static Matrix42 CreateRotationBetween(Vector32 from, Vector32 to)
    {
        from = from.Normalized();
        to = to.Normalized();
        float dot = Vector32.Dot(from, to);
        // Near-parallel directions return the identity. Their cross product would be nearly zero
        // and give no usable axis.
        if (dot >= 0.999999f)
        {
            return Identity;
        }
        if (dot <= -0.999999f)
        {
            // For opposite directions, any axis perpendicular to from gives the 180 degree turn.
            // The cross with UnitX vanishes when from lies along X, so UnitY is tried then.
            Vector32 axis = Vector32.Cross(from, Vector32.UnitX);
            if (axis.LengthSquared() < 1e-6f)
            {
                axis = Vector32.Cross(from, Vector32.UnitY);
            }
            return CreateFromAxisAngle(axis, (float)Math.PI);
        }
        // The axis comes straight from the cross product and is not unit length.
        // CreateFromAxisAngle normalises it. The thresholds above keep dot inside the range Acos
        // accepts.
        return CreateFromAxisAngle(Vector32.Cross(from, to), (float)Math.Acos(dot));
    }

    public static Matrix42 CreateRotationBetween(Vector32 from, Vector32 to, Vector32 center) => About(CreateRotationBetween(from, to), center);

    /// <summary>Rotation between two directions; normalize is kept for the callers' signature:
    /// the directions are always brought to unit length.</summary>
    public static Matrix42 CreateRotationBetween(ref Vector32 from, ref Vector32 to, bool normalize) => CreateRotationBetween(from, to);

    public static Matrix42 CreateRotation(Vector32 from, Vector32 to, Vector32 center) => CreateRotationBetween(from, to, center);

    public static Matrix42 CreateOrientation(Vector32 from, Vector32 to, Vector32 center) => CreateRotationBetween(from, to, center);

    public static Matrix42 RotateBetween(Vector32 from, Vector32 to, Vector32 center) => CreateRotationBetween(from, to, center);

    public static Matrix42 FromDirection(Vector32 from, Vector32 to, Vector32 center) => CreateRotationBetween(from, to, center);

    /// <summary>Rotation whose rows are the given axes: local X goes to side, Y to forward, Z to up.</summary>
    public static void CreateRotation(Vector32 side, Vector32 forward, Vector32 up, out Matrix42 result)
    {
        result = new Matrix42(new ColorValue(side, 0f), new ColorValue(forward, 0f), new ColorValue(up, 0f), new ColorValue(0f, 0f, 0f, 1f));
    }

    /// <summary>Mirror across the plane through center with the given normal (its callers copy across a plane and Refold turns the mirrored winding back).</summary>
    public static Matrix42 CreateReflection(Vector32 center, Vector32 normal)
    {
        Vector32 n = normal.Normalized();
        // The rows form I - 2nn^T, and the translation 2(center·n)n keeps points on the plane
        // fixed. Example: normal (0,1,0) and center (0,5,0) give Row1 = (0,-1,0,0) and Row3 =
        // (0,10,0,1). Then y = 5 stays 5 and y = 0 maps to 10.
        return new Matrix42(new ColorValue(Vector32.UnitX - 2f * n.X * n, 0f), new ColorValue(Vector32.UnitY - 2f * n.Y * n, 0f), new ColorValue(Vector32.UnitZ - 2f * n.Z * n, 0f), new ColorValue(2f * Vector32.Dot(center, n) * n, 1f));
    }

    /// <summary>Rotation by angles in degrees about X, Y, Z, then a translation.</summary>
    public static Matrix42 CreateTransform(float x, float y, float z, Vector32 translation) => CreateRotation(x, y, z) * CreateTranslation(translation);

    public static Matrix42 CreateFromQuaternion(Quaternion2 q)
    {
        float x = q.GetX(), y = q.GetY(), z = q.GetZ(), w = q.GetW();
        // The formula expects a unit quaternion. A non-unit q yields rows that are not unit
        // length, so the result is not a pure rotation. Example: (0,0,0,1) gives the identity.
        float xx = x * x, yy = y * y, zz = z * z, xy = x * y, xz = x * z, yz = y * z, wx = w * x, wy = w * y, wz = w * z;
        return new Matrix42(
            new ColorValue(1f - 2f * (yy + zz), 2f * (xy + wz), 2f * (xz - wy), 0f),
            new ColorValue(2f * (xy - wz), 1f - 2f * (xx + zz), 2f * (yz + wx), 0f),
            new ColorValue(2f * (xz + wy), 2f * (yz - wx), 1f - 2f * (xx + yy), 0f),
            new ColorValue(0f, 0f, 0f, 1f));
    }

    public static Matrix42 CreateOrthographicOffCenter(float left, float right, float bottom, float top, float zNear, float zFar)
    {
        Matrix42 m = Identity;
        // This maps [left,right] to [-1,1]. Equal bounds make the float division infinite rather
        // than throwing. Example: left 0 and right 800 give Row0.X = 0.0025 and Row3.X = -1, so x
        // = 800 maps to 1.
        float invRL = 1f / (right - left);
        float invTB = 1f / (top - bottom);
        float invFN = 1f / (zFar - zNear);
        m.Row0.X = 2f * invRL;
        m.Row1.Y = 2f * invTB;
        // The sign is negative because depth is measured along -Z, which flips near/far into
        // [-1,1].
        m.Row2.Z = -2f * invFN;
        m.Row3.X = -(right + left) * invRL;
        m.Row3.Y = -(top + bottom) * invTB;
        m.Row3.Z = -(zFar + zNear) * invFN;
        return m;
    }

    public static Matrix42 CreateOrthographic(float width, float height, float zNear, float zFar) => CreateOrthographicOffCenter(-width / 2f, width / 2f, -height / 2f, height / 2f, zNear, zFar);

    public static Matrix42 Orthographic(float width, float height, float zNear, float zFar) => CreateOrthographic(width, height, zNear, zFar);

    public static Matrix42 CreatePerspectiveFieldOfView(float fovy, float aspect, float zNear, float zFar)
    {
        // fovy is in radians within (0, pi]. Both planes must be positive, with zNear strictly
        // less than zFar.
        if (fovy <= 0f || fovy > Math.PI || aspect <= 0f || zNear <= 0f || zFar <= 0f || zNear >= zFar)
        {
            throw new ArgumentOutOfRangeException(nameof(fovy));
        }
        // The frustum is symmetric, so xMin = -xMax and yMin = -yMax. That makes a and b zero.
        // Example: fovy = pi/2 gives tan(pi/4) = 1, so y = 1 and x = 1 / aspect.
        float yMax = zNear * (float)Math.Tan(0.5f * fovy);
        float yMin = -yMax;
        float xMin = yMin * aspect;
        float xMax = yMax * aspect;
        float x = 2f * zNear / (xMax - xMin);
        float y = 2f * zNear / (yMax - yMin);
        float a = (xMax + xMin) / (xMax - xMin);
        float b = (yMax + yMin) / (yMax - yMin);
        float c = -(zFar + zNear) / (zFar - zNear);
        float d = -(2f * zFar * zNear) / (zFar - zNear);
        // The -1 in Row2.W copies -z into w for the perspective divide.
        return new Matrix42(
            new ColorValue(x, 0f, 0f, 0f),
            new ColorValue(0f, y, 0f, 0f),
            new ColorValue(a, b, c, -1f),
            new ColorValue(0f, 0f, d, 0f));
    }

    /// <summary>View matrix of a camera at eye looking at target (OpenTK Matrix4.LookAt).</summary>
    public static Matrix42 LookAt(Vector32 eye, Vector32 target, Vector32 up)
    {
        // z points from target back to eye, so the camera looks down its own -Z. If up is parallel
        // to the view direction, the cross product is zero and the basis breaks down.
        Vector32 z = (eye - target).Normalized();
        Vector32 x = Vector32.Cross(up, z).Normalized();
        Vector32 y = Vector32.Cross(z, x).Normalized();
        // The camera axes are written as columns, which is the transpose and therefore the inverse
        // of the camera rotation. Row3 holds the eye position expressed in that basis and negated.
        return new Matrix42(
            new ColorValue(x.X, y.X, z.X, 0f),
            new ColorValue(x.Y, y.Y, z.Y, 0f),
            new ColorValue(x.Z, y.Z, z.Z, 0f),
            new ColorValue(-Vector32.Dot(x, eye), -Vector32.Dot(y, eye), -Vector32.Dot(z, eye), 1f));
    }

    public static Matrix42 CreateLookAt(Vector32 eye, Vector32 target, Vector32 up) => LookAt(eye, target, up);

    /// <summary>
    /// Since products apply left to right, this moves the centre to the origin first, then applies
    /// m, then moves the centre back.
    /// </summary>
    private static Matrix42 About(Matrix42 m, Vector32 center) => CreateTranslation(-center) * m * CreateTranslation(center);

    public static Matrix42 operator *(Matrix42 left, Matrix42 right) => Mult(left, right);

    public static bool operator ==(Matrix42 left, Matrix42 right) => left.Row0 == right.Row0 && left.Row1 == right.Row1 && left.Row2 == right.Row2 && left.Row3 == right.Row3;

    public static bool operator !=(Matrix42 left, Matrix42 right) => !(left == right);

    public bool Equals(Matrix42 other) => this == other;

    public override bool Equals(object obj) => obj is Matrix42 other && this == other;

    public override int GetHashCode()
    {
        // Equal matrices give equal hashes because == compares the same four rows.
        return Row0.GetHashCode() ^ Row1.GetHashCode() ^ Row2.GetHashCode() ^ Row3.GetHashCode();
    }

    public override string ToString()
    {
        return string.Format("{0}\n{1}\n{2}\n{3}", Row0, Row1, Row2, Row3);
    }
}
