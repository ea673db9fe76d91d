/*
 * Represents a quaternion as a Point3D vector part (x, y, z) plus a scalar w, with conversions
 * from axis-angle and rotation matrices, a conversion back to axis-angle, Hamilton products,
 * inversion and spherical interpolation. Most static operations come in two forms, one returning a
 * value and one taking ref/out parameters, with the same arithmetic, and the operators call
 * through them. Instance mutators such as Normalize, NegateW and the setters change the struct in
 * place, so they affect only the variable they are called on. FromAxisAngle and the Normalize
 * methods rescale to unit length, and Slerp does so on its interpolating path; Add, Subtract,
 * Scale and the products do not rescale.
 */
using System;

public struct Quaternion : IEquatable<Quaternion> {
	private Point3D vector;
	private double scalar;

	public Quaternion(Point3D vector, double w) {
		this.vector = vector;
		scalar = w;
	}

	public Quaternion(double x, double y, double z, double w) {
		this = new Quaternion(new Point3D(x, y, z), w);
	}

	/// <summary>
	/// Zero vector and w = 1, which encodes a rotation by angle 0.
	/// </summary>
	public static readonly Quaternion Identity = new Quaternion(0.0, 0.0, 0.0, 1.0);

	/// <summary>
	/// ReadVector and AssignVector only forward to GetVector and SetVector, so both pairs read and
	/// write the same field.
	/// </summary>
	public Point3D ReadVector() {
		return GetVector();
	}

	public void AssignVector(Point3D value) {
		SetVector(value);
	}

	public Point3D GetVector() {
		return vector;
	}

	public void SetVector(Point3D value) {
		vector = value;
	}

	public double GetX() {
		return vector.X;
	}

	public void SetX(double value) {
		vector.X = value;
	}

	public double GetY() {
		return vector.Y;
	}

	public void SetY(double value) {
		vector.Y = value;
	}

	public double GetZ() {
		return vector.Z;
	}

	public void SetZ(double value) {
		vector.Z = value;
	}

	public double GetW() {
		return scalar;
	}

	public void SetW(double value) {
		scalar = value;
	}

	public void ToAxisAngle(out Point3D axis, out double angle) {
		AxisAngle result = ToAxisAngle();
		axis = result.GetAxis();
		angle = result.Angle;
	}

	/// <summary>
	/// Works on a copy, so this quaternion is left as it is. The copy is normalized only when |w|
	/// &gt; 1, which keeps Acos inside its domain; a non-unit quaternion with |w| ≤ 1 is used
	/// unscaled. Example: w = 0.7071 with vector (0, 0, 0.7071) gives angle 2·acos(0.7071) = π/2,
	/// den 0.7071 and axis (0, 0, 1).
	/// </summary>
	public AxisAngle ToAxisAngle() {
		Quaternion q = this;
		if (Math.Abs(q.GetW()) > 1.0) {
			q.Normalize();
		}
		AxisAngle result = default(AxisAngle);
		result.Angle = 2.0 * Math.Acos(q.GetW());
		// den is sin(angle/2), computed in float precision. At or below about 1e-4 the angle is
		// near 0 or 2π and the vector carries no usable direction, so UnitX is used instead of
		// dividing by almost zero.
		float den = (float)Math.Sqrt(1.0 - q.GetW() * q.GetW());
		result.SetAxis(den <= 9.99999974737875E-05 ? Point3D.UnitX : q.GetVector() / (double)den);
		return result;
	}

	public double Magnitude() {
		return Math.Sqrt(GetW() * GetW() + GetVector().LengthSquared());
	}

	public double MagnitudeSquared() {
		return GetW() * GetW() + GetVector().LengthSquared();
	}

	public Quaternion Normalized() {
		Quaternion q = this;
		q.Normalize();
		return q;
	}

	/// <summary>
	/// Flips only w. For a unit quaternion, (v, −w) is the negated conjugate, so it represents the
	/// inverse rotation.
	/// </summary>
	public void NegateW() {
		SetW(-GetW());
	}

	public Quaternion NegatedWCopy() {
		Quaternion q = this;
		q.NegateW();
		return q;
	}

	/// <summary>
	/// Scales all four components by 1/magnitude. A zero quaternion gives an infinite scale and NaN
	/// components, so Inverse and Slerp test for zero length before they divide.
	/// </summary>
	public void Normalize() {
		double scale = 1.0 / Magnitude();
		SetVector(GetVector() * scale);
		SetW(GetW() * scale);
	}

