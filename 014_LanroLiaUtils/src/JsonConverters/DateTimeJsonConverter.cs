/*
 * Newtonsoft.Json converters for DateTime: the base class writes UTC text ending in Z, and the
 * derived class writes local time with its offset. Both read null, integer Unix seconds, date
 * tokens the reader has already parsed, and strings in their exact format. Any other string or
 * token returns existingValue unchanged.
 */
using Newtonsoft.Json;

namespace LanroLia.Utils.JsonConverters;

public class JsonDateTimeConverter : JsonConverter
{
    private const string _timeFormat = @"yyyy-MM-ddTHH\:mm\:ss.fff\Z";
    public override bool CanConvert(Type objectType)
    {
        return objectType.Equals(typeof(DateTime));
    }

    public override bool CanRead => true;

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        switch (reader.TokenType)
        {
            case JsonToken.Null:
                return null;
            case JsonToken.Integer:
                return DateTimeHelper.ParseUnixTimeSeconds((long)reader.Value);
        }

        // Only the exact format with milliseconds matches, such as 2016-01-23T12:19:22.000Z, and
        // the result has Kind Unspecified; a string without milliseconds falls through to
        // existingValue.
        if 
        (
            reader.TokenType == JsonToken.String &&
            DateTime.TryParseExact((string)reader.Value, _timeFormat, null, System.Globalization.DateTimeStyles.None, out var result)
        )
        {
            return result;
        }
        if (reader.TokenType == JsonToken.Date)
        {
            return (DateTime)reader.Value;
        }
        return existingValue;
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        if (value == null)
        {
            serializer.Serialize(writer, null);
            return;
        }
        // write output in "zulu" time with the 'Z' postfix
        var dateTime = (DateTime)value;
        // Only Local values are shifted. Unspecified values are written as they are, so they get
        // the Z suffix with no conversion.
        if(dateTime.Kind == DateTimeKind.Local)
            dateTime = dateTime.ToUniversalTime();
        var text = dateTime.ToString(_timeFormat);
        serializer.Serialize(writer, text);
    }
}

/// <summary>
/// Its _timeFormat hides the base constant instead of replacing it, because the base methods are
/// bound to their own private constant; that is why both ReadJson and WriteJson are overridden
/// here.
/// </summary>
public class JsonLocalDateTimeConverter : JsonDateTimeConverter
{
    //"2016-01-23T15:19:22+03:00";
    private const string _timeFormat = @"yyyy-MM-ddTHH\:mm\:ss.fffzzz";

    /// <summary>
    /// Like the base converter, date tokens from readers that already parsed the string are
    /// accepted as well.
    /// </summary>
    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        switch (reader.TokenType)
        {
            case JsonToken.Null:
                return null;
            case JsonToken.Integer:
                return DateTimeHelper.ParseUnixTimeSeconds((long)reader.Value);
        }

        // A string with an offset, such as 2016-01-23T15:19:22.000+03:00, is converted to the
        // machine's local time zone and gets Kind Local.
        if 
        (
            reader.TokenType == JsonToken.String &&
            DateTime.TryParseExact((string)reader.Value, _timeFormat, null, System.Globalization.DateTimeStyles.None, out var result)
        )
        {
            return result;
        }
        if (reader.TokenType == JsonToken.Date)
        {
            return reader.Value is DateTimeOffset offsetValue ? offsetValue.LocalDateTime : (DateTime)reader.Value;
        }
        return existingValue;
    }

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        if (value == null)
        {
            serializer.Serialize(writer, null);
            return;
        }
        // write output in local time with the offset postfix
        var dateTime = (DateTime)value;
        // Unspecified values are treated as local, so zzz appends the local machine's offset.
        if(dateTime.Kind == DateTimeKind.Utc)
            dateTime = dateTime.ToLocalTime();
        var text = dateTime.ToString(_timeFormat);
        serializer.Serialize(writer, text);
    }
}
