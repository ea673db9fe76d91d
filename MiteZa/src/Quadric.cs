using System;

/// <summary>
/// Symmetric quadric error form: a 3x3 matrix A in the six coefficients, a vector b and a constant
/// c, so Evaluate(p) = pᵀAp + 2bᵀp + c.
/// </summary>
internal struct Quadric {
    /// <summary>
    /// Coefficient of the x*x term.
    /// </summary>
    public double Xx;

    /// <summary>
    /// Coefficient of the x*y term.
    /// </summary>
    public double Xy;

    /// <summary>
    /// Coefficient of the x*z term.
    /// </summary>
    public double Xz;

    /// <summary>
    /// Coefficient of the y*y term.
    /// </summary>
    public double Yy;

    /// <summary>
    /// Coefficient of the y*z term.
    /// </summary>
    public double Yz;

    /// <summary>
    /// Coefficient of the z*z term.
    /// </summary>
    public double Zz;

    /// <summary>
    /// Linear coefficient for x.
    /// </summary>
    public double LinearX;

    /// <summary>
    /// Linear coefficient for y.
    /// </summary>
    public double LinearY;

    /// <summary>
    /// Linear coefficient for z.
    /// </summary>
    public double LinearZ;

    /// <summary>
    /// Constant term.
    /// </summary>
    public double Constant;

    /// <summary>
    /// Quadric with all coefficients zero.
    /// </summary>
    public static readonly Quadric Zero;

    /// <summary>
    /// Constructs a new instance from plane.
    /// </summary>
    /// <param name="normal">The plane normal.</param>
    /// <param name="point">A point on the plane.</param>
    public Quadric(ref Point3D normal, ref Point3D point) {
        // For a plane with unit normal n through point p, A = nnᵀ, b = -(nnᵀ)p, c = pᵀnnᵀp, so
        // Evaluate gives the squared distance to the plane.
        Xx = normal.X * normal.X;
        Xy = normal.X * normal.Y;
        Xz = normal.X * normal.Z;
        Yy = normal.Y * normal.Y;
        Yz = normal.Y * normal.Z;
        Zz = normal.Z * normal.Z;
        LinearX = 0.0;
        LinearY = 0.0;
        LinearZ = 0.0;
        Constant = 0.0;

        // Multiply needs the matrix terms already set, so this must follow their assignment; the
        // linear and constant fields are zeroed first only because a struct constructor must
        // assign every field before calling a member.
        Point3D transformed = Multiply(ref point);
        LinearX = -transformed.X;
        LinearY = -transformed.Y;
        LinearZ = -transformed.Z;
        // Example: n=(0,0,1), p=(0,0,2) gives Zz=1, LinearZ=-2, Constant=4; at z=5: 25-20+4=9=3².
        Point3D.Dot(ref point, ref transformed, out Constant);
    }

    /// <summary>
    /// Initializes a new instance as the sum of two quadrics.
    /// </summary>
    /// <param name="first">The first quadric.</param>
    /// <param name="second">The second quadric.</param>
    public Quadric(ref Quadric first, ref Quadric second) {
        // Summing two quadrics gives the total error over both planes.
        Xx = first.Xx + second.Xx;
        Xy = first.Xy + second.Xy;
        Xz = first.Xz + second.Xz;
        Yy = first.Yy + second.Yy;
        Yz = first.Yz + second.Yz;
        Zz = first.Zz + second.Zz;
        LinearX = first.LinearX + second.LinearX;
        LinearY = first.LinearY + second.LinearY;
        LinearZ = first.LinearZ + second.LinearZ;
        Constant = first.Constant + second.Constant;
    }

    Point3D Multiply(ref Point3D point) {
        double x, y, z;
        x = Xx * point.X + Xy * point.Y + Xz * point.Z;
        y = Xy * point.X + Yy * point.Y + Yz * point.Z;
        z = Xz * point.X + Yz * point.Y + Zz * point.Z;

        return new Point3D(x, y, z);
    }
    /// <summary>
    /// Adds another quadric scaled by a factor.
    /// </summary>
    /// <param name="factor">The scale factor.</param>
    /// <param name="other">The quadric to add.</param>
    public void AddScaled(double factor, ref Quadric other) {
        Xx += factor * other.Xx;
        Xy += factor * other.Xy;
        Xz += factor * other.Xz;
        Yy += factor * other.Yy;
        Yz += factor * other.Yz;
        Zz += factor * other.Zz;
        LinearX += factor * other.LinearX;
        LinearY += factor * other.LinearY;
        LinearZ += factor * other.LinearZ;
        Constant += factor * other.Constant;
    }

    /// <summary>
    /// Evaluates the quadric at a point.
    /// </summary>
    /// <param name="point">The point.</param>
    /// <returns>System.Double.</returns>
    public double Evaluate(ref Point3D point) {
        double x, y, z;
        x = Xx * point.X + Xy * point.Y + Xz * point.Z;
        y = Xy * point.X + Yy * point.Y + Yz * point.Z;
        z = Xz * point.X + Yz * point.Y + Zz * point.Z;

        // Linear terms are doubled because b appears once for each side of the symmetric form.
        return (point.X * x + point.Y * y + point.Z * z + 2.0 * (point.X * LinearX + point.Y * LinearY + point.Z * LinearZ) + Constant);
    }

    /// <summary>
    /// Finds the stationary point of the quadric.
    /// </summary>
    /// <param name="point">The point.</param>
    /// <param name="epsilon">The epsilon.</param>
    /// <returns>System.Boolean.</returns>
    public bool TryFindOptimum(ref Point3D point, double epsilon) {
        double m00, det;
        // The s terms are cofactors of the symmetric A; s10 and s20 hold the (1,1) and (2,2)
        // entries, and s01, s02, s11 cover the off-diagonal ones.
        double s00 = Zz * Yy - Yz * Yz;
        double s01 = Xz * Yz - Zz * Xy;
        double s02 = Xy * Yz - Xz * Yy;

        double s10 = Zz * Xx - Xz * Xz;
        double s11 = Xy * Xz - Xx * Yz;

        double s20 = Xx * Yy - Xy * Xy;

        m00 = Xx * s00 + Xy * s01 + Xz * s02;
        // The determinant threshold is 1000 times epsilon; flat or degenerate sets of planes, such
        // as one plane or parallel planes, fall below it.
        if (Math.Abs(m00) > 1000.0 * epsilon) {
            det = 1.0 / m00;

            s00 *= det;
            s01 *= det;
            s02 *= det;
            s10 *= det;
            s11 *= det;
            s20 *= det;

            double i03 = s00 * LinearX + s01 * LinearY + s02 * LinearZ;
            double i13 = s01 * LinearX + s10 * LinearY + s11 * LinearZ;
            double i23 = s02 * LinearX + s11 * LinearY + s20 * LinearZ;
            point = new Point3D(-i03, -i13, -i23);

            return true;
        } else {
            return false;
        }
    }
}
