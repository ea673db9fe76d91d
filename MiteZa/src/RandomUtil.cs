/*
 * Static helpers for random values, byte-array comparison, filling and copying arrays, and
 * float/double point list conversion. All random helpers draw from one shared System.Random, and
 * RandomLetters and RandomRotation reach it through RandomBetween. The list converters keep their
 * converter delegates in static fields of a nested singleton, and build each delegate on first
 * use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

internal sealed class RandomUtil
{
	[System.Serializable]
	private sealed class ConverterCache
	{	
		public static readonly ConverterCache Instance = new ConverterCache();
		public static System.Func<System.Collections.Generic.KeyValuePair<float, int>, System.Collections.Generic.KeyValuePair<float, int>, System.Collections.Generic.KeyValuePair<float, int>> MaxPairSelector;
		public static System.Func<Point2D, Vector2> ForwardConverter;
		public static System.Func<Vector2, Point2D> BackwardConverter;
		public static System.Func<Point3D, Vector32> ForwardVectorConverter;
		public static System.Func<Vector32, Point3D> BackwardVectorConverter;
		
		/// <summary>
		/// The double coordinates are narrowed to float, so precision beyond float range or digits
		/// is lost; ToPrimaryDouble widens back without recovering it.
		/// </summary>
		internal Vector2 ToSecondaryFloat(Point2D point)
		{
			double num = point.X;
			double num2 = point.Y;
			return new Vector2((float)num, (float)num2);
		}
		internal Point2D ToPrimaryDouble(Vector2 point)
		{
			return new Point2D(point.X, point.Y);
		}
		internal Vector32 ToFloatTriple(Point3D point)
		{
			float x = (float)point.X;
			float y = (float)point.Y;
			return new Vector32(x, y, (float)point.Z);
		}
		internal Point3D ToDoubleTriple(Vector32 point)
		{
			return new Point3D(point.X, point.Y, point.Z);
		}
	}

	/// <summary>
	/// One generator shared by every random helper here, so they all advance the same sequence.
	/// </summary>
	public static System.Random SharedRandom = new System.Random();

	public static void SwapElements<T>(IList<T> list, int first, int second)
	{
		T value = list[first];
		list[first] = list[second];
		list[second] = value;
	}

	/// <summary>
	/// Each component is drawn in [-0.5, 0.5) and the vector is then scaled to unit length.
	/// </summary>
	public static Vector32 RandomPoint()
	{
		float x = (float)SharedRandom.NextDouble() - 0.5f;
		float y = (float)SharedRandom.NextDouble() - 0.5f;
		float z = (float)SharedRandom.NextDouble() - 0.5f;
		Vector32 item = new Vector32(x, y, z);
		return item.Normalize();
	}

	/// <summary>
	/// Draws again as long as the normalized result equals the excluded vector; the loop ends on
	/// the first draw that differs.
	/// </summary>
	public static Vector32 RandomPointExcluding(Vector32 excluded)
	{
		Vector32 candidate = RandomPoint();
		Vector32 item = candidate.Normalize();
		while (item == excluded)
		{
			candidate = RandomPoint();
			item = candidate.Normalize();
		}
		return item;
	}

	public static float NextUnitFloat()
	{
		return (float)SharedRandom.NextDouble();
	}

	/// <summary>
	/// Maps a draw in [0, 1) onto [-scale/2, scale/2); for scale 4 and a draw of 0.25 the result is
	/// 1 - 2 = -1.
	/// </summary>
	public static float JitteredScale(float scale)
	{
		float num = (float)SharedRandom.NextDouble();
		return num * scale - 0.5f * scale;
	}

	/// <summary>
	/// Next(0, 26) yields 0..25, and adding 65 gives the codes for 'A'..'Z'. A length of zero or
	/// less returns an empty string.
	/// </summary>
	public static string RandomLetters(int length)
	{
		string text = string.Empty;
		for (int i = 0; i < length; i++)
		{
			char letter = Convert.ToChar(RandomBetween(0, 26) + 65);
			string text2 = text;
			object obj = letter;
			text = text2 + obj;
		}
		return text;
	}

	/// <summary>
	/// Copies the list starting at a random index and wrapping past the end; for 4 items and start
	/// 2 the order is 2, 3, 0, 1. For an empty list Next(0, 0) returns 0, the loop never runs and
	/// an empty list comes back.
	/// </summary>
	public static List<T> RandomRotation<T>(List<T> items)
	{
		int num = RandomBetween(0, items.Count);
		List<T> list = new List<T>(items.Count);
		for (int i = 0; i < items.Count; i++)
		{
			if (num == items.Count)
			{
				num = 0;
			}
			list.Add(items[num]);
			num++;
		}
		return list;
	}

	/// <summary>
	/// The max bound is checked before min, so if min exceeds max, values above max return max.
	/// </summary>
	public static int ClampToRange(int value, int max, int min)
	{
		if (value > max)
		{
			return max;
		}
		if (value < min)
		{
			return min;
		}
		return value;
	}

	public static int RandomBetween(int minValue, int maxValue)
	{
		System.Random random = SharedRandom;
		return random.Next(minValue, maxValue);
	}

	/// <summary>
	/// Values are grouped after rounding to four decimals, so 1.00001 and 1.00004 both count toward
	/// 1.0. On a tie the strict comparison keeps the later pair in dictionary order.
	/// </summary>
	public static float MostFrequentFloat(List<float> values, float defaultValue)
	{
		if (values == null || values.Count == 0)
		{
			return defaultValue;
		}
		Dictionary<float, int> dictionary = new Dictionary<float, int>();
		foreach (float item in values)
		{
			float key = (float)Math.Round((double)item, 4);
			if (dictionary.ContainsKey(key))
			{
				dictionary[key]++;
			}
			else
			{
				dictionary[key] = 1;
			}
		}
		return dictionary.Aggregate<KeyValuePair<float, int>>((KeyValuePair<float, int> left, KeyValuePair<float, int> right) => (left.Value > right.Value) ? left : right).Key;
	}

	/// <summary>
	/// Starting the best count at -1 makes the first entry win the first comparison; the strict
	/// comparison then keeps the earliest of tied entries in dictionary order.
	/// </summary>
	public static T MostFrequentValue<T>(List<T> values, T defaultValue) where T : struct
	{
		if (values == null || values.Count == 0)
		{
			return defaultValue;
		}
		Dictionary<T, int> dictionary = new Dictionary<T, int>();
		foreach (T item in values)
		{
			T key = item;
			int count;
			if (dictionary.TryGetValue(key, out var value))
			{
				count = value + 1;
			}
			else
			{
				count = 1;
			}
			dictionary[key] = count;
		}
		T value2 = defaultValue;
		int num = -1;
		foreach (KeyValuePair<T, int> item2 in dictionary)
		{
			if (item2.Value > num)
			{
				num = item2.Value;
				value2 = item2.Key;
			}
		}
		return value2;
	}

	public static byte[] ConcatArrays(byte[] first, byte[] second)
	{
		byte[] array = new byte[first.Length + second.Length];
		Array.Copy(first, 0, array, 0, first.Length);
		Array.Copy(second, 0, array, first.Length, second.Length);
		return array;
	}

	public static bool ArraysEqual(byte[] first, byte[] second)
	{
		if (first.Length != second.Length)
		{
			return false;
		}
		for (int i = 0; i < first.Length; i++)
		{
			if (first[i] != second[i])
			{
				return false;
			}
		}
		return true;
	}

	public static bool ArraysEqual(uint[] first, uint[] second)
	{
		if (first.Length != second.Length)
		{
			return false;
		}
		for (int i = 0; i < first.Length; i++)
		{
			if (first[i] != second[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Unequal lengths return an empty list, the same result as two identical arrays.
	/// </summary>
	public static List<int> DiffIndices(byte[] first, byte[] second)
	{
		List<int> list = new List<int>();
		if (first.Length != second.Length)
		{
			return list;
		}
		for (int i = 0; i < first.Length; i++)
		{
			if (first[i] != second[i])
			{
				list.Add(i);
			}
		}
		return list;
	}

	/// <summary>
	/// True only when every position is zero in both arrays or nonzero in both; [0, 5] and [0, 9]
	/// match, while [0, 5] and [1, 5] do not.
	/// </summary>
	public static bool SameZeroPattern(byte[] first, byte[] second)
	{
		if (first.Length != second.Length)
		{
			return false;
		}
		for (int i = 0; i < first.Length; i++)
		{
			if (first[i] != 0 && second[i] == 0)
			{
				return false;
			}
			if (first[i] == 0 && second[i] != 0)
			{
				return false;
			}
		}
		return true;
	}

    /// <summary>
    /// For each triangle, joins pooled text pieces with its three vertex values into one line and
    /// sends it to the debug log.
    /// </summary>
    public static void LogLeadingValues(Triangle[] triangles)
	{
		foreach (Triangle triangle in triangles)
		{
			string[] array = new string[6];
			array[0] = StringPool.GetString(313765100);
			IntTriple vertices = triangle.Vertices;
			array[1] = vertices[0].ToString();
			array[2] = StringPool.GetString(313765082);
			vertices = triangle.Vertices;
			array[3] = vertices[1].ToString();
			array[4] = StringPool.GetString(313765082);
			vertices = triangle.Vertices;
			array[5] = vertices[2].ToString();
			DebugDraw.LogDebugOutput(string.Concat(array));
		}
	}

	public static List<Vector2> ConvertListForward(List<Point2D> points)
	{
		IEnumerable<Point2D> source = points;
		// The delegate is created once and stored, so later calls skip building it; the same
		// pattern repeats in the three converters below.
		System.Func<Point2D, Vector2> converter;
		if ((converter = ConverterCache.ForwardConverter) == null)
		{
			converter = ConverterCache.Instance.ToSecondaryFloat;
			ConverterCache.ForwardConverter = converter;
		}
		return new List<Vector2>(source.Select(converter));
	}

	public static List<Point2D> ConvertListBackward(List<Vector2> points)
	{
		IEnumerable<Vector2> source = points;
		System.Func<Vector2, Point2D> converter;
		if ((converter = ConverterCache.BackwardConverter) == null)
		{
			converter = ConverterCache.Instance.ToPrimaryDouble;
			ConverterCache.BackwardConverter = converter;
		}
		return new List<Point2D>(source.Select(converter));
	}

	public static List<Vector32> ConvertListForward(List<Point3D> points)
	{
		IEnumerable<Point3D> source = points;
		System.Func<Point3D, Vector32> converter;
		if ((converter = ConverterCache.ForwardVectorConverter) == null)
		{
			converter = ConverterCache.Instance.ToFloatTriple;
			ConverterCache.ForwardVectorConverter = converter;
		}
		return new List<Vector32>(source.Select(converter));
	}

	public static List<Point3D> ConvertListBackward(List<Vector32> points)
	{
		IEnumerable<Vector32> source = points;
		System.Func<Vector32, Point3D> converter;
		if ((converter = ConverterCache.BackwardVectorConverter) == null)
		{
			converter = ConverterCache.Instance.ToDoubleTriple;
			ConverterCache.BackwardVectorConverter = converter;
		}
		return new List<Point3D>(source.Select(converter));
	}

	public static void FillArray(short[] array, short value)
	{
		for (int i = 0; i < array.Length; i++)
		{
			array[i] = value;
		}
	}

	public static void FillArray(int[] array, int value)
	{
		for (int i = 0; i < array.Length; i++)
		{
			array[i] = value;
		}
	}

	/// <summary>
	/// Each inner row is walked by its own length, so ragged arrays are filled fully.
	/// </summary>
	public static void FillArray(float[][] array, float value)
	{
		for (int i = 0; i < array.Length; i++)
		{
			for (int j = 0; j < array[i].Length; j++)
			{
				array[i][j] = value;
			}
		}
	}

	public static void FillArray(float[][][] array, float value)
	{
		for (int i = 0; i < array.Length; i++)
		{
			for (int j = 0; j < array[i].Length; j++)
			{
				for (int k = 0; k < array[i][j].Length; k++)
				{
					array[i][j][k] = value;
				}
			}
		}
	}

	public static void FillArray(short[][] array, short value)
	{
		for (int i = 0; i < array.Length; i++)
		{
			for (int j = 0; j < array[i].Length; j++)
			{
				array[i][j] = value;
			}
		}
	}

	public static void FillArray(short[][][] array, short value)
	{
		for (int i = 0; i < array.Length; i++)
		{
			for (int j = 0; j < array[i].Length; j++)
			{
				for (int k = 0; k < array[i][j].Length; k++)
				{
					array[i][j][k] = value;
				}
			}
		}
	}

	/// <summary>
	/// Loops follow the source shape, so each destination row must be at least as long as the
	/// matching source row or indexing throws.
	/// </summary>
	public static void CopyJaggedArray(float[][] source, float[][] destination)
	{
		for (int i = 0; i < source.Length; i++)
		{
			for (int j = 0; j < source[i].Length; j++)
			{
				destination[i][j] = source[i][j];
			}
		}
	}

	/// <summary>
	/// Formats with a pooled format string and appends a pooled suffix.
	/// </summary>
	public static string FormatFloat(float value)
	{
		return value.ToString(StringPool.GetString(313765072)) + StringPool.GetString(313765065);
	}

	/// <summary>
	/// Splits on a pooled separator and drops empty pieces, then adds a space after each word and a
	/// line break after the word at index i when i &gt; 0 and i is a multiple of wordsPerLine. With
	/// wordsPerLine 3, breaks follow indices 3 and 6, so the first line holds four words and later
	/// lines three. With more than one word, wordsPerLine must be nonzero, since the modulo divides
	/// by it.
	/// </summary>
	public static string WrapWords(string text, int wordsPerLine)
	{
		string[] array = text.Split(new string[1] { StringPool.GetString(313760837) }, StringSplitOptions.RemoveEmptyEntries);
		global::System.Text.StringBuilder stringBuilder = new global::System.Text.StringBuilder();
		for (int i = 0; i < array.Length; i++)
		{
			stringBuilder.Append(array[i]);
			stringBuilder.Append(' ');
			if (i > 0 && i % wordsPerLine == 0)
			{
				stringBuilder.Append(Environment.NewLine);
			}
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Returns true whatever the arguments, matching a (string, int) to bool predicate shape.
	/// </summary>
	public static bool AcceptAll(string text, int value)
	{
		return true;
	}
}
