/*
 * Writes an object as one flat JSON object built from its DataMember-marked public properties,
 * choosing a writer for each property by its exact declared type. WriteJson gathers the
 * properties, opens the object and hands each property to a helper that writes its name and value.
 * The helpers share one naming rule: use the DataMember name, otherwise fall back to the CLR name
 * or, for pairs and dictionaries, to their own keys. Values are passed back to the serializer, so
 * nested objects still use their own attributes and the serializer's settings.
 */
using Newtonsoft.Json;
using LanroLia.Platform.Plugin.VSAManagement.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService
{
    /// <summary>
    /// Write-only converter that emits only properties marked DataMember, naming each by its
    /// DataMember name. Fields are skipped even when they carry the attribute.
    /// </summary>
    public class CustomPropertyConverter : JsonConverter
    {
        /// <summary>
        /// Accepts every type, so which objects this converter writes depends only on where it is
        /// attached, such as a JsonConverter attribute on a class.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return true;
        }

        /// <summary>
        /// Reading is not supported, so deserialization falls back to other handling and ReadJson
        /// is never meant to run.
        /// </summary>
        public override bool CanRead => false;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // A null root value is written as JSON null, and no object is opened.
            if (value == null)
            {
                serializer.Serialize(writer, null);
                return;
            }

            // Only public instance properties are considered, and DataMember Order is never read,
            // so output order follows reflection rather than Order 0, 1, 2 and so on.
            var properties = value.GetType().GetProperties()
                .Where(p => p.GetCustomAttributes(typeof(DataMemberAttribute), true).Any());

            // All properties go inside this one object, so each helper writes one name and value,
            // or one per entry for an unnamed dictionary.
            writer.WriteStartObject();
            foreach (var property in properties)
            {
                // Exact type matches only; derived or nullable types go to the generic writer.
                if (property.PropertyType == typeof(KeyValuePair<string, string>))
                {
                    WriteKeyValuePairType(property, writer, value, serializer);
                }
                else if (property.PropertyType == typeof(Dictionary<string, string>))
                {
                    WriteDictionaryType(property, writer, value, serializer);
                }
                else if (property.PropertyType == typeof(DateTime))
                {
                    WriteDateTime(property, writer, value, serializer);
                }
                else
                {
                    WriteOther(property, writer, value, serializer);
                }
            }
            writer.WriteEndObject();
        }

        private void WriteKeyValuePairType(PropertyInfo property, JsonWriter writer, object value, JsonSerializer serializer)
        {
            // KeyValuePair is a struct, so the unboxing cast always has a value to work with.
            var kvp = (KeyValuePair<string, string>)property.GetValue(value);
            var nameAttribute = property.GetCustomAttributes(typeof(DataMemberAttribute), true).First();
            var propertyName = ((DataMemberAttribute)nameAttribute).Name;

            // Without a DataMember name, the pair's own key becomes the JSON property name.
            var isPropertyNameValid = !string.IsNullOrEmpty(propertyName);
            if (isPropertyNameValid)
            {
                writer.WritePropertyName(propertyName);
                // With a name, the whole pair is handed to the serializer and nested under that
                // name.
                serializer.Serialize(writer, kvp);
            }
            else
            {
                writer.WritePropertyName(kvp.Key);
                serializer.Serialize(writer, kvp.Value);
            }
        }

        private void WriteDictionaryType(PropertyInfo property, JsonWriter writer, object value, JsonSerializer serializer)
        {
            var nameAttribute = property.GetCustomAttributes(typeof(DataMemberAttribute), true).First();
            var propertyName = ((DataMemberAttribute)nameAttribute).Name;
            var isPropertyNameValid = !string.IsNullOrEmpty(propertyName);
            // An unset property casts to null; with a name, that null is passed on and written as
            // JSON null.
            var dictValue = (Dictionary<string, string>)property.GetValue(value);
            if (isPropertyNameValid)
            {
                writer.WritePropertyName(propertyName);
                serializer.Serialize(writer, dictValue);
            }
            else
            {
                // Without a name, the entries are spliced into the surrounding object; for
                // example, a dictionary holding "a" to "1" adds "a": "1" beside the other
                // properties.
                foreach (var kvp in dictValue)
                {
                    writer.WritePropertyName(kvp.Key);
                    serializer.Serialize(writer, kvp.Value);
                }
            }
        }

        private void WriteDateTime(PropertyInfo property, JsonWriter writer, object value, JsonSerializer serializer)
        {
            var nameAttribute = property.GetCustomAttributes(typeof(DataMemberAttribute), true).First();
            var propertyName = ((DataMemberAttribute)nameAttribute).Name;
            if (value == null)
            {
                serializer.Serialize(writer, null);
                return;
            }
            // Only non-nullable DateTime properties reach this helper, so the cast always
            // succeeds.
            var dateTime = (DateTime)property.GetValue(value);
            if (string.IsNullOrEmpty(propertyName))
            {
                // The fallback to the CLR property name is the same rule that WriteOther applies.
                propertyName = property.Name;
            }
            writer.WritePropertyName(propertyName);
            // Times are converted to UTC and written with millisecond precision and a trailing Z,
            // for example 2.5 seconds past noon UTC becomes "…T12:00:02.500Z".
            string isoDate = dateTime.ToUniversalTime().ToString("yyyy-MM-ddTHH\\:mm\\:ss.fff\\Z");
            // ToUniversalTime treats a value of Kind Unspecified as local time, and the result is
            // serialized as a plain string, so the serializer's own date settings never apply.
            serializer.Serialize(writer, isoDate);
        }

        private void WriteOther(PropertyInfo property, JsonWriter writer, object value, JsonSerializer serializer)
        {
            var nameAttribute = property.GetCustomAttributes(typeof(DataMemberAttribute), true).First();
            var propertyName = ((DataMemberAttribute)nameAttribute).Name;
            if (string.IsNullOrEmpty(propertyName))
            {
                // Falls back to the CLR property name when DataMember has no name.
                propertyName = property.Name;
            }
            writer.WritePropertyName(propertyName);
            // The property value goes back to the serializer, so enums and nested objects follow
            // its settings and their own attributes, and null becomes JSON null.
            serializer.Serialize(writer, property.GetValue(value, null));
        }
    }
}
