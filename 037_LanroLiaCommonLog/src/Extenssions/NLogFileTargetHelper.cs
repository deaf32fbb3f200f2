/*
 * Sets FileTarget properties by option name through reflection. The constructor builds a
 * case-insensitive map from each name in NLogFileTargetAttributes.AllAttributes to its FileTarget
 * property, and SetOption finds the property, converts the string value to its type and assigns
 * it. One instance is shared through a Lazy in the configuration extensions, and the map is not
 * changed after construction.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using NLog;
using NLog.Layouts;
using NLog.Targets;

namespace LanroLia.Common.Log.Extenssions;

internal sealed class NLogFileTargetHelper
{
    private readonly Dictionary<string, PropertyInfo> _properties;

    public NLogFileTargetHelper()
    {
        _properties = new Dictionary<string, PropertyInfo>(StringComparer.InvariantCultureIgnoreCase);
        Logger logger = LogManager.GetCurrentClassLogger();
        // Lookup failures are logged, not thrown, leaving the map with the properties found before
        // the failure; missing options then fail in SetOption as unknown.
        try
        {
            Type type = typeof(FileTarget);
            string[] allAttributes = NLogFileTargetAttributes.AllAttributes;
            foreach (string text in allAttributes)
            {
                // IgnoreCase lets the property name differ in case, but the map key is the name
                // from the array.
                PropertyInfo property = type.GetProperty(text, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty | BindingFlags.SetProperty);
                if (property != null)
                {
                    _properties.Add(text, property);
                }
                else
                {
                    logger.Warn("Property for option '" + text + "' not found.");
                }
            }
        }
        catch (Exception ex)
        {
            logger.Error(ex, "Log rotate initialization failed.");
        }
    }

    public void SetOption(FileTarget fileTarget, string option, string value)
    {
        if (_properties.TryGetValue(option, out var value2))
        {
            object value3 = ConvertValueToType(value, value2.PropertyType);
            value2.SetValue(fileTarget, value3);
            return;
        }

        // Names not in the map, including ones whose property was not found, throw here.
        throw new ArgumentException("Unknown log rotate option '" + option + "'.");
    }

    /// <summary>
    /// Matches the exact target type against a fixed list; text from GetLogRotateConfig parses
    /// back, e.g. "True" through Convert.ToBoolean and "10" through Convert.ToInt32 or ToInt64.
    /// </summary>
    private static object ConvertValueToType(string value, Type type)
    {
        try
        {
            Type type2 = type;
            if (type2 != null)
            {
                if (type2 == typeof(string))
                {
                    return value;
                }

                if (type2 == typeof(bool))
                {
                    return Convert.ToBoolean(value);
                }

                if (type2 == typeof(int))
                {
                    return Convert.ToInt32(value);
                }

                if (type2 == typeof(long))
                {
                    return Convert.ToInt64(value);
                }

                if (type2.IsEnum)
                {
                    return Enum.Parse(type, value, ignoreCase: true);
                }

                if (type2 == typeof(System.Text.Encoding))
                {
                    return System.Text.Encoding.GetEncoding(value);
                }

                if (type2 == typeof(LineEndingMode))
                {
                    return LineEndingMode.FromString(value);
                }

                if (type2 == typeof(Layout))
                {
                    return Layout.FromString(value);
                }
            }

            // The catch below rewraps this like any parse error, so callers only see
            // InvalidOperationException with the cause inside.
            throw new ArgumentException("Unknown type.", "type");
        }
        catch (Exception innerException)
        {
            throw new InvalidOperationException("Cannot parse option value.", innerException);
        }
    }
}