	public void NegateVector() {
		SetVector(-GetVector());
	}

	public static Quaternion Add(Quaternion left, Quaternion right) {
		return new Quaternion(left.GetVector() + right.GetVector(), left.GetW() + right.GetW());
	}

	public static void Add(ref Quaternion left, ref Quaternion right, out Quaternion result) {
		result = new Quaternion(left.GetVector() + right.GetVector(), left.GetW() + right.GetW());
	}

	public static Quaternion Subtract(Quaternion left, Quaternion right) {
		return new Quaternion(left.GetVector() - right.GetVector(), left.GetW() - right.GetW());
	}

	public static void Subtract(ref Quaternion left, ref Quaternion right, out Quaternion result) {
		result = new Quaternion(left.GetVector() - right.GetVector(), left.GetW() - right.GetW());
	}

	/// <summary>
	/// Hamilton product: vector = r.w·l.v + l.w·r.v + l.v × r.v, and w = l.w·r.w − l.v·r.v. The
	/// cross term makes the order matter. Example: i·j, with l = (1,0,0,0) and r = (0,1,0,0), gives
	/// (0,0,1,0) = k, while j·i gives −k.
	/// </summary>
	public static Quaternion Multiply(Quaternion left, Quaternion right) {
		return new Quaternion(right.GetW() * left.GetVector() + left.GetW() * right.GetVector() + Point3D.Cross(left.GetVector(), right.GetVector()), left.GetW() * right.GetW() - Point3D.Dot(left.GetVector(), right.GetVector()));
	}

	public static void Multiply(ref Quaternion left, ref Quaternion right, out Quaternion result) {
		result = new Quaternion(right.GetW() * left.GetVector() + left.GetW() * right.GetVector() + Point3D.Cross(left.GetVector(), right.GetVector()), left.GetW() * right.GetW() - Point3D.Dot(left.GetVector(), right.GetVector()));
	}

	/// <summary>
	/// Uses the same formula as Multiply; the * operator goes through this method, so all three
	/// give identical results.
	/// </summary>
	public static Quaternion Product(Quaternion left, Quaternion right) {
		Quaternion result;
		Product(ref left, ref right, out result);
		return result;
	}

	public static void Product(ref Quaternion left, ref Quaternion right, out Quaternion result) {
		result = new Quaternion(right.GetW() * left.GetVector() + left.GetW() * right.GetVector() + Point3D.Cross(left.GetVector(), right.GetVector()), left.GetW() * right.GetW() - Point3D.Dot(left.GetVector(), right.GetVector()));
	}

	/// <summary>
	/// Multiplies every component, w included, so the rotation stays the same but the magnitude
	/// changes.
	/// </summary>
	public static void Scale(ref Quaternion quaternion, double scale, out Quaternion result) {
		result = new Quaternion(quaternion.GetX() * scale, quaternion.GetY() * scale, quaternion.GetZ() * scale, quaternion.GetW() * scale);
	}

	public static Quaternion Scale(Quaternion quaternion, double scale) {
		return new Quaternion(quaternion.GetX() * scale, quaternion.GetY() * scale, quaternion.GetZ() * scale, quaternion.GetW() * scale);
	}

	/// <summary>
	/// Negates only the vector part; for a unit quaternion this is the inverse rotation.
	/// </summary>
	public static Quaternion Conjugate(Quaternion quaternion) {
		return new Quaternion(-quaternion.GetVector(), quaternion.GetW());
	}

	public static void Conjugate(ref Quaternion quaternion, out Quaternion result) {
		result = new Quaternion(-quaternion.GetVector(), quaternion.GetW());
	}

	public static Quaternion Inverse(Quaternion quaternion) {
		Quaternion result;
		Inverse(ref quaternion, out result);
		return result;
	}

	/// <summary>
	/// Inverse is the conjugate divided by the squared magnitude. Example: (0,0,0,2) has squared
	/// magnitude 4, so the result is (0,0,0,0.5). A zero quaternion is returned unchanged instead
	/// of dividing by zero.
	/// </summary>
	public static void Inverse(ref Quaternion quaternion, out Quaternion result) {
		double lengthSquared = quaternion.MagnitudeSquared();
		if (lengthSquared != 0.0) {
			double inverse = 1.0 / lengthSquared;
			result = new Quaternion(quaternion.GetVector() * -inverse, quaternion.GetW() * inverse);
			return;
		}
		result = quaternion;
	}

