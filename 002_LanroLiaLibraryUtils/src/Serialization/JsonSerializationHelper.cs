using System;
using System.IO;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json;

namespace LanroLia.Utils.Serialization;

/// <summary>
/// The New methods use Newtonsoft.Json. The others use DataContractJsonSerializer, which needs data
/// contract attributes and honors DataMember names.
/// </summary>
public static class JsonSerializationHelper
{
    /// <summary>
    /// NEW
    /// </summary>
    public static T FromJsonNew<T>(string jsonObjectToDeserialize)
    {
        // Returns default(T) when the input is the JSON literal null.
        return JsonConvert.DeserializeObject<T>(jsonObjectToDeserialize);
    }

    /// <summary>
    /// NEW
    /// </summary>
    public static string ToJsonNew(this object o)
    {
        return JsonConvert.SerializeObject(o);
    }

    /// <summary>
    /// Serializes an object to JSON string.
    /// </summary>
    /// <typeparam name="T">Object type.</typeparam>
    /// <param name="objectToSerialize">Object to serialize.</param>
    /// <returns>JSON representation of the object.</returns>
    public static string ToJson<T>(T objectToSerialize)
    {
        using var memoryStream = new MemoryStream();
        new DataContractJsonSerializer(typeof(T)).WriteObject(memoryStream, objectToSerialize);
        // The stream is rewound so the reader starts at the first byte written.
        memoryStream.Position = 0;
        using var reader = new StreamReader(memoryStream);
        return reader.ReadToEnd();
    }

    /// <summary>
    /// Deserializes an object from JSON string.
    /// </summary>
    /// <typeparam name="T">Object type.</typeparam>
    /// <param name="jsonObjectToDeserialize">
    /// String containing JSON representation of the object to deserialize.
    /// </param>
    /// <returns>Deserialized object.</returns>
    public static T FromJson<T>(string jsonObjectToDeserialize)
    {
        using var memoryStream = new MemoryStream();
        var deserializer = new DataContractJsonSerializer(typeof(T));

        // The writer uses UTF-8 by default, which is what DataContractJsonSerializer reads.
        using var writer = new StreamWriter(memoryStream);
        writer.Write(jsonObjectToDeserialize);
        // Flush is required before rewinding, or the buffered text never reaches the stream.
        writer.Flush();
        memoryStream.Position = 0;

        return (T)deserializer.ReadObject(memoryStream);
    }

    /// <summary>
    /// Non-generic overload for when the target type is only known at run time. It behaves like
    /// FromJson&lt;T&gt;.
    /// </summary>
    public static object? FromJson(string jsonObjectToDeserialize, Type t)
    {
        using var memoryStream = new MemoryStream();
        var deserializer = new DataContractJsonSerializer(t);

        using var writer = new StreamWriter(memoryStream);
        writer.Write(jsonObjectToDeserialize);
        writer.Flush();
        memoryStream.Position = 0;

        return deserializer.ReadObject(memoryStream);
    }
}
