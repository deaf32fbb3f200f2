/*
 * Newtonsoft.Json converter for DateTime: it writes UTC text with millisecond precision and a
 * trailing Z, and reads integers as Unix seconds, strings in that same pattern, or dates the
 * reader already parsed.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using LanroLia.Utils;

namespace LanroLia.Library.Utils
{
    public class JsonDateTimeConverter : JsonConverter
    {
        private const string _timeFormat = "yyyy-MM-ddTHH\\:mm\\:ss.fff\\Z";

        public override bool CanConvert(Type objectType)
        {
            return objectType.Equals(typeof(DateTime));
        }

        public override bool CanRead => true;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            if (reader.TokenType == JsonToken.Integer)
            {
                // Integers are always seconds: 60 becomes one minute after the Unix epoch, with
                // Kind Utc.
                return DateTimeHelper.ParseUnixTimeSeconds((long)reader.Value);
            }

            if (reader.TokenType == JsonToken.String)
            {
                //This format specifiers will parse to string in both UTC and Local
                if (
                    DateTime.TryParseExact((string) reader.Value, _timeFormat,null, DateTimeStyles.None, out var retTime))
                {
                    return retTime;
                }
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

            var dateTime = (DateTime) ((dynamic) value);
            // Local values are converted to UTC first; Utc and Unspecified ones are written
            // unchanged with the Z appended.
            if (dateTime.Kind == DateTimeKind.Local)
            {
                dateTime = ((dynamic) value).ToUniversalTime();
            }
            var timeString = dateTime.ToString(_timeFormat);
            serializer.Serialize(writer, timeString);
        }
    }
}
