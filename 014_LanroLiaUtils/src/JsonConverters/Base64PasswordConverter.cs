/*
 * A Newtonsoft.Json converter for string values: reading turns base64 back into UTF-8 text,
 * writing reverses it, and null stays null both ways.
 */
using System.Text;
using Newtonsoft.Json;

namespace LanroLia.Utils.JsonConverters;

/// <summary>
/// Passwords travel base64-encoded in JSON: reading decodes the UTF-8 text, writing encodes it.
/// </summary>
public class Base64PasswordConverter : JsonConverter
{
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(string);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        // A value that is not valid base64, such as "abc", makes Convert.FromBase64String throw
        // FormatException.
        return reader.Value == null ? null : Encoding.UTF8.GetString(Convert.FromBase64String((string)reader.Value));
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        writer.WriteValue(value == null ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes((string)value)));
    }
}
