/*
 * Serializes any object to JSON for the logs through one shared settings object; its resolver
 * swaps the value of each [SensitiveData] property or field for "*****", and all other members
 * serialize as usual.
 */
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Attributes;

/// <summary>
/// Writes objects as JSON for the logs, with every [SensitiveData] member shown as a placeholder.
/// </summary>
public static class SensitiveDataHelper
{
    private const string SensitiveDataPlaceholder = "*****";

    private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
    {
        ContractResolver = new SensitiveDataContractResolver()
    };

    public static string ToJsonNew(this object o)
    {
        return JsonConvert.SerializeObject(o, Settings);
    }

    /// <summary>
    /// Decides per member as contracts are built, so the check runs once per member rather than
    /// once per value written.
    /// </summary>
    private class SensitiveDataContractResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            if (member.GetCustomAttribute<SensitiveDataAttribute>() != null)
            {
                // With the declared type set to string, the placeholder is written as text even
                // when the member is, say, an int.
                property.PropertyType = typeof(string);
                // The real value is never read, so a marked Password holding "secret" is logged as
                // "*****".
                property.ValueProvider = new PlaceholderValueProvider();
            }
            return property;
        }
    }

    private class PlaceholderValueProvider : IValueProvider
    {
        public object GetValue(object target) => SensitiveDataPlaceholder;

        /// <summary>
        /// Writes are dropped, so reading JSON with these settings leaves marked members unchanged.
        /// </summary>
        public void SetValue(object target, object value)
        {
        }
    }
}
