/*
 * Keeps the base converter's reading rules but writes each DateTime as a JSON integer of Unix
 * seconds.
 */
using System;
using Newtonsoft.Json;
using LanroLia.Library.Utils;
using LanroLia.Utils;

namespace LanroLia.Platform.Plugin.VSAManagement.Performance
{
    /// <summary>
    /// Writes DateTime values as Unix time in seconds.
    /// </summary>
    public class JsonUnixDateTimeConverter : JsonDateTimeConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                serializer.Serialize(writer, null);
                return;
            }

            var dateTime = (DateTime)value;
            if (dateTime.Kind == DateTimeKind.Local)
            {
                dateTime = dateTime.ToUniversalTime();
            }
            // Fractions of a second are dropped, and an Unspecified value is treated as local time
            // by the DateTimeOffset conversion.
            var unixTime = dateTime.ToUnixTimeSeconds();
            serializer.Serialize(writer, unixTime);
        }
    }
}
