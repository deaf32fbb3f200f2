/*
 * Writes DateTime as a number of Unix seconds and reuses the base converter for reading, which
 * accepts integer tokens.
 */
using Newtonsoft.Json;

namespace LanroLia.Utils.JsonConverters;

public class JsonUnixDateTimeConverter : JsonDateTimeConverter
{
    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        if (value is null)
        {
            serializer.Serialize(writer, null);
            return;
        }
        var dateTime = (DateTime)value;
        // ToUniversalTime treats Unspecified values as local time and leaves Utc values unchanged.
        var unixTime = DateTimeHelper.ToUnixTimeSeconds(dateTime.ToUniversalTime());
        serializer.Serialize(writer, unixTime);
    }
}
