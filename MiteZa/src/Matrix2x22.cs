/// <summary>
/// Provides a mutable 2-by-2 matrix of doubles held as two Vector2d columns, an image entry that
/// writes a named, optionally captioned and iconed path into a StringBuilder, a progress reporter
/// that detaches and reattaches a part from a model's support collection, and a three-int value
/// type with indexed access. The matrix arithmetic comes in pairs: a ref/out overload does the
/// work, and a by-value overload or operator copies its arguments and forwards to it. The matrix
/// and the triple are structs with public fields, so setters and in-place methods change only the
/// variable they are called on. ImageEntry2 substitutes the vendor name into its name and path only
/// at construction, so later calls to SetName or SetPath bypass that substitution. ModelItem's
/// Begin, Advance and Complete remove, add and again remove its owner part, and do nothing when the
/// model has no support model.
/// </summary>
internal struct Matrix2x22 : System.IEquatable<Matrix2x22>
{
    /// <summary>
    /// Determinant, Multiply and Invert read FirstColumn as (m11, m12) and SecondColumn as (m21,
    /// m22), so the X/Y naming of each column maps onto that m-numbering.
    /// </summary>
    public Vector2d FirstColumn;
    public Vector2d SecondColumn;

    public Matrix2x22(Vector2d firstColumn, Vector2d secondColumn)
    {
        FirstColumn = firstColumn;
        SecondColumn = secondColumn;
    }
    public Matrix2x22(double firstX, double firstY, double secondX, double secondY)
    {
        FirstColumn = new Vector2d(firstX, firstY);
        SecondColumn = new Vector2d(secondX, secondY);
    }

