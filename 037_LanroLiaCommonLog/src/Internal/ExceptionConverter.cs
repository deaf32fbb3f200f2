using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace LanroLia.Common.Log.Internal;

/// <summary>
/// Represents a JSON converter for exceptions.
/// </summary>
[DebuggerStepThrough]
internal sealed class ExceptionConverter : JsonConverter<Exception>
{
    private const string MessageKey = "Message";
    private const string StackTraceKey = "StackTrace";
    private const string StackTraceStringKey = "StackTraceString";
    private const string RemoteStackTraceStringKey = "RemoteStackTraceString";
    private const string RemoteStackIndexKey = "RemoteStackIndex";
    private const string ExceptionMethodKey = "ExceptionMethod";
    private const string InnerExceptionKey = "InnerException";
    private const string InnerExceptionsKey = "InnerExceptions";

    /// <summary>
    /// "\r\n" is listed so Windows line breaks split as one break instead of leaving a stray '\r'.
    /// </summary>
    private static readonly string[] s_separator = ["\n", "\r\n"];
    private static readonly char[] s_newLineChars = ['\n', '\r'];
    private static readonly StringEnumConverter s_stringEnumConverter = new();
    private static readonly DtoContractResolver s_dtoContractResolver = new();

    /// <inheritdoc />
    public override bool CanRead => false;

    /// <inheritdoc />
    public override Exception ReadJson(JsonReader reader, Type objectType, Exception? existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        throw new NotSupportedException();
    }

    /// <inheritdoc />
    public override void WriteJson(JsonWriter writer, Exception? value, JsonSerializer serializer)
    {
        try
        {
            // The converter only runs for non-null exceptions, so value is assumed non-null here.
            var obj = ToJObject(value!);

            HandleException(obj);

            // Aggregate inner exceptions sit in an array that HandleInnerException's single-chain
            // walk does not reach, so each is handled here.
            if (value is AggregateException && obj[InnerExceptionsKey] is JArray arr)
            {
                foreach (JToken excToken in arr)
                {
                    HandleException((JObject)excToken);
                }
            }

            serializer.Serialize(writer, obj);
        }
        catch
        {
            serializer.Serialize(writer, SimplifyException(value));
            throw; // caught by error handler
        }
    }

    /// <summary>
    /// Converts an exception to a JSON object.
    /// </summary>
    /// <param name="exc">The exception to convert.</param>
    /// <returns>
    /// The <see cref="JObject"/> that represents the exception.
    /// </returns>
    private static JObject ToJObject(Exception exc)
    {
        try
        {
            var serializer = new JsonSerializer();
            serializer.Converters.Add(s_stringEnumConverter);
            serializer.NullValueHandling = NullValueHandling.Ignore;
            serializer.ContractResolver = s_dtoContractResolver;

            // The converter is not added to this serializer, so this call does not come back into
            // WriteJson.
            return JObject.FromObject(exc, serializer);
        }
        catch
        {
            // Falls back to default settings if the custom contract resolver or enum converter
            // fails on this exception type.
            return JObject.FromObject(exc);
        }
    }

    /// <summary>
    /// Handles the exception JSON object by removing null properties and adding formatting.
    /// </summary>
    /// <param name="exc">The exception object to handle.</param>
    private static void HandleException(JObject exc)
    {
        exc.Remove(RemoteStackIndexKey);
        RemoveNullProperties(exc);
        HandleMultiLineProperties(exc);
        HandleInnerException(exc);
    }

    /// <summary>
    /// Handles the inner exception object of the specified exception JSON object.
    /// </summary>
    /// <param name="exc">The outer exception JSON object.</param>
    private static void HandleInnerException(JObject exc)
    {
        // Follows only the InnerException chain and stops at the first non-object value.
        for (JToken? t = exc[InnerExceptionKey]; t != null && t.Type == JTokenType.Object; t = t[InnerExceptionKey])
        {
            var obj = (JObject)t;
            obj.Remove(RemoteStackIndexKey);
            RemoveNullProperties(obj);
            HandleMultiLineProperties(obj);
        }
    }

