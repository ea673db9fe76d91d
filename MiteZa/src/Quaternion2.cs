using System;

/// <summary>
/// Quaternion stored as a vector part plus a scalar part w; Identity is (0,0,0,1), a rotation by
/// zero about any axis.
/// </summary>
public struct Quaternion2 : IEquatable<Quaternion2>
{
    private Vector32 xyz;
    private float w;

    public Quaternion2(Vector32 vector, float scalar)
    {
        xyz = vector;
        w = scalar;
    }

    /// <summary>
    /// Delegates to the vector constructor so both constructors fill the two fields the same way;
    /// assigning to this is allowed because the struct has no other state.
    /// </summary>
    public Quaternion2(float x, float y, float z, float scalar)
    {
        this = new Quaternion2(new Vector32(x, y, z), scalar);
    }

    public static readonly Quaternion2 Identity = new Quaternion2(0, 0, 0, 1);

    public Vector32 GetVector()
    {
        var result = this.GetVectorPart();

        return result;
    }


    public void SetVector(Vector32 value)
    {
        this.SetVectorPart(value);
    }

    public Vector32 GetVectorPart()
    {
        var result = xyz;

        return result;
    }


    public void SetVectorPart(Vector32 value)
    {
        xyz = value;
    }

    public float GetX()
    {
        var result = xyz.X;

        return result;
    }


    public void SetX(float value)
    {
        xyz.X = value;
    }

    public float GetY()
    {
        var result = xyz.Y;

        return result;
    }

    public void SetY(float value)
    {
        xyz.Y = value;
    }

    public float GetZ()
    {
        var result = xyz.Z;

        return result;
    }

    public void SetZ(float value)
    {
        xyz.Z = value;
    }

    public float GetW()
    {
        var result = w;

        return result;
    }

    public void SetW(float value)
    {
        w = value;
    }

    /// <summary>
    /// Returns roll in X, pitch in Y and yaw in Z, in radians, assuming a unit quaternion. Asin
    /// only accepts arguments in [-1, 1], so an unnormalized input can push the pitch argument past
    /// 1 and give NaN.
    /// </summary>
    public Vector32 ToEulerAngles()
    {
        Vector32 r = Vector32.Zero;

        // Z is computed first but reads only fields, so the order of the three lines does not
        // matter; r starts from Vector32.Zero and every component is overwritten.
        r.Z = (float)Math.Atan2((double)(2f * (w * GetZ() + GetX() * GetY())), (double)(1f - 2f * (GetY() * GetY() + GetZ() * GetZ())));
        r.Y = (float)Math.Asin((double)(2f * (w * GetY() - GetZ() * GetX())));
        r.X = (float)Math.Atan2((double)(2f * (w * GetX() + GetY() * GetZ())), (double)(1f - 2f * (GetX() * GetX() + GetY() * GetY())));

        return r;
    }

    public void ToAxisAngle(out Vector32 axis, out float angle)
    {
        var result = ToAxisAngle();

        axis = result.GetXyz();
        angle = result.W;
    }

    /// <summary>
    /// Packs the result into ColorValue: xyz is the unit axis and W is the angle in radians.
    /// Example: (0,0,sin 45°,cos 45°) gives axis (0,0,1) and angle 2·45° = 90°.
    /// </summary>
    public ColorValue ToAxisAngle()
    {
        var q = this;

        // Normalizing only when |w| > 1 keeps Acos in its domain. A quaternion that is not unit
        // but has |w| ≤ 1 is used as it stands.
        if (Math.Abs(q.GetW()) > 1.0)
        {
            q.Normalize();
        }

        ColorValue r = new ColorValue();

        r.W = 2.0f * (float)Math.Acos((double)q.GetW());
        float den = (float)Math.Sqrt((double)(1.0 - (double)q.GetW() * (double)q.GetW()));
        // When w is ±1 the angle is 0 (or a full turn) and sin(angle/2) is near 0, so dividing by
        // it would blow up; any axis is then valid, and UnitX is returned.
        r.SetXyz(den <= 0.0001f ? Vector32.UnitX : q.GetVectorPart() / den);

        return r;
    }

