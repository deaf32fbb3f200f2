/*
 * Adds reading to the base date-time converter. JSON null becomes null, and the string "current"
 * becomes the current UTC time. All other tokens go to the base converter.
 */
using Newtonsoft.Json;
using System;
using LanroLia.Utils.JsonConverters;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Common
{
    public class JsonPerformanceDateTimeConverter : JsonDateTimeConverter
    {
        public override bool CanRead
        {
            get
            {
                return true;
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if(reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            if (reader.TokenType == JsonToken.String)
            {
                var value = (string)reader.Value;
                //"current" is hardcoded special value for RealTime historical requests
                if (value == "current")
                {
                    // The time is taken when the token is parsed, so two "current" fields in one
                    // document can differ by the time spent reading between them.
                    return DateTime.UtcNow;
                }
            }
            
            return base.ReadJson(reader, objectType, existingValue, serializer);
        }
    }
}