    /// <summary>
    /// These are static readonly struct fields, so a mutating call such as
    /// Identity.TransposeInPlace() acts on a temporary copy and the shared values stay unchanged.
    /// </summary>
    public static readonly Matrix2x22 Identity = new Matrix2x22(Vector2d.UnitX, Vector2d.UnitY);
    public static readonly Matrix2x22 Zero = new Matrix2x22(Vector2d.Zero, Vector2d.Zero);
    /// <summary>
    /// For columns (1,2) and (3,4): m11=1, m12=2, m21=3, m22=4, giving 1*4 - 2*3 = -2.
    /// </summary>
    public double Determinant()
    {
        double m11 = FirstColumn.X;
        double m12 = FirstColumn.Y;
        double m21 = SecondColumn.X;
        double m22 = SecondColumn.Y;
        return (m11 * m22) - (m12 * m21);
    }
    /// <summary>
    /// Collects the X of each column into one vector; SetXs writes value.X back to FirstColumn and
    /// value.Y to SecondColumn, so a get followed by a set round-trips.
    /// </summary>
    public Vector2d GetXs()
    {
        return new Vector2d(FirstColumn.X, SecondColumn.X);
    }
    public void SetXs(Vector2d value)
    {
        FirstColumn.X = value.X;
        SecondColumn.X = value.Y;
    }
    public Vector2d GetYs()
    {
        return new Vector2d(FirstColumn.Y, SecondColumn.Y);
    }
    public void SetYs(Vector2d value)
    {
        FirstColumn.Y = value.X;
        SecondColumn.Y = value.Y;
    }
    public double GetFirstX()
    {
        return FirstColumn.X;
    }
    public void SetFirstX(double value)
    {
        FirstColumn.X = value;
    }
    public double GetFirstY()
    {
        return FirstColumn.Y;
    }
    public void SetFirstY(double value)
    {
        FirstColumn.Y = value;
    }
    public double GetSecondX()
    {
        return SecondColumn.X;
    }
    public void SetSecondX(double value)
    {
        SecondColumn.X = value;
    }
    public double GetSecondY()
    {
        return SecondColumn.Y;
    }
    public void SetSecondY(double value)
    {
        SecondColumn.Y = value;
    }
    public Vector2d GetMainDiagonal()
    {
        return new Vector2d(FirstColumn.X, SecondColumn.Y);
    }
    public void SetMainDiagonal(Vector2d value)
    {
        FirstColumn.X = value.X;
        SecondColumn.Y = value.Y;
    }
    /// <summary>
    /// Sums the main diagonal, the same two entries GetMainDiagonal returns; for Identity this is 1
    /// + 1 = 2.
    /// </summary>
    public double Trace()
    {
        return FirstColumn.X + SecondColumn.Y;
    }
    /// <summary>
    /// Only column 0 or 1 is accepted here; the row index is passed unchecked to the Vector2d
    /// indexer. Any other column throws IndexOutOfRangeException with a message assembled from
    /// pooled strings and both indices.
    /// </summary>
    public double this[int column, int row]
    {
        get
        {
            if (column == 0)
            {
                return FirstColumn[row];
            }
            else if (column == 1)
            {
                return SecondColumn[row];
            }
            throw new System.IndexOutOfRangeException(StringPool.GetString(313717340) + column.ToString() + StringPool.GetString(313757252) + row.ToString() + StringPool.GetString(313757229));
        }
        set
        {
            if (column == 0)
            {
                FirstColumn[row] = value;
            }
            else if (column == 1)
            {
                SecondColumn[row] = value;
            }
            else
            {
                throw new System.IndexOutOfRangeException(StringPool.GetString(313717296) + column.ToString() + StringPool.GetString(313757252) + row.ToString() + StringPool.GetString(313757229));
            }
        }
    }
    /// <summary>
    /// Assigning to this replaces both columns at once with the transposed copy; when called on a
    /// temporary, such as a value returned by a property, the result is lost.
    /// </summary>
    public void TransposeInPlace()
    {
        this = Transpose(this);
    }
    /// <summary>
    /// Invert throws before the assignment, so a matrix with a zero determinant is left unchanged.
    /// </summary>
    public void InvertInPlace()
    {
        this = Invert(this);
    }
    /// <summary>
    /// The angle is in radians, as System.Math.Cos and Sin take it. For angle π/2 the first column
    /// becomes (about 0, 1) and the second (-1, about 0).
    /// </summary>
    public static void CreateRotation(double angle, out Matrix2x22 result)
    {
        double cos = System.Math.Cos(angle);
        double sin = System.Math.Sin(angle);

        result = default;
        result.FirstColumn.X = cos;
        result.FirstColumn.Y = sin;
        result.SecondColumn.X = -sin;
        result.SecondColumn.Y = cos;
    }
    public static Matrix2x22 CreateRotation(double angle)
    {
        Matrix2x22 result;
        CreateRotation(angle, out result);
        return result;
    }
    /// <summary>
    /// A scale of 0 yields a matrix equal to Zero, whose determinant is 0, so Invert would throw on
    /// it.
    /// </summary>
    public static void CreateScale(double scale, out Matrix2x22 result)
    {
        result = default;
        result.FirstColumn.X = scale;
        result.FirstColumn.Y = 0;
        result.SecondColumn.X = 0;
        result.SecondColumn.Y = scale;
    }
    public static Matrix2x22 CreateScale(double scale)
    {
        Matrix2x22 result;
        CreateScale(scale, out result);
        return result;
    }
    public static void CreateScale(Vector2d scale, out Matrix2x22 result)
    {
        result = default;
        result.FirstColumn.X = scale.X;
        result.FirstColumn.Y = 0;
        result.SecondColumn.X = 0;
        result.SecondColumn.Y = scale.Y;
    }
    public static Matrix2x22 CreateScale(Vector2d scale)
    {
        Matrix2x22 result;
        CreateScale(scale, out result);
        return result;
    }
    public static void CreateScale(double scaleX, double scaleY, out Matrix2x22 result)
    {
        result = default;
        result.FirstColumn.X = scaleX;
        result.FirstColumn.Y = 0;
        result.SecondColumn.X = 0;
        result.SecondColumn.Y = scaleY;
    }
    public static Matrix2x22 CreateScale(double scaleX, double scaleY)
    {
        Matrix2x22 result;
        CreateScale(scaleX, scaleY, out result);
        return result;
    }
    /// <summary>
    /// Scales all four components; the double-first operator forwards here with its arguments
    /// swapped.
    /// </summary>
    public static void Multiply(ref Matrix2x22 left, double scale, out Matrix2x22 result)
    {
        result = default;
        result.FirstColumn.X = left.FirstColumn.X * scale;
        result.FirstColumn.Y = left.FirstColumn.Y * scale;
        result.SecondColumn.X = left.SecondColumn.X * scale;
        result.SecondColumn.Y = left.SecondColumn.Y * scale;
    }
    public static Matrix2x22 Multiply(Matrix2x22 left, double scale)
    {
        Matrix2x22 result;
        Multiply(ref left, scale, out result);
        return result;
    }
    /// <summary>
    /// All eight components are copied into locals before result is reset, so the same variable can
    /// be passed as left, right and result. Example: left (1,2),(3,4) and right (5,6),(7,8) give
    /// FirstColumn (1*5+2*7, 1*6+2*8) = (19, 22) and SecondColumn (3*5+4*7, 3*6+4*8) = (43, 50).
    /// </summary>
    public static void Multiply(ref Matrix2x22 left, ref Matrix2x22 right, out Matrix2x22 result)
    {
        double leftM11 = left.FirstColumn.X;
        double leftM12 = left.FirstColumn.Y;
        double leftM21 = left.SecondColumn.X;
        double leftM22 = left.SecondColumn.Y;

        double rightM11 = right.FirstColumn.X;
        double rightM12 = right.FirstColumn.Y;
        double rightM21 = right.SecondColumn.X;
        double rightM22 = right.SecondColumn.Y;

        result = default;
        result.FirstColumn.X = (leftM11 * rightM11) + (leftM12 * rightM21);
        result.FirstColumn.Y = (leftM11 * rightM12) + (leftM12 * rightM22);
        result.SecondColumn.X = (leftM21 * rightM11) + (leftM22 * rightM21);
        result.SecondColumn.Y = (leftM21 * rightM12) + (leftM22 * rightM22);
    }
    public static Matrix2x22 Multiply(Matrix2x22 left, Matrix2x22 right)
    {
        Matrix2x22 result;
        Multiply(ref left, ref right, out result);
        return result;
    }
    public static void Add(ref Matrix2x22 left, ref Matrix2x22 right, out Matrix2x22 result)
    {
        result = default;
        result.FirstColumn.X = left.FirstColumn.X + right.FirstColumn.X;
        result.FirstColumn.Y = left.FirstColumn.Y + right.FirstColumn.Y;
        result.SecondColumn.X = left.SecondColumn.X + right.SecondColumn.X;
        result.SecondColumn.Y = left.SecondColumn.Y + right.SecondColumn.Y;
    }
    public static Matrix2x22 Add(Matrix2x22 left, Matrix2x22 right)
    {
        Matrix2x22 result;
        Add(ref left, ref right, out result);
        return result;
    }
    public static void Subtract(ref Matrix2x22 left, ref Matrix2x22 right, out Matrix2x22 result)
    {
        result = default;
        result.FirstColumn.X = left.FirstColumn.X - right.FirstColumn.X;
        result.FirstColumn.Y = left.FirstColumn.Y - right.FirstColumn.Y;
        result.SecondColumn.X = left.SecondColumn.X - right.SecondColumn.X;
        result.SecondColumn.Y = left.SecondColumn.Y - right.SecondColumn.Y;
    }
    public static Matrix2x22 Subtract(Matrix2x22 left, Matrix2x22 right)
    {
        Matrix2x22 result;
        Subtract(ref left, ref right, out result);
        return result;
    }
    /// <summary>
    /// Only an exactly zero determinant is rejected; a very small nonzero one passes and produces
    /// very large entries. For (1,2),(3,4) the determinant is -2, so the result is (4,-2,-3,1)
    /// times -0.5 = (-2,1),(1.5,-0.5), and Multiply of the two gives Identity.
    /// </summary>
    public static void Invert(ref Matrix2x22 matrix, out Matrix2x22 result)
    {
        var determinant = matrix.Determinant();

        if (determinant == 0)
        {
            throw new System.InvalidOperationException(StringPool.GetString(313717257));
        }

        var inverseDeterminant = 1 / determinant;
        result = default;
        result.FirstColumn.X = matrix.SecondColumn.Y * inverseDeterminant;
        result.FirstColumn.Y = -matrix.FirstColumn.Y * inverseDeterminant;
        result.SecondColumn.X = -matrix.SecondColumn.X * inverseDeterminant;
        result.SecondColumn.Y = matrix.FirstColumn.X * inverseDeterminant;
    }
    public static Matrix2x22 Invert(Matrix2x22 matrix)
    {
        Matrix2x22 result;
        Invert(ref matrix, out result);
        return result;
    }
    /// <summary>
    /// Swaps the two off-diagonal entries and keeps the main diagonal, so transposing twice returns
    /// the input.
    /// </summary>
    public static void Transpose(ref Matrix2x22 matrix, out Matrix2x22 result)
    {
        result = default;
        result.FirstColumn.X = matrix.FirstColumn.X;
        result.FirstColumn.Y = matrix.SecondColumn.X;
        result.SecondColumn.X = matrix.FirstColumn.Y;
        result.SecondColumn.Y = matrix.SecondColumn.Y;
    }
    public static Matrix2x22 Transpose(Matrix2x22 matrix)
    {
        Matrix2x22 result;
        Transpose(ref matrix, out result);
        return result;
    }
    public static Matrix2x22 operator *(double left, Matrix2x22 right)
    {
        return Multiply(right, left);
    }
    public static Matrix2x22 operator *(Matrix2x22 left, double right)
    {
        return Multiply(left, right);
    }
    public static Matrix2x22 operator *(Matrix2x22 left, Matrix2x22 right)
    {
        return Multiply(left, right);
    }
    public static Matrix2x22 operator +(Matrix2x22 left, Matrix2x22 right)
    {
        return Add(left, right);
    }
    public static Matrix2x22 operator -(Matrix2x22 left, Matrix2x22 right)
    {
        return Subtract(left, right);
    }
    public static bool operator ==(Matrix2x22 left, Matrix2x22 right)
    {
        return left.Equals(right);
    }
    public static bool operator !=(Matrix2x22 left, Matrix2x22 right)
    {
        return !left.Equals(right);
    }
    public override string ToString()
    {
        return string.Format(StringPool.GetString(313717462), FirstColumn, SecondColumn);
    }
    /// <summary>
    /// XOR of the column hashes keeps equal matrices on equal hashes; a matrix and its
    /// column-swapped counterpart also hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        return FirstColumn.GetHashCode() ^ SecondColumn.GetHashCode();
    }
    /// <summary>
    /// A null or non-matrix argument fails the type test and returns false before the unboxing
    /// cast.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (!(obj is Matrix2x22))
            return false;

        return Equals((Matrix2x22)obj);
    }
    /// <summary>
    /// Compares columns with Vector2d's == operator, so equality depends on how that operator
    /// compares doubles.
    /// </summary>
    public bool Equals(Matrix2x22 other)
    {
        return (FirstColumn == other.FirstColumn) && (SecondColumn == other.SecondColumn);
    }
}
internal sealed class ImageEntry2
{
    public ImageEntry2(string name, string path)
    {
        SetName(name);
        SetPath(path);
        ReplaceVendorPlaceholder();
    }
    /// <summary>
    /// Maps the attribute's Label to the name and its Tooltip to the path; bitmap and caption stay
    /// null unless an icon or a non-empty category is present.
    /// </summary>
    public ImageEntry2(MenuItemAttribute attribute)
    {
        SetName(attribute.Label);
        SetPath(attribute.Tooltip);

        if (attribute.Icon != null)
        {
            SetBitmap(attribute.Icon);
        }

        if (!string.IsNullOrEmpty(attribute.Category))
        {
            SetCaption(attribute.Category);
        }
        ReplaceVendorPlaceholder();
    }
    public string GetName()
    {
        return name;
    }
    public void SetName(string value)
    {
        name = value;
    }
    public string GetPath()
    {
        return path;
    }
    public void SetPath(string value)
    {
        path = value;
    }
    public SkiaSharp.SKBitmap GetBitmap()
    {
        return bitmap;
    }
    public void SetBitmap(SkiaSharp.SKBitmap value)
    {
        bitmap = value;
    }
    public string GetCaption()
    {
        return caption;
    }
    public void SetCaption(string value)
    {
        caption = value;
    }
    /// <summary>
    /// Runs after the name and path are set, replacing every occurrence of one pooled placeholder
    /// with the theme's vendor name; GetPath or GetName returning null here throws a
    /// NullReferenceException.
    /// </summary>
    void ReplaceVendorPlaceholder()
    {
        SetPath(GetPath().Replace(StringPool.GetString(313596069), UiTheme.GetVendorName()));
        SetName(GetName().Replace(StringPool.GetString(313596069), UiTheme.GetVendorName()));
    }
    /// <summary>
    /// Writes one line with the name and an optional caption, each wrapped in pooled text; the
    /// caption wrapping is added only when the caption is non-empty.
    /// </summary>
    public void AppendTo(System.Text.StringBuilder builder)
    {
        var captionText = string.Empty;

        if (!string.IsNullOrEmpty(GetCaption()))
            captionText = StringPool.GetString(313596051) + GetCaption() + StringPool.GetString(313596238);

        builder.AppendLine(StringPool.GetString(313596225) + GetName() + StringPool.GetString(313760837) + captionText + StringPool.GetString(313596212));

        var imageText = string.Empty;

        // The bitmap is encoded to PNG in memory, then Base64-encoded and wrapped into imageText.
        if (GetBitmap() != null)
        {
            using var stream = new System.IO.MemoryStream();
            GetBitmap().Encode(SkiaSharp.SKEncodedImageFormat.Png, 100).SaveTo(stream);
            var base64 = System.Convert.ToBase64String(stream.ToArray());
            imageText = StringPool.GetString(313722179) + base64 + StringPool.GetString(313596200);
        }

        // A path already containing the pooled marker is written unchanged, and any encoded image
        // is left out; otherwise the path is wrapped with the marker, the image text and a closing
        // string.
        if (!GetPath().Contains(StringPool.GetString(313596180)))
            builder.AppendLine(StringPool.GetString(313596180) + imageText + StringPool.GetString(313760837) + GetPath() + StringPool.GetString(313596170));
        else
            builder.AppendLine(GetPath());
    }

