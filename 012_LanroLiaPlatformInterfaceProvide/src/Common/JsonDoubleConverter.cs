/*
 * A write-only Newtonsoft converter for double values. NaN and the infinities are written as bare
 * symbols, and finite numbers are written normally. CanRead is false, so the serializer reads
 * doubles with its default handling and ReadJson is never called.
 */
using Newtonsoft.Json;
using System;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Common
{
    public class JsonDoubleConverter : JsonConverter
    {
        public override bool CanRead => false;

        public override bool CanConvert(Type objectType)
        {
            return objectType.Equals(typeof(double));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            double number = (double)value;
            if (double.IsNaN(number) || double.IsNegativeInfinity(number) || double.IsPositiveInfinity(number))
            {
                // FloatFormatHandling.Symbol renders the value as NaN, Infinity or -Infinity.
                // WriteRawValue emits that text as-is, without quotes.
                string strValue = JsonConvert.SerializeObject(number,
                    new JsonSerializerSettings() { FloatFormatHandling = FloatFormatHandling.Symbol });
                writer.WriteRawValue(strValue);
            }
            else
            {
                writer.WriteValue(number);
            }
        }
    }
}