    /// <summary>
    /// Squares w in double, but the vector part comes from Vector32.LengthSquared, so the sum mixes
    /// precisions before the float cast.
    /// </summary>
    public float Length()
    {
        Vector32 vector;

        var wSquared = ((double)this.GetW() * (double)this.GetW());
        vector = this.GetVectorPart();
        var result = (float)Math.Sqrt(wSquared + vector.LengthSquared());

        return result;
    }

    public float LengthSquared()
    {
        Vector32 vector;

        var wSquared = (this.GetW() * this.GetW());
        vector = this.GetVectorPart();
        var result = wSquared + vector.LengthSquared();

        return result;
    }

    public Quaternion2 Normalized()
    {
        var q = this;
        q.Normalize();

        return q;
    }

    /// <summary>
    /// This negates the vector part and keeps w, as the static Negate does; the static Conjugate
    /// gives the inverse. Check each body before swapping one for another.
    /// </summary>
    public void Conjugate()
    {
        this.SetVectorPart(-this.GetVectorPart());
    }

    public Quaternion2 Conjugated()
    {
        var q = this;
        q.Conjugate();

        return q;
    }

    /// <summary>
    /// A zero-length quaternion makes scale infinite, and every component becomes NaN or infinity;
    /// nothing guards against that here.
    /// </summary>
    public void Normalize()
    {
        var scale = 1.0f / this.Length();
        this.SetVectorPart(this.GetVectorPart() * scale);
        this.SetW(this.GetW() * scale);
    }

    /// <summary>
    /// Only the vector part is negated; w is kept.
    /// </summary>
    public void Negate()
    {
        this.SetVectorPart(-this.GetVectorPart());
    }

    public static Quaternion2 Add(Quaternion2 left, Quaternion2 right)
    {
        return new Quaternion2(left.GetVectorPart() + right.GetVectorPart(), left.GetW() + right.GetW());
    }

    public static void Add(ref Quaternion2 left, ref Quaternion2 right, out Quaternion2 result)
    {
        result = new Quaternion2(left.GetVectorPart() + right.GetVectorPart(), left.GetW() + right.GetW());
    }
    #region public static Quaternion Subtract(Quaternion left, Quaternion right)
    /// <summary>
    /// Subtract one Quaternion instance from another.
    /// </summary>
    /// <param name="left">The left operand of the subtraction.</param>
    /// <param name="right">The right operand of the subtraction.</param>
    /// <returns>A new instance containing the subtraction of the two instances.</returns>
    public static Quaternion2 Subtract(Quaternion2 left, Quaternion2 right)
    {
        return new Quaternion2(
            left.GetVectorPart() - right.GetVectorPart(), left.GetW() - right.GetW());
    }

    /// <summary>
    /// Subtract one Quaternion instance from another.
    /// </summary>
    /// <param name="left">The left operand of the subtraction.</param>
    /// <param name="right">The right operand of the subtraction.</param>
    /// <param name="result">A new instance containing the subtraction of the two instances.</param>
    public static void Subtract(ref Quaternion2 left, ref Quaternion2 right, out Quaternion2 result)
    {
        result = new Quaternion2(left.GetVectorPart() - right.GetVectorPart(), left.GetW() - right.GetW());
    }

    #endregion

    #region public static Quaternion Multiply(Quaternion left, Quaternion right)
    /// <summary>
    /// Multiply two instances.
    /// </summary>
    /// <param name="left">The left operand of the multiplication.</param>
    /// <param name="right">The right operand of the multiplication.</param>
    /// <returns>A new instance containing the multiplication.</returns>
    public static Quaternion2 Multiply(Quaternion2 left, Quaternion2 right)
    {
        // Hamilton product: the vector part is wr·vl + wl·vr + vl×vr, and the scalar is wl·wr −
        // vl·vr. It is not commutative, because the cross term changes sign when the operands
        // swap.
        return new Quaternion2(
            right.GetW() * left.GetVectorPart() + left.GetW() * right.GetVectorPart() +
            Vector32.Cross(left.GetVectorPart(), right.GetVectorPart()),
            left.GetW() * right.GetW() - Vector32.Dot(left.GetVectorPart(), right.GetVectorPart()));
    }