    string name;
    string path;
    SkiaSharp.SKBitmap bitmap;
    string caption;
}
/// <summary>
/// Holds a model and the part that belongs to it, and moves that part in and out of the model's
/// supportModel child collection when the reporter methods are called.
/// </summary>
internal sealed class ModelItem : Timestamp, IProgressReporter
{
    public ModelItem(MiteZa.objects.StlModel model, Part2 owner)
    {
        SetModel(model);
        SetOwner(owner);
        // The owner is deselected at construction, so it must be non-null.
        GetOwner().SetSelected(false);
    }
    public MiteZa.objects.StlModel GetModel()
    {
        return model;
    }
    public void SetModel(MiteZa.objects.StlModel value)
    {
        model = value;
    }
    public Part2 GetOwner()
    {
        return owner;
    }
    public void SetOwner(Part2 value)
    {
        owner = value;
    }
    /// <summary>
    /// Removes the owner from the support model's children; skipped when supportModel is null.
    /// </summary>
    public void Begin()
    {
        if (GetModel().supportModel != null)
        {
            GetModel().supportModel.GetChildren().Remove(GetOwner());
        }
    }
    /// <summary>
    /// Re-adds the owner that Begin removed; calling Advance without a prior Begin adds the owner
    /// while it may still be present.
    /// </summary>
    public void Advance()
    {
        if (GetModel().supportModel != null)
        {
            GetModel().supportModel.GetChildren().Add(GetOwner());
        }
    }
    /// <summary>
    /// Repeats Begin, so after Complete the owner is detached again.
    /// </summary>
    public void Complete()
    {
        Begin();
    }
    /// <summary>
    /// Prefixes the model's Name with a pooled string; a null model throws here.
    /// </summary>
    public string GetStatusText()
    {
        string prefix = StringPool.GetString(313783440);
        return prefix + GetModel().Name;
    }
    MiteZa.objects.StlModel model;
    Part2 owner;
}
/// <summary>
/// Three ints with mutable i1/i2/i3 aliases and read-only A/B/C aliases, all naming the same three
/// fields.
/// </summary>
public struct IntTriple : System.IEquatable<IntTriple>
{
    public int First;
    public int Second;
    public int Third;
    public int i1 { get => First; set => First = value; }
    public int i2 { get => Second; set => Second = value; }
    public int i3 { get => Third; set => Third = value; }
    public int A => First;
    public int B => Second;
    public int C => Third;

