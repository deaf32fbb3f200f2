using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LanroLia.Storage.Management.Converters
{
    /// <summary>
    /// Reads an object whose JSON names differ from its members: each name found in
    /// PropertyMappings is read as the member it maps to, other names as they are. Write-only
    /// conversion is not offered.
    /// </summary>
    public abstract class CustomJsonConverter : JsonConverter
    {
        protected abstract Dictionary<string, string> PropertyMappings { get; set; }

        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType) => objectType.IsClass;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var mapped = new JObject();
            foreach (JProperty property in JObject.Load(reader).Properties())
            {
                mapped[PropertyMappings.TryGetValue(property.Name, out string name) ? name : property.Name] = property.Value;
            }

            object target = existingValue ?? Activator.CreateInstance(objectType, true);
            using (JsonReader mappedReader = mapped.CreateReader())
            {
                serializer.Populate(mappedReader, target);
            }

            return target;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException($"{GetType().Name} only reads JSON.");
        }
    }
}
