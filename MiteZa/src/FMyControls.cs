/*
 * Holds three separate pieces: a WinForms control that paints a one-pixel horizontal rule through
 * its vertical middle, a glyph that draws a fixed icon, and a row-major 2×2 float matrix value
 * type. SeparatorLine routes each color change through SetLineColor, which rebuilds the pen that
 * OnPaint draws with. Its interface getters and setters map onto the control's own Name, Enabled,
 * Visible, size and location. Matrix2x2 implements each operation once as a static ref/out method
 * and wraps it in by-value overloads and operators.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

#pragma warning disable

/// <summary>
/// Only note, stateCode and kind have their own storage; the other interface members read and write
/// control properties. Order is Height, Depth is Width, GroupId is Location.X, ParentId is
/// Location.Y, IsVisible is Enabled and IsLocked is Visible, so changing Order resizes the control.
/// </summary>
public sealed class SeparatorLine : Control, IColorHolder, INamedObject
{
    private System.Drawing.Color lineColor;
    /// <summary>
    /// Replaced on each SetLineColor call and disposed in Dispose; OnPaint draws with whichever pen
    /// is current.
    /// </summary>
    private System.Drawing.Pen linePen;
    private string note;
    private int stateCode;
    private int kind;

    public SeparatorLine()
    {
        // Starts with a light gray (220, 220, 220) line and leaves Name, size, anchor and state
        // code at their control defaults.
        SetLineColor(System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(220)))), ((int)(((byte)(220))))));
        // With Opaque set, the control does not paint its background, so OnPaint draws only the
        // line.
        SetStyle(ControlStyles.Opaque, true);
    }

    public SeparatorLine(SkiaSharp.SKColor oColor, int iZIndex = 1)
    {
        // The z-index argument is only stored as the state code. Height is set to 10 and then to
        // 15 by SetOrder, so the control ends 15 high and 100 wide, stretching horizontally with
        // its parent because of the left and right anchors.
        SetName(Guid.NewGuid().ToString());
        SetStateCode(iZIndex);
        SetColor(oColor);

        Anchor = AnchorStyles.Left | AnchorStyles.Right;
        Height = 10;
        Width = 100;
        SetOrder(15);
        SetStyle(ControlStyles.Opaque, true);
    }

    public System.Drawing.Color GetLineColor()
    {
        return lineColor;
    }

    public void SetLineColor(System.Drawing.Color value)
    {
        lineColor = value;
        // Inset alignment keeps the one-pixel stroke inside the drawn bounds, and Refresh repaints
        // at once so the new color shows immediately.
        linePen = new System.Drawing.Pen(lineColor, 1);
        linePen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
        this.Refresh();
    }

    /// <summary>
    /// SkiaSharp colors are converted to and from System.Drawing colors, so the stored value is a
    /// System.Drawing.Color.
    /// </summary>
    public SkiaSharp.SKColor GetColor() => BitmapExtensions.ToSkColor(GetLineColor());
    public void SetColor(SkiaSharp.SKColor value) => SetLineColor(BitmapExtensions.ToColor(value));

    protected override void Dispose(bool disposing)
    {
        // The pen is released only on managed disposal; clearing the field keeps a second Dispose
        // call from disposing it again.
        if (disposing && linePen != null)
        {
            linePen.Dispose();
            linePen = null;
        }
        base.Dispose(disposing);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        // The y coordinate uses integer division: with Height 15 the line runs at y 7, from x 0 to
        // Width.
        e.Graphics.DrawLine(linePen, 0, this.Height / 2, this.Width, this.Height / 2);
        base.OnPaint(e);
    }

    public string GetName() => this.Name;
    public void SetName(string value) => this.Name = value;
    public string GetNote() => note;
    public void SetNote(string value) => note = value;
    public bool GetIsVisible() => this.Enabled;
    public void SetIsVisible(bool value) => this.Enabled = value;
    public int GetOrder() => this.Height;
    public void SetOrder(int value) => this.Height = value;
    public int GetDepth() => this.Width;
    public void SetDepth(int value) => this.Width = value;
    public bool GetIsLocked() => this.Visible;
    public void SetIsLocked(bool value) => this.Visible = value;
    public int GetParentId() => this.Location.Y;
    public void SetParentId(int value) => this.Location = new System.Drawing.Point(this.Location.X, value);
    public int GetGroupId() => this.Location.X;
    public void SetGroupId(int value) => this.Location = new System.Drawing.Point(value, this.Location.Y);
    public int GetStateCode() => stateCode;
    public void SetStateCode(int value) => stateCode = value;
    public object GetTag() => this.Tag;
    public void SetTag(object value) => this.Tag = value;
    public int GetKind() => kind;
    public void SetKind(int value) => kind = value;
}

sealed class ActionView : GlyphRenderer
{
    protected override void Initialize()
    {
        // Every stroke below uses this one color, and all coordinates lie between 0 and 1.
        SkiaSharp.SKColor oCol = LinkColor();

        DrawArcStroke(oCol, 0.2f, 0.2f, 0.6f, 0.6f, 180, 180, 3.0f);
        // A vertical stroke at x 0.8 from y 0.5 to y 0.8, 3 units thick like the arc.
        DrawLine(0.8f, 0.5f, 0.8f, 0.8f, oCol, 3f);

        // A triangle whose top edge runs along y 0.5 from x 0 to x 0.4, with its apex at (0.2,
        // 0.8).
        var task = new SkiaSharp.SKPoint[]
        {
           new SkiaSharp.SKPoint(0.4f, 0.5f),
           new SkiaSharp.SKPoint(0f, 0.5f),
           new SkiaSharp.SKPoint(0.2f, 0.8f),
        };

        DrawPolygon(task, oCol, false, "#fb3041", 1.0f);

    }
}

/// <summary>
/// Row1 holds M11 and M12 and Row2 holds M21 and M22; the column, diagonal and element accessors
/// read or write across both rows. Because this is a mutable struct, a setter called on a copy,
/// such as the static readonly Identity field, changes only that copy.
/// </summary>
public struct Matrix2x2 : IEquatable<Matrix2x2>
{
    public Vector2 Row1;
    public Vector2 Row2;
    public Matrix2x2(Vector2 row1, Vector2 row2)
    {
        Row1 = row1;
        Row2 = row2;
    }
    public Matrix2x2(float m11, float m12
                    , float m21, float m22)
    {
        Row1 = new Vector2(m11, m12);
        Row2 = new Vector2(m21, m22);
    }
    public static readonly Matrix2x2 Identity = new Matrix2x2(Vector2.UnitRight, Vector2.UnitUp);
    public static readonly Matrix2x2 Ones = new Matrix2x2(Vector2.Zero, Vector2.Zero);
    public float Determinant()
    {
        // Computes M11·M22 − M12·M21; for rows (2, 1) and (1, 3) that is 2·3 − 1·1 = 5.
        return Row1.X * Row2.Y - Row1.Y * Row2.X;
    }
    public Vector2 GetColumn1()
    {
        return new Vector2(Row1.X, Row2.X);
    }
    public void SetColumn1(Vector2 value)
    {
        Row1.X = value.X;
        Row2.X = value.Y;
    }
    public Vector2 GetColumn2()
    {
        return new Vector2(Row1.Y, Row2.Y);
    }
    public void SetColumn2(Vector2 value)
    {
        Row1.Y = value.X;
        Row2.Y = value.Y;
    }
    public float GetM11()
    {
        return this.Row1.X;
    }
    public void SetM11(float value)
    {
        Row1.X = value;
    }

    public float GetM12()
    {
        return this.Row1.Y;
    }
    public void SetM12(float value)
    {
        Row1.Y = value;
    }

    public float GetM21()
    {
        return this.Row2.X;
    }
    public void SetM21(float value)
    {
        Row2.X = value;
    }

    public float GetM22()
    {
        return this.Row2.Y;
    }
    public void SetM22(float value)
    {
        Row2.Y = value;
    }
    public Vector2 GetDiagonal()
    {
        return new Vector2(Row1.X, Row2.Y);
    }
    public void SetDiagonal(Vector2 value)
    {
        Row1.X = value.X;
        Row2.Y = value.Y;
    }
    public float Trace()
    {
        return Row1.X + Row2.Y;
    }
    public float this[int row, int column]
    {
        get
        {
            // The row picks Row1 or Row2. The column index is passed on to the Vector2 indexer, so
            // that indexer handles an out-of-range column, not the message below.
            if (row == 0)
                return Row1[column];
            if (row == 1)
                return Row2[column];
            throw new IndexOutOfRangeException("You tried to access this matrix at: (" + row + ", " + column + ")"
                                                + " This matrix only has indices from (0, 0) to (1, 1)");
        }
        set
        {
            if (row == 0)
                Row1[column] = value;
            else if (row == 1)
                Row2[column] = value;
            else
                throw new IndexOutOfRangeException("You tried to access this matrix at: (" + row + ", " + column + ")"
                                                + " This matrix only has indices from (0, 0) to (1, 1)");
        }
    }
    public void TransposeInPlace()
    {
        // Goes through the by-value Transpose overload, which works on a copy of this, then
        // assigns the whole struct back.
        this = Transpose(this);
    }
    public void InvertInPlace()
    {
        // Invert throws when the determinant is exactly zero; the assignment is then never
        // reached, so the matrix stays unchanged.
        this = Invert(this);
    }
    public static void CreateRotation(float angle, out Matrix2x2 result)
    {
        // Rows come out as (cos, sin) and (−sin, cos); for an angle of π/2 radians that is (0, 1)
        // and (−1, 0), up to float rounding.
        var cos = (float)Math.Cos(angle);
        var sin = (float)Math.Sin(angle);

        result.Row1.X = cos;
        result.Row1.Y = sin;
        result.Row2.X = -sin;
        result.Row2.Y = cos;
    }
    public static Matrix2x2 CreateRotation(float angle)
    {
        CreateRotation(angle, out Matrix2x2 result);
        return result;
    }
    public static void CreateScale(float scale, out Matrix2x2 result)
    {
        result.Row1.X = scale;
        result.Row1.Y = 0;

        result.Row2.X = 0;
        result.Row2.Y = scale;
    }
    public static Matrix2x2 CreateScale(float scale)
    {
        CreateScale(scale, out Matrix2x2 result);
        return result;
    }

    public static void CreateScale(Vector2 scale, out Matrix2x2 result)
    {
        result.Row1.X = scale.X;
        result.Row1.Y = 0;

        result.Row2.X = 0;
        result.Row2.Y = scale.Y;
    }
    public static Matrix2x2 CreateScale(Vector2 scale)
    {
        CreateScale(scale, out Matrix2x2 result);
        return result;
    }
    public static void CreateScale(float scaleX, float scaleY, out Matrix2x2 result)
    {
        result.Row1.X = scaleX;
        result.Row1.Y = 0;

        result.Row2.X = 0;
        result.Row2.Y = scaleY;
    }
    public static Matrix2x2 CreateScale(float scaleX, float scaleY)
    {
        CreateScale(scaleX, scaleY, out Matrix2x2 result);
        return result;
    }
    public static void Scale(ref Matrix2x2 left, float scalar, out Matrix2x2 result)
    {
        // Multiplies all four elements by the scalar; the * operators with a float on either side
        // route here.
        result.Row1.X = left.Row1.X * scalar;
        result.Row1.Y = left.Row1.Y * scalar;

        result.Row2.X = left.Row2.X * scalar;
        result.Row2.Y = left.Row2.Y * scalar;
    }
    public static Matrix2x2 Scale(Matrix2x2 left, float right)
    {
        Scale(ref left, right, out Matrix2x2 result);
        return result;
    }
    public static void Multiply(ref Matrix2x2 left, ref Matrix2x2 right, out Matrix2x2 result)
    {
        // All inputs are copied to locals before any result element is written, so one variable
        // can be passed as left, right and result.
        float lM11 = left.Row1.X,
            lM12 = left.Row1.Y,
            lM21 = left.Row2.X,
            lM22 = left.Row2.Y,
            rM11 = right.Row1.X,
            rM12 = right.Row1.Y,
            rM21 = right.Row2.X,
            rM22 = right.Row2.Y;

        // Each result element is a row of left times a column of right: (1, 2; 3, 4)·(5, 6; 7, 8)
        // gives rows (19, 22) and (43, 50).
        result.Row1.X = (lM11 * rM11) + (lM12 * rM21);
        result.Row1.Y = (lM11 * rM12) + (lM12 * rM22);
        result.Row2.X = (lM21 * rM11) + (lM22 * rM21);
        result.Row2.Y = (lM21 * rM12) + (lM22 * rM22);
    }

    public static Matrix2x2 Multiply(Matrix2x2 left, Matrix2x2 right)
    {
        Multiply(ref left, ref right, out Matrix2x2 result);
        return result;
    }
    public static void Add(ref Matrix2x2 left, ref Matrix2x2 right, out Matrix2x2 result)
    {
        // Each result element reads only the same position of the inputs, so one variable can
        // serve as both input and result.
        result.Row1.X = left.Row1.X + right.Row1.X;
        result.Row1.Y = left.Row1.Y + right.Row1.Y;
        result.Row2.X = left.Row2.X + right.Row2.X;
        result.Row2.Y = left.Row2.Y + right.Row2.Y;
    }
    public static Matrix2x2 Add(Matrix2x2 left, Matrix2x2 right)
    {
        Add(ref left, ref right, out Matrix2x2 result);
        return result;
    }

    public static void Subtract(ref Matrix2x2 left, ref Matrix2x2 right, out Matrix2x2 result)
    {
        result.Row1.X = left.Row1.X - right.Row1.X;
        result.Row1.Y = left.Row1.Y - right.Row1.Y;
        result.Row2.X = left.Row2.X - right.Row2.X;
        result.Row2.Y = left.Row2.Y - right.Row2.Y;
    }
    public static Matrix2x2 Subtract(Matrix2x2 left, Matrix2x2 right)
    {
        Subtract(ref left, ref right, out Matrix2x2 result);
        return result;
    }
    public static void Invert(ref Matrix2x2 mat, out Matrix2x2 result)
    {
        // Uses the adjugate divided by the determinant. The check is for exactly zero, so a nearly
        // singular matrix passes and can yield very large entries. For (2, 1; 1, 3), det 5 gives
        // (0.6, −0.2; −0.2, 0.4).
        float det = mat.Determinant();
        if (det == 0)
            throw new InvalidOperationException("This matrix was not invertible");

        float invDet = 1f / det;
        result.Row1.X = mat.Row2.Y * invDet;
        result.Row1.Y = -mat.Row1.Y * invDet;
        result.Row2.X = -mat.Row2.X * invDet;
        result.Row2.Y = mat.Row1.X * invDet;
    }
    public static Matrix2x2 Invert(Matrix2x2 mat)
    {
        Invert(ref mat, out Matrix2x2 result);
        return result;
    }

    public static void Transpose(ref Matrix2x2 mat, out Matrix2x2 result)
    {
        // Swaps the off-diagonal elements M12 and M21 and copies the diagonal unchanged.
        result.Row1.X = mat.Row1.X;
        result.Row1.Y = mat.Row2.X;
        result.Row2.X = mat.Row1.Y;
        result.Row2.Y = mat.Row2.Y;
    }
    public static Matrix2x2 Transpose(Matrix2x2 mat)
    {
        Transpose(ref mat, out Matrix2x2 result);
        return result;
    }
    public static Matrix2x2 operator *(float left, Matrix2x2 right)
    {
        return Matrix2x2.Scale(right, left);
    }
    public static Matrix2x2 operator *(Matrix2x2 left, float right)
    {
        return Matrix2x2.Scale(left, right);
    }
    public static Matrix2x2 operator *(Matrix2x2 left, Matrix2x2 right)
    {
        return Multiply(left, right);
    }
    public static Matrix2x2 operator +(Matrix2x2 left, Matrix2x2 right)
    {
        return Add(left, right);
    }
    public static Matrix2x2 operator -(Matrix2x2 left, Matrix2x2 right)
    {
        return Subtract(left, right);
    }
    public static bool operator ==(Matrix2x2 left, Matrix2x2 right)
    {
        // Equality compares both rows with the Vector2 == operator.
        return left.Equals(right);
    }
    public static bool operator !=(Matrix2x2 left, Matrix2x2 right)
    {
        return !left.Equals(right);
    }
    public override String ToString()
    {
        // Prints Row1 and Row2 on separate lines in their Vector2 string form.
        return String.Format("{0}\n{1}", Row1, Row2);
    }

    public override int GetHashCode()
    {
        // Combines the two row hashes with the multiplier 397; unchecked lets the multiplication
        // overflow and wrap instead of throwing.
        unchecked
        {
            int hashCode = Row1.GetHashCode();
            hashCode = (hashCode * 397) ^ Row2.GetHashCode();
            return hashCode;
        }
    }
    public override bool Equals(object obj)
    {
        // Any object that is not a Matrix2x2, including null, is unequal.
        if (!(obj is Matrix2x2)) return false;

        return Equals((Matrix2x2)obj);
    }
    public bool Equals(Matrix2x2 other)
    {
        return Row1 == other.Row1
            && Row2 == other.Row2;
    }
}