	public static Quaternion Normalize(Quaternion quaternion) {
		Quaternion result;
		Normalize(ref quaternion, out result);
		return result;
	}

	public static void Normalize(ref Quaternion quaternion, out Quaternion result) {
		double scale = 1.0 / quaternion.Magnitude();
		result = new Quaternion(quaternion.GetVector() * scale, quaternion.GetW() * scale);
	}

	/// <summary>
	/// A zero-length axis gives Identity. Otherwise the half angle is used. Example: axis (0,0,2)
	/// with angle π becomes axis (0,0,1) and half angle π/2, giving vector (0,0,1) and w = cos(π/2)
	/// ≈ 0.
	/// </summary>
	public static Quaternion FromAxisAngle(Point3D axis, double angle) {
		if (axis.LengthSquared() == 0.0) {
			return Identity;
		}
		Quaternion result = Identity;
		angle *= 0.5;
		axis.Normalize();
		result.SetVector(axis * Math.Sin(angle));
		result.SetW(Math.Cos(angle));
		// The normalized axis times sin, together with cos, already has unit length, so this last
		// step only trims rounding error.
		return Normalize(result);
	}

	public static Quaternion FromRotationMatrix(RotationMatrix matrix) {
		Quaternion result;
		FromRotationMatrix(ref matrix, out result);
		return result;
	}

	/// <summary>
	/// Picks the largest of the trace and the diagonal entries so that the square root, and
	/// therefore the divisor s, stays well away from zero. On the trace path s = 4w. Example: the
	/// identity matrix has trace 3, so s = 4, w = 1 and the vector is 0. Every branch assigns all
	/// four fields of the out result.
	/// </summary>
	public static void FromRotationMatrix(ref RotationMatrix matrix, out Quaternion result) {
		double trace = matrix.Trace();
		if (trace > 0.0) {
			double s = Math.Sqrt(trace + 1.0) * 2.0;
			double invS = 1.0 / s;
			result.scalar = s * 0.25;
			result.vector.X = (matrix.Row2.Y - matrix.Row1.Z) * invS;
			result.vector.Y = (matrix.Row0.Z - matrix.Row2.X) * invS;
			result.vector.Z = (matrix.Row1.X - matrix.Row0.Y) * invS;
			return;
		}
		double m00 = matrix.Row0.X;
		double m11 = matrix.Row1.Y;
		double m22 = matrix.Row2.Z;
		// Example: a 180° turn about X has diagonal (1, −1, −1) and trace −1, so this branch runs.
		// s = √4·2 = 4, x = 1, and the zero off-diagonal terms give y = z = w = 0.
		if (m00 > m11 && m00 > m22) {
			double s = Math.Sqrt(1.0 + m00 - m11 - m22) * 2.0;
			double invS = 1.0 / s;
			result.scalar = (matrix.Row2.Y - matrix.Row1.Z) * invS;
			result.vector.X = s * 0.25;
			result.vector.Y = (matrix.Row0.Y + matrix.Row1.X) * invS;
			result.vector.Z = (matrix.Row0.Z + matrix.Row2.X) * invS;
			return;
		}
		if (m11 > m22) {
			double s = Math.Sqrt(1.0 + m11 - m00 - m22) * 2.0;
			double invS = 1.0 / s;
			result.scalar = (matrix.Row0.Z - matrix.Row2.X) * invS;
			result.vector.X = (matrix.Row0.Y + matrix.Row1.X) * invS;
			result.vector.Y = s * 0.25;
			result.vector.Z = (matrix.Row1.Z + matrix.Row2.Y) * invS;
			return;
		}
		double sz = Math.Sqrt(1.0 + m22 - m00 - m11) * 2.0;
		double invSz = 1.0 / sz;
		result.scalar = (matrix.Row1.X - matrix.Row0.Y) * invSz;
		result.vector.X = (matrix.Row0.Z + matrix.Row2.X) * invSz;
		result.vector.Y = (matrix.Row1.Z + matrix.Row2.Y) * invSz;
		result.vector.Z = sz * 0.25;
	}

