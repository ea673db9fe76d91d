// Stands in for System.Runtime.CompilerServices.DefaultInterpolatedStringHandler (.NET 6), which
// net48 lacks; only the members the callers use.
using System.Text;

namespace System.Runtime.CompilerServices;

internal struct DefaultInterpolatedStringHandler
{
    private StringBuilder builder;

    public DefaultInterpolatedStringHandler(int literalLength, int formattedCount)
    {
        // Starting capacity only: literal characters plus 11 per hole, so 10 literal characters
        // and 2 holes reserve 32.
        builder = new StringBuilder(literalLength + formattedCount * 11);
    }

    public void AppendLiteral(string value) => builder.Append(value);

    public void AppendFormatted<T>(T value) => builder.Append(value);

    /// <summary>
    /// The format is applied with the current culture. Values that are not IFormattable ignore it,
    /// and a null value appends nothing.
    /// </summary>
    public void AppendFormatted<T>(T value, string format) => builder.Append(value is IFormattable formattable ? formattable.ToString(format, null) : value?.ToString());

    public string ToStringAndClear()
    {
        string result = builder.ToString();
        builder.Clear();
        return result;
    }
}
