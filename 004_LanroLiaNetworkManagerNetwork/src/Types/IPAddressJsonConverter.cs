using System;
using System.Net;
using Newtonsoft.Json;

namespace LanroLia.NetworkManager.Network.Types
{
    internal class IPAddressJsonConverter : JsonConverter<IPAddress>
    {
        public override void WriteJson(JsonWriter writer, IPAddress value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }

        public override IPAddress ReadJson(JsonReader reader, Type objectType, IPAddress existingValue, bool hasExistingValue,
            JsonSerializer serializer)
        {
            // IPAddress.Parse throws on text that is not an address.
            return IPAddress.Parse((string) reader.Value);
        }
    }
}