	/// <summary>
	/// If both inputs have zero length, Identity is returned; if only one does, the other is
	/// returned unchanged and not normalized.
	/// </summary>
	public static Quaternion Slerp(Quaternion from, Quaternion to, double blend) {
		if (from.MagnitudeSquared() == 0.0) {
			if (to.MagnitudeSquared() == 0.0) {
				return Identity;
			}
			return to;
		}
		if (to.MagnitudeSquared() == 0.0) {
			return from;
		}
		double cosHalfAngle = from.GetW() * to.GetW() + Point3D.Dot(from.GetVector(), to.GetVector());
		// The 4D dot product is the cosine of the half angle only for unit inputs. At ±1 the
		// inputs are the same rotation and sin(halfAngle) would be 0, so from is returned.
		if (cosHalfAngle >= 1.0 || cosHalfAngle <= -1.0) {
			return from;
		}
		// Flipping the sign of to keeps the same rotation but makes the path take the shorter arc.
		if (cosHalfAngle < 0.0) {
			to.SetVector(-to.GetVector());
			to.SetW(-to.GetW());
			cosHalfAngle = -cosHalfAngle;
		}
		double blendFrom;
		double blendTo;
		// Below 0.99 the spherical weights sin((1−t)θ)/sinθ and sin(tθ)/sinθ are used; closer
		// inputs fall back to linear weights, which avoids dividing by a tiny sine. Example: from
		// Identity to a 90° turn about z (0,0,0.7071,0.7071) at t = 0.5, θ = π/4 and both weights
		// are 0.5412, giving (0,0,0.3827,0.9239), a 45° turn.
		if (cosHalfAngle < 0.990000009536743) {
			double halfAngle = Math.Acos(cosHalfAngle);
			double oneOverSin = 1.0 / Math.Sin(halfAngle);
			blendFrom = Math.Sin(halfAngle * (1.0 - blend)) * oneOverSin;
			blendTo = Math.Sin(halfAngle * blend) * oneOverSin;
		}
		else {
			blendFrom = 1.0 - blend;
			blendTo = blend;
		}
		Quaternion result = new Quaternion(blendFrom * from.GetVector() + blendTo * to.GetVector(), blendFrom * from.GetW() + blendTo * to.GetW());
		// The blended result is normalized; if it has zero length, Identity is returned.
		if (result.MagnitudeSquared() > 0.0) {
			return Normalize(result);
		}
		return Identity;
	}

	/// <summary>
	/// The parameters are struct copies, so changing left here leaves the caller's value untouched.
	/// </summary>
	public static Quaternion operator +(Quaternion left, Quaternion right) {
		left.SetVector(left.GetVector() + right.GetVector());
		left.SetW(left.GetW() + right.GetW());
		return left;
	}

	public static Quaternion operator -(Quaternion left, Quaternion right) {
		left.SetVector(left.GetVector() - right.GetVector());
		left.SetW(left.GetW() - right.GetW());
		return left;
	}

	public static Quaternion operator *(Quaternion left, Quaternion right) {
		// left is both the input and the out target. This works because Product builds the whole
		// new Quaternion before it assigns the result.
		Product(ref left, ref right, out left);
		return left;
	}

	public static Quaternion operator *(Quaternion quaternion, double scale) {
		Scale(ref quaternion, scale, out quaternion);
		return quaternion;
	}

	public static Quaternion operator *(double scale, Quaternion quaternion) {
		return new Quaternion(quaternion.GetX() * scale, quaternion.GetY() * scale, quaternion.GetZ() * scale, quaternion.GetW() * scale);
	}

	/// <summary>
	/// Compares components exactly, with no tolerance, so q and −q, which represent the same
	/// rotation, compare unequal.
	/// </summary>
	public static bool operator ==(Quaternion left, Quaternion right) {
		return left.Equals(right);
	}

	public static bool operator !=(Quaternion left, Quaternion right) {
		return !left.Equals(right);
	}

	public override string ToString() {
		return string.Format(StringPool.GetString(313717756), GetVector(), GetW());
	}

	public override bool Equals(object obj) {
		if (obj is Quaternion) {
			return this == (Quaternion)obj;
		}
		return false;
	}

	/// <summary>
	/// XORs the hash of the vector with the hash of w, matching the component-wise test in Equals.
	/// </summary>
	public override int GetHashCode() {
		return GetVector().GetHashCode() ^ GetW().GetHashCode();
	}

	public bool Equals(Quaternion other) {
		if (!(GetVector() == other.GetVector())) {
			return false;
		}
		return GetW() == other.GetW();
	}
}
