/*
 * Newtonsoft.Json converter that writes TimeSpan values as ISO 8601 duration strings through
 * XmlConvert, so 90 minutes becomes PT1H30M, and parses such strings back.
 */
using Newtonsoft.Json;
using System;
using System.Xml;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Common
{
    public class JsonTimeSpanConverter : JsonConverter
    {
        private const string _timeFormat = "dd\\:hh\\:mm";

        public override bool CanConvert(Type objectType)
        {
            // Matches TimeSpan only, by exact type.
            return objectType.Equals(typeof(TimeSpan));
        }

        public override bool CanRead => true;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                serializer.Serialize(writer, null);
                return;
            }

            // The value is cast directly, so it must be a boxed TimeSpan.
            string timeString = XmlConvert.ToString((TimeSpan)value);
            serializer.Serialize(writer, timeString);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            if (reader.TokenType == JsonToken.String)
            {
                var src = (string)reader.Value;
                try
                {
                    return XmlConvert.ToTimeSpan(src);
                }
                catch (FormatException)
                {
                    // A malformed duration string gives null instead of throwing.
                    return null;
                }
            }

            // Any other token, such as a number, also reads as null.
            return null;
        }
    }
}
