/// <summary>
/// A 4x4 matrix of doubles given row by row, used for the in-circle test of the triangulation.
/// </summary>
internal struct Matrix43
{
    private readonly double[] cells;

    public Matrix43(double m11, double m12, double m13, double m14,
                    double m21, double m22, double m23, double m24,
                    double m31, double m32, double m33, double m34,
                    double m41, double m42, double m43, double m44)
    {
        cells = new double[] { m11, m12, m13, m14, m21, m22, m23, m24, m31, m32, m33, m34, m41, m42, m43, m44 };
    }

    public double this[int row, int column] => cells[row * 4 + column];

    /// <summary>
    /// Expands along the first row into 3x3 minors.
    /// </summary>
    public double Determinant()
    {
        double result = 0d;
        for (int column = 0; column < 4; column++)
        {
            double minor = Minor3(column);
            result += ((column % 2 == 0) ? 1d : -1d) * this[0, column] * minor;
        }
        return result;
    }

    private double Minor3(int skipColumn)
    {
        double[] m = new double[9];
        int k = 0;
        for (int row = 1; row < 4; row++)
        {
            for (int column = 0; column < 4; column++)
            {
                if (column != skipColumn)
                {
                    m[k++] = this[row, column];
                }
            }
        }
        return m[0] * (m[4] * m[8] - m[5] * m[7]) - m[1] * (m[3] * m[8] - m[5] * m[6]) + m[2] * (m[3] * m[7] - m[4] * m[6]);
    }
}
