/*
 * Read-only Newtonsoft.Json converter for decimal and decimal? that accepts numeric or string
 * tokens and often falls back to zero instead of failing.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LanroLia.Utils.Serialization;

public class DecimalConverter : JsonConverter
{
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(decimal) || objectType == typeof(decimal?);
    }

    /// <summary>
    /// Newtonsoft checks this before writing and serializes decimals itself, so WriteJson is not
    /// reached.
    /// </summary>
    public override bool CanWrite => false;

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue,
        JsonSerializer serializer)
    {
        var token = JToken.Load(reader);
        if (token.Type == JTokenType.Float || token.Type == JTokenType.Integer)
        {
            return token.ToObject<decimal>();
        }

        if (token.Type == JTokenType.String)
        {
            // Parsing uses en-US and any number style, so "1,234.50" gives 1234.50; an unparseable
            // string gives zero, even for decimal?.
            if (decimal.TryParse(token.ToString(), NumberStyles.Any, new CultureInfo("en-US"), out var result))
            {
                return result;
            }

            return decimal.Zero;
        }

        if (token.Type == JTokenType.Null && objectType == typeof(decimal?))
        {
            return null;
        }

        // For plain decimal, null and any other token type become zero; for decimal?, tokens other
        // than null, numbers and strings throw.
        if (objectType == typeof(decimal))
        {
            return decimal.Zero;
        }

        throw new JsonSerializationException("Unexpected token type: " + token.Type);
    }

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        throw new NotSupportedException();
    }
}
