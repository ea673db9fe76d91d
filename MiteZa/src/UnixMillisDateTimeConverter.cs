using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using System.Text.Json;
using System.Text.RegularExpressions;

/// <summary>
/// Reads timestamps wrapped in a pattern with epoch milliseconds, or falls back to
/// DateTime.TryParse; writes the millisecond form.
/// </summary>
internal sealed class UnixMillisDateTimeConverter : JsonConverter<DateTime>
{
    private static readonly DateTime unixTimestampStart = new DateTime(1970, 01, 01, 00, 00, 00);
    private static readonly Regex microsoftTimestampRegex = new Regex(StringPool.GetString(313524434), RegexOptions.CultureInvariant);
    public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var datetimeString = reader.GetString();
        var match = microsoftTimestampRegex.Match(datetimeString);
        if (match.Success && long.TryParse(match.Groups[1].Value, NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out long microsoftTimestamp))
        {
            // The epoch constant has DateTimeKind.Unspecified, so the result carries no UTC kind
            // despite the name.
            var utcDateTime = unixTimestampStart.AddMilliseconds(microsoftTimestamp);
            return utcDateTime;
        }
        DateTime dateTimeOut = DateTime.Now;
        // Fallback parse uses the current culture; text that fails both parses throws
        // JsonException.
        if (DateTime.TryParse(datetimeString, out dateTimeOut))
        {
            return dateTimeOut;
        }
        throw new JsonException();
    }

    public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
    {
        // The value's Kind is not considered; local and UTC values are both measured from the same
        // epoch.
        var timespan = value - unixTimestampStart;
        var microsoftTimestamp = Convert.ToInt64(timespan.TotalMilliseconds); // JavaScript is millisecond not Unix full second
        var datetimeString = FormattableString.Invariant(FormattableStringFactory.Create(StringPool.GetString(313524407), new object[] { microsoftTimestamp }));
        writer.WriteStringValue(datetimeString);
    }
}
