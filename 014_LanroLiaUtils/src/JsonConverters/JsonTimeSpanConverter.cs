/*
 * Converts TimeSpan to and from ISO 8601 duration strings through XmlConvert; for example, 1 hour
 * 30 minutes becomes PT1H30M. Reading returns null instead of throwing for null tokens, non-string
 * tokens and strings that fail to parse.
 */
using System.Xml;
using Newtonsoft.Json;

namespace LanroLia.Utils.JsonConverters;

public class JsonTimeSpanConverter : JsonConverter
{
    public override bool CanConvert(Type objectType)
    {
        return objectType.Equals(typeof(TimeSpan));
    }

    public override bool CanRead => true;
    
    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        if (value is null)
        {
            serializer.Serialize(writer, null);
            return;
        }
        var stringValue = XmlConvert.ToString((TimeSpan)value);
        serializer.Serialize(writer, stringValue);
    }

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
            return null;
        object? result;
        if (reader.TokenType == JsonToken.String)
        {
            var stringValue = (string)reader.Value;
            try
            {
                // Only FormatException is caught, so any other exception from parsing reaches the
                // serializer.
                result = XmlConvert.ToTimeSpan(stringValue);
            }
            catch (FormatException)
            {
                result = null;
            }
        }
        else
        {
            return null;
        }

        return result;
    }
}