    public static void Multiply(ref Quaternion2 left, ref Quaternion2 right, out Quaternion2 result)
    {
        result = new Quaternion2(
            right.GetW() * left.GetVectorPart() + left.GetW() * right.GetVectorPart() +
            Vector32.Cross(left.GetVectorPart(), right.GetVectorPart()),
            left.GetW() * right.GetW() - Vector32.Dot(left.GetVectorPart(), right.GetVectorPart()));
    }

    #endregion

    #region public static Quaternion Multiply(Quaternion quaternion, float scale)
    /// <summary>
    /// Multiply a Quaternion instance by a scalar.
    /// </summary>
    /// <param name="quaternion">The Quaternion instance to multiply.</param>
    /// <param name="scale">The scalar to multiply with.</param>
    /// <param name="result">A new Quaternion instance containing the multiplication of the inputs.</param>
    public static void Multiply(ref Quaternion2 quaternion, float scale, out Quaternion2 result)
    {
        result = new Quaternion2(quaternion.GetX() * scale, quaternion.GetY() * scale, quaternion.GetZ() * scale, quaternion.GetW() * scale);
    }

    /// <summary>
    /// Multiply a Quaternion instance by a scalar.
    /// </summary>
    /// <param name="quaternion">The Quaternion instance to multiply.</param>
    /// <param name="scale">The scalar to multiply with.</param>
    /// <returns>A new Quaternion instance containing the multiplication of the inputs.</returns>
    public static Quaternion2 Multiply(Quaternion2 quaternion, float scale)
    {
        var r = new Quaternion2(quaternion.GetX() * scale, quaternion.GetY() * scale, quaternion.GetZ() * scale, quaternion.GetW() * scale);
        return r;
    }

    #endregion

    #region public static Quaternion Conjugate(Quaternion q)
    /// <summary>
    /// Get the conjugate of the given Quaternion
    /// </summary>
    /// <param name="q">The Quaternion</param>
    /// <returns>The conjugate of the given Quaternion</returns>
    public static Quaternion2 Negate(Quaternion2 q)
    {
        return new Quaternion2(-q.GetVectorPart(), q.GetW());
    }

    /// <summary>
    /// Get the conjugate of the given Quaternion
    /// </summary>
    /// <param name="q">The Quaternion</param>
    /// <param name="result">The conjugate of the given Quaternion</param>
    public static void Negate(ref Quaternion2 q, out Quaternion2 result)
    {
        result = new Quaternion2(-q.GetVectorPart(), q.GetW());
    }

    #endregion

    #region public static Quaternion Inverse(Quaternion q)

    /// <summary>
    /// Get the inverse of the given Quaternion
    /// </summary>
    /// <param name="q">The Quaternion to invert</param>
    /// <returns>The inverse of the given Quaternion</returns>
    public static Quaternion2 Conjugate(Quaternion2 q)
    {
        Quaternion2 r;
        Conjugate(ref q, out r);
        return r;
    }

    /// <summary>
    /// Get the inverse of the given Quaternion
    /// </summary>
    /// <param name="q">The Quaternion to invert</param>
    /// <param name="result">The inverse of the given Quaternion</param>
    public static void Conjugate(ref Quaternion2 q, out Quaternion2 result)
    {
        var s = q.LengthSquared();
        if (s != 0.0)
        {
            var f = 1.0f / s;
            result = new Quaternion2(
                q.GetVectorPart() * -f,
                q.GetW() * f);
        }
        else
        {
            result = q;
        }
    }

    #endregion

    #region public static Quaternion Normalize(Quaternion q)
    /// <summary>
    /// Scale the given Quaternion to unit length
    /// </summary>
    /// <param name="q">The Quaternion to normalize</param>
    /// <returns>The normalized Quaternion</returns>
    public static Quaternion2 Normalize(Quaternion2 q)
    {
        Quaternion2 r;
        Normalize(ref q, out r);
        return r;
    }

