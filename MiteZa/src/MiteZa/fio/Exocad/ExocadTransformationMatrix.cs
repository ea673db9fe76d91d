namespace MiteZa.fio.Exocad;

/// <summary>
/// The placement of one part in a print request: the 4x4 matrix written element by element, _ij
/// holding row i, column j. Missing elements keep the identity's values.
/// </summary>
public class ExocadTransformationMatrix
{
	public float _00 { get; set; } = 1f;

	public float _01 { get; set; }

	public float _02 { get; set; }

	public float _03 { get; set; }

	public float _10 { get; set; }

	public float _11 { get; set; } = 1f;

	public float _12 { get; set; }

	public float _13 { get; set; }

	public float _20 { get; set; }

	public float _21 { get; set; }

	public float _22 { get; set; } = 1f;

	public float _23 { get; set; }

	public float _30 { get; set; }

	public float _31 { get; set; }

	public float _32 { get; set; }

	public float _33 { get; set; } = 1f;

	/// <summary>
	/// The sixteen values in row order as a Matrix42, row i taken from _i0.._i3.
	/// </summary>
	public Matrix42 GetTransformationMatrix()
	{
		return new Matrix42(
			new ColorValue(_00, _01, _02, _03),
			new ColorValue(_10, _11, _12, _13),
			new ColorValue(_20, _21, _22, _23),
			new ColorValue(_30, _31, _32, _33));
	}
}
