/*
 * String helpers, most of them extension methods. They cover joining and line counting, trimming
 * and padding to fixed lengths, and base64 round trips through UTF-8. They also cover initials and
 * capitalization, repeats of random length, format and URL checks, and building a name that is not
 * already taken. The methods are independent of each other and share only a few pooled strings.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal static class TextUtils
{
	/// <summary>
	/// IndexToLetter indexes into this string for 0 to 25, so it must hold at least 26 characters.
	/// </summary>
	public static string Alphabet = StringPool.GetString(313768007);

	public static string JoinWithSeparator(List<string> items, string separator)
	{
		// A single item comes back unchanged. Otherwise every item, the first included, gets the
		// separator and a pooled string in front and a newline after. So two items give two lines
		// with a trailing newline, and an empty list gives an empty string.
		if (items.Count == 1)
		{
			return items[0];
		}
		string text = string.Empty;
		foreach (string current in items)
		{
			text = text + separator + StringPool.GetString(313760837) + current + Environment.NewLine;
		}
		return text;
	}

	public static int CountLines(string text)
	{
		if (text == null)
		{
			throw new ArgumentNullException(StringPool.GetString(313767972));
		}
		if (text == string.Empty)
		{
			return 0;
		}
		// Each search starts one past the last match. With the environment newline, "a" newline
		// "b" has 1 match, which gives 2 lines. Text that ends in a newline also counts an empty
		// last line.
		int num = -1;
		int num2 = 0;
		while (-1 != (num = text.IndexOf(Environment.NewLine, num + 1)))
		{
			num2++;
		}
		return num2 + 1;
	}

	public static string ReplaceAll(this string text, string replacement, string[] values)
	{
		foreach (string oldValue in values)
		{
			text = text.Replace(oldValue, replacement);
		}
		return text;
	}

	public static string ResolveSuffix(int count)
	{
		if (count != 1)
		{
			return StringPool.GetString(313760837) + ResourceStrings.ResourceString313727444();
		}
		return StringPool.GetString(313760837) + ResourceStrings.ResourceString313698211();
	}

	public static string RemoveLast(this string text, int count)
	{
		if (text == null)
		{
			return string.Empty;
		}
		// Strings no longer than count become empty instead of throwing: "abc" with 3 gives "".
		if (text.Length > count)
		{
			return text.Remove(text.Length - count, count);
		}
		return string.Empty;
	}

	public static string RemoveFirst(this string text, int count)
	{
		if (text == null)
		{
			return string.Empty;
		}
		// Same rule from the front: "abcd" with 1 gives "bcd", and "ab" with 2 gives "".
		if (text.Length > count)
		{
			return text.Remove(0, count);
		}
		return string.Empty;
	}

	public static string TruncateWithEllipsis(this string text, int maxLength)
	{
		// Null text throws here, because Length is read first. The ellipsis string is added after
		// maxLength characters, so a cut result is longer than maxLength.
		if (text.Length <= maxLength)
		{
			string result = text;
			return result;
		}
		return text.Substring(0, maxLength) + StringPool.GetString(313767963);
	}

	public static string ToBase64(string text)
	{
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
	}

	public static string FromBase64(string text)
	{
		byte[] bytes = Convert.FromBase64String(text);
		return Encoding.UTF8.GetString(bytes);
	}

	public static char[] PadToCharArray(this string text, int length, char padding)
	{
		// Zero or a negative length means the text length plus its absolute value. So "ab" with -3
		// gives 5 chars: a, b and three padding chars. A positive length shorter than the text
		// cuts it short.
		if (length <= 0)
		{
			length = text.Length + -1 * length;
		}
		char[] array = new char[length];
		for (int i = 0; i < array.Length; i++)
		{
			if (i < text.Length)
			{
				array[i] = text[i];
			}
			else
			{
				array[i] = padding;
			}
		}
		return array;
	}

	public static byte[] PadToBytes(this string text, int length, byte padding)
	{
		// Null or empty input returns an empty array, whatever the length.
		if (string.IsNullOrEmpty(text))
		{
			return new byte[0];
		}
		// ASCII gives one byte per char, so bytes[i] lines up with text positions. Any non-ASCII
		// char becomes '?'.
		byte[] bytes = Encoding.ASCII.GetBytes(text);
		if (length <= 0)
		{
			length = text.Length + -1 * length;
		}
		byte[] array = new byte[length];
		for (int i = 0; i < array.Length; i++)
		{
			if (i < text.Length)
			{
				array[i] = bytes[i];
			}
			else
			{
				array[i] = padding;
			}
		}
		return array;
	}

	public static string GetInitials(string name)
	{
		// When the name contains the pooled separator, initials come from the first two words
		// split on spaces. A single word gives its first two letters in upper case, or the word
		// itself when it is one letter long. One-letter names come back without changing case.
		if (name.Contains(StringPool.GetString(313760837)))
		{
			string[] array = name.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (array.Length == 1)
			{
				if (array[0].Length == 1)
				{
					return array[0];
				}
				return array[0].Substring(0, 2).ToUpper();
			}
			char c = array[0][0];
			char c2 = array[1][0];
			return (c.ToString() + c2).ToUpper();
		}
		if (name.Length == 1)
		{
			return name;
		}
		return name.Substring(0, 2).ToUpper();
	}

	public static string CapitalizeFirst(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return string.Empty;
		}
		char c2 = char.ToUpper(text[0]);
		return c2 + text.Substring(1);
	}

	public static string RepeatChar(int min, int max, char character)
	{
		StringBuilder stringBuilder = new StringBuilder();
		// The length is picked anew on each call, so RepeatCharList can return strings of
		// different lengths.
		int num = RandomUtil.RandomBetween(min, max);
		for (int i = 0; i < num; i++)
		{
			stringBuilder.Append(character);
		}
		return stringBuilder.ToString();
	}

	public static List<string> RepeatCharList(int count, int min, int max, char character)
	{
		List<string> list = new List<string>();
		for (int i = 0; i < count; i++)
		{
			list.Add(RepeatChar(min, max, character));
		}
		return list;
	}

	public static bool CanFormat<T>(this T value, string format) where T : IFormattable
	{
		try
		{
			// A null provider means the current culture is used. Any exception raised while
			// formatting makes the method return false.
			value.ToString(format, null);
		}
		catch
		{
			return false;
		}
		return true;
	}

	public static char IndexToLetter(int index)
	{
		// Indices outside 0 to 25 map to '-' instead of throwing.
		if (index < 0 || index > 25)
		{
			return '-';
		}
		return Alphabet[index];
	}

	public static bool IsHttpUrl(string text)
	{
		string url = text;
		if (!Uri.TryCreate(url, UriKind.Absolute, out var result))
		{
			return false;
		}
		// Only absolute URIs with the http or https scheme pass.
		if (result.Scheme != Uri.UriSchemeHttp)
		{
			return result.Scheme == Uri.UriSchemeHttps;
		}
		return true;
	}

	public static string PadAlternating(this string text, int length, char padding)
	{
		int count = 0;
		// Padding alternates, starting on the left: "ab" padded to 5 with '*' becomes "*ab", then
		// "*ab*", then "**ab*". Strings that are already long enough come back unchanged.
		while (text.Length < length)
		{
			if (count % 2 == 0)
			{
				text = padding + text;
			}
			else
			{
				text = text + padding;
			}
			count++;
		}
		return text;
	}

	public static string MakeUniqueName(List<string> names, string name, bool caseSensitive, bool useLabel)
	{
		string extension = string.Empty;
		string text = ResourceStrings.GetText315().ToLower();
		string text2 = name.ToLower();
		if (caseSensitive)
		{
			text2 = name;
		}
		// When a pooled suffix matches, the last 4 characters are cut and the suffix is kept as
		// the extension, to be added back after numbering. If the name ends with both suffixes,
		// the second check replaces the first.
		if (text2.EndsWith(StringPool.GetString(313769306)))
		{
			text2 = text2.RemoveLast(4);
			extension = StringPool.GetString(313769306);
		}
		if (text2.EndsWith(StringPool.GetString(313769253)))
		{
			text2 = text2.RemoveLast(4);
			extension = StringPool.GetString(313769253);
		}
		// The split runs on the original name. If a bracketed part, with pooled strings and the
		// label removed, parses as an integer, it is dropped so that numbering restarts from the
		// trimmed base name.
		string[] array = name.Split('[');
		if (array.Length == 2)
		{
			if (array[1].Contains(text))
			{
				string s = array[1].Replace(StringPool.GetString(313760837), string.Empty).Replace(StringPool.GetString(313762152), string.Empty).Replace(text, string.Empty);
				int result = 0;
				if (int.TryParse(s, out result))
				{
					text2 = array[0].Trim();
				}
			}
			else
			{
				string s2 = array[1].Replace(StringPool.GetString(313760837), string.Empty).Replace(StringPool.GetString(313762152), string.Empty);
				int result2 = 0;
				if (int.TryParse(s2, out result2))
				{
					text2 = array[0].Trim();
				}
			}
		}
		// Returns early when the base name plus the extension is not yet taken.
		if (!names.Contains(text2 + extension))
		{
			return text2 + extension;
		}
		int num = 1;
		string text3 = text + StringPool.GetString(313760837);
		if (!useLabel)
		{
			text3 = string.Empty;
		}
		// Candidates count up from 1 until one is not in names. When useLabel is false, the label
		// is left out between the opener and the number.
		string text4 = text2 + StringPool.GetString(313762144) + text3 + num + StringPool.GetString(313762152) + extension;
		if (caseSensitive)
		{
			while (names.Contains(text4))
			{
				num++;
				text4 = text2 + StringPool.GetString(313762144) + text3 + num + StringPool.GetString(313762152) + extension;
			}
		}
		else
		{
			// Only the lowercased candidate is looked up here, so names needs lowercase entries
			// for this check. The returned candidate keeps its case.
			while (names.Contains(text4.ToLower()))
			{
				num++;
				text4 = text2 + StringPool.GetString(313762144) + text3 + num + StringPool.GetString(313762152) + extension;
			}
		}
		return text4;
	}
}