    /// <summary>
    /// Scale the given Quaternion to unit length
    /// </summary>
    /// <param name="q">The Quaternion to normalize</param>
    /// <param name="result">The normalized Quaternion</param>
    public static void Normalize(ref Quaternion2 q, out Quaternion2 result)
    {
        float h = 1.0f / q.Length();

        result = new Quaternion2(
            q.GetVectorPart() * h,
            q.GetW() * h);
    }

    #endregion

    #region public static Quaternion FromAxisAngle(Vector3 axis, float angle)
    /// <summary>
    /// Build a Quaternion from the given axis and angle
    /// </summary>
    /// <param name="axis">The axis to rotate about</param>
    /// <param name="angle">The rotation angle in radians</param>
    /// <returns></returns>
    public static Quaternion2 FromAxisAngle(Vector32 axis, float angle)
    {
        // A zero axis cannot be normalized, so it falls back to no rotation instead of producing
        // NaN.
        if (axis.LengthSquared() == 0.0)
        {
            return Identity;
        }

        Quaternion2 r = Quaternion2.Identity;

        // A rotation by angle θ is stored as (axis·sin(θ/2), cos(θ/2)). Example: 180° about Y
        // gives (0,1,0,0).
        angle *= .5f;
        axis.Normalize();
        r.SetVectorPart(axis * (float)Math.Sin(angle));
        r.SetW((float)Math.Cos(angle));

        // The axis was already normalized, so this final step only trims float rounding.
        return Normalize(r);
    }
    #endregion

    #region public static Quaternion FromRotationMatrix(Matrix4 matrix)
    /// <summary>
    /// Build a Quaternion from the given Matrix
    /// </summary>
    /// <param name="matrix">A Matrix4 containing the Quaternion rotation information.</param>
    /// <returns></returns>
    public static Quaternion2 FromRotationMatrix(Category2 matrix)
    {
        Quaternion2 r;
        FromRotationMatrix(ref matrix, out r);
        return r;
    }

    /// <summary>
    /// Build a Quaternion from the given Matrix
    /// </summary>
    /// <param name="matrix">A Matrix4 containing the Quaternion rotation information.</param>
    /// <param name="result">The resulting Quaternion</param>
    public static void FromRotationMatrix(ref Category2 matrix, out Quaternion2 result)
    {
        var trace = matrix.GetTrace();

        if (trace > 0)
        {
            // s equals 4·w, so w = s/4 and the other components divide by s. For the identity
            // matrix the trace is 3, s = 4 and w = 1.
            float s = (float)Math.Sqrt(trace + 1.0) * 2; // S=4*qw 
            float invS = 1f / s;

            result.w = s * 0.25f;
            result.xyz.X = (matrix.Row2.Y - matrix.Row1.Z) * invS;
            result.xyz.Y = (matrix.Row0.Z - matrix.Row2.X) * invS;
            result.xyz.Z = (matrix.Row1.X - matrix.Row0.Y) * invS;
        }
        else
        {
            // get the largest diagonal idx=0,1,2
            float[] diagonal = { matrix.Row0.X, matrix.Row1.Y, matrix.Row2.Z };
            // Strict > comparisons mean a tie on the largest diagonal entry falls through to a
            // later column; any of them gives a valid square root argument.
            if (diagonal[0] > diagonal[1] && diagonal[0] > diagonal[2])
            { // Column 0: 
                float S = (float)Math.Sqrt(1.0 + matrix.Row0.X - matrix.Row1.Y - matrix.Row2.Z) * 2;
                float invS = 1f / S;

                result.w = (matrix.Row2.Y - matrix.Row1.Z) * invS;
                result.xyz.X = 0.25f * S;
                result.xyz.Y = (matrix.Row0.Y + matrix.Row1.X) * invS;
                result.xyz.Z = (matrix.Row0.Z + matrix.Row2.X) * invS;
            }
            else if (diagonal[1] > diagonal[2])
            { // Column 1: 
                float S = (float)Math.Sqrt(1.0 + matrix.Row1.Y - matrix.Row0.X - matrix.Row2.Z) * 2;
                float invS = 1f / S;

                result.w = (matrix.Row0.Z - matrix.Row2.X) * invS;
                result.xyz.X = (matrix.Row0.Y + matrix.Row1.X) * invS;
                result.xyz.Y = 0.25f * S;
                result.xyz.Z = (matrix.Row1.Z + matrix.Row2.Y) * invS;
            }
            else
            { // Column 2:
                float S = (float)Math.Sqrt(1.0 + matrix.Row2.Z - matrix.Row0.X - matrix.Row1.Y) * 2;
                float invS = 1f / S;

                result.w = (matrix.Row1.X - matrix.Row0.Y) * invS;
                result.xyz.X = (matrix.Row0.Z + matrix.Row2.X) * invS;
                result.xyz.Y = (matrix.Row1.Z + matrix.Row2.Y) * invS;
                result.xyz.Z = 0.25f * S;
            }
        }
    }

