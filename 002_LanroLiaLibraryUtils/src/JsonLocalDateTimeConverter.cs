/*
 * Subclass of the UTC DateTime converter that works in local time: text carries a numeric offset
 * instead of a Z, Utc values are made local before writing, and parsed DateTimeOffset tokens
 * become local DateTimes. CanConvert and CanRead come from the base.
 */
using Newtonsoft.Json;
using LanroLia.Utils;
using System;
using System.Globalization;

namespace LanroLia.Library.Utils
{
    /// <summary>
    /// This class exists only for backward compatibility. All parsed DateTimes will default to UTC. 
    /// </summary>
    public class JsonLocalDateTimeConverter : JsonDateTimeConverter
    {
        /// <summary>
        /// The base constant is private, so this one is separate; the zzz part writes and reads an
        /// offset such as +02:00.
        /// </summary>
        private const string _timeFormat = "yyyy-MM-ddTHH\\:mm\\:ss.fffzzz";

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            if (reader.TokenType == JsonToken.Integer)
            {
                return DateTimeHelper.ParseUnixTimeSeconds((long)reader.Value);
            }

            if (reader.TokenType == JsonToken.Date)
            {
                return reader.Value is DateTimeOffset offsetValue ? offsetValue.LocalDateTime : reader.Value;
            }

            if (reader.TokenType == JsonToken.String)
            {
                //This format specifiers will parse to string in both UTC and Local
                if (
                    DateTime.TryParseExact((string)reader.Value, _timeFormat, null, DateTimeStyles.None, out var retTime))
                {
                    return retTime;
                }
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

            var dateTime = (DateTime)((dynamic)value);
            if (dateTime.Kind == DateTimeKind.Utc)
            {
                dateTime = ((dynamic)value).ToLocalTime();
            }
            var timeString = dateTime.ToString(_timeFormat);
            serializer.Serialize(writer, timeString);
        }
    }
}
