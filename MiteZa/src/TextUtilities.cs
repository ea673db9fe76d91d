/*
 * Shared XML and text helpers. The writer settings indent, write newlines as character entities
 * and emit UTF-8 without a byte order mark. The class also provides default reader settings,
 * newline replacement and removal of a leading UTF-8 byte order mark.
 */
using System.Text;
using System.Xml;

internal sealed class TextUtilities
{
	public static XmlWriterSettings CreateWriterSettings()
	{
		return new XmlWriterSettings
		{
			NewLineHandling = NewLineHandling.Entitize,
			Indent = true,
			Encoding = new UTF8Encoding(false)
		};
	}

	public static XmlReaderSettings CreateReaderSettings()
	{
		return new XmlReaderSettings();
	}

	public static string NormalizeNewlines(string text)
	{
		text = text.Replace(StringPool.GetString(313768181), System.Environment.NewLine);
		return text;
	}

	public static byte[] StripUtf8Preamble(byte[] data)
	{
		byte[] preamble = System.Text.Encoding.UTF8.GetPreamble();
		// When the mark is present, a 10-byte input becomes a new 7-byte copy. Otherwise the same
		// array is returned unchanged.
		if (ArrayExtensions.StartsWithBytes(data, preamble))
		{
			byte[] array = new byte[data.Length - preamble.Length];
			System.Array.Copy(data, preamble.Length, array, 0, array.Length);
			data = array;
		}
		return data;
	}
}