    public IntTriple(int value)
    {
        First = value;
        Second = value;
        Third = value;
    }
    public IntTriple(int first, int second, int third)
    {
        First = first;
        Second = second;
        Third = third;
    }

    public static readonly IntTriple Zero = new IntTriple(0, 0, 0);
    public static readonly IntTriple MinusOne = new IntTriple(-1, -1, -1);
    public static readonly IntTriple MinusTwo = new IntTriple(-2, -2, -2);

    /// <summary>
    /// Returns the first component equal to neither argument, falling back to Third. For (4,7,9),
    /// SelectOther(4,7) skips 4 and 7 and returns 9, and SelectOther(7,9) returns 4. For (4,4,4),
    /// SelectOther(4,5) still returns Third, 4, even though it matches an argument.
    /// </summary>
    public int SelectOther(int first, int second)
    {
        if (First != first && First != second)
        {
            return First;
        }
        else if (Second != first && Second != second)
        {
            return Second;
        }
        return Third;
    }
    public bool Equals(IntTriple other)
    {
        if (First == other.First &&
             Second == other.Second &&
             Third == other.Third)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Index 0, 1 and 2 map to First, Second and Third; any other index throws
    /// IndexOutOfRangeException with the index appended to a pooled message.
    /// </summary>
    public int this[int index]
    {
        get
        {
            if (index == 0)
            {
                return First;
            }
            else if (index == 1)
            {
                return Second;
            }
            else if (index == 2)
            {
                return Third;
            }
            throw new System.IndexOutOfRangeException(StringPool.GetString(313722076) + index.ToString());
        }
        set
        {
            if (index == 0)
            {
                First = value;
            }
            else if (index == 1)
            {
                Second = value;
            }
            else if (index == 2)
            {
                Third = value;
            }
            else
            {
                throw new System.IndexOutOfRangeException(StringPool.GetString(313722029) + index.ToString());
            }
        }
    }
}
