using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LanroLia.DTO.Annotations;

namespace LanroLia.Performance.Client;

/// <summary>
/// Maps record bins and map values to typed objects. A type map names each writable property by its
/// <see cref="AerospikePropertyNameAttribute"/>, or by the property name when it has none; a
/// converter map turns a source object into the target with a given function.
/// </summary>
internal sealed class AerospikeMapper
{
    private sealed class TypeMap
    {
        public Dictionary<string, PropertyInfo> Properties { get; init; }
        public bool IgnoreMissing { get; init; }
    }

    private readonly Dictionary<Type, TypeMap> _typeMaps = new();
    private readonly Dictionary<(Type, Type), Delegate> _converters = new();

    /// <summary>
    /// With <paramref name="ignoreMissing"/>, a property whose name is not in the source map keeps
    /// its default value; otherwise mapping such a source throws.
    /// </summary>
    public void CreateMap<T>(bool ignoreMissing)
    {
        _typeMaps[typeof(T)] = new TypeMap
        {
            Properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanWrite)
                .ToDictionary(p => p.Name),
            IgnoreMissing = ignoreMissing
        };
    }

    /// <summary>
    /// With <paramref name="ignoreMissing"/>, a missing (null) source maps to the target's default
    /// value; otherwise it throws.
    /// </summary>
    public void CreateMap<TSrc, TDst>(Func<AerospikeMapper, TSrc, TDst> converter, bool ignoreMissing)
    {
        _converters[(typeof(TSrc), typeof(TDst))] = (Func<AerospikeMapper, TSrc, TDst>)((mapper, src) =>
        {
            if (src is null)
                return ignoreMissing ? default : throw new ArgumentNullException(nameof(src));
            return converter(mapper, src);
        });
    }

    public string GetAerospikePropertyName<T>(string propName)
    {
        if (!GetTypeMap(typeof(T)).Properties.TryGetValue(propName, out var property))
            throw new ArgumentException($"Type '{typeof(T)}' has no mapped property '{propName}'.", nameof(propName));
        return GetName(property);
    }

    public TDst Map<TDst>(IDictionary source)
    {
        var typeMap = GetTypeMap(typeof(TDst));
        if (source == null)
            return default;

        var result = Activator.CreateInstance<TDst>();
        foreach (var property in typeMap.Properties.Values)
        {
            var name = GetName(property);
            if (!source.Contains(name))
            {
                if (typeMap.IgnoreMissing)
                    continue;
                throw new KeyNotFoundException($"Value '{name}' for '{typeof(TDst)}.{property.Name}' not found.");
            }
            property.SetValue(result, ConvertValue(source[name], property.PropertyType));
        }
        return result;
    }

    public TDst Map<TSrc, TDst>(TSrc source)
    {
        if (!_converters.TryGetValue((typeof(TSrc), typeof(TDst)), out var converter))
            throw new InvalidOperationException($"Map from '{typeof(TSrc)}' to '{typeof(TDst)}' is not created.");
        return ((Func<AerospikeMapper, TSrc, TDst>)converter)(this, source);
    }

    private TypeMap GetTypeMap(Type type) =>
        _typeMaps.TryGetValue(type, out var typeMap)
            ? typeMap
            : throw new InvalidOperationException($"Map for '{type}' is not created.");

    private static string GetName(PropertyInfo property) =>
        property.GetCustomAttribute<AerospikePropertyNameAttribute>()?.Name ?? property.Name;

    /// <summary>
    /// Record values come back as long, double, string or maps; numbers are converted to the
    /// property's type (a long bin into a double property, a number into a bool? as non-zero).
    /// </summary>
    private static object ConvertValue(object value, Type type)
    {
        if (value == null || type.IsInstanceOfType(value))
            return value;
        var target = Nullable.GetUnderlyingType(type) ?? type;
        return Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
    }
}
