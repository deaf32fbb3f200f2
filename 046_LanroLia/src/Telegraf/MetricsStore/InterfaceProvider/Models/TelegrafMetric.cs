using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

using Microsoft.AspNetCore.Mvc.ModelBinding.Validation;
using Newtonsoft.Json;

using LanroLia.Common.Data.Model;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Models;

/// <summary>
/// Represents the metric that <b>Telegraf</b> may write in JSON format. This structure must match the Telegraf's
/// JSON output. For more details see the https://github.com/influxdata/telegraf/blob/master/plugins/outputs/file/README.md
/// and the https://github.com/influxdata/telegraf/tree/master/plugins/serializers/json#standard-json-format
/// </summary>
[DebuggerDisplay("({Type},{Plugin},{DateTime})")]
public sealed class TelegrafMetric : ModelBase
{
    /// <summary>
    /// Used as the EnumDataType error text, so it must remain a constant expression built only from
    /// constants.
    /// </summary>
    private const string TypeIsInvalidErrorMessage = $"The field {MetricKeys.Name} is invalid. " +
                                                     $"Valid values are '{MetricKeys.Types.Event}' or " +
                                                     $"'{MetricKeys.Types.Metric}'.";

    /// <summary>
    /// Plugin lookups are cached per instance and are not part of the serialized form.
    /// </summary>
    [NonSerialized]
    private PluginType? _pluginType;

    /// <summary>
    /// An empty cached name is treated as not cached, so the tag is read again on each access.
    /// </summary>
    [NonSerialized]
    private string _pluginName;

    /// <summary>
    /// The time when the measurement occurred.
    /// </summary>
    [Range(0, long.MaxValue)]
    [DataMember(Name = MetricKeys.Timestamp)]
    public long Timestamp { get; set; }

    /// <summary>
    /// The type of measurement. Normally <b>log</b> for events and <b>metric</b> for the other ones.
    /// </summary>
    [DataMember(Name = MetricKeys.Name)]
    [EnumDataType(typeof(TelegrafMetricType), ErrorMessage = TypeIsInvalidErrorMessage)]
    public TelegrafMetricType Type { get; set; }

    /// <summary>
    /// The name-value pairs of the metric's tags - characteristics of the metric. The tag list must contain at least
    /// the <b>plugin_name</b> and <b>host</b> tags.
    /// </summary>
    [Required]
    [MinLength(2)]
    [DataMember(Name = MetricKeys.TagsMap)]
    public Dictionary<string, string> Tags { get; set; }

    /// <summary>
    /// The measured values or other data specific to the input plugin.
    /// </summary>
    [Required]
    [MinLength(1)]
    [DataMember(Name = MetricKeys.FieldsMap)]
    public Dictionary<string, object> Fields { get; set; }

    /// <summary>
    /// Gets the <see cref="DateTimeOffset"/> value that corresponds to the Unix timestamp (UTC) of the event or metric.
    /// </summary>
    [JsonIgnore]
    [IgnoreDataMember]
    [ValidateNever]
    public DateTimeOffset DateTime => DateTimeOffset.FromUnixTimeSeconds(Timestamp);

    /// <summary>
    /// Gets the type of the plugin.
    /// </summary>
    [JsonIgnore]
    [IgnoreDataMember]
    [ValidateNever]
    public PluginType Plugin => _pluginType ??= PluginTypeExtensions.GetPluginType(PluginName);

    /// <summary>
    /// Gets the name of the plugin from the "plugin_name" tag.
    /// </summary>
    [JsonIgnore]
    [IgnoreDataMember]
    [ValidateNever]
    public string PluginName => string.IsNullOrEmpty(_pluginName) ? _pluginName = GetTag(MetricKeys.Tags.PluginName) : _pluginName;

    /// <summary>
    /// Checks if the tag with the specified name exists.
    /// </summary>
    /// <param name="name">
    /// The tag name.
    /// </param>
    /// <returns>
    /// <b>true</b> if the tag exists, otherwise <b>false</b>.
    /// </returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool TagExists(string name)
    {
        return Tags.ContainsKey(name);
    }

    /// <summary>
    /// Gets the tag value by its name.
    /// </summary>
    /// <param name="name">
    /// The tag name.
    /// </param>
    /// <returns>
    /// The tag value. <i>null</i> is returned if the tag field has <i>null</i> value too.
    /// </returns>
    /// <exception cref="KeyNotFoundException">
    /// The tag is not found.
    /// </exception>
    public string GetTag(string name)
    {
        if (Tags.TryGetValue(name, out var value))
        {
            return value;
        }

        // ThrowNotFound always throws; the return below only satisfies the compiler.
        ThrowNotFound(name, true);
        return null;
    }

    /// <summary>
    /// Attempts to get the tag value by its name.
    /// </summary>
    /// <param name="name">
    /// The tag name.
    /// </param>
    /// <param name="value">
    /// Out. The tag value if the tag exists; otherwise it is set to <b>null</b>.
    /// </param>
    /// <returns>
    /// <b>true</b> if the value exists; otherwise <b>false</b>.
    /// </returns>
    public bool TryGetTag(string name, out string value)
    {
        if (Tags.TryGetValue(name, out value))
        {
            return true;
        }

        value = null;
        return false;
    }

    /// <summary>
    /// Remove the specified tag from the metric.
    /// </summary>
    /// <param name="name">
    /// The name of the tag to remove.
    /// </param>
    /// <returns>
    /// <b>true</b> if the tag was successfully removed;
    /// <b>false</b> if the tag didn't exist.
    /// </returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool RemoveTag(string name)
    {
        return Tags.Remove(name);
    }