    /// <summary>
    /// Handles the multi-line properties of the JSON object by converting the string properties 
    /// that are split by new-line characters to lists of splitted lines.
    /// </summary>
    /// <param name="obj">The object to handle.</param>
    private static void HandleMultiLineProperties(JObject obj)
    {
        ConvertMultiLineStringToArray(obj.Property(MessageKey));
        ConvertMultiLineStringToArray(obj.Property(ExceptionMethodKey));
        // Prefers the serialized StackTraceString and uses StackTrace only when it is missing.
        ConvertMultiLineStringToArray(obj.Property(StackTraceStringKey) ?? obj.Property(StackTraceKey));
        ConvertMultiLineStringToArray(obj.Property(RemoteStackTraceStringKey));
    }

    /// <summary>
    /// Converts a multi-line string property to an array of strings, or trims the string property otherwise.
    /// </summary>
    /// <param name="property">The property that contains a string.</param>
    private static void ConvertMultiLineStringToArray(JProperty? property)
    {
        if (property == null || property.Value.Type != JTokenType.String)
        {
            return;
        }

        string value = property.Value.ToString();

        // Single-line strings are only trimmed, and replaced only when trimming changed them.
        if (value.IndexOfAny(s_newLineChars) == -1)
        {
            string trimmed = value.Trim();

            if (trimmed.Length != value.Length)
            {
                property.Value = new JValue(trimmed);
            }

            return;
        }

        // Empty lines are dropped; e.g. "a\r\n\r\n b" gives ["a", "b"].
        var list = value.Split(s_separator, StringSplitOptions.RemoveEmptyEntries).Select(i => i.Trim()).ToArray();

        if (list.Length > 1)
        {
            property.Value = new JArray(list);
        }
        else if (list.Length == 1 && list[0].Length != value.Length)
        {
            property.Value = new JValue(list[0]);
        }
    }

    /// <summary>
    /// Removes all null properties from the given JSON object.
    /// </summary>
    /// <param name="obj">The JSON object to remove null properties from.</param>
    private static void RemoveNullProperties(JObject obj)
    {
        // Names are copied with ToList before removing, since removing during Properties()
        // enumeration would throw.
        obj.Properties()
            .Where(IsNullProperty)
            .Select(i => i.Name)
            .ToList()
            .ForEach(i => obj.Remove(i));
    }

    /// <summary>
    /// Checks if the given JSON property is null.
    /// </summary>
    /// <param name="property">The JSON property to check.</param>
    /// <returns>True if the property is null, false otherwise.</returns>
    private static bool IsNullProperty(JProperty property)
    {
        switch (property.Value.Type)
        {
            case JTokenType.None:
            case JTokenType.Null:
            case JTokenType.Undefined:
                return true;
            case JTokenType.Array:
            case JTokenType.Object:
                // Empty arrays and objects count as null and are removed too.
                return !property.Value.HasValues;
        }

        return false;
    }

    /// <summary>
    /// Converts an exception object to a simplified version which contains only the exception name,
    /// message and source.
    /// </summary>
    /// <param name="exc">The exception to convert.</param>
    /// <returns>A simplified version of the exception object.</returns>
    private static object? SimplifyException(Exception? exc)
    {
        if (exc == null)
        {
            return null;
        }

        // The recursion follows InnerException until it is null, producing one nested level for
        // each exception.
        if (exc.InnerException == null)
        {
            return new
            {
                ExceptionName = exc.GetType().Name,
                exc.Message,
                exc.StackTrace,
                exc.HResult,
                exc.Source
            };
        }

        return new
        {
            ExceptionName = exc.GetType().Name,
            exc.Message,
            InnerException = SimplifyException(exc.InnerException),
            exc.StackTrace,
            exc.HResult,
            exc.Source
        };
    }
}