    #region public static Quaternion Slerp(Quaternion first, Quaternion second, float blend)

    /// <summary>
    /// Do Spherical linear interpolation between two Quaternions
    /// </summary>
    /// <param name="first">The first Quaternion</param>
    /// <param name="second">The second Quaternion</param>
    /// <param name="blend">The blend factor</param>
    /// <returns>A new Quaternion representing the interpolation of the two arguments</returns>
    public static Quaternion2 Slerp(Quaternion2 first, Quaternion2 second, float blend)
    {
        if (first.LengthSquared() == 0.0)
        {
            if (second.LengthSquared() == 0.0)
            {
                return Identity;
            }
            return second;
        }

        if (second.LengthSquared() == 0.0)
        {
            return first;
        }

        float cosHalfAngle = first.GetW() * second.GetW() + Vector32.Dot(first.GetVectorPart(), second.GetVectorPart());

        // Note that |cos| ≥ 1 returns first without blending, even when the dot product is −1.
        // Rounding can push the sum just past ±1, where Acos would give NaN.
        if (cosHalfAngle >= 1.0 || cosHalfAngle <= -1.0)
        {
            // The orientations are the same, so skip the rest
            // of the calculation and return the first input.
            return first;
        }
        else if (cosHalfAngle < 0.0)
        {
            second.SetVectorPart(-second.GetVectorPart());
            second.SetW(-second.GetW());
            cosHalfAngle = -cosHalfAngle;
        }

        float blendA;
        float blendB;
        // Near cos = 1, sin(halfAngle) approaches 0, and dividing by it loses precision; linear
        // blending followed by normalization is close enough there.
        if (cosHalfAngle < 0.99f)
        {
            // Spherical blending since the orientations differ enough.
            var halfAngle = (float)Math.Acos(cosHalfAngle);
            var oneOverSinHalfAngle = 1 / (float)Math.Sin(halfAngle);
            // Example: halfAngle 90° and blend 0.5 give both weights as sin 45° / sin 90° ≈ 0.707.
            blendA = (float)Math.Sin(halfAngle * (1.0 - blend)) * oneOverSinHalfAngle;
            blendB = (float)Math.Sin((double)halfAngle * blend) * oneOverSinHalfAngle;
        }
        else
        {
            // Use Lerp if they are very close since it's much faster.
            blendA = 1.0f - blend;
            blendB = blend;
        }

        Quaternion2 result = new Quaternion2(blendA * first.GetVectorPart() + blendB * second.GetVectorPart(), (float)((double)blendA * first.GetW() + (double)blendB * second.GetW()));
        // The weighted sum can only be zero for degenerate inputs, and normalizing it would divide
        // by zero, so Identity is returned instead.
        if (result.LengthSquared() > 0.0)
        {
            return Normalize(result);
        }
        return Identity;
    }

    #endregion

    #endregion

    #region operators

    /// <summary>
    /// Add two instances.
    /// </summary>
    /// <param name="left">The left operand of the addition.</param>
    /// <param name="right">The right operand of the addition.</param>
    /// <returns>A new instance containing the added value.</returns>
    public static Quaternion2 operator +(Quaternion2 left, Quaternion2 right)
    {
        left.SetVectorPart(left.GetVectorPart() + right.GetVectorPart());
        left.SetW(left.GetW() + right.GetW());

        return left;
    }

