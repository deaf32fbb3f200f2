/*
 * Serializes any object to a JSON string through Newtonsoft.Json, indented by default, and never
 * lets a serialization error escape: a failure comes back as a readable message in place of the
 * JSON. One contract resolver is built once in the static constructor and shared by every call,
 * while each call configures its own serializer. On failure, the exception chain is flattened into
 * one line before it is returned.
 */
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace LanroLia.Utils.Extenssions;

public static class NewtonsoftJsonExtensions
{
    /// <summary>
    /// Only read after the static constructor, so sharing it across calls is fine;
    /// DefaultNamingStrategy keeps member names and dictionary keys as declared and leaves names
    /// set by attributes alone.
    /// </summary>
    private static readonly DefaultContractResolver TheContractResolver;

    static NewtonsoftJsonExtensions()
    {
        TheContractResolver = new DefaultContractResolver();
        TheContractResolver.NamingStrategy = new DefaultNamingStrategy { ProcessDictionaryKeys = true, OverrideSpecifiedNames = false };
    }
    public static string AsPrettyJson(this object arg, bool minify = false, bool ignoreNullsAndDefaults = true)
    {
        var jsonSerializer = new JsonSerializer
        {
            Formatting = minify
                ? Formatting.None
                : Formatting.Indented,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            NullValueHandling = ignoreNullsAndDefaults
                ? NullValueHandling.Ignore // skip properties with null value
                : NullValueHandling.Include,
            DefaultValueHandling = ignoreNullsAndDefaults
                ? DefaultValueHandling.IgnoreAndPopulate // skip default values of basic types (zero integers...)
                : DefaultValueHandling.Include
        };
        jsonSerializer.ContractResolver = TheContractResolver;

        var responseBuilder = new StringBuilder();

        using var writer = new StringWriter(responseBuilder);
        // Errors are returned, not thrown, so the caller gets a string either way and can only
        // tell them apart by its text.
        try
        {
            jsonSerializer.Serialize(writer, arg);
            writer.Flush();
        }
        catch (Exception ex)
        {
            return $"Unable to serialize {(arg == null
                ? "null"
                : arg.GetType().ToString())} instance as json. {GetExceptionDigest(ex)}";
        }
    
        return responseBuilder.ToString();

    }

    private static string GetExceptionDigest(Exception exception)
    {
        var builder = new StringBuilder();
        foreach (var plainException in exception.AsPlainExceptionList())
        {
            if (builder.Length > 0)
                builder.Append(" → ");
            builder.Append($@"[{plainException.GetType()}] {plainException.Message}");
        }
        return builder.ToString();
    }

    /// <summary>
    /// Follows the InnerException chain. At the first AggregateException it yields that exception's
    /// flattened inner exceptions instead of the aggregate itself and then stops, without following
    /// those children's own inner chains. For example, an InvalidOperationException wrapping an
    /// aggregate of two errors gives three entries.
    /// </summary>
    private static IEnumerable<Exception> AsPlainExceptionList(this Exception ex)
    {
        while (ex != null)
        {
            if (ex is AggregateException aggEx)
            {
                foreach (var innerEx in aggEx.Flatten().InnerExceptions)
                    yield return innerEx;
                yield break;
            }
            yield return ex;
            ex = ex.InnerException;
        }
    }
}
