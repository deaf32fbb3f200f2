using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NLog;
using NLog.Common;
using static LanroLia.Common.Log.Internal.LogConstants;

namespace LanroLia.Common.Log.Internal;

/// <summary>
/// Represents a JSON converter that uses <see cref="Formatting.Indented"/> formatting for exceptions.
/// </summary>
[DebuggerStepThrough]
internal sealed class IndentedJsonConverter : IJsonConverter
{
    /// <summary>
    /// The JSON converter instance.
    /// </summary>
    public static IndentedJsonConverter Default { get; } = new();

    /// <summary>
    /// Compact by default; each call overrides Formatting. The Error handler swallows member
    /// failures so partial output is still written.
    /// </summary>
    private static readonly JsonSerializerSettings s_settings = new()
    {
        Formatting = Formatting.None,
        ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        NullValueHandling = NullValueHandling.Ignore,
        DefaultValueHandling = DefaultValueHandling.Include,
        Converters = [new ExceptionConverter(), new StringEnumConverter()],
        Error = ErrorHandler
    };

    private static readonly DtoContractResolver s_dtoContractResolver = new();
    /// <summary>
    /// Copy-on-write: readers take the reference without locking, and writers swap in a new
    /// dictionary under the lock.
    /// </summary>
    private static Dictionary<Type, Func<object, object?>> s_objTransformers = new();

    private static void ErrorHandler(object? sender, Newtonsoft.Json.Serialization.ErrorEventArgs e)
    {
        Newtonsoft.Json.Serialization.ErrorContext ctx = e.ErrorContext;

        var builder = new StringBuilder(256);

        builder.Append("IndentedJsonConverter failed to serialize object. [");
        builder.Append($"Path: '{ctx.Path}', ");
        builder.Append($"Member: '{ctx.Member}', ");
        builder.Append($"Object: '{ctx.OriginalObject}']");

        InternalLogger.Error(e.ErrorContext.Error, builder.ToString());
        // Marking the error handled makes serialization continue past the failing member instead
        // of throwing.
        ctx.Handled = true;
    }

    private IndentedJsonConverter() { }

    /// <summary>
    /// Serializes an object as JSON object ignoring
    /// null properties and using custom <see cref="IndentTab"/> indentation. 
    /// </summary>
    /// <param name="value">The object to serialize.</param>
    /// <param name="builder">A string builder to append JSON representation of the object.</param>
    /// <returns>
    /// Returns <value>True</value> if the object is successfully serialized;
    /// otherwise, <value>False</value>.
    /// </returns>
    public bool SerializeObject(object? value, StringBuilder builder)
    {
        return SerializeObject(value, builder, null);
    }

    /// <summary>
    /// Serializes an object as JSON object ignoring
    /// null properties and using custom <see cref="IndentTab"/> indentation. 
    /// </summary>
    /// <param name="value">The object to serialize.</param>
    /// <param name="builder">A string builder to append JSON representation of the object.</param>
    /// <param name="formatting">The JSON formatting.</param>
    /// <returns>
    /// Returns <value>True</value> if the object is successfully serialized;
    /// otherwise, <value>False</value>.
    /// </returns>
    /// <inheritdoc />
    public bool SerializeObject(object? value, StringBuilder builder, Formatting? formatting)
    {
        if (value == null)
        {
            builder.Append("null");
            return true;
        }

        try
        {
            // Every non-null value starts on a new line of the builder; null stays inline.
            builder.Append('\n');

            // Takes one snapshot so a concurrent registration cannot change the map mid-call.
            Dictionary<Type, Func<object, object?>> transformers = s_objTransformers;

            // Lookup uses the exact runtime type; the transformed result is not looked up again.
            if (transformers.Count > 0 && transformers.TryGetValue(value.GetType(), out Func<object, object?>? transformer))
            {
                value = transformer.Invoke(value);
            }

            if (formatting == null)
            {
                // Exceptions alone default to indented output, with the first line prefixed by
                // IndentTab because the writer skips the root indent.
                if (value is Exception)
                {
                    builder.Append(IndentTab);
                    formatting = Formatting.Indented;
                }
                else
                {
                    formatting = Formatting.None;
                }
            }

            // A new serializer per call, so setting Formatting and ContractResolver does not touch
            // the shared settings.
            JsonSerializer serializer = JsonSerializer.CreateDefault(s_settings);
            serializer.Formatting = formatting.Value;
            serializer.ContractResolver = s_dtoContractResolver;

            using var jsonTextWriter = new CustomJsonTextWriter(new StringWriter(builder, CultureInfo.InvariantCulture))
            {
                Formatting = formatting.Value,
                QuoteName = QuoteName,
                QuoteChar = QuoteChar
            };

            serializer.Serialize(jsonTextWriter, value);
            return true;
        }
        catch (Exception exc)
        {
            InternalLogger.Error(exc, "Failed to serialize object to JSON.");
            return false;
        }
    }

    /// <inheritdoc />
    public void RegisterObjectTransformation<T>(Func<T, object?> transformer)
    {
        if (transformer == null)
        {
            throw new ArgumentNullException(nameof(transformer));
        }

        // s_settings only serves as the writer lock; readers never take it.
        lock (s_settings)
        {
            Dictionary<Type, Func<object, object?>> transformers = new(s_objTransformers.Count + 1);

            foreach (KeyValuePair<Type, Func<object, object?>> item in s_objTransformers)
            {
                transformers[item.Key] = item.Value;
            }

            transformers[typeof(T)] = t => transformer((T)t);
            s_objTransformers = transformers;
        }
    }

    /// <inheritdoc />
    public void RegisterObjectTransformation(ObjectTransformationProfile profile)
    {
        if (profile == null)
        {
            throw new ArgumentNullException(nameof(profile));
        }

        if (!profile.HasTransformers)
        {
            return;
        }

        lock (s_settings)
        {
            // Profile entries are added after the existing ones, so they override transformers for
            // the same types.
            Dictionary<Type, Func<object, object?>> transformers = new(s_objTransformers.Count + profile.TransformersCount);

            foreach (KeyValuePair<Type, Func<object, object?>> item in s_objTransformers)
            {
                transformers[item.Key] = item.Value;
            }

            foreach (KeyValuePair<Type, Func<object, object?>> item in profile)
            {
                transformers[item.Key] = item.Value;
            }

            s_objTransformers = transformers;
        }
    }
}