    /// <summary>
    /// Subtract one Quaternion instance from another.
    /// </summary>
    /// <param name="left">The left operand of the subtraction.</param>
    /// <param name="right">The right operand of the subtraction.</param>
    /// <returns>A new instance containing the subtraction of the two instances.</returns>
    public static Quaternion2 operator -(Quaternion2 left, Quaternion2 right)
    {
        left.SetVectorPart(left.GetVectorPart() - right.GetVectorPart());
        left.SetW(left.GetW() - right.GetW());

        return left;
    }

    /// <summary>
    /// Multiply two instances.
    /// </summary>
    /// <param name="left">The left operand of the multiplication.</param>
    /// <param name="right">The right operand of the multiplication.</param>
    /// <returns>A new instance containing the multiplication.</returns>
    public static Quaternion2 operator *(Quaternion2 left, Quaternion2 right)
    {
        // Multiply reads both operands before it writes the new value, so passing left as both
        // input and output is fine here.
        Multiply(ref left, ref right, out left);
        return left;
    }

    /// <summary>
    /// Multiply a Quaternion instance by a scalar.
    /// </summary>
    /// <param name="quaternion">The Quaternion instance to multiply.</param>
    /// <param name="scale">The scalar to multiply with.</param>
    /// <returns>A new Quaternion instance containing the multiplication of the inputs.</returns>
    public static Quaternion2 operator *(Quaternion2 quaternion, float scale)
    {
        Multiply(ref quaternion, scale, out quaternion);
        return quaternion;
    }

    /// <summary>
    /// Multiply a Quaternion instance by a scalar.
    /// </summary>
    /// <param name="scale">The scalar to multiply with.</param>
    /// <param name="quaternion">The Quaternion instance to multiply.</param>
    /// <returns>A new Quaternion instance containing the multiplication of the inputs.</returns>
    public static Quaternion2 operator *(float scale, Quaternion2 quaternion)
    {
        var r = new Quaternion2(quaternion.GetX() * scale, quaternion.GetY() * scale, quaternion.GetZ() * scale, quaternion.GetW() * scale);
        return r;
    }

    /// <summary>
    /// Compares two instances for equality.
    /// </summary>
    /// <param name="left">The first instance.</param>
    /// <param name="right">The second instance.</param>
    /// <returns>True, if the two instances are equal; false otherwise.</returns>
    public static bool operator ==(Quaternion2 left, Quaternion2 right)
    {
        return left.Equals(right);
    }

    /// <summary>
    /// Compares two instances for inequality.
    /// </summary>
    /// <param name="left">The first instance.</param>
    /// <param name="right">The second instance.</param>
    /// <returns>True, if the two instances are not equal; false otherwise.</returns>
    public static bool operator !=(Quaternion2 left, Quaternion2 right)
    {
        return !left.Equals(right);
    }

    /// <summary>
    /// Returns a System.String that represents the current Quaternion.
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        return string.Format("V: {0}, W: {1}", this.GetVectorPart(), this.GetW());
    }

    /// <summary>
    /// Compares this object instance to another object for equality.
    /// </summary>
    /// <param name="other">The other object to be used in the comparison.</param>
    /// <returns>True if both objects are Quaternions of equal value. Otherwise it returns false.</returns>
    public override bool Equals(object other)
    {
        if (!(other is Quaternion2))
        {
            return false;
        }

        return this == (Quaternion2)other;
    }

    /// <summary>
    /// Provides the hash code for this object.
    /// </summary>
    /// <returns>A hash code formed from the bitwise XOR of this objects members.</returns>
    public override int GetHashCode()
    {
        return this.GetVectorPart().GetHashCode() ^ this.GetW().GetHashCode();
    }

    #endregion

    #region IEquatable<Quaternion> Members

    /// <summary>
    /// Compares this Quaternion instance to another Quaternion instance for equality.
    /// </summary>
    /// <param name="other">The other Quaternion.</param>
    /// <returns>True if both instances are equal; false otherwise.</returns>
    public bool Equals(Quaternion2 other)
    {
        // Exact float equality: q and −q describe the same rotation but compare unequal, and NaN
        // components never match.
        return
            this.GetVectorPart() == other.GetVectorPart() &&
            this.GetW() == other.GetW();
    }

    #endregion
}