    /// <summary>
    /// Checks if the metric contains a field with the specified name.
    /// </summary>
    /// <param name="name">
    /// The metric field name.
    /// </param>
    /// <returns>
    /// <b>true</b> if the field exists, otherwise <b>false</b>.
    /// </returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool FieldExists(string name)
    {
        return Fields.ContainsKey(name);
    }

    /// <summary>
    /// Gets the value of the field with the specified name and cast from <see cref="object"/> to the specified type.
    /// </summary>
    /// <typeparam name="T">
    /// The type to which the value must be casted.
    /// </typeparam>
    /// <param name="name">
    /// The field name.
    /// </param>
    /// <returns>
    /// The field value.
    /// </returns>
    public T GetField<T>(string name)
    {
        // A missing field throws KeyNotFoundException, unlike TryGetField, which returns false.
        if (!Fields.TryGetValue(name, out var val))
        {
            ThrowNotFound(name, false);
            return default;
        }

        // An exact type match is returned without conversion; for example a boxed long read as
        // long.
        if (val is T t)
        {
            return t;
        }

        // JSON numbers may be deserialized as long or double, so conversion bridges them: a long 5
        // read as double gives 5.0, and a double 2.7 read as long gives 3 through Convert
        // rounding.
        if (val is IConvertible converted)
        {
            try
            {
                // A conversion failure such as FormatException or OverflowException is rethrown as
                // InvalidCastException with the original as inner exception.
                return (T)converted.ToType(typeof(T), null);
            }
            catch (Exception e)
            {
                // ThrowInvalidType always throws, so control never falls through to the second
                // call.
                ThrowInvalidType(name, false, typeof(T), val?.GetType(), e);
            }
        }

        // Reached for null values and for non-IConvertible values; a null field therefore throws
        // even when T is a reference type.
        ThrowInvalidType(name, false, typeof(T), val?.GetType());
        return default;
    }

    /// <summary>
    /// Gets the value of the specified field as <see cref="double"/> value.
    /// </summary>
    /// <param name="name">
    /// The field name.
    /// </param>
    /// <returns>
    /// The field value.
    /// </returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public double GetDoubleField(string name)
    {
        return GetField<double>(name);
    }

    /// <summary>
    /// Gets the value of the specified field as 64-bit signed integer value.
    /// </summary>
    /// <param name="name">
    /// The field name.
    /// </param>
    /// <returns>
    /// The field value.
    /// </returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public long GetInt64Field(string name)
    {
        return GetField<long>(name);
    }

    /// <summary>
    /// Gets the value of the specified field as <see cref="string"/> value.
    /// </summary>
    /// <param name="name">
    /// The field name.
    /// </param>
    /// <returns>
    /// The field value.
    /// </returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public string GetStringField(string name)
    {
        return GetField<string>(name);
    }

    /// <summary>
    /// Attempts to get the value of the specified field.
    /// </summary>
    /// <param name="name">
    /// The field name.
    /// </param>
    /// <param name="value">
    /// Out. The field value cast to the specified type.
    /// </param>
    /// <typeparam name="T">
    /// The type to cast the field value to.
    /// </typeparam>
    /// <returns>
    /// <b>true</b> if the field exists; otherwise <b>false</b>.
    /// </returns>
    public bool TryGetField<T>(string name, out T value)
    {
        // Unlike GetField, conversion failures and null values both return false with value set to
        // default.
        if (Fields.TryGetValue(name, out object val))
        {
            if (val is T t)
            {
                value = t;
                return true;
            }

            if (val is IConvertible converted)
            {
                try
                {
                    value = (T)converted.ToType(typeof(T), null);
                    return true;
                }
                catch
                {
                    // Just skip any errors.
                }
            }
        }

        value = default;
        return false;
    }

    /// <summary>
    /// Remove the specified field from the metric.
    /// </summary>
    /// <param name="name">
    /// The name of the field to remove.
    /// </param>
    /// <returns>
    /// <b>true</b> if the field was successfully removed;
    /// <b>false</b> if the field didn't exist.
    /// </returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool RemoveField(string name)
    {
        return Fields.Remove(name);
    }

    /// <summary>
    /// Creates a new <see cref="TelegrafMetric"/> object that is a copy of the current object.
    /// </summary>
    /// <param name="deepCloneTags">
    /// If set to <b>true</b> then the copy is also performed for the Tags, otherwise only the Fields are copied.
    /// </param>
    /// <returns>
    /// A new <see cref="TelegrafMetric"/> object that is a copy of the this instance.
    /// </returns>
    public TelegrafMetric Clone(bool deepCloneTags = false)
    {
        // MemberwiseClone also copies the cached plugin fields, so the copy starts with the same
        // Plugin and PluginName.
        var result = (TelegrafMetric)MemberwiseClone();
        // Fields get a new dictionary, but values are shared references; mutable values are not
        // copied.
        result.Fields = new Dictionary<string, object>(Fields);

        // Without deepCloneTags both instances share one Tags dictionary, so RemoveTag on either
        // affects both.
        if (deepCloneTags)
        {
            result.Tags = new Dictionary<string, string>(Tags);
        }

        return result;
    }

    private static void ThrowNotFound(string name, bool isTag)
    {
        string kind = isTag ? "tag" : "field";
        // KeyNotFoundException matches what dictionary indexing would throw, so callers can catch
        // either.
        throw new KeyNotFoundException($"The requested {kind} '{name}' not found.");
    }

    private static void ThrowInvalidType(string name, bool isTag, Type expected, Type actual, Exception innerException = null)
    {
        string kind = isTag ? "tag" : "field";
        throw new InvalidCastException($"The requested {kind} '{name}' has different type than expected. " +
                                       $"Expected: '{expected}'. Actual: '{actual}'.", innerException);
    }
}
